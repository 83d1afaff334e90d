/*
 * Builds one row of the lobby room list for a single RoomInfo. CreateObject instantiates the row
 * prefab under a parent. Init wires the row to the scroll view and creates three labels, the join
 * button and the user icon, then calls UpdateRoomInfo to fill the text. UpdateRoomInfo reads the
 * room's custom properties through PhotonGameManager and renames the GameObject to a number that
 * LobbyRoomListViewer's grid sorts by. A join click disables this row's colliders, then passes the
 * stored roomInfo to each non-null listener in LobbyController.listnerList. Init must run before
 * UpdateRoomInfo or SetClickActionEnable, because both use the objects Init creates.
 */
using UnityEngine;
using System.Collections.Generic;

public class LobbyRoomListContainer : MonoBehaviour {
    /***********************************
	 * member
	 * **********************************/
    // const
    private const float BUTTON_SCALE = 0.7f;

    private const float ICON_SCALE = 0.7f;

    private static readonly Vector3 BUTTON_POS = new Vector3(200, 24, 0);

    private static readonly Vector3 ICON_POS = new Vector3(-260, 6, 0);

    private CommonNGUIButton joinButton;

    private NGUIUserIcon userIcon;
    private CommonNGUILabel userNameLabel;
    private CommonNGUILabel rensyouLabel;
    private CommonNGUILabel playerNumLabel;
    /// <summary>
    /// Layout for the user-name label, applied as one batch by SetParam in Init; the left pivot
    /// anchors the text at POS.
    /// </summary>
    private Dictionary<CommonNGUILabel.ParamType, System.Object> LABEL_PARAM_USER_NAME = new Dictionary<CommonNGUILabel.ParamType, object>() {
        {CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Left},
        {CommonNGUILabel.ParamType.POS, new Vector3(-200, 24, 0)},
        {CommonNGUILabel.ParamType.COLOR, Color.white},
        {CommonNGUILabel.ParamType.SIZE, 38},
        {CommonNGUILabel.ParamType.WIDTH, 300},
        {CommonNGUILabel.ParamType.HEIGHT, 45}
    };
    private Dictionary<CommonNGUILabel.ParamType, System.Object> LABEL_PARAM_RENSYOU = new Dictionary<CommonNGUILabel.ParamType, object>() {
        {CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Left},
        {CommonNGUILabel.ParamType.POS, new Vector3(-190, -28, 0)},
        {CommonNGUILabel.ParamType.COLOR, Color.white},
        {CommonNGUILabel.ParamType.SIZE, 26},
        {CommonNGUILabel.ParamType.WIDTH, 300},
        {CommonNGUILabel.ParamType.HEIGHT, 30}
    };
    /// <summary>
    /// The right pivot anchors the player-count text's right edge at x = 280, so counts of any
    /// width end at the same spot.
    /// </summary>
    private Dictionary<CommonNGUILabel.ParamType, System.Object> LABEL_PARAM_PLAYER_NUM = new Dictionary<CommonNGUILabel.ParamType, object>() {
        {CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Right},
        {CommonNGUILabel.ParamType.POS, new Vector3(280, -28, 0)},
        {CommonNGUILabel.ParamType.COLOR, Color.white},
        {CommonNGUILabel.ParamType.SIZE, 26},
        {CommonNGUILabel.ParamType.WIDTH, 170},
        {CommonNGUILabel.ParamType.HEIGHT, 30}
    };

    // property
    public RoomInfo roomInfo { get; private set; }
    /// <summary>
    /// Set once in Init from the room, then read by UpdateRoomInfo for the label and sort key, and
    /// by LobbyRoomListViewer.SetTabType for filtering.
    /// </summary>
    public Constants.RoundType roundType { get; private set; }

    /***********************************
	 * method
	 * **********************************/
    /*
     * on click
     */
    private void OnClickJoinButton() {
        // クリックアクションを無効にする
        this.SetClickActionEnable(false);

        // クリックリスナーの実行
        foreach (LobbyEvent.LobbyEventListner listner in LobbyController.listnerList) {
            // Null entries in the listener list are skipped.
            if (listner != null) {
                listner.OnJoinRoom(this.roomInfo);
            }
        }
    }

    /*
     * exec
     */
    public void Init(UIScrollView uiScrollView, RoomInfo roomInfo) {
        // scrollview
        UIDragScrollView dragScrollView = base.gameObject.GetComponent<UIDragScrollView>();
        // GetComponent returns null when the component is absent, so the prefab must carry a
        // UIDragScrollView; pointing it at the list's scroll view lets drags on this row scroll
        // the list.
        dragScrollView.scrollView = uiScrollView;
        this.roomInfo = roomInfo;

        // Depth counter: the three labels get depths 1, 2 and 3, leaving 4 for the join button's
        // SetDepth call below.
        int baseDepth = 1;

        // ユーザー名ラベル
        userNameLabel = CommonNGUILabel.CreateObject(base.gameObject);
        userNameLabel.SetParam(LABEL_PARAM_USER_NAME);
        userNameLabel.SetParam(CommonNGUILabel.ParamType.DEPTH, baseDepth++);

        // 連勝数ルームルールラベル
        rensyouLabel = CommonNGUILabel.CreateObject(base.gameObject);
        rensyouLabel.SetParam(LABEL_PARAM_RENSYOU);
        rensyouLabel.SetParam(CommonNGUILabel.ParamType.DEPTH, baseDepth++);

        // プレイヤー数ラベル
        playerNumLabel = CommonNGUILabel.CreateObject(base.gameObject);
        playerNumLabel.SetParam(LABEL_PARAM_PLAYER_NUM);
        playerNumLabel.SetParam(CommonNGUILabel.ParamType.DEPTH, baseDepth++);

        // ボタン
        joinButton = CommonNGUIButton.CreateObject(base.gameObject);
        joinButton.SetLabel(CommonNGUIButton.ImageIndex.SANKA);
        joinButton.gameObject.transform.localPosition = LobbyRoomListContainer.BUTTON_POS;
        joinButton.gameObject.transform.localScale = Vector3.one * LobbyRoomListContainer.BUTTON_SCALE;
        joinButton.SetClickAction(() => {
            this.OnClickJoinButton();
        });
        joinButton.SetSeType(SoundManager.SeType.SELECT);

        // userId取得
        string userId = "-1";
        if (PhotonGameManager.CheckSetTargetPropertie(roomInfo, Constants.CustomPropertyKey.USER_ID)) {
            userId = PhotonGameManager.GetUserIdPropertie(this.roomInfo);
        }

        // ユーザーアイコン
        userIcon = NGUIUserIcon.CreateObject(base.gameObject);
        userIcon.Init(userId, NGUIUserIcon.FrameType.NORMAL);
        userIcon.gameObject.transform.localPosition = LobbyRoomListContainer.ICON_POS;
        userIcon.gameObject.transform.localScale = Vector3.one * LobbyRoomListContainer.ICON_SCALE;

        // depth変更
        baseDepth = joinButton.SetDepth(baseDepth);

        // RoundType
        roundType = PhotonGameManager.GetRoundType(roomInfo);

        // Fills label texts and the sort name immediately, so a new row never shows empty labels.
        this.UpdateRoomInfo();
    }

    /*
     * uodate
     */
    public void UpdateRoomInfo() {
        // Re-reads the room's properties on every call and rewrites all three label texts and the
        // GameObject name from them.
        string userName = string.Empty;
        string rensyou = string.Empty;
        string playerNum = string.Empty;
        int chainNum = 0;
        int roundValue = 0;
        string userId = "-1";
        if (PhotonGameManager.CheckSetTargetPropertie(roomInfo, Constants.CustomPropertyKey.USER_ID)) {
            userId = PhotonGameManager.GetUserIdPropertie(this.roomInfo);
        }

        userIcon.SetUserId(userId);

        // noneUser stays true when USER_NAME is missing or empty; the placeholder text is then
        // shown, and the CHAIN_WIN_NUM text is skipped, so the second label holds only the round
        // name.
        bool noneUser = true;
        if (PhotonGameManager.CheckSetTargetPropertie(roomInfo, Constants.CustomPropertyKey.USER_NAME)) {
            userName = PhotonGameManager.GetUserNamePropertie(this.roomInfo);
            noneUser = string.IsNullOrEmpty(userName);
            if (noneUser) {
                userName = "受付中";
            }
        } else {
            userName = "受付中";
        }

        if (noneUser == false) {
            if (PhotonGameManager.CheckSetTargetPropertie(roomInfo, Constants.CustomPropertyKey.CHAIN_WIN_NUM)) {
                string chainWin = PhotonGameManager.GetWinChain(roomInfo);
                if (string.IsNullOrEmpty(chainWin)) {
                    rensyou += "連勝数なし ";
                } else {
                    chainNum = int.Parse(chainWin);
                    // A missing, empty or zero CHAIN_WIN_NUM value gives the same fixed text; only
                    // counts of 1 or more change chainNum's effect on the sort name.
                    if (chainNum == 0) {
                        rensyou += "連勝数なし ";
                    } else if (chainNum == 1) {
                        rensyou += "1勝中 ";
                    } else {
                        rensyou += Util.CapValue(chainNum, 999) + "連勝中 ";
                    }
                }
            } else {
                rensyou += "連勝数なし ";
            }
        }
        // The round name is appended in every case, so Constants.ROUND_NAME must have an entry for
        // each RoundType a room can carry.
        rensyou += Constants.ROUND_NAME[roundType];
        // roundValue is 1, 2 or 3 for ROUND_12, ROUND_6 and ROUND_3; any other round type leaves
        // it at 0.
        switch (roundType) {
        case Constants.RoundType.ROUND_12:
            roundValue = 1;
            break;
        case Constants.RoundType.ROUND_6:
            roundValue = 2;
            break;
        case Constants.RoundType.ROUND_3:
            roundValue = 3;
            break;
        }

        // An empty room shows no count text at all.
        if (roomInfo.playerCount > 0) {
            playerNum = "入室者数：" + Util.CapValue (roomInfo.playerCount, 99) + "人";
        } else {
            playerNum = string.Empty;
        }

        // update info
        userNameLabel.SetParam(CommonNGUILabel.ParamType.TEXT, userName);
        rensyouLabel.SetParam(CommonNGUILabel.ParamType.TEXT, rensyou);
        playerNumLabel.SetParam(CommonNGUILabel.ParamType.TEXT, playerNum);

        // Sort key = chainNum * 10 + roundValue; for example chainNum 3 in ROUND_6 gives "32", and
        // a row with no user gives just roundValue, such as "3" for ROUND_3. The viewer's grid
        // sorts names numerically descending, so higher chainNum rows come first, and within one
        // chainNum ROUND_3 rows come before ROUND_6 and ROUND_12 rows.
        base.gameObject.name = ((chainNum * 10) + roundValue) + "";
	}

    /**
     * クリックをイネーブルにする
     */
    public void SetClickActionEnable(bool enable) {
        // Both the row and the join button must carry a Collider; turning the row's collider off
        // also stops drag input on it.
        base.gameObject.GetComponent<Collider>().enabled = enable;
        joinButton.GetComponent<Collider>().enabled = enable;
    }

    /***********************************
	 * static method
	 * **********************************/
    /*
	 * コンテナ作成
	 */
    public static LobbyRoomListContainer CreateObject(GameObject parentObj) {
        string resourcePath = "Prefabs/Lobby/LobbyRoomListContainer";
        // The row is created at the origin with the parent's local rotation; its name "0" stays
        // until Init's UpdateRoomInfo sets the real sort key.
        GameObject createObject = Instantiate(Resources.Load(resourcePath), Vector3.zero, parentObj.transform.localRotation) as GameObject;
        createObject.name = "0";

        // Assigning transform.parent keeps the world pose and rewrites local values, so the
        // prefab's local position, rotation and scale are saved here and reapplied after
        // parenting.
        Vector3 setPos = createObject.transform.localPosition;
        Quaternion setRotate = createObject.transform.localRotation;
        Vector3 setScale = createObject.transform.localScale;

        createObject.transform.parent = parentObj.transform;
        createObject.transform.localPosition = setPos;
        createObject.transform.localRotation = setRotate;
        createObject.transform.localScale = setScale;

        return createObject.GetComponent<LobbyRoomListContainer>();
    }
}
