using System.Collections.Generic;

namespace Snow.Core
{
	/// <summary>
	/// Counting, unlocking and slot helpers on storages, and typed lookups on the virtuals.
	/// </summary>
	public static class StorageExtensions
	{
		public static void Increase( this Storage<int> storage, string key, int amount = 1 )
		{
			storage.set( key, storage.get( key ) + amount );
		}

		public static void Increase( this Storage<float> storage, string key, float amount = 1 )
		{
			storage.set( key, storage.get( key ) + amount );
		}

		public static void Decrease( this Storage<int> storage, string key, int amount )
		{
			storage.set( key, storage.get( key ) - amount );
		}

		public static void Decrease( this Storage<float> storage, string key, float amount )
		{
			storage.set( key, storage.get( key ) - amount );
		}

		/// <summary>
		/// True when the stored amount covers the amount, equal included.
		/// </summary>
		public static bool MoreThan( this Storage<float> storage, string key, float amount )
		{
			return storage.get( key ) >= amount;
		}

		public static bool Has( this Storage<bool> storage, string key )
		{
			return storage.get( key, false );
		}

		public static void Unlock( this Storage<bool> storage, string key )
		{
			storage.set( key, true );
		}

		/// <summary>
		/// The virtual of type T whose Id is the slot's value, or null when there is none.
		/// </summary>
		public static T getVirtual<T>( this Storage<string> slots, string slotKey ) where T : Virtual
		{
			var id = slots.get( slotKey );
			foreach ( var v in App.app.virtuals.get<T>() ) {
				if ( v.Id == id )
					return v;
			}
			return null;
		}

		/// <summary>
		/// A new list of the virtuals of type T, in load order.
		/// </summary>
		public static List<T> get<T>( this List<Virtual> virtuals ) where T : Virtual
		{
			var list = new List<T>();
			foreach ( var v in virtuals ) {
				if ( v is T )
					list.Add( (T)v );
			}
			return list;
		}
	}
}
