// Stands in for BugReporter, the component that gathers error logs for the error report.
using UnityEngine;

public class BugReporter : MonoBehaviour
{
	/// <summary>What Debug.LogError and uncaught exceptions wrote since the last ClearBugReport.</summary>
	public string logBuffer { get; private set; } = string.Empty;

	void OnEnable() { Application.logMessageReceived += OnLog; }

	void OnDisable() { Application.logMessageReceived -= OnLog; }

	void OnLog(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Error || type == LogType.Exception)
		{
			logBuffer += condition + "\n" + stackTrace + "\n";
		}
	}

	public void ClearBugReport() { logBuffer = string.Empty; }
}
