/*
 * Describes one level block: its type, the transforms in _diamondsSpawnPoint, children to
 * reactivate on reset, and its extent along z. The extent is taken from the bounds of
 * _boundsTransform when set, otherwise from its own transform.
 */
using Snow.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Foot
{
    public class Block : global::Snow.Core.Object {
        [SerializeField]
        private BlockType _blockType;
        [SerializeField]
        private Transform _boundsTransform;
        [SerializeField]
        private Transform[] _diamondsSpawnPoint;
        [SerializeField]
        private Transform[] _activateChildsOnReset;
        /// <summary>
        /// -1 marks the length as not yet measured; BlockLength fills it on first read and keeps
        /// that value afterwards.
        /// </summary>
        private float _length= -1f;

        public void ResetBlock()
        {
            if (_activateChildsOnReset != null && _activateChildsOnReset.Length > 0 )
            {
                foreach (var child in _activateChildsOnReset)
                {
                    child.gameObject.SetActive(true);
                }
            }
        }

        public BlockType Type
        {
            get { return _blockType; }
        }

        public float BlockLength {
            get {
                if (_length == -1) _length = _boundsTransform != null ? _boundsTransform.getBounds().size.z : transform.getBounds().size.z;
                return _length;
            }
        }

        public Transform[] DiamondsSpawnPoint
        {
            get {
                return _diamondsSpawnPoint;
            }
        }

        public float ZMin
        {
            get {
                // Unlike BlockLength, this is recomputed on each read, so it follows the block as
                // it moves.
                return _boundsTransform != null ? _boundsTransform.getBounds().min.z : transform.getBounds().min.z;
            }
        }
    }
}
