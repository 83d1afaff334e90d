// The online jobs, and the meeting of two Photon clients. The other players run in
// their own processes (tests/Peer: PhotonNetwork holds one client per process); this process is a player too, and
// uses the peer program's steps (Peer.ToTitle, Peer.CreateOnlineRoom ...) for its own part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class OnlineTests
{
	/// <summary>A peer process playing its part of the job; its milestone lines are collected as they come.</summary>
	sealed class Other : IDisposable
	{
		readonly Process p;
		readonly List<string> lines = new List<string>(), errors = new List<string>();

		public Other(params string[] part)
		{
			World.StartServer();
			string data = Path.Combine(Path.GetTempPath(), "koikoi-test", Guid.NewGuid().ToString("N"));
			var psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
			foreach (string a in new[] { Path.Combine(AppContext.BaseDirectory, "Peer.dll"), data, "120" }.Concat(part)) psi.ArgumentList.Add(a);
			p = Process.Start(psi);
			p.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
			p.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (errors) { errors.Add(e.Data); if (errors.Count > 8) errors.RemoveAt(0); } };
			p.BeginOutputReadLine();
			p.BeginErrorReadLine();
		}

		public bool Saw(string line) { lock (lines) return lines.Contains(line); }
		public int Count(string line) { lock (lines) return lines.Count(l => l == line); }
		public List<string> Lines(string prefix) { lock (lines) return lines.Where(l => l.StartsWith(prefix)).ToList(); }
		public override string ToString() { lock (lines) lock (errors) return string.Join(" | ", lines) + " [log: " + string.Join(" | ", errors) + "]"; }
		public void Dispose() { try { p.Kill(); } catch { } p.Dispose(); }
	}

	static GameController Game() => GameController.instance;
	static PhotonGameManager Pgm() => RPCManager.instance.pgm;
	static bool Seated() => Pgm().playerData1 != null && Pgm().playerData2 != null;
	static string UserIds() => string.Join(",", PhotonNetwork.playerList.Select(GamePlayerData.GetPlayerUserId).OrderBy(x => x));
	static HandCardViewer Hand(GameController g, GameController.PlayerType p) => (HandCardViewer)((IDictionary)Peer.Get(g, "dicHandViewer"))[p];

	/// <summary>A new install in the nationwide lobby creates a 3-month room and waits in the Game scene's ready panel.</summary>
	static GameController CreateRoomAndWait()
	{
		World.NewDevice();
		Peer.ToTitle();
		Peer.CreateOnlineRoom();
		Assert.True(World.Run(() => Peer.State(Game()) == "READY"));
		return Game();
	}

	/// <summary>A room created in the nationwide lobby is listed to a second client (its own process),
	/// which joins it; both see each other, the master's seat RPC reaches the other ([PunRPC] OnReceiveRPCChangePlayerState),
	/// and with both ready the match starts (START_GAME, the opponent saved for the Result scene) and is dealt.</summary>
	[Fact]
	public void NationwideRoomIsFoundAndJoinedAndBothPlayersGetDealt()
	{
		var g = CreateRoomAndWait();
		Assert.True(World.Run(() => World.Screen().Contains("他の参加者を待っています。")));
		using var other = new Other("join", "ready");
		// The opponent's icon slides in from beyond the right edge of the screen.
		float enemyX = float.MinValue;
		Assert.True(World.Run(() => {
			foreach (var icon in UnityEngine.Object.FindObjectsOfType<GameUserInfoObject>().Where(i => i.GetUserType() == GameUserInfoObject.Type.ENEMY))
				enemyX = Math.Max(enemyX, icon.transform.localPosition.x);
			return Seated() && other.Saw("seat PLAYER2") && enemyX > float.MinValue;
		}, 100000, 60), other.ToString());
		Assert.True(enemyX > UIRoot.Width / 2, "enemy icon x " + enemyX);
		Assert.Equal(2, PhotonNetwork.playerList.Length);
		Assert.True(other.Saw("players 2"));
		var states = new List<string>();
		Assert.True(World.Run(() => {
			string s = Peer.State(g);
			if (states.LastOrDefault() != s) states.Add(s);
			if (s == "READY") Peer.Press(Peer.Get(g, "readyConfirmManager"), "readyButton");
			return s == "MY_TURN" && other.Saw("state ENEMY_TURN");
		}, 100000, 60), string.Join(",", states) + " / " + other);
		Assert.Equal(new[] { "READY", "READY_OK", "CONNECT_GAME_START", "DEAL", "MY_TURN" }, states.Intersect(new[] { "READY", "READY_OK", "CONNECT_GAME_START", "DEAL", "MY_TURN" }));
		string peerId = UserIds().Split(',').Single(id => id != UserData.instance.userInfo.userId);
		Assert.Contains(peerId, GameBattleSaveData.instance.GetResultViewUserIdList());
	}

	/// <summary>Alone in the room, ready plays the one round against the computer, to a yaku or empty hands.</summary>
	[Fact]
	public void AloneInARoomReadyPlaysOneRoundAgainstTheComputer()
	{
		var g = CreateRoomAndWait();
		var ready = (GameReadyConfirmManager)Peer.Get(g, "readyConfirmManager");
		Assert.True(World.Run(() => ready.targetCpuFlg && World.Screen().Contains("コンピュータが1戦") && ((CommonNGUIButton)Peer.Get(ready, "readyButton")).GetClickActionEnable()));
		Peer.Press(ready, "readyButton");
		string deal = null;
		int spread = 0;
		var states = new List<string>();
		Assert.True(World.Run(() => {
			string s = Peer.State(g);
			if (states.LastOrDefault() != s)
			{
				states.Add(s);
				if (deal == null && s.EndsWith("_TURN"))
				{
					deal = Hand(g, GameController.PlayerType.MY).cards.Count + "/" + Hand(g, GameController.PlayerType.ENEMY).cards.Count + "/" + ((DeckCardViewer)Peer.Get(g, "deckCardViewer")).cards.Count;
					spread = Hand(g, GameController.PlayerType.MY).cards.Select(c => c.transform.localPosition.x).Distinct().Count();
				}
			}
			Peer.Play(g);
			return s == "GAME_RESULT";
		}, 20000), string.Join(",", states));
		Assert.True((bool)Peer.Get(g, "cpuPlayFlg"));
		Assert.Equal("8/8/24", deal);
		Assert.Equal(8, spread);	// the hand fan rests each dealt card at its own place
		var turns = states.Where(s => s.EndsWith("_TURN")).ToList();
		Assert.Equal("MY_TURN", turns[0]);
		Assert.True(turns.Count >= 4 && turns.Zip(turns.Skip(1), (a, b) => a != b).All(x => x), string.Join(",", turns));
		Assert.Equal(24 - turns.Count, ((DeckCardViewer)Peer.Get(g, "deckCardViewer")).cards.Count);
		Assert.DoesNotContain("CONNECT_GAME_START", states);
		var result = Peer.Get(g, "resultType").ToString();
		var yaku = (IDictionary)Peer.Get(g, "dicWinningData");
		if (result == "DRAW")
			Assert.Empty(Hand(g, GameController.PlayerType.MY).cards.Concat(Hand(g, GameController.PlayerType.ENEMY).cards));
		else
			Assert.Contains(((IEnumerable<WinningHandData>)yaku[result == "WIN" ? GameController.PlayerType.MY : GameController.PlayerType.ENEMY]), w => !w.reachFlg);
		Assert.True(World.Run(() => Peer.State(g) == "GAME_END", 3000));
	}

	/// <summary>The other client creates the passphrase room; this one enters the same phrase and joins that room.</summary>
	[Fact]
	public void PassphraseRoomIsNamedByThePhraseAndTheOtherPlayerJoinsIt()
	{
		string phrase = "hana" + Guid.NewGuid().ToString("N").Substring(0, 6);
		using var other = new Other("phrase:" + phrase);
		World.NewDevice();
		Peer.ToTitle();
		Assert.True(World.Run(() => other.Saw("room " + phrase), 100000, 60), other.ToString());
		Peer.EnterPhrase(phrase);
		Assert.Equal(Constants.GameMode.PASSWORD, GlobalData.instance.gameMode);
		Assert.Equal(phrase, PhotonNetwork.room.name);
		Assert.Equal(phrase, OptionData.instance.GetOptionParam(OptionData.OptionType.PASSWORD));
		Assert.True(World.Run(() => PhotonNetwork.playerList.Length == 2 && other.Saw("players 2"), 100000, 60), other.ToString());
	}

	/// <summary>Two other clients play a nationwide match (the master gives its cards away and goes on at each
	/// yaku, so mostly the other one wins); this third one taps the room in the list mid-round, becomes a spectator with
	/// the queue banner and has the players' board at every turn. After the match the loser leaves, the winner stays (the
	/// new master when the master lost), this client is seated as PLAYER2 and the next match is dealt, with no error on
	/// any of them.</summary>
	[Fact]
	public void ThirdClientWatchesMidRoundAndIsSeatedNextToTheWinner()
	{
		using var first = new Other("create", "ready", "play", "lose", "board");
		using var second = new Other("join", "ready", "play", "board");
		World.NewDevice();
		Peer.ToTitle();
		Assert.True(World.Run(() => second.Lines("board 1/").Count >= 2, 100000, 60), first + " / " + second);
		Peer.JoinListedRoom();
		Assert.True(World.Run(() => Pgm().myPlayerData != null && Pgm().myPlayerData.isSpectator() && World.Screen().Contains("あなたは1番目の観戦者です"), 100000, 60), World.Screen().Replace("\n", " ") + " / " + Pgm().myPlayerData?.state);
		var g = Game();
		var boards = new List<string>();
		bool ended() => first.Saw("state LEAVE_GAME") || second.Saw("state LEAVE_GAME");
		Assert.True(World.Run(() => {
			string b = Peer.Board(g);
			if (b != null && !boards.Contains(b)) boards.Add(b);
			return ended() && (Pgm().myPlayerData.isPlayer() || first.Saw("state LEAVE_GAME") && second.Saw("state LEAVE_GAME"));
		}, int.MaxValue, 300), Peer.State(g) + " / " + first + " / " + second);
		var played = first.Lines("board ").Concat(second.Lines("board ")).ToList();
		Assert.Contains(boards, b => b.StartsWith("board 3/"));		// followed to the last round
		Assert.All(boards, b => Assert.Contains(b, played));
		if (first.Saw("state LEAVE_GAME") && second.Saw("state LEAVE_GAME")) return;	// a drawn match: both players leave
		Assert.Equal("PLAYER2", Pgm().myPlayerData.state.ToString());
		var winner = first.Saw("state LEAVE_GAME") ? second : first;
		Assert.True(World.Run(() => {
			if (Peer.State(g) == "READY") Peer.Press(Peer.Get(g, "readyConfirmManager"), "readyButton");
			return Peer.State(g) == "DEAL" && winner.Count("state DEAL") == 4;
		}, int.MaxValue, 60), Peer.State(g) + " / " + first + " / " + second);
		Assert.DoesNotContain("ロビーに戻ります", World.Screen());
		Assert.False(winner.Saw("state VIEW_MESSAGE"), winner.ToString());
		Assert.False(World.Logged("Exception"));
	}

	/// <summary>The other player pushes stamps (its stamp button); they are shown here, unless "show stamps" is off.</summary>
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void StampOfTheOtherPlayerIsShownUnlessStampsAreOff(bool on)
	{
		CreateRoomAndWait();
		OptionData.instance.SetOptionParam(OptionData.OptionType.VIEW_STAMP_FLG, on);
		using var other = new Other("join", "stamp");
		bool shown = false;
		Assert.True(World.Run(() => {
			shown |= UnityEngine.Object.FindObjectsOfType<GameStampObject>().Any();
			return (on && shown) || other.Count("stamp") >= 4;
		}, 100000, 60), other.ToString());
		Assert.Equal(on, shown);
	}

	/// <summary>A 3-month passphrase match played out by both sides (this one goes on at each yaku, the other stops);
	/// whichever loses (the deal decides) is offered the rematch, takes it, and rejoins the same room, where the winner
	/// stayed. (The online paid retry needs a win streak of 2, i.e. two more whole matches won: not run here.)</summary>
	[Fact]
	public void AfterALostPassphraseMatchTheRematchRejoinsTheSameRoom()
	{
		string phrase = "hana" + Guid.NewGuid().ToString("N").Substring(0, 6);
		using var other = new Other("phrase:" + phrase, "ready", "play", "rematch");
		World.NewDevice();
		Peer.ToTitle();
		Assert.True(World.Run(() => other.Saw("room " + phrase), 100000, 60), other.ToString());
		Peer.EnterPhrase(phrase);
		var g = Game();
		var states = new List<string>();
		bool alone = false;
		Assert.True(World.Run(() => {
			string s = Peer.State(g);
			if (states.LastOrDefault() != s) states.Add(s);
			if (s == "READY" && Seated()) Peer.Press(Peer.Get(g, "readyConfirmManager"), "readyButton");
			Peer.Play(g, false);
			var rematch = (Component)Peer.Get(g, "rematchConfirmDialog");
			if (rematch.gameObject.activeSelf && ((CommonNGUIButton)Peer.Get(rematch, "rematchButton")).GetClickActionEnable()) Peer.Press(rematch, "rematchButton");
			alone |= states.Contains("GAME_END") && PhotonNetwork.playerList.Length == 1;
			bool back = states.Contains("CONNECT_PHOTON_REMATCH_ROOM") ? s == "CHECK_STATE" : alone && other.Saw("state CONNECT_PHOTON_REMATCH_ROOM");
			return back && PhotonNetwork.playerList.Length == 2;
		}, 400000, 100), string.Join(",", states) + " / " + other);
		Assert.Equal(phrase, PhotonNetwork.room.name);
	}
}
