/*
 * Drives the record screen as a small state machine: ChangeState sets the state and StartState
 * launches the coroutine or dialog for it, and those coroutines call ChangeState again to move on.
 * On entry the screen builds its UI, fades in, and resolves which user's record to show; the
 * signed-in user's record is shown without a request, while any other user is first fetched with
 * two server requests. A failed request routes through CheckConnectError, which sets the shared
 * message and msgNextState fields before switching to a dialog or error state. Every frame, Update
 * can force the common error state, which ends by returning to the title scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RecordController : MonoBehaviour
{
    private enum State
    {
        INIT,
        INIT_CONNECT,
        WAIT,
        TO_BACK,
        MESSAGE_DIALOG,
        ERROR_COMMON,
        ERROR_VERSION_UP,
        ERROR_MAINTENANCE,
        ERROR_BAN,
    }

    /// <summary>
    /// Static so that the static Fade can reach it; ToBack nulls it before loading the next scene,
    /// after which Fade yields break at once.
    /// </summary>
    private static NGUIFadeObject nguiFade;

    [SerializeField] private UIScrollView uiPanelScrollView;
    [SerializeField] private UIPanel uiPanelCentor;
    [SerializeField] private UIPanel uiPanelOnNGUI;
    [SerializeField] private UIPanel uiPanelTop;
    [SerializeField] private UIPanel uiPanelBottom;
    [SerializeField] private SpriteRenderer bgSp;

    private State state;

    private RecordScrollViewer scrollViewer;
    private CommonNGUIVarticalScrollBar scrollbar;
    private CommonNGUISprite dialogFadeSp;
    private ConnectObject connector;
    private NGUIConnectDialog connectDialog;
    private UIHeader uiHeader;
    private UIFooter uiFooter;

    private CommonNGUIButton backButtom;
    private RecordUserInfo userInfoViewer;

    private CommonNGUIDialog msgDialog;
    private string message = string.Empty;
    /// <summary>
    /// State entered after the message dialog closes; it must be assigned before switching to
    /// MESSAGE_DIALOG.
    /// </summary>
    private State msgNextState = State.WAIT;

    private string targetUserId = string.Empty;

    private void Awake()
    {
        ChangeState(State.INIT);
    }

    /// <summary>
    /// Once the state is ERROR_COMMON this check stops firing, and StartErrorCommon leaves through
    /// ToBack without changing state, so the error dialog is built only once.
    /// </summary>
    private void Update()
    {
        if (state != State.ERROR_COMMON)
        {
            if(MyBugReporterManager.instance.ExistErrorLog())
            {
                ChangeState(State.ERROR_COMMON);
            }
        }
    }

    /// <summary>
    /// EndState sees the next state while the old one is still current, and state is assigned
    /// before StartState, because StartState switches on the new state and gets the previous one as
    /// its argument.
    /// </summary>
    private void ChangeState(State nextState)
    {
        EndState(nextState);
        var prevState = state;
        state = nextState;
        StartState(prevState);
    }

    private void EndState(State nextState)
    {

    }

    /// <summary>
    /// A coroutine started here runs synchronously up to its first yield, so a state that calls
    /// ChangeState before yielding finishes its switch before this call returns.
    /// </summary>
    private void StartState(State prevState)
    {
        switch (state)
        {
            case State.INIT:
                StartCoroutine(InitCorutine());
                break;
            case State.INIT_CONNECT:
                StartCoroutine(StartConnectInit());
                break;
            case State.WAIT:
                break;
            case State.TO_BACK:
                StartCoroutine(ToBack());
                break;
            case State.MESSAGE_DIALOG:
                StartCoroutine(StartShowMessageDialog());
                break;
            case State.ERROR_COMMON:
                StartCoroutine(StartErrorCommon());
                break;
            case State.ERROR_VERSION_UP:
                {
                    // The version-up, maintenance and ban dialogs go on the NGUI overlay panel at
                    // depth 100 and have no click handling here, so no later state is reached from
                    // them.
                    var dialog = CommonNGUIUpdateDialog.CreateObject(uiPanelOnNGUI.gameObject);
                    dialog.Init();
                    dialog.SetDepth(100);
                    StartCoroutine(dialog.Show(0.3f));
                }
                break;
            case State.ERROR_MAINTENANCE:
                {
                    var dialog = CommonNGUIMaintenanceDialog.CreateObject(uiPanelOnNGUI.gameObject);
                    dialog.Init(MaintenanceData.instance.type);
                    dialog.SetDepth(100);
                    StartCoroutine(dialog.Show(0.3f));
                }
                break;
            case State.ERROR_BAN:
                {
                    var dialog = NGUIBanDialog.CreateObject(uiPanelOnNGUI.gameObject);
                    dialog.Init(0.8f);
                    dialog.SetDepth(100);
                    StartCoroutine(dialog.Show(0.3f));
                }
                break;
        }
    }

    private IEnumerator InitCorutine()
    {
        // Fully opaque at depth 1000 so the screen stays covered while it is built; the Fade call
        // at the end reveals it over 0.5 seconds.
        nguiFade = NGUIFadeObject.CreateObject(uiPanelOnNGUI.gameObject);
        nguiFade.SetAlpha(1f);
        nguiFade.SetDepth(1000);

        uiHeader = UIHeader.CreateObject(uiPanelTop.gameObject);
        uiHeader.Init(UIHeader.CaptionType.RECORD);
        uiFooter = UIFooter.CreateObject(uiPanelBottom.gameObject);
        uiFooter.Init();
        uiFooter.viewList = new List<string>
        {
            "全国対戦や友達対戦でのプレイ情報です。",
            "段位は連勝数から算出されています。"
        };

        // Full-screen dimmer at depth 99, one below the dialogs at 100; it starts clear and is
        // faded to 0.75 behind dialogs and back to 0 when they close.
        dialogFadeSp = CommonNGUISprite.CreateObject(uiPanelCentor.gameObject);
        dialogFadeSp.Init("UI", "fade");
        dialogFadeSp.SetSpriteType(UISprite.Type.Sliced);
        dialogFadeSp.SetImageSize(UIRoot.Width, UIRoot.Height);
        dialogFadeSp.SetColor(Color.clear);
        dialogFadeSp.SetDepth(99);

        SoundManager.instance.PlayBgm(SoundManager.BgmType.OTHER, 0.75f);

        // An empty id or "-1" means the signed-in user.
        if (string.IsNullOrEmpty(GlobalData.instance.targetRecordUserid) || "-1".Equals(GlobalData.instance.targetRecordUserid))
        {
            GlobalData.instance.targetRecordUserid = UserData.instance.userInfo.userId;
        }
        targetUserId = GlobalData.instance.targetRecordUserid;
        // Resetting to "-1" makes the next visit default to the signed-in user unless another
        // screen sets a target first.
        GlobalData.instance.targetRecordUserid = "-1";

        connector = ConnectObject.CreateObject();
        connectDialog = NGUIConnectDialog.CreateObject(uiPanelCentor.gameObject);
        connectDialog.Init();
        connectDialog.SetDepth(100);

        //Scrollbar
        scrollbar = CommonNGUIVarticalScrollBar.CreateObject(uiPanelCentor.gameObject);
        var scrollViewPanel = uiPanelScrollView.GetComponent<UIPanel>();
        // The bar is 10 units shorter than the panel, rounded up; a height of 600.4 gives 591, and
        // a width of 640 puts the bar at x 310.
        scrollbar.SetVarticalSize(Mathf.CeilToInt(scrollViewPanel.height - 10f));
        scrollbar.transform.localPosition = new Vector3(scrollViewPanel.width / 2 - 10f, -82f, 0);
        uiPanelScrollView.verticalScrollBar = scrollbar.GetUIScrollBar();

        //Button
        backButtom = CommonNGUIButton.CreateObject(uiPanelBottom.gameObject);
        backButtom.SetLabel(CommonNGUIButton.ImageIndex.MODORU);
        backButtom.transform.localScale = Vector3.one * 1f;
        backButtom.transform.localPosition = new Vector3(0, 110, 0);
        backButtom.SetSeType(SoundManager.SeType.CANCEL);
        backButtom.SetClickAction(() =>
        {
            ChangeState(State.TO_BACK);
        });

        //Msg Dialog
        msgDialog = CommonNGUIDialog.CreateObject(uiPanelCentor.gameObject, false);
        msgDialog.Init(true, 0.8f);
        msgDialog.SetSize(480, 320, false);
        msgDialog.SetHitSize(UIRoot.Width, UIRoot.Height);
        msgDialog.SetDepth(100);

        userInfoViewer = RecordUserInfo.CreateObject(uiPanelCentor.gameObject);
        userInfoViewer.Init();
        userInfoViewer.transform.localPosition = Vector3.up * 250f;

        bgSp.sprite = GlobalData.instance.titleBgSp;
        yield return StartCoroutine(Fade(0f, 0.5f));

        ChangeState(State.INIT_CONNECT);
    }

    private IEnumerator StartConnectInit()
    {
        UserInfoData targetUserInfo = null;
        // The signed-in user's data is already held locally, so this branch makes no request and
        // reaches WAIT before yielding.
        if(UserData.instance.userInfo.userId.Equals(targetUserId))
        {
            scrollViewer = RecordScrollViewer.CreateObject(uiPanelScrollView.gameObject);
            scrollViewer.Init(uiPanelScrollView, targetUserId);

            targetUserInfo = UserData.instance.userInfo;

            userInfoViewer.SetUser(targetUserInfo);
            ChangeState(State.WAIT);
        }
        else
        {
            dialogFadeSp.Fade(0.75f, 0.3f);
            yield return StartCoroutine(connectDialog.Show(0.5f));

            connector.Init(ConnectObject.ConnectType.GET_USER_RECORD);
            connector.SetTypeFormData("targetid", targetUserId);
            connector.Connect(3);
            // Polled once per frame until the request finishes.
            while (!connector.isDone)
            {
                yield return null;
            }

            // A true result lets the load go on; on false, CheckConnectError has already switched
            // state.
            if (CheckConnectError())
            {
                // The second request reuses the same connector, so it is started only after the
                // first has finished and been checked.
                connector.Init(ConnectObject.ConnectType.LOAD_GAME_DATA);
                connector.SetTypeFormData("targetid", targetUserId);
                connector.Connect(3);
                while (!connector.isDone)
                {
                    yield return null;
                }

                scrollViewer = RecordScrollViewer.CreateObject(uiPanelScrollView.gameObject);
                scrollViewer.Init(uiPanelScrollView, targetUserId);

                dialogFadeSp.Fade(0f, 0.3f);
                yield return StartCoroutine(connectDialog.Hide(0.5f));

                // Read by id after both requests have finished.
                targetUserInfo = UserInfoData.GetUserInfo(targetUserId);
                userInfoViewer.SetUser(targetUserInfo);
                ChangeState(State.WAIT);
            }
            else
            {
                // Not awaited, so the dialog hides while the error state chosen by
                // CheckConnectError runs.
                StartCoroutine(connectDialog.Hide(0.5f));
            }
        }
    }

    /// <summary>
    /// With no argument the scene recorded in TransitonController.prevScene is used;
    /// StartErrorCommon passes "Title" directly.
    /// </summary>
    private IEnumerator ToBack(string prevScene = "")
    {
        if (string.IsNullOrEmpty(prevScene))
        {
            prevScene = TransitonController.prevScene;
        }

        // BGM is stopped only for a return to the title.
        if (prevScene.Equals("Title"))
        {
            SoundManager.instance.StopBgm(0.3f);
        }

        // The fade here is TitleController's, not this class's.
        yield return StartCoroutine(TitleController.Fade(1f, 0.5f));
        nguiFade = null;
        TransitonController.LoadLevel(prevScene, false, 0f);
    }

    private IEnumerator StartShowMessageDialog()
    {
        // Closing the dialog is what moves on, to the state in msgNextState; with TO_BACK it
        // leaves the screen.
        msgDialog.SetClickAction(() => StartCoroutine(StartHideMessageDialog()));
        msgDialog.SetMessage(message);
        msgDialog.Show(0.3f);
        yield return new WaitForSeconds(0.3f);
    }

    private IEnumerator StartHideMessageDialog()
    {
        // Clears the dimmer raised in StartConnectInit together with the dialog.
        dialogFadeSp.Fade(0f, 0.3f);
        msgDialog.Hide(0.3f);
        yield return new WaitForSeconds(0.3f);
        ChangeState(msgNextState);
    }

    private IEnumerator StartErrorCommon()
    {
        // Moving the dialog to the overlay panel at depth 999 puts it above the other dialogs but
        // still under the fade object at 1000.
        msgDialog.transform.SetParent(uiPanelOnNGUI.transform);
        msgDialog.SetDepth(999);
        dialogFadeSp.Fade(0.75f, 0.3f);
        string msg = "エラーが発生しました。\nタイトルに戻ります。";
        // Chain: show the message, hide on click, then return to the title, which also stops the
        // BGM.
        yield return StartCoroutine(msgDialog.ShowCoroutine(0.3f, msg, () =>
        {
            StartCoroutine(msgDialog.HideCoroutine(0.3f, () =>
            {
                StartCoroutine(ToBack("Title"));
            }));
        }));
    }

    /// <summary>
    /// Returns true when there was no error or the response code was ERROR_COMMON; any other error
    /// code returns false after switching state itself.
    /// </summary>
    private bool CheckConnectError()
    {
        bool result = true;
        if (connector.errorFlg)
        {
            switch (connector.responseCode)
            {
                // ERROR_COMMON leaves result true, so the caller proceeds with the next request.
                case ConnectObject.ResponseCode.ERROR_COMMON:
                    break;
                case ConnectObject.ResponseCode.ERROR_NONE_TARGET_USER:
                case ConnectObject.ResponseCode.ERROR_NONE_BATTLE_USER:
                    result = false;
                    message = "指定プレイヤーは\n存在しません。";
                    msgNextState = State.TO_BACK;
                    ChangeState(State.MESSAGE_DIALOG);
                    break;
                case ConnectObject.ResponseCode.ERROR_BAN_BATTLE_USER:
                    result = false;
                    message = "指定プレイヤーは\nアカウント停止中です。";
                    msgNextState = State.TO_BACK;
                    ChangeState(State.MESSAGE_DIALOG);
                    break;
                case ConnectObject.ResponseCode.ERROR_FORCE_UPDATE:
                    result = false;
                    ChangeState(State.ERROR_VERSION_UP);
                    break;
                case ConnectObject.ResponseCode.ERROR_MAINTENANCE:
                    result = false;
                    ChangeState(State.ERROR_MAINTENANCE);
                    break;
                case ConnectObject.ResponseCode.ERROR_BAN_ACCOUNT_COMMON:
                case ConnectObject.ResponseCode.ERROR_BAN_ACCOUNT_ICON:
                case ConnectObject.ResponseCode.ERROR_BAN_ACCOUNT_NAME:
                    result = false;
                    ChangeState(State.ERROR_BAN);
                    break;
                // Any unlisted error code shows a general message and then leaves the screen.
                default:
                    result = false;
                    message = "エラーが発生しました。";
                    msgNextState = State.TO_BACK;
                    ChangeState(State.MESSAGE_DIALOG);
                    break;
            }


        }
        return result;
    }

    /// <summary>
    /// Waits the full fade time after starting the fade, so a caller that yields on it resumes once
    /// the fade is over.
    /// </summary>
    public static IEnumerator Fade(float alpha, float time)
    {
        if(nguiFade == null)
        {
            yield break;
        }
        nguiFade.Fade(alpha, time, 0f);
        yield return new WaitForSeconds(time);
    }
}
