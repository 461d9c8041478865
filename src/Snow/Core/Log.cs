using UnityEngine;

namespace Snow.Core
{
	/// <summary>
	/// Verbose, warning and error logging through Unity's Debug. The message is formatted only when
	/// arguments are given, so a message holding braces can be logged as it is.
	/// </summary>
	public static class Log
	{
		public static void v( string format, params object[] args )
		{
			Debug.Log( Format( format, args ) );
		}

		public static void w( string format, params object[] args )
		{
			Debug.LogWarning( Format( format, args ) );
		}

		public static void e( string format, params object[] args )
		{
			Debug.LogError( Format( format, args ) );
		}

		private static string Format( string format, object[] args )
		{
			if ( args == null || args.Length == 0 )
				return format;
			return string.Format( format, args );
		}
	}
}
