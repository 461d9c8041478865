/*
 * Typed view over a PersistedFile in which every key is namespaced as storageKey-key, so stores
 * that share one file do not collide: storage "stats" with key "coins" uses "stats-coins". The
 * public set always raises onUpdate.
 */
using UnityEngine;

namespace Snow.Core
{

	/// <summary>
	/// Wrapper around a Value class that stores the given value type as a key-value string.
	/// </summary>
	public class Storage<T>
	{
		public event Act onUpdate = () => { };
		
		private string _storageKey;
		private PersistedFile _file;

		public Storage( PersistedFile file, string storageKey )
		{
			_storageKey = storageKey;
			_file = file;
		}

		public void set( string key, T value )
		{
			set( key, value, true );
		}
		
		private void set( string key, T value, bool notifyEvent )
		{
			var storageKey = GetFileKey(key);
			_file.SetValue(storageKey, value);
			if ( notifyEvent ) {
				onUpdate();
			}
		}

		/// <summary>
		/// With notFoundCreate, a missing key gets the default written, but onUpdate is not raised
		/// for that write.
		/// </summary>
		public T get( string key, T defaultValue = default(T), bool notFoundCreate = false )
		{
			var storageKey = GetFileKey(key);
			if ( _file.HasKey(storageKey) ) {
				return _file.getValue<T>( storageKey, defaultValue );
			} else {
				if ( notFoundCreate ) {
					_file.SetValue( storageKey, defaultValue );
				}
				return defaultValue;
			}
		}

		private string GetFileKey(string key)
		{
			return string.Format("{0}-{1}", _storageKey, key);
		}
	}
}
