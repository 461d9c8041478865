using System;
using System.Collections;

namespace Snow.Core
{
	/// <summary>
	/// A wrapper around a generic Hashtable that generates an event everytime
	/// the hashtable is updated.
	/// </summary>
	public class Map : Hashtable
	{
		public event Act onUpdate = () => {};
		
		public Map()
			{ }

		/// <summary>
		/// ContainsKey chooses between update and Add, so a key stored with a null value is updated too.
		/// </summary>
		public void on( string key )
		{
			if (ContainsKey(key))
				this[key] = true;
			else Add (key, true);
			onUpdate();
		}
		
		public void off( string key )
		{
			if (ContainsKey(key))
				this[key] = false;
			else Add (key, false);
			onUpdate();
		}
		
		public void put( string key, object value )
		{
			if ( ContainsKey(key) ) {
				this[key] = value;
			} else {
				Add (key, value);
			}
			onUpdate();
		}
		
		public void putAll( Map map )
		{
			foreach ( DictionaryEntry kvp in map ) {
				this[kvp.Key] = map[kvp.Key];
			}
			onUpdate();
		}

		/// <summary>
		/// Returns defaultValue both when the key is missing and when the stored value is not a T.
		/// </summary>
		public T get<T>( string key, T defaultValue = default(T) )
		{
			var value = this[key];
			if (value is T)
				return (T)value;
			else
				return defaultValue;
		}
		
		/// <summary>
		/// Any non-bool value stored under the key counts as true. For example, an Object stored by
		/// put makes has return true.
		/// </summary>
		public bool has( string key, bool def = false )
		{
			var b = get<bool>( key, def );
			if ( !b && ContainsKey( key ) && !( this[key] is bool ) )
				return true;
			return b;
		}
		public bool moreThan( string key, int num, bool equalIsMore = true )
		{
			var val = this.get( key, int.MinValue );
			return val > num || ( equalIsMore && val == num );
		}
		
		public bool lessThan( string key, int num, bool equalIsLess = true )
		{
			var val = this.get( key, int.MinValue );
			return val < num || ( equalIsLess && val == num );
		}

		public bool equals( string key, object target )
		{
			var val = this[key];
			return val != null && val.Equals(target);
		}
	}
}
