using System;

namespace Snow.Core
{
	/// <summary>
	/// A component is a modular part of a large object. Mirrors the Object class to have a common interface.
	/// </summary>
	public interface IComponent
	{
		void Enable();
		void Disable();
		void Start();
		Object Container { get; set; }
	}

	/// <summary>
	/// Base Component used for objects such as Services, Virtuals, and other stand alone behaviors.
	/// </summary>
	public abstract class BaseComponent : IComponent
	{

		protected BaseComponent () { }
		protected bool Started{ get; private set; } = false;
		protected bool Enabled{ get; private set; } = false;
		public Object Container { get; set; }

		/// <summary>
		/// Setting this is idempotent. OnEnable is held back until Start has run, so enabling early
		/// only records the flag.
		/// </summary>
		public virtual void Enable() 
		{			
			if (Enabled)
				return;

			Enabled = true;
			
			if ( Started )
				OnEnable();
		}
		
		/// <summary>
		/// OnDisable runs whenever the component was enabled, even if Start never happened.
		/// </summary>
		public virtual void Disable() 
		{
			if (!Enabled)
				return;
			Enabled = false;
			OnDisable();
		}

		/// <summary>
		/// OnStart runs before OnEnable, so subclasses can resolve their dependencies in OnStart
		/// before they subscribe.
		/// </summary>
		public void Start()
		{
			Started = true;
			OnStart();
			if ( Enabled )
				OnEnable();
		}
		
		protected virtual void OnEnable() { }
		protected virtual void OnDisable() { }
		protected virtual void OnStart() { }
	}
}
