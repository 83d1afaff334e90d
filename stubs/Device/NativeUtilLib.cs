// Stands in for NativeUtilLib, the game's native plug-in (bundle version, install id, app launch, exit delay).
using System;
using System.IO;
using UnityEngine;

public static class NativeUtilLib
{
	public static string BundleVersion { get { return "1.0.0"; } }

	/// <summary>A stable id for this install, kept in a file under Application.persistentDataPath.</summary>
	public static string GetUniqueId()
	{
		string path = Path.Combine(Application.persistentDataPath, "unique_id");
		if (!File.Exists(path))
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(path, Guid.NewGuid().ToString("N"));
		}
		return File.ReadAllText(path).Trim();
	}

	/// <summary>No other app is installed here.</summary>
	public static bool CheckInstalled(string appId) { return false; }

	public static void LaunchApp(string appId) { Debug.Log("NativeUtilLib.LaunchApp(" + appId + ")"); }

	public static void ExitDelay(float seconds) { Debug.Log("NativeUtilLib.ExitDelay(" + seconds + ")"); }

	public static void CancelExitDelay() { Debug.Log("NativeUtilLib.CancelExitDelay()"); }
}
