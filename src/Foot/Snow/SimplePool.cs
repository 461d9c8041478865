/*
 * Keeps spawned prefab instances in two lists, pooled and active, so callers can reuse them
 * instead of creating new ones. Awake must run first because it creates both lists; it then fills
 * the pool with _preCount random instances. ActivateNext takes a pooled instance if there is one.
 * Otherwise it recycles the oldest active instance or creates a new one, and it records the choice
 * in LastActiveRequest. Pool and PoolAll return instances to the pooled list and park them at
 * _offsetPos under this transform.
 */
using UnityEngine;
using System.Collections.Generic;
using Snow.Core;

namespace Foot.Snow{
public class SimplePool : global::Snow.Core.Object
{
	[SerializeField] private GameObject[] _prefabs;
	[SerializeField] private int _preCount;
    [SerializeField] private Vector3 _offsetPos = Vector3.zero;

    private List<Transform> _pool;
    protected List<Transform> Active { get; private set; }



    // Keep track of the last activation
   public ActiveRequest LastActiveRequest;

	void Awake ()
	{

		_pool = new List<Transform> ();
		Active = new List<Transform> ();

		LastActiveRequest = new ActiveRequest ();
		for (int i = 0; i < _preCount; i++) {
			Pool (transform.Add (GetRandomPrefab ()).transform);
		}
	}

	GameObject GetRandomPrefab ()
	{
		return Rand.Item (_prefabs);
	}

	public Transform ActivateNext (bool reuseOld = true)
	{
		int index = -1;

		// The loop exits on its first pass, so index is 0 whenever the pool holds anything and
		// stays -1 when the pool is empty.
		for (int i = 0; i < _pool.Count; i++) {
			index = i;
			break;
		}

		Transform activated = null;

		if (index == -1) {
			// Active[0] is the instance activated longest ago; AddActive moves it to the end, so
			// repeated reuse cycles through the actives oldest first.
			if (reuseOld && Active.Count > 0) {
				activated = Active [0];
				AddActive(activated);

				LastActiveRequest.Transform = activated;
				LastActiveRequest.isReused = true;
			}else{
				activated = transform.Add (GetRandomPrefab()).transform;
				AddActive(activated);

				LastActiveRequest.Transform = activated;
				LastActiveRequest.isReused = false;
			}
		} else {
			activated = PullObj (index);
			AddActive (activated);

			LastActiveRequest.Transform = activated;
			LastActiveRequest.isReused = false;
		}

		return activated; 
	}

	public void Pool (Transform obj)
	{
		// Any transform is accepted, whether it came from this pool or not, and it is reparented
		// under this object.
		if (Active.Contains (obj)) {
			Active.Remove (obj);
		}

		_pool.Add (obj);
		obj.SetParent (this.transform);
		obj.localPosition = _offsetPos;
		obj.name = "Pooled";
	}

	public void PoolAll ()
	{

        foreach (Transform obj in transform)
        {

			// Only direct children are visited, and ones already in _pool are skipped so that no
			// entry is listed twice.
			if (!_pool.Contains (obj)) {
				Pool (obj);
			}
		}
		

	}
	
	Transform AddActive (Transform active)
	{
		// Removing before adding keeps each transform in Active only once and moves a repeat to
		// the end.
		if (Active.Contains (active)) {
			Active.Remove (active);
		}

		Active.Add (active);
		active.name = "Activated";
		
		return active;
	}

	Transform PullObj (int index)
	{
		Transform obj = _pool [index];
		_pool.RemoveAt (index);
		return obj;
	}

	public class ActiveRequest
	{
		public Transform Transform;
		public bool isReused;
	}
}
}
