using Snow.Core;
using Snow.Services;
using Snow.Services.Ads;
using UnityEngine;

namespace Snow.Game
{
	/// <summary>
	/// Sets up whether an interstitial is shown between sessions.
	/// </summary>
	public class InterstitialHook : GameHook
	{
		public class Config
		{
			public const string SessionPattern = "interstitial_hook_pattern";	// Interstitial session pattern, defined as a ';' seperated list of integers.
			public const string MinPoiTime = "interstitial_hook_min_time";		// Minimum amount of total session time to show an interstitial at Poi()
			public const string MaxPoiTime = "interstitial_hook_max_time";		// Max amount of total session time to show no matter what.
		}
		
		
		private InterstitialPattern _pattern;

		/// <summary>
		/// Reset in OnEnable and whenever an interstitial opens, so the time limits count from the
		/// last ad.
		/// </summary>
		private float _startTime;		// Time of launch or of the last interstitial
		private bool _rvShownDuringSession = false;
		
		/// <summary>
		/// These starting values are replaced by the config read in OnEnable, which uses defaults
		/// of 10 and 180 seconds.
		/// </summary>
		private float _minTime = 60f;	// Minimum amount of total session time before interstitial can show
		private float _maxTime = 600;	// Max amount of total session time before interstitial will show

		public InterstitialHook() {}

		protected override void OnEnable()
		{
			base.OnEnable();
			
			_startTime = Time.time;
			_pattern = new InterstitialPattern("1;2");
			
			UpdateConfig();

			Interstitial.OnOpen += OnInterstitialOpen;
			Video.OnClose += OnVideoClose;
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			Interstitial.OnOpen -= OnInterstitialOpen;
			Video.OnClose -= OnVideoClose;
		}

		private void UpdateConfig()
		{
			// Config is reread on every Poi, so remote changes take effect without re-enabling.
			_pattern.UpdatePattern( Container.app.config.get<string>(Config.SessionPattern, "1;2"));
			_minTime = Container.app.config.get(Config.MinPoiTime, 10);
			_maxTime = Container.app.config.get(Config.MaxPoiTime, 180);
		}

		protected override void OnSessionReady()
		{ }

		protected override void OnSessionStart()
		{
			_rvShownDuringSession = false;
		}

		/// <summary>
		/// A session that had an ad or rewarded video does not advance the pattern. Poi then
		/// consumes that grace flag.
		/// </summary>
		protected override void OnSessionFinish( Map instance )
		{
			// Does not ping if an interstitial or rewarded video was shown during the session.
			if ( !_rvShownDuringSession ) {
				Log.v("InterstitialHook: Ping");
				_pattern.Ping();
			}

			Poi();
		}

		
		public void Poi()
		{
			UpdateConfig();
			
			var builder = new System.Text.StringBuilder();
			builder.Append("InterstitialHook: Poi()\r\n");
			builder.Append("-----------------------------------\r\n");

			float currTime = UnityEngine.Time.time;
			bool shouldShow = _pattern.ShouldShow();
			bool minTimeCheck = (currTime - _startTime) >= _minTime;
			bool maxTimeCheck = (currTime - _startTime) >= _maxTime;

			builder.Append(string.Format("MinTime: {0}\r\n", _minTime));
			builder.Append(string.Format("MaxTime: {0}\r\n", _maxTime));
			builder.Append(string.Format("Passed Session Count: {0}\r\n", shouldShow));
			builder.Append(string.Format("In Session Grace: {0}\r\n", _rvShownDuringSession));
			
			// An interstitial or rewarded video was shown during the session.
			if ( _rvShownDuringSession ) {
				_rvShownDuringSession = false;
				
				builder.Append("-----------------------------------\r\n");
				Log.v( builder.ToString() );
				return;
			}
			
			// An ad shows only after the minimum time has passed, and then when either the pattern
			// count is reached or the maximum time has passed. OnShow advances the pattern before
			// showing.
			if ( minTimeCheck ) {
				if ( maxTimeCheck || shouldShow ) {
					_pattern.OnShow();
					Interstitial.Show( "is_session_finish" );
				}
			}

			builder.Append("-----------------------------------\r\n");
			Log.v( builder.ToString() );
		}

		/// <summary>
		/// Every interstitial, including ones shown by this hook, restarts the timer and clears the
		/// ping count.
		/// </summary>
		private void OnInterstitialOpen()
		{
			_rvShownDuringSession = true;
			_pattern.ResetPings();
			_startTime = Time.time;
		}

		private void OnVideoClose()
		{
			_rvShownDuringSession = true;
		}
	}
}
