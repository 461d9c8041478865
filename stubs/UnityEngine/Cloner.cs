// Stand-in for UnityEngine's Instantiate copying (Unity cannot be had here): the whole hierarchy is copied, each
// component a new instance (so field initialisers run) given the original's serialized fields, with every
// reference into the original hierarchy pointing at its copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050 // the [Serializable] / [NonSerialized] flags are read as Unity reads them

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			var src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) // an asset such as a ScriptableObject
			{
				var copy = (Object)CreateObject(original.GetType());
				CopyFields(original, copy, new Dictionary<Object, Object>());
				copy.name = original.name + "(Clone)";
				return (T)copy;
			}

			var map = new Dictionary<Object, Object>();
			var root = CopyTree(src, map);
			foreach (var pair in map)
				if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
			root.name = src.name + "(Clone)";

			var t = root.transform;
			if (parent != null)
			{
				t.parentT = parent;
				parent.children.Add(t);
			}
			else
			{
				t.lp = position ?? src.transform.position;
				t.lr = rotation ?? src.transform.rotation;
			}
			if (root.activeInHierarchy) Engine.Activate(root);
			return (T)(object)(original is GameObject ? root : map[original]);
		}

		// Copies objects and components without sending any message; activeSelf and local pose as the original's.
		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, src.transform is RectTransform) { tag = src.tag, activeFlag = src.activeFlag };
			map[src] = go;
			var st = src.transform;
			var t = go.transform;
			map[st] = t;
			t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
			if (st is RectTransform sr && t is RectTransform tr)
			{
				tr.anchoredPosition = sr.anchoredPosition; tr.anchorMin = sr.anchorMin; tr.anchorMax = sr.anchorMax;
			}
			foreach (var c in src.components)
			{
				if (c is Transform) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b) ((Behaviour)copy).enabledFlag = b.enabledFlag;
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (var child in st.children)
			{
				var cc = CopyTree(child.gameObject, map).transform;
				cc.parentT = t;
				t.children.Add(cc);
			}
			return go;
		}

		/// <summary>
		/// Copies the public and [SerializeField] instance fields, base classes included (in the engine's own types
		/// also the values of public auto-properties), leaving readonly fields, delegates and values that do not
		/// serialize to their initialisers.
		/// </summary>
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			for (var type = src.GetType(); type != null && type != typeof(object); type = type.BaseType)
			{
				if (type == typeof(MonoBehaviour) || type == typeof(Behaviour) || type == typeof(Component) || type == typeof(Object)) break;
				bool engine = type.Assembly == typeof(Object).Assembly;
				foreach (var f in type.GetFields(Fields))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true) && !(engine && IsPublicAutoProperty(type, f))) continue;
					if (TryCopy(f.GetValue(src), f.FieldType, map, out var value)) f.SetValue(dst, value);
				}
			}
		}

		static bool IsPublicAutoProperty(Type type, FieldInfo f) =>
			f.Name.StartsWith("<") && f.Name.EndsWith(">k__BackingField")
			&& type.GetProperty(f.Name.Substring(1, f.Name.IndexOf('>') - 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly) != null;

		static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, out object result)
		{
			result = value;
			if (type.IsValueType || type == typeof(string) || type == typeof(AnimationCurve)) return true;
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (value is Object o && map.TryGetValue(o, out var copy)) result = copy;
				return true;
			}
			bool list = IsList(type);
			if (!type.IsArray && !list && !IsSerializableClass(type)) return false;
			if (value == null) return true;
			if (type.IsArray)
			{
				var e = type.GetElementType();
				var src = (Array)value;
				var a = Array.CreateInstance(e, src.Length);
				for (int i = 0; i < src.Length; i++)
				{
					if (!TryCopy(src.GetValue(i), e, map, out var item)) return false;
					a.SetValue(item, i);
				}
				result = a;
			}
			else if (list)
			{
				var e = type.GetGenericArguments()[0];
				var l = (IList)Activator.CreateInstance(type);
				foreach (var x in (IList)value)
				{
					if (!TryCopy(x, e, map, out var item)) return false;
					l.Add(item);
				}
				result = l;
			}
			else
			{
				result = CreateObject(value.GetType());
				CopyFields(value, result, map);
			}
			return true;
		}

		internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

		// A class of the game's marked [Serializable] itself (the system's own classes are not deep-copied).
		internal static bool IsSerializableClass(Type t) =>
			t.IsClass && (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(t)
			&& !typeof(Object).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");

		/// <summary>A new instance with its field initialisers run (a parameterless constructor, public or not, when there is one).</summary>
		internal static object CreateObject(Type t) =>
			t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true)
				: RuntimeHelpers.GetUninitializedObject(t);
	}
}
