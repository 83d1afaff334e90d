/*
 * Represents one row of the friend lobby room list for a single Photon RoomInfo. Init builds three
 * labels, a join button and a user icon under the row and computes the room's round type;
 * UpdateRoomInfo then fills the texts from the room's custom properties. UpdateRoomInfo also
 * renames the GameObject to a numeric key made from the win streak and the round priority, which
 * the list's grid uses for ordering. Clicking join disables this row's colliders and reports the
 * room to every listener in FriendLobbyController.listnerList.
 */
using System.Collections.Generic;

using UnityEngine;

public class FriendLobbyRoomListContainer : MonoBehaviour
{
    private const float BUTTON_SCALE = 0.7f;
    private const float ICON_SCALE = 0.7f;

	/// <summary>
	/// Per-instance layout tables: the name sits at the upper left of the row, the streak text
	/// below it, and the player count right-aligned at x 280.
	/// </summary>
	private Dictionary<CommonNGUILabel.ParamType, object> LABEL_PARAM_USER_NAME = new Dictionary<CommonNGUILabel.ParamType, object>() {
        {CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Left},
        {CommonNGUILabel.ParamType.POS, new Vector3(-200, 20, 0)},
        {CommonNGUILabel.ParamType.COLOR, Color.white},
        {CommonNGUILabel.ParamType.SIZE, 38},
        {CommonNGUILabel.ParamType.WIDTH, 300},
        {CommonNGUILabel.ParamType.HEIGHT, 45},
    };
	private Dictionary<CommonNGUILabel.ParamType, object> LABEL_PARAM_RENSYOU = new Dictionary<CommonNGUILabel.ParamType, object>() {
        {CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Left},
        {CommonNGUILabel.ParamType.POS, new Vector3(-190, -28, 0)},
        {CommonNGUILabel.ParamType.COLOR, Color.white},
        {CommonNGUILabel.ParamType.SIZE, 26},
        {CommonNGUILabel.ParamType.WIDTH, 300},
        {CommonNGUILabel.ParamType.HEIGHT, 30},
    };
	private Dictionary<CommonNGUILabel.ParamType, object> LABEL_PARAM_PLAYER_NUM = new Dictionary<CommonNGUILabel.ParamType, object>() {
        {CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Right},
        {CommonNGUILabel.ParamType.POS, new Vector3(280, -28, 0)},
        {CommonNGUILabel.ParamType.COLOR, Color.white},
        {CommonNGUILabel.ParamType.SIZE, 26},
        {CommonNGUILabel.ParamType.WIDTH, 170},
        {CommonNGUILabel.ParamType.HEIGHT, 30},
    };

    private static readonly Vector3 BUTTON_POS = new Vector3(200, 20, 0);
    private static readonly Vector3 ICON_POS = new Vector3(-260, 6, 0);

    /// <summary>
    /// Set once in Init; the viewer reads it to filter rows by tab.
    /// </summary>
    public RoomInfo roomInfo { get; private set; }
    public Constants.RoundType roundType { get; private set; }

    private CommonNGUIButton joinButton;
    private NGUIUserIcon userIcon;
    private CommonNGUILabel userNameLabel;
    private CommonNGUILabel rensyouLabel;
    private CommonNGUILabel playerNumLabel;

    /// <summary>
    /// Colliders are turned off before notifying, so the row cannot be clicked again; null entries
    /// in the listener list are skipped.
    /// </summary>
    private void OnClickJoinButton() {
        SetClickActionEnable(false);
        foreach (var listner in FriendLobbyController.listnerList) {
            if (listner != null) listner.OnJoinRoom(roomInfo);
        }
    }

    public void Init(UIScrollView uiScrollView, RoomInfo roomInfo) {
        // Hooks the row's drag component to the shared scroll view, so dragging a row scrolls the
        // list.
        var dScrollView = gameObject.GetComponent<UIDragScrollView>();
        dScrollView.scrollView = uiScrollView;

        this.roomInfo = roomInfo;

        // Labels get depths 1, 2 and 3 in creation order, and the join button's widgets stack from
        // 4.
        int depth = 1;

        userNameLabel = CommonNGUILabel.CreateObject(gameObject, true);
        userNameLabel.SetParam(LABEL_PARAM_USER_NAME);
        userNameLabel.SetParam(CommonNGUILabel.ParamType.DEPTH, depth++);

        rensyouLabel = CommonNGUILabel.CreateObject(gameObject, true);
        rensyouLabel.SetParam(LABEL_PARAM_RENSYOU);
        rensyouLabel.SetParam(CommonNGUILabel.ParamType.DEPTH, depth++);

        playerNumLabel = CommonNGUILabel.CreateObject(gameObject, true);
        playerNumLabel.SetParam(LABEL_PARAM_PLAYER_NUM);
        playerNumLabel.SetParam(CommonNGUILabel.ParamType.DEPTH, depth++);

        joinButton = CommonNGUIButton.CreateObject(gameObject, true);
        joinButton.SetLabel(CommonNGUIButton.ImageIndex.SANKA);
        joinButton.transform.localPosition = BUTTON_POS;
        joinButton.transform.localScale = Vector3.one * BUTTON_SCALE;
        joinButton.SetClickAction(() => OnClickJoinButton());
        joinButton.SetSeType(SoundManager.SeType.SELECT);

        userIcon = NGUIUserIcon.CreateObject(gameObject);
        // Starts with user id "-1"; UpdateRoomInfo replaces it with the room's USER_ID property
        // when that is present.
        userIcon.Init("-1", NGUIUserIcon.FrameType.NORMAL);
        userIcon.transform.localPosition = ICON_POS;
        userIcon.transform.localScale = Vector3.one * ICON_SCALE;

        depth = joinButton.SetDepth(depth);

        // Must come before UpdateRoomInfo, which reads roundType for the round name and the sort
        // priority.
        roundType = PhotonGameManager.GetRoundType(roomInfo);

        UpdateRoomInfo();
    }

    /// <summary>
    /// Can be called again to refresh from the same RoomInfo; every label text and the object name
    /// are rewritten each time.
    /// </summary>
    public void UpdateRoomInfo() {
        string userName = string.Empty;
        string rensyou = string.Empty;
        string playerNum = string.Empty;

        int winChain = 0;
        int roundPriority = 0;

        string userId = "-1";

        if (PhotonGameManager.CheckSetTargetPropertie(roomInfo, Constants.CustomPropertyKey.USER_ID)) {
            userId = PhotonGameManager.GetUserIdPropertie(roomInfo);
        }

        userIcon.SetUserId(userId);

        // Stays true when USER_NAME is missing or empty; in both cases a fixed fallback text is
        // shown, the streak part is skipped and winChain stays 0.
        bool isEmptyUserName = true;

        if (PhotonGameManager.CheckSetTargetPropertie(roomInfo, Constants.CustomPropertyKey.USER_NAME)) {
            userName = PhotonGameManager.GetUserNamePropertie(roomInfo);

            isEmptyUserName = string.IsNullOrEmpty(userName);

            if (isEmptyUserName) {
                userName = "受付中";
            }
        } else {
            userName = "受付中";
        }

        if (!isEmptyUserName) {
            // A missing, empty or zero streak shares one text, 1 has its own text, and larger
            // values go through Util.CapValue with 999 before the suffix.
            if (PhotonGameManager.CheckSetTargetPropertie(roomInfo, Constants.CustomPropertyKey.CHAIN_WIN_NUM)) {

                string chainStr = PhotonGameManager.GetWinChain(roomInfo);

                if (string.IsNullOrEmpty(chainStr)) {
                    rensyou += "連勝数なし ";
                } else {
                    winChain = int.Parse(chainStr);

                    if (winChain == 0) {
                        rensyou += "連勝数なし ";
                    } else if (winChain == 1) {
                        rensyou += "1勝中 ";
                    } else {
                        rensyou += Util.CapValue(winChain, 999) + "連勝中 ";
                    }
                }
            } else {
                rensyou += "連勝数なし ";
            }
        }

        // Appended in every case, so rooms without a name still show their round name; ROUND_NAME
        // needs an entry for every round type.
        rensyou += Constants.ROUND_NAME[roundType];

        // Round types outside these three cases keep priority 0.
        switch (roundType) {
        case Constants.RoundType.ROUND_12: {
            roundPriority = 1;
            break;
        }
        case Constants.RoundType.ROUND_6: {
            roundPriority = 2;
            break;
        }
        case Constants.RoundType.ROUND_3: {
            roundPriority = 3;
            break;
        }
        }

        // Empty rooms show no count; any other count goes through Util.CapValue with 99.
        if (roomInfo.playerCount > 0) {
            playerNum = "入室者数：" + Util.CapValue(roomInfo.playerCount, 99) + "人";
        } else {
            playerNum = string.Empty;
        }

        userNameLabel.SetParam(CommonNGUILabel.ParamType.TEXT, userName);
        rensyouLabel.SetParam(CommonNGUILabel.ParamType.TEXT, rensyou);
        playerNumLabel.SetParam(CommonNGUILabel.ParamType.TEXT, playerNum);

        // The sort key is the streak times ten plus the priority: 5 wins in ROUND_3 gives 53 and 5
        // wins in ROUND_12 gives 51, so the streak dominates and the round breaks ties. This uses
        // the parsed streak, not the capped display value.
        gameObject.name = (winChain * 10 + roundPriority).ToString();
    }

    /// <summary>
    /// Switches the row's own collider and the join button's collider together.
    /// </summary>
    public void SetClickActionEnable(bool enable) {
        gameObject.GetComponent<Collider>().enabled = enable;
        joinButton.GetComponent<Collider>().enabled = enable;
    }

    public static FriendLobbyRoomListContainer CreateObject(GameObject parentObj) {
        var path = "Prefabs/FriendLobby/FriendLobbyRoomListContainer";
        var newObject = (GameObject)MonoBehaviour.Instantiate(Resources.Load(path), Vector3.zero, parentObj.transform.localRotation);

        // Gives the row a numeric name from the start; UpdateRoomInfo later replaces it with the
        // sort key.
        newObject.name = "0";

        // Captured before reparenting because setting transform.parent keeps world values;
        // restoring them applies the prefab's local layout under the new parent.
        Vector3 pos = newObject.transform.localPosition;
        Quaternion rot = newObject.transform.localRotation;
        Vector3 scale = newObject.transform.localScale;

        newObject.transform.parent = parentObj.transform;
        newObject.transform.localPosition = pos;
        newObject.transform.localRotation = rot;
        newObject.transform.localScale = scale;

        return newObject.GetComponent<FriendLobbyRoomListContainer>();
    }
}
