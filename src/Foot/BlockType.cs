namespace Foot
{
    /// <summary>
    /// The kinds of track block; GameEnvironment's pattern lists them in the order they follow.
    /// </summary>
    public enum BlockType
    {
        Ground,
        Ramp
    }
}
