// Stand-in for the community UI script ScrollRectEnsureVisible (not shipped with the game), written from its
// caller (BallItem): a component beside a ScrollRect that moves the ScrollRect's content so that an item inside
// it stands at the centre of the view (plain 2D maths: the view's centre is 0,0 of the content's parent).
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectEnsureVisible : MonoBehaviour
{
	public void CenterOnItem(RectTransform item)
	{
		var scrollRect = GetComponent<ScrollRect>();
		if (scrollRect == null || scrollRect.content == null || item == null) return;
		RectTransform content = scrollRect.content;
		// The item's position in the content's space: its own and its parents' offsets up to the content.
		Vector2 offset = Vector2.zero;
		for (Transform t = item; t != content; t = t.parent)
		{
			if (t == null) { Debug.LogWarning("ScrollRectEnsureVisible: item is not inside the content"); return; }
			var rect = t as RectTransform;
			Vector3 local = t.localPosition;
			offset += rect != null ? rect.anchoredPosition : new Vector2(local.x, local.y);
		}
		content.anchoredPosition = -offset;
	}
}
