/*
 * Shows the current level (1 when the stat is absent) and one percent bonus from FootGame as both
 * the strength and earnings lines, redrawing on every stats update while enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Snow.Core;

namespace Foot
{
	public class LevelView : global::Snow.Core.Object
	{
		[SerializeField]
		private Text _levelText;

		[SerializeField]
		private Text _strengthText;

		[SerializeField]
		private Text _earningsText;

		/// <summary>
		/// Read-only access to the serialized level label.
		/// </summary>
		public Text LevelText {
			get {
				return this._levelText;
			}
		}

		void OnEnable()
		{
			UpdateLevel();
			app.stats.onUpdate += UpdateLevel;
		}

		void OnDisable()
		{
			app.stats.onUpdate -= UpdateLevel;
		}

		public void UpdateLevel()
		{
			int level = (int) app.stats.get(Constants.Stats.Level, 1);
			int increasePercent = FootGame.instance.GetLevelPercentIncrease();
			_levelText.text = string.Format("{0}", level);
			_strengthText.text = string.Format("+{0}% strength", increasePercent);
			_earningsText.text = string.Format("+{0}% earnings", increasePercent);
		}	
	}
}
