// Stand-in for UnityEngine's Transform and RectTransform (Unity cannot be had here), written from the game's
// calls: a parent/child tree with local position, rotation and scale; world values follow the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 lp = Vector3.zero;
		internal Quaternion lr = Quaternion.identity;
		internal Vector3 ls = Vector3.one;
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

		public Vector3 position
		{
			get => parentT == null ? lp : parentT.TransformPoint(lp);
			set => lp = parentT == null ? value : parentT.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => parentT == null ? lr : parentT.rotation * lr;
			set => lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);
		public Vector3 forward => rotation * Vector3.forward;

		/// <summary>A point in this transform's local space, in world space.</summary>
		public Vector3 TransformPoint(Vector3 point)
		{
			var p = lp + lr * Vector3.Scale(ls, point);
			return parentT == null ? p : parentT.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			if (parentT != null) point = parentT.InverseTransformPoint(point);
			var p = Quaternion.Inverse(lr) * (point - lp);
			return new Vector3(Div(p.x, ls.x), Div(p.y, ls.y), Div(p.z, ls.z));
		}

		static float Div(float a, float b) => b == 0f ? 0f : a / b;

		public Transform parent => parentT;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		/// <summary>Enumerates a snapshot of the children, so they may be moved while iterating.</summary>
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		public void SetParent(Transform parent) => SetParent(parent, true);

		/// <summary>With worldPositionStays the world position, rotation and scale are kept, else the local ones.</summary>
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, parentT)) return;
			for (var t = parent; t != null; t = t.parentT)
				if (ReferenceEquals(t, this)) { Debug.LogError("SetParent: a transform cannot be its own ancestor"); return; }
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool wasActive = gameObject.activeInHierarchy;
			parentT?.children.Remove(this);
			parentT = parent;
			parent?.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				var ps = parent == null ? Vector3.one : parent.lossyScale;
				ls = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Engine.HierarchyChanged(gameObject, wasActive);
		}

		public void SetAsFirstSibling()
		{
			if (parentT == null) return;
			parentT.children.Remove(this);
			parentT.children.Insert(0, this);
		}

		public void LookAt(Transform target) => LookAt(target.position);

		public void LookAt(Vector3 worldPosition)
		{
			var dir = worldPosition - position;
			if (dir.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(dir, Vector3.up);
		}

		/// <summary>Rotates about an axis of its own (local) space.</summary>
		public void Rotate(Vector3 axis, float angle) => lr = lr * Quaternion.AngleAxis(angle, axis);
	}

	/// <summary>The UI transform: anchors and anchored position are plain stored values (no layout here).</summary>
	public class RectTransform : Transform
	{
		internal RectTransform() { }

		public Vector2 anchoredPosition { get; set; }
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
	}
}
