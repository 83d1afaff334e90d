// Stand-in for the Unity engine (UnityEngine): Debug, Application, Screen, SystemInfo, Input, Caching, AssetBundle, attributes,
// and the device calls (Handheld, AndroidJavaClass/Object), which only log.
using System;
using System.IO;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }
	public delegate void LogCallback(string condition, string stackTrace, LogType type);

	public static class Debug
	{
		public static bool isDebugBuild { get; set; }
		public static void Log(object message) => Write(message, LogType.Log, null);
		public static void Log(object message, Object context) => Log(message);
		public static void LogError(object message) => Write(message, LogType.Error, null);
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogException(Exception exception) => Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace);
		public static void LogException(Exception exception, Object context) => LogException(exception);

		static readonly object gate = new object();
		static void Write(object message, LogType type, string stack)
		{
			string text = message?.ToString() ?? "Null";
			lock (gate)
			{
				Console.Error.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text);
				if (stack != null) Console.Error.WriteLine(stack);
			}
			try { Application.Raise(text, stack ?? "", type); } catch (Exception) { }
		}
	}

	public enum RuntimePlatform { OSXEditor, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		internal static string loadedLevelName0 = "";
		public static string loadedLevelName => loadedLevelName0;
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate { get; set; } = -1;
		public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-persistent");
		public static event LogCallback logMessageReceived;
		internal static void Raise(string c, string s, LogType t) => logMessageReceived?.Invoke(c, s, t);

		public static void LoadLevel(string name) => Host.pendingScene = name;
		/// <summary>
		/// Only logs the URL; Unity opens it with the system's browser or handler.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
		public static void Quit()
		{
			if (Host.quit) return;
			Host.quit = true;
			foreach (var mb in Host.behaviours.ToArray())
			{
				if (mb.destroyed) continue;
				var m = Host.FindMethod(mb.GetType(), "OnApplicationQuit", 0);
				if (m != null) Host.Invoke(m, mb, null);
			}
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get; set; } = 720;
		public static int height { get; set; } = 1280;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Fixed text here, while Unity reports the model and operating system of the device it
		/// runs on.
		/// </summary>
		public static string deviceModel => "StandIn Device";
		public static string operatingSystem => "Android OS 6.0 (stand-in)";
	}

	public static class Input
	{
		internal static readonly bool[] buttons = new bool[3];
		public static Vector3 mousePosition { get; set; }
		public static bool GetMouseButton(int button) => buttons[button];
	}

	public static class Handheld
	{
		/// <summary>
		/// Only logs; Unity makes the device vibrate.
		/// </summary>
		public static void Vibrate() => Debug.Log("Handheld.Vibrate");
	}

	public static class Caching
	{
		public static bool ready => true;
		/// <summary>
		/// Nothing is deleted here, while Unity clears the cached asset bundles.
		/// </summary>
		public static bool CleanCache() => true;
	}

	public class AssetBundle : Object
	{
		/// <summary>
		/// Always empty here; Unity returns every asset the bundle holds.
		/// </summary>
		public Object[] LoadAllAssets() => new Object[0];
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public class AndroidJavaObject : IDisposable
	{
		protected readonly string className;
		protected AndroidJavaObject(string className, bool quiet) { this.className = className; }
		public AndroidJavaObject(string className, params object[] args) { this.className = className; Debug.Log("AndroidJavaObject " + className); }
		public void Call(string methodName, params object[] args) => Debug.Log("AndroidJavaObject " + className + "." + methodName);
		public void CallStatic(string methodName, params object[] args) => Call(methodName, args);
		/// <summary>
		/// No Java code runs: the typed call only logs and returns default (null, 0 or false),
		/// whereas Unity calls the Java method and returns its result.
		/// </summary>
		public T CallStatic<T>(string methodName, params object[] args) { Call(methodName, args); return default; }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { }
	}

	// ---- attributes ----
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
	}
}
