using System;

namespace Foot.Virtuals
{
	[Serializable]
	public class Level
	{
		public float Distance;
	}
}
