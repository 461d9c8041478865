/*
 * Dialog that offers the stored offline earnings for collection, either plain or doubled. Each
 * enable reads the amount, slides the view in from the top and listens for rewarded-video results.
 * The double button plays a video, or collects at once in the Windows editor. CollectCo shows an
 * effect, asks FootGame to claim the earnings, then slides the view out and deactivates the
 * dialog.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Snow.Core;
using Snow.Utils;
using Snow.Services;
using Snow.Services.Ads;

namespace Foot
{
	public class OfflineEarningsDialog : global::Snow.Core.Object
	{
		[Header("Sounds")]
		[SerializeField]
		private AudioClip _collectSound;

		[SerializeField]
		private GameObject _collectEffect;

		[SerializeField]
		private Text _titleText;

		[SerializeField]
		private Text _amountText;

		[SerializeField]
		private Text _amountDoubleText;

		[SerializeField]
		private Button _collectButton;

		[SerializeField]
		private Button _collectDoubleButton;

		[SerializeField]
		private RectTransform _dialogView;

		private int _earningsAmount;
		private bool _collected;
		private FootGame _game;

		void Awake()
		{
			_game = transform.getParent<FootGame>();
			_collectButton.onClick.AddListener(Collect);
			_collectDoubleButton.onClick.AddListener(CollectDouble);
		}

		void OnEnable()
		{
			// Reset each time the dialog opens, so each new offer can be collected once.
			_collected = false;
			_earningsAmount = (int) app.currencies.get(Currencies.OfflineEarnings);
			_dialogView.AnimateToCenter(DialogExtensions.OffscreenPositions.Top, 0.8f, Ease.OutSine);
			_titleText.text = AbbrevationUtility.AbbreviateNumber(_earningsAmount);
			_amountText.text = AbbrevationUtility.AbbreviateNumber(_earningsAmount);
			_amountDoubleText.text = AbbrevationUtility.AbbreviateNumber(_earningsAmount*2);

			Video.OnReward += onVideoReward;
		}

		void OnDisable ()
		{
			Video.OnReward -= onVideoReward;
		}

		private void Collect()
		{
			StartCoroutine(CollectCo());
		}

		private void CollectDouble()
		{
			if(Application.platform == RuntimePlatform.WindowsEditor)
			StartCoroutine(CollectCo(true));
			else
			Video.Show("video_earnings_collect_double");
		}

		private IEnumerator CollectCo(bool isDouble = false)
		{
			// _collected guards against a second claim from repeated clicks or a late video
			// reward.
			if (!_collected)
			{
				_collected = true;

				_collectEffect.SetActive(true);
				yield return new WaitForSeconds(1);
				_collectEffect.SetActive(false);

				_game.ClaimOfflineEarnings(isDouble);
				_dialogView.AnimateToOffscreen(DialogExtensions.OffscreenPositions.Top, 0, 0.25f, Ease.OutSine, () => {
					gameObject.SetActive(false);
				});
			}

			// Runs on both paths, so a repeated call only waits one frame.
			yield return new WaitForEndOfFrame();
		}
			
		private void onVideoReward (string placement)
		{
			// Rewards for other placements are ignored; the placement must match the one passed to
			// Video.Show, ignoring case.
			if (placement.Equals ("video_earnings_collect_double",System.StringComparison.OrdinalIgnoreCase)) {
				StartCoroutine (CollectCo (true));
			}
		}
	}
}
