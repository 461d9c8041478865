using Snow.Core;

namespace Foot.Virtuals
{
	/// <summary>
	/// The level table: entry [level] holds the distance that reaches the next level.
	/// </summary>
	public class FootLevels : Virtual
	{
		public Level[] Levels;
	}
}
