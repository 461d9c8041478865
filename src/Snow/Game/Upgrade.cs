/*
 * Tracks an upgrade level as a run of bool flags named baseKey_0, baseKey_1 and so on, capped at
 * maxUpgrades. The level is the last unbroken flag, and Up sets the next one.
 */
using System;
using Snow.Core;

namespace Snow.Game
{
	/// <summary>
	/// Represents a single upgrade value that contains a number of increments in the form
	/// const char* _baseKey + "_" + number.ToString();
	/// </summary>
	public class Upgrade : Storage<bool>
	{
		private string _baseKey;
		private int _maxUpgrades;

		public Upgrade( PersistedFile file, string storageKey, string baseKey, int maxUpgrades ) : base( file, storageKey )
		{
			_baseKey = baseKey;
			_maxUpgrades = maxUpgrades;
		}

		/// <summary>
		/// Scans from index 0 and stops at the first flag that Has reports missing, returning -1
		/// when none are set. With speed_0 and speed_1 set and maxUpgrades 3, it returns 1 and
		/// HasNext is true, and at 2 HasNext becomes false.
		/// </summary>
		public int GetCurrent()
		{
			const string suffixPattern = "{0}_{1}";

			int index = -1;
			
			for ( int i=0; i<_maxUpgrades; i++ )
			{
				var key = String.Format( suffixPattern, _baseKey, i );
				bool hasUpgrade = this.Has(key);
				if( !hasUpgrade )
					return index;

				index = i;
			}

			return index;
		}

		public string GetCurrentKey()
		{
			return string.Format( "{0}_{1}", _baseKey, GetCurrent() );
		}
		
		public string GetNextKey()
		{
			return string.Format( "{0}_{1}", _baseKey, GetCurrent() + 1 );
		}

		public bool HasNext()
		{
			return GetCurrent() + 1 < _maxUpgrades;
		}

		public void Up()
		{
			if (HasNext())
			{
				this.Unlock( GetNextKey() );
			}
		}
	} 
}
