/*
 * Keeps boolean settings in PlayerPrefs as 1 or 0 under prefix_settingId, so the default prefix
 * with "sound" uses preferences_sound. Get treats any stored value of 1 or more as true. Every
 * Set, and so Enable, Disable and Toggle, raises OnUpdate, and Toggle flips an unset key from
 * false.
 */
using UnityEngine;

namespace Snow.Core
{
	
	/// <summary>
	/// Wrapper around a Storage class that keeps settings data, along with game-specific
	/// settings helper methods.
	/// </summary>
	public class Preferences
	{
		public event Act OnUpdate = () => {};
		private string _prefix;
		
		public Preferences( string prefix = "preferences" )
		{
			_prefix = prefix + "_";
		}
		
		public void Set( string settingId, bool enable )
		{
			if (enable)
				PlayerPrefs.SetInt(_prefix + settingId, 1);
			else
				PlayerPrefs.SetInt(_prefix + settingId, 0);
			
			OnUpdate();
		}
		
		public bool Get( string settingId, bool def = false )
		{
			var val = PlayerPrefs.GetInt( _prefix + settingId, def ? 1 : 0 );
			return val < 1 ? false : true;
		}
		
		public void Enable( string key )
		{
			Set( key, true );
		}
		
		public void Disable( string key )
		{
			Set( key, false );
		}
		
		public void Toggle( string settingId )
		{
			Set( settingId, !Get( settingId ) );
		}
	}
}
