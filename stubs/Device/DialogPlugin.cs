// Stands in for DialogPlugin, the device's image picker: the user always cancels.
using System;
using UnityEngine;

public class DialogPlugin
{
	public static readonly DialogPlugin instance = new DialogPlugin();

	/// <summary>Answers (no file, cancelled) on a later frame, as the native dialog would.</summary>
	public void ShowFileSelectDialog(Action<string, bool> onFinish)
	{
		Host.Post(() => onFinish(null, true));
	}
}
