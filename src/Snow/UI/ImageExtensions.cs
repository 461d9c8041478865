/*
 * Changes only an Image's alpha; Color is a struct, so it is copied, edited and reassigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Snow.UI{
    public static class ImageExtensions {

        public static void SetAlpha(this Image image, float a)
        {
            Color color = image.color;

            color.a = a;

            image.color = color;
        }
    }
}
