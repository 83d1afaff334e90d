/*
 * Runs the post-match result screen as a state machine. Awake enters INIT, and every later step
 * goes through ChangeState, which runs EndState on the old state, stores the new one, then calls
 * StartState, which mostly starts a coroutine. INIT builds the UI and fades in; CONNECT_INIT
 * fetches the friend list and each opponent's user info, fills the scroll list and shows the
 * friend count; WAIT enables input. A row opens a user info dialog whose buttons send a friend
 * request or a block, and results and errors appear in a message dialog that then moves to
 * msgNextState.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
 * リザルト画面コントローラ
 */
public class ResultController : MonoBehaviour {
	// ステート
	private enum State{
		INIT,
		CONNECT_INIT,
		WAIT,
		USER_INFO_DIALOG,
		CONNECT_REQUEST,
		CONNECT_BLOCK,
		MESSAGE_DIALOG,
		/// <summary>
		/// ERROR_COMMON is entered from Update when an error log exists. The ERROR_CONNECT_ states
		/// are entered from CheckConnectError.
		/// </summary>
		ERROR_COMMON,
		ERROR_CONNECT_VERSION_UP,
		ERROR_CONNECT_MAINTENANCE,
		ERROR_CONNECT_BAN,
		ERROR_CONNECT_COMMON,
		TO_BACK,
	}

	// 定数宣言
	private const float DIALOG_ANIMETION_TIME = 0.3f;// ダイアログのアニメーション時間
	/// <summary>
	/// One above the depth 100 given to dialogFadeSp, so dialogs draw over the dimming backdrop.
	/// </summary>
	private const int DIALOG_BASE_DEPTH = 101;		// ダイアログの基準深度
	private const int MSG_DIALOG_WIDTH = 480;		// メッセージダイアログの横サイズ
	private const int MSG_DIALOG_HEIGHT = 320;		// メッセージダイアログの縦サイズ
    /// <summary>
    /// Static so the static Fade method can reach it. It is set to null before each scene load,
    /// after which Fade returns at once.
    /// </summary>
    private static NGUIFadeObject nguiFade = null; //ngui用のfadeオブジェクト

	// サーバへ送信する対戦者の状態
	private static readonly List<Constants.FriendState> TARGET_FRIEND_STATE_LIST = new List<Constants.FriendState>(){
		Constants.FriendState.OK,
		Constants.FriendState.REQUEST,
		Constants.FriendState.REQUESTED,
	};

	// フッターメッセージ
	private static readonly List<string> FOOT_MESSAGE = new List<string>() {
		"対戦したプレイヤーに友達申請もしくはブロックを行えます。",
	};

	// 友達数表示用
	private static readonly Dictionary<CommonNGUILabel.ParamType, object> FRIEND_LABEL_PARAM
		= new Dictionary<CommonNGUILabel.ParamType, object>(){
		{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Right },
			{ CommonNGUILabel.ParamType.POS, new Vector3(204, -156, 0) },
			{ CommonNGUILabel.ParamType.COLOR, Color.white },
			{ CommonNGUILabel.ParamType.SIZE, 26 },
			{ CommonNGUILabel.ParamType.WIDTH, 100 },
			{ CommonNGUILabel.ParamType.HEIGHT, 35 },
			{ CommonNGUILabel.ParamType.DEPTH, 1 },
			{ CommonNGUILabel.ParamType.TEXT, "友達数" },
	};

	/// <summary>
	/// Scene references assigned in the inspector. uiPanelOnNGUI holds objects that must cover the
	/// rest: the screen fade and the error dialogs.
	/// </summary>
	[SerializeField]
	private UIScrollView uiPanelScrollView;
	[SerializeField]
	private UIPanel uiPanelCentor;
	[SerializeField]
	private UIPanel uiPanelOnNGUI;
	[SerializeField]
	private UIPanel uiPanelTop;
	[SerializeField]
	private UIPanel uiPanelBottom;
	[SerializeField]
	private SpriteRenderer bgSp;

	// ステート管理変数宣言
	private State state;

	// UI関連変数宣言
	private UIHeader uiHeader;
	private UIFooter uiFooter;
	private CommonNGUIButton backButtom;
	private CommonNGUIVarticalScrollBar scrollbar;
	private ResultScrollViewer scrollViewer;
	private ResultUserInfoDialog userInfoDialog;
	private CommonNGUIDialog msgDialog;
	private CommonNGUISprite dialogFadeSp;
	private CommonNGUISprite topBgSp;
	/// <summary>
	/// Shows how many friends are in the OK, REQUEST or REQUESTED state. It starts at 0 and is set
	/// after the friend list is fetched and after each request or block.
	/// </summary>
	private CommonNGUINumberSprite friendNumSp;
	private CommonNGUINumberSprite friendMaxSp;
	private CommonNGUISprite slashSp;
	private CommonNGUILabel friendLabel;

	/// <summary>
	/// Shared by every request. Each request calls Init with its type, sets form data, calls
	/// Connect, then polls isDone every frame.
	/// </summary>
	private ConnectObject connector;
	private NGUIConnectDialog connectDialog;
	/// <summary>
	/// Set by the scroll row callback, then read by the user info dialog, the friend request and
	/// the block.
	/// </summary>
	private string targetUserId = string.Empty;
	/// <summary>
	/// message and msgNextState must be set before entering MESSAGE_DIALOG. StartHideMessageDialog
	/// moves to msgNextState when the dialog closes.
	/// </summary>
	private string message = string.Empty;
	private State msgNextState = State.WAIT;

	private static List<string> battleUserList = new List<string>();

	// 状態の始め
	private void Awake() {
		// Resultの初期化処理へ遷移
		ChangeState(State.INIT);
	}

	// 毎フレーム実行
	private void Update() {
		// Once in ERROR_COMMON, further error logs do not restart the error flow every frame.
		if(this.state != State.ERROR_COMMON) {
			if(MyBugReporterManager.instance.ExistErrorLog()) {
				ChangeState(State.ERROR_COMMON);
			}
		}
	}

	// ステート状態の変更
	private void ChangeState(State nextState) {
		if(Debug.isDebugBuild) {
			Debug.Log("ChangeState nextState:" + nextState);
		}

		// 遷移前に状態に紐づく処理を呼ぶ
		EndState(nextState);

		// 状態を保存
		State prevState = state;
		// EndState above ran while state still held the old value. StartState below reads the new
		// value.
		state = nextState;

		// 遷移後に状態に紐づく処理を呼ぶ
		StartState(prevState);
	}

	// 状態が始まった時に呼ばれる処理
	private void StartState(State prevState) {
		switch (state) {
		case State.INIT:
			StartCoroutine(InitCorutine());
			break;
		case State.CONNECT_INIT:
			StartCoroutine(StartConnectInit());
			break;
		case State.WAIT:
			SetHitEnable(true);
			break;
		case State.USER_INFO_DIALOG:
			StartCoroutine(StartShowUserInfoDialog());
			break;
		case State.CONNECT_REQUEST:
			StartCoroutine(StartConnectRequest());
			break;
		case State.CONNECT_BLOCK:
			StartCoroutine(StartConnectBlock());
			break;
		case State.MESSAGE_DIALOG:
			StartCoroutine(StartShowMessageDialog());
			break;
		case State.TO_BACK:
			StartCoroutine(StartToBack());
			break;
		case State.ERROR_COMMON:
			StartCoroutine(StartErrorCommon());
			break;
		// The three blocking dialogs go on uiPanelOnNGUI at depth 100. Nothing here schedules a
		// further state change.
		case State.ERROR_CONNECT_VERSION_UP:
			{
				// バージョンアップダイアログ
				CommonNGUIUpdateDialog updateDialog = CommonNGUIUpdateDialog.CreateObject(uiPanelOnNGUI.gameObject);
				updateDialog.Init();
				updateDialog.SetDepth(100);

				// 強いダイアログ表示
				StartCoroutine(updateDialog.Show(DIALOG_ANIMETION_TIME));
			}
			break;
		case State.ERROR_CONNECT_MAINTENANCE:
			{
				// メンテナンスダイアログ
				CommonNGUIMaintenanceDialog maintenanceDialog = CommonNGUIMaintenanceDialog.CreateObject(uiPanelOnNGUI.gameObject);
				maintenanceDialog.Init(MaintenanceData.instance.type);
				maintenanceDialog.SetDepth(100);

				// 強いダイアログ表示
				StartCoroutine(maintenanceDialog.Show(DIALOG_ANIMETION_TIME));
			}
			break;
		case State.ERROR_CONNECT_BAN:
			{
				//  利用停止ダイアログ
				NGUIBanDialog updateDialog = NGUIBanDialog.CreateObject(uiPanelOnNGUI.gameObject, true);
				updateDialog.Init(0.8f);
				updateDialog.SetDepth(100);

				// 強いダイアログ表示
				StartCoroutine(updateDialog.Show(DIALOG_ANIMETION_TIME));
			}
			break;
		// The message and next state are set here, and the message dialog opens.
		case State.ERROR_CONNECT_COMMON:
			// This sets the message itself, replacing the one CheckConnectError set. State stays
			// ERROR_CONNECT_COMMON while the dialog is up, and closing it moves to WAIT.
			this.message = "エラーが発生しました。";
			this.msgNextState = State.WAIT;
			StartCoroutine(StartShowMessageDialog());
			break;
		}
	}

	// ステートが終わった時に呼ばれる処理
	private void EndState(State nextState) {
		// Only WAIT has exit work. Input is therefore enabled only while in WAIT, and leaving WAIT
		// disables the back button and the list rows.
		switch (this.state) {
		case State.WAIT:
			SetHitEnable(false);
			break;
		}
	}

	// Resultの初期化処理
	IEnumerator InitCorutine() {
		// nguiFade
		nguiFade = NGUIFadeObject.CreateObject(uiPanelOnNGUI.gameObject, true);
		// Starts fully opaque at depth 1000 to hide the screen while it is built. The Fade(0.0f,
		// 0.5f) at the end of this coroutine reveals it.
		nguiFade.SetAlpha(1.0f);
		nguiFade.SetDepth(1000);

		// ダイアログのフェード
		this.dialogFadeSp = CommonNGUISprite.CreateObject(uiPanelCentor.gameObject, true);
		// Full-screen backdrop behind the dialogs. It starts clear and is dimmed while the user
		// info dialog is open.
		this.dialogFadeSp.Init("UI", "fade");
		this.dialogFadeSp.SetSpriteType(UISprite.Type.Sliced);
		this.dialogFadeSp.SetImageSize(UIRoot.Width, UIRoot.Height);
		this.dialogFadeSp.SetColor(Color.clear);
		this.dialogFadeSp.SetDepth(100);

		this.uiHeader = UIHeader.CreateObject(uiPanelTop.gameObject);
		this.uiHeader.Init(UIHeader.CaptionType.LOBBY);

		// フッター
		this.uiFooter = UIFooter.CreateObject(uiPanelBottom.gameObject);
		this.uiFooter.Init();

		// フッターに表示する文章を設定
		this.uiFooter.viewList = FOOT_MESSAGE;

		// BGMを再生
		SoundManager.instance.PlayBgm(SoundManager.BgmType.OTHER, 0.75f);

		// 通信中
		this.connectDialog = NGUIConnectDialog.CreateObject(uiPanelCentor.gameObject);
		this.connectDialog.Init();
		this.connectDialog.transform.localPosition = new Vector3(0f, -20f, 0f);
		this.connectDialog.SetDepth(DIALOG_BASE_DEPTH);

		// 通信
		this.connector = ConnectObject.CreateObject();

		// スクロール
		this.scrollViewer = ResultScrollViewer.CreateObject(uiPanelScrollView.gameObject);
		this.scrollViewer.Init(this.uiPanelScrollView);

		// スクロールバー
		this.scrollbar = CommonNGUIVarticalScrollBar.CreateObject(uiPanelCentor.gameObject);
		UIPanel scrollViewPanel = this.uiPanelScrollView.GetComponent<UIPanel>();
		// Rounded up, the bar is 10 units shorter than the panel and sits 10 units in from the
		// panel's right edge. For example, a panel of height 600 gives a bar of 590.
		this.scrollbar.SetVarticalSize(Mathf.CeilToInt(scrollViewPanel.height - 10f));
		this.scrollbar.transform.localPosition = new Vector3(scrollViewPanel.width / 2f - 10f, -15f, 0f);
		this.uiPanelScrollView.verticalScrollBar = this.scrollbar.GetUIScrollBar();
		UIAtlas cachedAtlas = HanafudaUtil.LoadResourceAtlas("UI");

		// ユーザ情報ダイアログ
		this.userInfoDialog = ResultUserInfoDialog.CreateObject(uiPanelCentor.gameObject);
		// The request and block callbacks change state directly, and those coroutines hide the
		// dialog. The close callback fades the backdrop and hides the dialog before returning to
		// WAIT.
		this.userInfoDialog.Init(
			() => {
				// 友達申請
				ChangeState(State.CONNECT_REQUEST);
			},
			() => {
				// ブロック
				ChangeState(State.CONNECT_BLOCK);
			},
			() => {
				// 閉じる
				StartCoroutine(HideUserInfoDialog(State.WAIT));
			}
		);
		this.userInfoDialog.SetDepth(DIALOG_BASE_DEPTH);

		// メッセージダイアログ
		this.msgDialog = CommonNGUIDialog.CreateObject(uiPanelCentor.gameObject, false);
		this.msgDialog.Init(true, 0.8f);
		this.msgDialog.SetSize(MSG_DIALOG_WIDTH, MSG_DIALOG_HEIGHT, false);
		this.msgDialog.SetHitSize(UIRoot.Width, UIRoot.Height);
		this.msgDialog.SetDepth(DIALOG_BASE_DEPTH);

		//戻るボタンを作る
		this.backButtom = CommonNGUIButton.CreateObject(uiPanelBottom.gameObject, true);
		this.backButtom.SetLabel(CommonNGUIButton.ImageIndex.MODORU);
		this.backButtom.transform.localScale = Vector3.one * 1f;
		this.backButtom.transform.localPosition = new Vector3(0f, 110f, 0f);
		this.backButtom.SetSeType(SoundManager.SeType.CANCEL);
		this.backButtom.SetClickAction(() => {
			// 戻る
			ChangeState(State.TO_BACK);
		});

		// 友達数：背景
		this.topBgSp = CommonNGUISprite.CreateObject(uiPanelTop.gameObject, true);
		this.topBgSp.Init(cachedAtlas, "name_frame");
		this.topBgSp.SetSpriteType(UISprite.Type.Sliced);
		this.topBgSp.SetImageSize(200, 50);
		// The counter reads as "count/max": the count is right-pivoted at x=256, the slash is at
		// 264, and the maximum is left-pivoted at 270, all at half scale over this frame.
		this.topBgSp.transform.localPosition = new Vector3(214, -156, 0);
		this.topBgSp.SetDepth(0);

		// 友達数
		this.friendNumSp = CommonNGUINumberSprite.CreateObject(uiPanelTop.gameObject, true);
		this.friendNumSp.Init(0, UIWidget.Pivot.Right, cachedAtlas);
		this.friendNumSp.transform.localPosition = new Vector3(256f, -156f, 0);
		this.friendNumSp.transform.localScale = Vector3.one * 0.5f;
		this.friendNumSp.SetDepth(1);

		// 友達数（最大数）
		this.friendMaxSp = CommonNGUINumberSprite.CreateObject(uiPanelTop.gameObject, true);
		// The maximum comes from server constants. The current count starts at 0 until
		// CONNECT_INIT fills it.
		this.friendMaxSp.Init(GlobalData.instance.serverConstantsData.friendMax, UIWidget.Pivot.Left, cachedAtlas);
		this.friendMaxSp.transform.localPosition = new Vector3(270f, -156f, 0);
		this.friendMaxSp.transform.localScale = Vector3.one * 0.5f;
		this.friendMaxSp.SetDepth(1);

		// 友達数（スラッシュ）
		this.slashSp = CommonNGUISprite.CreateObject(uiPanelTop.gameObject, true);
		this.slashSp.Init(cachedAtlas, "num_slash");
		this.slashSp.transform.localPosition = new Vector3(264f, -156f, 0);
		this.slashSp.transform.localScale = Vector3.one * 0.5f;
		this.slashSp.SetDepth(1);

		// 友達数ラベル
		this.friendLabel = CommonNGUILabel.CreateObject(uiPanelTop.gameObject, true);
		this.friendLabel.SetParam(FRIEND_LABEL_PARAM);

		// 背景
		this.bgSp.sprite = GlobalData.instance.titleBgSp;

		// Input stays off through the fade-in and the first requests, until WAIT turns it on.
		SetHitEnable(false);
		yield return StartCoroutine(Fade(0.0f, 0.5f));// フェードイン処理

		// 通信の初期化へ
		ChangeState(State.CONNECT_INIT);
	}

	// 通信の初期化
	private IEnumerator StartConnectInit() {
		// 通信中画面
		yield return StartCoroutine(this.connectDialog.Show(0.5f));

		// 友達リストを取得する
		this.connector.Init(ConnectObject.ConnectType.GET_FLIEND_LIST);
		this.connector.Connect(3);

		while(!this.connector.isDone) {
			yield return null;
		}

		// True means no error. On an error, CheckConnectError has already changed state, so this
		// branch only hides the connecting dialog.
		if(CheckConnectError()) {
			// 対戦者リスト
			List<string> targetUserIdLsit = GameBattleSaveData.instance.GetResultViewUserIdList();
			foreach(string userId in targetUserIdLsit){
				// 名前、アイコンのデータを取得する
				yield return StartCoroutine(StartConnectGetUserInfo(userId));
				// In this case neither SetData nor ClearResultViewUserIdList runs, so the opponent
				// ids stay in GameBattleSaveData.
				if(this.state == State.ERROR_CONNECT_VERSION_UP || this.state == State.ERROR_CONNECT_MAINTENANCE || this.state == State.ERROR_CONNECT_BAN) {
					yield return StartCoroutine(this.connectDialog.Hide(0.5f));
					yield break;
				}
			}

			// スクロール、バー初期化
			this.scrollViewer.SetData(targetUserIdLsit, (userId) => {
				this.targetUserId = userId;
				// ユーザ情報ダイアログ表示
				ChangeState(State.USER_INFO_DIALOG);
			});

			// 対戦者リストをクリア
			GameBattleSaveData.instance.ClearResultViewUserIdList();

			yield return StartCoroutine(this.connectDialog.Hide(0.5f));

			// 友達数
			List<FriendData> friendList = FriendDataManager.instance.GetFriendList(TARGET_FRIEND_STATE_LIST, false);
			this.friendNumSp.SetNumber(friendList.Count);

			// WAIT is entered only if no error moved the state during the loop. If a message
			// dialog opened instead, closing it leads to WAIT.
			if(this.state == State.CONNECT_INIT) {
				ChangeState(State.WAIT);
			}
		} else {
			yield return StartCoroutine(this.connectDialog.Hide(0.5f));
		}
	}

	// ユーザ情報ダイアログ表示
	private IEnumerator StartShowUserInfoDialog() {
		UserInfoData userInfo = UserInfoData.GetUserInfo(this.targetUserId);
		// If there is no cached info for the chosen user, the screen returns to WAIT and the
		// coroutine stops.
		if(userInfo == null) {
			ChangeState(State.WAIT);
			yield break;
		}

		// Dims the backdrop over the dialog animation time while the user info dialog opens.
		this.dialogFadeSp.Fade(0f, 0.75f, DIALOG_ANIMETION_TIME);

		// 対戦者の友達情報
		FriendData friendData = FriendDataManager.instance.GetFrinedData(this.targetUserId);

		this.userInfoDialog.SetData(userInfo, friendData);
		//表示
		yield return StartCoroutine(this.userInfoDialog.Show());
	}

	// ユーザ情報ダイアログ非表示
	private IEnumerator HideUserInfoDialog(State nextState) {
		this.dialogFadeSp.Fade(0f, DIALOG_ANIMETION_TIME);

		yield return StartCoroutine(this.userInfoDialog.Hide());

		// The state changes only after the hide animation has finished.
		ChangeState(nextState);
	}

	// 友達申請処理
	private IEnumerator StartConnectRequest() {
		// ユーザ情報ダイアログを隠す
		yield return StartCoroutine(this.userInfoDialog.Hide());

		yield return StartCoroutine(this.connectDialog.Show(0.5f));

		// Read before the request so the branch below sees the relation as it was before.
		// REQUESTED means this request accepts an incoming one, which selects the approval message
		// and counter.
		FriendData prevFriendData = FriendDataManager.instance.GetFrinedData(this.targetUserId);

		this.connector.Init(ConnectObject.ConnectType.REQUEST_FRIEND);
		this.connector.SetTypeFormData("friendid", this.targetUserId);
		this.connector.Connect(3);

		while(!this.connector.isDone) {
			yield return null;
		}

		yield return StartCoroutine(this.connectDialog.Hide(0.5f));

		if(CheckConnectError()) {
			// UI更新
			this.scrollViewer.UpdateCntainerView();

			// 友達数
			List<FriendData> friendList = FriendDataManager.instance.GetFriendList(TARGET_FRIEND_STATE_LIST, false);
			this.friendNumSp.SetNumber(friendList.Count);

			// 友達申請数をプラスする
			{
				GameCommonData gameCommonData = GameCommonDataManager.instance.GetMyGameCommonData();
				GameCommonData.Type gameCommonType;
				if(prevFriendData != null && prevFriendData.friendState == Constants.FriendState.REQUESTED) {
					// 申請された友達申請を承認した場合
					this.message = "友達申請を承認しました。";
					gameCommonType = GameCommonData.Type.FRIEND_OK_NUM;
				} else {
					// リクエストをした場合
					this.message = "友達申請をしました。";
					gameCommonType = GameCommonData.Type.FRIEND_REQUEST_NUM;
				}

				object tmp = gameCommonData.GetTmpData(gameCommonType);
				// A missing counter counts as 0. For example, a stored 4 becomes 5.
				int val = (tmp == null) ? 0 : (int)tmp;
				gameCommonData.SetData(gameCommonType, ++val, true);
			}

			this.msgNextState = State.WAIT;
			ChangeState(State.MESSAGE_DIALOG);
		}
	}

	// ブロック処理
	private IEnumerator StartConnectBlock() {
		// ユーザ情報ダイアログを隠す
		yield return StartCoroutine(this.userInfoDialog.Hide());

		yield return StartCoroutine(this.connectDialog.Show(0.5f));

		this.connector.Init(ConnectObject.ConnectType.BLOCK_USER);
		this.connector.SetTypeFormData("friendid", this.targetUserId);
		this.connector.Connect(3);

		while(!this.connector.isDone) {
			yield return null;
		}

		yield return StartCoroutine(this.connectDialog.Hide(0.5f));

		if(CheckConnectError()) {
			// UI更新
			this.scrollViewer.UpdateCntainerView();

			// 友達数
			List<FriendData> friendList = FriendDataManager.instance.GetFriendList(TARGET_FRIEND_STATE_LIST, false);
			this.friendNumSp.SetNumber(friendList.Count);

			// ブロック数をプラスする
			{
				GameCommonData gameCommonData = GameCommonDataManager.instance.GetMyGameCommonData();
				GameCommonData.Type gameCommonType = GameCommonData.Type.FRIEND_BLOCK_NUM;
				object tmp = gameCommonData.GetTmpData(gameCommonType);
				int val = (tmp == null) ? 0 : (int)tmp;
				gameCommonData.SetData(gameCommonType, ++val, true);
			}

			// Both a request and a block end in the same message dialog, which returns to WAIT and
			// fades the backdrop away.
			this.message = "ブロックしました。\n解除は「友達」画面の\nブロックリストから\n行えます。";
			this.msgNextState = State.WAIT;
			ChangeState(State.MESSAGE_DIALOG);
		}
	}

	// メッセージダイアログ表示
	private IEnumerator StartShowMessageDialog() {
		// The click action is set again on each show. Closing fades the backdrop, hides the dialog
		// and moves to msgNextState.
		this.msgDialog.SetClickAction(() => {
			StartCoroutine(StartHideMessageDialog());
		});
		this.msgDialog.SetMessage(this.message);
		this.msgDialog.Show(DIALOG_ANIMETION_TIME);

		// Show is not awaited, so this wait keeps the coroutine alive for the opening animation.
		yield return new WaitForSeconds(DIALOG_ANIMETION_TIME);
	}

	// メッセージダイアログ非表示
	private IEnumerator StartHideMessageDialog() {
		this.dialogFadeSp.Fade(0f, DIALOG_ANIMETION_TIME);
		this.msgDialog.Hide(DIALOG_ANIMETION_TIME);

		yield return new WaitForSeconds(DIALOG_ANIMETION_TIME);

		ChangeState(this.msgNextState);
	}

	// 戻るフェードアウト開始
	private IEnumerator StartToBack() {
		// BGMを停止
		SoundManager.instance.StopBgm(DIALOG_ANIMETION_TIME);

		// The screen fades to opaque before the scene changes. Clearing nguiFade afterward makes
		// any later Fade call return at once.
		yield return StartCoroutine(Fade(1.0f, 0.5f));

		nguiFade = null;

		// 戻る
		string nextScene = "Title";
		// ONLINE returns to Lobby, FRIEND and PASSWORD to FriendLobby, and any other mode to
		// Title.
		switch(GlobalData.instance.gameMode) {
		case Constants.GameMode.ONLINE:
			nextScene = "Lobby";
			break;
		case Constants.GameMode.FRIEND:
		case Constants.GameMode.PASSWORD:
			nextScene = "FriendLobby";
			break;
		}
		TransitonController.LoadLevel(nextScene, false, 0f);
	}

	// 通信が失敗して画面を終了する処理
	private IEnumerator StartErrorCommon() {
		// The dialog moves to the top panel at depth 999, under the fade at 1000, so the final
		// fade to Title covers it.
		msgDialog.transform.SetParent(uiPanelOnNGUI.transform);
		msgDialog.SetDepth(999);
		this.dialogFadeSp.Fade(0.75f, DIALOG_ANIMETION_TIME);
		string msg = "エラーが発生しました。\nタイトルに戻ります。";
		// The close callback chains the steps: hide the dialog, then start StartToTitle.
		yield return StartCoroutine(msgDialog.ShowCoroutine(DIALOG_ANIMETION_TIME, msg
			,()=>{
				StartCoroutine(msgDialog.HideCoroutine(DIALOG_ANIMETION_TIME, () => {
					StartCoroutine(StartToTitle());
				}));
			}));
	}

	// タイトルへ遷移
	private IEnumerator StartToTitle() {
		// BGMを停止
		SoundManager.instance.StopBgm(DIALOG_ANIMETION_TIME);

		yield return StartCoroutine(Fade(1.0f, 0.5f));

		nguiFade = null;

		TransitonController.LoadLevel("Title", false, 0f);
	}

	// ユーザ情報の取得
	private IEnumerator StartConnectGetUserInfo(string userId) {
		// The cached entry's iconVer is sent, or 0 when no entry exists yet.
		UserInfoData userInfoData = GlobalData.instance.GetUserInfo(userId);

		this.connector.Init(ConnectObject.ConnectType.GET_USER_INFO);
		this.connector.SetTypeFormData("userid", UserData.instance.userInfo.userId);
		this.connector.SetTypeFormData("iconver", (userInfoData == null) ? 0 : userInfoData.iconVer);
		this.connector.SetTypeFormData("targetid", userId);
		this.connector.Connect(3);

		while(!this.connector.isDone) {
			yield return null;
		}

		// The result is ignored here. On an error, the state has already changed; StartConnectInit
		// stops at a version-up, maintenance or ban state, and after a message dialog it leaves
		// WAIT to the dialog.
		CheckConnectError();
	}

	// 非同期処理のエラーチェック
	private bool CheckConnectError() {
		// True only when errorFlg is false. Every error branch returns false and changes state
		// before returning.
		bool result = true;

		if(this.connector.errorFlg) {
			result = false;

			switch(this.connector.responseCode) {
			// The friend-limit errors report through the message dialog and return to WAIT.
			case ConnectObject.ResponseCode.ERROR_OVER_FRIEND_NUM:
				result = false;
				this.message = "友達の数が限界数を\n超えています。";
				this.msgNextState = State.WAIT;
				ChangeState(State.MESSAGE_DIALOG);
				break;
			case ConnectObject.ResponseCode.ERROR_OVER_TARGET_FRIEND_NUM:
				result = false;
				this.message = "対象プレイヤーの\n友達の数が限界数を\n超えています。";
				this.msgNextState = State.WAIT;
				ChangeState(State.MESSAGE_DIALOG);
				break;
			case ConnectObject.ResponseCode.ERROR_FORCE_UPDATE:
				result = false;
				ChangeState(State.ERROR_CONNECT_VERSION_UP);
				break;
			case ConnectObject.ResponseCode.ERROR_MAINTENANCE:
				result = false;
				ChangeState(State.ERROR_CONNECT_MAINTENANCE);
				break;
			case ConnectObject.ResponseCode.ERROR_BAN_ACCOUNT_COMMON:
			case ConnectObject.ResponseCode.ERROR_BAN_ACCOUNT_ICON:
			case ConnectObject.ResponseCode.ERROR_BAN_ACCOUNT_NAME:
				result = false;
				ChangeState(State.ERROR_CONNECT_BAN);
				break;
			case ConnectObject.ResponseCode.ERROR_COMMON:
				result = false;
				this.message = "エラーが発生しました。";
				this.msgNextState = State.WAIT;
				ChangeState(State.MESSAGE_DIALOG);
				break;
			default:
				// Unknown codes go to ERROR_CONNECT_COMMON, which sets its own message and next
				// state.
				result = false;
				this.message = "エラーが発生しました。";
				ChangeState(State.ERROR_CONNECT_COMMON);
				break;
			}
		}

		return result;
	}

	// 操作可否の設定
	private void SetHitEnable(bool enabled) {
		// 戻るボタン
		this.backButtom.SetClickActionEnable(enabled);
		// スクロールビューワー
		this.scrollViewer.SetClickActionEnable(enabled);
	}

	//フェード処理 アルファ値　、フェード時間
	public static IEnumerator Fade(float alpha,float time){
		// NGUI
		if(nguiFade == null) {
			yield break;
		}
		nguiFade.Fade(alpha, time, 0.0f);

		yield return new WaitForSeconds(time);
	}
}
