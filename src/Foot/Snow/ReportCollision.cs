using UnityEngine;

namespace Foot.Snow{
/// <summary>
/// Passes collisions on a child collider up to the object that owns its rigidbody.
/// </summary>
public class ReportCollision : MonoBehaviour {
	
	
	private Collider _collider;
	
	// Use this for initialization
	void Awake () {
		_collider = GetComponent<Collider>();
	}
	
	// OnCollisionEnter is called when this collider/rigidbody has begun
	// touching another rigidbody/collider.
	void OnCollisionEnter(Collision collision)
	{
		// Throws if the collider has no attached rigidbody.
		_collider.attachedRigidbody.SendMessage("OnCollisionEnter", collision);
	}
}
}
