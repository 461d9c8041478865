// Stand-in for UnityEngine's message and coroutine machinery (Unity cannot be had here): messages found by
// name through reflection, the Awake/OnEnable/Start/OnDisable life cycle in [DefaultExecutionOrder] order,
// coroutines with their yield instructions, timed calls and end-of-frame destruction. Host.cs drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>A running coroutine; yielding it waits until it ends.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;     // what the coroutine yielded last
		internal float resumeAt;  // for WaitForSeconds
		internal int frame;       // the frame it yielded in
		internal bool done;
		internal Coroutine() { }
	}

	internal static class Engine
	{
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>(); // by order, then creation
		internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<(float time, Object owner, Action action)> timers = new List<(float, Object, Action)>();
		internal static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
		internal static int frameCount;
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static void Clear()
		{
			behaviours.Clear(); pendingStart.Clear(); coroutines.Clear(); timers.Clear(); destroys.Clear();
			frameCount = 0;
		}

		static int OrderOf(Type t) => ((DefaultExecutionOrder)Attribute.GetCustomAttribute(t, typeof(DefaultExecutionOrder), true))?.order ?? 0;

		internal static void Register(MonoBehaviour mb)
		{
			mb.order = OrderOf(mb.GetType());
			int i = behaviours.Count;
			while (i > 0 && behaviours[i - 1].order > mb.order) i--;
			behaviours.Insert(i, mb);
		}

		/// <summary>The object and its descendants, depth first, children in order.</summary>
		internal static IEnumerable<GameObject> Tree(GameObject root)
		{
			yield return root;
			foreach (var child in root.transform.children.ToArray())
				foreach (var g in Tree(child.gameObject)) yield return g;
		}

		// ---- Messages ----

		/// <summary>
		/// An instance method (any access) with that name and at most one parameter, looked for on the most derived
		/// type first; the engine's own classes are not searched. Invoking it dispatches virtually.
		/// </summary>
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var found)) return found;
			for (var t = type; t != null && t.Assembly != typeof(Object).Assembly && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1);
			return methods[(type, name)] = found;
		}

		/// <summary>Sends a message (false when there is no such method); a returned IEnumerator (e.g. from Start) runs as a coroutine.</summary>
		internal static bool Call(Object target, string name, object arg = null)
		{
			var m = FindMethod(target.GetType(), name);
			if (m == null) return false;
			var ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				var pt = ps[0].ParameterType;
				if (arg != null && !pt.IsInstanceOfType(arg))
				{
					Debug.LogError(target.GetType().Name + "." + name + " does not take a " + arg.GetType().Name);
					return true;
				}
				args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
			}
			if (Invoke(m, target, args) is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
			return true;
		}

		// Exceptions from the game's code come out as they are thrown, not wrapped.
		internal static object Invoke(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
		}

		/// <summary>Sends a message to every awake MonoBehaviour of an active object.</summary>
		internal static void Broadcast(string name, object arg)
		{
			foreach (var mb in behaviours.ToArray())
				if (!mb.destroyed && mb.awoken && mb.go.activeInHierarchy) Call(mb, name, arg);
		}

		// ---- Life cycle ----

		internal static void HierarchyChanged(GameObject go, bool wasActive)
		{
			bool now = go.activeInHierarchy;
			if (!wasActive && now) Activate(go);
			else if (wasActive && !now) Deactivate(go);
		}

		/// <summary>The hierarchy under root has just become active: Awake + OnEnable in execution order, then hierarchy order.</summary>
		internal static void Activate(GameObject root)
		{
			var list = new List<MonoBehaviour>();
			foreach (var g in Tree(root))
				if (g.activeInHierarchy)
				{
					g.activatedAt = Time.time;
					list.AddRange(g.components.OfType<MonoBehaviour>());
				}
			foreach (var mb in list.OrderBy(b => b.order)) Wake(mb);
		}

		internal static void Wake(MonoBehaviour mb)
		{
			if (mb.destroyed || !mb.go.activeInHierarchy) return;
			if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
			if (mb.enabledFlag && !mb.onEnabled && !mb.destroyed && mb.go.activeInHierarchy) Enable(mb);
		}

		static void Enable(MonoBehaviour mb)
		{
			mb.onEnabled = true;
			if (!mb.started && !pendingStart.Contains(mb)) pendingStart.Add(mb);
			Call(mb, "OnEnable");
		}

		internal static void Disable(MonoBehaviour mb)
		{
			if (!mb.onEnabled) return;
			mb.onEnabled = false;
			Call(mb, "OnDisable");
		}

		/// <summary>The hierarchy under root has just become inactive: its coroutines stop and OnDisable runs.</summary>
		internal static void Deactivate(GameObject root)
		{
			foreach (var g in Tree(root).ToList())
				foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
				{
					StopCoroutines(mb);
					Disable(mb);
				}
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (!mb.go.activeInHierarchy || mb.destroyed) return;
			if (mb.enabledFlag) Wake(mb);
			else Disable(mb);
		}

		/// <summary>Start, once, for each behaviour enabled since the last call, in execution order.</summary>
		internal static void ProcessStarts()
		{
			while (pendingStart.Count > 0)
			{
				var batch = pendingStart.OrderBy(b => b.order).ToList();
				pendingStart.Clear();
				foreach (var mb in batch)
					if (!mb.started && mb.isActiveAndEnabled) { mb.started = true; Call(mb, "Start"); }
			}
		}

		/// <summary>Update or FixedUpdate on every started, active and enabled behaviour.</summary>
		internal static void Tick(string message)
		{
			foreach (var mb in behaviours.ToArray())
				if (mb.started && mb.isActiveAndEnabled) Call(mb, message);
		}

		// ---- Coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!mb.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = mb };
			c.stack.Push(routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		// Runs the coroutine up to its next wait; a yielded IEnumerator runs nested, at once.
		static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				var top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch { c.done = true; throw; }
				if (c.done) return;
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) c.done = true;
					continue;
				}
				if (top.Current is IEnumerator nested) { c.stack.Push(nested); continue; }
				c.wait = top.Current;
				c.frame = frameCount;
				if (c.wait is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
				return;
			}
		}

		/// <summary>Resumes the coroutines whose wait is over: the end-of-frame ones, or all the others.</summary>
		internal static void RunCoroutines(bool endOfFrame)
		{
			foreach (var c in coroutines.ToArray())
			{
				if (c.done || (c.wait is WaitForEndOfFrame) != endOfFrame) continue;
				bool ready = endOfFrame || (c.frame < frameCount && c.wait switch
				{
					WaitForSeconds _ => Time.time >= c.resumeAt,
					Coroutine other => other.done,
					_ => true,
				});
				if (ready) Advance(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (var c in coroutines) if (ReferenceEquals(c.owner, mb)) c.done = true;
		}

		// ---- Timed calls and destruction ----

		internal static void After(float delay, Object owner, Action action) => timers.Add((Time.time + delay, owner, action));

		internal static void RunTimers()
		{
			var due = timers.Where(t => Time.time >= t.time).OrderBy(t => t.time).ToList();
			foreach (var t in due)
			{
				timers.Remove(t);
				if (t.owner) t.action();
			}
		}

		internal static void RunDestroys()
		{
			var due = destroys.Where(d => d.time <= Time.time).ToList();
			destroys.RemoveAll(d => d.time <= Time.time);
			foreach (var d in due) DestroyNow(d.obj);
		}

		static void DestroyNow(Object obj)
		{
			if (!obj) return;
			switch (obj)
			{
				case GameObject go:
					if (go.activeInHierarchy) Deactivate(go);
					go.transform.parentT?.children.Remove(go.transform);
					go.transform.parentT = null;
					foreach (var g in Tree(go).ToList())
					{
						g.destroyed = true;
						GameObject.all.Remove(g);
						foreach (var c in g.components) Kill(c);
					}
					break;
				case Transform _:
					Debug.LogError("Destroying the Transform component is not allowed; destroy its GameObject.");
					break;
				case Component c:
					if (c is MonoBehaviour mb) Disable(mb);
					c.go.components.Remove(c);
					Kill(c);
					break;
				default:
					obj.destroyed = true;
					break;
			}
		}

		static void Kill(Component c)
		{
			c.destroyed = true;
			if (c is MonoBehaviour mb)
			{
				StopCoroutines(mb);
				behaviours.Remove(mb);
				pendingStart.Remove(mb);
			}
		}
	}
}
