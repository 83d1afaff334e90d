/*
 * Holds the lobby room list inside an NGUI UIGrid. Init stores the scroll view and makes the grid
 * sort children by numeric name, descending. SetRoomList rebuilds one LobbyRoomListContainer per
 * room from PhotonNetwork.GetRoomList, skipping rooms with 7 or more players. SetTabType shows
 * only rows whose roundType matches the tab and counts them in viewNum. dicContainers is the only
 * record of rows, so destruction, click toggling and filtering all go through it. tabType is kept
 * between rebuilds, so a refreshed list keeps the current filter.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LobbyRoomListViewer : MonoBehaviour {
    /***********************************
	 * member
	 * **********************************/
    // property
    public int viewNum { get; private set; }

    // param
    private UIScrollView uiScrollView;

    /// <summary>
    /// Maps each listed RoomInfo to its row; it is cleared and refilled by each SetRoomList call.
    /// </summary>
    private Dictionary<RoomInfo, LobbyRoomListContainer> dicContainers = new Dictionary<RoomInfo, LobbyRoomListContainer>();

    /// <summary>
    /// Starts as ALL, the enum's first value, until SetTabType is called.
    /// </summary>
    private LobbyTabViewer.TabType tabType;

    /***********************************
	 * method
	 * **********************************/
    /*
	 * リポジション
	 */
    private void SetReposition() {
        // repositionNow asks the grid to lay out its active children again, and ResetPosition
        // returns the scroll view to its start, so filtering or rebuilding never leaves the view
        // scrolled past the rows.
        UIGrid uiGrid = base.gameObject.GetComponent<UIGrid>();
        uiGrid.repositionNow = true;
        uiScrollView.ResetPosition();
    }

    /*
    * 初期化
    */
    public void Init(UIScrollView uiScrollView) {
        this.uiScrollView = uiScrollView;
        this.viewNum = 0;

        // gridソート
        UIGrid uiGrid = base.gameObject.GetComponent<UIGrid>();
        // Pairs with the numeric names LobbyRoomListContainer.UpdateRoomInfo gives each row, so
        // rows order by descending sort key.
        uiGrid.customSort = Util.SortByNumericNameDesc;
    }

    /*
     * ルームリストセット
	 */
    public int SetRoomList() {
        // コンテナを全て削除する
        foreach (LobbyRoomListContainer container in this.dicContainers.Values) {
            // Unity's Destroy is deferred until the end of the frame.
            UnityEngine.Object.Destroy(container.gameObject);
        }
        this.dicContainers.Clear();

        List<RoomInfo> roomInfoList = new List<RoomInfo>(PhotonNetwork.GetRoomList()); // 順番を変更するからコピー
        foreach (RoomInfo roomInfo in roomInfoList) {
            // 上限数での部屋は表示しない
            if (roomInfo.playerCount >= 7) {
                // Rooms with 7 or more players get no row and are not counted in the returned
                // total.
                continue;
            }

            LobbyRoomListContainer eventContainer = LobbyRoomListContainer.CreateObject(base.gameObject);
            eventContainer.Init(this.uiScrollView, roomInfo);

            // Dictionary.Add throws ArgumentException if the same RoomInfo appears twice in the
            // list.
            this.dicContainers.Add(roomInfo, eventContainer);
        }  

        // tabtype没択
        this.SetTabType(this.tabType);

        // リポジション
        this.SetReposition();

        // Returns the number of rows built, which can exceed viewNum when a round tab hides some
        // of them.
        return this.dicContainers.Count;
    }

    /*
	 * クリックイベントを有効・無効にする
	 */
    public void SetClickActionEnable(bool enable) {
        foreach (LobbyRoomListContainer container in this.dicContainers.Values) {
            container.SetClickActionEnable(enable);
        }
    }

    /*
     * Tab没択
     */
    public void SetTabType(LobbyTabViewer.TabType tabType) {
        this.tabType = tabType;
        
        // 表示数初期化
        viewNum = 0;

        foreach (LobbyRoomListContainer container in this.dicContainers.Values) {
            switch(tabType) {
            case LobbyTabViewer.TabType.ALL:
                container.gameObject.SetActive(true);
                viewNum++;
                break;
            case LobbyTabViewer.TabType.ROUND3:
                if (container.roundType == Constants.RoundType.ROUND_3) {
                    container.gameObject.SetActive(true);
                    viewNum++;
                } else {
                    container.gameObject.SetActive(false);
                }
                break;
            case LobbyTabViewer.TabType.ROUND6:
                if (container.roundType == Constants.RoundType.ROUND_6) {
                    container.gameObject.SetActive(true);
                    viewNum++;
                } else {
                    container.gameObject.SetActive(false);
                }
                break;
            case LobbyTabViewer.TabType.ROUND12:
                if (container.roundType == Constants.RoundType.ROUND_12) {
                    container.gameObject.SetActive(true);
                    viewNum++;
                } else {
                    container.gameObject.SetActive(false);
                }
                break;
            }

        }

        // リポジション
        this.SetReposition();
    }

    /***********************************
	 * static method
	 * **********************************/
    /*
	 * ビューア作成
	 */
    public static LobbyRoomListViewer CreateObject(GameObject parentObj) {
        string resourcePath = "Prefabs/Lobby/LobbyRoomListViewer";
        // Same transform handling as the row prefab: local pose is saved before parenting and
        // restored after.
        GameObject createObject = Instantiate(Resources.Load(resourcePath), Vector3.zero, parentObj.transform.localRotation) as GameObject;

        Vector3 setPos = createObject.transform.localPosition;
        Quaternion setRotate = createObject.transform.localRotation;
        Vector3 setScale = createObject.transform.localScale;

        createObject.transform.parent = parentObj.transform;
        createObject.transform.localPosition = setPos;
        createObject.transform.localRotation = setRotate;
        createObject.transform.localScale = setScale;

        return createObject.GetComponent<LobbyRoomListViewer>();
    }
}
