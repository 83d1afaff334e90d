// Start-up (account, server stops, rejoin, gifts, news, customer code, error log,
// lives), and the rules of ConnectObject.ParseResponse on the stop codes and of lives recovery.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

public class BootTests : IDisposable
{
	// A scripted web server for this class: it records each game request and answers it from
	// `script` when that gives bytes, else from its own GameApi (and AdServer) as the stand-in does.
	static int port;
	static GameApi api;
	static Func<Request, byte[]> script;
	static readonly List<Request> sent = new List<Request>();

	static void UseResponder(Func<Request, byte[]> s = null)
	{
		if (port == 0)
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			api = new GameApi();
			new Thread(() => HttpServer.Run(port, r =>
			{
				string ep = r.Path.Substring(r.Path.LastIndexOf("index.php/", StringComparison.Ordinal) + 10);
				byte[] ad = AdServer.Handle(ep, r);
				if (ad != null) return ad;
				r.Path = ep;
				lock (sent) sent.Add(r);
				return script?.Invoke(r) ?? api.Handle(ep, r);
			})) { IsBackground = true }.Start();
			for (int i = 0; ; i++)
				try { new TcpClient("127.0.0.1", port).Dispose(); break; }
				catch (SocketException) when (i < 500) { Thread.Sleep(10); }
		}
		lock (sent) sent.Clear();
		script = s;
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
	}

	public void Dispose()
	{
		script = null;
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + World.port);
	}

	static List<Request> Sent(string path) { lock (sent) return sent.Where(r => r.Path == path).ToList(); }

	static Func<Request, byte[]> OnBoot(byte[] reply) => r => r.Path == "boot/top" ? reply : null;

	static byte[] Bytes(Buf head, Reply rest) => head.Bytes(rest.ToBytes().Skip(2).ToArray()).ToArray();

	static Buf Ticket(int lives, int prev, int now) => new Buf().I16(lives).U8(0).Str("").I32(prev).I32(now);

	static BootController StartBoot()
	{
		Application.LoadLevel("Boot");
		World.Frames(1);
		return World.Find<BootController>();
	}

	static void RunTo(BootController boot, string state) => Assert.True(World.Run(() => World.State(boot) == state), "stuck at " + World.State(boot));

	/// <summary>A new device run through its first boot up to the customer-code dialog: the user exists on the server.</summary>
	static void NewUser()
	{
		World.NewDevice();
		UseResponder();
		RunTo(StartBoot(), "VIEW_INHERIT_CODE");
	}

	[Fact]
	public void NewInstallCreatesTheUserAndShowsTheCustomerCode()
	{
		World.NewDevice();
		Application.LoadLevel("Boot");
		var boot = (BootController)null;
		Assert.True(World.Run(() => (boot = World.Find<BootController>()) != null && World.State(boot) == "VIEW_INHERIT_CODE"));
		World.Frames(30);
		Assert.NotEqual("-1", UserData.instance.userInfo.userId);
		Assert.False(string.IsNullOrEmpty(UserData.instance.inheritCode));
		Assert.Contains(UserData.instance.inheritCode, World.Screen());
	}

	// The BOOT reply stops the start on its dialog, and nothing else is asked of the server.
	[Theory]
	[InlineData(901, "CONNECT_ERROR_VERSION_UP", "最新版のアプリに\n更新してください。")]
	[InlineData(900, "CONNECT_ERROR_MAINTENANCE", "定期メンテナンス中です。")]
	[InlineData(501, "CONNECT_ERROR_BAN", "このアカウントは停止されました。")]
	public void ServerStopsTheStartOnItsDialog(int code, string state, string text)
	{
		World.NewDevice();
		var head = new Buf().I16(code);
		if (code == 901) head.Sized(1, new Buf().Str("9.9.9"));
		if (code == 900) head.Sized(1, new Buf().U8(1).Str("2030-01-01 00:00").Str("2030-01-01 06:00"));
		UseResponder(OnBoot(head.ToArray()));
		var boot = StartBoot();
		RunTo(boot, state);
		World.Frames(90);
		Assert.Equal(state, World.State(boot));
		Assert.Contains(text, World.Screen());
		Assert.Equal("Boot", Application.loadedLevelName);
		Assert.Single(Sent("boot/top"));
		Assert.Empty(Sent("create/top"));
	}

	// The server still holds the user in a room that is gone from Photon: Boot looks for it in
	// the lobby, settles it with LEAVE_ROOM (result 4, the last opponent) and goes on to Title.
	[Fact]
	public void InterruptedMatchWhoseRoomIsGoneIsSettled()
	{
		NewUser();
		Assert.False(World.Send(ConnectObject.ConnectType.IN_ROOM, "gt", 11).errorFlg);
		GameBattleSaveData.instance.SetLastGameData("room-that-is-gone", Constants.GameMode.ONLINE);
		GameBattleSaveData.instance.AddBattleUserId("4242");
		int lives = UserData.instance.userTicketData.hasTicketNum;

		var boot = StartBoot();
		var states = new HashSet<string>();
		Assert.True(World.Run(() => { states.Add(World.State(boot) ?? ""); return Application.loadedLevelName == "Title"; }));
		Assert.Contains("CHECK_IN_ROOM", states);
		var leave = Assert.Single(Sent("lr/top"));
		Assert.Equal(("11", "4", "4242"), (leave.Str("gt"), leave.Str("result"), leave.Str("oppid")));
		Assert.Equal(lives - 1, UserData.instance.userTicketData.hasTicketNum);
		Assert.Equal(InRoomData.State.NONE, GlobalData.instance.inRoomData.state);
	}

	// A gift of the BOOT reply is shown, and GET_GIFT with its id goes out once the player closes it.
	[Fact]
	public void GiftIsShownAndReceivedAfterTheDialogCloses()
	{
		var gift = new Buf().U8(1).Sized(4, new Buf().I32(31).Str("2030-01-01").Str("ライフ3個をプレゼント！"));
		World.NewDevice();
		UseResponder(OnBoot(new Reply().Set(Reply.CONSTANTS, Sections.Constants()).Set(Reply.GIFT, gift).ToBytes()));
		var boot = StartBoot();
		RunTo(boot, "CONNECT_VIEW_GIFT");
		var dialog = (CommonNGUIDialog)World.Get(boot, "messageDialog");
		Assert.True(World.Run(() => World.Screen().Contains("ライフ3個をプレゼント！")));
		World.Frames(60);
		Assert.Empty(Sent("gift/receive"));
		World.Tap(dialog);
		RunTo(boot, "VIEW_INHERIT_CODE");
		Assert.Equal("31", Assert.Single(Sent("gift/receive")).Str("giftid"));
		Assert.False(dialog.showFlg);
	}

	// A news item and a notice are shown in turn; their ids go out with READ_NEWS and READ_NOTICE.
	[Fact]
	public void NewsAndNoticesAreShownThenMarkedRead()
	{
		Buf Info(int id, string title, string msg) => new Buf().U8(1).Sized(4, new Buf().I32(id).Str("2030-01-01").Str(title).Str(msg));
		var news = new Buf().Sized(4, Info(7, "新着情報", "新しい役が増えました")).Sized(4, Info(9, "お知らせ", "あなた宛てのお知らせ"));
		World.NewDevice();
		UseResponder(OnBoot(new Reply().Set(Reply.CONSTANTS, Sections.Constants()).Set(Reply.NEWS, news).ToBytes()));
		var boot = StartBoot();
		var dialog = (BootInfomationDialog)World.Get(boot, "infoDialog");
		var close = (CommonNGUIButton)World.Get(dialog, "confirmButton");
		foreach (var text in new[] { "新しい役が増えました", "あなた宛てのお知らせ" })
		{
			Assert.True(World.Run(() => World.Screen().Contains(text)));
			World.Frames(60);
			Assert.Empty(Sent("trigger/rnews"));
			World.Tap(close);
		}
		RunTo(boot, "VIEW_INHERIT_CODE");
		Assert.Equal("7", Assert.Single(Sent("trigger/rnews")).Str("newsid"));
		Assert.Equal("9", Assert.Single(Sent("trigger/rnotice")).Str("noticeid"));
	}

	// The customer code dialog mails the code, and its button takes the start on to Title.
	[Fact]
	public void CustomerCodeIsMailedAndTheDialogLeadsToTitle()
	{
		NewUser();
		var dialog = World.Find<NGUIInheritCodeDialog>();
		string code = UserData.instance.inheritCode;
		Assert.False(World.Logged(code));
		World.Tap((Component)World.Get(dialog, "mailSp"));
		Assert.True(World.Logged("Application.OpenURL: mailto:"));
		Assert.True(World.Logged(code));
		World.Tap((Component)World.Get(dialog, "backButton"));
		Assert.True(World.Run(() => Application.loadedLevelName == "Title"));
	}

	// Stored receipts: one finished at a start is removed from the device's save, so the next
	// start sends it no more and reaches Title.
	[Fact]
	public void ReceiptFinishedAtBootIsNotSentAtTheNextStart()
	{
		NewUser();
		World.Send(ConnectObject.ConnectType.PREPARE_PURCHASE, "articleid", 1);
		var records = PurchaseRecordManager.instance;
		records.Add(new PurchaseRecordManager.PurchaseRecord(1, records.lastTransactionId, "receipt", string.Empty));
		records.Save();
		StartBoot();
		Assert.True(World.Run(() => Application.loadedLevelName == "Title"));
		Assert.Single(Sent("pc/top"));

		string data = Application.persistentDataPath;		// the app started again on this device
		World.NewDevice();
		Application.persistentDataPath = data;
		UseResponder();
		StartBoot();
		Assert.True(World.Run(() => Application.loadedLevelName == "Title"));
		Assert.Empty(Sent("pc/top"));
	}

	// An error logged before Boot (here after an earlier scene) is sent with SEND_ERROR_LOG by
	// Boot itself, then cleared.
	[Fact]
	public void ErrorLoggedBeforeBootIsSentAtBoot()
	{
		NewUser();
		Debug.LogError("NullReferenceException in a test scene");
		Assert.True(MyBugReporterManager.instance.ExistErrorLog());
		StartBoot();
		Assert.True(World.Run(() => Sent("log/error").Any() || Application.loadedLevelName != "Boot"));
		Assert.Equal("Boot", Application.loadedLevelName);
		var report = Assert.Single(Sent("log/error"));
		Assert.Equal(UserData.instance.userInfo.userId, report.Str("userid"));
		Assert.Contains("NullReferenceException in a test scene", report.Str("error"));
		Assert.True(World.Run(() => Application.loadedLevelName == "Title"));
		Assert.False(MyBugReporterManager.instance.ExistErrorLog());
	}

	// The rule of lives recovery: from the reply's last recovery and server time the client
	// adds one life per full recovery period (600 s), up to the recovery maximum (5).
	[Theory]
	[InlineData(300, 2)]
	[InlineData(1300, 4)]
	[InlineData(60000, 5)]
	public void LivesRecoverFromServerTime(int secondsSinceLastRecovery, int lives)
	{
		World.NewDevice();
		int now = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		UseResponder(OnBoot(new Reply().Set(Reply.CONSTANTS, Sections.Constants())
			.Set(Reply.TICKET, Ticket(2, now - secondsSinceLastRecovery, now)).ToBytes()));
		World.Send(ConnectObject.ConnectType.BOOT);
		Assert.Equal(2, UserData.instance.userTicketData.hasTicketNum);
		// What the Title's user panel does every frame.
		UserData.instance.userTicketData.UpdateRecoveryTime();
		Assert.Equal(lives, UserData.instance.userTicketData.hasTicketNum);
	}

	// The rule of ParseResponse on the stop codes: maintenance of type NONE still reads the sections
	// (no error), any other maintenance, a forced update and an unknown code are errors that read none.
	[Theory]
	[InlineData(900, 0, ConnectObject.ResponseCode.ERROR_MAINTENANCE, false)]
	[InlineData(900, 2, ConnectObject.ResponseCode.ERROR_MAINTENANCE, true)]
	[InlineData(901, 0, ConnectObject.ResponseCode.ERROR_FORCE_UPDATE, true)]
	[InlineData(299, 0, ConnectObject.ResponseCode.ERROR_NONE_DEFINED, true)]
	public void StopCodesOfTheReply(int code, int maintenanceType, ConnectObject.ResponseCode parsed, bool error)
	{
		World.NewDevice();
		var head = new Buf().I16(code);
		if (code == 900) head.Sized(1, new Buf().U8(maintenanceType).Str("2030-01-01 00:00").Str("2030-01-01 06:00"));
		if (code == 901) head.Sized(1, new Buf().Str("9.9.9"));
		UseResponder(OnBoot(Bytes(head, new Reply().Set(Reply.INHERIT_CODE, new Buf().Str("SECTIONREAD")))));
		var c = World.Send(ConnectObject.ConnectType.BOOT);
		Assert.Equal((parsed, error), (c.responseCode, c.errorFlg));
		Assert.Equal(!error, UserData.instance.inheritCode == "SECTIONREAD");
		if (code == 900) Assert.Equal((MaintenanceData.Type)maintenanceType, MaintenanceData.instance.type);
		Assert.Equal(code == 901 ? "9.9.9" : "", GlobalData.instance.forceVerUpVersion);
	}
}
