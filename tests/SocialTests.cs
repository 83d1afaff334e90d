// The friend lobby (and its room visibility rule), recent opponents on the Result
// screen, friend management, invitations, the ranking and the record view.
// Other users are made on throwaway devices with the game's own ConnectObject (CREATE_USER, END_GAME);
// what another user does later (accepting a request) is that user's request sent straight to the server.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class SocialTests
{
	/// <summary>
	/// Binding flags that cover instance, static, public and non-public members, so reflection
	/// reaches private fields such as the button sprite map and the scenes' private controls.
	/// </summary>
	const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

	// ---------- helpers ----------

	record User(string id, string code, string name);

	/// <summary>A user of the server made on a throwaway device, with the given game results (gt 11).</summary>
	static User NewUser(string name, params (int result, int mon)[] games)
	{
		// Each user gets a fresh device, so after these calls UserData holds this user and not the
		// previous one.
		World.NewDevice();
		Send(ConnectObject.ConnectType.CREATE_USER, "name", name);
		// Each tuple becomes one END_GAME with gt 11; kk is always 0 here, and mon and result come
		// from the caller.
		foreach (var g in games) Send(ConnectObject.ConnectType.END_GAME, "gt", 11, "result", g.result, "mon", g.mon, "kk", 0);
		// The user is read back from the client's own data after creation, so the id and friend
		// code are the ones the server assigned.
		var u = UserData.instance.userInfo;
		return new User(u.userId, u.friendCode, u.userName);
	}

	/// <summary>
	/// Sends through the game's ConnectObject on the current device and fails the test if the reply
	/// sets errorFlg, putting the response code in the message.
	/// </summary>
	static ConnectObject Send(ConnectObject.ConnectType type, params object[] fields)
	{
		var c = World.Send(type, fields);
		Assert.False(c.errorFlg, type + " failed: " + c.responseCode);
		return c;
	}

	/// <summary>Another user's request, sent straight to the server; the reply's status.</summary>
	static int As(string userId, string endpoint, params string[] fields)
	{
		// Fields come as name, value pairs after userid; a later field with the same name
		// overwrites an earlier one, userid included.
		var form = new Dictionary<string, string> { ["userid"] = userId };
		for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
		// The proxy is turned off so the loopback post goes straight to the local server.
		using var http = new HttpClient(new HttpClientHandler { UseProxy = false });
		byte[] b = http.PostAsync("http://127.0.0.1:" + World.port + "/index.php/" + endpoint, new FormUrlEncodedContent(form)).Result.Content.ReadAsByteArrayAsync().Result;
		// The status is the reply's first two bytes read big-endian; for example, bytes 0x00 0xC8
		// give 0 << 8 | 200 = 200.
		return b[0] << 8 | b[1];
	}

	/// <summary>
	/// Both users apply to each other; the second apply is what turns the pair into friends, as the
	/// acceptance step in the friend-management test also relies on.
	/// </summary>
	static void MakeFriends(string a, string b)
	{
		Assert.Equal(200, As(a, "friend/apply", "friendid", b));
		Assert.Equal(200, As(b, "friend/apply", "friendid", a));
	}

	/// <summary>A new install booted to the Title screen, past the customer-code dialog.</summary>
	static TitleController ToTitle()
	{
		World.NewDevice();
		return Peer.ToTitle();
	}

	static T Scene<T>(string state) where T : MonoBehaviour
	{
		T c = null;
		// World.Run keeps polling until the scene object exists and is in the wanted state; the
		// failure message names the state it stopped in, or says the object is absent.
		Assert.True(World.Run(() => (c = World.Find<T>()) != null && World.State(c) == state), typeof(T).Name + " never reached " + state
			+ " (is " + (c == null ? "absent" : World.State(c)) + ")");
		return c;
	}

	static Component Field(object o, string name) => (Component)World.Get(o, name);

	/// <summary>The button under root whose caption is the given image.</summary>
	static CommonNGUIButton Button(Component root, CommonNGUIButton.ImageIndex caption)
	{
		// Looks up the caption sprite name in CommonNGUIButton's static map, then matches it
		// against each button's text sprite, inactive children included; First throws when no
		// button carries that caption.
		string sprite = (string)((IDictionary)typeof(CommonNGUIButton).GetField("IMAGE_RES_NAME_MAP", ALL).GetValue(null))[caption];
		return root.GetComponentsInChildren<CommonNGUIButton>(true).First(b => b.textSp.sprite2D?.name == sprite);
	}

	static void TapTitleButton(TitleController title, TitleBottomButton.ButtonType type) =>
		World.Tap(((IDictionary)World.Get(title, "dicBottomButton"))[type] as Component);

	/// <summary>Moves a select dialog right to the index, then decides.</summary>
	static void Choose(CommonNGUISelectDialog d, int index)
	{
		// The right arrow of the dialog is found through its dicArrow map.
		var right = Field(((IDictionary)World.Get(d, "dicArrow"))[CommonNGUIArrowObject.ArrowType.RIGHT], "arrowSp");
		// At most ten taps are made, so an index that cannot be reached fails the assertion below
		// instead of looping forever.
		for (int i = 0; d.GetIndex() != index && i < 10; i++) World.Tap(right);
		Assert.Equal(index, d.GetIndex());
		World.Tap(d.GetSelectButton());
	}

	static FriendLobbyController ToFriendLobby(TitleController title)
	{
		World.Tap(Field(title, "startButton"));
		// The start button's select dialog is expected to open the friend lobby at choice 2.
		Choose((CommonNGUISelectDialog)World.Get(title, "selectViewer"), 2);
		return Scene<FriendLobbyController>("LT_WAIT");
	}

	/// <summary>
	/// Callers pass MESSAGE_DIALOG when entering the screen is expected to pop up a message first.
	/// </summary>
	static FriendController ToFriend(TitleController title, string state = "WAIT")
	{
		TapTitleButton(title, TitleBottomButton.ButtonType.FRIEND);
		return Scene<FriendController>(state);
	}

	/// <summary>The message the scene's message dialog shows; the dialog is then closed.</summary>
	static void SeeMessage<T>(T c, string dialogField, string text) where T : MonoBehaviour
	{
		// Waits for both the dialog state and the text on screen, then taps the dialog to close it
		// and waits until the scene has left that state, so the next step starts from a settled
		// scene.
		Assert.True(World.Run(() => World.State(c) == "MESSAGE_DIALOG" && World.Screen().Contains(text)), "no message " + text + " in:\n" + World.Screen());
		World.Tap(Field(c, dialogField));
		Assert.True(World.Run(() => World.State(c) != "MESSAGE_DIALOG"));
	}

	static void Search(FriendController f, string code)
	{
		World.Tap(Field(f, "searchButton"));
		// The code is typed straight into the dialog's UIInput before the search caption button is
		// tapped.
		var dialog = (FriendSearchDialog)World.Get(f, "searchDialog");
		World.Run(() => World.State(f) == "SEARCH_DIALOG");
		((UIInput)World.Get(dialog, "uiCodeInput")).value = code;
		World.Tap(Button(dialog, CommonNGUIButton.ImageIndex.KENSAKU));
	}

	/// <summary>A Photon client of another device holding a friend room in the friend lobby, open while the TcpClient is.</summary>
	static TcpClient OpenFriendRoom(string name, params string[] permitted)
	{
		// Builds the same room properties the game would build for a three-round room;
		// permitted[0] becomes the room's user id, so at least one id must be given.
		var cp = PhotonGameManager.CreateCustomRoomProperties(Constants.RoundType.ROUND_3);
		PhotonGameManager.SetUserIdPropertie(cp, permitted[0]);
		PhotonGameManager.SetUserNamePropertie(cp, "host");
		// The permission list is serialized as a count followed by each id, the layout that
		// Permitted reads back.
		PhotonGameManager.SetPermitionUserId(cp, Util.Serialize(w => { w.Write(permitted.Length); foreach (var id in permitted) w.Write(id); }));
		var link = typeof(PhotonNetwork).Assembly.GetType("PhotonLink");
		var ms = new MemoryStream();
		var w = new BinaryWriter(ms);
		// BinaryWriter prefixes each string with its length; the room goes into the friend lobby
		// with room for two players.
		w.Write((byte)2); w.Write(name); w.Write("RES_FriendLobby_"); w.Write(2);		// CREATE_ROOM, name, lobby, max players
		// The private PhotonLink writers are called by reflection to encode the room properties
		// and the keys shown in the lobby.
		link.GetMethod("WriteProps", ALL).Invoke(null, new object[] { w, cp });
		link.GetMethod("WriteKeys", ALL).Invoke(null, new object[] { w, PhotonConnectManager.CreatePropertiesForLobby(cp).ToArray() });
		link.GetMethod("WriteProps", ALL).Invoke(null, new object[] { w, new Hashtable() });
		var tcp = new TcpClient("127.0.0.1", World.relayPort);
		var s = tcp.GetStream();
		// The message is framed by a four-byte length in the machine's byte order, followed by the
		// body.
		s.Write(BitConverter.GetBytes((int)ms.Length));
		s.Write(ms.ToArray());
		return tcp;
	}

	static List<string> Permitted(Room room)
	{
		var list = new List<string>();
		// Reads the permission property of the joined room and decodes a count followed by that
		// many ids; a count of zero or less gives an empty list.
		Util.Desirialize((string)room.customProperties[Constants.GetCustomPropertyKey(Constants.CustomPropertyKey.PERMISSION_USER_ID)], r =>
		{
			for (int n = r.ReadInt32(); n > 0; n--) list.Add(r.ReadString());
		});
		return list;
	}

	/// <summary>The number a row of the record list shows.</summary>
	static int RecordRow(string key)
	{
		// Rows of the record list are keyed by their caption string, and each row's number sprite
		// holds the value shown.
		var rows = (IDictionary)World.Get(World.Find<RecordScrollViewer>(), "containers");
		return ((CommonNGUINumberSprite)World.Get(rows[key], "numSp")).number;
	}

	// ---------- friend-only match ----------

	[Fact]
	public void FriendLobbyCreatesARoomOnlyItsInvitedFriendsMayJoin()
	{
		var friend = NewUser("Hana");
		var title = ToTitle();
		string me = UserData.instance.userInfo.userId;
		// Friendship is set up on the server before the lobby is opened, so the lobby's friend
		// list fetch already includes the new friend.
		MakeFriends(me, friend.id);

		var lobby = ToFriendLobby(title);
		Assert.Equal(Constants.GameMode.FRIEND, GlobalData.instance.gameMode);
		Assert.True(PhotonNetwork.insideLobby);
		Assert.NotNull(FriendDataManager.instance.GetFrinedData(friend.id));		// GET_FLIEND_LIST applied

		World.Tap(Field(lobby, "buttonCreateRoom"));
		World.Tap(((CommonNGUISelectDialog)World.Get(lobby, "selectDialog")).GetSelectButton());		// 3 months
		var invite = (FriendLobbySelectFriendDialog)World.Get(lobby, "selectFriendDialog");
		// The invite dialog is expected to start with the only friend already selected.
		Assert.Equal(new[] { friend.id }, invite.GetActiveUserIdList());
		World.Tap(Button(invite, CommonNGUIButton.ImageIndex.KETTEI));

		Assert.True(World.Run(() => Application.loadedLevelName == "Game"));
		// The room that was created permits the invited friend first and the player last.
		Assert.Equal(new[] { friend.id, me }, Permitted(PhotonNetwork.room));
		Assert.Equal(Constants.RoundType.ROUND_3, GlobalData.instance.gameRoundType);
	}

	[Fact]
	public void FriendLobbyListsOnlyRoomsThatPermitThePlayer()
	{
		var other = NewUser("Sora");
		var title = ToTitle();
		string me = UserData.instance.userInfo.userId;
		// Guid suffixes keep the room names unique, so rooms from another run cannot match.
		string open = "in-" + Guid.NewGuid(), closed = "out-" + Guid.NewGuid();
		using var r1 = OpenFriendRoom(open, other.id, me);
		// The second room permits another user and an id that is not the player's, so the lobby
		// must hide it.
		using var r2 = OpenFriendRoom(closed, other.id, "999999");

		var lobby = ToFriendLobby(title);
		var viewer = World.Get(lobby, "roomListViewer");
		// Re-reads the viewer's containers on every call, so each check sees the current room
		// list.
		IEnumerable<string> Listed() => ((IDictionary)World.Get(viewer, "dicContainers")).Keys.Cast<RoomInfo>().Select(r => r.name);
		Assert.True(World.Run(() => Listed().Contains(open)), "the room that lists the player is not shown");
		// Waiting for a room to appear cannot prove another is absent, so a few frames are let
		// pass before asserting that the closed room is not listed.
		World.Frames(10);
		Assert.DoesNotContain(closed, Listed());
		// The empty-list label must be hidden once a room is shown.
		Assert.False(Field(lobby, "noneRoomLabel").gameObject.activeSelf);
	}

	// ---------- befriend or block recent opponents ----------

	[Fact]
	public void ResultScreenRequestsOneOpponentAndBlocksTheOther()
	{
		var a = NewUser("Kaede");
		var b = NewUser("Momiji");
		ToTitle();
		// Both users are stored as opponents seen in the last match before the Result scene loads.
		GameBattleSaveData.instance.AddResultViewUserId(a.id);
		GameBattleSaveData.instance.AddResultViewUserId(b.id);
		TransitonController.LoadLevel("Result", false, 0f);
		var result = Scene<ResultController>("WAIT");
		Assert.Contains(a.name, World.Screen());		// GET_USER_INFO of each opponent
		Assert.Contains(b.name, World.Screen());
		// The Result screen is expected to empty the stored opponent list after reading it.
		Assert.Empty(GameBattleSaveData.instance.GetResultViewUserIdList());

		var rows = UnityEngine.Object.FindObjectsOfType<ResultScrollContainer>();
		// Finds a row by the user id it was built for and returns its action button.
		Component Row(User u) => Field(rows.First(r => ((UserInfoData)World.Get(r, "userInfo")).userId == u.id), "actionButton");
		var dialog = World.Get(result, "userInfoDialog");

		World.Tap(Row(a));
		World.Tap(Field(dialog, "actionButton"));
		SeeMessage(result, "msgDialog", "友達申請をしました。");
		Assert.Equal(Constants.FriendState.REQUEST, FriendDataManager.instance.GetFrinedData(a.id)?.friendState);

		// The scene has to be back in WAIT before the second row is tapped.
		Scene<ResultController>("WAIT");
		World.Tap(Row(b));
		World.Tap(Field(dialog, "blockButton"));
		SeeMessage(result, "msgDialog", "ブロックしました。");
		Assert.Equal(Constants.BlockState.OWN, FriendDataManager.instance.GetFrinedData(b.id)?.blockState);
	}

	// ---------- friend management ----------

	[Fact]
	public void FriendFoundByCodeIsRequestedAcceptedAndRemoved()
	{
		var other = NewUser("Tsubaki");
		var title = ToTitle();
		string me = UserData.instance.userInfo.userId;
		var f = ToFriend(title);

		Search(f, other.code);
		Assert.True(World.Run(() => World.State(f) == "REQUEST_DIALOG"));
		Assert.Contains(other.name, World.Screen());
		World.Tap(Button((Component)World.Get(f, "requestDialog"), CommonNGUIButton.ImageIndex.SINSEI));
		SeeMessage(f, "msgDialog", "友達申請をしました。");
		Assert.Equal(Constants.FriendState.REQUEST, FriendDataManager.instance.GetFrinedData(other.id)?.friendState);

		// The other user accepts by applying back, which is sent straight to the server and
		// bypasses this device.
		Assert.Equal(200, As(other.id, "friend/apply", "friendid", me));		// the other user accepts
		Scene<FriendController>("WAIT");
		World.Tap(Field(f, "backButton"));
		// Leaving and re-entering the Friend screen makes the client report the acceptance as soon
		// as the screen opens.
		f = ToFriend(Scene<TitleController>("WAIT"), "MESSAGE_DIALOG");
		SeeMessage(f, "msgDialog", "1人が友達申請を\n承認してくれました。");
		Assert.Equal(Constants.FriendState.OK, FriendDataManager.instance.GetFrinedData(other.id)?.friendState);

		// Only icons inside a friend list row count; other icons for the same user are ignored.
		World.Tap(UnityEngine.Object.FindObjectsOfType<NGUIUserIcon>().First(i => i.userId == other.id && i.GetComponentInParent<FriendScrollContainer>() != null));
		World.Tap(Button((Component)World.Get(f, "profileDialog"), CommonNGUIButton.ImageIndex.KAIJYO));
		SeeMessage(f, "msgDialog", "友達を解除しました。");
		Assert.NotEqual(Constants.FriendState.OK, FriendDataManager.instance.GetFrinedData(other.id)?.friendState);
	}

	[Fact]
	public void FriendScreenBlocksAUserAndUnblocksItFromTheBlockList()
	{
		var other = NewUser("Ume");
		var f = ToFriend(ToTitle());

		Search(f, other.code);
		World.Tap(Button((Component)World.Get(f, "requestDialog"), CommonNGUIButton.ImageIndex.BLOCK));
		SeeMessage(f, "msgDialog", "ブロックしました。");
		Assert.Equal(new[] { other.id }, FriendDataManager.instance.GetBlockList().Select(d => d.userId));

		// The right tab shows the block list, where the blocked user's icon is found.
		World.Tap(Field(World.Get(f, "tabViewer"), "rightTabSp"));
		World.Tap(UnityEngine.Object.FindObjectsOfType<NGUIUserIcon>().First(i => i.userId == other.id && i.GetComponentInParent<FriendScrollContainer>() != null));
		World.Tap(Button((Component)World.Get(f, "profileDialog"), CommonNGUIButton.ImageIndex.KAIJYO));
		SeeMessage(f, "msgDialog", "ブロックを解除しました。");
		Assert.Empty(FriendDataManager.instance.GetBlockList());
	}

	/// <summary>An unknown code (510), a target with a full friend list (213), and the player's own full list (212).</summary>
	[Fact]
	public void FriendRequestErrorsAreExplained()
	{
		// Fifty new users all befriended with the target fill the target's list, which makes the
		// second request fail with 213.
		var crowd = Enumerable.Range(0, 50).Select(i => NewUser("F" + i)).ToList();
		var target = NewUser("Kiku");
		foreach (var u in crowd) MakeFriends(target.id, u.id);
		var f = ToFriend(ToTitle());
		string me = UserData.instance.userInfo.userId;

		// A code that no user has gives the not-found message.
		Search(f, "000000000");
		SeeMessage(f, "msgDialog", "指定IDのプレイヤーが\n存在しません。");

		void Request(string text)
		{
			Scene<FriendController>("WAIT");
			Search(f, target.code);
			World.Tap(Button((Component)World.Get(f, "requestDialog"), CommonNGUIButton.ImageIndex.SINSEI));
			SeeMessage(f, "msgDialog", text);
			// A refused request must not leave a local friend entry for the target.
			Assert.Null(FriendDataManager.instance.GetFrinedData(target.id));
		}
		Request("対象プレイヤーの\n友達の数が限界数を\n超えています。");
		// With the player's own list also filled, the same request is expected to report the
		// player's own limit instead of the target's.
		foreach (var u in crowd) MakeFriends(me, u.id);
		Request("友達の数が限界数を\n超えています。");
	}

	// ---------- invite a friend ----------

	[Fact]
	public void InviteDialogSharesThePlayersIdByLineTwitterAndMail()
	{
		var f = ToFriend(ToTitle());
		string code = UserData.instance.userInfo.friendCode;
		var dialog = (FriendInvitaDialog)World.Get(f, "invitaDialog");
		// Each share icon must open a URL starting with its scheme, and that URL must carry the
		// player's friend code.
		foreach (var (icon, scheme) in new[] { ("lineIcon", "line://msg/text/"), ("twIcon", "https://twitter.com/intent/tweet?text="), ("mailIcon", "mailto:?subject=") })
		{
			Scene<FriendController>("WAIT");
			World.Tap(Button((Component)World.Get(f, "myInfoViewer"), CommonNGUIButton.ImageIndex.SYOUTAI));
			World.Tap(Field(dialog, icon));
			Assert.True(World.Logged("Application.OpenURL: " + scheme), icon + " opened nothing");
			// The log is read under its lock, and the last line matching the scheme is checked for
			// the code.
			lock (World.log) Assert.Contains(code, World.log.Last(l => l.Contains("Application.OpenURL: " + scheme)));
		}
	}

	// ---------- ranking and records ----------

	/// <summary>Title → Ranking, category 文 (mon): the rows by user id.</summary>
	static (RankingController, IDictionary) ToRanking(TitleController title)
	{
		TapTitleButton(title, TitleBottomButton.ButtonType.RANKING);
		var ranking = Scene<RankingController>("SELECT_CATEGORY");
		// Deciding without moving the selector picks the category the dialog starts on.
		World.Tap(((CommonNGUISelectDialog)World.Get(ranking, "selectViewer")).GetSelectButton());
		Scene<RankingController>("VIEW_RANKING");
		return (ranking, (IDictionary)World.Get(World.Get(ranking, "scrollViewer"), "dicContainers"));
	}

	[Fact]
	public void RankingShowsTheTopPlayersAndOpensTheRecordOfATappedOne()
	{
		// The first user gets more mon than the second, so the first must rank higher.
		var first = NewUser("Ichi", (1, 900000));
		var second = NewUser("Ni", (1, 800000));
		var (ranking, rows) = ToRanking(ToTitle());
		Assert.Contains(first.name, World.Screen());
		Assert.Contains(second.name, World.Screen());
		// Container names are rank*10+1, so a smaller name means a higher place.
		Assert.True(int.Parse(((Component)rows[first.id]).name) < int.Parse(((Component)rows[second.id]).name));		// rank*10+1

		World.Tap(Field(rows[second.id], "recordButton"));
		Assert.True(World.Run(() => Application.loadedLevelName == "Record"));
		// The Record scene is opened for the tapped user, not for the player.
		Assert.Equal(second.id, World.Get(Scene<RecordController>("WAIT"), "targetUserId"));
	}

	/// <summary>Another user's record is reached from the ranking, which has fetched the user's info first.</summary>
	[Fact]
	public void RecordOfAnotherUserShowsTheServersRecordsAndGameData()
	{
		// Results 1, 1 and 2 give the two wins and one loss asserted below.
		var other = NewUser("Yuki", (1, 700000), (1, 20), (2, 0));
		// Saved on the other user's device, which is still current: one entry, then its type and a
		// value of 7.
		Send(ConnectObject.ConnectType.SAVE_GAME_DATA, "gamedata", Util.Serialize(w => { w.Write(1); w.Write((int)GameCommonData.Type.FRIEND_REQUEST_NUM); w.Write(7); }));
		var (ranking, rows) = ToRanking(ToTitle());
		World.Tap(Field(rows[other.id], "recordButton"));
		Scene<RecordController>("WAIT");
		Assert.Contains(other.name, World.Screen());
		Assert.Equal(2, RecordRow("全国 総合対戦 勝利回数"));
		Assert.Equal(1, RecordRow("全国 総合対戦 敗北回数"));
		// The request-count row's caption has a prefix, so the key is found by its ending.
		Assert.Equal(7, RecordRow(((IDictionary)World.Get(World.Find<RecordScrollViewer>(), "containers")).Keys.Cast<string>().Single(k => k.EndsWith("友達申請数"))));
	}

	[Fact]
	public void RecordOfThePlayerShowsTheOwnStatistics()
	{
		var title = ToTitle();
		// Only this game has gt 11, so the overall win count is 1.
		Send(ConnectObject.ConnectType.END_GAME, "gt", 11, "result", 1, "mon", 40, "kk", 2);
		Send(ConnectObject.ConnectType.END_GAME, "gt", 21, "result", 1, "mon", 10, "kk", 0);		// a friend match won
		// One friend-match win and one loss give 1 win out of 2 games.
		Send(ConnectObject.ConnectType.END_GAME, "gt", 21, "result", 2, "mon", 0, "kk", 0);		// and one lost
		// The block count is set on the player's own data before the Record screen opens, so 3
		// must be shown.
		GameCommonDataManager.instance.GetMyGameCommonData().SetData(GameCommonData.Type.FRIEND_BLOCK_NUM, 3);
		TapTitleButton(title, TitleBottomButton.ButtonType.RECORD);
		Scene<RecordController>("WAIT");
		Assert.Contains(UserData.instance.userInfo.userName, World.Screen());
		Assert.Equal(1, RecordRow("全国 総合対戦 勝利回数"));
		Assert.Equal((1, 2), (RecordRow("合言葉＆友達と対戦対戦 勝利回数"), RecordRow("合言葉＆友達と対戦対戦 回数")));
		Assert.Equal(3, RecordRow(((IDictionary)World.Get(World.Find<RecordScrollViewer>(), "containers")).Keys.Cast<string>().Single(k => k.EndsWith("ブロック数"))));
	}
}
