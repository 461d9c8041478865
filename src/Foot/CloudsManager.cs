/*
 * Drifts every active pooled cloud toward negative x each frame. The speed is scaled by a random
 * 1–1.2 factor that is redrawn per cloud every frame.
 */
using Foot.Snow;
using Snow.Core;
using UnityEngine;

namespace Foot
{
    public class CloudsManager : SimplePool
    {
        [SerializeField]
        private float _cloudsMoveSpeed = 10f;
        private void Update()
        {
            for (int i = Active.Count - 1; i >= 0; i--)
            {
                var active = Active[i];
                var pos = active.position;
                pos.x -= _cloudsMoveSpeed * Rand.Float(1, 1.2f) * Time.deltaTime;
                active.position = pos;
            }
        }
    }
}
