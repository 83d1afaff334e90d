// Options, name and icon, inheritance, shop, ad movie, review, banner, other apps and debug
// tools, then the purchase flow's failure paths against the store stand-in.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts a new device through World.NewDevice (via Boot, ToTitle or Relaunch), then
/// drives the Boot, Title and Option scenes by tapping their controls and polling their states with
/// World.Run. The static title field links the helpers, so ToTitle must run before TitleState,
/// TitleBottom or OpenOption are used.
/// </summary>
public class TitleTests
{
	/// <summary>
	/// On-screen text of the message that follows a store buy which did not go through; the shop
	/// test waits for it in VIEW_MESSAGE.
	/// </summary>
	const string STORE_FAIL = "アイテムが反映されていない場合は";

	// ---- helpers ----

	static T Field<T>(object o, string field) => (T)World.Get(o, field);

	/// <summary>
	/// Assigned only inside ToTitle's wait condition; TitleState and TitleBottom read it, so
	/// calling them before ToTitle dereferences null.
	/// </summary>
	static TitleController title;

	/// <summary>The app started again on the same device: its saved data kept, everything else new.</summary>
	static void Relaunch()
	{
		// The path is read before NewDevice and put back after it, so the next launch finds the
		// files saved earlier while everything else starts over.
		string data = Application.persistentDataPath;
		World.NewDevice();
		Application.persistentDataPath = data;
	}

	static string TitleState() => World.State(title);

	/// <summary>A new install booted up to its customer-code dialog (the user exists on the server).</summary>
	static void Boot(bool debug = false)
	{
		// debug picks a debug build for the new device; DebugToolsOnlyInADebugBuild depends on it.
		World.NewDevice(debug);
		Application.LoadLevel("Boot");
		BootController boot = null;
		// The wait ends only once a BootController exists and has reached VIEW_INHERIT_CODE; boot
		// is assigned inside the condition.
		Assert.True(World.Run(() => (boot = World.Find<BootController>()) != null && World.State(boot) == "VIEW_INHERIT_CODE"));
	}

	/// <summary>Boot, close the customer-code dialog, and wait for the Title scene to settle.</summary>
	static TitleController ToTitle(bool debug = false, int loseLives = 0)
	{
		Boot(debug);
		// Each DEBUG_DELETE_TICKET takes one life away on the server before the dialog is closed;
		// AdMovieGiftGivesALife passes 1, the review test 3.
		for (int i = 0; i < loseLives; i++) World.Send(ConnectObject.ConnectType.DEBUG_DELETE_TICKET);
		World.Tap(Field<CommonNGUIButton>(World.Find<NGUIInheritCodeDialog>(), "backButton"));
		// INIT and CONNECT_LOG are excluded so the wait does not end while Title is still in those
		// states; title is assigned inside the condition.
		Assert.True(World.Run(() => Application.loadedLevelName == "Title" && (title = World.Find<TitleController>()) != null
			&& TitleState() != "INIT" && TitleState() != "CONNECT_LOG"));
		return title;
	}

	static void TitleBottom(TitleBottomButton.ButtonType type)
	{
		// The dictionary maps each button type to its TitleBottomButton; it is read untyped here,
		// so the entry is cast on the way out.
		var buttons = Field<IDictionary>(title, "dicBottomButton");
		World.Tap((TitleBottomButton)buttons[type]);
	}

	static OptionController ToOption(bool debug = false)
	{
		ToTitle(debug);
		return OpenOption();
	}

	static OptionController OpenOption()
	{
		// Bottom buttons are tapped only in WAIT; OpenOption is called right after ToTitle and
		// also after a name change, and this wait covers both.
		Assert.True(World.Run(() => TitleState() == "WAIT"));
		TitleBottom(TitleBottomButton.ButtonType.OPTION);
		OptionController option = null;
		// Both the Option scene and its controller in WAIT are needed; option is assigned inside
		// the condition.
		Assert.True(World.Run(() => Application.loadedLevelName == "Option" && (option = World.Find<OptionController>()) != null && World.State(option) == "WAIT"));
		return option;
	}

	static void EnterName(string name)
	{
		// Setting value and then calling Submit sends the name through the input's own submit
		// path, so Title and Option handle it as a typed entry.
		var input = World.Find<NGUIUserNameInput>().GetComponent<UIInput>();
		input.value = name;
		input.Submit();
	}

	/// <summary>The option row whose title is shown as text.</summary>
	static OptionListBaseContainer Row(string text) =>
		UnityEngine.Object.FindObjectsOfType<OptionListBaseContainer>().FirstOrDefault(c => Field<CommonNGUILabel>(c, "titleLabel")?.textLabel.text == text);

	/// <summary>As in a fresh release process: no debug rows left in the static option menu by an earlier debug-build test.</summary>
	static void ReleaseOptionMenu()
	{
		// debugAddFlg and CONTAINER_DATA are static, so a debug-build test earlier in the same
		// process leaves its rows behind; the flag is cleared and every row whose dicParam has no
		// HELP_INDEX is removed.
		var flags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic;
		typeof(OptionListScrollViewer).GetField("debugAddFlg", flags).SetValue(null, false);
		var menu = (IList)typeof(OptionListScrollViewer).GetField("CONTAINER_DATA", flags).GetValue(null);
		// ToList copies the rows first, since removing from menu while enumerating it would break
		// the loop.
		foreach (var row in menu.Cast<object>().Where(r => !Field<IDictionary>(r, "dicParam").Contains(OptionListBaseContainer.BaseParamKey.HELP_INDEX)).ToList())
			menu.Remove(row);
	}

	/// <summary>
	/// The count held in UserData's ticket data; tests read it before and after an action and
	/// compare.
	/// </summary>
	static int Lives => UserData.instance.userTicketData.hasTicketNum;

	// ---- jobs ----

	[Fact]
	public void OptionToggleIsSavedAndSupportMails()
	{
		ToOption();
		Assert.True((bool)OptionData.instance.GetOptionParam(OptionData.OptionType.VIBRATION));
		// Vibration and card-open are switched off through their rows; Row finds a row by its
		// title text and returns null if none matches.
		World.Tap(Field<CommonNGUIButton>(Row("振動"), "offClickButton"));
		World.Tap(Field<CommonNGUIButton>(Row("手札の公開"), "offClickButton"));
		World.Tap(Field<CommonNGUIButton>(Row("お問い合わせ"), "execButton"));
		// The contact row opens a mail URL, which World records as a log line.
		Assert.True(World.Logged("Application.OpenURL: mailto:support@game.example"));

		Relaunch();		// reads OPTION_DATA again
		Assert.False((bool)OptionData.instance.GetOptionParam(OptionData.OptionType.VIBRATION));
		Assert.False((bool)OptionData.instance.GetOptionParam(OptionData.OptionType.CARD_OPEN_FLG));
		// The stamp option was never touched, so it must still read true after the relaunch.
		Assert.True((bool)OptionData.instance.GetOptionParam(OptionData.OptionType.VIEW_STAMP_FLG));
	}

	[Fact]
	public void NameChangeFromTitleOrOptionIsAppliedAndKeptByTheServer()
	{
		ToTitle();
		Assert.True(World.Run(() => TitleState() == "WAIT"));
		EnterName("花子");
		// Waiting for CONNECT_SET_NAME and then WAIT in turn makes sure the server call ran before
		// the name is checked.
		Assert.True(World.Run(() => TitleState() == "CONNECT_SET_NAME"));
		Assert.True(World.Run(() => TitleState() == "WAIT"));
		Assert.Equal("花子", UserData.instance.userInfo.userName);

		var option = OpenOption();
		EnterName("太郎");
		Assert.True(World.Run(() => World.State(option) == "CONNECTING"));
		Assert.True(World.Run(() => World.State(option) == "WAIT"));
		Assert.Equal("太郎", UserData.instance.userInfo.userName);

		Relaunch();		// the next launch gets the name back from the server
		// Relaunch starts no scene, so Boot is loaded here and the name is checked once Title is
		// reached.
		Application.LoadLevel("Boot");
		Assert.True(World.Run(() => Application.loadedLevelName == "Title"));
		Assert.Equal("太郎", UserData.instance.userInfo.userName);
	}

	[Fact]
	public void NameChangeInOptionWithTheServerOutOfReachEndsOnTheErrorAlone()
	{
		var option = ToOption();
		// The old value is kept so the finally block can restore it, even when it was unset.
		string proxy = Environment.GetEnvironmentVariable("http_proxy");
		// FreePort gives a port with nothing listening, so every request through this proxy fails.
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + World.FreePort());		// nothing listens there
		try
		{
			EnterName("次郎");
			Assert.True(World.Run(() => World.State(option) == "SHOW_MSG_DIALOG" && World.Screen().Contains("エラーが発生しました。")));
		}
		finally { Environment.SetEnvironmentVariable("http_proxy", proxy); }
		// Sixty frames after the error the connect dialog must be hidden, leaving the error
		// message as the only dialog.
		World.Frames(60);
		Assert.False(Field<NGUIConnectDialog>(option, "connectDialog").gameObject.activeSelf);
	}

	[Fact]
	public void BadNamesShowTheirMessagesAndAreNotApplied()
	{
		ToTitle();
		Assert.True(World.Run(() => TitleState() == "WAIT"));
		string name = UserData.instance.userInfo.userName;
		var input = World.Find<NGUIUserNameInput>().GetComponent<UIInput>();
		// One name too long and one empty; each must show its message, leave both the stored name
		// and the input text unchanged, and return to WAIT after the dialog is tapped.
		foreach (var (entered, message) in new[] { ("とても長すぎる名前です", "入力した名前が文字数オーバー"), ("", "名前を入力してください。") })
		{
			EnterName(entered);
			Assert.True(World.Run(() => TitleState() == "VIEW_MESSAGE" && World.Screen().Contains(message)), message);
			Assert.Equal(name, UserData.instance.userInfo.userName);
			Assert.Equal(name, input.value);
			World.Tap(Field<CommonNGUIDialog>(title, "messageDialog"));
			Assert.True(World.Run(() => TitleState() == "WAIT"));
		}

		var option = OpenOption();		// Option hands the name errors on to its row's message
		EnterName("");
		Assert.True(World.Run(() => World.State(option) == "SHOW_MSG_DIALOG" && World.Screen().Contains("名前を入力してください。")), World.Screen());
		// The input is looked up again because the Option scene has its own NGUIUserNameInput.
		Assert.Equal(name, World.Find<NGUIUserNameInput>().GetComponent<UIInput>().value);
	}

	[Fact]
	public void IconPickerCancelledSendsNothing()
	{
		ToTitle();
		Assert.True(World.Run(() => TitleState() == "WAIT"));
		var icon = World.Find<NGUISetUserIcon>();
		int iconVer = UserData.instance.userInfo.iconVer;
		World.Tap(icon);
		// Confirming the warning tries the picker; with no image picked, the help message the next
		// line waits for is shown.
		World.Tap(Field<CommonNGUIDialog>(icon, "warningDialog").GetButton("confirm"));
		var message = Field<CommonNGUIDialog>(icon, "messageDialog");
		Assert.True(World.Run(() => message.gameObject.activeInHierarchy && World.Screen().Contains("画像の選択が行えない場合には")));
		World.Tap(message);
		// The icon's collider being enabled again means it takes taps; a responseCode still at
		// ERROR_NONE_DEFINED shows the connector got no answer.
		Assert.True(World.Run(() => icon.GetComponent<Collider>().enabled));
		Assert.Equal(ConnectObject.ResponseCode.ERROR_NONE_DEFINED, Field<ConnectObject>(icon, "connector").responseCode);
		Assert.Equal(iconVer, UserData.instance.userInfo.iconVer);
	}

	/// <summary>Option → 引き継ぎ → code input → the code entered and sent.</summary>
	static void EnterInheritCode(string code)
	{
		// ToOption boots a new device, so the code entered is one kept from an earlier Boot,
		// belonging to another user.
		ToOption();
		World.Tap(Field<CommonNGUIButton>(Row("引き継ぎ"), "execButton"));
		World.Tap(Field<CommonNGUIButton>(World.Find<NGUIInheritSelectDialog>(), "inputButton"));
		var dialog = World.Find<NGUIInheritInputDialog>();
		Field<UIInput>(dialog, "uiInput").value = code;
		World.Tap(Field<CommonNGUIButton>(dialog, "execButton"));
	}

	[Fact]
	public void InheritanceCodeOfAnotherDeviceMovesItsUserHere()
	{
		Boot();
		// Boot creates the first user and its code; EnterInheritCode then boots a second device,
		// which the code moves that user onto.
		string otherId = UserData.instance.userInfo.userId, code = UserData.instance.inheritCode;
		EnterInheritCode(code);
		Assert.True(World.Run(() => World.Screen().Contains("引き継ぎに成功しました。\n\nアプリを再起動して下さい。")));
		Assert.Equal(otherId, UserData.instance.userInfo.userId);
		Relaunch();
		Assert.Equal(otherId, UserData.instance.userInfo.userId);
	}

	[Theory]
	[InlineData(true, "既に使用されているため")]
	[InlineData(false, "存在しないコードが入力されたため")]
	public void InheritanceWithABadCodeShowsItsMessage(bool used, string message)
	{
		// An unknown code for the false case; in the true case the code is spent first by an
		// EXEC_INHERIT sent under another app id.
		string code = "ZZZZZZZZZZ";
		if (used)
		{
			Boot();
			code = UserData.instance.inheritCode;
			World.Send(ConnectObject.ConnectType.EXEC_INHERIT, "appid", "another-device", "code", code);
		}
		EnterInheritCode(code);
		// Read after EnterInheritCode has booted the new device, so the assertion checks that the
		// failed code leaves this device's user in place.
		string id = UserData.instance.userInfo.userId;
		Assert.True(World.Run(() => World.Screen().Contains(message)));
		Assert.Equal(id, UserData.instance.userInfo.userId);
	}

	[Fact]
	public void ShopListsTheLifeProductsAndAnUnpaidBuyAddsNothing()
	{
		ToTitle();
		Assert.True(World.Run(() => TitleState() == "WAIT"));
		TitleBottom(TitleBottomButton.ButtonType.SHOP);
		var shop = World.Find<NGUIShopDialog>();
		var rows = Field<IDictionary>(shop, "dicShopViewContainers").Values.Cast<object>().ToList();
		// The three products are expected in the order the dictionary yields its containers.
		Assert.Equal(new[] { "jp.zensatra.hfvs.life03", "jp.zensatra.hfvs.life15", "jp.zensatra.hfvs.life30" }, rows.Select(r => Field<ServerShopData>(r, "shopData").productCode));
		int lives = Lives;
		World.Tap(Field<CommonNGUIButton>(rows[0], "buyButton"));
		// No testNextBuyResult is set here, unlike PurchaseAnswers, and the buy ends on the
		// failure message.
		Assert.True(World.Run(() => TitleState() == "VIEW_MESSAGE" && World.Screen().Contains(STORE_FAIL)));
		// A transaction id was still prepared, while the life count stays the same.
		Assert.NotEmpty(PurchaseRecordManager.instance.lastTransactionId);
		Assert.Equal(lives, Lives);
	}

	[Fact]
	public void AdMovieGiftGivesALife()
	{
		ToTitle(loseLives: 1);
		Assert.True(World.Run(() => TitleState() == "WAIT"));
		int lives = Lives;
		World.Tap(Field<CommonNGUIButton>(title, "presentButton"));
		var dialog = World.Find<TitleAdMovieDialog>();
		World.Tap(Field<CommonNGUIButton>(dialog, "viewButton"));
		Assert.True(World.Run(() => World.Screen().Contains("ライフを1個付与しました。")));
		Assert.Equal(lives + 1, Lives);
	}

	[Fact]
	public void ReviewPromptWrittenGivesLivesAndTurnsTheFlagOff()
	{
		ToTitle(loseLives: 3);
		// With three lives lost, Title stops in VIEW_REVIEW by the time ToTitle returns, so the
		// state is checked without waiting.
		Assert.Equal("VIEW_REVIEW", TitleState());
		int lives = Lives;
		World.Tap(Field<CommonNGUIButton>(World.Find<TitleReviewDialog>(), "confirmButton"));
		Assert.True(World.Run(() => World.Screen().Contains("ライフを3個付与しました。")));
		Assert.True(World.Logged("Application.OpenURL: market://"));
		Assert.Equal(lives + 3, Lives);
		Assert.Equal(Constants.FlagState.OFF, FlagData.instance.CheckServerFlgReview());
	}

	[Fact]
	public void TitleBannerIsDrawnFromTheAdServersNetworksAndShown()
	{
		ToTitle();
		var ads = Zensatra.Ad.AdManager.instance;
		// banner is set on the AdManager only once a network has been chosen and its plugin made.
		Assert.True(World.Run(() => ads.isInitialized && World.Get(ads, "banner") != null));
		var chosen = (Zensatra.Ad.AdNetwork.Id)World.Get(ads, "bannerId");
		var banner = (Zensatra.Ad.AdPluginNative)World.Get(ads, "banner");
		Assert.Contains(chosen, new[] { Zensatra.Ad.AdNetwork.Id.AdMob, Zensatra.Ad.AdNetwork.Id.Nend });
		Assert.IsType(chosen == Zensatra.Ad.AdNetwork.Id.AdMob ? typeof(Zensatra.Ad.AdPluginAdMob) : typeof(Zensatra.Ad.AdPluginNend), banner);
		// World logs each Java call, so both banner calls must appear under the chosen plugin's
		// class name.
		Assert.True(World.Logged("AndroidJavaObject " + banner.pluginClassName + ".createBanner"));
		Assert.True(World.Logged("AndroidJavaObject " + banner.pluginClassName + ".setVisibleBanner"));
		Assert.True(ads.visible);
		ads.SetVisible(false);
		Assert.False(ads.visible);
		Assert.False(World.Logged("Exception:"));
	}

	[Fact]
	public void OtherAppsModeConfirmsThenOpensTheBrowser()
	{
		ToTitle();
		Assert.True(World.Run(() => TitleState() == "WAIT"));
		World.Tap(Field<CommonNGUIButton>(title, "startButton"));
		var select = Field<CommonNGUISelectDialog>(title, "selectViewer");
		var arrows = Field<IDictionary>(select, "dicArrow");
		// One tap on the left arrow is expected to land on index 4, the entry that leads to the
		// other-apps page.
		World.Tap(Field<UISprite>(arrows[CommonNGUIArrowObject.ArrowType.LEFT], "arrowSp"));
		Assert.True(World.Run(() => select.GetIndex() == 4));
		World.Tap(select.GetSelectButton());
		Assert.True(World.Run(() => TitleState() == "TO_ZENSATRA" && World.Screen().Contains("みどりのページへ遷移します")));
		// No page has opened before the confirm dialog is answered.
		Assert.False(World.Logged("products.html"));
		World.Tap(Field<CommonNGUIDialog>(Field<NGUIConfirmDialog>(title, "zensatraConfirmDialog"), "dialog").GetButton("confirm"));
		Assert.True(World.Logged("Application.OpenURL: http://www.apps.example/sp/products.html"));
		Assert.Equal("WAIT", TitleState());
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void DebugToolsOnlyInADebugBuild(bool debug)
	{
		// Only the release case clears the static menu; the debug case runs with whatever debug
		// rows get added.
		if (!debug) ReleaseOptionMenu();
		ToOption(debug);
		Assert.Equal(debug, Row("　【DEBUG】チケット追加") != null);
		if (!debug) return;
		int lives = Lives;
		World.Tap(Field<CommonNGUIButton>(Row("　【DEBUG】チケット追加"), "execButton"));
		Assert.True(World.Run(() => Lives == lives + 1));
	}

	// ---- rules: the purchase flow's answers (InAppPurchaseManager against the store stand-in) ----

	const string LIFE03 = "jp.zensatra.hfvs.life03", LIFE15 = "jp.zensatra.hfvs.life15";

	/// <summary>The test's own purchase of an article straight on the server (as if bought on another run).</summary>
	static void ServerPurchase(int articleId)
	{
		// Prepare then finish with the transaction id the prepare stored, as a client buy would,
		// but with no store in between.
		World.Send(ConnectObject.ConnectType.PREPARE_PURCHASE, "articleid", articleId);
		string trid = PurchaseRecordManager.instance.lastTransactionId;
		World.Send(ConnectObject.ConnectType.FINISH_PURCHASE, "recipt", "receipt", "articleid", articleId, "trid", trid);
	}

	[Theory]
	[InlineData(200, "購入に成功しました。", 3)]
	[InlineData(206, "購入に成功しました。", 3)]
	[InlineData(211, "最大値を超えてしまうため\n購入処理を行いませんでした。", 0)]
	[InlineData(420, "購入処理に失敗しました。\n運営にお問い合わせください\n[420]", 0)]
	[InlineData(514, "購入処理に失敗しました。\n運営にお問い合わせください\n[514]", 0)]
	public void PurchaseAnswers(int answer, string message, int livesAdded)
	{
		Boot();
		var records = PurchaseRecordManager.instance;
		var manager = InAppPurchaseManager.instance;
		ServerShopData item = GlobalData.instance.dicServerShopData[answer == 211 ? LIFE15 : LIFE03];
		if (answer == 211) for (int i = 0; i < 3; i++) ServerPurchase(3);		// 95 lives: 15 more would pass the maximum of 99
		if (answer == 514) typeof(ServerShopData).GetProperty("articleId").SetValue(item, 99);	// a product the server no longer sells
		int lives = Lives;
		try
		{
			if (answer != 514) InAppPurchase.testNextBuyResult = InAppPurchase.Result.SUCCESS;
			manager.ConnectPurchase(item);
			if (answer == 206 || answer == 420)
			{
				// prepared and saved; the store's answer comes on the next frame
				Assert.True(World.Run(() => records.Get(records.lastTransactionId) != null));
				var record = records.Get(records.lastTransactionId);
				// 206: this receipt reached the server already (the test sends it first)
				if (answer == 206) World.Send(ConnectObject.ConnectType.FINISH_PURCHASE, "recipt", "receipt", "articleid", record.articleId, "trid", record.transactionId);
				else record.articleId = 2;	// the receipt names another article than the one prepared
			}
			// connecting turns off once the whole exchange, success or failure, is over.
			Assert.True(World.Run(() => !manager.connecting));
		}
		finally { InAppPurchase.testNextBuyResult = null; }
		// errorFlg decides which of the two messages is compared.
		Assert.Equal(message, manager.errorFlg ? manager.errorMsg : manager.successMsg);
		Assert.Equal(lives + livesAdded, Lives);
		// Of the five answers, only 211 leaves a purchase record in the list.
		Assert.Equal(answer == 211, records.GetPurchaseRecordList().Any());
		if (livesAdded > 0)
		{
			// Load reads the records back from storage; after a successful buy none must be left
			// for the next start.
			records.Load();		// what the next start reads
			Assert.Empty(records.GetPurchaseRecordList());
		}
	}
}
