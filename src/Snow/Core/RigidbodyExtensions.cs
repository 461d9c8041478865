using UnityEngine;

namespace Snow.Core
{
	public static class RigidbodyExtensions
	{
		/// <summary>
		/// The body's predicted path from start when force is applied as AddForce applies it (over
		/// one physics step), under gravity and the body's drag, in steps of 1/stepsPerSecond s.
		/// stopFrame is the first step at which the path is back down at its start height, or
		/// steps when it never is.
		/// </summary>
		public static Vector3[] CalculateMovement( this Rigidbody rigidbody, int steps, float stepsPerSecond, Vector3 start, Vector3 force, out int stopFrame )
		{
			var path = new Vector3[steps];
			float dt = 1f / stepsPerSecond;
			var velocity = force / rigidbody.mass * Time.fixedDeltaTime;
			var position = start;

			stopFrame = steps;
			for ( int i = 0; i < steps; i++ ) {
				velocity += Physics.gravity * dt;
				velocity *= Mathf.Clamp01( 1f - rigidbody.drag * dt );
				position += velocity * dt;
				path[i] = position;

				if ( stopFrame == steps && position.y <= start.y )
					stopFrame = i;
			}
			return path;
		}
	}
}
