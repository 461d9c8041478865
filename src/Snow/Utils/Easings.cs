using UnityEngine;

namespace Snow.Utils
{
	/// <summary>
	/// Sine easings from start to end; t runs from 0 to 1.
	/// </summary>
	public static class Easings
	{
		public static float EaseInSine( float start, float end, float t )
		{
			return start + ( end - start ) * ( 1f - Mathf.Cos( t * Mathf.PI * 0.5f ) );
		}

		public static float EaseInOutSine( float start, float end, float t )
		{
			return start + ( end - start ) * 0.5f * ( 1f - Mathf.Cos( t * Mathf.PI ) );
		}
	}
}
