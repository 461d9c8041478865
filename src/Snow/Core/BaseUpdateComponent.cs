/*
 * While started and enabled, the subclass's OnUpdate is attached to the container's OnUpdate
 * event, and disabling detaches it.
 */
using UnityEngine;

namespace Snow.Core
{

	public abstract class BaseUpdateComponent : BaseComponent
	{

		protected BaseUpdateComponent () { }
		
		protected abstract void OnUpdate();

		protected override void OnEnable()
		{
			Container.OnUpdate += OnUpdate;
		}

		protected override void OnDisable()
		{
			Container.OnUpdate -= OnUpdate;
		}
	}
}
