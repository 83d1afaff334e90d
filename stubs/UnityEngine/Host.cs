// Stand-in for the Unity engine (UnityEngine): the player loop. Host is not Unity API: the start program and the tests drive frames,
// scenes and the main-thread queue through it. Time is also here, driven by the loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal static int building;   // > 0 の間に作られる GameObject はテンプレート (ライフサイクルなし)
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Timer> timers = new List<Timer>();
		internal class Timer { public MonoBehaviour owner; public string name; public double at; public float repeat = -1; public Action action; }
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Queue<Action> posted = new Queue<Action>();
		internal static string pendingScene;

		public static bool quit;
		/// <summary>Run() waits for real time between frames (true by default; RunFrame never waits).</summary>
		public static bool paced = true;

		public static void RegisterScene(string name, Action build) => scenes[name] = build;
		/// <summary>Assets that Resources.LoadAll(path) returns (e.g. the named sprites of a sprite sheet); without them LoadAll returns none.</summary>
		public static void RegisterAssets(string path, params Object[] assets) => Resources.assets[path] = assets;
		/// <summary>Holds a mouse button (touch) down or lets it go, for Input.GetMouseButton; Input.mousePosition is set directly.</summary>
		public static void Post(Action action) { lock (posted) posted.Enqueue(action); }

		public static int Run(int maxFrames, float deltaTime)
		{
			var sw = Stopwatch.StartNew();
			int n = 0;
			while (n < maxFrames && !quit)
			{
				RunFrame(deltaTime);
				n++;
				if (paced)
				{
					double wait = n * (double)deltaTime - sw.Elapsed.TotalSeconds;
					if (wait > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(wait));
				}
			}
			return n;
		}

		public static void RunFrame(float deltaTime)
		{
			Time.frames++;
			Time.deltaTime = deltaTime;
			Time.now += deltaTime;
			while (true)
			{
				Action a;
				lock (posted) { if (posted.Count == 0) break; a = posted.Dequeue(); }
				Safe(a);
			}
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (var mb in behaviours.ToArray())
					if (mb.isOn && !mb.destroyed && !mb.started) { any = true; mb.started = true; Call(mb, "Start"); }
				if (!any) break;
			}
			// Unlike Unity's player loop, each frame here calls no FixedUpdate, OnGUI or physics
			// callback on the behaviours; only Update and LateUpdate reach every started
			// behaviour.
			foreach (var mb in behaviours.ToArray()) if (mb.isOn && !mb.destroyed && mb.started) Call(mb, "Update");
			StepTimers();
			StepCoroutines(false);
			foreach (var mb in behaviours.ToArray()) if (mb.isOn && !mb.destroyed && mb.started) Call(mb, "LateUpdate");
			StepCoroutines(true);
			FlushDestroys();
			if (pendingScene != null) LoadPendingScene();
		}

		public static T CreateSceneObject<T>(string name) where T : Component
		{
			GameObject go;
			building++;
			try
			{
				go = new GameObject(name);
				go.AddComponent<T>();
				Resources.Fill(go);
			}
			finally { building--; }
			MakeLive(go);
			return go.GetComponent<T>();
		}

		public static void Reset()
		{
			foreach (var go in objects.ToArray()) if (!go.destroyed && ReferenceEquals(go.transform.parent0, null)) DestroyNow(go);
			objects.Clear(); behaviours.Clear(); pendingDestroy.Clear(); coroutines.Clear(); timers.Clear(); scenes.Clear();
			lock (posted) posted.Clear();
			pendingScene = null; quit = false;
			Array.Clear(Input.buttons, 0, Input.buttons.Length);
			Time.now = 0; Time.frames = 0; Time.deltaTime = 0;
			Application.loadedLevelName0 = "";
			Resources.cache.Clear();
			Resources.assets.Clear();
			PlayerPrefs.Unload();
		}

		// ---- scenes ----
		static void LoadPendingScene()
		{
			string name = pendingScene;
			pendingScene = null;
			if (!scenes.TryGetValue(name, out var build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
			foreach (var go in objects.ToArray())
				if (!go.destroyed && ReferenceEquals(go.transform.parent0, null) && !go.keepOnLoad) DestroyNow(go);
			FlushDestroys();
			Application.loadedLevelName0 = name;
			Safe(build);
		}

		// ---- life cycle ----
		internal static void MakeLive(GameObject root)
		{
			Register(root);
			Refresh(root);
		}
		static void Register(GameObject go)
		{
			go.live = true;
			objects.Add(go);
			foreach (var c in go.components) if (c is MonoBehaviour mb) behaviours.Add(mb);
			foreach (var ch in go.transform.children) Register(ch.gameObject);
		}

		internal static void Refresh(GameObject go)
		{
			if (!go.live || go.destroyed) return;
			foreach (var c in go.components.ToArray()) RefreshComponent(c);
			foreach (var ch in go.transform.children.ToArray()) Refresh(ch.gameObject);
		}

		internal static void RefreshComponent(Component c)
		{
			if (!(c is MonoBehaviour mb) || mb.destroyed || !mb.gameObject.live) return;
			bool active = mb.gameObject.activeInHierarchy;
			if (active && !mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
				if (mb.destroyed) return;
				active = mb.gameObject.activeInHierarchy;
			}
			bool on = active && mb.enabled0;
			if (on && !mb.isOn) { mb.isOn = true; Call(mb, "OnEnable"); }
			else if (!on && mb.isOn) { mb.isOn = false; Call(mb, "OnDisable"); }
			if (!mb.gameObject.activeInHierarchy) StopCoroutines(mb, x => true);
		}

		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.destroyed) return;
			if (o is GameObject go)
			{
				var all = new List<GameObject>();
				Subtree(go, all);
				foreach (var g in all)
					foreach (var c in g.components.ToArray())
						if (c is MonoBehaviour mb && mb.isOn) { mb.isOn = false; Call(mb, "OnDisable"); }
				foreach (var g in all)
					foreach (var c in g.components.ToArray())
						if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
				foreach (var g in all)
				{
					g.destroyed = true;
					foreach (var c in g.components) c.destroyed = true;
				}
				go.transform.Attach(null);
			}
			else if (o is Transform t) DestroyNow(t.gameObject);
			else if (o is Component comp)
			{
				if (comp is MonoBehaviour mb)
				{
					if (mb.isOn) { mb.isOn = false; Call(mb, "OnDisable"); }
					if (mb.awoken) Call(mb, "OnDestroy");
				}
				comp.destroyed = true;
				comp.gameObject?.components.Remove(comp);
			}
			else o.destroyed = true;
		}
		static void Subtree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (var ch in go.transform.children) Subtree(ch.gameObject, list);
		}

		static void FlushDestroys()
		{
			while (pendingDestroy.Count > 0)
			{
				var list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (var o in list) DestroyNow(o);
			}
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		// ---- reflection: messages ----
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name, int paramCount)
		{
			lock (methods)
			{
				if (methods.TryGetValue((type, name, paramCount), out var m)) return m;
				for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (mi.Name == name && mi.GetParameters().Length == paramCount && !mi.IsGenericMethodDefinition) { m = mi; break; }
				return methods[(type, name, paramCount)] = m;
			}
		}

		static void Call(MonoBehaviour mb, string name)
		{
			var m = FindMethod(mb.GetType(), name, 0);
			if (m == null) return;
			var r = Invoke(m, mb, null);
			if (r is IEnumerator e && mb.gameObject.activeInHierarchy) StartCoroutine(mb, e, name);
		}

		internal static object Invoke(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}

		internal static void Safe(Action a)
		{
			try { a(); } catch (Exception e) { Debug.LogException(e); }
		}

		internal static void Send(GameObject go, string name, object value, bool require)
		{
			bool any = false;
			foreach (var c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
				var t = mb.GetType();
				var m = value != null ? FindMethod(t, name, 1) ?? FindMethod(t, name, 0) : FindMethod(t, name, 0) ?? FindMethod(t, name, 1);
				if (m == null) continue;
				any = true;
				Invoke(m, mb, m.GetParameters().Length == 1 ? new[] { value } : null);
			}
			if (!any && require) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// ---- Invoke / InvokeRepeating ----
		internal static void AddInvoke(MonoBehaviour owner, string name, float time, float repeat)
			=> timers.Add(new Timer { owner = owner, name = name, at = Time.now + time, repeat = repeat });

		static void StepTimers()
		{
			foreach (var t in timers.ToArray())
			{
				if (!timers.Contains(t)) continue;
				if (!ReferenceEquals(t.owner, null) && t.owner.destroyed) { timers.Remove(t); continue; }
				if (Time.now + 1e-6 < t.at) continue;
				if (t.repeat < 0) timers.Remove(t); else t.at += Math.Max(t.repeat, 1e-4f);
				if (t.action != null) Safe(t.action);
				else
				{
					var m = FindMethod(t.owner.GetType(), t.name, 0);
					if (m == null) Debug.LogError("Trying to Invoke method: " + t.owner.GetType().Name + "." + t.name + " couldn't be called.");
					else Invoke(m, t.owner, null);
				}
			}
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!owner.gameObject.live || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			c.stack.Push(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (var c in coroutines) if (ReferenceEquals(c.owner, owner) && match(c)) c.done = true;
		}

		static void StepCoroutines(bool endOfFrame)
		{
			// Waits on a download or an async load are stepped first, so the loops that poll the
			// result later in the frame see it done, as they do in Unity.
			var all = coroutines.ToArray();
			var ordered = new List<Coroutine>();
			foreach (var c in all) if (c.wait is AsyncOperation || (c.stack.Count > 0 && c.stack.Peek() is CustomYieldInstruction)) ordered.Add(c);
			foreach (var c in all) if (!ordered.Contains(c)) ordered.Add(c);
			foreach (var c in ordered)
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
				bool ready;
				switch (c.wait)
				{
					case WaitForEndOfFrame _: ready = endOfFrame; break;
					case WaitForSeconds _: ready = !endOfFrame && Time.now + 1e-6 >= c.resumeAt; break;
					case Coroutine other: ready = !endOfFrame && other.done; break;
					case AsyncOperation op: ready = !endOfFrame && op.isDone; break;
					default: ready = !endOfFrame && Time.frames >= c.readyFrame; break;
				}
				if (ready) Step(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				var top = c.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); c.done = true; return; }
				if (c.done) return;
				if (!moved)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) { c.done = true; return; }
					continue;
				}
				var y = top.Current;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				if (y is Coroutine finished && finished.done) continue;
				c.wait = y;
				c.readyFrame = Time.frames + 1;
				if (y is WaitForSeconds w) c.resumeAt = Time.now + w.seconds;
				return;
			}
		}
	}

	public static class Time
	{
		internal static double now;
		internal static int frames;
		/// <summary>
		/// Time.time is the running sum of the deltaTime values passed to RunFrame, so it follows
		/// the caller's fixed step rather than the real clock as in Unity: with paced false, 60
		/// frames at 0.02 give 1.2 seconds however fast they ran.
		/// </summary>
		public static float time => (float)now;
		public static float deltaTime { get; internal set; }
	}
}
