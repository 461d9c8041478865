using Snow.Core;
using UnityEngine;

namespace Foot.Virtuals
{
	/// <summary>
	/// A character bought for Cost diamonds; Prefab is its model, which carries
	/// FootCharacterModel.
	/// </summary>
	public class Character : Virtual
	{
		public int Cost;
		public GameObject Prefab;
	}
}
