// Stand-in for the Unity engine (UnityEngine): Object — names, Unity's "destroyed equals null" rule, Instantiate, Destroy, DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		readonly int id = ++nextId;
		string objName = "";
		internal bool destroyed;

		public virtual string name { get => objName; set => objName = value; }

		internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
		public static implicit operator bool(Object o) => Alive(o);
		public static bool operator ==(Object a, Object b)
		{
			bool la = Alive(a), lb = Alive(b);
			return la && lb ? ReferenceEquals(a, b) : la == lb;
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object u ? this == u : o == null && !Alive(this);
		public override int GetHashCode() => id;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		// ---- Destroy ----
		public static void Destroy(Object obj) { if (Alive(obj)) Host.pendingDestroy.Add(obj); }
		public static void Destroy(Object obj, float t)
		{
			if (t <= 0) { Destroy(obj); return; }
			double at = Time.now + t;
			Host.timers.Add(new Host.Timer { owner = null, at = at, action = () => Destroy(obj) });
		}
		public static void DestroyObject(Object obj) => Destroy(obj);
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (!ReferenceEquals(go, null)) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).OfType<T>().FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).OfType<T>().ToArray();
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (var go in Host.objects.ToArray())
			{
				if (!Alive(go) || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (var c in go.components) if (type.IsInstanceOfType(c) && !c.destroyed) list.Add(c);
			}
			return list.ToArray();
		}

		// ---- Instantiate ----
		public static Object Instantiate(Object original) => Clone(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null);

		static Object Clone(Object original, Vector3? pos, Quaternion? rot)
		{
			if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (ReferenceEquals(srcGo, null))
			{
				// An object that is neither a GameObject nor a component is given a shallow
				// memberwise copy that keeps its name, whereas Unity copies its serialized data
				// and adds "(Clone)" to the name.
				var copy = (Object)original.MemberwiseClone();
				copy.destroyed = false;
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			Host.building++;
			GameObject root;
			try
			{
				root = CloneTree(srcGo, null, map);
				root.name = srcGo.name + "(Clone)";
				foreach (var pair in map)
					if (pair.Key is Component sc) CopyFields(sc, (Component)pair.Value, map);
				var t = srcGo.transform;
				root.transform.SetLocal(pos ?? t.position, rot ?? t.rotation, t.lossyScale);
			}
			finally { Host.building--; }
			Host.MakeLive(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name);
			map[src] = go;
			go.activeSelf0 = src.activeSelf;
			go.blank = src.blank;
			go.layer = src.layer;
			go.tag = src.tag;
			if (src.transform.GetType() != typeof(Transform)) go.ReplaceTransform(src.transform.GetType());
			map[src.transform] = go.transform;
			foreach (var c in src.components)
			{
				if (c is Transform) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(nc);
				if (c is Behaviour b) ((Behaviour)nc).enabled0 = b.enabled0;
				map[c] = nc;
			}
			if (!ReferenceEquals(parent, null)) go.transform.Attach(parent);
			foreach (var child in src.transform.children) CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly Assembly stubAssembly = typeof(Object).Assembly;

		// Unity がシリアライズするフィールド (public か [SerializeField]); stand-in の型は全フィールド
		internal static FieldInfo[] CopiedFields(Type type)
		{
			lock (fieldCache)
			{
				if (fieldCache.TryGetValue(type, out var fs)) return fs;
				var list = new List<FieldInfo>();
				for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
						// Fields of the stub's own types are all copied, private and readonly ones
						// included, while fields of other types follow Unity's rule of public or
						// [SerializeField] and not readonly.
						bool stub = t.Assembly == stubAssembly;
						if (!stub && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))) continue;
						list.Add(f);
					}
				return fieldCache[type] = list.ToArray();
			}
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Transform st) { ((Transform)dst).SetLocal(st.localPosition, st.localRotation, st.localScale, true); }
			foreach (var f in CopiedFields(src.GetType()))
			{
				if (src is Transform && f.DeclaringType == typeof(Transform)) continue;
				object v = f.GetValue(src);
				if (v == null) { if (typeof(Object).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(string)) f.SetValue(dst, null); }
				else if (Copyable(v.GetType())) f.SetValue(dst, CopyValue(v, map));
			}
		}

		// Unity が複製する値: 値型, 文字列, Object 参照, 配列, List, [Serializable] なクラス (辞書などは複製先のものを残す)
		static bool Copyable(Type t) => t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray
			|| t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)
			|| t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly;

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			switch (v)
			{
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
				case Array a:
					var na = (Array)a.Clone();
					for (int i = 0; i < na.Length; i++) na.SetValue(CopyValue(na.GetValue(i), map), i);
					return na;
				case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
					var nl = (IList)Activator.CreateInstance(v.GetType());
					foreach (var e in l) nl.Add(CopyValue(e, map));
					return nl;
				// An instance of a [Serializable] class is returned as it is, so the original and
				// the clone share it, whereas Unity gives the clone its own copy.
				default: return v;
			}
		}
	}
}
