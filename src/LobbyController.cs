/*
 * Runs the online lobby screen as a state machine whose every transition goes through ChangeState:
 * EndState tears down the old state, then StartState starts the coroutine or action for the new
 * one. InitCorutine builds all UI on start-up and wires button and dialog callbacks, and those
 * callbacks are how the user moves between states. Once connected, the screen idles in WAIT; room
 * choices, round selection, the shop and purchases leave WAIT and come back to it on failure.
 * Successful joins or room creation load the game scene, and errors or the back button load the
 * title scene. Update watches for disconnects and common errors and refreshes the room list when
 * roomListUpdateFlg is set by list-update events or error recovery.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LobbyController : Photon.MonoBehaviour, LobbyEvent.LobbyEventListner {

	//===================================================================
	// ステート
	//===================================================================
	private enum State{
		/// <summary>
		/// Initial state; Awake enters it so StartState runs InitCorutine.
		/// </summary>
		INTI,
		CONNECT_LOBBY,
		CONNECT_LOBBY_SUCCESS,
		WAIT,
		SELECT_ROUND,
		CONNECT_SELECT_ROOM,
		CONNECT_ROUND_3_ROOM,
		CONNECT_ROUND_6_ROOM,
		CONNECT_ROUND_12_ROOM,
		CONNECT_JOIN_ROOM_SUCCESS,
		CONNECT_CREATE_ROOM,
		TO_TITLE,
		VIEW_SHOP,
		CONNECT_PURCHASE,
		ERROR_COMMON,
	}

	//===================================================================
	// ポインタ
	//===================================================================
	// フェードポインタ
	private static NGUIFadeObject nguiFade = null;


	//===================================================================
	// インスペクタアタッチ対象
	//===================================================================
	[SerializeField] private UIScrollView uiScrollView = null;
	/// <summary>
	/// Panel the tab bar is built under, beneath the scroll view.
	/// </summary>
	[SerializeField] private UIPanel uiPanelScrollViewUnder = null;
	[SerializeField] private UIPanel uiPanelCentor = null;
	[SerializeField] private UIPanel uiPanelBottom = null;
	[SerializeField] private UIPanel uiPanelTop = null;
	[SerializeField] private UIPanel uiPanelCentorOnNGUI = null;
	/// <summary>
	/// Background renderer whose sprite InitCorutine replaces with the shared title background.
	/// </summary>
	[SerializeField] private SpriteRenderer bgSp = null;

	//===================================================================
	// 内部変数
	//===================================================================
	// 現在のステータス
	private State state = State.INTI;

	// ルームリストビューア
	private LobbyRoomListViewer roomListViewer = null;

	// 接続中表示
	private NGUIConnectDialog connectDialog = null;

	// ルームリスト更新フラグ
	private bool roomListUpdateFlg = false;

	// 入室対象のルーム情報
	private RoomInfo targetJoinRoomInfo = null;

	//フェード
	private CommonNGUISprite dialogFadeSp = null;

	//切断表示
	private PhotonErrorDisconnectDialog errorDCDialog = null;

	// 確認ダイアログ
	private CommonNGUIDialog dialogMessage = null;

	//ヘッダー
	private UIHeader uiHeader = null;

	//フッター
	private UIFooter uiFooter = null;

	//ライフビューワ
	private NGUIHasLifeViewer lifeViewer = null;

	//タブ表示
	private LobbyTabViewer tabViewer = null;

	//指定ヶ月戦選択
	private CommonNGUISelectDialog selectDialog = null;

	//ルームなし表示
	private CommonNGUILabel noneRoomLabel = null;

	//ショップ
	private NGUIShopDialog shopDialog = null;

	// 接続する商品コード
	private string targetProductCode = string.Empty;

	// 戻るボタン
	private CommonNGUIButton buttonBack = null;

	// 作成ボタン
	private CommonNGUIButton buttonCreateRoom = null;

	// 選択したヶ月戦の部屋のみに入室するフラグ
	private bool selectRoundFlg = true;

	//TOPダイアログ
	private static readonly Dictionary<CommonNGUILabel.ParamType, object> TOP_DIALOG_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>() {
		{ CommonNGUILabel.ParamType.PIVOT		, UIWidget.Pivot.Center},
		{ CommonNGUILabel.ParamType.POS			, new Vector3(0, -230, 0)},
		{ CommonNGUILabel.ParamType.COLOR		, Color.white},
		{ CommonNGUILabel.ParamType.SIZE		, 32},
		{ CommonNGUILabel.ParamType.WIDTH		, 580},
		{ CommonNGUILabel.ParamType.HEIGHT		, 160},
		{ CommonNGUILabel.ParamType.DEPTH		, 1},
		{ CommonNGUILabel.ParamType.TEXT		, "全国のプレイヤーと\nオンラインで対戦します。\n対戦したい部屋を選択するか\n新しい部屋を作成してください。"},
	};

	//部屋無し表示
	private static readonly Dictionary<CommonNGUILabel.ParamType, object> NONE_ROOM_LABEL = new Dictionary<CommonNGUILabel.ParamType, object>() {
		{ CommonNGUILabel.ParamType.PIVOT		, UIWidget.Pivot.Center},
		{ CommonNGUILabel.ParamType.POS			, new Vector3(0, -90, 0)},
		{ CommonNGUILabel.ParamType.COLOR		, Color.white},
		{ CommonNGUILabel.ParamType.SIZE		, 32},
		{ CommonNGUILabel.ParamType.WIDTH		, 580},
		{ CommonNGUILabel.ParamType.HEIGHT		, 160},
		{ CommonNGUILabel.ParamType.DEPTH		, 1},
		{ CommonNGUILabel.ParamType.TEXT		, "対戦中の部屋がありません。\n新しい部屋を作成してください。"},
	};

	//===================================================================
	// Unity側イベント
	//===================================================================
	private static List<LobbyEvent.LobbyEventListner> _listnerList = null;
	/// <summary>
	/// Lazily creates the shared static listener list on first access, so callers never see null.
	/// </summary>
	public static List<LobbyEvent.LobbyEventListner> listnerList{
		get{
			if( _listnerList == null ){
				_listnerList = new List<LobbyEvent.LobbyEventListner>();
			}
			return _listnerList;
		}
	}

	// 初期化
	private void Awake() {
		//リスナーの作成
		listnerList.Clear();
		// Awake clears the list first, so after a scene reload only the newest controller receives
		// lobby events.
		listnerList.Add(this);

		ChangeState( State.INTI );
	}

	/// <summary>
	/// The checks run in a fixed order: the disconnect dialog, then the disconnect flag, then the
	/// common error log, then the room list refresh. An earlier check that returns blocks the later
	/// ones for that frame.
	/// </summary>
	private void Update() {
		//エラー切断ダイアログが開いていたら何もしない
		if( errorDCDialog.gameObject.activeSelf ){
			return;
		}

		//エラー切断されたらダイアログを開く
		if(RPCManager.instance.pcm.errorDisconnectFlg){
			// Starts the disconnect dialog when the connection manager flags an error disconnect;
			// the activeSelf guard above stops the rest of Update while that dialog is open.
			StartCoroutine(errorDCDialog.Show());
		}

		// エラーが発生したら何もしない
		if( state != State.ERROR_COMMON ){
			//共通エラーの確認
			if(MyBugReporterManager.instance.ExistErrorLog()){
	        	// Entered once on the first logged error; from then on the else branch returns
	        	// every frame, so no further list refreshes or state checks happen.
	        	ChangeState( State.ERROR_COMMON );
	        	return;
	        }
		}else{
			return;
		}

		// リスト更新
		switch (state) {
		// The list refreshes only while idle and no message dialog is open; the flag stays set
		// until then, so an update that arrives during a dialog is applied after it closes.
		case State.WAIT:
			if( roomListUpdateFlg ){
				if( !dialogMessage.gameObject.activeSelf ){
					roomListUpdateFlg = false;
					roomListViewer.SetRoomList();
					// Shows the no-rooms label exactly when the filtered list is empty.
					noneRoomLabel.gameObject.SetActive(roomListViewer.viewNum == 0);
				}
			}
			break;
		}
	}

	/// <summary>
	/// EndState runs while state still holds the old value, and StartState runs after the
	/// assignment and receives the previous value. Swapping these steps would make both act on the
	/// wrong state.
	/// </summary>
	private void ChangeState( State nextState ){
		EndState( nextState );
		State prevState = state;
		state = nextState;
		StartState( prevState );
	}

	private void EndState( State nextState ){
		switch (state) {
		case State.WAIT:
			// Disables the back, create and room-list clicks whenever WAIT is left, so a second
			// tap cannot start another transition during a connection or dialog.
			SetClickActionEnable(false);
			break;
		}
	}

	/// <summary>
	/// Maps each state to its entry action; joining an existing room and creating one both end in
	/// ToGame.
	/// </summary>
	private void StartState( State prevState ){
		switch (state) {
		case State.INTI:
			StartCoroutine(InitCorutine());
			break;
		case State.CONNECT_LOBBY:
			StartCoroutine(ConnectLobby());
			break;
		case State.CONNECT_LOBBY_SUCCESS:
			ConnectLobbySuccess();
			break;
		case State.WAIT:
			SetClickActionEnable(true);
			break;
		case State.SELECT_ROUND:
			StartCoroutine(selectDialog.Show());
			break;
		case State.CONNECT_SELECT_ROOM:
			StartCoroutine(ConnectJoinRoom());
			break;
		case State.CONNECT_ROUND_3_ROOM:
			StartCoroutine(ConnectRandomRoom(Constants.RoundType.ROUND_3));
			break;
		case State.CONNECT_ROUND_6_ROOM:
			StartCoroutine(ConnectRandomRoom(Constants.RoundType.ROUND_6));
			break;
		case State.CONNECT_ROUND_12_ROOM:
			StartCoroutine(ConnectRandomRoom(Constants.RoundType.ROUND_12));
			break;
		case State.CONNECT_JOIN_ROOM_SUCCESS:
			StartCoroutine(ToGame());
			break;
		case State.CONNECT_CREATE_ROOM:
			StartCoroutine(ToGame());
			break;
		case State.TO_TITLE:
			StartCoroutine(ToTitle());
			break;
		case State.VIEW_SHOP:
			StartCoroutine(ViewShop());
			break;
		case State.CONNECT_PURCHASE:
			StartCoroutine(ConnectPurchase());
			break;
		case State.ERROR_COMMON:
			StartCoroutine(StartErrorCommon());
			break;
		}
	}

	//===================================================================
	// コルーチン
	// yieldに硬直させたい処理
	//===================================================================
	// 初期化
	private IEnumerator InitCorutine(){

		//フェード作成
		nguiFade = NGUIFadeObject.CreateObject(uiPanelCentorOnNGUI.gameObject, true);
		// The full-screen fade starts opaque, and the end of InitCorutine fades it out once the UI
		// is built.
		nguiFade.SetAlpha(1f);
		nguiFade.SetDepth(1000);

		//フェード作成
		dialogFadeSp = CommonNGUISprite.CreateObject(uiPanelCentor.gameObject, true);
		dialogFadeSp.Init("UI","fade");
		dialogFadeSp.SetSpriteType(UISprite.Type.Sliced);
		dialogFadeSp.SetImageSize(UIRoot.Width, UIRoot.Height);
		dialogFadeSp.SetColor(Color.clear);
		dialogFadeSp.SetDepth(99);

		//切断表示作成
		errorDCDialog = PhotonErrorDisconnectDialog.CreateObject(uiPanelCentorOnNGUI.gameObject);
		// When the disconnect dialog is confirmed, the screen fades to black and the BGM stops.
		errorDCDialog.Init( () => {
			StartCoroutine(Fade(1f, 0.5f));
			SoundManager.instance.StopBgm(0.3f);
		});
		errorDCDialog.SetDepth(900);

		//音楽開始
		SoundManager.instance.PlayBgm(SoundManager.BgmType.OTHER, 0.7500f);

		// The saved lobby tab is read back as an int and cast to the tab enum.
		LobbyTabViewer.TabType tabType = (LobbyTabViewer.TabType)(int)OptionData.instance.GetOptionParam(OptionData.OptionType.ONLINE_LOBBY_TAB);

		object tmp = OptionData.instance.GetOptionParam(OptionData.OptionType.SELECT_ROUND_IN_ROOM_FLG);
		// A missing option counts as true, so by default only rooms of the chosen round length are
		// tried.
		selectRoundFlg = (tmp == null) || (bool)tmp;

		//接続中ダイアログ
		connectDialog = NGUIConnectDialog.CreateObject(uiPanelCentor.gameObject);
		connectDialog.Init();
		connectDialog.transform.localPosition = Vector3.down * 90;
		connectDialog.SetDepth(100);

		//ルームビューアの作成
		roomListViewer = LobbyRoomListViewer.CreateObject(uiScrollView.gameObject);
		roomListViewer.Init(uiScrollView);
		roomListViewer.SetTabType(tabType);

		//メッセージダイアログ
		dialogMessage = CommonNGUIDialog.CreateObject(uiPanelCentor.gameObject, false);
		dialogMessage.Init(true, 0.8f);
		dialogMessage.SetHitSize(UIRoot.Width, UIRoot.Height);
		dialogMessage.transform.localPosition = Vector3.down * 80;
		dialogMessage.SetDepth(100);

		//ヘッダー作成
		uiHeader = UIHeader.CreateObject(uiPanelTop.gameObject);
		uiHeader.Init(UIHeader.CaptionType.LOBBY);

		//フッター作成
		uiFooter = UIFooter.CreateObject(uiPanelBottom.gameObject);
		uiFooter.Init();
		uiFooter.viewList = new List<string>(){
			"部屋がない場合は「作成」ボタンから部屋を作成してください。",
			"リスト上部のタブで指定ヶ月戦のみを表示するフィルタリングが出来ます。",
		};

		//TOPダイアログ作成
		CommonNGUISprite topDialogSp = CommonNGUISprite.CreateObject(uiPanelTop.gameObject, true);
		topDialogSp.Init("UI","dialog");
		topDialogSp.SetSpriteType(UISprite.Type.Sliced);
		topDialogSp.SetImageSize(600, 180);
		topDialogSp.transform.localPosition = new Vector3(0, -230, 0);
		topDialogSp.SetDepth(0);

		//TOPダイアログ作成
		CommonNGUILabel topDialogLabel = CommonNGUILabel.CreateObject(uiPanelTop.gameObject, true);
		topDialogLabel.SetParam( TOP_DIALOG_LABEL_PARAM );

		//ライフ作成
		int lifeNum = UserData.instance.userTicketData.hasTicketNum;
		int lifeMax = GlobalData.instance.serverConstantsData.ticketRecoveryMax;
		lifeViewer = NGUIHasLifeViewer.CreateObject(uiPanelTop.gameObject, true);
		lifeViewer.Init(lifeNum, lifeMax);
		lifeViewer.SetDepth(5);
		lifeViewer.transform.localPosition = new Vector3(240, -145, 0);

		//タブビューア
		tabViewer = LobbyTabViewer.CreateObject(uiPanelScrollViewUnder.gameObject);
		// Tab changes re-filter the room list, update the no-rooms label and save the tab so the
		// next visit opens on it.
		tabViewer.Init(tabType, (LobbyTabViewer.TabType newTabType)=>{
			SoundManager.instance.PlaySe(SoundManager.SeType.SELECT, 1f, 0f, true);
			roomListViewer.SetTabType(newTabType);
			noneRoomLabel.gameObject.SetActive(roomListViewer.viewNum == 0);

			// タブ選択を保存
			OptionData.instance.SetOptionParam(OptionData.OptionType.ONLINE_LOBBY_TAB, newTabType);
		});

		// 連勝情報の取得
		Dictionary<int, UserRecordChainWinData> dicUserRecordChainWinData = UserData.instance.userInfo.dicUserRecordChainWinData;
		UIAtlas selectAtlas = HanafudaUtil.LoadResourceAtlas("UI");

		// Each round's label text shows that round's life cost from the server constants.
		string round3Msg = string.Format("3ヶ月戦はライフを{0}つ消費します", GlobalData.instance.serverConstantsData.ticketUsedNumType1);
		string round6Msg = string.Format("6ヶ月戦はライフを{0}つ消費します", GlobalData.instance.serverConstantsData.ticketUsedNumType2);
		string round12Msg = string.Format("12ヶ月戦はライフを{0}つ消費します", GlobalData.instance.serverConstantsData.ticketUsedNumType3);

		// A win streak is appended only when the count for that round's key is above 1; the count
		// goes through Util.CapValue with 999. With 5 wins on the 3-round key, a line with 5
		// follows the 3-round cost message.
		if(dicUserRecordChainWinData != null){
			int dicKey = Constants.CONNECT_SEND_ROUND_TYPE[Constants.GameMode.ONLINE][Constants.RoundType.ROUND_3];
			if(dicUserRecordChainWinData.ContainsKey(dicKey)){
				if(dicUserRecordChainWinData[dicKey].chainWinNum > 1){
					round3Msg += "\n現在" + Util.CapValue(dicUserRecordChainWinData[dicKey].chainWinNum, 999) + "連勝中です";
				}
			}
			dicKey = Constants.CONNECT_SEND_ROUND_TYPE[Constants.GameMode.ONLINE][Constants.RoundType.ROUND_6];
			if(dicUserRecordChainWinData.ContainsKey(dicKey)){
				if(dicUserRecordChainWinData[dicKey].chainWinNum > 1){
					round6Msg += "\n現在" + Util.CapValue(dicUserRecordChainWinData[dicKey].chainWinNum, 999) + "連勝中です";
				}
			}
			dicKey = Constants.CONNECT_SEND_ROUND_TYPE[Constants.GameMode.ONLINE][Constants.RoundType.ROUND_12];
			if(dicUserRecordChainWinData.ContainsKey(dicKey)){
				if(dicUserRecordChainWinData[dicKey].chainWinNum > 1){
					round12Msg += "\n現在" + Util.CapValue(dicUserRecordChainWinData[dicKey].chainWinNum, 999) + "連勝中です";
				}
			}
		}

		//指定ヶ月戦選択
		List<CommonNGUISelectDialog.SelectData> selectList = new List<CommonNGUISelectDialog.SelectData>(){
			new CommonNGUISelectDialog.SelectData("icon_serectmonth_3", round3Msg, string.Empty),
			new CommonNGUISelectDialog.SelectData("icon_serectmonth_6", round6Msg, string.Empty),
			new CommonNGUISelectDialog.SelectData("icon_serectmonth_12", round12Msg, string.Empty),

		};
		selectDialog = CommonNGUISelectDialog.CreateObject(uiPanelCentor.gameObject, false);
		selectDialog.Init();
		// Confirm callback: index 0 picks 3 rounds, 1 picks 6, and any other index picks 12, each
		// with its own life cost.
		selectDialog.SetSelectList(selectAtlas, selectList, "text_modeselect", () => {
			int index = selectDialog.GetIndex();
			int useLife = 0;
			State nextState = State.WAIT;

			switch(index){
			case 0:
				useLife = GlobalData.instance.serverConstantsData.ticketUsedNumType1;
				nextState = State.CONNECT_ROUND_3_ROOM;
				break;
			case 1:
				useLife = GlobalData.instance.serverConstantsData.ticketUsedNumType2;
				nextState = State.CONNECT_ROUND_6_ROOM;
				break;
			default:
				useLife = GlobalData.instance.serverConstantsData.ticketUsedNumType3;
				nextState = State.CONNECT_ROUND_12_ROOM;
				break;
			}

			// If lives fall short, the gap is shown and the flow moves to the shop instead of
			// connecting. Holding 1 life with a cost of 3 gives msgLife = 2.
			if( UserData.instance.userTicketData.hasTicketNum < useLife ){
				int msgLife = useLife - UserData.instance.userTicketData.hasTicketNum;
				StartCoroutine(selectDialog.Hide());
				dialogFadeSp.Fade(0.75f, 0.3f);
				StartCoroutine(dialogMessage.ShowCoroutine(0.3f, "ライフが" + msgLife + "個不足しています。", () => {
					StartCoroutine(dialogMessage.HideCoroutine(0.3f, () => {
						ChangeState(State.VIEW_SHOP);
					}));
				}));
				return;
			}

			// HideSelectRound waits until the dialog is fully hidden before changing state, both
			// on confirm and on cancel.
			StartCoroutine(HideSelectRound(nextState));
		},() => {
			StartCoroutine(HideSelectRound(State.WAIT));
		});
		selectDialog.SetEffect("UIAdd", "icon_serectmonth_bright");
		selectDialog.SetDepth(100);

		//ルームなしビューア
		noneRoomLabel = CommonNGUILabel.CreateObject(uiPanelCentor.gameObject, false);
		noneRoomLabel.SetParam( NONE_ROOM_LABEL );

		//ショップ
		shopDialog = NGUIShopDialog.CreateObject(uiPanelCentor.gameObject, true);
		// Buying stores the product code, which ConnectPurchase reads, before entering
		// CONNECT_PURCHASE. Closing the shop undims and returns to WAIT.
		shopDialog.Init((string productCode)=>{
			targetProductCode = productCode;
			StartCoroutine(shopDialog.Hide(0.3f));
			ChangeState(State.CONNECT_PURCHASE);
		}, ()=>{
			dialogFadeSp.Fade(0f, 0.3f);
			StartCoroutine(shopDialog.Hide(0.3f));
			ChangeState(State.WAIT);
		}, 0.8f);
		shopDialog.SetDepth(100);

		// 戻るボタン
		buttonBack = CommonNGUIButton.CreateObject(uiPanelBottom.gameObject, true);
		buttonBack.SetLabel(CommonNGUIButton.ImageIndex.MODORU);
		buttonBack.SetSeType( SoundManager.SeType.CANCEL );
		buttonBack.transform.localPosition = new Vector3( -150, 110, 0);
		buttonBack.transform.transform.localScale = Vector3.one * 1.0f;
		buttonBack.SetBgImage(CommonNGUIButton.BgIndex.BG_1);
		// Back leads to TO_TITLE, which leaves the lobby and loads the title scene.
		buttonBack.SetClickAction( () => {
			ChangeState( State.TO_TITLE );
		});

		// 作成ボタン
		buttonCreateRoom = CommonNGUIButton.CreateObject(uiPanelBottom.gameObject, true);
		buttonCreateRoom.SetLabel(CommonNGUIButton.ImageIndex.SAKUSEI);
		buttonCreateRoom.SetSeType( SoundManager.SeType.SELECT );
		buttonCreateRoom.transform.localPosition = new Vector3( 150, 110, 0);
		buttonCreateRoom.transform.transform.localScale = Vector3.one * 1.0f;
		buttonCreateRoom.SetBgImage(CommonNGUIButton.BgIndex.BG_1);
		// The create button opens round selection; a room is only created after random joins for
		// that round fail.
		buttonCreateRoom.SetClickAction( () => {
			ChangeState( State.SELECT_ROUND );
		});

		// Clicks stay off until the lobby connection succeeds and WAIT turns them on.
		SetClickActionEnable(false);

		//背景切替
		bgSp.sprite = GlobalData.instance.titleBgSp;

		//カスタムプロパティーの送信
		ExitGames.Client.Photon.Hashtable customPlayerProperties = GamePlayerData.CreateCustomPlayerProperties();
		// Player custom properties are set before the lobby connection starts.
		PhotonNetwork.player.SetCustomProperties(customPlayerProperties);

		// Waits for the opening fade-out to finish before connecting.
		yield return StartCoroutine(Fade(0f, 0.5f));
		ChangeState( State.CONNECT_LOBBY );
	}

	/// <summary>
	/// Each control is null-checked so this can run before InitCorutine has created them.
	/// </summary>
	private void SetClickActionEnable(bool enable){
		if(buttonBack != null){
			buttonBack.SetClickActionEnable(enable);
		}
		if(buttonCreateRoom != null){
			buttonCreateRoom.SetClickActionEnable(enable);
		}
		if(roomListViewer != null){
			roomListViewer.SetClickActionEnable(enable);
		}
	}

	// ロビー接続開始
	private IEnumerator ConnectLobby(){
		// Dims the screen and shows the connecting dialog while the lobby connection runs.
		dialogFadeSp.Fade(0.75f, 0.3f);
		// 接続中ダイアログ表示
		StartCoroutine(connectDialog.Show());

		// ロビー接続開始
		PhotonConnectManager.ConnectResultType resultType = PhotonConnectManager.ConnectResultType.ERROR_COMMON;
		PhotonConnectManager pcm = RPCManager.instance.pcm;
		string lobbyName = Constants.PHOTON_LOBBY_NAME[Constants.GameMode.ONLINE];
		// resultType starts as ERROR_COMMON and is overwritten only if the callback reports a
		// result.
		yield return StartCoroutine(pcm.ConnectLobby(lobbyName, (PhotonConnectManager.ConnectResultType obj)=>{
			resultType = obj;
		}));

		// 接続中ダイアログ非表示
		yield return StartCoroutine(connectDialog.Hide());

		// Success moves on to WAIT through CONNECT_LOBBY_SUCCESS; both error cases show a message
		// and then go to the title.
		switch (resultType) {
		case PhotonConnectManager.ConnectResultType.SUCCESS:
			// 次へ
			dialogFadeSp.Fade(0f, 0.3f);
			ChangeState(State.CONNECT_LOBBY_SUCCESS);
			break;
		case PhotonConnectManager.ConnectResultType.ERROR_MAX_CCU_REACHED:
			// エラー表示
			StartCoroutine(dialogMessage.ShowCoroutine(0.3f, "現在サーバーが混み合っています\n時間をおいて接続してください。\nタイトルに戻ります。", () => {
				StartCoroutine(dialogMessage.HideCoroutine(0.3f, () => {
					ChangeState(State.TO_TITLE);
				}));
			}));
			break;
		case PhotonConnectManager.ConnectResultType.ERROR_COMMON:
			// エラー表示
			StartCoroutine(dialogMessage.ShowCoroutine(0.3f, "エラーが発生しました。\nタイトルに戻ります。", () => {
				StartCoroutine(dialogMessage.HideCoroutine(0.3f, () => {
					ChangeState(State.TO_TITLE);
				}));
			}));
			break;
		}
	}

	// ロビー接続後
	private void ConnectLobbySuccess(){
		// Setting the flag makes Update load the room list on the first WAIT frame.
		roomListUpdateFlg = true;
		ChangeState(State.WAIT);
	}

	/// <summary>
	/// Used by both select-dialog callbacks, so the next state starts only after the dialog's hide
	/// finishes.
	/// </summary>
	private IEnumerator HideSelectRound(State nextState){
		yield return StartCoroutine(selectDialog.Hide());
		ChangeState(nextState);
	}

	// 選択したルームへの入室開始
	private IEnumerator ConnectJoinRoom(int retryCnt = 3){
		// Dims the screen and shows the connecting dialog; retries repeat this because each one
		// re-enters the coroutine.
		dialogFadeSp.Fade(0.75f, 0.3f);
		// 接続中ダイアログ表示
		StartCoroutine(connectDialog.Show());

		// 入室開始
		PhotonConnectManager.ConnectResultType resultType = PhotonConnectManager.ConnectResultType.ERROR_COMMON;
		PhotonConnectManager pcm = RPCManager.instance.pcm;
		// With no target room, no join is attempted and resultType stays ERROR_COMMON, which leads
		// into the retry path.
		if(targetJoinRoomInfo != null){
			yield return StartCoroutine(pcm.JoinRoom(targetJoinRoomInfo.name, (PhotonConnectManager.ConnectResultType obj)=>{
				resultType = obj;
			}));
		}

		// 接続中ダイアログ非表示
		yield return StartCoroutine(connectDialog.Hide());

		switch (resultType) {
		case PhotonConnectManager.ConnectResultType.SUCCESS:
			//入室完了まで待つ
			while(pcm.state != PhotonConnectManager.State.IN_ROOM){
				yield return new WaitForSeconds(0.1f);
			}
			// フェードアウト
			dialogFadeSp.Fade(0.75f, 0.3f);
			// 次へ
			ChangeState(State.CONNECT_JOIN_ROOM_SUCCESS);
			break;
		case PhotonConnectManager.ConnectResultType.ERROR_MAX_CCU_REACHED:
			// エラー表示
			StartCoroutine(dialogMessage.ShowCoroutine(0.3f, "現在サーバーが混み合っています\n時間をおいて接続してください。", () => {
				// Marks the list for refresh; Update applies it after the message dialog has
				// closed.
				roomListUpdateFlg = true;
				StartCoroutine(dialogMessage.HideCoroutine(0.3f, () => {
					dialogFadeSp.Fade(0f, 0.3f);
					ChangeState(State.WAIT);
				}));
			}));
			break;
		case PhotonConnectManager.ConnectResultType.ERROR_COMMON:
			// Each failure retries after 0.5 s with one fewer retry. Starting from 3 gives up to
			// four join attempts before the error message.
			if( retryCnt > 0 ){
				// リトライ
				yield return new WaitForSeconds(0.5f);
				StartCoroutine(ConnectJoinRoom( retryCnt - 1));
			} else {
				// エラー表示
				StartCoroutine(dialogMessage.ShowCoroutine(0.3f, "エラーが発生しました。", () => {
					roomListUpdateFlg = true;
					StartCoroutine(dialogMessage.HideCoroutine(0.3f, () => {
						dialogFadeSp.Fade(0f, 0.3f);
						ChangeState(State.WAIT);
					}));
				}));
			}
			break;
		}
	}

	// ランダム入室開始
	private IEnumerator ConnectRandomRoom(Constants.RoundType rundType){
		// Starts a random join in which the selected and target round types are the same, with 3
		// retries.
		yield return StartCoroutine(ConnectRandomRoom(rundType, rundType, 3));
	}

	private IEnumerator ConnectRandomRoom(Constants.RoundType selectRoundType, Constants.RoundType targetRoundType, int retryCnt = 3){
		// Retries call this again with the dialog still visible, so the dim and show steps run
		// only the first time.
		if( !connectDialog.gameObject.activeSelf ){
			dialogFadeSp.Fade(0.75f, 0.3f);
			// 接続中ダイアログ表示
			StartCoroutine(connectDialog.Show());
		}

		// 入室開始
		PhotonConnectManager.ConnectResultType resultType = PhotonConnectManager.ConnectResultType.ERROR_COMMON;
		PhotonConnectManager pcm = RPCManager.instance.pcm;
		// Room properties come from targetRoundType, which can differ from the user's choice after
		// a fallback step.
		ExitGames.Client.Photon.Hashtable cp = PhotonGameManager.CreateCustomRoomProperties(targetRoundType);
		RoomOptions options = PhotonConnectManager.CreateRoomOption(cp , 2);
		yield return StartCoroutine(pcm.JoinRandomRoom(options, (PhotonConnectManager.ConnectResultType obj)=>{
			resultType = obj;
		}));

		switch (resultType) {
		case PhotonConnectManager.ConnectResultType.SUCCESS:
			//入室完了まで待つ
			while(pcm.state != PhotonConnectManager.State.IN_ROOM){
				yield return new WaitForSeconds(0.1f);
			}
			// ダイアログ非表示
			yield return StartCoroutine(connectDialog.Hide());
			// When the joined round differs from the selected one, the user is told which round
			// length the room has before the game starts.
			if( selectRoundType != targetRoundType ){
				StartCoroutine(dialogMessage.ShowCoroutine(0.3f, "該当する部屋がなかったため\n" + Constants.ROUND_NAME[targetRoundType] + "の部屋に入りました。", () => {
					StartCoroutine(dialogMessage.HideCoroutine(0.3f, () => {
						ChangeState(State.CONNECT_JOIN_ROOM_SUCCESS);
					}));
				}));
			} else {
				ChangeState(State.CONNECT_JOIN_ROOM_SUCCESS);
			}
			break;
		case PhotonConnectManager.ConnectResultType.ERROR_MAX_CCU_REACHED:
			// ダイアログ非表示
			yield return StartCoroutine(connectDialog.Hide());
			// エラー表示
			StartCoroutine(dialogMessage.ShowCoroutine(0.3f, "現在サーバーが混み合っています\n時間をおいて接続してください。", () => {
				// Marks the list for refresh, then undims and returns to WAIT once the message is
				// dismissed.
				roomListUpdateFlg = true;
				StartCoroutine(dialogMessage.HideCoroutine(0.3f, () => {
					dialogFadeSp.Fade(0f, 0.3f);
					ChangeState(State.WAIT);
				}));
			}));
			break;
		case PhotonConnectManager.ConnectResultType.ERROR_COMMON:
			// ダイアログ非表示
			yield return StartCoroutine(connectDialog.Hide());
			// エラー表示
			StartCoroutine(dialogMessage.ShowCoroutine(0.3f, "エラーが発生しました。", () => {
				roomListUpdateFlg = true;
				StartCoroutine(dialogMessage.HideCoroutine(0.3f, () => {
					dialogFadeSp.Fade(0f, 0.3f);
					ChangeState(State.WAIT);
				}));
			}));
			break;
		// With selectRoundFlg on, each failure retries the selected type and uses up one retry: 3,
		// 2, 1, 0, then a room is created. With it off, the target steps one enum value down
		// toward ROUND_3 without using a retry; at ROUND_3 it resets to the selected type and uses
		// one.
		case PhotonConnectManager.ConnectResultType.RANDOM_JOIN_FAILED:
			if( retryCnt > 0 ){
				yield return new WaitForSeconds(0.25f);
				if( selectRoundFlg ){
					targetRoundType = selectRoundType;
					// リトライ
					StartCoroutine(ConnectRandomRoom(selectRoundType, targetRoundType, retryCnt - 1));
				} else {
					if( targetRoundType > Constants.RoundType.ROUND_3 ){
						targetRoundType --;
						// リトライ
						StartCoroutine(ConnectRandomRoom(selectRoundType, targetRoundType, retryCnt));
					} else {
						targetRoundType = selectRoundType;
						// リトライ
						StartCoroutine(ConnectRandomRoom(selectRoundType, targetRoundType, retryCnt - 1));
					}
				}
			} else {
				// Once retries are used up, a room for the originally selected round is created.
				StartCoroutine(ConnectCreateRoom(selectRoundType));
			}
			break;
		// Other result values take no action here.
		default:
			break;
		}
	}

	// 部屋の作成
	private IEnumerator ConnectCreateRoom(Constants.RoundType rundType){
		// Reached from a random join with the connecting dialog usually still shown, so the dim
		// and show steps are skipped then.
		if( !connectDialog.gameObject.activeSelf ){
			dialogFadeSp.Fade(0.75f, 0.3f);
			// 接続中ダイアログ表示
			StartCoroutine(connectDialog.Show());
		}

		// 作成開始
		PhotonConnectManager.ConnectResultType resultType = PhotonConnectManager.ConnectResultType.ERROR_COMMON;
		PhotonConnectManager pcm = RPCManager.instance.pcm;
		ExitGames.Client.Photon.Hashtable cp = PhotonGameManager.CreateCustomRoomProperties(rundType);
		// The user's id is stored in the room properties along with the round type.
		PhotonGameManager.SetUserIdPropertie(cp, UserData.instance.userInfo.userId);
		RoomOptions options = PhotonConnectManager.CreateRoomOption(cp , 2);
		yield return StartCoroutine(pcm.CreateRoom(null, options, (PhotonConnectManager.ConnectResultType obj)=>{
			resultType = obj;
		}));

		switch (resultType) {
		case PhotonConnectManager.ConnectResultType.SUCCESS:
			//入室完了まで待つ
			while(pcm.state != PhotonConnectManager.State.IN_ROOM){
				yield return new WaitForSeconds(0.1f);
			}
			// ダイアログ非表示
			yield return StartCoroutine(connectDialog.Hide());
			// CONNECT_CREATE_ROOM starts ToGame, the same path as a join.
			ChangeState(State.CONNECT_CREATE_ROOM);
			break;
		case PhotonConnectManager.ConnectResultType.ERROR_MAX_CCU_REACHED:
			// ダイアログ非表示
			yield return StartCoroutine(connectDialog.Hide());
			// エラー表示
			StartCoroutine(dialogMessage.ShowCoroutine(0.3f, "現在サーバーが混み合っています\n時間をおいて接続してください。", () => {
				StartCoroutine(dialogMessage.HideCoroutine(0.3f, () => {
					dialogFadeSp.Fade(0f, 0.3f);
					ChangeState(State.WAIT);
				}));
			}));
			break;
		case PhotonConnectManager.ConnectResultType.ERROR_COMMON:
			// ダイアログ非表示
			yield return StartCoroutine(connectDialog.Hide());
			// エラー表示
			StartCoroutine(dialogMessage.ShowCoroutine(0.3f, "部屋の作成に失敗しました。", () => {
				StartCoroutine(dialogMessage.HideCoroutine(0.3f, () => {
					dialogFadeSp.Fade(0f, 0.3f);
					ChangeState(State.WAIT);
				}));
			}));
			break;
		}
	}

	// ゲームへ
	private IEnumerator ToGame(){
		// The game mode is set before the scene loads so the game scene runs in online mode.
		GlobalData.instance.gameMode = Constants.GameMode.ONLINE;
		yield return StartCoroutine(Fade(1f, 0.5f));
		// Clears the static fade reference before loading, so a later Fade call does nothing
		// instead of using this scene's overlay.
		nguiFade = null;
		TransitonController.LoadLevel( "Game", false, 0 );
	}

	// タイトルへ
	private IEnumerator ToTitle(){
		// ロビーにいたら抜ける
		if(PhotonNetwork.insideLobby){
			PhotonConnectManager pcm = RPCManager.instance.pcm;
			yield return StartCoroutine(pcm.DisconnectCoroutine(null));
		}

		SoundManager.instance.StopBgm(0.3f);
		yield return StartCoroutine(Fade(1f, 0.5f));
		nguiFade = null;
		TransitonController.LoadLevel( "Title", false, 0 );
	}

	// ショップ表示
	private IEnumerator ViewShop(){
		// Only shows the shop; its buy and close callbacks drive the next state.
		yield return StartCoroutine(shopDialog.Show(0.3f));
	}

	// 課金処理
	private IEnumerator ConnectPurchase(){
		// An empty code or one missing from the server shop data shows an error and returns to
		// WAIT without a purchase.
		if( string.IsNullOrEmpty(targetProductCode) || !GlobalData.instance.dicServerShopData.ContainsKey(targetProductCode) ){

			// エラー表示
			StartCoroutine(dialogMessage.ShowCoroutine(0.3f, "エラーが発生しました。", () => {
				StartCoroutine(dialogMessage.HideCoroutine(0.3f, () => {
					dialogFadeSp.Fade(0f, 0.3f);
					ChangeState(State.WAIT);
				}));
			}));
			yield break;
		}

		ServerShopData shopData = GlobalData.instance.dicServerShopData[targetProductCode];
		InAppPurchaseManager.instance.ConnectPurchase(shopData);

		// Polls once per frame until the purchase manager stops connecting, then shows its success
		// or error message.
		while( InAppPurchaseManager.instance.connecting ){
			yield return null;
		}

		if( !InAppPurchaseManager.instance.errorFlg ){
			// 成功
			StartCoroutine(dialogMessage.ShowCoroutine(0.3f, InAppPurchaseManager.instance.successMsg, () => {
				StartCoroutine(dialogMessage.HideCoroutine(0.3f, () => {
					dialogFadeSp.Fade(0f, 0.3f);
					ChangeState(State.WAIT);
				}));
			}));
		} else {
			StartCoroutine(dialogMessage.ShowCoroutine(0.3f, InAppPurchaseManager.instance.errorMsg, () => {
				StartCoroutine(dialogMessage.HideCoroutine(0.3f, () => {
					dialogFadeSp.Fade(0f, 0.3f);
					ChangeState(State.WAIT);
				}));
			}));
		}
	}

	// エラー表示
	private IEnumerator StartErrorCommon(){

		// Raises the message dialog above the depth-100 dialogs that share its panel, so the error
		// stays on top.
		dialogMessage.SetDepth(999);
		dialogFadeSp.Fade(0.75f, 0.3f);

		string msg = "エラーが発生しました。\nタイトルに戻ります。";

		// エラー表示
		yield return StartCoroutine(dialogMessage.ShowCoroutine(0.3f, msg, () => {
			StartCoroutine(dialogMessage.HideCoroutine(0.3f, () => {
				// Calls ToTitle directly instead of ChangeState, so the state stays ERROR_COMMON
				// and Update keeps returning early.
				StartCoroutine(ToTitle());
			}));
		}));
	}

	//===================================================================
	// インターフェースコールバック
	//===================================================================
	// ルーム入室
	public void OnJoinRoom(RoomInfo roomInfo){
		// Room taps count only while idle; in any other state they are just logged in debug
		// builds.
		if( state == State.WAIT ) {

			int useLife = 0;
			Constants.RoundType roundType = PhotonGameManager.GetRoundType(roomInfo);

			// A round type matching none of these cases leaves useLife at 0, so the life check
			// below passes.
			switch(roundType){
			case Constants.RoundType.ROUND_3:
				useLife = GlobalData.instance.serverConstantsData.ticketUsedNumType1;
				break;
			case Constants.RoundType.ROUND_6:
				useLife = GlobalData.instance.serverConstantsData.ticketUsedNumType2;
				break;
			case Constants.RoundType.ROUND_12:
				useLife = GlobalData.instance.serverConstantsData.ticketUsedNumType3;
				break;
			}

			// Too few lives shows the shortage, for example a cost of 2 with 0 held gives 2, and
			// then opens the shop.
			if( UserData.instance.userTicketData.hasTicketNum < useLife ){
				int msgLife = useLife - UserData.instance.userTicketData.hasTicketNum;
				dialogFadeSp.Fade(0.75f, 0.3f);
				// エラー表示
				StartCoroutine(dialogMessage.ShowCoroutine(0.3f, "ライフが" + msgLife + "個不足しています。", () => {
					StartCoroutine(dialogMessage.HideCoroutine(0.3f, () => {
						ChangeState(State.VIEW_SHOP);
					}));
				}));
				return;
			}

			// Stores the room for ConnectJoinRoom, which the state change starts.
			targetJoinRoomInfo = roomInfo;
			ChangeState(State.CONNECT_SELECT_ROOM);
		} else {
			if(Debug.isDebugBuild){
				Debug.Log("OnJoinRoom\u3000None Wait State:" + state);
			}
		}
	}

	// ルームリスト更新を受け取ったとき
	public void OnReceivedRoomListUpdate(){
		if(Debug.isDebugBuild){
			Debug.Log("LobbyController OnReceivedRoomListUpdate");
		}
		// Only sets the flag; Update refreshes the list later while in WAIT with no message dialog
		// open.
		roomListUpdateFlg = true;
	}

	//===================================================================
	// 静的メソッド
	//===================================================================
	// フェードコルーチン
	public static IEnumerator Fade(float alpha, float time){
		// Returns at once when there is no fade overlay, as after a scene transition cleared it.
		if(nguiFade == null){
			yield break;
		}
		nguiFade.Fade(alpha, time, 0f);
		// Waits the full fade time so callers that yield on Fade resume after the fade ends.
		yield return new WaitForSeconds(time);
	}

}
