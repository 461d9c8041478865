// Stand-in for Unity's UI, event system and UnityEvent (Unity cannot be had here), written from the game's calls:
// the components keep the values their callers set; a Button's onClick runs when the host clicks it.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> calls = new List<UnityAction>();

		public void AddListener(UnityAction call) => calls.Add(call);
		public void Invoke()
		{
			foreach (var call in calls.ToArray()) call();
		}
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public class PointerEventData { }
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
	}

	public class Text : Graphic
	{
		public virtual string text { get; set; } = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
	}

	public class Button : MonoBehaviour
	{
		public class ButtonClickedEvent : Events.UnityEvent { }

		public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
		/// <summary>The Image on the button's object.</summary>
		public Image image => GetComponent<Image>();
	}

	/// <summary>The value stays within minValue..maxValue, as in Unity.</summary>
	public class Slider : MonoBehaviour
	{
		[SerializeField] float min, max = 1f, current;

		public float minValue { get => min; set { min = value; current = Mathf.Clamp(current, min, max); } }
		public float maxValue { get => max; set { max = value; current = Mathf.Clamp(current, min, max); } }
		public float value { get => current; set => current = Mathf.Clamp(value, min, max); }
	}

	public class ScrollRect : MonoBehaviour
	{
		public RectTransform content { get; set; }
	}
}
