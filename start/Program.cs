// The start: does the Unity player's part and nothing more. It registers each scene with its
// controller, loads Boot and runs frames until Application.Quit or the frame limit.
// Usage: start [--frames N] [--data DIR] [--debug]
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Program
{
	public static void Register()
	{
		Host.RegisterScene("Boot", () => Host.CreateSceneObject<BootController>("BootController"));
		Host.RegisterScene("Transition", () => Host.CreateSceneObject<TransitonController>("TransitonController"));
		Host.RegisterScene("Title", () => Host.CreateSceneObject<TitleController>("TitleController"));
		Host.RegisterScene("Lobby", () => Host.CreateSceneObject<LobbyController>("LobbyController"));
		Host.RegisterScene("FriendLobby", () => Host.CreateSceneObject<FriendLobbyController>("FriendLobbyController"));
		Host.RegisterScene("Game", () => Host.CreateSceneObject<GameController>("GameController"));
		Host.RegisterScene("Result", () => Host.CreateSceneObject<ResultController>("ResultController"));
		Host.RegisterScene("Friend", () => Host.CreateSceneObject<FriendController>("FriendController"));
		Host.RegisterScene("Option", () => Host.CreateSceneObject<OptionController>("OptionController"));
		Host.RegisterScene("Ranking", () => Host.CreateSceneObject<RankingController>("RankingController"));
		Host.RegisterScene("Record", () => Host.CreateSceneObject<RecordController>("RecordController"));
		Host.RegisterScene("Debug", () => Host.CreateSceneObject<DebugController>("DebugController"));

		// The card atlas that CardObject loads: 48 cards, the back and the glow, blank like all missing art.
		var cards = new List<Object>();
		for (int m = 0; m < 12; m++)
			for (int i = 0; i < 4; i++) cards.Add(new Sprite { name = "card" + (CardObject.Month)m + (CardObject.MonthIndex)i });
		cards.Add(new Sprite { name = "card_back" });
		cards.Add(new Sprite { name = "card_cosle" });
		Host.RegisterAssets("Sprites/GameCard/GameCards", cards.ToArray());
	}

	public static int Main(string[] args)
	{
		int frames = int.MaxValue;
		string data = "data";
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--frames") frames = int.Parse(args[++i]);
			else if (args[i] == "--data") data = args[++i];
			else if (args[i] == "--debug") Debug.isDebugBuild = true;
		}
		System.IO.Directory.CreateDirectory(data);
		Application.persistentDataPath = System.IO.Path.GetFullPath(data);

		Register();
		Application.LoadLevel("Boot");
		Host.Run(frames, 1f / 30f);
		return 0;
	}
}
