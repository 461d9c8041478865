namespace Snow.Core
{
	/// <summary>
	/// has, put and get on an Object's Instance map, and Increase on a Map.
	/// </summary>
	public static class ObjectExtensions
	{
		public static bool has( this Object obj, string key )
		{
			return obj.Instance.has( key );
		}

		public static void put( this Object obj, string key, object value )
		{
			obj.Instance.put( key, value );
		}

		public static T get<T>( this Object obj, string key, T defaultValue = default(T) )
		{
			return obj.Instance.get<T>( key, defaultValue );
		}

		/// <summary>
		/// Counts as an int; a missing key starts from 0.
		/// </summary>
		public static void Increase( this Map map, string key, int amount )
		{
			map.put( key, map.get<int>( key ) + amount );
		}
	}
}
