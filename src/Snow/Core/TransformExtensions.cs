using UnityEngine;

namespace Snow.Core
{
	/// <summary>
	/// Finding, spawning and removing around a Transform, and its bounds.
	/// </summary>
	public static class TransformExtensions
	{
		public static T getChild<T>( this Transform transform ) where T : Component
		{
			return transform.GetComponentInChildren<T>();
		}

		public static T getParent<T>( this Transform transform ) where T : Component
		{
			return transform.GetComponentInParent<T>();
		}

		public static GameObject Add( this Transform transform, GameObject prefab, bool keepPos = true )
		{
			return Help.Spawn( prefab, transform, keepPos );
		}

		public static T Add<T>( this Transform transform, T prefab, bool keepPos = true ) where T : MonoBehaviour
		{
			return Help.Spawn( prefab, transform, keepPos );
		}

		/// <summary>
		/// Spawns under the transform with local position, rotation and scale reset, and returns
		/// the copy's T.
		/// </summary>
		public static T AddLocalReset<T>( this Transform transform, GameObject prefab ) where T : Component
		{
			var spawn = Help.Spawn( prefab, transform, false );
			spawn.transform.localPosition = Vector3.zero;
			spawn.transform.localRotation = Quaternion.identity;
			spawn.transform.localScale = Vector3.one;
			return spawn.GetComponent<T>();
		}

		public static T AddLocalReset<T>( this Transform transform, T prefab ) where T : MonoBehaviour
		{
			return transform.AddLocalReset<T>( prefab.gameObject );
		}

		/// <summary>
		/// Destroys the children that carry a T.
		/// </summary>
		public static void Remove<T>( this Transform transform ) where T : Component
		{
			for ( int i = transform.childCount - 1; i >= 0; i-- ) {
				var child = transform.GetChild( i );
				if ( child.GetComponent<T>() != null )
					GameObject.Destroy( child.gameObject );
			}
		}

		/// <summary>
		/// Removing nothing does nothing.
		/// </summary>
		public static void Remove( this Transform transform, GameObject child )
		{
			if ( child != null )
				GameObject.Destroy( child );
		}

		/// <summary>
		/// Destroys every child.
		/// </summary>
		public static void Clear( this Transform transform )
		{
			for ( int i = transform.childCount - 1; i >= 0; i-- ) {
				GameObject.Destroy( transform.GetChild( i ).gameObject );
			}
		}

		/// <summary>
		/// World bounds of the colliders under the transform, or of its renderers when it has no
		/// collider. Measured on each call, so the bounds follow the transform when it moves.
		/// </summary>
		public static Bounds getBounds( this Transform transform )
		{
			var colliders = transform.GetComponentsInChildren<Collider>();
			if ( colliders.Length > 0 )
				return Encapsulate( System.Array.ConvertAll( colliders, c => c.bounds ) );

			var renderers = transform.GetComponentsInChildren<Renderer>();
			if ( renderers.Length > 0 )
				return Encapsulate( System.Array.ConvertAll( renderers, r => r.bounds ) );

			return new Bounds( transform.position, Vector3.zero );
		}

		private static Bounds Encapsulate( Bounds[] all )
		{
			var bounds = all[0];
			for ( int i = 1; i < all.Length; i++ )
				bounds.Encapsulate( all[i] );
			return bounds;
		}
	}
}
