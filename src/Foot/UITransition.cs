/*
 * Slides this panel down from above the screen and fades in its Image each time the object is
 * enabled; Exit reverses both. OnEnable caches the RectTransform and Image before calling Enter,
 * so Exit works only after the object has been enabled once.
 */
using UnityEngine;
using DG.Tweening;
using Snow.Core;
using UnityEngine.UI;

namespace Foot
{
    public class UITransition : MonoBehaviour
    {

        private RectTransform _rect;
        private Image _image;
		[Header("Transition Config")]
		[SerializeField] float _backgroundFade = 0.50f;
		[SerializeField] float _animationDuration = .4f;


		void OnEnable()
        {
			_rect = GetComponent<RectTransform>();
			_image = GetComponent<Image>();
			Enter();
        }

		/// <summary>
		/// Animates the dialog into view
		/// </summary>
		public void Enter()
		{
            _rect.anchoredPosition = Vector2.zero;


            // The anchors span the full width but sit on one line at 1.2, above the parent's top
            // edge, and tween to 0.5, the vertical middle.
            _rect.anchorMin = new Vector2(0f, 1.2f);
            _rect.anchorMax = new Vector2(1f, 1.2f);

            // The alpha starts at 0 so the fade always runs from clear to _backgroundFade.
            _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, 0f);

            _image.DOFade(_backgroundFade, _animationDuration);
            _rect.DOAnchorMin(new Vector2(0f, 0.5f), _animationDuration);
            _rect.DOAnchorMax(new Vector2(1f, 0.5f), _animationDuration);
        }

		/// <summary>
		/// Animates the dialog offscreen
		/// </summary>
		public void Exit(bool deactivateOnFinish = true)
		{
			_image.DOFade(0, _animationDuration);
			_rect.DOAnchorMin(new Vector2(0f, 1.2f), _animationDuration);
			// Deactivation waits for the anchor tween to finish; enabling the object again reruns
			// OnEnable and so Enter.
			_rect.DOAnchorMax(new Vector2(1f, 1.2f), _animationDuration).onComplete = delegate
			{
				if (deactivateOnFinish)
					gameObject.SetActive(false);
			};
		}
    }
}
