/*
 * Runs the friend screen as a state machine. ChangeState ends the current state, stores the new
 * one and starts a coroutine or an error dialog for it, and every button or dialog callback moves
 * the screen on by calling ChangeState. StartInit builds all widgets once. CONNECT_INIT then
 * fetches the friend list and checks the saved battle users before the screen settles in WAIT, the
 * only state in which the list, tabs and buttons accept input. Each action (request, block,
 * unblock, cancel, remove) hides any open dialog, sends one request through the shared connector
 * and waits for it; on success it raises listUpdateFlg and shows a message whose closing leads to
 * msgNextState. Request errors go through CheckConnectError, and an error log seen in Update sends
 * the screen to ERROR_COMMON, which returns to the title scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Constants;

public class FriendController : MonoBehaviour
{
    /// <summary>
    /// Shared duration in seconds for showing and hiding dialogs and for fading the dimming sprite;
    /// the message dialog coroutines also wait exactly this long before going on.
    /// </summary>
    const float DIALOG_ANIMETION_TIME = 0.3f;
    /// <summary>
    /// Depth given to every dialog built here, one above the dimming sprite at 100, so the dim
    /// layer always sits under an open dialog; the full-screen fade uses 1000 to cover both.
    /// </summary>
    const int DIALOG_BASE_DEPTH = 101;
    /// <summary>
    /// Size in pixels of the shared message dialog; its hit area is set to the full screen
    /// separately, so a click anywhere reaches it.
    /// </summary>
    const int MSG_DIALOG_WIDTH = 480;
    const int MSG_DIALOG_HEIGHT = 320;

    /// <summary>
    /// Static so that the static Fade coroutine can reach it. It is created in StartInit and
    /// cleared in ToBack, after which Fade returns without waiting.
    /// </summary>
    static NGUIFadeObject nguiFade;

    //--------------------

    // センタリングすべき絶対数値のUIパネル
    [SerializeField]
    private UIPanel uiPanelCentor;
    [SerializeField]
    private UIPanel uiPanelScrollUnder;
    [SerializeField]
    private UIPanel uiPanelScroll;
    [SerializeField]
    private UIPanel uiPanelTop;
    [SerializeField]
    private UIPanel uiPanelBottom;
    // NGUIオブジェクトを管理するパネル
    [SerializeField]
    private UIPanel uiPanelOnNGUI;
    [SerializeField]
    private SpriteRenderer bgSp = null;

    //--------------------

    // 状態
    enum State
    {
        INIT,                    // 初期化
        CONNECT_INIT,            // 通信初期化
        WAIT,
        FRIEND_INFO_DIALOG,      // ダイアログ表示
        INVITA_DIALOG,           // 招待ダイアログ表示
        SEARCH_DIALOG,           // 検索ダイアログ表示
        CONNECT_SEARCH,          // 検索通信
        REQUEST_DIALOG,          // 申請ダイアログ表示
        CONNECT_REQUEST,         // 申請通信
        RESERVE_DIALOG,          // 保留ダイアログ表示
        EXEC_RESERVE,            // 保留処理
        CONNECT_BLOCK,
        CONNECT_UN_BLOCK,
        CONNECT_CANCEL,          // キャンセル
        CONNECT_REMOVE,          // 却下or解除
        MESSAGE_DIALOG,          // メッセージ
        TO_BACK,                 // 戻る
        ERROR_COMMON,            // 一般的なエラー
        ERROR_VERSION_UP,        // バージョンアップ
        ERROR_MAINTENANCE,       // メンテナンス
        ERROR_BAN,               // 停止
    }
    /// <summary>
    /// Starts at INIT, the enum's default, so the first ChangeState from Awake runs EndState on
    /// INIT, which does nothing, before any viewer exists.
    /// </summary>
    State state;

    /// <summary>
    /// Set after anything that changes friend data; Update picks it up on the next frame and
    /// rebuilds the lists, so several changes within one frame cost a single rebuild.
    /// </summary>
    bool listUpdateFlg = false;

    /// <summary>
    /// User that the open dialog or the next request acts on; the scroll list, the search dialog,
    /// the search result and the reserve queue each write it before entering the state that reads
    /// it.
    /// </summary>
    string viewTargetUserId = "-1";
    /// <summary>
    /// Code typed in the search dialog, kept so CONNECT_SEARCH can send it and then match it
    /// against the cached user list.
    /// </summary>
    string searchCode = string.Empty;
    /// <summary>
    /// Text and follow-up state for MESSAGE_DIALOG; both are set just before switching to that
    /// state, and msgNextState is read only when the message dialog is closed.
    /// </summary>
    string message = string.Empty;
    State msgNextState = State.WAIT;

    // 通信オブジェクト
    ConnectObject connector;

    // 通信ダイアログ
    NGUIConnectDialog connectDialog = null;

    // ダイアログ用薄画像
    CommonNGUISprite dialogFadeSp = null;

    // 自身の情報表示UI
    FriendMyInfoViewer myInfoViewer = null;

    // スクロール用の一覧表示
    FriendScrollViewer scrollViewer = null;

    // 戻るボタン
    CommonNGUIButton backButton = null;
    // 検索ボタン
    CommonNGUIButton searchButton = null;

    // 招待ダイアログ
    FriendInvitaDialog invitaDialog = null;
    // 検索ダイアログ
    FriendSearchDialog searchDialog = null;
    // 申請ダイアログ
    FriendRequestDialog requestDialog = null;
    // プロフィールダイアログ
    FriendProfileDialog profileDialog = null;
    // 保留ダイアログ
    FriendReserveDialog reserveDialog = null;

    // タブ表示
    FriendTabViewer tabViewer;

    // 汎用メッセージダイアログ
    CommonNGUIDialog msgDialog = null;

    UIHeader uiHeader;

    UIFooter uiFooter;

    CommonNGUILabel debugLabel;

    //--------------------

    void Awake()
    {
        // ステート開始
        ChangeState(State.INIT);
    }

    /// <summary>
    /// Each frame first looks for a logged error, then rebuilds the list if flagged; once in
    /// ERROR_COMMON nothing else runs here, so the error path is entered only once.
    /// </summary>
    void Update()
    {
        // エラー検知
        if (state != State.ERROR_COMMON)
        {
            if (MyBugReporterManager.instance.ExistErrorLog())
            {
                ChangeState(State.ERROR_COMMON);
                return;
            }
        }

        if (state == State.ERROR_COMMON)
        {
            return;//処理そのものを行わない
        }

        // リストの更新チェック
        UpdateList();
    }


    //--------------------

    // 状態を変更する
    void ChangeState(State nextState)
    {
        // ステート終了
        EndState(nextState);

        // 状態を変更
        State prevState = state;
        // Order matters: EndState still sees the old state, while the coroutine StartState
        // launches runs with the new one already stored.
        state = nextState;

        // ステート開始
        StartState(prevState);

        // ステート表示(デバッグ用)
        if (Debug.isDebugBuild && debugLabel != null)
        {
            // Only in debug builds and only once the label exists, so the change into INIT shows
            // nothing.
            debugLabel.SetParam(CommonNGUILabel.ParamType.TEXT, "State:" + state);
        }
    }


    // ステート終了
    void EndState(State nextState)
    {
        State prevState = state;

        switch (prevState)
        {
            // Leaving WAIT turns off input on the info panel, list, tabs and both buttons;
            // StartWait turns it back on, so input is live only while the state is WAIT.
            case State.WAIT:
                SetHitEnable(false);
                break;
        }
    }


    // ステート開始
    void StartState(State prevState)
    {
        // 状態ごとに、開始処理を実行
        switch (state)
        {
            // Each case starts its work without waiting for it; the coroutines call ChangeState
            // themselves when done, while the three error cases only put up a dialog and never
            // move on.
            case State.INIT:                  // 初期化
                StartCoroutine(StartInit());
                break;
            case State.CONNECT_INIT:
                StartCoroutine(StartConnectInit());
                break;
            case State.WAIT:
                StartCoroutine(StartWait());
                break;
            case State.FRIEND_INFO_DIALOG:    // プロフィールダイアログ表示
                StartCoroutine(StartShowProfileDialog());
                break;
            case State.INVITA_DIALOG:         // 招待ダイアログ表示
                StartCoroutine(StartShowInvitaDialog());
                break;
            case State.SEARCH_DIALOG:         // 検索ダイアログ表示
                StartCoroutine(StartShowSearchDialog());
                break;
            case State.CONNECT_SEARCH:        // 検索通信
                StartCoroutine(StartConnectSearch());
                break;
            case State.REQUEST_DIALOG:        // 申請ダイアログ表示
                StartCoroutine(StartShowRequestDialog());
                break;
            case State.CONNECT_REQUEST:       // 申請通信
                StartCoroutine(StartConnectRequest());
                break;
            case State.RESERVE_DIALOG:        // 保留ダイアログ表示
                StartCoroutine(StartShowReserveDialog());
                break;
            case State.EXEC_RESERVE:          // 保留
                StartCoroutine(StartExecReserve());
                break;
            case State.CONNECT_BLOCK:
                StartCoroutine(StartConnectBlock());
                break;
            case State.CONNECT_UN_BLOCK:
                StartCoroutine(StartConnectUnBlock());
                break;
            case State.CONNECT_CANCEL:        // キャンセル通信
                StartCoroutine(StartConnectCancel());
                break;
            case State.CONNECT_REMOVE:        // 却下or解除通信
                StartCoroutine(StartConnectRemove());
                break;
            case State.MESSAGE_DIALOG:        // メッセージ
                StartCoroutine(StartShowMessageDialog());
                break;
            case State.TO_BACK:               // 戻る
                StartCoroutine(ToBack());
                break;
            case State.ERROR_COMMON:
                StartCoroutine(StartErrorCommon());
                break;
            case State.ERROR_VERSION_UP:      // エラー：バージョンアップ
                // Each terminal error dialog is built new on the top panel at depth 100, and no
                // later state change happens in this class.
                CommonNGUIUpdateDialog updateDialog = CommonNGUIUpdateDialog.CreateObject(uiPanelOnNGUI.gameObject);
                updateDialog.Init();
                updateDialog.SetDepth(100);
                StartCoroutine(updateDialog.Show(DIALOG_ANIMETION_TIME));
                break;
            case State.ERROR_MAINTENANCE:     // エラー：メンテナンス
                CommonNGUIMaintenanceDialog maintenanceDialog = CommonNGUIMaintenanceDialog.CreateObject(uiPanelOnNGUI.gameObject);
                maintenanceDialog.Init(MaintenanceData.instance.type);
                maintenanceDialog.SetDepth(100);
                StartCoroutine(maintenanceDialog.Show(DIALOG_ANIMETION_TIME));
                break;
            case State.ERROR_BAN:             // エラー：BAN
                NGUIBanDialog banDialog = NGUIBanDialog.CreateObject(uiPanelOnNGUI.gameObject);
                banDialog.Init(0.8f);
                banDialog.SetDepth(100);
                StartCoroutine(banDialog.Show(DIALOG_ANIMETION_TIME));
                break;
        }
    }

    /// <summary>
    /// Called by EndState and StartWait; it touches every interactive widget, so it relies on
    /// StartInit having created them before WAIT is first entered.
    /// </summary>
    void SetHitEnable(bool enabled)
    {
        myInfoViewer.SetHitEnable(enabled);
        scrollViewer.SetHitEnable(enabled);
        tabViewer.SetHitEnable(enabled);
        searchButton.SetClickActionEnable(enabled);
        backButton.SetClickActionEnable(enabled);
    }

    IEnumerator StartInit()
    {
        // The full-screen fade starts opaque at depth 1000, hiding the screen while it is built;
        // it is faded out at the end of StartInit.
        nguiFade = NGUIFadeObject.CreateObject(uiPanelOnNGUI.gameObject);
        nguiFade.SetAlpha(1f);
        nguiFade.SetDepth(1000);

        // Full-screen sliced sprite, clear at first, that dims the screen under open dialogs;
        // opening coroutines fade it in with the three-argument call and closing ones fade it to
        // 0.
        dialogFadeSp = CommonNGUISprite.CreateObject(uiPanelCentor.gameObject);
        dialogFadeSp.Init("UI", "fade");
        dialogFadeSp.SetSpriteType(UISprite.Type.Sliced);
        dialogFadeSp.SetImageSize(UIRoot.Width, UIRoot.Height);
        dialogFadeSp.SetColor(Color.clear);
        dialogFadeSp.SetDepth(100);

        SoundManager.instance.PlayBgm(SoundManager.BgmType.OTHER, 0.75f);

        // 通信ダイアログ
        connectDialog = NGUIConnectDialog.CreateObject(uiPanelCentor.gameObject);
        connectDialog.Init();
        // The connect dialog sits 95 units below centre, the same height the scrollbar is given
        // below.
        connectDialog.transform.localPosition = new Vector3(0f, -95f, 0f);
        connectDialog.SetDepth(DIALOG_BASE_DEPTH);

        // A single connector serves every request; each coroutine calls Init, sets its form data,
        // calls Connect and polls isDone, so requests here run one after another, each waited on
        // before the next.
        connector = ConnectObject.CreateObject();

        // --------------------
        // MyPlayerInfoViewer
        // --------------------

        myInfoViewer = FriendMyInfoViewer.CreateObject(uiPanelCentor.gameObject);
        // The info panel's callback opens the invitation dialog.
        myInfoViewer.Init(()=>
            {
                OnInvitaButtonClick();
            }
        );

        myInfoViewer.SetDepth(0);
        // --------------------
        // SlotList
        // --------------------

        UIScrollView uiScrollView = uiPanelScroll.GetComponent<UIScrollView>();

        scrollViewer = FriendScrollViewer.CreateObject(uiPanelScroll.gameObject);
        // Selecting a user in the list stores the id, then opens the reserve dialog if the local
        // save marks that user as reserved, otherwise the profile dialog.
        scrollViewer.Init(uiScrollView,
            (string userId)=>
            {
                SoundManager.instance.PlaySe(SoundManager.SeType.SELECT);
                viewTargetUserId = userId;
                if (FriendSaveData.instance.isReserveUser(viewTargetUserId))
                {
                    ChangeState(State.RESERVE_DIALOG);
                }
                else
                {
                    ChangeState(State.FRIEND_INFO_DIALOG);
                }
            }
        );

        // スクロールバー追加
        CommonNGUIVarticalScrollBar scrollbar = CommonNGUIVarticalScrollBar.CreateObject(uiPanelCentor.gameObject);
        // The scrollbar is placed at the scroll panel's right edge minus 10 units and made 10
        // units shorter than the panel; for a panel 600 wide and 400 high at x 0 this gives x 290
        // and a height of 390.
        Vector3 scrollbarPos = uiPanelScroll.transform.localPosition;
        scrollbarPos.y = -95f;
        scrollbarPos.x += uiPanelScroll.width / 2f - 10f;
        scrollbar.SetVarticalSize(Mathf.CeilToInt(uiPanelScroll.height - 10f));
        scrollbar.transform.localPosition = scrollbarPos;

        uiScrollView.verticalScrollBar = scrollbar.GetUIScrollBar();


        // --------------------
        // Dialog
        // --------------------

        // 招待ダイアログ表示
        invitaDialog = FriendInvitaDialog.CreateObject(uiPanelCentor.gameObject, false);
        // Closing the invitation dialog fades the dim out, hides the dialog and then returns to
        // WAIT.
        invitaDialog.Init(()=>
            {
                StartCoroutine(StartHideInvitaDialog());
            }
        );
        invitaDialog.SetDepth(DIALOG_BASE_DEPTH);

        // 検索ダイアログ表示
        searchDialog = FriendSearchDialog.CreateObject(uiPanelCentor.gameObject, false);
        // The first callback gets the typed code: a non-empty code starts the search request,
        // while an empty one shows a prompt whose closing reopens the search dialog through
        // msgNextState.
        searchDialog.Init(
            (string code)=>
            {
                searchCode = code;
                if (!string.IsNullOrEmpty(searchCode))
                {
                    ChangeState(State.CONNECT_SEARCH);
                }
                else
                {
                    message = "IDを入力してから\n検索してください。";
                    msgNextState = State.SEARCH_DIALOG;
                    ChangeState(State.MESSAGE_DIALOG);
                }
            },
            (string targetUserId)=>
            {
                // The second callback receives a user id; it hides the search dialog but leaves
                // the dim in place, because the dialog shown next opens over it.
                SoundManager.instance.PlaySe(SoundManager.SeType.SELECT);
                StartCoroutine(searchDialog.Hide(DIALOG_ANIMETION_TIME));

                viewTargetUserId = targetUserId;

                // Existing friends open their profile; otherwise the cached user info is needed
                // for the request dialog, and when it is absent the screen returns to WAIT.
                FriendData friendData = FriendDataManager.instance.GetFrinedData(targetUserId);
                if (friendData != null)
                {
                    ChangeState(State.FRIEND_INFO_DIALOG);
                }
                else
                {
                    UserInfoData userInfoData = GlobalData.instance.GetUserInfo(targetUserId);
                    if (userInfoData != null)
                    {
                        requestDialog.SetUserInfo(userInfoData);
                        ChangeState(State.REQUEST_DIALOG);
                    }
                    else
                    {
                        if (Debug.isDebugBuild)
                        {
                            DebugProgressInfo.instance.AppendLine("Friend searchDialog battle userInfo null targetUserId:" + targetUserId, true);
                        }
                        dialogFadeSp.Fade(0f, DIALOG_ANIMETION_TIME);
                        ChangeState(State.WAIT);
                    }
                }
              },
              () =>
              {
                  // The third callback closes the search dialog, fading the dim out and returning
                  // to WAIT.
                  StartCoroutine(StartHideSearchDialof());
              }
            );
        searchDialog.SetDepth(DIALOG_BASE_DEPTH);

        // リクエストダイアログ表示
        requestDialog = FriendRequestDialog.CreateObject(uiPanelCentor.gameObject, false);
        // The request dialog's three callbacks send a friend request, block the user, or close and
        // return to WAIT; the first two act on the viewTargetUserId set before it opened.
        requestDialog.Init(
            ()=>
            {
                ChangeState(State.CONNECT_REQUEST);
            },
            ()=>
            {
                ChangeState(State.CONNECT_BLOCK);
            },
            ()=>
            {
                StartCoroutine(StartHideRequestDialog());
            }
        );
        requestDialog.SetDepth(DIALOG_BASE_DEPTH);

        // プロフダイアログ表示
        profileDialog = FriendProfileDialog.CreateObject(uiPanelCentor.gameObject, false);
        // Profile dialog callbacks in order: close, then one per action state, namely request,
        // cancel, unblock and remove.
        profileDialog.Init(
            ()=>
            {
                StartCoroutine(StartHideProfileDialog());
            },
            ()=>
            {
                ChangeState(State.CONNECT_REQUEST);
            },
            ()=>
            {
                ChangeState(State.CONNECT_CANCEL);
            },
            ()=>
            {
                ChangeState(State.CONNECT_UN_BLOCK);
            },
            ()=>
            {
                ChangeState(State.CONNECT_REMOVE);
            }
        );
        profileDialog.SetDepth(DIALOG_BASE_DEPTH);

        // 保留ダイアログ表示
        reserveDialog = FriendReserveDialog.CreateObject(uiPanelCentor.gameObject);
        // The reserve dialog's callbacks lead to the request, local reserve and remove states, in
        // that order.
        reserveDialog.Init(
            ()=>
            {
                ChangeState(State.CONNECT_REQUEST);
            },
            ()=>
            {
                ChangeState(State.EXEC_RESERVE);
            },
            ()=>
            {
                ChangeState(State.CONNECT_REMOVE);
            }
        );
        reserveDialog.SetDepth(DIALOG_BASE_DEPTH);

        tabViewer = FriendTabViewer.CreateObject(uiPanelScrollUnder.gameObject);
        // Tabs start on the friend tab; each tab callback only switches which list the scroll
        // viewer shows, while the lists themselves are filled by UpdateList.
        tabViewer.Init(FriendTabViewer.TabType.FRIEND,
            ()=>
            {
                SoundManager.instance.PlaySe(SoundManager.SeType.SELECT);
                scrollViewer.OnTabClick(FriendScrollViewer.TabType.FREID);
            },
            ()=>
            {
                SoundManager.instance.PlaySe(SoundManager.SeType.SELECT);
                scrollViewer.OnTabClick(FriendScrollViewer.TabType.BLOCK);
            }
        );

        // One message dialog serves both MESSAGE_DIALOG and ERROR_COMMON; its click action is set
        // again each time it is shown.
        msgDialog = CommonNGUIDialog.CreateObject(uiPanelCentor.gameObject, false);
        msgDialog.Init(true, 0.8f);
        msgDialog.SetSize(MSG_DIALOG_WIDTH, MSG_DIALOG_HEIGHT);
        msgDialog.SetHitSize(UIRoot.Width, UIRoot.Height);
        msgDialog.SetDepth(DIALOG_BASE_DEPTH);

        // --------------------
        // Header
        // --------------------
        uiHeader = UIHeader.CreateObject(uiPanelTop.gameObject);
        uiHeader.Init(UIHeader.CaptionType.FRIEND);

        // --------------------
        // Footer
        // --------------------

        uiFooter = UIFooter.CreateObject(uiPanelBottom.gameObject);
        uiFooter.Init();
        // Hint lines handed to the footer, one explaining the invite button and one the search
        // button.
        uiFooter.viewList = new List<string>()
        {
            "招待からあなたの検索用IDを伝えることが出来ます。",
            "検索から対象プレイヤーのIDを入力することで申請を行えます。",
        };

        // The search and back buttons sit 150 units on either side of centre on the bottom panel;
        // their handlers also check for WAIT themselves.
        searchButton = CommonNGUIButton.CreateObject(uiPanelBottom.gameObject);
        searchButton.SetLabel(CommonNGUIButton.ImageIndex.KENSAKU);
        searchButton.SetSeType(SoundManager.SeType.SELECT);
        searchButton.SetClickAction(()=>
            {
                OnSearchButtonClick();
            }
        );
        searchButton.transform.localPosition = new Vector3(150f, 110f, 0f);
        searchButton.transform.localScale = Vector3.one * 1f;

        backButton = CommonNGUIButton.CreateObject(uiPanelBottom.gameObject);
        backButton.SetLabel(CommonNGUIButton.ImageIndex.MODORU);
        backButton.SetSeType(SoundManager.SeType.CANCEL);
        backButton.SetClickAction(() =>
            {
                OnButtonBackClick();
            }
        );
        backButton.transform.localPosition = new Vector3(-150f, 110f, 0f);
        backButton.transform.localScale = Vector3.one * 1f;

        // 背景用画像のセット
        bgSp.sprite = GlobalData.instance.titleBgSp;


        // ステート表示(デバッグ用)
        if (Debug.isDebugBuild)
        {
            // State label pinned to the top-left corner, 100 units below the top edge, and sized
            // to the whole screen.
            debugLabel = CommonNGUILabel.CreateObject(uiPanelOnNGUI.gameObject);
            debugLabel.SetParam(CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.TopLeft );
            debugLabel.SetParam(CommonNGUILabel.ParamType.POS, new Vector3(-UIRoot.Width / 2, UIRoot.Height / 2 - 100, 0f));
            debugLabel.SetParam(CommonNGUILabel.ParamType.SIZE, 26);
            debugLabel.SetParam(CommonNGUILabel.ParamType.COLOR, Color.white);
            debugLabel.SetParam(CommonNGUILabel.ParamType.WIDTH, UIRoot.Width);
            debugLabel.SetParam(CommonNGUILabel.ParamType.HEIGHT, UIRoot.Height);
        }


        // フェードアウト
        yield return StartCoroutine(Fade(0f,0.5f));

        // The 0.5 second fade is waited on, so the network step starts only once the screen is
        // visible.
        ChangeState(State.CONNECT_INIT);
    }

    /// <summary>
    /// Fetches the friend list behind the connect dialog, then, on success, checks each saved
    /// battle user and decides which state the screen enters first.
    /// </summary>
    IEnumerator StartConnectInit()
    {
        yield return StartCoroutine(connectDialog.Show(0.5f));

        connector.Init(ConnectObject.ConnectType.GET_FLIEND_LIST);
        connector.Connect();

        while (connector.isDone == false)
        {
            yield return null;
        }

        if (CheckConnectError())
        {

            // Each saved battle user is looked up with error handling off, so a missing user
            // raises no dialog; users the server reports as missing are collected, removed after
            // the loop and saved once.
            List<string> removeUserList = new List<string>();
            foreach (string userId in GameBattleSaveData.instance.GetBattleUserIdList())
            {
                yield return StartCoroutine(StartConnectGetUserInfo(userId, false));

                // responseCode is compared directly here because CheckConnectError was skipped for
                // these lookups.
                if (connector.responseCode == ConnectObject.ResponseCode.ERROR_NONE_TARGET_USER
                    || connector.responseCode == ConnectObject.ResponseCode.ERROR_NONE_BATTLE_USER
                    )
                {
                    removeUserList.Add(userId);
                }
            }

            if (removeUserList.Count > 0)
            {
                foreach (string userId in removeUserList)
                {
                    GameBattleSaveData.instance.RemoveBattleUserId(userId);
                }
                GameBattleSaveData.instance.Save();
            }

            // Battle user icons in the search dialog are set only after the saved list has been
            // pruned.
            searchDialog.SetBattleUserIcon();

            yield return StartCoroutine(connectDialog.Hide(0.5f));

            listUpdateFlg = true;
            // Local requests that have become accepted are removed and counted; the count drives
            // the message below.
            int deleteNum = FriendSaveData.instance.DeletrTrueRequest();

            // A non-empty reserved user means the reserve dialog opens next; otherwise the screen
            // goes to WAIT.
            viewTargetUserId = FriendSaveData.instance.GetSelectReserveUser();

            State nextState = State.WAIT;
            if (string.IsNullOrEmpty(viewTargetUserId) == false)
            {
                nextState = State.RESERVE_DIALOG;
            }

            // With 2 deleted requests and a reserved user waiting, the message starts with 2 and
            // closing it opens RESERVE_DIALOG; with 0 the next state is entered at once and no
            // message is shown.
            if (deleteNum > 0)
            {
                //ダイアログの表示
                dialogFadeSp.Fade(0f, 0.75f, DIALOG_ANIMETION_TIME);

                message = deleteNum + "人が友達申請を\n承認してくれました。";
                msgNextState = nextState;
                ChangeState(State.MESSAGE_DIALOG);
            }
            else
            {
                ChangeState(nextState);
            }
        }
        else
        {
            // On failure CheckConnectError has already switched state, so this only takes down the
            // connect dialog.
            yield return StartCoroutine(connectDialog.Hide(0.5f));
        }
    }

    void UpdateList()
    {
        // リスト更新チェック
        if (listUpdateFlg)
        {
            // The friend tab lists accepted friends plus sent and received requests, so the count
            // passed to the tab includes pending ones.
            List<FriendState> friendStateList = new List<FriendState>() { FriendState.OK, FriendState.REQUEST, FriendState.REQUESTED };
            List<FriendData> friendList = FriendDataManager.instance.GetFriendList(friendStateList);

            scrollViewer.SetFriendList(friendList);
            scrollViewer.SetBlockList(FriendDataManager.instance.GetBlockList());
            // Repositioning after both lists are set lays out the newly filled entries.
            scrollViewer.SetReposition();

            tabViewer.SetFriendNum(friendList.Count);
            listUpdateFlg = false;
        }
    }

    /// <summary>
    /// Entering WAIT re-enables all the input that EndState turned off when WAIT was last left.
    /// </summary>
    IEnumerator StartWait()
    {
        SetHitEnable(true);
        yield return null;
    }

    /// <summary>
    /// Shows the profile of viewTargetUserId over the dim; when no friend data exists the dialog is
    /// not shown, and only debug builds log it.
    /// </summary>
    IEnumerator StartShowProfileDialog()
    {
        FriendData friendData = FriendDataManager.instance.GetFrinedData(viewTargetUserId);
        if (friendData != null)
        {
            profileDialog.SetFriendData(friendData);

            dialogFadeSp.Fade(0f, 0.75f, DIALOG_ANIMETION_TIME);
            yield return StartCoroutine(profileDialog.Show(DIALOG_ANIMETION_TIME));
        }
        else
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("StartShowProfileDialog error friendData null");
            }
        }

    }

    /// <summary>
    /// The dim fade and the hide run together; the state returns to WAIT only after the hide
    /// finishes.
    /// </summary>
    IEnumerator StartHideProfileDialog()
    {
        dialogFadeSp.Fade(0f, DIALOG_ANIMETION_TIME);

        yield return StartCoroutine(profileDialog.Hide(DIALOG_ANIMETION_TIME));

        ChangeState(State.WAIT);
    }


    /// <summary>
    /// Opens the invitation dialog over the dim; no state change follows until its close callback
    /// runs.
    /// </summary>
    IEnumerator StartShowInvitaDialog()
    {
        dialogFadeSp.Fade(0f, 0.75f, DIALOG_ANIMETION_TIME);

        yield return StartCoroutine(invitaDialog.Show(DIALOG_ANIMETION_TIME));
    }


    IEnumerator StartHideInvitaDialog()
    {
        dialogFadeSp.Fade(0f, DIALOG_ANIMETION_TIME);

        yield return StartCoroutine(invitaDialog.Hide(DIALOG_ANIMETION_TIME));

        ChangeState(State.WAIT);
    }

    /// <summary>
    /// Opens the search dialog over the dim; its callbacks decide the next state.
    /// </summary>
    IEnumerator StartShowSearchDialog()
    {
        dialogFadeSp.Fade(0f, 0.75f, DIALOG_ANIMETION_TIME);

        yield return StartCoroutine(searchDialog.Show(DIALOG_ANIMETION_TIME));
    }

    IEnumerator StartHideSearchDialof()
    {
        dialogFadeSp.Fade(0f, DIALOG_ANIMETION_TIME);

        yield return StartCoroutine(searchDialog.Hide(DIALOG_ANIMETION_TIME));

        ChangeState(State.WAIT);
    }

    /// <summary>
    /// Sends one user-info request for userId along with the player's own id; iconver is the cached
    /// icon version for that user, or 0 when nothing is cached. With errorCheckFlg false the caller
    /// reads connector.responseCode itself, as StartConnectInit does.
    /// </summary>
    IEnumerator StartConnectGetUserInfo(string userId, bool errorCheckFlg = true)
    {
        UserInfoData userInfoData = GlobalData.instance.GetUserInfo(userId);
        connector.Init(ConnectObject.ConnectType.GET_USER_INFO);
        connector.SetTypeFormData("userid", UserData.instance.userInfo.userId);
        connector.SetTypeFormData("iconver", userInfoData == null ? 0 : userInfoData.iconVer);
        connector.SetTypeFormData("targetid", userId);
        connector.Connect();

        while (connector.isDone == false)
        {
            yield return null;
        }

        if (errorCheckFlg)
        {
            CheckConnectError();
        }
    }

    /// <summary>
    /// Hides the search dialog if it is open and sends the code. On success it takes the first
    /// cached user whose friendCode equals the code and opens the request dialog; with no match it
    /// shows a not-found message that leads back to WAIT.
    /// </summary>
    IEnumerator StartConnectSearch()
    {
        if (searchDialog.gameObject.activeSelf)
        {
            yield return StartCoroutine(searchDialog.Hide(DIALOG_ANIMETION_TIME));
        }
        yield return StartCoroutine(connectDialog.Show(0.5f));

        connector.Init(ConnectObject.ConnectType.SEARCH_USER);
        connector.SetTypeFormData("fcode", searchCode);
        connector.Connect();

        while (connector.isDone == false)
        {
            yield return null;
        }

        // The connect dialog is hidden before the error check here, so any error message opens
        // with it already gone.
        yield return StartCoroutine(connectDialog.Hide(0.5f));

        if (CheckConnectError())
        {
            UserInfoData userInfoData = null;
            List<UserInfoData> tmp = GlobalData.instance.GetUserInfoList();
            foreach (UserInfoData info in tmp)
            {
                if (info.friendCode.Equals(searchCode) == false)
                {
                    continue;
                }
                userInfoData = info;
                break;
            }

            if (userInfoData != null)
            {
                viewTargetUserId = userInfoData.userId;
                requestDialog.SetUserInfo(userInfoData);
                ChangeState(State.REQUEST_DIALOG);
            }
            else
            {
                message = "ID：" + searchCode + "のプレイヤーは存在しません。";
                msgNextState = State.WAIT;
                ChangeState(State.MESSAGE_DIALOG);
            }
        }
    }

    /// <summary>
    /// No dim fade here: both ways into this state, the search result and the search dialog's user
    /// callback, come from the open search dialog, which left the dim in place.
    /// </summary>
    IEnumerator StartShowRequestDialog()
    {
        yield return StartCoroutine(requestDialog.Show(DIALOG_ANIMETION_TIME));
    }

    /// <summary>
    /// Closing the request dialog fades the dim out, waits for the hide, and then returns to WAIT.
    /// </summary>
    IEnumerator StartHideRequestDialog()
    {
        dialogFadeSp.Fade(0f, DIALOG_ANIMETION_TIME);

        yield return StartCoroutine(requestDialog.Hide(DIALOG_ANIMETION_TIME));

        ChangeState(State.WAIT);
    }

    /// <summary>
    /// The request, profile and reserve dialogs can each lead here, so whichever one is open is
    /// hidden before the connect dialog appears.
    /// </summary>
    IEnumerator StartConnectRequest()
    {
        if (requestDialog.gameObject.activeSelf)
        {
            yield return StartCoroutine(requestDialog.Hide(DIALOG_ANIMETION_TIME));
        }
        if (profileDialog.gameObject.activeSelf)
        {
            yield return StartCoroutine(profileDialog.Hide(DIALOG_ANIMETION_TIME));
        }
        if (reserveDialog.gameObject.activeSelf)
        {
            yield return StartCoroutine(reserveDialog.Hide(DIALOG_ANIMETION_TIME));
        }
        yield return StartCoroutine(connectDialog.Show(0.5f));

        // Friend data is read before sending, so the message reflects the state the user acted on;
        // a previous state of REQUESTED makes this an acceptance of an incoming request.
        FriendData prevFriendData = FriendDataManager.instance.GetFrinedData(viewTargetUserId);

        connector.Init(ConnectObject.ConnectType.REQUEST_FRIEND);
        connector.SetTypeFormData("friendid", viewTargetUserId);
        connector.Connect();

        while (connector.isDone == false)
        {
            yield return null;
        }

        yield return StartCoroutine(connectDialog.Hide(0.5f));

        if (CheckConnectError())
        {
            listUpdateFlg = true;
            GameCommonData gameCommonData = GameCommonDataManager.instance.GetMyGameCommonData();
            GameCommonData.Type gameCommonType;
            if (prevFriendData != null && prevFriendData.friendState == FriendState.REQUESTED)
            {
                message = "友達申請を承認しました。";
                gameCommonType = GameCommonData.Type.FRIEND_OK_NUM;
            }
            else
            {
                message = "友達申請をしました。";
                gameCommonType = GameCommonData.Type.FRIEND_REQUEST_NUM;
            }
            // The counter treats a missing value as 0: null becomes 1 and a stored 4 becomes 5; a
            // stored value is cast to int.
            object tmp = gameCommonData.GetTmpData(gameCommonType);
            int val = ((tmp == null ? 0 : (int)tmp) + 1);
            gameCommonData.SetData(gameCommonType, val);

            msgNextState = State.WAIT;
            ChangeState(State.MESSAGE_DIALOG);
        }
    }

    /// <summary>
    /// Opens the reserve dialog for viewTargetUserId over the dim; missing friend data leaves it
    /// unshown, and only debug builds log it.
    /// </summary>
    IEnumerator StartShowReserveDialog()
    {
        FriendData friendData = FriendDataManager.instance.GetFrinedData(viewTargetUserId);
        if (friendData != null)
        {
            reserveDialog.SetFriendData(friendData);
            dialogFadeSp.Fade(0f, 0.75f, DIALOG_ANIMETION_TIME);
            yield return StartCoroutine(reserveDialog.Show(DIALOG_ANIMETION_TIME));
        }
        else
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("StartShowReserveDialog error friendData null");
            }
        }
    }

    /// <summary>
    /// Reserving is local only. The user is marked in the save data and the list is flagged; the
    /// next reserved user, if any, becomes the target, so the message closes into another reserve
    /// dialog.
    /// </summary>
    IEnumerator StartExecReserve()
    {
        if (reserveDialog.gameObject.activeSelf)
        {
            yield return StartCoroutine(reserveDialog.Hide(DIALOG_ANIMETION_TIME));
        }

        FriendSaveData.instance.TargetUserReserve(viewTargetUserId);
        listUpdateFlg = true;

        message = "保留しました。";
        viewTargetUserId = FriendSaveData.instance.GetSelectReserveUser();
        if (string.IsNullOrEmpty(viewTargetUserId))
        {
            msgNextState = State.WAIT;
        }
        else
        {
            msgNextState = State.RESERVE_DIALOG;
        }
        ChangeState(State.MESSAGE_DIALOG);

        yield return null;
    }

    /// <summary>
    /// Hides whichever dialog offered blocking, then sends the block request for viewTargetUserId.
    /// </summary>
    IEnumerator StartConnectBlock()
    {
        if (requestDialog.gameObject.activeSelf)
        {
            yield return StartCoroutine(requestDialog.Hide(DIALOG_ANIMETION_TIME));
        }
        if (profileDialog.gameObject.activeSelf)
        {
            yield return StartCoroutine(profileDialog.Hide(DIALOG_ANIMETION_TIME));
        }
        if (reserveDialog.gameObject.activeSelf)
        {
            yield return StartCoroutine(reserveDialog.Hide(DIALOG_ANIMETION_TIME));
        }
        yield return StartCoroutine(connectDialog.Show(0.5f));

        connector.Init(ConnectObject.ConnectType.BLOCK_USER);
        connector.SetTypeFormData("friendid", viewTargetUserId);
        connector.Connect();

        while (connector.isDone == false)
        {
            yield return null;
        }

        yield return StartCoroutine(connectDialog.Hide(0.5f));

        if (CheckConnectError())
        {
            listUpdateFlg = true;

            GameCommonData gameCommonData = GameCommonDataManager.instance.GetMyGameCommonData();
            // The block count uses the same null-as-0 increment as requests.
            GameCommonData.Type gameCommonType = GameCommonData.Type.FRIEND_BLOCK_NUM;
            object tmp = gameCommonData.GetTmpData(gameCommonType);
            int val = ((tmp == null ? 0 : (int)tmp) + 1);
            gameCommonData.SetData(gameCommonType, val);

            message = "ブロックしました。\n解除はブロックリストから\n行えます。";
            msgNextState = State.WAIT;
            ChangeState(State.MESSAGE_DIALOG);
        }
    }

    /// <summary>
    /// Same flow as blocking, but without a counter.
    /// </summary>
    IEnumerator StartConnectUnBlock()
    {
        if (requestDialog.gameObject.activeSelf)
        {
            yield return StartCoroutine(requestDialog.Hide(DIALOG_ANIMETION_TIME));
        }
        if (profileDialog.gameObject.activeSelf)
        {
            yield return StartCoroutine(profileDialog.Hide(DIALOG_ANIMETION_TIME));
        }
        if (reserveDialog.gameObject.activeSelf)
        {
            yield return StartCoroutine(reserveDialog.Hide(DIALOG_ANIMETION_TIME));
        }
        yield return StartCoroutine(connectDialog.Show(0.5f));

        connector.Init(ConnectObject.ConnectType.UNBLOCK_USER);
        connector.SetTypeFormData("friendid", viewTargetUserId);
        connector.Connect();

        while (connector.isDone == false)
        {
            yield return null;
        }

        yield return StartCoroutine(connectDialog.Hide(0.5f));

        if (CheckConnectError())
        {
            listUpdateFlg = true;

            message = "ブロックを解除しました。";
            msgNextState = State.WAIT;
            ChangeState(State.MESSAGE_DIALOG);
        }
    }

    /// <summary>
    /// Only the profile dialog leads here, so only it is hidden; the request is polled every 0.1
    /// seconds rather than every frame.
    /// </summary>
    IEnumerator StartConnectCancel()
    {
        if (profileDialog.gameObject.activeSelf)
        {
            yield return StartCoroutine(profileDialog.Hide(DIALOG_ANIMETION_TIME));
        }
        yield return StartCoroutine(connectDialog.Show(0.5f));

        connector.Init(ConnectObject.ConnectType.CANCEL_FRIEND);
        connector.SetTypeFormData("friendid", viewTargetUserId);
        connector.Connect();

        while (connector.isDone == false)
        {
            yield return new WaitForSeconds(0.1f);
        }

        yield return StartCoroutine(connectDialog.Hide(0.5f));

        if (CheckConnectError())
        {
            listUpdateFlg = true;

            message = "申請をキャンセルしました。";
            msgNextState = State.WAIT;
            ChangeState(State.MESSAGE_DIALOG);
        }
    }

    /// <summary>
    /// Reached from the profile or reserve dialog; a previous state of REQUESTED makes the message
    /// a rejection, and anything else makes it a removal.
    /// </summary>
    IEnumerator StartConnectRemove()
    {
        if (profileDialog.gameObject.activeSelf)
        {
            yield return StartCoroutine(profileDialog.Hide(DIALOG_ANIMETION_TIME));
        }
        if (reserveDialog.gameObject.activeSelf)
        {
            yield return StartCoroutine(reserveDialog.Hide(DIALOG_ANIMETION_TIME));
        }
        yield return StartCoroutine(connectDialog.Show(0.5f));

        FriendData prevFriendData = FriendDataManager.instance.GetFrinedData(viewTargetUserId);

        connector.Init(ConnectObject.ConnectType.REMOVE_FRIEND);
        connector.SetTypeFormData("friendid", viewTargetUserId);
        connector.Connect();

        while (connector.isDone == false)
        {
            yield return new WaitForSeconds(0.1f);
        }

        yield return StartCoroutine(connectDialog.Hide(0.5f));

        if (CheckConnectError())
        {
            listUpdateFlg = true;

            if (prevFriendData != null && prevFriendData.friendState == FriendState.REQUESTED)
            {
                message = "申請を却下しました。";
            }
            else
            {
                message = "友達を解除しました。";
            }

            msgNextState = State.WAIT;
            ChangeState(State.MESSAGE_DIALOG);
        }
    }

    /// <summary>
    /// Maps a finished request to true when the caller may go on with its success path. Ban, forced
    /// update and maintenance set ret false and switch to a terminal error state. Every other error
    /// sets ret false and routes to the message dialog, which returns to WAIT.
    /// </summary>
    bool CheckConnectError()
    {
        bool ret = true;
        // Only errorFlg decides failure; responseCode is inspected only when errorFlg is set.
        if (connector.errorFlg)
        {
            switch (connector.responseCode)
            {
                case ConnectObject.ResponseCode.ERROR_BAN_ACCOUNT_COMMON:
                case ConnectObject.ResponseCode.ERROR_BAN_ACCOUNT_ICON:
                case ConnectObject.ResponseCode.ERROR_BAN_ACCOUNT_NAME:
                    ret = false;
                    ChangeState(State.ERROR_BAN);
                    break;
                case ConnectObject.ResponseCode.ERROR_OVER_FRIEND_NUM:
                    ret = false;
                    message = "友達の数が限界数を\n超えています。";

                    msgNextState = State.WAIT;
                    ChangeState(State.MESSAGE_DIALOG);
                    break;
                case ConnectObject.ResponseCode.ERROR_OVER_TARGET_FRIEND_NUM:
                    ret = false;
                    message = "対象プレイヤーの\n友達の数が限界数を\n超えています。";

                    msgNextState = State.WAIT;
                    ChangeState(State.MESSAGE_DIALOG);
                    break;
                // A missing target user and a missing battle user show the same text.
                case ConnectObject.ResponseCode.ERROR_NONE_TARGET_USER:
                    ret = false;
                    message = "指定IDのプレイヤーが\n存在しません。";

                    msgNextState = State.WAIT;
                    ChangeState(State.MESSAGE_DIALOG);
                    break;
                case ConnectObject.ResponseCode.ERROR_NONE_BATTLE_USER:
                    ret = false;
                    message = "指定IDのプレイヤーが\n存在しません。";

                    msgNextState = State.WAIT;
                    ChangeState(State.MESSAGE_DIALOG);
                    break;
                case ConnectObject.ResponseCode.ERROR_BAN_BATTLE_USER:
                    ret = false;
                    message = "指定IDのプレイヤーが\nアカウント停止中です。";

                    msgNextState = State.WAIT;
                    ChangeState(State.MESSAGE_DIALOG);
                    break;
                case ConnectObject.ResponseCode.ERROR_FORCE_UPDATE:
                    ret = false;
                    ChangeState(State.ERROR_VERSION_UP);
                    break;
                case ConnectObject.ResponseCode.ERROR_MAINTENANCE:
                    ret = false;
                    ChangeState(State.ERROR_MAINTENANCE);
                    break;
                case ConnectObject.ResponseCode.ERROR_COMMON:
                default:
                    ret = false;
                    message = "エラーが発生しました。";

                    msgNextState = State.WAIT;
                    ChangeState(State.MESSAGE_DIALOG);
                    break;
            }
        }
        return ret;
    }

    /// <summary>
    /// メッセージダイアログ表示
    /// </summary>
    IEnumerator StartShowMessageDialog()
    {
        // Any of these dialogs still open is hidden, one after another, before the message
        // appears.
        if (invitaDialog.gameObject.activeSelf)
        {
            yield return StartCoroutine(invitaDialog.Hide(DIALOG_ANIMETION_TIME));
        }
        if (searchDialog.gameObject.activeSelf)
        {
            yield return StartCoroutine(searchDialog.Hide(DIALOG_ANIMETION_TIME));
        }
        if (requestDialog.gameObject.activeSelf)
        {
            yield return StartCoroutine(requestDialog.Hide(DIALOG_ANIMETION_TIME));
        }
        if (profileDialog.gameObject.activeSelf)
        {
            yield return StartCoroutine(profileDialog.Hide(DIALOG_ANIMETION_TIME));
        }
        // The click action is set on every show, so closing always runs StartHideMessageDialog,
        // which uses the msgNextState current at that moment.
        msgDialog.SetClickAction(()=>
            {
                StartCoroutine(StartHideMessageDialog());
            }
        );
        msgDialog.SetMessage(message);
        // Show is not waited on as a coroutine; the wait below covers its animation time.
        msgDialog.Show(DIALOG_ANIMETION_TIME);
        yield return new WaitForSeconds(DIALOG_ANIMETION_TIME);
    }

    /// <summary>
    /// メッセージダイアログ非表示
    /// </summary>
    IEnumerator StartHideMessageDialog()
    {
        // The dim fades out here, so a dialog opened by the next state fades it back in.
        dialogFadeSp.Fade(0f, DIALOG_ANIMETION_TIME);
        msgDialog.Hide(DIALOG_ANIMETION_TIME);
        yield return new WaitForSeconds(DIALOG_ANIMETION_TIME);
        ChangeState(msgNextState);
    }

    /// <summary>
    /// Stops the BGM, fades to opaque, and loads the given scene, or the scene recorded as previous
    /// when none is given; ERROR_COMMON passes Title.
    /// </summary>
    IEnumerator ToBack(string prevScene = "")
    {
        SoundManager.instance.StopBgm(DIALOG_ANIMETION_TIME);

        yield return StartCoroutine(Fade(1f, 0.5f));
        // Cleared once the fade is done, so later Fade calls return at once.
        nguiFade = null;

        if (string.IsNullOrEmpty(prevScene))
        {
            prevScene = TransitonController.prevScene;
        }
        TransitonController.LoadLevel(prevScene);
    }

    IEnumerator StartErrorCommon()
    {
        // Depth 999 lifts the message dialog above all dialogs at 101 but keeps it under the fade
        // at 1000, which ToBack then raises to cover the screen.
        msgDialog.SetDepth(999);
        dialogFadeSp.Fade(0.75f, DIALOG_ANIMETION_TIME);

        string msg = "エラーが発生しました。\nタイトルに戻ります。";
        // Closing this dialog hides it, and once the hide finishes the screen goes to the title
        // scene.
        yield return StartCoroutine(msgDialog.ShowCoroutine(
                DIALOG_ANIMETION_TIME, msg, () =>
                    {
                        StartCoroutine(msgDialog.HideCoroutine(DIALOG_ANIMETION_TIME, ()=>
                            {
                                StartCoroutine(ToBack("Title"));
                            }
                        ));
                    })
        );
    }

    void OnInvitaButtonClick()
    {
        // No state check here; the button sits in the info panel, whose input is off outside WAIT.
        ChangeState(State.INVITA_DIALOG);
    }

    void OnRequestButtonClick(string userId)
    {

    }

    void OnSearchButtonClick()
    {
        // Clicks outside WAIT are ignored, on top of input being disabled in those states.
        if (state != State.WAIT)
        {
            return;
        }
        ChangeState(State.SEARCH_DIALOG);
    }

    void OnButtonBackClick()
    {
        // Leaving is allowed only from WAIT, so no dialog or request is running when the scene
        // changes.
        if (state != State.WAIT)
        {
            return;
        }
        ChangeState(State.TO_BACK);
    }

    // フェードアウト
    static public IEnumerator Fade(float alpha, float time)
    {
        // Without a fade object there is nothing to wait for, so the coroutine ends at once;
        // otherwise it starts the fade and waits its full time.
        if (nguiFade == null)
        {
            yield break;
        }

        nguiFade.Fade(alpha, time);

        yield return new WaitForSeconds(time);
    }

}
