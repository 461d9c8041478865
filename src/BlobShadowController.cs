/*
 * Each frame keeps this object yOffset above its parent, facing straight down and turned to match
 * the parent's heading.
 */
using UnityEngine;

public class BlobShadowController : MonoBehaviour
{
    public float yOffset = 2.0f;
    void Update()
    {
        transform.position = transform.parent.position + (Vector3.up * yOffset);
        transform.rotation = Quaternion.LookRotation(-Vector3.up, transform.parent.forward);
    }
}
