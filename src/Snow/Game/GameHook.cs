/*
 * Base for components on a Game that follow its current session. OnStart finds the Game on the
 * container's GameObject. OnEnable binds to the session already set, if any, and to
 * OnSessionReady, and OnDisable detaches all of it. Subclasses receive the ready, start and finish
 * callbacks.
 */
using System;
using Snow.Core;
using Object = Snow.Core.Object;

namespace Snow.Game
{
	/// <summary>
	/// Hooks into a Game object and various session events.
	/// </summary>
	public abstract class GameHook : BaseComponent
	{
		protected Session session { get; private set; }
		
		protected Game game;

		protected override void OnStart()
		{
			game = Container.gameObject.GetComponent<Game>();
		}

		protected override void OnEnable()
		{
			onSession( game.Session );
			game.OnSessionReady += onSession;
		}
		protected override void OnDisable()
		{
			game.OnSessionReady -= onSession;
			if ( session ) {
				session.OnStart -= OnSessionStart;
				session.OnFinish -= OnSessionFinish;
				session = null;
			}
		}
		
		protected abstract void OnSessionReady();
		protected abstract void OnSessionStart();
		protected abstract void OnSessionFinish(Map instance);

		/// <summary>
		/// Only a non-null session that differs from the bound one causes rebinding and
		/// OnSessionReady. Null or the same session does nothing, so a repeated Game broadcast does
		/// not notify the subclass twice.
		/// </summary>
		private void onSession( Session session )
		{
			bool hasChanged = (session != null) && (this.session == null || !this.session.Equals( session ));
			bool oldExists = this.session != null;

			if (hasChanged) {
				if ( oldExists ) {
					this.session.OnStart -= OnSessionStart;
					this.session.OnFinish -= OnSessionFinish;
				}
				
				this.session = session;
				
				this.session.OnStart += OnSessionStart;
				this.session.OnFinish += OnSessionFinish;

				OnSessionReady();
			}
		}
	}
}
