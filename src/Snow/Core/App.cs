using System;
using System.Collections;
using System.Collections.Generic;
using Snow.Utils;
using UnityEngine;

namespace Snow.Core
{
	/// <summary>
	/// The application root: holds the save file and its storages, the config, the preferences,
	/// the virtuals and the services. Its Awake runs before every other script's Awake, so app is
	/// set before anyone reads it.
	/// </summary>
	[DefaultExecutionOrder(-1000)]
	public abstract class App : Object
	{
		public new static App app { get; private set; }

		public event Act OnStart;

		public PersistedFile saveFile { get; private set; }
		public Storage<float> stats { get; private set; }
		public Storage<float> currencies { get; private set; }
		public Storage<bool> unlocks { get; private set; }
		public Storage<bool> toggles { get; private set; }
		public Storage<bool> missions { get; private set; }
		public Storage<string> slots { get; private set; }
		public Map config { get; private set; }
		public Preferences prefs { get; private set; }
		public List<Virtual> virtuals { get; private set; }
		public List<Service> services { get; private set; }

		private const string SaveFileName = "SaveFile.es3";
		private const string LaunchedKey = "app-launched";
		private const string LastLaunchDayKey = "app-last-launch-day";

		/// <summary>
		/// On the first launch ever (no launch saved yet) "is_first_launch" goes on the instance map
		/// for this run only, and the launch is recorded in the save file.
		/// </summary>
		protected virtual void Awake()
		{
			app = this;

			saveFile = new PersistedFile( SaveFileName );
			stats = new Storage<float>( saveFile, "stats" );
			currencies = new Storage<float>( saveFile, "currencies" );
			unlocks = new Storage<bool>( saveFile, "unlocks" );
			toggles = new Storage<bool>( saveFile, "toggles" );
			missions = new Storage<bool>( saveFile, "missions" );
			slots = new Storage<string>( saveFile, "slots" );
			config = new Map();
			prefs = new Preferences();
			virtuals = new List<Virtual>( Resources.LoadAll<Virtual>( "Virtuals" ) );
			services = new List<Service>( GetComponentsInChildren<Service>() );

			if ( !saveFile.HasKey( LaunchedKey ) ) {
				this.put( "is_first_launch", true );
				saveFile.SetValue( LaunchedKey, true );
			}

			// "consecutive_days" rises on a launch the day after the last one, and starts again at 1 after a missed day.
			var today = Times.startOfDay;
			var lastLaunchDay = new DateTime( saveFile.getValue( LastLaunchDayKey, 0L ) );
			if ( today == lastLaunchDay.AddDays( 1 ) ) {
				stats.set( "consecutive_days", stats.get( "consecutive_days", 0f ) + 1 );
			} else if ( today != lastLaunchDay ) {
				stats.set( "consecutive_days", 1 );
			}
			saveFile.SetValue( LastLaunchDayKey, today.Ticks );
		}

		protected override void Start()
		{
			base.Start();
			StartCoroutine( StartWhenServicesStarted() );
		}

		/// <summary>
		/// App runs first, so its Start comes before the services' Starts; one frame later every
		/// service has run its Start.
		/// </summary>
		private IEnumerator StartWhenServicesStarted()
		{
			yield return null;

			StartApp();

			if ( OnStart != null ) {
				OnStart();
			}
		}

		protected abstract void StartApp();

		/// <summary>
		/// The save file reaches disk only on Sync, so it is synced whenever the application may be
		/// about to end.
		/// </summary>
		void OnApplicationPause( bool paused )
		{
			if ( paused ) {
				saveFile.Sync();
			}
		}

		void OnApplicationQuit()
		{
			saveFile.Sync();
		}
	}
}
