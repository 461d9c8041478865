/*
 * Counts session pings against a cyclic list of thresholds to decide when an interstitial is due.
 * Ping and ShouldShow compare the count with the current threshold. OnShow clears the count and
 * advances to the next threshold, wrapping to the first. With pattern "1;2", a show is due after
 * one ping, then after two, then after one again.
 */
using System;
using System.Collections.Generic;

namespace Snow.Services
{
	public class InterstitialPattern
	{
		private List<int> _frequencies;
		private int _currIndex;
		private int _currPings;

		public InterstitialPattern()
		{
			_frequencies = new List<int>();
			_frequencies.Add(2);
		}
		
		public InterstitialPattern( string pattern )
		{
			UpdatePattern(pattern);
		}

		public bool Ping()
		{
			var currFreq = _frequencies[_currIndex];
			_currPings += 1;
			
			bool shouldShow = _currPings >= currFreq;
			
			return shouldShow;
		}

		public bool ShouldShow()
		{
			return _currPings >= _frequencies[_currIndex];
		}

		public void ResetPings()
		{
			_currPings = 0;
		}

		public void OnShow()
		{
			_currPings = 0;
			_currIndex += 1;

			if ( _currIndex >= _frequencies.Count ) {
				_currIndex = 0;
			}
		}

		/// <summary>
		/// A parse failure of any kind, a null pattern or a non-numeric entry included, replaces
		/// the whole list with the single threshold 2. The ping count is kept, and the index is
		/// pulled back to the last entry if the new list is shorter.
		/// </summary>
		public void UpdatePattern( string pattern )
		{
			try {
				var elements = pattern.Split( new char[]{ ';' } );
				_frequencies = new List<int>();

				for ( int i = 0; i < elements.Length; i++ ) {
					var num = int.Parse(elements[i]);
					_frequencies.Add(num);
				}
			} catch {
				_frequencies = new List<int>();
				_frequencies.Add(2);
			}
			
			// If nothing was parsed, add default
			if ( _frequencies == null || _frequencies.Count == 0 ) {
				_frequencies = new List<int>();
				_frequencies.Add(2);
			}
			
			// If Current Index is out of bounds, step it back into range
			while( _currIndex >= _frequencies.Count )
				_currIndex--;
		}
	}
}
