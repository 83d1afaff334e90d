// Stand-in for the Unity engine (UnityEngine): GameObject — components, active flags, layer, messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf0 = true;
		internal bool live;         // シーン上のオブジェクト (false: Resources のテンプレート)
		internal bool keepOnLoad;
		internal bool blank;        // 空のプレハブ/シーンから作られた (欠けた部品を空で補う)
		public int layer;
		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			live = Host.building == 0;
			blank = !live;
			if (live) Host.objects.Add(this);
		}

		public GameObject gameObject => this;
		public bool activeSelf => activeSelf0;
		public bool activeInHierarchy => activeSelf0 && (ReferenceEquals(transform.parent0, null) || transform.parent0.gameObject.activeInHierarchy);
		public void SetActive(bool value)
		{
			if (activeSelf0 == value) return;
			activeSelf0 = value;
			Host.Refresh(this);
		}

		internal void Attach(Component c) { c.gameObject0 = this; components.Add(c); }

		// Transform を RectTransform などに置き換える (位置と親子関係は引き継ぐ)
		internal void ReplaceTransform(Type type)
		{
			var old = transform;
			var t = (Transform)Activator.CreateInstance(type, true);
			t.gameObject0 = this;
			t.SetLocal(old.localPosition, old.localRotation, old.localScale, true);
			t.parent0 = old.parent0;
			if (!ReferenceEquals(old.parent0, null)) old.parent0.children[old.parent0.children.IndexOf(old)] = t;
			t.children.AddRange(old.children);
			foreach (var ch in t.children) ch.parent0 = t;
			old.children.Clear();
			old.destroyed = true;
			components[components.IndexOf(old)] = t;
			transform = t;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (!type.IsInstanceOfType(transform)) ReplaceTransform(type);
				return transform;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var rt in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (rt != null && GetComponent(rt) == null && !rt.IsAbstract) AddComponent(rt);
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (live)
			{
				if (c is MonoBehaviour mb) Host.behaviours.Add(mb);
				Host.RefreshComponent(c);
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components) if (c is T t && !c.destroyed) return t;
			// Unity's GetComponent returns null when no component matches and never adds one; here
			// a blank object gets a new part instead, so a lookup can change the component list.
			return (T)(object)AddMissingPart(typeof(T));
		}
		public Component GetComponent(Type type)
		{
			foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return AddMissingPart(type);
		}

		// A blank prefab lacks the engine and NGUI parts that the real one carried beside its script
		// (collider, widget, button...): the first lookup of such a part adds a blank one.
		Component AddMissingPart(Type type)
		{
			if (!blank || destroyed || !typeof(Component).IsAssignableFrom(type) || type.Assembly != typeof(Object).Assembly) return null;
			if (type == typeof(Collider)) type = typeof(BoxCollider);
			else if (type == typeof(Collider2D)) type = typeof(BoxCollider2D);
			else if (type == typeof(Renderer)) type = typeof(SpriteRenderer);
			return type.IsAbstract || typeof(Transform).IsAssignableFrom(type) ? null : AddComponent(type);
		}
		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (var c in components) if (c is T t && !c.destroyed) list.Add(t);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>()
		{
			var a = GetComponentsInChildren<T>();
			return a.Length > 0 ? a[0] : default;
		}
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(GameObject go, bool inactive, List<T> list)
		{
			if (!inactive && !go.activeInHierarchy) return;
			foreach (var c in go.components) if (c is T t && !c.destroyed) list.Add(t);
			foreach (var ch in go.transform.children.ToArray()) Collect(ch.gameObject, inactive, list);
		}
		public T GetComponentInParent<T>()
		{
			for (var t = transform; !ReferenceEquals(t, null); t = t.parent0)
			{
				var c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default;
		}

		public void SendMessage(string methodName) => Host.Send(this, methodName, null, true);
		public void SendMessage(string methodName, object value) => Host.Send(this, methodName, value, true);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => Host.Send(this, methodName, value, options == SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => Host.Send(this, methodName, null, options == SendMessageOptions.RequireReceiver);

		public static GameObject Find(string name)
		{
			foreach (var go in Host.objects.ToArray())
				if (Alive(go) && go.activeInHierarchy && go.name == name) return go;
			return null;
		}
	}
}
