/*
 * Asset data edited in the inspector, with serialized private fields exposed through read-only
 * properties. Id goes through the virtual GetId, so a subclass can derive its identifier instead
 * of using the serialized _id.
 */
using UnityEngine;

namespace Snow.Core
{
	/// <summary>
	/// A scriptable object stat
	/// </summary>
	public class Virtual : ScriptableObject
	{
		public string Id { get { return GetId(); } }
		public Sprite Icon { get { return _icon; } }
		public string Display { get { return _display; } }
		public string Description { get { return _description; } }
		public int Order { get { return _order; } }
		
		[SerializeField]
		private int _order;
		
		[SerializeField]
		private Sprite _icon;

		[SerializeField]
		private string _id = "UniqueID";
		
		[SerializeField]
		private string _display = "Name";
		
		[SerializeField]
		private string _description = string.Empty;

		protected virtual string GetId()
		{
			return _id;
		}
	}
}
