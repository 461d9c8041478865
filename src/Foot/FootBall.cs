/*
 * Drives the player's ball through one throw. It loads the equipped or a level-gated random ball
 * model, launches the rigidbody with upgrade-scaled drag and a spin, and checks each physics step
 * for out-of-bounds or stopping. While airborne it periodically grants currency; trigger pickups
 * grant rewards or an extra jump through a shared collect animation. When it stops, it raises
 * OnStop and freezes the body a second later. Collisions decay bounciness and end the airborne
 * rewards, so the order of launch, collision and stop decides how many rewards are paid.
 */
using DG.Tweening;
using System;
using System.Collections;
using Foot.Virtuals;
using Gartafen;
using Gartafen.Services;
using Snow.Core;
using Snow.Services;
using System.Linq;
using UnityEngine;

namespace Foot
{
    public class FootBall : global::Snow.Core.Object
    {
        [SerializeField]
        bool _isPreview;
        [SerializeField]
        private float _previewRotateSpeed = 1f;

        [Header("Sounds")]

        [SerializeField]
        private AudioClip _popSound;

        [SerializeField]
        private AudioClip _collectSound;

        [Header("Effects")]
        [SerializeField]
        private Transform _stickyObjects;

        [SerializeField]
        private GameObject _perfectTrail;

        [SerializeField]
        private GameObject _jumpTrail;

        [Header("Ball Collect")]
        [SerializeField]
        private SpriteRenderer _collectSprite;

        [SerializeField]
        private Transform _collectSpriteParent;

        /// <summary>
        /// World rotations captured in Awake, reapplied every physics step so the collect sprite
        /// and sticky objects do not spin with the ball.
        /// </summary>
        private Quaternion _initialCollectSpriteRotation;

        private Quaternion _initialStickyRotation;

        private Coroutine _airCollectCo;
        private bool _isCollecting;
        private float _force;

        private Vector3 _baseJumpForce;

        /// <summary>
        /// Reset on every Jump call: 0 until the "TutorialUpgrade" pref exists, otherwise 3.
        /// </summary>
        private int MaxJumps = 3;
        private Ball _ball;

        [SerializeField]
        private GameObject _ballModel;

        private double _lastJumpTime;
        private int _totalJumps;

        const float AirCollectDelay = 3f;
        /// <summary>
        /// Set half a second after launch; until then ThrowUpdate does not run, so the slow start
        /// of a throw cannot trigger Stopped.
        /// </summary>
        bool _throwed;
        bool _stopped;
        bool _isPerfect;
        private Collider[] _colliders;
        public Rigidbody Rigidbody
        {
            get;
            private set;
        }

        private FootGame _game;

        private GameEnvironment _environment;

        #region Unity

        void Awake()
        {
            Rigidbody = gameObject.GetComponent<Rigidbody>();
            _game = FootGame.instance;
            _environment = _game.transform.getChild<GameEnvironment>();

            // Kinematic until ThrowCoroutine releases it, and again after Freeze, so the ball only
            // simulates during a throw.
            Rigidbody.isKinematic = true;

            _initialCollectSpriteRotation = _collectSpriteParent.transform.rotation;
            _initialStickyRotation = _stickyObjects.rotation;

            _baseDrag = Rigidbody.drag;
            _baseJumpForce = new Vector3(0, .5f, 0);
        }

        void OnEnable()
        {
            app.slots.onUpdate += UpdateBall;
            UpdateBall();
        }

        void OnDisable()
        {
            app.slots.onUpdate -= UpdateBall;
        }

        /// <summary>
        /// Runs on enable and whenever slots change. A "random" slot (any letter case) picks
        /// uniformly among balls whose MinimumLevel is at or below the player's level, which
        /// defaults to 1. For example, at level 3 a ball with MinimumLevel 5 is excluded.
        /// </summary>
        private void UpdateBall()
        {
            var oldBall = _ball;
            var slot = app.slots.get(Constants.Slots.Ball);
            var isRandom= slot.Equals("random",StringComparison.OrdinalIgnoreCase);

            if (!isRandom)
            {
                _ball = app.slots.getVirtual<Ball>(Constants.Slots.Ball);
            }
            else
            {
                var balls = Virtuals.get<Ball>();
                var selectableBalls = new System.Collections.Generic.List<Ball>();

                int level = (int)app.stats.get(Constants.Stats.Level, 1);
                foreach (var ball in balls)
                {
                    if (level >= ball.MinimumLevel)
                    {
                        selectableBalls.Add(ball);
                    }
                }

                _ball = Rand.Item(selectableBalls.ToArray());
            }

            // The model is rebuilt only when there was no previous ball or the id changed, so
            // re-selecting the same ball keeps the existing instance.
            if (oldBall == null || !oldBall.Id.Equals(_ball.Id))
            {
                transform.Remove(_ballModel);
                _ballModel = transform.Add(_ball.Prefab);
                _ballModel.transform.localPosition = Vector3.zero;
            }
        }

        public void Throw(Vector3 throwForce)
        {
            StartCoroutine(ThrowCoroutine(throwForce));
        }

        private IEnumerator ThrowCoroutine(Vector3 throwForce)
        {
            // Drag shrinks as the speed upgrade grows. Base drag 1 with a 50 percent upgrade gives
            // 1 / 1.5 ≈ 0.67.
            Rigidbody.drag = _baseDrag / (1 + (_game.GetUpgradePercent("speed") * 0.01f));
            transform.localEulerAngles = Vector3.zero;
            _ballModel.transform.localEulerAngles = Vector3.zero;

            Rigidbody.isKinematic = false;
            Rigidbody.AddForce(throwForce);
            // The perfect flag is read once per throw and also turns on the forward car-destroying
            // raycast in FixedUpdate.
            _isPerfect = _game.Session.has(FootSession.Keys.IsPerfect);

            if (_isPerfect)
            {
                // A perfect throw gets a fixed impulse spin about z. Otherwise each axis gets a
                // random 300–1000 torque in the default force mode.
                var torque = new Vector3(0, 0, 500f);
                Rigidbody.AddTorque(torque, ForceMode.Impulse);

                _perfectTrail.gameObject.SetActive(true);
            }
            else
            {
                var torqueX = Rand.Float(300f, 1000f);
                var torqueY = Rand.Float(300f, 1000f);
                var torqueZ = Rand.Float(300f, 1000f);
                var torque = new Vector3(torqueX, torqueY, torqueZ);

                Rigidbody.AddTorque(torque);
            }

            yield return new WaitForSeconds(0.5f);

            _throwed = true;

            _isCollecting = true;

            _airCollectCo = StartCoroutine(AirCollectCo());

            // Colliders are cached only here, so SetBounciness calls made before this point just
            // store the value, and this call applies it.
            _colliders = this.GetComponentsInChildren<Collider>();

            SetBounciness(_bounciness);
        }

        void FixedUpdate()
        {
            // The ball rotates under physics, so these children are snapped back to their stored
            // rotations each step, and the sticky objects follow the ball's position.
            _collectSpriteParent.rotation = _initialCollectSpriteRotation;
            _stickyObjects.position = transform.position;
            _stickyObjects.rotation = _initialStickyRotation;

            if (_throwed)
            {
                ThrowUpdate();
            }

            if (_isPerfect)
            {
                CarsDestroyerUpdate();
            }

            if (_isPreview)
            {
                transform.Rotate(Vector3.up, Time.deltaTime * _previewRotateSpeed); 
            }
        }

        /// <summary>
        /// Past XBoundOffset on either side, the sideways velocity is zeroed rather than reversed.
        /// Below 0.5 speed or below y -100, the throw ends. The _stopped guard makes Stopped run
        /// once.
        /// </summary>
        void ThrowUpdate()
        {
            if (!_stopped)
            {
                var pos = transform.position;
                if (Math.Abs(pos.x) > _environment.XBoundOffset)
                {
                    var v = Rigidbody.velocity;
                    v.x = 0;
                    Rigidbody.velocity = v;
                }

                var speedMagnitude = Rigidbody.velocity.magnitude;
                if (speedMagnitude < .5f)
                {
                    Stopped();
                }
                else if (pos.y < -100f)
                {
                    Stopped();
                }
            }
        }

        /// <summary>
        /// RaycastAll uses only the direction of this vector; the reach is the 10-unit limit along
        /// +z. Every hit tagged PerfectDestroyable is deactivated.
        /// </summary>
        private void CarsDestroyerUpdate()
        {
            var forward = Vector3.forward * 5;
            var carHits = Physics.RaycastAll(transform.position, forward, 10);

            if (carHits.Length > 0)
            {
                foreach(var hit in carHits)
                {
                    if(hit.collider.gameObject.CompareTag("PerfectDestroyable"))
                    {
                        hit.collider.gameObject.SetActive(false);
                    }
                }
            }
        }

        void OnCollisionEnter(Collision other)
        {
            // Each contact multiplies the stored bounciness by 0.7, so 1 becomes 0.7 and then 0.49
            // over two bounces. It also ends the airborne reward loop at once.
            SetBounciness(_bounciness *= 0.7f);
            _isCollecting = false;

            if (_airCollectCo != null)
            {
                StopCoroutine(_airCollectCo);
            }

            _jumpTrail.gameObject.SetActive(false);

            Haptics.Hap(TapticPlugin.ImpactFeedback.Light);
            Sound.Play(_popSound);
        }

        /// <summary>
        /// Diamond pickups give 1 diamond and cash pickups give 100 cash, each after the collect
        /// animation. Jump pickups apply Jump immediately and reward nothing else. All three return
        /// the pickup to its parent pool.
        /// </summary>
        void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag(Tags.DiamondCollect))
            {
                Act ac = () =>
                {
                    app.currencies.Increase("diamonds", 1);
                };

                StartCoroutine(CollectCo(other.gameObject, ac));
                Sound.Play(_collectSound);
            }
            if (other.CompareTag(Tags.CashCollect))
            {
                Act ac = () =>
                {
                    app.currencies.Increase("cash", 100);
                };

              
                StartCoroutine(CollectCo(other.gameObject, ac));
                Sound.Play(_collectSound);
            }
            if (other.CompareTag(Tags.JumpCollect))
            {
                Act ac = () =>
                {
                };

                Jump();
                StartCoroutine(CollectCo(other.gameObject, ac));
            }
        }

        /// <summary>
        /// Fades the sprite in over 0.125/T seconds, then scales it to 1.5 and fades it out over
        /// 0.5/T, where T is TimeMultiplier. Only then does it pay out and pool the object. At T =
        /// 2 that is 0.0625 s plus 0.25 s.
        /// </summary>
        IEnumerator CollectCo(GameObject collectedObj, Act collectAct)
        {
            _collectSpriteParent.localScale = Vector3.one;
            var c = Color.white;
            c.a = 0;
            _collectSprite.color = c;

            _collectSprite.DOFade(1, 0.125f / FootSession.TimeMultiplier);
            yield return new WaitForSeconds(0.125f / FootSession.TimeMultiplier);

            _collectSpriteParent.transform.DOScale(1.5f, 0.5f / FootSession.TimeMultiplier);
            _collectSprite.DOFade(0, 0.5f / FootSession.TimeMultiplier);
            yield return new WaitForSeconds(0.5f / FootSession.TimeMultiplier);
            collectAct.Invoke();
            collectedObj.transform.getParent<Foot.Snow.SimplePool>().Pool(collectedObj.transform);
        }

        /// <summary>
        /// One cycle pays 100 cash when the roll is 1, otherwise 1 diamond. Payment comes a quarter
        /// second into the fade-out, then the loop waits AirCollectDelay. At T = 1 a cycle lasts
        /// 0.125 + 0.25 + 3 = 3.375 s. Clearing _isCollecting alone stops it only at the next loop
        /// check, which is why the callers also call StopCoroutine.
        /// </summary>
        IEnumerator AirCollectCo()
        {
            while (_isCollecting)
            {
                var randomCollect = Rand.Int(1, 3);
                var currency = "";
                int amount;

                if (randomCollect == 1)
                {
                    currency = "cash";
                    amount = 100;
                }
                else
                {
                    currency = "diamonds";
                    amount = 1;
                }

                _collectSpriteParent.localScale = Vector3.one;
                var c = Color.white;
                c.a = 0;
                _collectSprite.color = c;

                _collectSprite.DOFade(1, 0.125f / FootSession.TimeMultiplier);
                // As in CollectCo, the waits divide by TimeMultiplier like the tweens.
                yield return new WaitForSeconds(0.125f / FootSession.TimeMultiplier);

                _collectSpriteParent.transform.DOScale(2, 0.5f / FootSession.TimeMultiplier);
                _collectSprite.DOFade(0, 0.5f / FootSession.TimeMultiplier);
                yield return new WaitForSeconds(0.25f / FootSession.TimeMultiplier);

                app.currencies.Increase(currency, amount);

                yield return new WaitForSeconds(AirCollectDelay / FootSession.TimeMultiplier);
            }
        }

        /// <summary>
        /// A jump needs the ball not stopped, a spare jump, more than 2 s since the last jump, and
        /// ground within 5 units below.
        /// </summary>
        public void Jump()
        {
            if (_stopped)
            {
                return;
            }

            if (!PlayerPrefs.HasKey("TutorialUpgrade"))
            {
                MaxJumps = 0;
            }
            else
            {
                MaxJumps = 3;
            }

            if (_totalJumps < MaxJumps
                && Time.time - _lastJumpTime > 2
                && Physics.Raycast(transform.position, Vector3.down, out _, 5))
            {
                _lastJumpTime = Time.time;
                _totalJumps++;

                // The push follows the current travel direction, normalised when faster than 1,
                // with a fixed 0.5 upward part, all scaled by _force. Later jumps are weaker: the
                // second is divided by 1.6 and the third by 2.4.
                var jumpForce = Rigidbody.velocity;
                if (jumpForce.sqrMagnitude > 1f)
                {
                    jumpForce.Normalize();
                }

                jumpForce.y = 0.5f;
                jumpForce *= _force;

                if (_totalJumps > 1)
                {
                    jumpForce /= _totalJumps * 0.8f;
                }

                _jumpTrail.gameObject.SetActive(true);

                Rigidbody.AddForce(jumpForce);

                Sound.Play(_popSound);

                instance.Increase(Keys.Jumps, 1);
            }
        }

        /// <summary>
        /// Zeroes velocity and ends the airborne rewards, finishing the sprite's scale-out so it
        /// does not stay half visible. It then raises OnStop and makes the body kinematic one
        /// second later through Freeze.
        /// </summary>
        void Stopped()
        {
            Log.v($"Ball: Stopped");

            _stopped = true;
            Rigidbody.velocity = new Vector3(0, 0, 0);
            _isCollecting = false;

            if (_airCollectCo != null)
            {
                StopCoroutine(_airCollectCo);
                _collectSpriteParent.transform.DOScale(2, 0.5f / FootSession.TimeMultiplier);
                _collectSprite.DOFade(0, 0.5f / FootSession.TimeMultiplier);
            }

            _perfectTrail.SetActive(false);

            OnStop();

            Invoke(nameof(Freeze), 1);
        }

        void Freeze()
        {
            Rigidbody.isKinematic = true;
        }

        public void SetForce(float force)
        {
            _force = force;
        }

        float _bounciness;
        float _baseDrag;

        #endregion

        /// <summary>
        /// Stores the value first so OnCollisionEnter's decay and the post-launch apply both work
        /// from it. It then writes the value to each cached collider's material.
        /// </summary>
        public void SetBounciness(float bounciness)
        {
            _bounciness = bounciness;

            if(_colliders == null)
            {
                return;
            }

            foreach(var collider in _colliders)
            {
                collider.material.bounciness = _bounciness;
            }
        }

        /// <summary>
        /// Initialised with an empty delegate so Stopped can invoke it with no subscribers.
        /// </summary>
        public event Act OnStop = delegate { };
        public static class Keys
        {
            public const string Jumps = "jumps";
        }
    }
    /// <summary>
    /// Tag names compared with CompareTag in FootBall.OnTriggerEnter to choose the pickup reward.
    /// </summary>
    public class Tags
    {
        public const string DiamondCollect = "DiamondCollect";
        public const string CashCollect = "CashCollect";
        public const string JumpCollect = "JumpCollect";
    }
}
