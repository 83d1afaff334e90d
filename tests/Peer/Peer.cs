// Another player of an online job, in its own process (PhotonNetwork is static: one client per process).
// It registers the scenes like the start, boots a new install to Title, goes into a room, and then plays its part
// through the game's own controllers, printing a line per milestone. The online tests start it, and also use its
// steps for their own client.
// Usage: Peer <data dir> <seconds> <how it enters a room> [parts...]
//   entering: "create" (nationwide lobby, Create, 3 months), "join" (nationwide lobby, tap the first listed room),
//             "phrase:<text>" (passphrase lobby: join that room, or create it for 3 months)
//   parts:    "ready" (press ready once a second player is seated), "play" (play its turns and stop at a yaku,
//             or with "lose" take nothing where it can and go on at each yaku), "board" (say the field at the start of each turn),
//             "rematch" (take the rematch when it is offered),
//             "stamp" (push a stamp every second once seated with a second player)
// Lines: "title", "room <name>", "state <GameController state>", "seat <own player state>", "players <n>", "stamp",
//        "rematch", "board <round>/<turn> <field cards>". PEER_DEBUG=1 makes it a development build (the game's debug log on standard error).
using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Peer
{
	static Stopwatch clock = Stopwatch.StartNew();
	static double limit = double.MaxValue;

	public static int Main(string[] args)
	{
		System.IO.Directory.CreateDirectory(args[0]);
		Application.persistentDataPath = System.IO.Path.GetFullPath(args[0]);
		limit = double.Parse(args[1], System.Globalization.CultureInfo.InvariantCulture);
		Host.paced = false;
		think = 0.5;
		UnityEngine.Debug.isDebugBuild = Environment.GetEnvironmentVariable("PEER_DEBUG") == "1";
		Program.Register();
		ToTitle();
		Say("title");
		string enter = args[2];
		if (enter == "create") CreateOnlineRoom();
		else if (enter == "join") JoinListedRoom();
		else EnterPhrase(enter.Substring("phrase:".Length));
		string last = "", seat = "", room = "", board = "";
		int players = 0;
		double nextStamp = 0;
		Run(() => {
			GameController g = GameController.instance;
			if (g == null) return false;
			string s = State(g);
			if (s != last) Say("state " + (last = s));
			if (PhotonNetwork.room != null && PhotonNetwork.room.name != room) Say("room " + (room = PhotonNetwork.room.name));
			PhotonGameManager pgm = RPCManager.instance.pgm;
			string mine = pgm.myPlayerData?.state.ToString() ?? "";
			if (mine != seat) Say("seat " + (seat = mine));
			if (PhotonNetwork.playerList.Length != players) Say("players " + (players = PhotonNetwork.playerList.Length));
			bool two = pgm.playerData1 != null && pgm.playerData2 != null;
			if (args.Contains("ready") && s == "READY" && two) Press(Get(g, "readyConfirmManager"), "readyButton");
			if (args.Contains("play")) Play(g, !args.Contains("lose"), args.Contains("lose"));
			string b = Board(g);
			if (args.Contains("board") && b != null && b != board) Say(board = b);
			var rematch = (Component)Get(g, "rematchConfirmDialog");
			if (args.Contains("rematch") && rematch.gameObject.activeSelf && ((CommonNGUIButton)Get(rematch, "rematchButton")).GetClickActionEnable())
			{
				Press(rematch, "rematchButton");
				Say("rematch");
			}
			if (args.Contains("stamp") && two && clock.Elapsed.TotalSeconds > nextStamp)
			{
				nextStamp = clock.Elapsed.TotalSeconds + 1;
				var button = (Component)((IList)Get(Get(g, "stampButtonViewer"), "stampButtonList"))[1];
				UICamera.Notify(button.gameObject, "OnClick", null);
				Say("stamp");
			}
			return false;
		}, double.MaxValue);
		PhotonNetwork.Disconnect();
		return 0;
	}

	static void Say(string line) { Console.WriteLine(line); Console.Out.Flush(); }

	/// <summary>Runs frames (unpaced) until cond holds; false if it never does within the given real seconds and frames, or
	/// the time limit.</summary>
	public static bool Run(Func<bool> cond, double seconds = 20, int maxFrames = int.MaxValue)
	{
		var watch = Stopwatch.StartNew();
		for (int i = 0; i < maxFrames && watch.Elapsed.TotalSeconds < seconds && clock.Elapsed.TotalSeconds < limit; i++)
		{
			if (cond()) return true;
			Host.RunFrame(1f / 30f);
			if (i % 10 == 9) System.Threading.Thread.Sleep(2);
		}
		return cond();
	}

	static void Frames(int n) { for (int i = 0; i < n; i++) Host.RunFrame(1f / 30f); }

	static void Must(bool ok, string what) { if (!ok) throw new Exception("peer: no " + what); }

	public static object Get(object o, string field) =>
		o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(o)
		?? o.GetType().GetProperty(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(o);

	public static string State(MonoBehaviour c) => Get(c, "state")?.ToString();

	/// <summary>NGUI's click on a button that a controller or dialog keeps in a field.</summary>
	public static void Press(object owner, string button) => UICamera.Notify(((Component)Get(owner, button)).gameObject, "OnClick", null);

	static T Wait<T>(string state) where T : MonoBehaviour
	{
		T c = null;
		Must(Run(() => (c = UnityEngine.Object.FindObjectOfType<T>()) != null && State(c) == state), typeof(T).Name + " " + state + " (" + (c == null ? "none" : State(c)) + ")");
		return c;
	}

	/// <summary>A new install: Boot (account, customer code dialog, closed with its button) to Title.</summary>
	public static TitleController ToTitle()
	{
		Application.LoadLevel("Boot");
		Wait<BootController>("VIEW_INHERIT_CODE");
		NGUIInheritCodeDialog d = null;
		Must(Run(() => (d = UnityEngine.Object.FindObjectOfType<NGUIInheritCodeDialog>()) != null && Get(d, "backButton") != null), "customer code dialog");
		Frames(20);
		Press(d, "backButton");
		return Wait<TitleController>("WAIT");
	}

	/// <summary>Title's GAME START and the mode list's choice (0 nationwide, 1 passphrase).</summary>
	static void ChooseMode(int index)
	{
		TitleController t = UnityEngine.Object.FindObjectOfType<TitleController>();
		GlobalData.instance.titleSelectModeIndex = index;
		Press(t, "startButton");
		Must(Run(() => State(t) == "SELECT_MODE"), "mode list");
		Frames(30);
		Press(Get(t, "selectViewer"), "selectButton");
	}

	static void InGame() => Must(Run(() => GameController.instance != null && Application.loadedLevelName == "Game"), "Game scene");

	/// <summary>Nationwide lobby: Create, 3 months (a random join first, then a new room).</summary>
	public static void CreateOnlineRoom()
	{
		ChooseMode(0);
		LobbyController l = Wait<LobbyController>("WAIT");
		Press(l, "buttonCreateRoom");
		Must(Run(() => State(l) == "SELECT_ROUND"), "round list");
		Frames(30);
		Press(Get(l, "selectDialog"), "selectButton");
		InGame();
	}

	/// <summary>Nationwide lobby: tap the first room of the list.</summary>
	public static void JoinListedRoom()
	{
		ChooseMode(0);
		LobbyController l = Wait<LobbyController>("WAIT");
		Must(Run(() => PhotonNetwork.GetRoomList().Length > 0 && State(l) == "WAIT"), "listed room");
		((LobbyEvent.LobbyEventListner)l).OnJoinRoom(PhotonNetwork.GetRoomList()[0]);
		InGame();
	}

	/// <summary>Passphrase lobby: enter the phrase, then join its room, or create it (3 months) when there is none.</summary>
	public static void EnterPhrase(string phrase)
	{
		ChooseMode(1);
		FriendLobbyController f = Wait<FriendLobbyController>("PW_INPUT");
		object input = Get(f, "passInputDialog");
		Frames(30);
		((UIInput)Get(input, "passInput")).value = phrase;
		UICamera.Notify(((CommonNGUIDialog)Get(input, "dialog")).GetButton("search").gameObject, "OnClick", null);
		Must(Run(() => State(f) == "PW_CHECK_PASSWORD" || State(f) == "PW_JOIN_CONFIRM"), "phrase check");
		Frames(30);
		UICamera.Notify(((CommonNGUIDialog)Get(Get(f, "confirmDialog"), "dialog")).GetButton("confirm").gameObject, "OnClick", null);
		if (Run(() => State(f) == "PW_SELECT_ROUND" || Application.loadedLevelName != "FriendLobby") && State(f) == "PW_SELECT_ROUND")
		{
			Frames(30);
			Press(Get(f, "selectDialog"), "selectButton");
		}
		InGame();
	}

	/// <summary>"board <round>/<turn> <field cards>" while a turn waits for its hand card, else null.</summary>
	public static string Board(GameController g)
	{
		if (!State(g).EndsWith("_TURN") || Get(g, "turnState").ToString() != "HAND_CARD_SELECT") return null;
		var field = ((FieldCardViewer)Get(g, "fieldCardViewer")).fieldCards.Select(c => c.cardIndex).OrderBy(i => i);
		return "board " + Get(Get(g, "roundDataManager"), "round") + "/" + Get(g, "turnNum") + " " + string.Join(",", field);
	}

	/// <summary>The player's part of a turn: tap the first hand card (or, giving away, the first that takes nothing) and
	/// play it, take the drawn card, and at a yaku stop (agari) or go on (koi-koi).</summary>
	static string thought = "";
	static double since, think;

	public static void Play(GameController g, bool stop = true, bool giveAway = false)
	{
		if (State(g) != "MY_TURN") return;
		string turn = Get(g, "turnState").ToString();
		var koikoi = (KoiKoiDialog)Get(g, "koikoiDialog");
		if (koikoi.gameObject.activeSelf)
		{
			foreach (DictionaryEntry b in (IDictionary)Get(koikoi, "dicButton"))
				if (b.Key.ToString() == (stop ? "AGARI" : "KOIKOI") && ((CommonNGUIButton)b.Value).GetClickActionEnable()) UICamera.Notify(((Component)b.Value).gameObject, "OnClick", null);
			return;
		}
		// A peer takes a moment over each card once the turn takes input, as a person would: the master answers a
		// watcher's request for the board only while a turn waits for its hand card, and a move that crosses that
		// answer is lost to the watcher.
		if (turn != thought || !(bool)Get(g, "canUpdateFlg")) { thought = turn; since = clock.Elapsed.TotalSeconds; }
		if (turn == "HAND_CARD_SELECT" && clock.Elapsed.TotalSeconds - since < think) return;
		if (turn == "HAND_CARD_SELECT")
		{
			var hand = (HandCardViewer)((IDictionary)Get(g, "dicHandViewer"))[GameController.PlayerType.MY];
			if (hand.cards.Count == 0) return;
			var field = (FieldCardViewer)Get(g, "fieldCardViewer");
			CardObject c = giveAway ? hand.cards.FirstOrDefault(h => field.GetMatchingFieldCardList(h).Count == 0) ?? hand.cards[0] : hand.cards[0];
			g.OnInputEventSelectHandCard(c);
			g.OnInputEventTakeOutCard(c, c, GameController.TakeOutType.TAKEOUT_TYPE_SELECT);
		}
		else if (turn == "DECK_CARD_SELECT")
		{
			CardObject c = ((DeckCardViewer)Get(g, "deckCardViewer")).GetOpenCard();
			if (c != null) g.OnInputEventTakeOutCard(c, c, GameController.TakeOutType.TAKEOUT_TYPE_SELECT);
		}
	}
}
