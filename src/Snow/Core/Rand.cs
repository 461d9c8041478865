/*
 * Random helpers built on Unity's generator, except Shuffle and ArrayRateRandom, which share one
 * System.Random. Int excludes its upper bound, so Item can return any element, and Shuffle swaps
 * in place from the end down.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Snow.Core
{
	public static class Rand
	{
		public static float Float( float from, float to ) {
			return UnityEngine.Random.Range(from, to);
		}
		
		public static int Int( int from, int to ) {
			return UnityEngine.Random.Range(from, to);
		}

		/// <summary>
		/// Draws an integer from 1 to 100, so trueProbability acts as a percentage: 25 comes out
		/// true for 25 of the 100 values.
		/// </summary>
		public static bool Bool( float trueProbability ) {
			return UnityEngine.Random.Range(1, 101) <= trueProbability;
		}

		public static T Item<T>( T[] arr ) {
			return arr[Int(0, arr.Length)];
		}

		public static Vector3 Vector( Vector3 from, Vector3 to )
		{
			float x = Rand.Float( from.x, to.x );
			float y = Rand.Float( from.y, to.y );
			float z = Rand.Float( from.z, to.z );
			return new Vector3( x, y, z );
		}

		public static void Shuffle<T>(T [] array)
		{
			var n = array.Length;
			while (n > 1)
			{
				var k = _random.Next(n--);
				var temp = array[n];
				array[n] = array[k];
				array[k] = temp;
			}
		}
		
		/// <summary>
		/// Weighted pick by cumulative sum. Weights 1 and 3 give a total of 4, and a point of 2.5
		/// passes the first bound 1 and falls under 4, selecting the second item. An empty pool
		/// returns default.
		/// </summary>
		public static T ArrayRateRandom<T>(System.Collections.Generic.IEnumerable<T> pool, Func<T, double> probGetter)
		{
			double total = System.Linq.Enumerable.Sum(pool, probGetter);
			double randomPoint = _random.NextDouble() * total;
			double currPoint = 0;
			foreach (var item in pool)
			{
				var prob = probGetter(item);
				if (randomPoint <= (currPoint += prob))
				{
					return item;
				}
			}
			return default(T);
		}
		
		
		
		private static System.Random _random = new System.Random(); 
	}
}
