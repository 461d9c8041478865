/*
 * Shows the player character chosen in the character slot and rebuilds its model under
 * _modelParent only when the chosen character changes. A slot value of "random" picks among the
 * unlocked characters, and the pick is redone after every session finish. Kick goes to the model.
 * In preview mode there are no session subscriptions, and the model's animator is switched off.
 */
using Foot.Virtuals;
using Snow.Core;
using UnityEngine;
using Object = Snow.Core.Object;

namespace Foot {
    public class FootCharacter : Object {
        [Header("FootCharacterModel Parent")]
        [SerializeField] private Transform _modelParent;

        [Header("Is Preview Character?(No Session Behaviour)")]
        [SerializeField] private bool _isPreview;

        private Character _character;
        private FootCharacterModel _model;
        private FootSession _session;
        /// <summary>
        /// The model is built first, because the animator line at the end of this method needs
        /// _model to exist.
        /// </summary>
        private void OnEnable() {
            app.slots.onUpdate += UpdateCharacterVirtual;
            UpdateCharacterVirtual();
            if (!_isPreview) {
                _session = transform.getParent<FootSession>();
                _session.OnFinish += OnSessionFinish;
                _session.OnPerfect += OnSessionPerfect;
            }

            _model.Animator.enabled = !_isPreview;
        }

        /// <summary>
        /// Removes exactly the handlers OnEnable added, and touches the session only in the same
        /// non-preview case.
        /// </summary>
        private void OnDisable() {
            app.slots.onUpdate -= UpdateCharacterVirtual;
            if (!_isPreview) {
                _session.OnFinish -= OnSessionFinish;
                _session.OnPerfect -= OnSessionPerfect;
            }
        }

        private void UpdateCharacterVirtual() {

            
            // The previous choice is kept so the model is rebuilt only when the character id
            // actually changes.
            Character oldCharacter = _character;
            
            string slot = app.slots.get(Constants.Slots.Character);

            // The comparison ignores case. Only unlocked characters enter the pool for the random
            // pick.
            if (slot.Equals("random", System.StringComparison.OrdinalIgnoreCase)) {
                var allCharacters = Virtuals.get<Character>();

                var availableCharacters = new System.Collections.Generic.List<Character>();
                foreach (var character in allCharacters) {
                    if (app.unlocks.Has(character.Id)) {
                        availableCharacters.Add(character);
                    }
                }

                _character = Rand.Item(availableCharacters.ToArray());
            } else {
                _character = app.slots.getVirtual<Character>(Constants.Slots.Character);
            }
            

            // On the first call there is no previous character, so a model is always built. A
            // random pick that returns the same id keeps the existing model.
            if (!oldCharacter || !oldCharacter.Id.Equals(_character.Id)) {
                _modelParent.Clear();
                _model = _modelParent.transform.AddLocalReset<FootCharacterModel>(_character.Prefab);
                // A new model's animator has to be set again, since the one set in OnEnable
                // belonged to the destroyed model.
                _model.Animator.enabled = !_isPreview;
            }
        }

        public void Kick() {
            _model.PlayKickAnimation();
        }

        /// <summary>
        /// Re-picking after each session finish gives a new random character per run when the slot
        /// is "random".
        /// </summary>
        private void OnSessionFinish(Map instance) {
            UpdateCharacterVirtual();
        }

        private void OnSessionPerfect() {
            _model.PlayPerfectAnimation();
        }
    }
}
