using UnityEngine;
using UnityEngine.EventSystems;
using Snow.Core;

/// <summary>
/// Simple Button
/// </summary>
public class SButton : MonoBehaviour, IPointerDownHandler {

    /// <summary>
    /// Invoked when button is pressed
    /// </summary>
    public event Act onDown = delegate { };

    /// <summary>
    /// Fires on press rather than release, so the handler runs at touch-down.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        // The event starts as an empty delegate, so it can be called with no listeners attached.
        onDown();
    }


}
