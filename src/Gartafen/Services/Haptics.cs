using TapticPlugin;

namespace Gartafen.Services
{
/// <summary>
/// Haptic feedback, handed on to the Taptic plugin.
/// </summary>
public static class Haptics
{
    public static void Hap( ImpactFeedback feedback )
    {
        TapticManager.Impact(feedback);
    }
}
}
