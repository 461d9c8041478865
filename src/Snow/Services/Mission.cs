/*
 * Mission asset that pairs a stat condition with the id of an unlock that GameMissions grants once
 * the condition is met.
 */
using Snow.Core;
using UnityEngine;

namespace Snow.Services
{
	[CreateAssetMenu(fileName = "Mission", menuName = "Virtuals/GameMission", order = 2)]
	public class Mission : Snow.Core.Virtual
	{
		public MissionCondition condition { get { return _condition; } }
		public string unlockReward { get { return _unlockReward; } }
		
		[SerializeField]
		private MissionCondition _condition;

		[SerializeField]
		private string _unlockReward;
	}
}
