/*
 * Switches the screen's UI groups in step with the kick session. The home group fades out when a
 * session starts, and the post-session group fades in when the ball stops. A full-screen fader
 * covers the swap back to home when the session finishes. The session is known only once FootGame
 * raises OnSessionReady; its events are hooked up then, and a tap on the input button starts it.
 * The offline earnings dialog is shown at startup and on resume when enough earnings have built
 * up.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Snow.Core;
using UnityEngine.UI;
using Object = Snow.Core.Object;

namespace Foot
{
	public class FootScreen : Object
	{
		FootSession _session;
		bool _started;

		[Header("UI Groups")]
		[SerializeField] CanvasGroup _homeUIGroup;
		[SerializeField] CanvasGroup _sessionUIGroup;
		[SerializeField] CanvasGroup _postSessionUIGroup;
		
		[Header("Dialogs")]
		[SerializeField] OfflineEarningsDialog _offlineEarningDialog;

		[Header("Child")]
		[SerializeField] SButton _tabInput;
		[SerializeField] Image _fader;

		void Awake()
		{
			FootGame.instance.OnSessionReady +=(session) =>
			{
				_session = session as FootSession;
				_session.OnStart += OnSessionStart;
				_session.OnStop += OnBallStop;
				_session.OnFinish += OnSessionFinish;

				_tabInput.onDown +=()=>{
					_session.StartSession();
				};
			};


		}
		protected override void Start ()
		{
			base.Start ();

			CheckOfflineEarnings();
			_started = true;
		}

		void OnApplicationPause(bool paused)
		{
			// _started stops a resume that arrives before Start from running the check; Start does
			// the first check itself.
			if (!paused && _started) {
				CheckOfflineEarnings();
			}
		}

		void OnEnable()
		{
			if (_session)
			{
				_session.OnStart += OnSessionStart;
				_session.OnStop += OnBallStop;
				_session.OnFinish += OnSessionFinish;
			}	
		}

		void OnDisable()
		{
			if (_session)
			{
				_session.OnStart -= OnSessionStart;
				_session.OnStop -= OnBallStop;
				_session.OnFinish -= OnSessionFinish;
			}
		}

		void CheckOfflineEarnings(){
			var totalGoldGot = (int) app.currencies.get(Currencies.OfflineEarnings , 0);

		 // The dialog is held back while a ball is in flight.
		 if (totalGoldGot >= FootGame.OfflineEarningsThreshold && !_session.ballThrown) {
				_offlineEarningDialog.gameObject.SetActive (true);
			}
		}

		#region Handlers

		void OnSessionStart()
		{
			StartCoroutine(SessionStartTransition());
		}

		public IEnumerator SessionStartTransition()
		{
			_homeUIGroup.DOFade(0, 0.25f);
			yield return new WaitForSeconds(.5f);

			_sessionUIGroup.gameObject.SetActive(true);
			_sessionUIGroup.alpha = 0f;
			
			_sessionUIGroup.DOFade(1, 3f).SetEase(Ease.Linear);
		}

		void OnBallStop()
		{
			StartCoroutine(OnBallStopCr());
		}

		IEnumerator OnBallStopCr()
		{
			float dalay = .2f;
			_postSessionUIGroup.gameObject.SetActive(true);
			// Activating at alpha 0 keeps the group invisible until the fade begins after the
			// short delay.
			_postSessionUIGroup.alpha = 0f;
			yield return new WaitForSeconds(dalay);
			_postSessionUIGroup.GetComponent <SessionFinishUI>().PlayShowSound();
			_postSessionUIGroup.DOFade(1, .4f);
		}

		void OnSessionFinish(Map instance)
		{
			// The groups are swapped only once the fader is fully opaque, so the session and
			// post-session UI vanish out of sight.
			_fader.DOFade (1, 0.25f).SetEase(Ease.Linear).onComplete = delegate {
				_sessionUIGroup.DOFade(0, 0).onComplete = delegate {
					_sessionUIGroup.gameObject.SetActive(false);
				};

				_postSessionUIGroup.gameObject.SetActive(false);
				_fader.DOFade (0, 1);
				_homeUIGroup.DOFade(1, .25f);
			};
		}

		#endregion
	}
}
