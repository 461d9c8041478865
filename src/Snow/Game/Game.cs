/*
 * Owns the active Session and re-broadcasts its reset, start and finish events with the session
 * attached. It also fires OnSessionReady each time a session is set. Awake attaches and enables
 * the interstitial and analytics hooks, but their enable work waits for Start. There, base.Start
 * runs them before any session is looked up, so they are already listening when SetSession raises
 * OnSessionReady.
 */
using System;
using Snow.Core;
using Snow.Services;
using UnityEngine;
using Object = Snow.Core.Object;

namespace Snow.Game
{
	public class Game : Object
	{
		[SerializeField]
		private Session DefaultSessionPrefab;

		public Session Session { get; private set; }
		
		private InterstitialHook _interstitialHook = new InterstitialHook();
		private SessionAnalytics _sessionAnalytics = new SessionAnalytics();

		public event Act<Session> OnSessionReady;
		public event Act<Session> OnSessionReset;
		public event Act<Session> OnSessionStart;
		public event Act<Session> OnSessionFinish;

		protected virtual void Awake()
		{
			this.AddComponent( _interstitialHook );
			this.AddComponent( _sessionAnalytics );
			_interstitialHook.Enable();
			_sessionAnalytics.Enable();
		}
		
		protected override void Start()
		{
			base.Start();
			
			// A Session among the children is preferred, and DefaultSessionPrefab is spawned only
			// when none exists. Without either, no session is set.
			var sessionComp = GetComponentInChildren<Session>();
			if ( !sessionComp ) {
				if ( DefaultSessionPrefab ) {
					sessionComp = transform.Add( DefaultSessionPrefab );
				}
			}

			if ( sessionComp ) {
				SetSession( sessionComp );
			}
		}

		/// <summary>
		/// Setting the same session again skips rebinding but still resets it and raises
		/// OnSessionReady. A different session replaces the old one, whose handlers are removed and
		/// whose GameObject is destroyed.
		/// </summary>
		public void SetSession( Session session )
		{
			bool oldExists = ( this.Session != null );
			bool hasChanged = ( session != null ) && ( this.Session == null || !this.Session.Equals( session ) );

			if ( session ) {
				Log.v( "Setting session: {0}", session );
				
				// If this is a new session, remove old event listeners
				if ( hasChanged ) {
					if ( oldExists ) {
						this.Session.OnReset -= sessionReset;
						this.Session.OnStart -= sessionStarted;
						this.Session.OnFinish -= sessionFinished;
						
						if ( this.Session ) {
							Destroy( this.Session.gameObject );
						}
					}

					this.Session = session;

					this.Session.OnReset += sessionReset;
					this.Session.OnStart += sessionStarted;
					this.Session.OnFinish += sessionFinished;
				}

				this.Session.Reset();

				if ( OnSessionReady != null ) {
					OnSessionReady( this.Session );
				}
			}
		}

		private void sessionReset()
		{
			if ( OnSessionReset != null ) {
				OnSessionReset( this.Session );
			}
		}
		
		private void sessionStarted()
		{
			if ( OnSessionStart != null ) {
				OnSessionStart( this.Session );
			}
		}
		
		private void sessionFinished(Map sessionInstance)
		{
			if ( OnSessionFinish != null ) {
				OnSessionFinish( this.Session );
			}
		}
	}
}
