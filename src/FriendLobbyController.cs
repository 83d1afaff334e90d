/*
 * Runs the lobby scene as one state machine over State, for two modes: choosing or creating a room
 * among registered friends, or meeting through a shared password. Awake registers this object as
 * the only lobby event listener and enters INIT. Each state change goes through ChangeState.
 * StartState usually starts a coroutine that waits for a dialog or a network call and then calls
 * ChangeState again. INIT builds the shared widgets and branches on GlobalData's game mode into
 * the LT_ (friend) or PW_ (password) path; both reach CONNECT_LOBBY and leave through
 * CONNECT_JOIN_ROOM or CONNECT_CREATE_ROOM and then TO_GAME. A shortage of lives leads to
 * VIEW_SHOP and CONNECT_PURCHASE, which return to purchaseNextState, and any logged error sends
 * Update to ERROR_COMMON.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Receives room events through OnJoinRoom and OnReceivedRoomListUpdate, and is reachable from
/// outside through the static listnerList that Awake fills.
/// </summary>
public class FriendLobbyController : MonoBehaviour, FriendLobbyEvent.FriendLobbyEventListner
{
    /// <summary>
    /// Shown in the top dialog label by InitPasswordCorutine when password mode starts.
    /// </summary>
    private const string TOP_MESSAGE_PW = "同じ合言葉を入力したプレイヤーが\nオンラインで対戦します。";
    /// <summary>
    /// Shown in the top dialog label by InitListCorutine, and set again by InitRoomListCorutine
    /// each time the room list is re-entered.
    /// </summary>
    private const string TOP_MESSAGE_LT = "友達登録を行った\nプレイヤー同士が対戦を行います。\n友達の部屋を選択するか\n新しい部屋を作成してください。";
    
    /// <summary>
    /// Duration in seconds for showing and hiding dialogs, for overlay fades and for the BGM
    /// fade-out; both mode branches and the purchase flow share it.
    /// </summary>
    private const float DIALOG_ANIMETION_TIME = 0.3f;
    /// <summary>
    /// Target alpha of the dark overlay dialogFadeSp while a dialog is up; fading it back to 0
    /// clears the overlay. InitCorutine also passes it as the second argument of PlayBgm.
    /// </summary>
    private const float DIALOG_FADE_ALPHA = 0.75f;
    
    //画面遷移時のフェード管理用
    private static NGUIFadeObject nguiFade = null;
    //ルーム管理系のイベントリスナー
    private static List<FriendLobbyEvent.FriendLobbyEventListner> _listnerList = null;
    /// <summary>
    /// Created on first access. Because the list is static it outlives this component, so Awake
    /// clears it before adding itself and leaves exactly one listener registered.
    /// </summary>
    public static List<FriendLobbyEvent.FriendLobbyEventListner> listnerList
    {
        get
        {
            if (_listnerList == null) { _listnerList = new List<FriendLobbyEvent.FriendLobbyEventListner>(); }
            return _listnerList;
        }
    }

    /// <summary>
    /// Inspector-assigned containers: each dialog, label and button built in this class is created
    /// under one of these panels or scroll views.
    /// </summary>
    [SerializeField]
    private UIScrollView uiScrollView = null;
    [SerializeField]
    private UIPanel uiPanelScrollViewUnder = null;
    [SerializeField]
    private UIScrollView uiScrollViewOnCenter = null;
    [SerializeField]
    private UIPanel uiPanelCenter = null;
    [SerializeField]
    private UIPanel uiPanelBottom = null;
    [SerializeField]
    private UIPanel uiPanelTop = null;
    /// <summary>
    /// Hosts the scene fade (depth 1000) and the disconnect dialog (depth 900), which InitCorutine
    /// places here rather than in the centre panel.
    /// </summary>
    [SerializeField]
    private UIPanel uiPanelCentorOnNGUI = null;

    /// <summary>
    /// Receives GlobalData's title background sprite during InitCorutine.
    /// </summary>
    [SerializeField]
    private SpriteRenderer bgSp = null;
    
    //CommonNGUILabel.ParamTypeに対応する値を入れたDictionary
    private static readonly Dictionary<CommonNGUILabel.ParamType, object> TOP_DIALOG_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>()
    {
        {CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Center},
        {CommonNGUILabel.ParamType.POS, new Vector3(0, -230, 0)},
        {CommonNGUILabel.ParamType.COLOR, Color.white},
        {CommonNGUILabel.ParamType.SIZE, 32},
        {CommonNGUILabel.ParamType.WIDTH, 580},
        {CommonNGUILabel.ParamType.HEIGHT, 160},
        {CommonNGUILabel.ParamType.DEPTH, 1},
    };

    /// <summary>
    /// Placed at y -80 in the centre panel and created inactive. Update and the tab callback switch
    /// it on only when the visible room count is zero.
    /// </summary>
    private static readonly Dictionary<CommonNGUILabel.ParamType, object> NONE_ROOM_LABEL = new Dictionary<CommonNGUILabel.ParamType, object>()
    {
        {CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Center},
        {CommonNGUILabel.ParamType.POS, new Vector3(0, -80, 0)},
        {CommonNGUILabel.ParamType.COLOR, Color.white},
        {CommonNGUILabel.ParamType.SIZE, 32},
        {CommonNGUILabel.ParamType.WIDTH, 580},
        {CommonNGUILabel.ParamType.HEIGHT, 160},
        {CommonNGUILabel.ParamType.DEPTH, 1},
        {CommonNGUILabel.ParamType.TEXT, "対戦中の友達の部屋がありません。\n新しい部屋を作成してください。"}
    };

    /// <summary>
    /// Entering a state runs its case in StartState, and leaving LT_WAIT is the only exit with work
    /// in EndState. LT_ values belong to friend mode, PW_ values to password mode, and CONNECT_
    /// values wrap network steps.
    /// </summary>
    private enum State
    {
        INIT = 0,

        LT_INIT,
        LT_INIT_ROOM,
        LT_WAIT,
        LT_SELECT_ROUND,
        LT_SELECT_FRIEND,

        PW_INIT,
        PW_INPUT,
        PW_CHECK_PASSWORD,
        PW_SELECT_ROUND,
        PW_JOIN_CONFIRM,

        CONNECT_FRIEND_LIST,
        CONNECT_LOBBY,
        CONNECT_JOIN_ROOM,
        CONNECT_CREATE_ROOM,

        VIEW_MESSAGE,

        TO_TITLE,

        TO_GAME,

        VIEW_SHOP,
        CONNECT_PURCHASE,
        ERROR_COMMON
    }
    /// <summary>
    /// Starts as INIT, so Awake's ChangeState(INIT) passes INIT as both the previous and the next
    /// state.
    /// </summary>
    private State state = State.INIT;

    //次に試合に入るルームの情報
    private RoomInfo targetRoomInfo = null;

    //入力されたパスワード
    private string password = string.Empty;
    //購入対象のショップコード
    private string targetProductCode = string.Empty;
    //ルーム入場時の購入をした時に次に遷移するステート
    private State purchaseNextState = State.INIT;
    
    //エラーログ検出時のエラーダイアログ
    private PhotonErrorDisconnectDialog errorDCDialog = null;
    //通信中表示
    private ConnectObject connector = null;
    /// <summary>
    /// Shown across the chain friend list, lobby, join and create. ConnectGetFriendList leaves it
    /// visible and ConnectLobby hides it, so the later steps check activeSelf before showing it
    /// again.
    /// </summary>
    private NGUIConnectDialog connectDialog = null;

    /// <summary>
    /// A single dialog shared by every message in the scene. StartErrorCommon raises its depth from
    /// 10 to 999, and nothing lowers it again.
    /// </summary>
    private CommonNGUIDialog messageDialog = null;
    /// <summary>
    /// Reused for both the "create this password room?" question and the join confirmation. Each
    /// use rebinds its two callbacks with SetTypeConfirmBack before showing it.
    /// </summary>
    private NGUIConfirmDialog confirmDialog = null;

    private UIHeader uiHeader = null;
    private UIFooter uiFooter = null;
    /// <summary>
    /// Built once in InitCorutine from the ticket count and the recovery maximum read at that
    /// moment.
    /// </summary>
    private NGUIHasLifeViewer lifeViewer = null;
    /// <summary>
    /// A 600x180 sliced frame at y -230, drawn at depth 0 under topDialogLabel, which has the same
    /// position and depth 1.
    /// </summary>
    private CommonNGUISprite topDialogSp = null;
    private CommonNGUILabel topDialogLabel = null;

    //期間(ヶ月戦）の選択ダイアログ
    private CommonNGUISelectDialog selectDialog = null;
    //ダイアログ表示時の背景のフェード用
    private CommonNGUISprite dialogFadeSp = null;

    /// <summary>
    /// Created active with depth 100, above the depth-10 dialogs in the centre panel. Its close
    /// callback returns to purchaseNextState.
    /// </summary>
    private NGUIShopDialog shopDialog = null;
    
    /// <summary>
    /// This field and buttonCreateRoom are created only by InitListCorutine, so password mode
    /// leaves them null and SetHitEnableLT checks them.
    /// </summary>
    private CommonNGUIButton buttonBack = null;
    private CommonNGUIButton buttonCreateRoom = null;

    //ルームリストを更新するかのフラグ
    private bool roomListUpdateFlg = false;

    //ルームリスト表示
    private FriendLobbyRoomListViewer roomListViewer = null;
    //タブ表示
    private FriendLobbyTabViewer tabViewer = null;
    //部屋を作る時の参加させる友達の選択ダイアログ
    private FriendLobbySelectFriendDialog selectFriendDialog = null;
    //友達の部屋がない時に表示するラベル（基本非表示）
    private CommonNGUILabel noneRoomLabel = null;

    //合言葉の入力ダイアログ
    private FriendLobbyPassInputDialog passInputDialog = null;
    
    //--------------------
    // プロセス周り
    //--------------------
    private void Awake()
    {
        // Clearing first drops any controller left in the static list by an earlier load of the
        // scene.
        listnerList.Clear();
        listnerList.Add(this);

        // EndState has no INIT case, so this only starts InitCorutine. That coroutine runs
        // synchronously up to its single yield and so switches into a mode branch during Awake.
        ChangeState(State.INIT);
    }

    private void Update()
    {
        // While the disconnect dialog is showing, every frame returns here, which also skips the
        // error-log check and the room list refresh.
        if (errorDCDialog.gameObject.activeSelf) { return; }

        //切断が起きたら切断エラーを表示して処理を終了する。
        if (RPCManager.instance.pcm.errorDisconnectFlg)
        {
            // Once the dialog object is active, the check at the top of Update ends each later
            // frame early.
            StartCoroutine(errorDCDialog.Show());
        }

        // An error log moves the controller to ERROR_COMMON once. After that the else branch
        // returns every frame, so the state is never re-entered or left from here.
        if (state != State.ERROR_COMMON)
        {
            if (MyBugReporterManager.instance.ExistErrorLog())
            {
                ChangeState(State.ERROR_COMMON);
                return;
            }
        }
        else
        {
            return;
        }

        switch (state)
        {
            case State.LT_WAIT:
                // Room list updates that arrive in other states only set the flag, and the refresh
                // waits until LT_WAIT with no message dialog on screen. One rebuild covers any
                // number of updates received meanwhile.
                if (roomListUpdateFlg && !messageDialog.gameObject.activeSelf)
                {
                    roomListUpdateFlg = false;
                    // SetRoomList returns how many rooms it shows; 0 reveals the "no friend rooms"
                    // label and any other count hides it.
                    int num = roomListViewer.SetRoomList();

                    noneRoomLabel.gameObject.SetActive(num == 0);
                }
                break;
        }
    }

    /// <summary>
    /// EndState runs while state still holds the old value. The field is assigned before
    /// StartState, so coroutines started there, and any nested ChangeState they call synchronously,
    /// see the new state. Example: LT_WAIT to LT_SELECT_ROUND first disables the lobby buttons,
    /// then fades the overlay to 0.75 and shows the round dialog.
    /// </summary>
    private void ChangeState(State nextState)
    {
        EndState(nextState);
        State prevState = state;
        state = nextState;
        StartState(prevState);
    }

    /// <summary>
    /// Only leaving LT_WAIT does work here: it disables the back, create and room buttons so they
    /// cannot be tapped under a dialog. StartState turns them on again on the next entry to
    /// LT_WAIT.
    /// </summary>
    private void EndState(State nextState)
    {
        switch (state)
        {
            case State.LT_WAIT:
                SetHitEnableLT(false);
                break;
        }
    }

    private void StartState(State prevState)
    {
        switch (state)
        {
            //共通初期化
            case State.INIT:
                StartCoroutine(InitCorutine());
                break;

            //友達モードの初期化
            case State.LT_INIT:
                StartCoroutine(InitListCorutine());
                break;
            //部屋リスト初期化
            case State.LT_INIT_ROOM:
                // Despite its name this is a plain method. It sets the refresh flag and switches
                // straight to LT_WAIT inside this call.
                InitRoomListCorutine();
                break;
            //友達モードの部屋リスト表示
            case State.LT_WAIT:
                SetHitEnableLT(true);
                break;
            //期間選択画面表示（友達モード）
            case State.LT_SELECT_ROUND:
                // In friend mode the overlay is faded in here. The password path reaches
                // PW_SELECT_ROUND without this fade.
                dialogFadeSp.Fade(DIALOG_FADE_ALPHA, DIALOG_ANIMETION_TIME);
                StartCoroutine(selectDialog.Show(false));
                break;
            //部屋作成時の参加友達選択
            case State.LT_SELECT_FRIEND:
                StartCoroutine(StartShowSelectFriendDialog());
                break;


            //合言葉モードの初期化
            case State.PW_INIT:
                StartCoroutine(InitPasswordCorutine());
                break;
            //合言葉ダイアログの表示
            case State.PW_INPUT:
                StartCoroutine(StartShowPassInputDialog());
                break;
            //入力された合言葉の部屋が存在するか無いかの確認。
            case State.PW_CHECK_PASSWORD:
                // Runs synchronously: it either switches to PW_JOIN_CONFIRM or shows the
                // create-room question, all before StartState returns.
                CheckPasswordRoom();
                break;
            //ゲームモードと期間の選択
            case State.PW_JOIN_CONFIRM:
                StartCoroutine(StartShowPasswordConfirmDialog());
                break;

            //パスワードモードの期間選択
            case State.PW_SELECT_ROUND:
                StartCoroutine(selectDialog.Show(true));
                break;


            //友達リスト取得接続
            case State.CONNECT_FRIEND_LIST:
                StartCoroutine(ConnectGetFriendList());
                break;
            //ロビー接続
            case State.CONNECT_LOBBY:
                StartCoroutine(ConnectLobby());
                break;
            //ルーム接続
            case State.CONNECT_JOIN_ROOM:
                StartCoroutine(ConnectJoinRoom());
                break;
            //ルーム作成接続
            case State.CONNECT_CREATE_ROOM:
                StartCoroutine(ConnectCreateRoom());
                break;

            //タイトルへ遷移
            case State.TO_TITLE:
                StartCoroutine(ToTitle());
                break;

            //ゲームへ遷移
            case State.TO_GAME:
                StartCoroutine(ToGame());
                break;

            //ショップ閲覧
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

    /// <summary>
    /// Builds the widgets that both modes share, once per scene load, and then branches by game
    /// mode.
    /// </summary>
    private IEnumerator InitCorutine()
    {
        //NGUI上の最前面カメラにシーン遷移時のフェードを配置
        nguiFade = NGUIFadeObject.CreateObject(uiPanelCentorOnNGUI.gameObject, true);
        // The scene starts fully black. Each mode's init coroutine calls Fade(0, 0.5f) after
        // building its UI, so the user never sees half-built widgets.
        nguiFade.SetAlpha(1);
        nguiFade.SetDepth(1000);

        errorDCDialog = PhotonErrorDisconnectDialog.CreateObject(uiPanelCentorOnNGUI.gameObject);
        // The disconnect dialog's callback fades to black and stops the BGM. It does not change
        // state; Update keeps returning early while that dialog is active.
        errorDCDialog.Init(() =>
        {
            StartCoroutine(Fade(1, 0.5f));
            SoundManager.instance.StopBgm(DIALOG_ANIMETION_TIME);
        });
        errorDCDialog.SetDepth(900);

        //デバック時、このシーンから直接開始したら起動時のゲームモードをフレンドにする。
        if (UnityEngine.Debug.isDebugBuild && string.IsNullOrEmpty(TransitonController.prevScene))
        {
            GlobalData.instance.gameMode = Constants.GameMode.FRIEND;
        }

        SoundManager.instance.PlayBgm(SoundManager.BgmType.OTHER, DIALOG_FADE_ALPHA);

        //接続中表示
        connector = ConnectObject.CreateObject();
        connectDialog = NGUIConnectDialog.CreateObject(uiPanelCenter.gameObject);
        connectDialog.Init();
        connectDialog.transform.localPosition = Vector3.down * 90;
        connectDialog.SetDepth(10);

        //画面上のヘッダー
        uiHeader = UIHeader.CreateObject(uiPanelTop.gameObject);
        uiHeader.Init(UIHeader.CaptionType.LOBBY);

        //画面下のフッダー
        uiFooter = UIFooter.CreateObject(uiPanelBottom.gameObject);
        uiFooter.Init();

        //簡易メッセージ
        messageDialog = CommonNGUIDialog.CreateObject(uiPanelCenter.gameObject, false);
        messageDialog.Init(true, 0.8f);
        // The hit area is twice the UI root's width and height, so it covers the whole screen.
        messageDialog.SetHitSize(UIRoot.Width * 2, UIRoot.Height * 2);
        messageDialog.transform.localPosition = Vector3.down * 50;
        messageDialog.SetDepth(10);

        //簡易確認ダイアログ
        confirmDialog = NGUIConfirmDialog.CreateObject(uiPanelCenter.gameObject, false);
        confirmDialog.Init();
        confirmDialog.transform.localPosition = Vector3.down * 50;
        confirmDialog.SetDepth(10);

        //上部のダイアログ画像
        topDialogSp = CommonNGUISprite.CreateObject(uiPanelTop.gameObject, true);
        topDialogSp.Init("UI", "dialog");
        topDialogSp.SetSpriteType(UIBasicSprite.Type.Sliced);
        topDialogSp.SetImageSize(600, 180);
        topDialogSp.transform.localPosition = new Vector3(0, -230, 0);
        topDialogSp.SetDepth(0);

        //上部のダイアログテキスト
        topDialogLabel = CommonNGUILabel.CreateObject(uiPanelTop.gameObject, true);
        topDialogLabel.SetParam(TOP_DIALOG_LABEL_PARAM);

        //ライフの表示
        int lifeNum = UserData.instance.userTicketData.hasTicketNum;
        int lifeMax = GlobalData.instance.serverConstantsData.ticketRecoveryMax;
        lifeViewer = NGUIHasLifeViewer.CreateObject(uiPanelTop.gameObject, true);
        lifeViewer.Init(lifeNum, lifeMax);
        lifeViewer.SetDepth(5);
        lifeViewer.transform.localPosition = new Vector3(240, -145, 0);

        //ヶ月戦選択ダイアログ
        selectDialog = CommonNGUISelectDialog.CreateObject(uiPanelCenter.gameObject, false);
        selectDialog.Init();
        CommonNGUIButton selectButton = selectDialog.GetSelectButton();
        selectButton.SetLabel(CommonNGUIButton.ImageIndex.KETTEI);
        CommonNGUIButton cancelButton = selectDialog.GetCancelButton();
        cancelButton.SetLabel(CommonNGUIButton.ImageIndex.MODORU);
        selectDialog.SetDepth(10);

        //ダイアログ表示時の背景のフェード用
        dialogFadeSp = CommonNGUISprite.CreateObject(uiPanelCenter.gameObject, true);
        dialogFadeSp.Init("UI", "fade");
        dialogFadeSp.SetImageSize(UIRoot.Width, UIRoot.Height);
        dialogFadeSp.SetSpriteType(UIBasicSprite.Type.Sliced);
        // The overlay starts as fully transparent black at depth 9, one below the depth-10 dialogs
        // that share uiPanelCenter, so raising its alpha dims everything behind those dialogs.
        dialogFadeSp.SetColor(new Color(0, 0, 0, 0));
        dialogFadeSp.SetDepth(9);

        //背景設定
        bgSp.sprite = GlobalData.instance.titleBgSp;


        //ショップダイアログ
        shopDialog = NGUIShopDialog.CreateObject(uiPanelCenter.gameObject, true);
        // The purchase callback stores the product code and enters CONNECT_PURCHASE without
        // waiting for the hide. The close callback clears the overlay and returns to
        // purchaseNextState, which each mode's init sets (LT_WAIT or PW_INPUT).
        shopDialog.Init(
            (string productCode) =>
            {
                targetProductCode = productCode;
                StartCoroutine(shopDialog.Hide(DIALOG_ANIMETION_TIME));
                ChangeState(State.CONNECT_PURCHASE);
            },
            () =>
            {
                dialogFadeSp.Fade(0, DIALOG_ANIMETION_TIME);
                StartCoroutine(shopDialog.Hide(DIALOG_ANIMETION_TIME));
                ChangeState(purchaseNextState);
            },
            0.8f
        );
        shopDialog.SetDepth(100);


        // Only FRIEND leads to the friend path; every other game mode value takes the password
        // path.
        if (GlobalData.instance.gameMode == Constants.GameMode.FRIEND)
        {
            ChangeState(State.LT_INIT);
        }
        else
        {
            ChangeState(State.PW_INIT);
        }
        // Every statement above runs before this first yield, so the mode branch has already been
        // entered by the time the coroutine suspends.
        yield return null;
    }

    //友達モードの初期化
    private IEnumerator InitListCorutine()
    {
        //友達による対戦に移行する際の説明のセットに変更
        topDialogLabel.SetParam(CommonNGUILabel.ParamType.TEXT, TOP_MESSAGE_LT);

        //フレンドが存在する（そのモードのルームが作られている）かを表示し、選択することで接続
        roomListViewer = FriendLobbyRoomListViewer.CreateObject(uiScrollView.gameObject);
        roomListViewer.Init(uiScrollView);

        //フッターに表示する説明
        uiFooter.viewList = new List<string>()
        {
            "部屋がない場合は「作成」ボタンから部屋を作成してください。",
            "作成する際に参加できる友達を選択します。",
            "リスト上部のタブで指定ヶ月戦のみを表示するフィルタリングが出来ます。",
        };


        // Restores the tab filter saved by the tab callback below, so the last chosen filter
        // carries over to later visits.
        FriendLobbyTabViewer.TabType tabType = (FriendLobbyTabViewer.TabType)(System.Int32)OptionData.instance.GetOptionParam(OptionData.OptionType.FRIEND_LOBBY_TAB);
        UIAtlas atlas = HanafudaUtil.LoadResourceAtlas("UI");
        // The list order defines the dialog index used below: 0 is the 3-month game, 1 the 6-month
        // game and 2 the 12-month game. Each text includes the current ticket cost from the server
        // constants.
        List<CommonNGUISelectDialog.SelectData> selectList = new List<CommonNGUISelectDialog.SelectData>(){
            new CommonNGUISelectDialog.SelectData("icon_serectmonth_3", string.Format("3ヶ月戦はライフを{0}つ消費します", GlobalData.instance.serverConstantsData.ticketUsedNumType1)), 
            new CommonNGUISelectDialog.SelectData("icon_serectmonth_6", string.Format("6ヶ月戦はライフを{0}つ消費します", GlobalData.instance.serverConstantsData.ticketUsedNumType2)), 
            new CommonNGUISelectDialog.SelectData("icon_serectmonth_12", string.Format("12ヶ月戦はライフを{0}つ消費します", GlobalData.instance.serverConstantsData.ticketUsedNumType3))
        };
        selectDialog.SetSelectList(atlas, selectList, "text_modeselect",
            () =>
            {
                //ヶ月戦選択後
                int idx = selectDialog.GetIndex();
                int useNum = 0;
                // gameRoundType is set before the life check, so it changes even when the player
                // lacks lives. Any index other than 0 or 1 falls to ROUND_12; for example, index 1
                // selects ROUND_6 at a cost of ticketUsedNumType2.
                if (idx == 0) { useNum = GlobalData.instance.serverConstantsData.ticketUsedNumType1; GlobalData.instance.gameRoundType = Constants.RoundType.ROUND_3; }
                else if (idx == 1) { useNum = GlobalData.instance.serverConstantsData.ticketUsedNumType2; GlobalData.instance.gameRoundType = Constants.RoundType.ROUND_6; }
                else { useNum = GlobalData.instance.serverConstantsData.ticketUsedNumType3; GlobalData.instance.gameRoundType = Constants.RoundType.ROUND_12; }

                //ライフが足りない場合ライフが足りない旨の表示後遷移させる。
                if (UserData.instance.userTicketData.hasTicketNum < useNum)
                {
                    // The shortfall is the cost minus the held tickets; a cost of 3 with 1 held
                    // reports 2. The state stays LT_SELECT_ROUND until the message closes and
                    // VIEW_SHOP starts, and closing the shop returns to LT_WAIT.
                    int useLifeNum = useNum - UserData.instance.userTicketData.hasTicketNum;
                    StartCoroutine(selectDialog.Hide());
                    dialogFadeSp.Fade(DIALOG_FADE_ALPHA, DIALOG_ANIMETION_TIME);
                    StartCoroutine(messageDialog.ShowCoroutine(
                        DIALOG_ANIMETION_TIME,
                        "ライフが" + useLifeNum + "個不足しています。",
                        () =>
                        {
                            StartCoroutine(messageDialog.HideCoroutine(DIALOG_ANIMETION_TIME, () => ChangeState(State.VIEW_SHOP)));
                        }
                    ));
                    return;
                }

                // With enough lives the overlay stays dimmed, and the dialog hides fully before
                // the friend selection opens.
                StartCoroutine(StartHideSelectRoundDialog(State.LT_SELECT_FRIEND));
            },
            () =>
            {
                //一つ前に戻る
                dialogFadeSp.Fade(0, DIALOG_ANIMETION_TIME);
                // Cancel clears the overlay and returns to LT_WAIT, whose StartState case enables
                // the lobby buttons again.
                StartCoroutine(StartHideSelectRoundDialog(State.LT_WAIT));
            },
            -1
        );
        selectDialog.SetEffect("UIAdd", "icon_serectmonth_bright");


        //フレンドを選択し、部屋を作るダイアログ
        selectFriendDialog = FriendLobbySelectFriendDialog.CreateObject(uiPanelCenter.gameObject, false);
        selectFriendDialog.Init(
            uiScrollViewOnCenter,
            () =>
            {
                // An empty permission list shows a message and then re-enters LT_SELECT_FRIEND,
                // which shows the same dialog again with the overlay still dimmed.
                if (selectFriendDialog.GetActiveUserIdList().Count == 0)
                {
                    string msg = "1人以上の友達の\n参加を許可してください。";
                    StartCoroutine(StartHideSelectFriendDialogWithMessage(msg, State.LT_SELECT_FRIEND));
                }
                else
                {
                    dialogFadeSp.Fade(0, DIALOG_ANIMETION_TIME);
                    // At least one friend is allowed, so the overlay clears and room creation
                    // starts after the dialog has hidden.
                    StartCoroutine(StartHideSelectFriendDialog(State.CONNECT_CREATE_ROOM));
                }
            },
            () =>
            {
                // Going back re-enters LT_SELECT_ROUND, which fades the overlay to 0.75 again and
                // reopens the round dialog.
                StartCoroutine(StartHideSelectFriendDialog(State.LT_SELECT_ROUND));
            }
        );
        selectFriendDialog.SetDepth(10);

        //友達の部屋がない時に表示するテキスト
        noneRoomLabel = CommonNGUILabel.CreateObject(uiPanelCenter.gameObject, false);
        noneRoomLabel.SetParam(NONE_ROOM_LABEL);


        //戻るボタン
        buttonBack = CommonNGUIButton.CreateObject(uiPanelBottom.gameObject, true);
        buttonBack.SetLabel(CommonNGUIButton.ImageIndex.MODORU);
        buttonBack.SetSeType(SoundManager.SeType.CANCEL);
        buttonBack.transform.localPosition = new Vector3(-150, 110, 0);
        // transform.transform is the same Transform, so this sets the button's own scale to 1.
        buttonBack.transform.transform.localScale = Vector3.one * 1f;
        buttonBack.SetBgImage(CommonNGUIButton.BgIndex.BG_1);
        buttonBack.SetClickAction(() =>
        {
            ChangeState(State.TO_TITLE);
        });

        //部屋作成ボタン
        buttonCreateRoom = CommonNGUIButton.CreateObject(uiPanelBottom.gameObject, true);
        buttonCreateRoom.SetLabel(CommonNGUIButton.ImageIndex.SAKUSEI);
        buttonCreateRoom.SetSeType(SoundManager.SeType.SELECT);
        buttonCreateRoom.transform.localPosition = new Vector3(150, 110, 0);
        buttonCreateRoom.transform.transform.localScale = Vector3.one * 1f;
        buttonCreateRoom.SetBgImage(CommonNGUIButton.BgIndex.BG_1);
        buttonCreateRoom.SetClickAction(() =>
        {
            ChangeState(State.LT_SELECT_ROUND);
        });
        
        // Each tab change plays a select sound, filters the list, shows or hides the empty label
        // from the new viewNum, and saves the tab for the next visit.
        tabViewer = FriendLobbyTabViewer.CreateObject(uiPanelScrollViewUnder.gameObject);
        tabViewer.Init
        (
            tabType, 
            (FriendLobbyTabViewer.TabType newTabType) =>
            {
                SoundManager.instance.PlaySe(SoundManager.SeType.SELECT, 1, 0, true);
                //選択したタブのみ表示
                roomListViewer.SetTabType(newTabType);

                noneRoomLabel.gameObject.SetActive(roomListViewer.viewNum == 0);

                //オプションデータへの反映
                OptionData.instance.SetOptionParam(OptionData.OptionType.FRIEND_LOBBY_TAB, newTabType);
            }
        );

        // Purchases made from the friend lobby return to the room list afterwards.
        purchaseNextState = State.LT_WAIT;

        // Fades in over 0.5 seconds and waits for it before starting the network chain.
        yield return StartCoroutine(Fade(0, 0.5f));

        // Friend mode fetches the friend list first; ConnectGetFriendList then moves on to
        // CONNECT_LOBBY.
        ChangeState(State.CONNECT_FRIEND_LIST);
    }

    //部屋リストの初期化
    private void InitRoomListCorutine()
    {
        // Resets the top text here as well as in InitListCorutine.
        topDialogLabel.SetParam(CommonNGUILabel.ParamType.TEXT, TOP_MESSAGE_LT);

        // Setting the flag makes the first LT_WAIT frame of Update fill the list even if no update
        // event has arrived yet.
        roomListUpdateFlg = true;
        ChangeState(State.LT_WAIT);
    }
 
    private IEnumerator StartShowSelectFriendDialog()
    {
        // LT_SELECT_FRIEND runs this, and the state stays put until a button callback of the
        // dialog calls one of the hide helpers below.
        yield return StartCoroutine(selectFriendDialog.Show(DIALOG_ANIMETION_TIME));
    }

    private IEnumerator StartHideSelectFriendDialog(State nextState)
    {
        // Waiting for the hide keeps the next state's dialog from appearing while this one is
        // still animating out.
        yield return StartCoroutine(selectFriendDialog.Hide(DIALOG_ANIMETION_TIME));
        ChangeState(nextState);
    }
    
    /// <summary>
    /// Chains the steps in order: hide the friend dialog, show the message, and on the message's
    /// close hide it, then change state.
    /// </summary>
    private IEnumerator StartHideSelectFriendDialogWithMessage(string message, State nextState)
    {
        yield return StartCoroutine(selectFriendDialog.Hide(DIALOG_ANIMETION_TIME));
        
        StartCoroutine(
            messageDialog.ShowCoroutine(
                DIALOG_ANIMETION_TIME,
                message,
                () => 
                {
                    StartCoroutine(messageDialog.HideCoroutine(DIALOG_ANIMETION_TIME, () => ChangeState(nextState)));
                }
            )
        );
    }
    
    //合言葉モードの初期化
    private IEnumerator InitPasswordCorutine()
    {
        //合言葉対戦に移行する際の説明のセットに変更
        topDialogLabel.SetParam(CommonNGUILabel.ParamType.TEXT, TOP_MESSAGE_PW);

        //フッターに表示する説明
        uiFooter.viewList = new List<string>()
        {
            "合言葉を入力することで部屋の作成・入室を行えます。"
        };

        //合言葉入力ダイアログ
        passInputDialog = FriendLobbyPassInputDialog.CreateObject(uiPanelCenter.gameObject, false);
        passInputDialog.transform.localPosition = Vector3.down * 50;
        // The submit callback disables the input dialog's hits first, so repeated taps cannot
        // resubmit while a message or the hide runs. Hits come back only on the empty-input path,
        // after its message has hidden.
        passInputDialog.Init((string pass) =>
        {
            passInputDialog.SetHitEnable(false);

            //合言葉未入力のエラーチェック
            if (string.IsNullOrEmpty(pass))
            {
                dialogFadeSp.Fade(DIALOG_FADE_ALPHA, DIALOG_ANIMETION_TIME);
                StartCoroutine(
                    messageDialog.ShowCoroutine(
                        DIALOG_ANIMETION_TIME,
                        "合言葉を入力してください。",
                        () =>
                        {
                            dialogFadeSp.Fade(0, DIALOG_ANIMETION_TIME);
                            StartCoroutine(messageDialog.HideCoroutine(DIALOG_ANIMETION_TIME, () =>
                            {
                                passInputDialog.SetHitEnable(true);
                            }));
                        }
                    )
                );
            }
            else
            {
                password = pass;
                // The entered password is saved in the option data, and the field is what
                // CheckPasswordRoom compares and ConnectCreateRoom uses as the room name.
                OptionData.instance.SetOptionParam(OptionData.OptionType.PASSWORD, password);
                StartCoroutine(StartHidePassInputDialog(State.PW_CHECK_PASSWORD));
            }
        }, () =>
         {
             // Cancel starts the hide without waiting and goes straight to TO_TITLE.
             StartCoroutine(passInputDialog.Hide(DIALOG_ANIMETION_TIME));
             ChangeState(State.TO_TITLE);
         });


        //ヶ月戦選択ダイアログの初期化
        UIAtlas atlas = HanafudaUtil.LoadResourceAtlas("UI");
        // Same choices and index mapping as in friend mode. Here a successful choice creates the
        // room immediately without any friend selection, and cancel returns to PW_INPUT.
        List<CommonNGUISelectDialog.SelectData> selectList = new List<CommonNGUISelectDialog.SelectData>(){
            new CommonNGUISelectDialog.SelectData("icon_serectmonth_3", string.Format("3ヶ月戦はライフを{0}つ消費します", GlobalData.instance.serverConstantsData.ticketUsedNumType1)), 
            new CommonNGUISelectDialog.SelectData("icon_serectmonth_6", string.Format("6ヶ月戦はライフを{0}つ消費します", GlobalData.instance.serverConstantsData.ticketUsedNumType2)), 
            new CommonNGUISelectDialog.SelectData("icon_serectmonth_12", string.Format("12ヶ月戦はライフを{0}つ消費します", GlobalData.instance.serverConstantsData.ticketUsedNumType3))
        };
        selectDialog.SetSelectList(atlas, selectList, "text_modeselect",
            () =>
            {
                int idx = selectDialog.GetIndex();
                int useNum = 0;
                if (idx == 0) { useNum = GlobalData.instance.serverConstantsData.ticketUsedNumType1; GlobalData.instance.gameRoundType = Constants.RoundType.ROUND_3; }
                else if (idx == 1) { useNum = GlobalData.instance.serverConstantsData.ticketUsedNumType2; GlobalData.instance.gameRoundType = Constants.RoundType.ROUND_6; }
                else { useNum = GlobalData.instance.serverConstantsData.ticketUsedNumType3; GlobalData.instance.gameRoundType = Constants.RoundType.ROUND_12; }

                //ライフが足りない場合ライフが足りない旨の表示後遷移させる。
                if (UserData.instance.userTicketData.hasTicketNum < useNum)
                {
                    int useLifeNum = useNum - UserData.instance.userTicketData.hasTicketNum;
                    StartCoroutine(selectDialog.Hide());
                    dialogFadeSp.Fade(DIALOG_FADE_ALPHA, DIALOG_ANIMETION_TIME);
                    StartCoroutine(messageDialog.ShowCoroutine(
                        DIALOG_ANIMETION_TIME,
                        "ライフが" + useLifeNum + "個不足しています。",
                        () =>
                        {
                            StartCoroutine(messageDialog.HideCoroutine(DIALOG_ANIMETION_TIME, () => ChangeState(State.VIEW_SHOP)));
                        }
                    ));
                    return;
                }

                StartCoroutine(StartHideSelectRoundDialog(State.CONNECT_CREATE_ROOM));
            },
            () =>
            {
                StartCoroutine(StartHideSelectRoundDialog(State.PW_INPUT));
            },
            -1
        );
        selectDialog.SetEffect("UIAdd", "icon_serectmonth_bright");

        // Purchases made in password mode return to the password input.
        purchaseNextState = State.PW_INPUT;

        yield return StartCoroutine(Fade(0, 0.5f));

        // Password mode skips the friend list and connects to the lobby directly; on success
        // ConnectLobby moves to PW_INPUT.
        ChangeState(State.CONNECT_LOBBY);
    }

    private IEnumerator StartShowPassInputDialog()
    {
        // PW_INPUT shows this dialog. Its submit and cancel callbacks in InitPasswordCorutine
        // decide the next state.
        yield return StartCoroutine(passInputDialog.Show(DIALOG_ANIMETION_TIME));
    }

    private IEnumerator StartHidePassInputDialog(State nextState)
    {
        yield return StartCoroutine(passInputDialog.Hide(DIALOG_ANIMETION_TIME));
        ChangeState(nextState);
    }

    /// <summary>
    /// Looks for the first room whose password property is set, is not empty, and equals the
    /// entered password with an ordinal, case-sensitive compare. Rooms without the property are
    /// skipped.
    /// </summary>
    private void CheckPasswordRoom()
    {
        bool flg = false;
        // Works on a copy of the room list taken at this moment, so rooms that appear later are
        // not seen until the next check.
        List<RoomInfo> list = new List<RoomInfo>(PhotonNetwork.GetRoomList());
        
        //カスタムプロパティのパスワードがリストと一緒だったらtargetRoomInfoにそのルーム情報を入れて存在すると判定する。
        foreach (RoomInfo roomInfo in list)
        {
            //カスタムプロパティがセットされているかチェック
            if (!PhotonGameManager.CheckSetTargetPropertie(roomInfo, Constants.CustomPropertyKey.PASSWORD))
            {
                continue;
            }

            string pass = PhotonGameManager.GetPasswordPropertie(roomInfo);
            if (string.IsNullOrEmpty(pass)|| !pass.Equals(password))
            {
                continue;
            }
            targetRoomInfo = roomInfo;
            flg = true;
            break;
        }

        // [FFFF00] and [FFFFFF] are NGUI colour tags, so the password appears in yellow and the
        // rest of the text in white.
        string message = "合言葉\n[FFFF00]";

        if (flg)
        {
            // A match stores targetRoomInfo above and moves on to the join confirmation.
            ChangeState(State.PW_JOIN_CONFIRM);
        }
        else
        {
            message += password + "\n[FFFFFF]の部屋はまだありません。\n部屋を作成しますか？";
            // Yes moves to round selection for a new room; no returns to the password input. Both
            // wait for the confirm dialog to hide first.
            confirmDialog.SetTypeConfirmBack(() => StartCoroutine(StartHideConfirmDialg(State.PW_SELECT_ROUND)), () => StartCoroutine(StartHideConfirmDialg(State.PW_INPUT)));
            confirmDialog.SetMessage(message);
            StartCoroutine(confirmDialog.Show(DIALOG_ANIMETION_TIME));
        }
    }

    //合言葉で検出した部屋に入るかどうか
    private IEnumerator StartShowPasswordConfirmDialog()
    {
        //期間チェック
        int useLifeNum = 0;
        // The cost comes from the room's round type rather than the player's choice. A round type
        // outside the three cases leaves the cost at 0, which always passes the check.
        Constants.RoundType roundType = PhotonGameManager.GetRoundType(targetRoomInfo);
        switch (roundType)
        {
            case Constants.RoundType.ROUND_3:
                useLifeNum = GlobalData.instance.serverConstantsData.ticketUsedNumType1;
                break;
            case Constants.RoundType.ROUND_6:
                useLifeNum = GlobalData.instance.serverConstantsData.ticketUsedNumType2;
                break;
            case Constants.RoundType.ROUND_12:
                useLifeNum = GlobalData.instance.serverConstantsData.ticketUsedNumType3;
                break;
        }
        //ライフが足りない場合ライフが足りない旨の表示後遷移させる。
        if (UserData.instance.userTicketData.hasTicketNum < useLifeNum)
        {
            // For example, with a cost of 5 and 2 tickets held, the message reports 3 missing and
            // then leads to VIEW_SHOP; closing the shop returns to PW_INPUT.
            int val = useLifeNum - UserData.instance.userTicketData.hasTicketNum;
            dialogFadeSp.Fade(DIALOG_FADE_ALPHA, DIALOG_ANIMETION_TIME);
            StartCoroutine(
                 messageDialog.ShowCoroutine(
                     DIALOG_ANIMETION_TIME,
                     "合言葉\n[FFFF00]" + password + "\n[FFFFFF]の部屋（" + Constants.ROUND_NAME[roundType] + "）に"
                               + "\n"
                               + "入室するには" + "\n"
                               + "ライフが" + val + "個不足しています。",
                     () =>
                     {
                         StartCoroutine(messageDialog.HideCoroutine(DIALOG_ANIMETION_TIME, () => ChangeState(State.VIEW_SHOP)));
                     }
                 )
             );
        }
        else
        {
            // Yes joins targetRoomInfo; no returns to the password input.
            confirmDialog.SetTypeConfirmBack(() => StartCoroutine(StartHideConfirmDialg(State.CONNECT_JOIN_ROOM)), () => StartCoroutine(StartHideConfirmDialg(State.PW_INPUT)));
            confirmDialog.SetMessage("合言葉\n[FFFF00]" + password + "\n[FFFFFF]の部屋（" + Constants.ROUND_NAME[roundType] + "）に入ります。\nよろしいでしょうか？");
            yield return StartCoroutine(confirmDialog.Show(DIALOG_ANIMETION_TIME));
        }
    }

    private IEnumerator StartHideConfirmDialg(State nextState)
    {
        // Hiding finishes before the state changes, so the next dialog never overlaps the confirm
        // dialog.
        yield return StartCoroutine(confirmDialog.Hide(DIALOG_ANIMETION_TIME));
        ChangeState(nextState);
    }

    //選択時
    private IEnumerator StartHideSelectRoundDialog(State nextState)
    {
        // Used by both modes' select callbacks, once the dialog has fully hidden.
        yield return StartCoroutine(selectDialog.Hide());
        ChangeState(nextState);
    }

    private IEnumerator ToTitle()
    {
        // The lobby connection is dropped only when inside a lobby, and the scene waits for that
        // before fading out.
        if (PhotonNetwork.insideLobby)
        {
            PhotonConnectManager pcm = RPCManager.instance.pcm;
            yield return StartCoroutine(pcm.DisconnectCoroutine(null));
        }
        SoundManager.instance.StopBgm(DIALOG_ANIMETION_TIME);

        yield return StartCoroutine(Fade(1, 0.5f));

        //タイトルに遷移
        nguiFade = null;
        TransitonController.LoadLevel("Title", false, 0f);
    }

    private IEnumerator ToGame()
    {
        // Unlike ToTitle, this does not disconnect, so the room joined or created before TO_GAME
        // is not left here before loading the game scene.
        yield return StartCoroutine(Fade(1, 0.5f));

        //ゲームメイン画面へ遷移
        nguiFade = null;
        TransitonController.LoadLevel("Game", false, 0f);
    }

    //--------------------
    // ライフ購入系の処理
    //--------------------
    private IEnumerator ViewShop()
    {
        //ライフ購入ダイアログを表示
        yield return StartCoroutine(shopDialog.Show(DIALOG_ANIMETION_TIME));
    }

    /// <summary>
    /// A missing or unknown product code shows an error and returns to purchaseNextState without
    /// contacting the store.
    /// </summary>
    private IEnumerator ConnectPurchase()
    {
        if (string.IsNullOrEmpty(targetProductCode) || !GlobalData.instance.dicServerShopData.ContainsKey(targetProductCode))
        {
            StartCoroutine(
                messageDialog.ShowCoroutine(
                    DIALOG_ANIMETION_TIME,
                    "エラーが発生しました。",
                    () =>
                    {
                        StartCoroutine(messageDialog.HideCoroutine(DIALOG_ANIMETION_TIME, () =>
                        {
                            dialogFadeSp.Fade(0, DIALOG_ANIMETION_TIME);
                            ChangeState(purchaseNextState);
                        }));
                    }
                )
            );
            yield break;
        }

        //ライフ購入を選ぶとストア接続がはじまる。
        ServerShopData shopData = GlobalData.instance.dicServerShopData[targetProductCode];
        // Starts the store flow, then polls the connecting flag once per frame until it clears.
        InAppPurchaseManager.instance.ConnectPurchase(shopData);
        while (InAppPurchaseManager.instance.connecting)
        {
            yield return null;
        }

        //ストア接続終了後、成功・失敗のメッセージを表示して元のステートに戻る。
        if (!InAppPurchaseManager.instance.errorFlg)
        {
            StartCoroutine(
                messageDialog.ShowCoroutine(
                    DIALOG_ANIMETION_TIME,
                    InAppPurchaseManager.instance.successMsg,
                    () =>
                    {
                        StartCoroutine(messageDialog.HideCoroutine(DIALOG_ANIMETION_TIME, () =>
                        {
                            dialogFadeSp.Fade(0, DIALOG_ANIMETION_TIME);
                            ChangeState(purchaseNextState);
                            return;
                        }));
                    }
                )
            );
        }
        else
        {
            StartCoroutine(
                messageDialog.ShowCoroutine(
                    DIALOG_ANIMETION_TIME,
                    InAppPurchaseManager.instance.errorMsg,
                    () =>
                    {
                        StartCoroutine(messageDialog.HideCoroutine(DIALOG_ANIMETION_TIME, () =>
                        {
                            dialogFadeSp.Fade(0, DIALOG_ANIMETION_TIME);
                            ChangeState(purchaseNextState);
                            return;
                        }));
                    }
                )
            );
        }
    }
    
    private IEnumerator StartErrorCommon()
    {
        // Raised from 10 to 999 so the message draws above the other centre-panel widgets,
        // including the shop at 100.
        messageDialog.SetDepth(999);
        dialogFadeSp.Fade(DIALOG_FADE_ALPHA, DIALOG_ANIMETION_TIME);
        string msg = "エラーが発生しました。\nタイトルに戻ります。";
        yield return StartCoroutine(
            messageDialog.ShowCoroutine(
                DIALOG_ANIMETION_TIME,
                msg,
                () => 
                {
                    // ToTitle is started directly, not through ChangeState, so the state stays
                    // ERROR_COMMON and Update keeps returning early until the scene changes.
                    StartCoroutine(messageDialog.HideCoroutine(DIALOG_ANIMETION_TIME, () => StartCoroutine(ToTitle())));
                }
            )
        );
    }

    //--------------------
    // 通信系処理
    //--------------------
    //友達リストを取得する。取得後友達同士のマッチングで使用する友達コードもとれているのでここで対象ユーザーデータを取得。
    private IEnumerator ConnectGetFriendList()
    {
        // The connect dialog is shown and waited for here and left visible. ConnectLobby sees it
        // active and hides it when the lobby step ends.
        yield return StartCoroutine(connectDialog.Show(0.5f));

        connector.Init(ConnectObject.ConnectType.GET_FLIEND_LIST);
        connector.Connect(3);

        // Polls every 0.1 seconds until the connector reports it is done.
        while (!connector.isDone)
        {
            yield return new WaitForSeconds(0.1f);
        }

        //友達選択ダイアログの情報を更新しておく
        selectFriendDialog.SetList();

        // The friend selection dialog is refreshed from the fetched list before the lobby
        // connection starts.
        ChangeState(State.CONNECT_LOBBY);
    }

    //かりにホストに繋がっていたとしてもロビーに接続する必要がある。
    private IEnumerator ConnectLobby()
    {
        // On the friend path the dialog is already up from the friend list step. The show is not
        // awaited, so the lobby connection starts while it animates in.
        if (!connectDialog.gameObject.activeSelf)
        {
            StartCoroutine(connectDialog.Show(0.5f));
        }

        // Defaults to ERROR_COMMON, so if the callback never assigns a result the error message
        // and return to the title follow.
        PhotonConnectManager.ConnectResultType resultType = PhotonConnectManager.ConnectResultType.ERROR_COMMON;
        PhotonConnectManager pcm = RPCManager.instance.pcm;
        // Each game mode has its own lobby name, so the room lists of friend and password games
        // come from different lobbies.
        string lobbyName = Constants.PHOTON_LOBBY_NAME[GlobalData.instance.gameMode];
        yield return StartCoroutine(pcm.ConnectLobby(lobbyName, (ret) =>
        {
            resultType = ret;
        }));

        yield return StartCoroutine(connectDialog.Hide(0.5f));

        switch (resultType)
        {
            case PhotonConnectManager.ConnectResultType.SUCCESS:
                // Friend mode goes on to build the room list; any other mode opens the password
                // input.
                ChangeState((GlobalData.instance.gameMode == Constants.GameMode.FRIEND) ? State.LT_INIT_ROOM : State.PW_INPUT);
                break;
            case PhotonConnectManager.ConnectResultType.ERROR_MAX_CCU_REACHED:
                // Each failure shows its message, and closing it returns to the title.
                StartCoroutine(
                    messageDialog.ShowCoroutine(
                        DIALOG_ANIMETION_TIME,
                        "現在サーバーが混み合っています\n時間をおいて接続してください。\nタイトルに戻ります。",
                        () =>
                        {
                            StartCoroutine(messageDialog.HideCoroutine(DIALOG_ANIMETION_TIME, () => ChangeState(State.TO_TITLE)));
                        }
                    )
                );
                break;
            case PhotonConnectManager.ConnectResultType.ERROR_COMMON:
                StartCoroutine(
                    messageDialog.ShowCoroutine(
                        DIALOG_ANIMETION_TIME,
                        "エラーが発生しました。\nタイトルに戻ります。",
                        () =>
                        {
                            StartCoroutine(messageDialog.HideCoroutine(DIALOG_ANIMETION_TIME, () => ChangeState(State.TO_TITLE)));
                        }
                    )
                );
                break;
        }
    }

    //対象ルームに参加する
    private IEnumerator ConnectJoinRoom()
    {
        // This show is not awaited, so the join request starts while the dialog animates in.
        StartCoroutine(connectDialog.Show(0.5f));

        PhotonConnectManager.ConnectResultType resultType = PhotonConnectManager.ConnectResultType.ERROR_COMMON;
        PhotonConnectManager pcm = RPCManager.instance.pcm;
        // A null targetRoomInfo skips the join, leaving the result at ERROR_COMMON and leading to
        // the error message.
        if (targetRoomInfo != null)
        {
            yield return StartCoroutine(pcm.JoinRoom(targetRoomInfo.name, (ret) =>
            {
                resultType = ret;
            }));
        }

        yield return StartCoroutine(connectDialog.Hide(0.5f));

        switch (resultType)
        {
            case PhotonConnectManager.ConnectResultType.SUCCESS:
                // A SUCCESS result is not enough by itself: the coroutine also polls pcm.state
                // every 0.1 seconds until it reports IN_ROOM before loading the game.
                while (pcm.state != PhotonConnectManager.State.IN_ROOM)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                ChangeState(State.TO_GAME);
                break;
            case PhotonConnectManager.ConnectResultType.ERROR_MAX_CCU_REACHED:
                StartCoroutine(
                    messageDialog.ShowCoroutine(
                        DIALOG_ANIMETION_TIME,
                        "現在サーバーが混み合っています\n時間をおいて接続してください。\nタイトルに戻ります。",
                        () =>
                        {
                            StartCoroutine(messageDialog.HideCoroutine(DIALOG_ANIMETION_TIME, () => ChangeState(State.TO_TITLE)));
                        }
                    )
                );
                break;
            case PhotonConnectManager.ConnectResultType.ERROR_COMMON:
                StartCoroutine(
                    messageDialog.ShowCoroutine(
                        DIALOG_ANIMETION_TIME,
                        "エラーが発生しました。\nタイトルに戻ります。",
                        () =>
                        {
                            StartCoroutine(messageDialog.HideCoroutine(DIALOG_ANIMETION_TIME, () => ChangeState(State.TO_TITLE)));
                        }
                    )
                );
                break;
        }
    }

    //ルーム作成
    private IEnumerator ConnectCreateRoom()
    {
        // Password mode arrives here with the dialog hidden. The show is not awaited, so room
        // creation starts while it animates.
        if (!connectDialog.gameObject.activeSelf)
        {
            StartCoroutine(connectDialog.Show(0.5f));
        }

        // The round type comes from the round selection callbacks, which store it in GlobalData.
        Constants.RoundType roundType = GlobalData.instance.gameRoundType;
        PhotonConnectManager.ConnectResultType resultType = PhotonConnectManager.ConnectResultType.ERROR_COMMON;
        PhotonConnectManager pcm = RPCManager.instance.pcm;

        ExitGames.Client.Photon.Hashtable cp = PhotonGameManager.CreateCustomRoomProperties(roundType);
        // Every room carries its round type and its creator's user id.
        PhotonGameManager.SetUserIdPropertie(cp, UserData.instance.userInfo.userId);

        string roomName = null;
        if (GlobalData.instance.gameMode == Constants.GameMode.PASSWORD)
        {
            // In password mode the password is both the room name and a room property.
            // CheckPasswordRoom matches on the property.
            roomName = password;
            PhotonGameManager.SetPasswordPropertie(cp, password);
        }
        else if (GlobalData.instance.gameMode == Constants.GameMode.FRIEND)
        {
            // Friend rooms also carry the creator's name and win streak for the chosen round, the
            // streak stored as a string.
            PhotonGameManager.SetUserNamePropertie(cp, UserData.instance.userInfo.userName);
            PhotonGameManager.SetChainWinNum(cp, UserData.instance.userInfo.GetChainWinNum(GlobalData.instance.gameMode, roundType).ToString());
            // The allowed list is the friends ticked in the selection dialog plus the creator's
            // own id.
            List<string> userList = selectFriendDialog.GetActiveUserIdList();
            //フレンドじゃなくても参加出来るように自分のIDを入れる
            userList.Add(UserData.instance.userInfo.userId);

            if (UnityEngine.Debug.isDebugBuild)
            {
                foreach (string userId in userList)
                {
                    DebugProgressInfo.instance.Append(userId + ",");
                }
                DebugProgressInfo.instance.AppendLine();
            }

            // Writes the entry count first and then each id in order; two friends plus the creator
            // give 3 followed by the three ids.
            string permissionUserId = Util.Serialize((w) =>
            {
                w.Write(userList.Count);
                foreach (string userId in userList)
                {
                    w.Write(userId);
                }
            });
            PhotonGameManager.SetPermitionUserId(cp, permissionUserId);
        }
        // The room is created from these properties together with the value 2.
        RoomOptions options = PhotonConnectManager.CreateRoomOption(cp, 2);

        yield return StartCoroutine(pcm.CreateRoom(roomName, options, (ret) =>
        {
            resultType = ret;
        }));

        yield return StartCoroutine(connectDialog.Hide(0.5f));

        switch (resultType)
        {
            case PhotonConnectManager.ConnectResultType.SUCCESS:
                // As with joining, the game scene loads only once pcm.state reaches IN_ROOM.
                while (pcm.state != PhotonConnectManager.State.IN_ROOM)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                ChangeState(State.TO_GAME);
                break;
            case PhotonConnectManager.ConnectResultType.ERROR_MAX_CCU_REACHED:
                StartCoroutine(
                    messageDialog.ShowCoroutine(
                        DIALOG_ANIMETION_TIME,
                        "現在サーバーが混み合っています\n時間をおいて接続してください。\nタイトルに戻ります。",
                        () =>
                        {
                            StartCoroutine(messageDialog.HideCoroutine(DIALOG_ANIMETION_TIME, () => ChangeState(State.TO_TITLE)));
                        }
                    )
                );
                break;
            case PhotonConnectManager.ConnectResultType.ERROR_COMMON:
                StartCoroutine(
                    messageDialog.ShowCoroutine(
                        DIALOG_ANIMETION_TIME,
                        "エラーが発生しました。\nタイトルに戻ります。",
                        () =>
                        {
                            StartCoroutine(messageDialog.HideCoroutine(DIALOG_ANIMETION_TIME, () => ChangeState(State.TO_TITLE)));
                        }
                    )
                );
                break;
        }
    }

    /// <summary>
    /// Null checks are needed because only InitListCorutine creates these widgets. EndState and
    /// StartState call this only for LT_WAIT, which only friend mode enters.
    /// </summary>
    private void SetHitEnableLT(bool enabled)
    {
        if (buttonBack != null)
        {
            buttonBack.SetClickActionEnable(enabled);
        }
        if (buttonCreateRoom != null)
        {
            buttonCreateRoom.SetClickActionEnable(enabled);
        }
        if (roomListViewer != null)
        {
            roomListViewer.SetClickActionEnable(enabled);
        }
    }

    //ルームの作成と入室を感知した時。
    public void OnJoinRoom(RoomInfo roomInfo)
    {
        // The event is acted on only while the room list is waiting for input. In any other state
        // it is ignored, with a log line in debug builds.
        if (state == State.LT_WAIT)
        {
            //ライフが足りない場合は入室しない。
            int useLifeNum = 0;
            // Cost by round type as in the password join; a round type outside the three cases
            // costs 0.
            Constants.RoundType roundType = PhotonGameManager.GetRoundType(roomInfo);
            switch (roundType)
            {
                case Constants.RoundType.ROUND_3:
                    useLifeNum = GlobalData.instance.serverConstantsData.ticketUsedNumType1;
                    break;
                case Constants.RoundType.ROUND_6:
                    useLifeNum = GlobalData.instance.serverConstantsData.ticketUsedNumType2;
                    break;
                case Constants.RoundType.ROUND_12:
                    useLifeNum = GlobalData.instance.serverConstantsData.ticketUsedNumType3;
                    break;
            }
            //ライフが足りない場合ライフが足りない旨の表示後遷移させる。
            if (UserData.instance.userTicketData.hasTicketNum < useLifeNum)
            {
                // The shortfall message leads to VIEW_SHOP, and the state stays LT_WAIT until the
                // message closes. Closing the shop later returns to LT_WAIT.
                int val = useLifeNum - UserData.instance.userTicketData.hasTicketNum;
                dialogFadeSp.Fade(DIALOG_FADE_ALPHA, DIALOG_ANIMETION_TIME);
                StartCoroutine(
                     messageDialog.ShowCoroutine(
                         DIALOG_ANIMETION_TIME,
                        "ライフが" + val + "個不足しています。",
                         () =>
                         {
                             StartCoroutine(messageDialog.HideCoroutine(DIALOG_ANIMETION_TIME, () => ChangeState(State.VIEW_SHOP)));
                         }
                     )
                 );
            }
            else
            {
                // The room is stored before the state changes, because ConnectJoinRoom reads
                // targetRoomInfo. Leaving LT_WAIT also disables the list buttons through EndState.
                targetRoomInfo = roomInfo;
                ChangeState(State.CONNECT_JOIN_ROOM);
            }
        }
        else
        {
            if (UnityEngine.Debug.isDebugBuild)
            {
                UnityEngine.Debug.Log("OnJoinRoom　None Wait State:" + state.ToString());
            }
        }
    }

    //ルームリストの更新を受信した時
    public void OnReceivedRoomListUpdate()
    {
        if (UnityEngine.Debug.isDebugBuild)
        {
            UnityEngine.Debug.Log("LobbyController OnReceivedRoomListUpdate");
        }
        // Only sets the flag. Update rebuilds the list on a later frame in LT_WAIT when no message
        // dialog is showing.
        roomListUpdateFlg = true;
    }

    //--------------------
    // 汎用フェード
    //--------------------
    public static IEnumerator Fade(float alpha, float time)
    {
        // Returns at once before InitCorutine creates the fade or after ToTitle or ToGame clear
        // it, so callers never touch a missing object.
        if (nguiFade == null) { yield break; }

        nguiFade.Fade(alpha, time);
        // Starts the fade and then waits the same number of seconds, so a caller that yields on
        // Fade(0, 0.5f) resumes after the half-second fade-in.
        yield return new WaitForSeconds(time);
    }
}
