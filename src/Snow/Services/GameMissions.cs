/*
 * Evaluates every Mission asset against current stats at start and again on each stats update. A
 * pass records newly met missions in app.missions and gathers rewards that are not yet unlocked,
 * for new and already completed missions alike, so a reward missed earlier is granted again. It
 * unlocks those rewards first, then raises OnComplete and logs an analytics event for each new
 * mission, so listeners see the reward already granted.
 */
using System;
using System.Collections.Generic;
using Snow.Core;
using UnityEngine;

namespace Snow.Services
{
	/// <summary>
	/// A service that listens to stat updates and tick's off a mission if the condition is met.
	/// </summary>
	public class GameMissions : Service
	{
		public Act<Mission> OnComplete;

		private static class AnalyticsEvents
		{
			public const string MissionCompletedName = "mission_completed";
			public const string MissionIdField = "mission_id";
		}

		private IList<Mission> _missions;

		protected override void Start()
		{
			base.Start();
			
			// The mission list is captured once here and reused by every later check.
			_missions = Virtuals.get<Mission>();
			CheckMissions();
			
			app.stats.onUpdate += CheckMissions;
		}

		private void CheckMissions()
		{
			Log.v("Missionare: Checking For New Completed Missions");
			
			var completedMissions = new List<Mission>();
			var missionUnlocks = new List<string>();
			
			foreach ( var mission in _missions )
			{
				bool alreadyCompleted = app.missions.get( mission.Id, false);
				if ( !alreadyCompleted && CheckIfMissionCompleted(mission) ) {
					app.missions.set( mission.Id, true );
					
					if (!string.IsNullOrEmpty(mission.unlockReward)) {
						string unlockId = mission.unlockReward;
						bool unlocked = app.unlocks.get(unlockId);
						if (!unlocked) {
							missionUnlocks.Add(unlockId);
						}
					}
					
					completedMissions.Add(mission);
					
					Log.v("Missionare: Mission Completed: {0}",mission.Id );
				} else if ( alreadyCompleted ) {
					Log.w("Missionare: Mission Already Completed\r\nEnsuring Reward is Unlocked");
					string unlockId = mission.unlockReward;
					bool unlocked = app.unlocks.get(unlockId);
					if (!unlocked) {
						missionUnlocks.Add( unlockId );
					}
				}
			}
			
			// Unlock any un-unlocked mission rewards
			foreach ( var unlockString in missionUnlocks ) {
				app.unlocks.Unlock(unlockString);
			}
			
			// Complete new missions
			foreach ( var mission in completedMissions ) {
				// Each listener call is guarded, so an exception is logged and the analytics event
				// for that mission, and the remaining missions, still go out.
				try {
					if ( OnComplete != null )
					{
						OnComplete( mission );
					}
				} catch ( Exception e ) {
					Log.e( "Missionare: Exception thrown while calling OnMissionComplete(){0}", e.Message );
				}

				Analytics.Log( AnalyticsEvents.MissionCompletedName, AnalyticsEvents.MissionIdField, mission.Id );
			}
		}

		private bool CheckIfMissionCompleted( Mission mission )
		{
			var condition = mission.condition;
			// A mission without a condition or stat key can never complete through this check.
			if (condition == null || string.IsNullOrEmpty( condition.statKey ) )
				return false;
			
			string statKey = condition.statKey;
			float targetValue = condition.targetValue;
			
			// The 0 fallback makes an unrecorded stat count as zero, so a LessThanOrEqual target
			// of 0 or more is met at once.
			var statValue = app.stats.get( statKey, 0 );
			bool completed = false;
			// Both comparisons are inclusive: stat 10 against target 10 completes either type.
			switch ( condition.condition ) {
			case MissionCondition.ConditionType.MoreThanOrEqual:
				if (statValue >= targetValue) {
					completed = true;
				}
				break;
			case MissionCondition.ConditionType.LessThanOrEqual:
				if (statValue <= targetValue) {
					completed = true;
				}
				break;
			}
			
			return completed;
		}
	}
}
