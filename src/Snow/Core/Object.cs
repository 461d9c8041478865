/*
 * MonoBehaviour base that gives each object a lazily created Map of instance values and a list of
 * plain components it hosts. Components added before Unity calls Start wait for it and are then
 * started in insertion order, while those added later start at once. ToString dumps the instance
 * map for logs.
 */
using System;
using System.Collections.Generic;
using Snow.Utils;
using UnityEngine;

namespace Snow.Core
{
	/// <summary>
	/// Base class for game objects in Snow. Provides a default implementation and gives
	/// instance information.
	/// </summary>
    public class Object : MonoBehaviour
    {
	    private bool _started;
	    public event System.Action OnUpdate;
	    protected Map _instance;
	    private List<IComponent> _components = new List<IComponent>();

	    protected Map instance
	    {
		    get { return Instance; }
	    }
        public Map Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new Map();
                return _instance;
            }
        }
	    public App app { get { return App.app; } }

	    public List<Virtual> Virtuals { get { return app.virtuals; } }
	    public List<Service> Services { get { return app.services; } }

	    protected virtual void Start()
	    {
		    _started = true;
		    // A copy is iterated because a component's start code may add components, and
		    // AddComponent would then change the list mid-loop.
		    foreach ( var c in _components.ToArray() ) {
			    c.Start();
		    }
	    }
	    
	    /// <summary>
	    /// Returns the first hosted component assignable to T, in insertion order, or default when
	    /// none matches.
	    /// </summary>
	    public T GetComponent<T>() where T:IComponent
	    {
		    foreach (var c in _components)
		    {
			    if (c is T) return (T)c;
		    }
		    return default(T);
	    }

	    /// <summary>
	    /// Container is set before Start so that a component's start code can already reach its
	    /// host.
	    /// </summary>
	    public T AddComponent<T>( T component ) where T: BaseComponent
	    {
		    _components.Add( component );
		    component.Container = this;
		    if (_started) component.Start();
		    return component;
	    }

		public override string ToString()
		{
			var builder = new System.Text.StringBuilder();
			builder.Append("--------------\r\n");
			builder.Append(string.Format("{0} Instance\r\n", GetType().Name));
			builder.Append("--------------\r\n");
			if ( Instance.Count > 0 )
			{
				foreach ( System.Collections.DictionaryEntry pair in Instance )
				{
					builder.Append( string.Format( "{0}{1}  ==  {2}\r\n", string.Empty, pair.Key, pair.Value )); 
				}
			}
			return builder.ToString();
		}
    }
}
