/*
 * Drives the customize screen and its two tabs, balls and characters. The tab buttons swap which
 * panel is active, fade the button images and recolor the tab bar. While enabled, it recomputes
 * the unlocked counts on every stats or unlocks update and shows them as "unlocked/total". It
 * passes the character count to a one-shot analytics step that records milestones in PlayerPrefs.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Foot.Virtuals;
using Snow.Core;
using Gartafen;
using Gartafen.Services;
using Snow.Services;

namespace Foot
{
	public class CustomizeUI : global::Snow.Core.Object
	{
		[Header("Sounds")]
		[SerializeField]
		private AudioClip _tabClickSound;

		[Header("Tabs")]
		[SerializeField]
		private Image _tabBar;

		[Header("Balls Tab")]
		[SerializeField]
		private GameObject _ballsTab;
		[SerializeField]
		private Button _ballsTabButton;
		[SerializeField]
		private Color _ballsTabColor;
		[SerializeField]
		private Text _ballsCountText;
		[SerializeField]
		private Text _ballsNextBallText;

		[Header("Characters Tab")]
		[SerializeField]
		private GameObject _charactersTab;
		[SerializeField]
		private Button _charactersTabButton;
		[SerializeField]
		private Color _charactersTabColor;
		[SerializeField]
		private Text _charactersUnlockedText;

		private float startHeight = 52f;

		void Awake()
		{
			_ballsTabButton.onClick.AddListener(ShowBalls);
			_charactersTabButton.onClick.AddListener(ShowCharacters);
			// Awake sets only these fades, marking the characters button as current; it does not
			// choose which panel is active.
			_charactersTabButton.GetComponent<Image>().DOFade(1f, 0.1f);
			_ballsTabButton.GetComponent<Image>().DOFade(0.6f, 0.1f);
		}

		void OnEnable()
		{
			UpdateView();
			app.stats.onUpdate += UpdateView;
			app.unlocks.onUpdate += UpdateView;
		}

		void OnDisable()
		{
			app.stats.onUpdate -= UpdateView;
			app.unlocks.onUpdate -= UpdateView;
		}

		public void ShowBalls()
		{
			_charactersTabButton.GetComponent<Image>().DOFade(0.6f, 0.1f);
			_ballsTabButton.GetComponent<Image>().DOFade(1f, 0.1f);

			Sound.Play(_tabClickSound);
			_tabBar.color = _ballsTabColor;

			_ballsTab.gameObject.SetActive(true);
			_charactersTab.gameObject.SetActive(false);
		}

		private void ShowCharacters ()
		{
			_ballsTabButton.GetComponent<Image>().DOFade(0.6f, 0.1f);
			_charactersTabButton.GetComponent<Image>().DOFade(1f, 0.1f);

			Sound.Play(_tabClickSound);
			_tabBar.color = _charactersTabColor;

			_charactersTab.gameObject.SetActive(true);
			_ballsTab.gameObject.SetActive(false);
		}

		private void UpdateView ()
		{
			// Level defaults to 1 when the stat is absent. A ball counts as unlocked once the
			// level reaches its MinimumLevel.
			int currentLevel = (int) app.stats.get(Constants.Stats.Level, 1);

			var ballVirtuals = Virtuals.get<Ball>();
			int ballsUnlocked = 0;
			int ballsTotal = ballVirtuals.Count;
			foreach (var ballVirtual in ballVirtuals)
			{
				if (currentLevel >= ballVirtual.MinimumLevel)
				{
					ballsUnlocked++;
				}
			}
			_ballsCountText.text = string.Format("{0}/{1}", ballsUnlocked, ballsTotal);

			if (ballsUnlocked < ballsTotal)
			{
				// The hint always names currentLevel+1, whatever level the next locked ball
				// actually needs.
				_ballsNextBallText.text = string.Format("reach level {0} to unlock next ball", currentLevel+1);
			}
			else
			{
				_ballsNextBallText.text = string.Format("");
			}

			var characterVirtuals = Virtuals.get<Character>();
			int charactersUnlocked = 0;
			int charactersTotal = characterVirtuals.Count;
			foreach (var characterVirtual in characterVirtuals)
			{
				// Characters count as unlocked by ownership in app.unlocks, not by level.
				if (app.unlocks.Has(characterVirtual.Id))
				{
					charactersUnlocked++;
				}
			}
			_charactersUnlockedText.text = string.Format("{0}/{1}", charactersUnlocked, charactersTotal);
			// Runs on every refresh; the PlayerPrefs keys stop repeated events.
			SendCharacterUnlockEvent (charactersUnlocked);
		}


		void SendCharacterUnlockEvent(int characterCount)
		{
			// Checks from the highest threshold down and sends at most one event per call. A jump
			// from 1 to 5 characters logs the four-extra event now, then the three, two and one
			// events on the next three refreshes. Event names count characters beyond the default
			// one, so 9 owned logs the 8 event.
			if (characterCount >= 9 && !PlayerPrefs.HasKey("Unlocked8character")) {
				PlayerPrefs.SetInt ("Unlocked8character", 1);
				global::Snow.Services.Analytics.Log ("Unlocked 8 character");
			}else if (characterCount >= 5 && !PlayerPrefs.HasKey("Unlocked4character")) {
				PlayerPrefs.SetInt ("Unlocked4character", 1);
				global::Snow.Services.Analytics.Log ("Unlocked 4 character");
			} else if (characterCount >= 4 && !PlayerPrefs.HasKey("Unlocked3character")) {
				PlayerPrefs.SetInt ("Unlocked3character", 1);
				global::Snow.Services.Analytics.Log ("Unlocked 3 character");
			} else if (characterCount >= 3 && !PlayerPrefs.HasKey("Unlocked2character")) {
				PlayerPrefs.SetInt ("Unlocked2character", 1);
				global::Snow.Services.Analytics.Log ("Unlocked 2 character");
			} else if (characterCount >= 2 && !PlayerPrefs.HasKey("Unlocked1character")) {
				PlayerPrefs.SetInt ("Unlocked1character", 1);
				global::Snow.Services.Analytics.Log ("Unlocked 1 character (In addition to the default one)");
			} 
		}
	}
}
