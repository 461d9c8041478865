// Stand-in for UnityEngine's object model (Unity cannot be had here), written from the game's calls: Object,
// GameObject, Component, Behaviour, MonoBehaviour and the attributes the scripts carry. The messages, coroutines
// and the frame loop they rely on live in Engine.cs and Host.cs; Instantiate's copying lives in Cloner.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string _name = "";

		public virtual string name { get => _name; set => _name = value; }

		// A destroyed object compares equal to null and tests false, as in Unity.
		static bool IsNull(Object o) => o is null || o.destroyed;
		public static implicit operator bool(Object o) => !IsNull(o);
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => ReferenceEquals(this, other);
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
			Cloner.Clone(original, null, position, rotation);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Clone(original, parent, null, null);

		/// <summary>Destroyed at the end of the frame (OnDisable first), or at the end of the frame t seconds on.</summary>
		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj)) Engine.destroys.Add((obj, Time.time + t));
		}
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		/// <summary>Every live GameObject (a snapshot, so callers may create or destroy while iterating).</summary>
		internal static IEnumerable<GameObject> All => all.ToArray();

		internal readonly List<Component> components = new List<Component>();
		internal bool activeFlag = true;
		internal float activatedAt; // Time.time when it last became active in its hierarchy
		public string tag { get; set; } = "Untagged";
		public Transform transform { get; private set; }
		public GameObject gameObject => this;

		/// <summary>With typeof(RectTransform) among the types, the transform is a RectTransform.</summary>
		public GameObject(string name, params Type[] components)
		{
			Init(name, components.Contains(typeof(RectTransform)));
			activatedAt = Time.time;
			foreach (var t in components)
				if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		internal GameObject(string name, bool rect) { Init(name, rect); }

		void Init(string name, bool rect)
		{
			this.name = name;
			transform = rect ? new RectTransform() : new Transform();
			Attach(transform);
			all.Add(this);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour mb) Engine.Register(mb);
		}

		public bool activeSelf => activeFlag;
		public bool activeInHierarchy =>
			activeFlag && !destroyed && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (destroyed || activeFlag == value) return;
			bool was = activeInHierarchy;
			activeFlag = value;
			Engine.HierarchyChanged(this, was);
		}

		public bool CompareTag(string tag) => this.tag == tag;

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		/// <summary>Adds the [RequireComponent] types first; on an active object Awake and OnEnable run at once.</summary>
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform) && !(transform is RectTransform)) UseRectTransform();
				return transform;
			}
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.type) == null) AddComponent(r.type);
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is MonoBehaviour mb && activeInHierarchy) Engine.Wake(mb);
			return c;
		}

		// AddComponent<RectTransform>() turns the plain Transform into a RectTransform, as in Unity.
		void UseRectTransform()
		{
			var old = transform;
			var rt = new RectTransform { lp = old.lp, lr = old.lr, ls = old.ls, parentT = old.parentT, go = this };
			if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
			foreach (var child in old.children) { child.parentT = rt; rt.children.Add(child); }
			components[0] = rt;
			transform = rt;
			old.destroyed = true;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components) if (c is T t) return t;
			return default;
		}

		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

		public T[] GetComponents<T>() => components.OfType<T>().ToArray();

		// Like Unity, the look-ups through children and parents only see objects active in their hierarchy.
		public T GetComponentInChildren<T>(bool includeInactive = false) =>
			GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
			Engine.Tree(this).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

		public T GetComponentInParent<T>(bool includeInactive = false)
		{
			for (var t = transform; t != null; t = t.parentT)
				if (includeInactive || t.gameObject.activeInHierarchy)
					foreach (var c in t.gameObject.components) if (c is T found) return found;
			return default;
		}

		/// <summary>
		/// Calls the method of that name (none or one argument) on every MonoBehaviour of an active object; logs an
		/// error when none has it, unless told not to.
		/// </summary>
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!activeInHierarchy) return;
			bool received = false;
			foreach (var mb in components.OfType<MonoBehaviour>().ToArray())
				if (!mb.destroyed) received |= Engine.Call(mb, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name + "!");
		}

		/// <summary>The first object with that name that is active in its hierarchy.</summary>
		public static GameObject Find(string name) => all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		public string tag { get => go.tag; set => go.tag = value; }
		public bool CompareTag(string tag) => go.CompareTag(tag);

		public T GetComponent<T>() => go.GetComponent<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
			go.SendMessage(methodName, value, options);
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		/// <summary>Toggling a MonoBehaviour on an active object sends OnEnable / OnDisable.</summary>
		public bool enabled
		{
			get => enabledFlag;
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				if (this is MonoBehaviour mb) Engine.EnabledChanged(mb);
			}
		}

		public bool isActiveAndEnabled => enabledFlag && !destroyed && go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, onEnabled; // onEnabled: OnEnable sent and no OnDisable since
		internal int order;                       // its [DefaultExecutionOrder]

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

		public Coroutine StartCoroutine(string methodName)
		{
			var m = Engine.FindMethod(GetType(), methodName);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method"); return null; }
			return Engine.StartCoroutine(this, (IEnumerator)Engine.Invoke(m, this, null));
		}

		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }

		/// <summary>Calls the method of that name after time seconds of scaled time.</summary>
		public void Invoke(string methodName, float time) => Engine.After(time, this, () => Engine.Call(this, methodName));
	}

	public class ScriptableObject : Object
	{
		protected ScriptableObject() { }

		// Awake and OnEnable run once the fields are set (after loading, for data assets).
		internal static void Awaken(ScriptableObject so) { Engine.Call(so, "Awake"); Engine.Call(so, "OnEnable"); }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	// ---- Attributes the scripts carry ----

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type type;
		public RequireComponent(Type requiredComponent) { type = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute
	{
		public string fileName { get; set; }
		public string menuName { get; set; }
		public int order { get; set; }
	}

	/// <summary>Lower runs first (Awake/OnEnable, Start, Update); subclasses inherit their base's order.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DefaultExecutionOrder : Attribute
	{
		public int order { get; }
		public DefaultExecutionOrder(int order) { this.order = order; }
	}
}
