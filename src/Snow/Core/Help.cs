/*
 * Clones a prefab and reparents it. With keepPos true the clone keeps its world position,
 * otherwise its local values. The generic form returns the clone's component of type T.
 */
using UnityEngine;

namespace Snow.Core
{
	public static class Help 
	{
		public static GameObject Spawn( GameObject prefab, Transform parent, bool keepPos = true)
		{
			var spawn = GameObject.Instantiate( prefab );
			spawn.transform.SetParent(parent, keepPos);
			return spawn;
		}

		public static T Spawn<T>( T prefab, Transform parent, bool keepPos = true ) where T:MonoBehaviour
		{
			var spawn = GameObject.Instantiate( prefab.gameObject );
			spawn.transform.SetParent(parent, keepPos);
			return spawn.GetComponent<T>();
		}
	}
}
