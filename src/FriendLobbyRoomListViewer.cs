/*
 * Builds and filters the friend lobby room list inside an NGUI scroll view. SetRoomList rebuilds
 * one FriendLobbyRoomListContainer, keyed by RoomInfo, for each Photon room that has fewer than
 * seven players and whose serialized permission list contains the current user. SetTabType then
 * shows only the rows matching the chosen round and counts them in viewNum, and both methods
 * re-run the grid layout. Init must come first, because it stores the scroll view and installs the
 * grid's custom sort.
 */
using System.Collections.Generic;

using UnityEngine;

public class FriendLobbyRoomListViewer : MonoBehaviour
{
    private UIScrollView uiScrollView;
    /// <summary>
    /// Holds only the rows built by the latest SetRoomList; each one is destroyed before the next
    /// rebuild.
    /// </summary>
    private Dictionary<RoomInfo, FriendLobbyRoomListContainer> dicContainers =
        new Dictionary<RoomInfo, FriendLobbyRoomListContainer>();

    private FriendLobbyTabViewer.TabType tabType;

    public int viewNum { get; private set; }

    /// <summary>
    /// Asks the grid to lay out again and resets the scroll position when every row fits in the
    /// panel, e.g. 4 rows with cellHeight 100 (400 in all) in a view 500 high. The count includes
    /// rows hidden by the current tab.
    /// </summary>
    private void SetReposition() {
        var uiGrid = this.gameObject.GetComponent<UIGrid>();
        uiGrid.repositionNow = true;

        if (dicContainers.Count * uiGrid.cellHeight <= uiScrollView.panel.GetViewSize().y) {
            uiScrollView.ResetPosition();
        }
    }

    public void Init(UIScrollView uiScrollView) {
        this.uiScrollView = uiScrollView;
        var uiGrid = this.gameObject.GetComponent<UIGrid>();
        // Ordering follows the numeric names that rows give themselves in UpdateRoomInfo.
        uiGrid.customSort = Util.SortByNumericNameDesc;
    }

    /// <summary>
    /// Returns the number of rows built, not the number visible under the current tab.
    /// </summary>
    public int SetRoomList() {
        foreach(var container in dicContainers.Values) {
            Destroy(container.gameObject);
        }

        dicContainers.Clear();

        var userId = UserData.instance.userInfo.userId;

        foreach (var roomInfo in PhotonNetwork.GetRoomList()) {

            if (!PhotonGameManager.CheckSetTargetPropertie(roomInfo, Constants.CustomPropertyKey.PERMISSION_USER_ID)) continue;
            // Rooms with 7 or more players are skipped.
            if (roomInfo.playerCount >= 7) continue;

            bool permissonFlg = false;

            var permissonUserId = PhotonGameManager.GetPermissonUserId(roomInfo);

            if (string.IsNullOrEmpty(permissonUserId)) continue;

            // The permission value is read as a count followed by that many strings, and reading
            // stops at the first string equal to the current user id.
            Util.Desirialize(
                permissonUserId,
            (r) => {
                var num = r.ReadInt32();
                for (int i = 0; i < num; i++) {
                    if (!userId.Equals(r.ReadString())) continue;
                    permissonFlg = true;
                    break;
                }
            });

            if (!permissonFlg) continue;

            var container = FriendLobbyRoomListContainer.CreateObject(gameObject);
            container.Init(uiScrollView, roomInfo);
            dicContainers.Add(roomInfo, container);
        }

        SetReposition();

        return dicContainers.Count;
    }

    public void SetClickActionEnable(bool enable) {
        foreach (var contianer in dicContainers.Values) {
            contianer.SetClickActionEnable(enable);
        }
    }

    /// <summary>
    /// viewNum restarts at 0 and counts only activated rows; a tab value not handled below leaves
    /// rows as they were and does not count them.
    /// </summary>
    public void SetTabType(FriendLobbyTabViewer.TabType tabType) {
        this.tabType = tabType;

        viewNum = 0;

        foreach (var container in dicContainers.Values) {
            switch (tabType) {
            case FriendLobbyTabViewer.TabType.ALL: {
                container.gameObject.SetActive(true);
                viewNum++;
                break;
            }
            case FriendLobbyTabViewer.TabType.ROUND3: {
                if (container.roundType == Constants.RoundType.ROUND_3) {
                    container.gameObject.SetActive(true);
                    viewNum++;
                } else {
                    container.gameObject.SetActive(false);
                }
                break;
            }
            case FriendLobbyTabViewer.TabType.ROUND6: {
                if (container.roundType == Constants.RoundType.ROUND_6) {
                    container.gameObject.SetActive(true);
                    viewNum++;
                } else {
                    container.gameObject.SetActive(false);
                }
                break;
            }
            case FriendLobbyTabViewer.TabType.ROUND12: {
                if (container.roundType == Constants.RoundType.ROUND_12) {
                    container.gameObject.SetActive(true);
                    viewNum++;
                } else {
                    container.gameObject.SetActive(false);
                }
                break;
            }
            }
        }

        SetReposition();
    }

    /// <summary>
    /// Uses the same reparenting pattern as the row, so the prefab's local transform values survive
    /// the parent change.
    /// </summary>
    public static FriendLobbyRoomListViewer CreateObject(GameObject parentObj) {
        var path = "Prefabs/FriendLobby/FriendLobbyRoomListViewer";
        var newObject = (GameObject)MonoBehaviour.Instantiate(Resources.Load(path), Vector3.zero, parentObj.transform.localRotation);

        Vector3 pos = newObject.transform.localPosition;
        Quaternion rot = newObject.transform.localRotation;
        Vector3 scale = newObject.transform.localScale;

        newObject.transform.parent = parentObj.transform;
        newObject.transform.localPosition = pos;
        newObject.transform.localRotation = rot;
        newObject.transform.localScale = scale;

        return newObject.GetComponent<FriendLobbyRoomListViewer>();
    }
}
