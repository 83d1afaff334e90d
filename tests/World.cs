// Test helpers: the stand-in server started once on loopback, a fresh device for each test, and the
// player loop run until something happens.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class World
{
	static Process server;
	public static int port, relayPort;
	public static readonly List<string> log = new List<string>();

	public static string Root
	{
		get
		{
			var d = new DirectoryInfo(AppContext.BaseDirectory);
			while (!File.Exists(Path.Combine(d.FullName, "Game.slnx"))) d = d.Parent;
			return d.FullName;
		}
	}

	public static int FreePort()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int p = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return p;
	}

	/// <summary>Starts the stand-in server (game web server, ad server, Photon relay) once for the run.</summary>
	public static void StartServer()
	{
		if (server != null) return;
		port = FreePort();
		relayPort = FreePort();
		string dll = Path.Combine(AppContext.BaseDirectory, "GameServer.dll");
		var psi = new ProcessStartInfo("dotnet", "\"" + dll + "\" " + port) { RedirectStandardOutput = true, UseShellExecute = false };
		psi.Environment["PHOTON_RELAY"] = "127.0.0.1:" + relayPort;
		server = Process.Start(psi);
		server.StandardOutput.ReadLine();
		System.Threading.Tasks.Task.Run(() => server.StandardOutput.ReadToEnd());
		AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { server.Kill(); } catch { } };
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
		Environment.SetEnvironmentVariable("PHOTON_RELAY", "127.0.0.1:" + relayPort);
		Application.logMessageReceived += (c, s, t) => { lock (log) log.Add(c); };
	}

	/// <summary>A new device: nothing saved, no objects, no singletons, the scene table of the start.</summary>
	public static string NewDevice(bool debugBuild = false)
	{
		StartServer();
		if (PhotonNetwork.connectionState != ConnectionState.Disconnected)
		{
			PhotonNetwork.Disconnect();
			Run(() => PhotonNetwork.connectionState == ConnectionState.Disconnected, 1000);
		}
		Host.Reset();
		Host.paced = false;
		foreach (var t in typeof(GameController).Assembly.GetTypes())
			foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if ((f.Name == "_instance" || f.Name == "instance") && !f.IsInitOnly && !f.IsLiteral) f.SetValue(null, null);
		string data = Path.Combine(Path.GetTempPath(), "koikoi-test", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		Application.persistentDataPath = data;
		UnityEngine.Debug.isDebugBuild = debugBuild;
		lock (log) log.Clear();
		Program.Register();
		return data;
	}

	/// <summary>Runs frames until cond holds, or for at most maxFrames frames and the given seconds of real time (the network is real); false if it never does.</summary>
	public static bool Run(Func<bool> cond, int maxFrames = int.MaxValue, double seconds = 30) => Peer.Run(cond, seconds, maxFrames);

	public static void Frames(int n) => Run(() => false, n);

	public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

	public static object Get(object o, string field) => Peer.Get(o, field);

	public static string State(MonoBehaviour c) => Peer.State(c);

	/// <summary>The texts of every active label: what the player sees.</summary>
	public static string Screen() => string.Join("\n", UnityEngine.Object.FindObjectsOfType<UILabel>().Where(l => l.gameObject.activeInHierarchy).Select(l => l.text));

	public static bool Logged(string text) { lock (log) return log.Any(l => l.Contains(text)); }

	/// <summary>NGUI's click on a GameObject.</summary>
	public static void Click(Component c) => UICamera.Notify(c.gameObject, "OnClick", null);

	/// <summary>The player's tap, once the widget is shown and takes taps.</summary>
	public static void Tap(Component c)
	{
		Assert.True(Run(() => c.gameObject.activeInHierarchy && c.GetComponent<Collider>()?.enabled != false), "not tappable: " + c.name);
		Click(c);
	}

	/// <summary>The test's own request to the game server (fields: key, value, key, value ...), as this device's user, once answered.</summary>
	public static ConnectObject Send(ConnectObject.ConnectType type, params object[] fields)
	{
		var c = ConnectObject.CreateObject();
		c.Init(type);
		for (int i = 0; i < fields.Length; i += 2) c.SetTypeFormData((string)fields[i], fields[i + 1]);
		c.Connect(0);
		Assert.True(Run(() => c.isDone));
		return c;
	}
}
