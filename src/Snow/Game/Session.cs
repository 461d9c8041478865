using Snow.Core;

namespace Snow.Game
{
	/// <summary>
	/// The instance Map holds the run state: started, paused and finished flags plus any data that
	/// subclasses add.
	/// </summary>
	public abstract class Session : Snow.Core.Object
	{
		/* Convenience Classes */
		public static class States
		{
			public const string Started = "started";
			public const string Paused = "paused";
			public const string Finished = "finished";
		}
		
		/* Callback for when the Session is reset */
		public event Act OnReset;
		/* Callback for when a Session has started */
		public event Act OnStart;
		/* Callback for when the Session has officially been finished */
		public event Act<Map> OnFinish;
		/* Callback for when the Session is Paused */
		public event Act OnPause;
		/* Callback for when the Session is Resumed */
		public event Act OnResume;
		
		public Map Config = new Map();

		/* Sub class override methods */
		protected abstract void onSessionReset();
		protected abstract void onSessionStart();
		protected abstract void onSessionFinish();
		protected abstract void onSessionPause();
		protected abstract void onSessionResume();

		protected Session() {}
		
		/// <summary>
		/// Discards all instance data and Config before notifying.
		/// </summary>
		public void Reset()
		{
			_instance = new Map();
			Config = new Map();
			onSessionReset();

			if (OnReset != null) {
				OnReset();
			}
		}
		
		public void StartSession()
		{
			StartSession(new Map());
		}
		
		/// <summary>
		/// Ignored while the current instance is already marked started. Reset or a new instance is
		/// needed before another run.
		/// </summary>
		public void StartSession( Map config )
		{
			bool alreadyStarted = this.has(States.Started);
			if ( !alreadyStarted )
			{
				_instance = new Map();
				Config = config;
				onSessionStart();
				// The started flag is set after onSessionStart, so subclass data written there
				// lives in the new instance.
				_instance.on(States.Started);

				if (OnStart != null) {
					OnStart();
				}
			}
		}

		/// <summary>
		/// OnFinish receives the instance before onSessionFinish runs. Listeners such as analytics
		/// read the final data first.
		/// </summary>
		public void Finish()
		{
			bool started = this.has( States.Started );
			bool alreadyFinished = this.has(States.Finished);

			if ( started && !alreadyFinished ) {
				_instance.on(States.Finished);
				
				if (OnFinish != null) {
					OnFinish( _instance );
				}
				
				onSessionFinish();
			}
		}

		/// <summary>
		/// Does nothing before start or after finish. Repeated pauses still call onSessionPause
		/// each time.
		/// </summary>
		public void Pause()
		{
			bool started = this.has( States.Started );
			bool alreadyFinished = this.has( States.Finished );
			
			if ( started && !alreadyFinished ) {
				onSessionPause();
				_instance.on( States.Paused );
				if (OnPause != null) {
					OnPause();
				}
			}
		}

		public void Resume()
		{
			bool paused = this.has( States.Paused );
			if (paused) {
				onSessionResume();
				_instance.off( States.Paused );
				if (OnResume != null) {
					OnResume();
				}
			}
		}
	}
}
