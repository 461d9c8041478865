/*
 * Exposes haptic feedback calls that cast their enum argument to int and pass it to private
 * methods. Those methods have empty bodies and _unityTapticIsSupport returns false, so every call
 * has no effect and IsSupport reports false.
 */
using UnityEngine;

namespace TapticPlugin
{
    public static class TapticManager
    {
        #region Private

        private static void _unityTapticNotification(int type)
        {
        }

        private static void _unityTapticSelection()
        {
        }

        private static void _unityTapticImpact(int style)
        {
        }

        private static bool _unityTapticIsSupport()
        {
            return false;
        }

        #endregion

        public static void Notification(NotificationFeedback feedback)
        {
            _unityTapticNotification((int)feedback);
        }

        public static void Impact(ImpactFeedback feedback)
        {
            _unityTapticImpact((int)feedback);
        }

        public static void Selection()
        {
            _unityTapticSelection();
        }

        public static bool IsSupport()
        {
            return _unityTapticIsSupport();
        }
    }
}
