/*
 * Runs one kick. Starting the session reads the force meter, turns it into a kick force, waits for
 * the character to touch the ball and throws it, then measures how far it travels along z. When
 * the ball reports that it has stopped, the result is scored, cash is computed and a distance
 * marker drops at the ball; OnStop follows 2.2 seconds later. Finishing removes a non-best marker,
 * restores normal time and resets. Results reach other code through session values stored under
 * Keys, through the events, and through the static TimeMultiplier.
 */
using UnityEngine;
using System.Collections;
using Snow.Core;
using Foot;
using DG.Tweening;
using UnityEngine.Events;
using TMPro;
using UnityEngine.UI;
using Snow.Services;
using Snow.Game;
using Gartafen.Services;

namespace Foot
{
	public class FootSession : Session
	{
		/// <summary>
		/// Names under which per-session results are stored with put and read back with get.
		/// </summary>
		public static class Keys{
			public const string Ball					= "ball";
			public const string IsPerfect			= "is_perfect";
			public const string CashCollected		= "cash_collected";
			public const string Distance			= "distance";
		}

		public event Act OnPerfect;
		public event Act OnThrow;
		public event Act OnStop;

		[SerializeField] AnimationCurve _kickPowerCurve;
		[Header("Sounds")]
		[SerializeField] AudioClip _startSound;
		[SerializeField] AudioClip _kickSound;
		[SerializeField] AudioClip _postDistanceSound;
		[SerializeField] AudioClip _perfectKickSound;
		[Header("Children")]
		[SerializeField] Transform _ballParent;
		[SerializeField] GameObject _cameraObject;
		[Header("Prefabs")]
		[SerializeField] FootBall _ballPrefab;
		[SerializeField] GameObject _postDistancePrefabNormal;
		[SerializeField] GameObject _postDistancePrefabBest;
		[Header("Force Meter")]
		[SerializeField] ForceMeter _forceMeter;
		[Header("Tutorila")]
		[SerializeField] Text _helpTapText;


		FootGame _game;
		FootCamera _camera;
		FootCharacter _character;
		FootBall _ball;
		bool _started;
		bool _ballTouched;
		bool _isBestDistance;
		public bool ballThrown;
		Transform _postDistance;
		Transform _exBestDistanceMarker;
		/// <summary>
		/// Forward and upward launch direction; the sideways miss offset is added to x before
		/// normalizing.
		/// </summary>
		public Vector3 InitialThrowDirection = new Vector3(0, .5f, 1);

		public float Distance { get; private set; }
		public static float TimeMultiplier { get; private set; }

		[Header("Game Values")]
		[SerializeField] float _perfectOffset = .03f;
		[SerializeField] float _maxXOffset = .5f;
		[SerializeField] float _baseKickPower = 2777f;
		[SerializeField] float _baseBounciness = .3f;
		[SerializeField] float _jumpPowerCoeficient = .1f;

		void Awake()
		{
			InternetChecker.Start();

			_character = transform.getChild <FootCharacter>();
			_camera = _cameraObject.GetComponent <FootCamera>();
			_game = transform.getParent <FootGame>();




			SendEventDaysPlayed();
			// This counter runs on each Awake of this component, not on each kick;
			// UpdateBallKickCount counts ball touches.
			UpdateGamePlayedCound();
			InitBestDistansMark();
		}

		void UpdateGamePlayedCound()
		{
			int val;

			if (!PlayerPrefs.HasKey ("games_played")) {
				PlayerPrefs.SetInt ("games_played",1);
				val = 1;
			} else {
				val = PlayerPrefs.GetInt ("games_played") + 1;
				PlayerPrefs.SetInt ("games_played", val);
			}

			Analytics.Log ("games_played","games_played",val);
		}

		void UpdateBallKickCount()
		{
			int val;

			if (!PlayerPrefs.HasKey ("total_ball_kick")) {
				PlayerPrefs.SetInt ("total_ball_kick",1);
				val = 1;
			} else {
				val = PlayerPrefs.GetInt ("total_ball_kick") + 1;
				PlayerPrefs.SetInt ("total_ball_kick", val);
			}

			Analytics.Log ("total_ball_kick","total_ball_kick",val);
		}

		protected override void onSessionReset()
		{
			// The tap hint appears only on the first reset ever; only the key's presence matters,
			// not its value.
			if (!PlayerPrefs.HasKey ("tutorial")) {
				_helpTapText.DOFade (1, 0.25f);
				PlayerPrefs.SetInt ("tutorial",0);
			}
			_camera.Reset();
			ResetBall();
			_forceMeter.Reset();
		}

		void ResetBall()
		{
			// A new ball instance is created on every reset, and StartSessionCorutine subscribes
			// OnStopped to that instance.
			_ballParent.Remove <FootBall>();
			_ball = _ballParent.AddLocalReset <FootBall>(_ballPrefab);
		}

		protected override void onSessionStart()
		{
			Log.v("FootSession: Started");

			Distance = 0;
			_started = true;
			ballThrown = false;

			_ballTouched = false;
			this.put(Keys.Ball, _ball);

			StartCoroutine(StartSessionCorutine());
		}
		IEnumerator StartSessionCorutine()
		{
			_helpTapText.DOFade (0, 0.25f);
			yield return new WaitForEndOfFrame();
			// Upgrade and level bonuses are percentages: strength 20% and level 10% give a
			// multiplier of 1 + 0.2 + 0.1 = 1.3.
			float strengthUpgradePercentIncrease = 1.0f + (_game.GetUpgradePercent ("strength") * 0.01f);
			int bouncinessUpgradePercentIncrease = _game.GetUpgradePercent ("bounciness");
			if (_game.GetLevelPercentIncrease() != 0) {
				strengthUpgradePercentIncrease += (_game.GetLevelPercentIncrease() * 0.01f);
			}

			float kickPowerCoeficient = 1.0f;
			float xPower = 0;

			// Negating the reading flips which side of the meter steers the ball left or right.
			float forceMeterValue = _forceMeter.Force * -1;
			bool isPerfect = Mathf.Abs(forceMeterValue) <= _perfectOffset;

			this.put(Keys.IsPerfect, isPerfect);

			if (!isPerfect)
			{
				// A missed kick scales power by the curve and steers sideways in proportion. With
				// _maxXOffset 0.5, a reading of -0.5 gives xPower -0.25, so the direction (-0.25,
				// 0.5, 1) is normalized before scaling.
				kickPowerCoeficient = _kickPowerCurve.Evaluate(forceMeterValue);
				float sign = (forceMeterValue > 0) ? 1 : -1;
				xPower = Mathf.Lerp(0, _maxXOffset, Mathf.Abs(forceMeterValue));
				xPower *= sign;
			}

			// calculate velocity
			float kickPowerMultiplier = _baseKickPower * kickPowerCoeficient * strengthUpgradePercentIncrease;
			var kickForce = (InitialThrowDirection + new Vector3(xPower, 0, 0)).normalized * kickPowerMultiplier;
			// Bounciness 50% turns the base 0.3 into 0.3 * 150 / 100 = 0.45.
			float bounciness = _baseBounciness * ((100 + bouncinessUpgradePercentIncrease) / 100f);
			// The estimate treats kickForce as applied over one physics step: vertical speed is F
			// * dt / m, and flight time is twice that over gravity. Negative gravity makes the
			// result positive. The time scale is t / t^0.65 = t^0.35, clamped to 1..5, so t = 8
			// gives about 2.07.
			float timeEstimation = -2 * kickForce.y * Time.fixedDeltaTime / (_ball.Rigidbody.mass * Physics.gravity.y);
			float desiredTime = Mathf.Pow (timeEstimation, 0.65f);
			float newTimeScele = Mathf.Clamp (timeEstimation / desiredTime , 1f, 5f);

			// stop meter and kick
			_forceMeter.Stop();
			_character.Kick();

			// notify is perfect
			if (isPerfect && OnPerfect != null ) {
				Sound.Play (_perfectKickSound , 1);
				Camera.main.DOShakePosition (.8f, 2f, 10, 90, true);
			OnPerfect();

			}

			// wait for player to make juggling
			yield return new WaitForSeconds(0.125f);

			// wait for user to kick the ball
			while (!_ballTouched)
				yield return new WaitForEndOfFrame();

			// prepare ball
			_ball.SetBounciness(bounciness);
			// SetForce receives the kick power scaled by the jump coefficient and by the same
			// bounciness upgrade percentage.
			_ball.SetForce (kickPowerMultiplier * _jumpPowerCoeficient * (1 + _game.GetUpgradePercent ("bounciness") * 0.01f));

			// throw ball
			_ball.Throw(kickForce);
			// ballThrown turns on distance tracking in Update and holds back the offline earnings
			// dialog in FootScreen.
			ballThrown = true;
			if (OnThrow != null) OnThrow();

			// track ball
			_camera.StartFollow(_ball);
			_ball.OnStop +=OnStopped;

			yield return new WaitForSeconds(.125f);
			Sound.Play (_kickSound , 1);

			ScaleTime (newTimeScele);

		}

		public void ScaleTime(float newTimeScale)
		{
			TimeMultiplier = newTimeScale;
			_camera.SlowMotion(newTimeScale, .3f);
		}
		public void ScaleTimeToSpeed(Rigidbody rigidbody, Vector3 force, float targetDuration)
		{
			int stopFrame; // can be used to track when ball is stopping
			rigidbody.CalculateMovement(75, 50, Vector3.zero, force, out stopFrame);
			// For example, a stop frame of 300 with a target of 100 gives 3; the result is held
			// between 1 and 5.
			TimeMultiplier = Mathf.Min(5, Mathf.Max(1f, stopFrame / targetDuration));

			_camera.SlowMotion(TimeMultiplier, .3f);
		}


		public void NotifyBallTouched()
		{
			UpdateBallKickCount ();

			_ballTouched = true;
		}

		void Update()
		{
			if (_started)
			{
			if (ballThrown) {

					// Distance keeps the latest positive z offset of the ball from the session;
					// readings at or behind the session leave the previous value.
					var z = _ball.transform.position.z - transform.position.z;
					if (z > 0)
					{
						Distance = z;
					}
			}
			}
		}

		internal void OnStopped()
		{
			Log.v("FootSession(): OnStopped");

			// Stats are recorded before the stop coroutine, so _isBestDistance and Keys.Distance
			// are ready when the marker is built.
			RecordStats();

			StartCoroutine(StopSession());
		}

		IEnumerator StopSession()
		{
			_camera.SlowMotion(1f, .25f);

			if (!_isBestDistance) {
				_postDistance = transform.Add(_postDistancePrefabNormal , true) .transform;
			} else{
				_postDistance = transform.Add (_postDistancePrefabBest, true).transform;
				Analytics.Log ("User_best_distance" , "User_best_distance" , this.get <float>(Keys.Distance));
			}


			_postDistance.GetComponentInChildren <TextMeshPro>().text = string.Format("{0:0.} m", this.get <float>(Keys.Distance));
			// The marker starts at (-1, +2, -1) from the ball and drops 1.9 units over half a
			// second.
			var startPos = new Vector3(-1, 0, -1);
			startPos.y += 2;
			_postDistance.transform.position = _ball.transform.position + startPos;
			_postDistance.DOPunchScale(new Vector3 (0 ,0 , -.2f) , .5f);
			_postDistance.DOMoveY(_postDistance.transform.position.y - 1.9f, .5f).SetEase(Ease.OutBack).onComplete = delegate(){
				Sound.Play(_postDistanceSound);
				_postDistance.GetComponentInChildren <LineHolder>().line.gameObject.SetActive (true);

				// A new best marker's position is saved, and it replaces the previous best marker,
				// which is removed.
				if (_isBestDistance) {
					SaveBMarkPos (_postDistance.position);
					if(_exBestDistanceMarker){
						transform.Remove (_exBestDistanceMarker.gameObject);
						_exBestDistanceMarker = _postDistance.transform;
					}else{
						_exBestDistanceMarker = _postDistance.transform;
					}
				}
			};

			yield return new WaitForSeconds (2.2f);

			if (OnStop != null ) OnStop();


		}

		void RecordStats()
		{
			var distance = Distance;
			var bestDistance = app.stats.get(Constants.Stats.BestDistance , 0f);
			if (distance > bestDistance)
			{
				_isBestDistance = true;

				app.stats.set(Constants.Stats.BestDistance, distance);
				Leaderboards.Report((long)distance);
			}else{
				_isBestDistance = false;
			}

			// Cash is (0.6 + 0.03 per level) times distance, truncated: level 10 and 200 m give
			// 0.9 * 200 = 180.
			float cashRate = .6f;
			int level = (int)app.stats.get(Constants.Stats.Level, 1);
			cashRate += level * 0.03f;
			var totalGoldGot = (int)(cashRate * distance);

			this.put(Keys.CashCollected, totalGoldGot);
			this.put(Keys.Distance, distance);
		}

		protected override void onSessionFinish()
		{
			StartCoroutine (SessionFinishCo ());
		}
		IEnumerator SessionFinishCo()
		{
			// Only a normal marker is removed; a best-distance marker stays in the scene across
			// sessions.
			if (_postDistance && !_isBestDistance) {
				transform.Remove (_postDistance.gameObject);
			}
			Time.timeScale = 1;
			TimeMultiplier = 1f;
			_started = false;
			ballThrown = false;
			yield return new WaitForSeconds(.25f);
			Reset();

			System.GC.Collect ();
		}
		void SendEventDaysPlayed()
		{
			// The else-if chain logs at most one milestone per call, checking 7 days before 5 and
			// 2. At 7 days with nothing logged yet, the first call logs the 7-day event, the next
			// the 5-day one, then the 2-day one.
			if (app.stats.get("consecutive_days" , 0f) >= 7 && !PlayerPrefs.HasKey("played7") ) {
				PlayerPrefs.SetInt("played7" , 1);
				Analytics.Log ("Played7ConsecutiveDays");
			} else if (app.stats.get("consecutive_days" , 0f) >= 5 && !PlayerPrefs.HasKey("played5")) {
				PlayerPrefs.SetInt("played5" , 1);
				Analytics.Log ("Played5ConsecutiveDays");
			} else if (app.stats.get("consecutive_days" , 0f) >= 2 && !PlayerPrefs.HasKey("played2")) {
				PlayerPrefs.SetInt("played2" , 1);
				Analytics.Log ("Played2consecutiveDays");
			}
		}

		void InitBestDistansMark()
		{
			// Rebuilds the best marker from the saved position, applying the same offset and drop
			// as StopSession, instantly.
			if (app.stats.get (Constants.Stats.BestDistance, 0f) > 0 ) {
				_postDistance = transform.Add (_postDistancePrefabBest, true).transform;
				_postDistance.GetComponentInChildren <TextMeshPro>().text = string.Format("{0:0.} m",  app.stats.get(Constants.Stats.BestDistance , 0f));
				var startPos = new Vector3(-1, 0, -1);
				startPos.y += 2;
				_postDistance.transform.position = GetBMarkPos()+ startPos;
				_postDistance.DOMoveY(_postDistance.transform.position.y - 1.9f, 0);
				_postDistance.GetComponentInChildren <LineHolder>().line.gameObject.SetActive (true);
				_exBestDistanceMarker = _postDistance.transform;
			}
		}

		void SaveBMarkPos(Vector3 pos)
		{
			PlayerPrefs.SetFloat ("bMarkX" , pos.x);
			PlayerPrefs.SetFloat ("bMarkY" , pos.y);
			PlayerPrefs.SetFloat ("bMarkZ" , pos.z);
		}
		Vector3 GetBMarkPos()
		{
			float x , y , z;
			x = PlayerPrefs.GetFloat ("bMarkX");
			y = PlayerPrefs.GetFloat("bMarkY");
			z = PlayerPrefs.GetFloat("bMarkZ");
			return new Vector3 (x , y , z);
		}
		protected override void onSessionPause() {} 
		protected override void onSessionResume() {} 
	}
}
