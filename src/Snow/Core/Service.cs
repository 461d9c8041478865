using UnityEngine;

namespace Snow.Core
{
	/// <summary>
	/// Base class for long-lived, full-featured, application-tied services.
	/// </summary>
	public abstract class Service : Object
	{
	
	}
}
