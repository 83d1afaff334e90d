// Stands in for the movie ad SDKs (Unity Ads, AdColony): a network is ready a frame after Initialize,
// and Show "plays" a blank movie to its end and reports it watched on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MovieAdSdk
{
	static readonly HashSet<string> ready = new HashSet<string>();

	public static void Initialize(string network, string[] parameters)
	{
		Host.Post(() => ready.Add(network));
	}

	public static bool IsReady(string network) { return ready.Contains(network); }

	public static void Show(string network, Action<bool> onFinish)
	{
		bool watched = IsReady(network);
		Host.Post(() => onFinish(watched));
	}
}
