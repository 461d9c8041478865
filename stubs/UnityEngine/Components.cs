// Stand-in for UnityEngine's built-in components and plain assets (Unity cannot be had here), written from the
// game's calls: Camera, Animator, AudioSource, AudioClip, Sprite, the renderers, ParticleSystem and CanvasGroup.
// Nothing is drawn or heard; each keeps the values its callers set and read.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;

		/// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
		public static Camera main => GameObject.all
			.Where(g => g.activeInHierarchy && g.CompareTag("MainCamera"))
			.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
	}

	public class Animator : Behaviour
	{
		[SerializeField] List<(string trigger, string function, float time)> events = new List<(string, string, float)>();

		/// <summary>Stand-in hook: after SetTrigger(trigger), time seconds later, the message function goes to this object.</summary>
		public void AddEvent(string trigger, string function, float time) => events.Add((trigger, function, time));

		/// <summary>Ignored while the animator is disabled or inactive.</summary>
		public void SetTrigger(string name)
		{
			if (!isActiveAndEnabled) return;
			foreach (var e in events.Where(e => e.trigger == name))
				Engine.After(e.time, this, () => { if (isActiveAndEnabled) gameObject.SendMessage(e.function); });
		}
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public float pitch { get; set; } = 1f;
		/// <summary>Stand-in record of every clip PlayOneShot played.</summary>
		public readonly List<AudioClip> played = new List<AudioClip>();

		/// <summary>Plays (records) the clip when the source is active and enabled, as Unity only plays then.</summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (isActiveAndEnabled) played.Add(clip);
		}
	}

	public class Sprite : Object { }

	public class Renderer : Component
	{
		/// <summary>World bounds: nothing is drawn here, so they stay empty.</summary>
		public Bounds bounds { get; }
	}

	public class SpriteRenderer : Renderer
	{
		public Color color { get; set; } = Color.white;
	}

	public class LineRenderer : Renderer
	{
		[SerializeField] Vector3[] positions = new Vector3[2];

		public int positionCount
		{
			get => positions.Length;
			set => System.Array.Resize(ref positions, System.Math.Max(0, value));
		}
		public Vector3 GetPosition(int index) => positions[index];
		public void SetPosition(int index, Vector3 position) => positions[index] = position;
	}

	public class ParticleSystem : Component
	{
		/// <summary>Stand-in: how long the system stays alive after its object becomes active.</summary>
		public float duration = 1f;

		public bool IsAlive(bool withChildren = true) =>
			gameObject.activeInHierarchy && Time.time - gameObject.activatedAt < duration;
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}
}
