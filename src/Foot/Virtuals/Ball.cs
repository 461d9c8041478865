using Snow.Core;
using UnityEngine;

namespace Foot.Virtuals
{
	/// <summary>
	/// A ball the player can use once their level reaches MinimumLevel; Prefab is its model.
	/// </summary>
	public class Ball : Virtual
	{
		public int MinimumLevel = 1;
		public GameObject Prefab;
	}
}
