/*
 * Spawns the hit effect prefab at the ball's position whenever a FootBall collides with this wall;
 * other colliders produce nothing.
 */
using UnityEngine;

public class InvisibleWall : MonoBehaviour
{
    [SerializeField]
    private GameObject hitEffect;

    private GameObject hit;

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.GetComponent<Foot.FootBall>())
        {
            hit = Instantiate(hitEffect, collision.transform.position, Quaternion.identity);
        }

    }
}
