/*
 * Times each session. On finish it flattens the session's instance map into a dictionary, sends it
 * as a session_finish analytics event and writes it to the log.
 */
using System.Collections;
using System.Collections.Generic;
using Snow.Core;
using Snow.Services;
using Object = Snow.Core.Object;

namespace Snow.Game
{
	/// <summary>
	/// (Game, Default, Snow, XYZ) Analytics Hook
	/// Things will have to be customized depending on the games needs
	/// </summary>
	public class SessionAnalytics : GameHook
	{
		/// <summary>
		/// Set when a session starts, and the reported duration runs from here to the finish call.
		/// </summary>
		private float _sessionStartTime;
		
		protected override void OnSessionReady()
		{
			
		}

		protected override void OnSessionStart()
		{
			_sessionStartTime = UnityEngine.Time.time;
		}

		protected override void OnSessionFinish(Map instance)
		{
			var data = new Dictionary<string, object>();
			populateSessionFinishData( data, instance );
			
			Analytics.Log("session_finish", data);

			var builder = new System.Text.StringBuilder();
			builder.Append("AnalyticsHook: SessionFinish Data:\r\n");
			builder.Append("----------------------------\r\n");
			
			foreach (var pair in data)
			{
				builder.Append(string.Format("{0}: {1}\r\n", pair.Key, pair.Value));
			}
			Log.v(builder.ToString());
		}

		/// <summary>
		/// Values that are Snow Objects are recursed into, using their lowercased name plus an
		/// underscore as a key prefix, and duration is added only at the top level. For example,
		/// score 10 plus a child named Hero holding hp 3 yields duration, score = 10 and hero_hp =
		/// 3.
		/// </summary>
		private void populateSessionFinishData( Dictionary<string, object> data, Map currInstance, string prefix = "" )
		{
			if ( string.IsNullOrEmpty(prefix) )
			{
				data["duration"] = UnityEngine.Time.time - _sessionStartTime;
			}
			foreach (DictionaryEntry kvp in currInstance) {
				var obj = kvp.Value as Object;
				if ( obj == null ) {
					data[prefix + kvp.Key] = kvp.Value;
				} else {
					var pref = prefix + obj.name.ToLower() + "_";
					populateSessionFinishData( data, obj.Instance, pref );
				}
			}
		}
	}
}
