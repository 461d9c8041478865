/*
 * Slides a RectTransform in from one of four offscreen sides to the center, or out to a side, by
 * tweening its anchorMin and anchorMax with DOTween. Anchor values are fractions of the parent, so
 * values above 1 or below 0 lie outside it. Each call first kills the running tweens on the rect,
 * so a new animation replaces one in progress. An optional callback runs once the move finishes.
 */
using UnityEngine;
using Snow.Core;
using DG.Tweening;


namespace Snow.Utils
{
public static class DialogExtensions
{
    public enum OffscreenPositions
    {
        Top, Bottom, Left, Right
    }

    public static void AnimateToCenter(this RectTransform rect, OffscreenPositions pos, Act onComplete)
    {
        // This overload is faster than the defaults of the next one: 0.5 seconds instead of 0.8.
        AnimateToCenter(rect, pos, 0.5f, Ease.OutSine, onComplete);
    }
    public static void AnimateToCenter(this RectTransform rect, OffscreenPositions pos, float duration = 0.8f, Ease ease = Ease.OutSine, Act onComplete = null)
    {
        rect.DOKill();
        // anchoredPosition is zeroed so the rect sits exactly on its anchors while they move.
        rect.anchoredPosition = Vector2.zero;

        float min_x = 0;
        float max_x = 0;
        float min_x_final = 0;
        float max_x_final = 0;

        float min_y = 0;
        float max_y = 0;
        float min_y_final = 0f;
        float max_y_final = 0f;

        // Top and Bottom keep the anchors full width (x from 0 to 1) and move a single horizontal
        // line from y 1.2 or -1.2 to 0.5; Left and Right do the same on x with a full-height line.
        if (pos == OffscreenPositions.Top)//top offscreen
        {
            min_x = 0;
            max_x = 1f;
            max_x_final = 1f;

            min_x_final = 0;

            min_y = 1.2f;
            max_y = 1.2f;

            min_y_final = 0.5f;
            max_y_final = 0.5f;

        }
        else if (pos == OffscreenPositions.Bottom)
        {
            min_x = 0;
            max_x = 1f;
            max_x_final = 1f;

            min_x_final = 0;

            min_y = -1.2f;
            max_y = -1.2f;

            min_y_final = 0.5f;
            max_y_final = 0.5f;
        }
        else if (pos == OffscreenPositions.Left) //left offscreen
        {
            min_x = -1.2f;
            max_x = -1.2f;

            min_x_final = 0.5f;
            max_x_final = 0.5f;

            min_y = 0;
            max_y = 1f;
            max_y_final = 1f;

            min_y_final = 0f;
        }
        else if (pos == OffscreenPositions.Right) //right offscreen
        {
            min_x = 1.2f;
            max_x = 1.2f;

            min_x_final = 0.5f;
            max_x_final = 0.5f;

            min_y = 0;
            max_y = 1f;
            max_y_final = 1f;

            min_y_final = 0f;
        }

        // A pos that matches none of the four leaves every value at 0, so the anchors start and
        // end at the bottom-left corner.
        rect.anchorMin = new Vector2(min_x, min_y);
        rect.anchorMax = new Vector2(max_x, max_y);

        // The callback hangs on the anchorMin tween; both tweens share duration and ease, so they
        // finish together.
        rect.DOAnchorMin(new Vector2(min_x_final, min_y_final), duration).SetEase(ease).onComplete = delegate {
                if (onComplete != null) onComplete();
        };
        rect.DOAnchorMax(new Vector2(max_x_final, max_y_final), duration).SetEase(ease);
    }

    /// <summary>
    /// Starts from the current anchors and waits delay seconds, 2 by default, before moving.
    /// </summary>
    public static void AnimateToOffscreen(this RectTransform rect, OffscreenPositions pos, float delay = 2f, float duration = 0.8f, Ease ease = Ease.OutSine, Act onComplete = null)
    {
        rect.DOKill();
        // The initial values equal the Top case, so a pos that matches none of the four exits
        // upward.
        float min_x = 0;
        float max_x = 1f;
        float min_y = 1.2f;
        float max_y = 1.2f;

        if (pos == OffscreenPositions.Top)//top offscreen
        {
            min_x = 0;
            max_x = 1f;
            min_y = 1.2f;
            max_y = 1.2f;
        }
        else if (pos == OffscreenPositions.Bottom)
        {
            min_x = 0;
            max_x = 1f;
            min_y = -1.2f;
            max_y = -1.2f;
        }
        else if (pos == OffscreenPositions.Left)
        {
            // Left and Right exits go to 1.5, further out than the 1.2 used when entering.
            min_x = -1.5f;
            max_x = -1.5f;
            min_y = 0f;
            max_y = 1f;
        }
        else if (pos == OffscreenPositions.Right) //right offscreen
        {
            min_x = 1.5f;
            max_x = 1.5f;
            min_y = 0f;
            max_y = 1f;
        }

        rect.DOAnchorMin(new Vector2(min_x, min_y), duration).SetEase(ease).SetDelay(delay);
        // Here the callback is on the anchorMax tween, which carries the same delay and duration
        // as the anchorMin tween.
        rect.DOAnchorMax(new Vector2(max_x, max_y), duration).SetEase(ease).SetDelay(delay).onComplete = delegate {
                if (onComplete != null) onComplete();
        };

    }
}
}
