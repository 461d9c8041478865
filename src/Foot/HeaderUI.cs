/*
 * Runs the top bar: live distance during a session, the level goal, the best distance, and the
 * cash and diamond totals. Start takes the game session and resets the stats view when the session
 * finishes. OnEnable draws everything once and subscribes to currency and stats updates. A
 * currency change starts a coroutine that pops a "+amount" badge toward the total on gains, then
 * counts the shown number toward the new value in growing steps. _lastCash and _lastDiamonds hold
 * the value already shown and are where the next count starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Snow.Core;
using Snow.Utils;
using DG.Tweening;
using Gartafen;
using Gartafen.Services;
using Foot.Virtuals;

namespace Foot
{
	public class HeaderUI : global::Snow.Core.Object
	{
		[Header("Sounds")]
		[SerializeField]
		private AudioClip _collectSound;

		[SerializeField]
		private AudioClip _collectTickSound;

		[Header("Distance")]
		[SerializeField]
		private Text _distanceText;
		[SerializeField]
		private Slider _distanceSlider;
		[SerializeField]
		private Slider _currentDistanceSlider;
		[SerializeField]
		private Text _bestDistanceText;
		[SerializeField]
		private Slider _bestDistanceSlider;
		[SerializeField]
		private Text _goalDistanceText;
		[SerializeField]
		private Text _nextLevelText;

		[Header("-Currencies-")]
		[Header("Cash")]
		[SerializeField]
		private Text _cashText;
		[SerializeField]
		private RectTransform _cashCollect;
		[SerializeField]

		private Text _cashCollectText;

		[Header("Diamonds")]
		[SerializeField]
		private Text _diamondsText;
		[SerializeField]
		private RectTransform _diamondsCollect;
		[SerializeField]
		private Text _diamondsCollectText;

		private RectTransform _diamondRect;
		private FootSession _session;

		private int _lastCash;
		private Coroutine _cashCo;
		private int _lastDiamonds;

		void Start()
		{
			_diamondRect = _diamondsText.GetComponent<RectTransform> ();
			_session = FootGame.instance.session;
			_session.OnFinish += ResetStatsView;

		}

		void RepositionUI()
		{
			_diamondRect.DOAnchorPosX( _diamondRect.anchoredPosition.x+21.5f,0f,false);
		}

		void OnEnable()
		{
			ResetCurrenciesView();
			ResetStatsView();

			app.currencies.onUpdate += InvalidateCurrencies;
			app.stats.onUpdate += ResetStatsView;
		}
		
		void OnDisable()
		{
			app.currencies.onUpdate -= InvalidateCurrencies;
			app.stats.onUpdate -= ResetStatsView;
		}

		void Update()
		{
			// Live distance updates only between the Started and Finished states; after finishing,
			// OnFinish resets the bars.
			if (_session && _session.has(FootSession.States.Started) && !_session.has(FootSession.States.Finished))
			{
				float distance = _session.Distance;
				_distanceText.text = string.Format("{0:0.}M", distance);
				_distanceSlider.value = distance;
				_currentDistanceSlider.value = distance;
			}
		}

		private void ResetStatsView()
		{
			int difficultyID = 0;
			int level = (int) app.stats.get(Constants.Stats.Level, 1);
			// Only difficulty 0's level table is used. levels[level] gives the goal for the
			// current level, so once level reaches the table length there is no next goal and the
			// sliders keep their old range.
			Level[] levels = Virtuals.get<FootLevels>() [difficultyID].Levels;

			if (level < levels.Length)
			{
				int distance = (int) levels[level].Distance;
				_nextLevelText.text = string.Format("reach {0} meters to level up", distance);
				_goalDistanceText.text = string.Format("{0}M", distance);
				_distanceText.text = string.Format("{0}", 0);
				_distanceSlider.minValue = 0;
				_distanceSlider.maxValue = distance;
				_currentDistanceSlider.minValue = 0;
				_currentDistanceSlider.maxValue = distance;
				_bestDistanceSlider.minValue = 0;
				_bestDistanceSlider.maxValue = distance;
			}
			else
			{
				_nextLevelText.text = string.Empty;
			}
			_distanceSlider.value = 0;
			_currentDistanceSlider.value = 0;
			int bestDistance = (int) app.stats.get(Constants.Stats.BestDistance,0);
			// Best distance defaults to 0, and the best slider clamps it to its min/max range.
			_bestDistanceSlider.value = bestDistance;
			_bestDistanceText.text = string.Format("{0}M", bestDistance);
		}
		
		/// <summary>
		/// Overload for handlers that pass a Map; the argument is ignored.
		/// </summary>
		private void ResetStatsView(Map instance)
		{
			ResetStatsView();
		}

		private void ResetCurrenciesView ()
		{
			int cash = (int) app.currencies.get("cash");
			// Cash is abbreviated with a $ prefix, while diamonds are shown in full.
			_cashText.text = "$"+AbbrevationUtility.AbbreviateNumber(cash);
			_lastCash = cash;

			int diamonds = (int) app.currencies.get("diamonds");
			_diamondsText.text = string.Format("{0}", diamonds);
			_lastDiamonds = diamonds;
		}

		private void InvalidateCurrencies ()
		{
			int cash = (int) app.currencies.get("cash");
			int diamonds = (int) app.currencies.get("diamonds");

			// Cash animation waits for the FirstKickEnd PlayerPrefs key. Before that key exists,
			// cash changes leave the text and _lastCash untouched, so the first later change
			// counts from that old value.
			if (PlayerPrefs.HasKey ("FirstKickEnd")&&cash != _lastCash)
			{
				// A running cash count is stopped so that only one coroutine writes the cash text;
				// diamond coroutines are started without stopping earlier ones.
				if (_cashCo != null)
				{
					StopCoroutine(_cashCo);
				}
				_cashCo = StartCoroutine(CashCo());
			}

			if (diamonds != _lastDiamonds)
			{
				StartCoroutine(DiamondsCo());
			}
		}

		private IEnumerator CashCo()
		{
			// Every duration is multiplied by the time scale read when the coroutine starts.
			float timeMultiplier = Time.timeScale;
			// cash is the shown value the count starts from. _lastCash takes the new total at
			// once, so a restarted count begins from that target, not from where the stopped count
			// left off.
			int cash = _lastCash;
			_lastCash = (int) app.currencies.get("cash");
			bool cashIncreased = _lastCash > cash;

			if (cashIncreased)
			{
				Sound.Play(_collectSound);

				_cashCollect.anchoredPosition = Vector2.zero;
				_cashCollect.localScale = Vector2.one;
				_cashCollect.gameObject.SetActive(true);
				_cashCollect.DOKill();

				_cashCollectText.text = string.Format("+{0}", _lastCash - cash);
				_cashCollect.DOScale(1.2f, 0.25f * timeMultiplier);
				yield return new WaitForSeconds(0.25f * timeMultiplier);
				_cashCollect.DOScale(0.8f, 0.125f * timeMultiplier);
				yield return new WaitForSeconds(0.25f * timeMultiplier);
				_cashCollect.DOScale(1f, 0.125f * timeMultiplier);
				yield return new WaitForSeconds(0.125f * timeMultiplier);
				_cashCollect.DOMove(_cashText.transform.position, 0.25f * timeMultiplier);
				_cashCollect.DOScale(0.5f, 0.25f * timeMultiplier);
				yield return new WaitForSeconds(0.25f * timeMultiplier);
			}
			_cashText.transform.DOScale(1.2f, 0.125f * timeMultiplier);
			yield return new WaitForSeconds(0.125f * timeMultiplier);
			_cashCollect.gameObject.SetActive(false);

			// The step grows linearly: each tick adds 0.25% of the difference times the tick
			// number, truncated to int. From 0 to 1000, the incrementor is 2.5, giving +2, +5, +7
			// and so on, and the clamps stop the count at the target.
			int iterations = 0;
			float incrementor = 0.0025f * Mathf.Abs(_lastCash - cash);
			incrementor *= cash < _lastCash ? 1 : -1;
			while (cash != _lastCash)
			{
				iterations++;
				cash += (int) (incrementor * iterations);
				if (incrementor > 0 && cash > _lastCash)
				{
					cash = _lastCash;
				}
				if (incrementor < 0 && cash < _lastCash)
				{
					cash = _lastCash;
				}
				_cashText.text = "$"+AbbrevationUtility.AbbreviateNumber(cash);
				if (cashIncreased)
				{
					Sound.Play(_collectTickSound);
				}
				yield return new WaitForSeconds(0.025f * timeMultiplier);
			}

			_cashText.transform.DOScale(1f, 0.125f * timeMultiplier);
			_cashCollect.gameObject.SetActive(false);
		}

		private IEnumerator DiamondsCo()
		{
			// Diamond durations use FootSession.TimeMultiplier instead of Time.timeScale.
			float timeMultiplier = FootSession.TimeMultiplier;
			int diamonds = _lastDiamonds;
			_lastDiamonds = (int) app.currencies.get("diamonds");
			bool diamondsIncreased = _lastDiamonds > diamonds;

			if (diamondsIncreased)
			{
				Sound.Play(_collectSound);
				_diamondsCollect.anchoredPosition = Vector2.zero;
				_diamondsCollect.localScale = Vector2.one;
				_diamondsCollect.gameObject.SetActive(true);
				_diamondsCollect.DOKill();

				_diamondsCollectText.text = string.Format("+{0}", _lastDiamonds - diamonds);
				_diamondsCollect.DOScale(1.2f, 0.25f * timeMultiplier);
				yield return new WaitForSeconds(0.25f * timeMultiplier);
				_diamondsCollect.DOScale(0.8f, 0.125f * timeMultiplier);
				yield return new WaitForSeconds(0.25f * timeMultiplier);
				_diamondsCollect.DOScale(1f, 0.125f * timeMultiplier);
				yield return new WaitForSeconds(0.125f * timeMultiplier);
				_diamondsCollect.DOMove(_diamondsText.transform.position, 0.25f * timeMultiplier);
				_diamondsCollect.DOScale(0.5f, 0.25f * timeMultiplier);
				yield return new WaitForSeconds(0.25f * timeMultiplier);
			}

			_diamondsText.transform.DOScale(1.2f, 0.125f * timeMultiplier);
			// The final total is written before the count loop, which then redraws from the old
			// value.
			_diamondsText.text = string.Format("{0}", _lastDiamonds);
			_diamondsCollect.gameObject.SetActive(false);

			int iterations = 0;
			int diamondsDiff = Mathf.Abs(_lastDiamonds - diamonds);
			float incrementor = 0.0025f * Mathf.Abs(_lastDiamonds - diamonds);
			incrementor *= diamonds < _lastDiamonds ? 1 : -1;
			// Differences under 30 use a base step of 1, so a gain of 10 counts +1, +2, +3, +4
			// over four ticks. This step is also positive on a decrease, so a small loss snaps to
			// the target on the first tick through the clamp below.
			if (diamondsDiff < 30)
			{
				incrementor = 1;
			}
			string format = "{0}";
			while (diamonds != _lastDiamonds)
			{
				iterations++;
				diamonds += (int) (incrementor * iterations);
				if (incrementor > 0 && diamonds > _lastDiamonds)
				{
					diamonds = _lastDiamonds;
				}
				if (incrementor < 0 && diamonds < _lastDiamonds)
				{
					diamonds = _lastDiamonds;
				}
				_diamondsText.text = string.Format(format, diamonds);
				if (diamondsIncreased)
				{
					Sound.Play(_collectTickSound);
				}
				yield return new WaitForSeconds(0.025f * timeMultiplier);
			}
			_diamondsText.transform.DOScale(1f, 0.125f * timeMultiplier);
			_diamondsCollect.gameObject.SetActive(false);
		}


	}
}
