// Stand-in for the Unity engine (UnityEngine): Resources and PlayerPrefs. There are no asset files: a prefab path gives a blank template
// GameObject carrying the component its last segment names, with its serialized reference fields filled by blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type type)
		{
			string key = type.FullName + ":" + path;
			if (cache.TryGetValue(key, out var o)) return o;
			string last = path.Substring(path.LastIndexOf('/') + 1);
			// With no asset files, a GameObject or component path never gives null as Unity does
			// for a missing asset; it gives a new blank template, cached per type and path.
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				Type comp = typeof(Component).IsAssignableFrom(type) ? type : FindComponentType(last);
				Host.building++;
				try
				{
					var go = new GameObject(last);
					if (comp != null) go.AddComponent(comp);
					Fill(go);
					o = typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : go;
				}
				finally { Host.building--; }
			}
			else if (!type.IsAbstract) o = Blank(type, last);
			return cache[key] = o;
		}

		internal static readonly Dictionary<string, Object[]> assets = new Dictionary<string, Object[]>();
		public static T[] LoadAll<T>(string path) where T : Object => assets.TryGetValue(path, out var a) ? a.OfType<T>().ToArray() : new T[0];
		/// <summary>
		/// Returns an operation that is already done and unloads nothing, unlike Unity.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

		static Object Blank(Type type, string name)
		{
			var o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}

		// ---- component types by name (assemblies that build on this one) ----
		static Dictionary<string, Type> types;
		static int typesAssemblyCount;
		internal static Type FindComponentType(string name)
		{
			var asms = AppDomain.CurrentDomain.GetAssemblies();
			if (types == null || asms.Length != typesAssemblyCount)
			{
				typesAssemblyCount = asms.Length;
				types = new Dictionary<string, Type>();
				string me = typeof(Object).Assembly.GetName().Name;
				foreach (var a in asms)
				{
					if (a != typeof(Object).Assembly && !a.GetReferencedAssemblies().Any(r => r.Name == me)) continue;
					Type[] ts;
					try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(t => t != null).ToArray(); }
					foreach (var t in ts)
						if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition && !types.ContainsKey(t.Name)) types[t.Name] = t;
				}
			}
			return types.TryGetValue(name, out var found) ? found : null;
		}

		// ---- placeholders for serialized references ----
		internal static void Fill(GameObject go)
		{
			var chain = new List<Component>();
			int budget = 400;
			foreach (var c in go.components.ToArray()) Fill(c, chain, ref budget);
		}

		static void Fill(Component c, List<Component> chain, ref int budget)
		{
			chain.Add(c);
			foreach (var f in Object.CopiedFields(c.GetType()))
			{
				if (f.DeclaringType.Namespace == typeof(Object).Namespace || f.GetValue(c) != null) continue;
				var ft = f.FieldType;
				if (ft == typeof(GameObject))
				{
					if (budget-- <= 0) continue;
					var child = new GameObject(f.Name);
					child.transform.Attach(c.transform);
					f.SetValue(c, child);
				}
				else if (typeof(Component).IsAssignableFrom(ft))
				{
					if (ft.IsAbstract) continue;
					var same = chain.FirstOrDefault(x => ft.IsInstanceOfType(x));
					if (same != null || chain.Count > 6 || budget-- <= 0) { f.SetValue(c, same); continue; }
					var child = new GameObject(f.Name);
					child.transform.Attach(c.transform);
					var comp = child.AddComponent(ft);
					f.SetValue(c, comp);
					foreach (var cc in child.components.ToArray()) if (!(cc is Transform)) Fill(cc, chain, ref budget);
				}
				else if (typeof(Object).IsAssignableFrom(ft) && !ft.IsAbstract && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
					f.SetValue(c, Blank(ft, f.Name));
			}
			chain.RemoveAt(chain.Count - 1);
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string loadedFrom;
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null && loadedFrom == FilePath) return values;
				loadedFrom = FilePath;
				values = File.Exists(loadedFrom) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(loadedFrom)) : new Dictionary<string, string>();
				return values;
			}
		}
		internal static void Unload() { values = null; }

		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;
		/// <summary>
		/// Each set writes the whole JSON file at once, whereas Unity keeps changes in memory until
		/// Save or quit.
		/// </summary>
		public static void SetString(string key, string value) { Values[key] = value; Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
	}
}
