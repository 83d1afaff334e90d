// The rules the jobs rest on: the yaku table and the round score, matching and
// capturing by month, the deal and the shuffle check, the dealer choice, the save CRC check, and a
// binary reply read by ReadResponce. Cards are written "month-index", e.g. "11-0" is the rain man.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

public class RulesTests
{
	const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

	static object Call(object target, string method, params object[] args) => target.GetType().GetMethod(method, Any).Invoke(target, args);

	static void Go(MonoBehaviour c, string state) =>
		Call(c, "ChangeState", Enum.Parse(c.GetType().GetNestedType("State", Any), state));

	static (CardObject.Month, CardObject.MonthIndex) Code(string c)
	{
		var p = c.Split('-');
		return ((CardObject.Month)(int.Parse(p[0]) - 1), (CardObject.MonthIndex)int.Parse(p[1]));
	}

	static string Name(CardObject c) => ((int)c.cardInfo.month + 1) + "-" + (int)c.cardInfo.monthIndex;

	static string Names(IEnumerable<CardObject> cards) => string.Join(" ", cards.Select(Name).OrderBy(s => s));

	static string[] Split(string cards) => cards.Split(' ', StringSplitOptions.RemoveEmptyEntries);

	/// <summary>Captured cards sorted by kind, as GetCardViewer keeps them, made by the game's CreateObject/Init.</summary>
	static Dictionary<CardObject.CardType, List<CardObject>> Captured(string cards)
	{
		var parent = new GameObject("captured");
		var dic = Enum.GetValues(typeof(CardObject.CardType)).Cast<CardObject.CardType>().ToDictionary(t => t, t => new List<CardObject>());
		foreach (var c in Split(cards))
		{
			var (m, i) = Code(c);
			var card = CardObject.CreateObject(parent);
			card.Init(m, i, CardObject.CardState.CARD_STATE_SELF_GET, "GetCards", 0, false, Vector3.zero);
			dic[card.cardInfo.cardType].Add(card);
		}
		return dic;
	}

	static GameResultViewer ResultViewer()
	{
		var panel = new GameObject("uiResultPanel").AddComponent<UIPanel>();
		var viewer = GameResultViewer.CreateObject(panel.gameObject);
		viewer.Init(panel);
		return viewer;
	}

	// ---- the yaku table and the round score ----

	[Theory]
	[InlineData("1-0 3-0 8-0 11-0 12-0", "GO_KOU", 10)]
	[InlineData("1-0 3-0 8-0 12-0", "SHI_KOU", 8)]
	[InlineData("1-0 3-0 8-0 11-0", "AME_SHI_KOU", 7)]
	[InlineData("1-0 3-0 12-0", "SAN_KOU", 5)]
	[InlineData("1-0 11-0 12-0", "", 0)]                            // three brights with the rain man make nothing
	[InlineData("6-0 7-0 10-0", "INO_SHIKA_CHOU", 5)]
	[InlineData("1-1 2-1 3-1", "AKA_TAN", 5)]
	[InlineData("6-1 9-1 10-1", "AO_TAN", 5)]
	[InlineData("1-1 2-1 3-1 6-1 9-1 10-1", "AKA_AO_TAN", 10)]
	[InlineData("4-1 5-1 7-1 11-2 1-1", "TAN", 1)]
	[InlineData("4-1 5-1 7-1 11-2 1-1 2-1 12-1", "TAN", 2)]         // one point more per card past five
	[InlineData("2-0 4-0 5-0 8-1", "", 0)]                         // four tane: not yet
	[InlineData("2-0 4-0 5-0 8-1 11-1", "TANE", 1)]
	[InlineData("1-2 1-3 2-2 2-3 3-2 3-3 4-2 4-3 5-2 5-3", "KASU", 1)]
	[InlineData("1-2 1-3 2-2 2-3 3-2 3-3 4-2 4-3 5-2 9-0", "KASU", 1)] // the sake cup counts as a plain
	[InlineData("9-0 3-0", "HANA_MI", 5)]
	[InlineData("9-0 8-0", "TUKI_MI", 5)]
	[InlineData("9-0 3-0 8-0", "HANA_MI TUKI_MI", 10)]              // one cup serves both
	public void YakuOfCapturedCardsAndTheirPoints(string cards, string yaku, int points)
	{
		World.NewDevice();
		var hands = WinningHandData.GetWinningHandDataList(Captured(cards), true);
		Assert.Equal(yaku, string.Join(" ", hands.Where(h => !h.reachFlg).Select(h => h.type.ToString()).OrderBy(s => s)));
		var viewer = ResultViewer();
		viewer.SetRoundResultState(hands, false);
		Assert.Equal(points, (int)World.Get(viewer, "getPoint"));
	}

	[Theory]
	[InlineData("1-1 2-1 3-1 2-0 4-0 5-0 8-1 11-1", false, 6)]  // red ribbons 5 + tane 1, under 7: as is
	[InlineData("1-1 2-1 3-1 2-0 4-0 5-0 8-1 11-1", true, 12)]  // the opponent called koi-koi: x2
	[InlineData("1-0 3-0 8-0 11-0", false, 14)]                 // 7 or more: x2
	[InlineData("1-0 3-0 8-0 11-0", true, 28)]                  // both: x4
	public void RoundScoreDoublesAtSevenAndAfterKoiKoi(string cards, bool koikoi, int total)
	{
		World.NewDevice();
		var hands = WinningHandData.GetWinningHandDataList(Captured(cards), true);
		Assert.Equal(total, ResultViewer().SetRoundResultState(hands, koikoi));
		Assert.True(World.Run(() => World.Screen().Contains("合計 " + total + "文"), 300));
	}

	// ---- the match against the computer, up to the player's first turn ----

	/// <summary>
	/// A new install boots to Title, goes to the nationwide Lobby, makes a 3-month room and presses
	/// ready alone, which starts the one-round match against the computer. rig may reorder the
	/// shuffled deck before the deal. Returns at the player's first turn.
	/// </summary>
	static GameController CpuMatch(Action<List<CardObject>> rig = null, bool toMyTurn = true)
	{
		World.NewDevice();
		TitleController title = Peer.ToTitle();
		Go(title, "TO_LOBBY");
		LobbyController lobby = null;
		Assert.True(World.Run(() => (lobby = World.Find<LobbyController>()) != null && World.State(lobby) == "WAIT"), "lobby: Photon " + PhotonNetwork.connectionState);
		Go(lobby, "CONNECT_ROUND_3_ROOM");
		GameController g = null;
		Assert.True(World.Run(() => (g = World.Find<GameController>()) != null && World.State(g) == "READY" && (bool)World.Get(g, "canUpdateFlg")));
		World.Click((Component)World.Get(World.Get(g, "readyConfirmManager"), "readyButton"));
		Assert.True(World.Run(() => World.State(g) == "VIEW_PARENT"));
		if (rig != null) rig(Deck(g).cards);
		if (toMyTurn) Assert.True(World.Run(() => World.State(g) == "MY_TURN" && (bool)World.Get(g, "canUpdateFlg")));
		return g;
	}

	static DeckCardViewer Deck(GameController g) => (DeckCardViewer)World.Get(g, "deckCardViewer");
	static FieldCardViewer Field(GameController g) => (FieldCardViewer)World.Get(g, "fieldCardViewer");
	static HandCardViewer Hand(GameController g, GameController.PlayerType p) => ((Dictionary<GameController.PlayerType, HandCardViewer>)World.Get(g, "dicHandViewer"))[p];
	static GetCardViewer Got(GameController g, GameController.PlayerType p) => ((Dictionary<GameController.PlayerType, GetCardViewer>)World.Get(g, "dicGetCardViewer"))[p];

	static IEnumerable<CardObject> FieldCards(GameController g) =>
		Field(g).fieldCards.Concat(Field(g).dicMonthGroupCardData.Values.SelectMany(l => l));

	[Fact]
	public void DealGivesEachSideEightInTwoPassesOfFourFromTheTop()
	{
		List<CardObject> top = null;
		var g = CpuMatch(deck => top = Enumerable.Reverse(deck).Take(24).ToList());
		// The match against the computer: the player deals first, so the computer is served first.
		Func<int[], string> at = idx => Names(idx.Select(i => top[i]));
		Assert.Equal(at(new[] { 0, 1, 2, 3, 12, 13, 14, 15 }), Names(Hand(g, GameController.PlayerType.ENEMY).cards));
		Assert.Equal(at(new[] { 4, 5, 6, 7, 16, 17, 18, 19 }), Names(Hand(g, GameController.PlayerType.MY).cards));
		Assert.Equal(at(new[] { 8, 9, 10, 11, 20, 21, 22, 23 }), Names(FieldCards(g)));
		Assert.Equal(24, Deck(g).cards.Count);
	}

	/// <summary>Puts the given cards on top of the deck so that the deal gives them where asked.</summary>
	static Action<List<CardObject>> Rig(string field, string mine, string draw) => deck =>
	{
		CardObject Take(string c) { var card = deck.First(d => Name(d) == c); deck.Remove(card); return card; }
		var f = Split(field).Select(Take).ToList();
		var m = Split(mine).Select(Take).ToList();
		var d = Take(draw);
		var e = deck.Skip(deck.Count - 8).ToList();
		foreach (var c in e) deck.Remove(c);
		var fromTop = e.Take(4).Concat(m.Take(4)).Concat(f.Take(4)).Concat(e.Skip(4)).Concat(m.Skip(4)).Concat(f.Skip(4)).Append(d);
		deck.AddRange(fromTop.Reverse());
	};

	const string MyOthers = " 4-2 4-3 12-1 12-2 12-3 10-2 10-3";

	[Theory]
	[InlineData("5-0 6-2 7-2 8-2 9-2 10-0 11-3 2-2", "5-1", "5-0 5-1")]              // the one card of its month
	[InlineData("1-2 1-0 6-2 7-2 8-2 9-2 11-3 2-2", "1-1", "1-0 1-1")]              // of two, the bright
	[InlineData("3-2 3-0 3-3 6-2 7-2 8-2 9-2 11-3", "3-1", "3-0 3-1 3-2 3-3")]      // three of a month: all of them
	public void HandCardCapturesByMonth(string field, string play, string captured)
	{
		var g = CpuMatch(Rig(field, play + MyOthers, "4-0"));
		var card = Hand(g, GameController.PlayerType.MY).cards.First(c => Name(c) == play);
		g.OnInputEventSelectHandCard(card);
		World.Frames(15);
		World.Click((Component)World.Get(World.Get(g, "selectCardActionViewer"), "takeOutButton"));
		Assert.True(World.Run(() => World.State(g) == "ENEMY_TURN", 600));
		Assert.Equal(captured, Names(Got(g, GameController.PlayerType.MY).dicCardList.Values.SelectMany(l => l)));
	}

	/// <summary>The board as a watcher is sent it, read by a client that still shows that board: each field card
	/// keeps its slot, and the captured cards are not doubled.</summary>
	[Fact]
	public void BoardReadOverTheSameBoardLeavesEveryCardInPlace()
	{
		var g = CpuMatch(Rig("3-2 3-0 3-3 6-2 7-2 8-2 9-2 11-3", "3-1" + MyOthers, "4-0"));
		g.OnInputEventSelectHandCard(Hand(g, GameController.PlayerType.MY).cards.First(c => Name(c) == "3-1"));
		World.Frames(15);
		World.Click((Component)World.Get(World.Get(g, "selectCardActionViewer"), "takeOutButton"));
		Assert.True(World.Run(() => World.State(g) == "ENEMY_TURN", 600));
		string Board() => string.Join(" ", ((IEnumerable<object>)World.Get(Field(g), "fieldEmptyDataList")).Select(s => World.Get(s, "fieldCard") is CardObject c ? Name(c) : "-"))
			+ " / " + Names(Got(g, GameController.PlayerType.MY).dicCardList.Values.SelectMany(l => l));
		string before = Board();
		Call(g, "SetSendGameData", Call(g, "GetSendGameData", false));
		Assert.Equal(before, Board());
	}

	// ---- the dealer of each round ----

	[Fact]
	public void DealerIsThePlayerFirstThenTheWinnerAndAlternatesAfterADraw()
	{
		var g = CpuMatch(toMyTurn: false);
		var pgm = RPCManager.instance.pgm;
		string me = UserData.instance.userInfo.userId, cpu = pgm.playerData1.userId;
		Assert.Equal(me, pgm.playerData2.userId);
		Assert.Equal(me, GameProgressDataManager.instance.GetData(1).startUserId);   // round 1 vs the computer: the player

		var rounds = (GameRoundDataManager)World.Get(g, "roundDataManager");
		string Dealer(string why, params (GameController.PlayerType win, bool draw, string dealer)[] before)
		{
			rounds.Init(Constants.RoundType.ROUND_3);
			foreach (var r in before)
			{
				if (r.dealer != null) GameProgressDataManager.instance.SetStartUserId(rounds.round, r.dealer);
				rounds.SetRooundData(r.win, r.draw ? 0 : 5, 0, r.draw);
				Assert.True(rounds.NextRound(), why);
			}
			Call(g, "SetStartGame");
			return GameProgressDataManager.instance.GetData(rounds.round).startUserId;
		}
		const GameController.PlayerType MY = GameController.PlayerType.MY, ENEMY = GameController.PlayerType.ENEMY;
		Assert.Equal(me, Dealer("won by the player", (MY, false, me)));
		Assert.Equal(cpu, Dealer("won by the computer", (ENEMY, false, me)));
		Assert.Equal(me, Dealer("round 1 drawn: player2", (MY, true, me)));
		Assert.Equal(me, Dealer("drawn after player1 dealt", (MY, true, me), (MY, true, cpu)));
		Assert.Equal(cpu, Dealer("drawn after player2 dealt", (MY, true, me), (MY, true, me)));
	}

	// ---- the deck: the shuffle check and the deck sent to others ----

	static DeckCardViewer FullDeck()
	{
		var deck = new GameObject("deck").AddComponent<DeckCardViewer>();
		for (int m = 0; m < 12; m++)
			for (int i = 0; i < 4; i++)
			{
				var card = CardObject.CreateObject(deck.gameObject);
				card.Init((CardObject.Month)m, (CardObject.MonthIndex)i, CardObject.CardState.CARD_STATE_DECK, "DeckCards", 0, true, Vector3.zero);
				deck.AddCard(card, false);
			}
		return deck;
	}

	[Fact]
	public void ShuffleNeverLeavesFourOfAMonthOnTheField()
	{
		World.NewDevice();
		var deck = FullDeck();
		var start = deck.cards.ToList();
		var tops = new HashSet<CardObject>();
		for (int seed = 0; seed < 1500; seed++)
		{
			deck.cards.Clear();
			deck.cards.AddRange(start);
			deck.ShuffleDeckCard(new System.Random(seed));
			tops.Add(deck.cards[deck.cards.Count - 1]);		// the first card dealt
			// The field is dealt the 9th-12th and 21st-24th cards from the top.
			var field = new[] { 8, 9, 10, 11, 20, 21, 22, 23 }.Select(i => deck.cards[deck.cards.Count - 1 - i]);
			Assert.True(field.GroupBy(c => c.cardInfo.month).All(grp => grp.Count() < 4), "seed " + seed + ": " + Names(field));
		}
		Assert.True(deck.shuffleFlg);
		Assert.True(tops.Count > 1, "the top card never moves");
	}

	[Fact]
	public void DeckSentThroughSerializeArrivesInTheSameOrder()
	{
		World.NewDevice();
		var deck = FullDeck();
		deck.ShuffleDeckCard(new System.Random(7));
		string sent = Util.Serialize(deck.WriteSendData);
		var other = new GameObject("other").AddComponent<DeckCardViewer>();
		Util.Desirialize(sent, other.ReadSendData);
		Assert.Equal(deck.cards.Select(c => c.cardIndex), other.cards.Select(c => c.cardIndex));
		Assert.Equal(48, other.cards.Count);
		Assert.True(other.shuffleFlg);
	}

	// ---- the save CRC check ----

	[Theory]
	[InlineData(null, "sakura")]       // read back as saved
	[InlineData("crc", "")]            // stored CRC broken: defaults
	[InlineData("body", "")]           // body changed under its CRC: defaults
	public void SaveIsReadBackOnlyWhenItsCrcHolds(string broken, string password)
	{
		World.NewDevice();
		OptionData.instance.SetOptionParam(OptionData.OptionType.PASSWORD, "sakura");
		OptionData.instance.SetOptionParam(OptionData.OptionType.BGM, false);
		if (broken == "crc")
			PlayerPrefs.SetString("OPTION_DATA.crc", (long.Parse(PlayerPrefs.GetString("OPTION_DATA.crc")) ^ 1).ToString());
		if (broken == "body")
		{
			var body = Convert.FromBase64String(PlayerPrefs.GetString("OPTION_DATA.body"));
			body[body.Length - 1] ^= 1;
			PlayerPrefs.SetString("OPTION_DATA.body", Convert.ToBase64String(body));
		}
		typeof(OptionData).GetField("_instance", Any).SetValue(null, null);
		Assert.Equal(password, OptionData.instance.GetOptionParam(OptionData.OptionType.PASSWORD));
		Assert.Equal(broken != null, OptionData.instance.GetOptionParam(OptionData.OptionType.BGM));
	}

	// ---- a reply read from the server's binary form ----

	static void Int(List<byte> b, int v) => b.AddRange(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });
	static void Short(List<byte> b, int v) => b.AddRange(new[] { (byte)(v >> 8), (byte)v });
	static void Str(List<byte> b, string s) { var u = Encoding.UTF8.GetBytes(s); Short(b, u.Length); b.AddRange(u); }

	static List<byte> Friend(int id, string name, Constants.FriendState state, Constants.BlockState block, string code, params (int type, int win, int lose, int draw)[] records)
	{
		var f = new List<byte>();
		Int(f, id); Str(f, name); f.Add((byte)state); f.Add((byte)block); Str(f, code);
		f.Add((byte)records.Length);
		foreach (var r in records) { f.Add(7); f.Add((byte)r.type); Short(f, r.win); Short(f, r.lose); Short(f, r.draw); }
		f.AddRange(new byte[] { 0xEE, 0xEE });   // fields this client doesn't know: skipped by the size
		var sized = new List<byte>();
		Short(sized, f.Count);
		sized.AddRange(f);
		return sized;
	}

	[Fact]
	public void FriendListReplyIsReadFieldByField()
	{
		World.NewDevice();
		var reply = new List<byte> { 0x55, 2 };   // one byte before the section, then the friend count
		reply.AddRange(Friend(70000, "はなこ", Constants.FriendState.OK, Constants.BlockState.NONE, "123456789", (1, 300, 2, 0), (2, 0, 1, 4)));
		reply.AddRange(Friend(12, "Bob", Constants.FriendState.REQUESTED, Constants.BlockState.OTHER, "987654321"));
		int size = reply.Count - 1, readSize = 0, index = 1;
		FriendDataManager.instance.ReadResponce(reply, size, ref readSize, ref index);
		Assert.Equal(reply.Count, index);
		Assert.Equal(size, readSize);

		var hanako = FriendDataManager.instance.GetFrinedData("70000");
		Assert.Equal(("はなこ", Constants.FriendState.OK, Constants.BlockState.NONE, "123456789"), (hanako.userName, hanako.friendState, hanako.blockState, hanako.friendCode));
		Assert.Equal((300, 2, 0), (hanako.dicFriendRecordData[1].winNum, hanako.dicFriendRecordData[1].loseNum, hanako.dicFriendRecordData[1].drawNum));
		Assert.Equal((0, 1, 4), (hanako.dicFriendRecordData[2].winNum, hanako.dicFriendRecordData[2].loseNum, hanako.dicFriendRecordData[2].drawNum));
		var bob = FriendDataManager.instance.GetFrinedData("12");
		Assert.Equal(("Bob", Constants.FriendState.REQUESTED, Constants.BlockState.OTHER, "987654321"), (bob.userName, bob.friendState, bob.blockState, bob.friendCode));
	}
}
