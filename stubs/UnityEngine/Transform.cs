// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform — the parent/child hierarchy with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parent0;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

		public Vector3 position
		{
			get => ReferenceEquals(parent0, null) ? lp : parent0.TransformPoint(lp);
			set => lp = ReferenceEquals(parent0, null) ? value : parent0.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => ReferenceEquals(parent0, null) ? lr : parent0.rotation * lr;
			set => lr = ReferenceEquals(parent0, null) ? value : Quaternion.Inverse(parent0.rotation) * value;
		}
		/// <summary>
		/// This is the component-wise product of the scales and ignores the parents' rotations;
		/// Unity's value takes them into account when a rotated parent has a non-uniform scale.
		/// </summary>
		public Vector3 lossyScale => ReferenceEquals(parent0, null) ? ls : Vector3.Scale(parent0.lossyScale, ls);

		public Vector3 TransformPoint(Vector3 p)
		{
			var q = lp + lr * Vector3.Scale(ls, p);
			return ReferenceEquals(parent0, null) ? q : parent0.TransformPoint(q);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var q = ReferenceEquals(parent0, null) ? p : parent0.InverseTransformPoint(p);
			return Div(Quaternion.Inverse(lr) * (q - lp), ls);
		}
		static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

		internal void SetLocal(Vector3 p, Quaternion r, Vector3 s, bool local = false)
		{
			if (local) { lp = p; lr = r; ls = s; return; }
			position = p; rotation = r;
			ls = ReferenceEquals(parent0, null) ? s : Div(s, parent0.lossyScale);
		}

		public Transform parent { get => parent0; set => SetParent(value, true); }
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, null) && ReferenceEquals(parent0, null) || ReferenceEquals(p, parent0)) return;
			Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
			Attach(p);
			if (worldPositionStays) SetLocal(wp, wr, ws);
			Host.Refresh(gameObject);
		}
		internal void Attach(Transform p)
		{
			if (!ReferenceEquals(parent0, null)) parent0.children.Remove(this);
			parent0 = p;
			if (!ReferenceEquals(p, null)) p.children.Add(this);
		}

		public Transform root => ReferenceEquals(parent0, null) ? this : parent0.root;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		// "a/b" 形式のパスも受け付ける
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (var part in name.Split('/'))
			{
				Transform found = null;
				foreach (var c in t.children) if (!c.destroyed && c.gameObject.name == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}
		public Transform FindChild(string name) => Find(name);
	}

	public class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100, 100);
	}
}
