/*
 * Wraps a character model's animator and sounds. A kick fires the "kick" trigger. Without an
 * animator, the kick calls OnBallTouch directly, so the parent FootSession is still told about the
 * touch.
 */
using Snow.Core;
using Gartafen.Services;
using UnityEngine;
using Object = Snow.Core.Object;

namespace Foot {
    public class FootCharacterModel : Object {
        [SerializeField] private AudioClip[] stepSound; 
        private static class AnimationProperties {
            public const string Kick = "kick";
        }

        [SerializeField] private Animator _animator;
    
        public Animator Animator => _animator;

        public void PlayKickAnimation() {
            if (_animator) {
                Animator.SetTrigger(AnimationProperties.Kick);
            } else {
                OnBallTouch();
            }
        }

        public void PlayPerfectAnimation() {
        
        }

        public void OnBallTouch() {
            transform.getParent<FootSession>().NotifyBallTouched();
        }

        public void OnStep() {
            // The upper bound of Random.Range for integers is exclusive, so the index stays within
            // the array. The array needs at least one clip.
            Sound.Play(stepSound[Random.Range(0, stepSound.Length)]);
        }
    }
}
