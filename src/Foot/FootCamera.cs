/*
 * Moves the camera with a kicked ball through four phases: throw, stabilize, landing and high
 * ball. Each frame, Update runs one phase method, which only recomputes _offset. FollowUpdate then
 * places the camera at the ball position plus that offset and aims it at the ball. StartFollow
 * must run before any phase, because the phase methods read _ball directly. Reset restores the
 * starting pose and clears every phase flag. Slow motion is a single tween on Time.timeScale, and
 * the session's OnStop eases it back to normal speed.
 */
using DG.Tweening;
using Snow.Core;
using Snow.Game;
using Snow.Utils;
using UnityEngine;
using Object = Snow.Core.Object;

namespace Foot {
    public class FootCamera : Object {
        /// <summary>
        /// Awake and Reset apply this field of view, and the kick tweens in StartFollow move it
        /// away from this value.
        /// </summary>
        private const float CameraFov = 100f;

        [Header("UI Transitions")]
        [SerializeField] private Vector3 _shoppingPosition;
        [SerializeField] private Vector3 _shoppingRotation;

        // Initial Position Values
        [Header("Camera Follow Values")]
        [SerializeField] private Vector3 _offset;
        [SerializeField] private Vector3 _initialOffset;
        // Ball Throwing Values
        [Header("Throw Phase")]
        [SerializeField] private Vector3 _throwOffset;
        [SerializeField] private Vector3 _throwTargetPos;
        [SerializeField] private float _throwSlowmotion;
        [SerializeField] private float _throwSlomotionAnimDuration;
        // Stabilize Values
        [Header("Stabilize Phase")]
        [SerializeField] private Vector3 _stabilizeOffset;
        [SerializeField] private float _stabilizeSlowmotion;
        [SerializeField] private float _stabilizeSlowmotionAnimDuration;
        // Landing Values
        [Header("Landing Phase")]
        [SerializeField] private float _landingPhaseY;
        [SerializeField] private Vector3 _landingPhaseOffsetMin;
        [SerializeField] private Vector3 _landingPhaseOffsetMax;

        /// <summary>
        /// Awake seeds this and _landingPhaseLowOffset from the configured threshold and max
        /// offset. Each hand-off from stabilize to landing then replaces them with the ball height
        /// and offset at that moment.
        /// </summary>
        private float _landingPhaseLowY;
        private Vector3 _landingPhaseLowOffset;

        
        // Note: Y Counts for Ball, not for the camera offset.
        // Its up to you to define wich values should be smaller
        [Header("High Ball Phase")]
        [SerializeField] private float _highBallMinY;
        [SerializeField] private float _highBallMaxY;
        [SerializeField] private Vector3 _highBallMinOffset;
        [SerializeField] private Vector3 _highBallMaxOffset;

        [Header("MarkerCamera")]
        [SerializeField] private Camera _markerCam;

        // Components
        private Camera _camera;

        // Initial Position Values
        private Vector3 _initialPos;
        private Quaternion _initialRotation;

        /// <summary>
        /// This is separate from the phase flags, so the camera keeps tracking the ball even after
        /// every phase flag is false.
        /// </summary>
        private bool _following;
        private FootBall _ball;

        /// <summary>
        /// Only the newest slow-motion tween is kept, so starting another one kills this one and
        /// two tweens never write Time.timeScale at once.
        /// </summary>
        private Tween _lastSlowmoTween;

        /// <summary>
        /// Update tests the flags in this order and uses else-if, so only one phase method runs per
        /// frame.
        /// </summary>
        private bool _inThrowPhase;
        private bool _inLandingPhase;
        private bool _inStabilizePhase;
        private bool _inHighBallPhase;

        /// <summary>
        /// The ball's position when StartFollow was called. Throw progress is measured from this
        /// point.
        /// </summary>
        private Vector3 _throwBasePos;
        /// <summary>
        /// The offset and ball height at the moment the high-ball phase began, so that phase
        /// interpolates from where stabilize left off without a jump.
        /// </summary>
        private Vector3 _highBallLowOffset;
        private float _highBallLowY;

        private Tween _stabilizeTween;
    
        private void Awake() {
            _camera = gameObject.GetComponent<Camera>();
        
            // The starting pose is saved once here, and GotoGameView and Reset both return to it.
            _initialPos = transform.position;
            _initialRotation = transform.rotation;

            _camera.fieldOfView = CameraFov;

            // Subscribing needs a FootSession among the parents. Its stop event returns the time
            // scale to normal.
            transform.getParent<FootSession>().OnStop += OnBallStop;

            _landingPhaseLowY = _landingPhaseY;
            _landingPhaseLowOffset = _landingPhaseOffsetMax;
        }
        public void GotoShoppingView()
        {
            // The shopping view tweens local position and rotation, while GotoGameView tweens back
            // to the saved world pose.
            transform.DOLocalMove(_shoppingPosition, 0.5f).SetEase(Ease.InQuint);
            transform.DOLocalRotate(_shoppingRotation, 0.5f, RotateMode.Fast).SetEase(Ease.InQuint);
        }

        public void GotoGameView()
        {
            transform.DOMove(_initialPos, 0.25f);
            transform.DORotateQuaternion(_initialRotation, 0.25f);
        }

        public void Reset() {
            // Stops the kick's field of view tweens, which would otherwise overwrite the reset value.
            _camera.DOKill();
            this.transform.position = _initialPos;
            this.transform.rotation = _initialRotation;
            _camera.fieldOfView = CameraFov;
            _ball = null;
            _following = false;

            _inThrowPhase = false;
            _inStabilizePhase = false;
            _inHighBallPhase = false;
            _inLandingPhase = false;
        
            // Eases the time scale back to 1 over 0.125 s, starting from the current scale. This
            // also kills any slow-motion tween still running.
            SlowMotion(1.0f, 0.125f);
        }

        private void Update() {
            if (_inThrowPhase) {
                FollowThrowUpdate();
            } else if (_inStabilizePhase) {
                FollowStabilizeUpdate();
            } else if (_inLandingPhase) {
                FollowLandingUpdate();
            } else if (_inHighBallPhase) {
                FollowHighBallUpdate();
            }

            // This runs after the phase update, so the camera uses the offset computed in this
            // same frame.
            if (_following) {
                FollowUpdate();
            }

            // The marker camera copies the field of view every frame, so it also follows the
            // kick's field of view tweens.
            _markerCam.fieldOfView = _camera.fieldOfView;
        }

        public void StartFollow(FootBall ball) {

            // Kills the shopping and game view tweens so they don't fight the follow positioning.
            transform.DOKill();
            _ball = ball;
            _throwBasePos = _ball.transform.position;
            _following = true;

            _inThrowPhase = true;
            _offset = _initialOffset;

            // Both durations are multiplied by the time scale at the moment of the call. For
            // example, at a scale of 0.5 the widening to 120 gets 1 second, and the later
            // narrowing to 60 gets 1.5 seconds.
            _camera.DOFieldOfView(120f, 2f * Time.timeScale)
                .SetEase(Ease.Linear)
                .OnComplete(() => {
                    _camera.DOFieldOfView(60f, 3f * Time.timeScale);
                });
        }

        /// <summary>
        /// Progress is the ball's distance from the throw start divided by the distance from the
        /// start to _throwTargetPos. X is removed from the ball and the start only. For example,
        /// with the start at the origin, the target at (0,5,10) and the ball at (3,2,4), the
        /// distances are 4.47 and 11.18, so progress is 0.4.
        /// </summary>
        private void FollowThrowUpdate() {

            // Follow Throw Phase
            // bases to make throw phase interpolate correcytly, removes X so it can be only Y and Z
            
            
            Vector3 basePos = _throwBasePos;
            Vector3 ballPos = _ball.transform.position;
            basePos.x = 0.0f;
            ballPos.x = 0.0f;

            float iy = _initialOffset.y;
            float iz = _initialOffset.z;

            float ty = _throwOffset.y;
            float tz = _throwOffset.z;

            float distToBase = Vector3.Distance(ballPos, basePos);
            float distToTarget = Vector3.Distance(basePos, _throwTargetPos);

            float progress = Mathf.Clamp(distToBase / distToTarget, 0.0f, 1.0f);
        
            float y = Easings.EaseInSine(iy, ty, progress);
            float z = Easings.EaseInSine(iz, tz, progress);

        
            // The camera's x offset stays at 0 during the throw, and only y and z are eased from
            // the initial offset toward the throw offset.
            _offset = new Vector3(0.0f, y, z);

            // Ends the phase at 0.99 rather than 1, so an exact hit on the target distance is not
            // required.
            if (progress >= 0.99f) {
                _inThrowPhase = false;
                Stabilize();
            }
        }

        private void Stabilize() {
            _inStabilizePhase = true;
        }

        /// <summary>
        /// The stabilize phase leaves _offset unchanged. It only waits for the ball to drop to the
        /// landing height or to rise to the high-ball height, and it records the current offset and
        /// height for the next phase.
        /// </summary>
        private void FollowStabilizeUpdate() {
            Vector3 ballPos = _ball.transform.position;

            if (ballPos.y <= _landingPhaseY) {
                _stabilizeTween.Kill();
                _inStabilizePhase = false;
                _landingPhaseLowOffset = _offset;
                _landingPhaseLowY = ballPos.y;
                _inLandingPhase = true;
                FollowLandingUpdate();
            } else if (ballPos.y >= _highBallMinY) {
                _stabilizeTween.Kill();
                _inStabilizePhase = false;
                _inHighBallPhase = true;
                _highBallLowOffset = _offset;
                _highBallLowY = ballPos.y;
            }
        }

        private void FollowLandingUpdate() {

            // Now its only fading back to start position, we should have a bit more space to stay a bit longer
            // in the landing phase.
            Vector3 ballPos = _ball.transform.position;

            // Progress is the ball height divided by the height recorded on entry. For example,
            // with an entry height of 4, a ball at 2 gives 0.5, which lands halfway between the
            // minimum landing offset and the entry offset. At 0 or below, the offset is the
            // minimum.
            float progress = Mathf.Clamp(ballPos.y / _landingPhaseLowY, 0.0f, 1.0f);
            _offset = Vector3.Lerp(_landingPhaseOffsetMin, _landingPhaseLowOffset, progress);
        
            // Once the ball climbs back to the landing height, control returns to stabilize, which
            // keeps the current offset.
            if (ballPos.y >= _landingPhaseY) {
                _inLandingPhase = false;
                Stabilize();
            }
        }

        private void FollowHighBallUpdate() {
            Vector3 ballPos = _ball.transform.position;

            if (ballPos.y < _highBallMinY) {
                _inHighBallPhase = false;
                Stabilize();
            } else {
                // For example, with an entry height of 10, a max of 20 and a ball at 15, progress
                // is 0.5. Above 20 the offset stays at _highBallMaxOffset.
                float progress = Mathf.Clamp((ballPos.y - _highBallLowY) / (_highBallMaxY - _highBallLowY), 0.0f, 1.0f);
                _offset = Vector3.Lerp(_highBallLowOffset, _highBallMaxOffset, progress);
            
            }
        }

        private void FollowUpdate() {
            // Uses Unity's object truth test, so there is no update after Reset clears the ball or
            // after the ball is destroyed.
            if (_ball) {
                transform.position = _ball.transform.position + _offset;
            
                transform.LookAt(_ball.transform);
            }
        }

        public void Zoom(float amount, float duration = 0.5f) {
            // The position is captured once, so each tween step writes back the x and y from the
            // call time along with the new z.
            Vector3 pos = transform.localPosition;

            DOTween.To(value => {
                pos.z = value;
                this.transform.localPosition = pos;
            }, pos.z, amount, duration).SetEase(Ease.InOutQuart);
        }

        public void SlowMotion(float toScale, float duration) {
            // Starts from whatever the time scale is right now, so a running slow motion continues
            // smoothly instead of jumping.
            SlowMotion(Time.timeScale, toScale, duration);
        }
    
        public void SlowMotion(float fromScale, float toScale, float duration) {
            // Kills the previous tween first, so only this tween drives Time.timeScale.
            _lastSlowmoTween?.Kill();
        
            _lastSlowmoTween = DOTween.To(scale => {
                Time.timeScale = scale;
            }, fromScale, toScale, duration).SetEase(Ease.OutQuint);

        }

        private void OnBallStop() {
            SlowMotion(1f, 0.25f);
        }
    }
}
