/*
 * Splits a list of users into groups of five and builds one container object per group under this
 * grid. Friend and block users are kept in two separate container lists, and only the containers
 * of the selected tab are active. Init must run before SetFriendList or SetBlockList, because each
 * new container is given the scroll view and the tap callback stored by Init. Switching tabs
 * toggles which list is active, then asks the grid to lay out again and resets the scroll view.
 */
using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// フレンド画面のフレンド達をスクロールビューワー
/// </summary>
public class FriendScrollViewer : MonoBehaviour {
    public enum TabType {
        FREID,
        BLOCK,
    }

    /// <summary>
    /// Users per container; for example, 12 users split into groups of 5, 5 and 2, giving three
    /// containers.
    /// </summary>
    public const int CONTAINER_ICON_NUM = 5;

    /// <summary>
    /// Starts as the first enum value until InitTab or OnTabClick sets it; it decides whether newly
    /// built containers start active.
    /// </summary>
    private TabType tabType;
    private UIScrollView uiScrollView;
    private List<FriendScrollContainer> friendContainer = new List<FriendScrollContainer>();
    private List<FriendScrollContainer> blockContainer = new List<FriendScrollContainer>();

    //ユーザーアイコンタップ時のアクション
    private System.Action<string> onUserIconClick;

    /// <summary>
    /// Each container fills one 600×140 grid cell.
    /// </summary>
    public void Init(UIScrollView uiScrollView, System.Action<string> onUserIconClick) {
        this.uiScrollView = uiScrollView;
        this.onUserIconClick = onUserIconClick;

        //グリッド初期設定
        UIGrid uiGrid = gameObject.GetComponent<UIGrid>();
        uiGrid.cellWidth = 600f;
        uiGrid.cellHeight = 140f;
    }

    /// <summary>
    /// フレンドリスト反映
    /// </summary>
    public void SetFriendList(List<FriendData> friendList) {

        //削除
        int increCount = 0;
        // Old containers are destroyed first, so a repeated call replaces the list instead of
        // adding to it.
        foreach(FriendScrollContainer container in friendContainer) { container.DestroyObject(); }
        friendContainer.Clear();

        //フレンドリストを5人ローテで分割
        List<List<FriendData>> containerUserList = new List<List<FriendData>>();
        for(int i = 0; i < friendList.Count; i++) {
            if(containerUserList.Count <= increCount) { containerUserList.Add(new List<FriendData>());}

            containerUserList[increCount].Add(friendList[i]);
            if((i+1) % CONTAINER_ICON_NUM == 0) {increCount++;}//カウント
        }

        //再生成
        increCount = 0;
        // Containers built while the block tab is shown start hidden.
        bool active = tabType == TabType.FREID;
        foreach(List<FriendData> userList in containerUserList) {
            FriendScrollContainer container = FriendScrollContainer.CreateObject(gameObject);
            // Containers get sequence numbers 0, 1, 2… in creation order.
            container.Init(uiScrollView, userList, increCount++, onUserIconClick);
            friendContainer.Add(container);

            container.gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// ブロック反映
    /// </summary>
    public void SetBlockList(List<FriendData> blockList) {

        //削除
        int increCount = 0;
        // Same rebuild as SetFriendList, kept in its own list so the friend containers stay
        // untouched.
        foreach(FriendScrollContainer container in blockContainer) { container.DestroyObject(); }
        blockContainer.Clear();

        //ブロックリストを5人ローテで分割
        List<List<FriendData>> containerUserList = new List<List<FriendData>>();
        for(int i = 0; i < blockList.Count; i++) {
            if(containerUserList.Count <= increCount) { containerUserList.Add(new List<FriendData>());}

            containerUserList[increCount].Add(blockList[i]);
            if((i+1) % CONTAINER_ICON_NUM == 0) {increCount++;}//カウント
        }

        //再生成
        increCount = 0;
        bool active = tabType == TabType.BLOCK;
        foreach(List<FriendData> userList in containerUserList) {
            FriendScrollContainer container = FriendScrollContainer.CreateObject(gameObject);
            container.Init(uiScrollView, userList, increCount++, onUserIconClick);
            blockContainer.Add(container);

            container.gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// 中身の操作禁止判定
    /// </summary>
    /// <param name="enabled"></param>
    public void SetHitEnable(bool enabled) {
        // Hidden containers are switched as well, so they keep the same state when their tab is
        // shown.
        foreach(FriendScrollContainer container in friendContainer) { container.SetHitEnable(enabled); }
        foreach(FriendScrollContainer container in blockContainer) { container.SetHitEnable(enabled); }
    }

    //---------------
    // タブ関係
    //---------------

    /// <summary>
    /// タブ初期化
    /// </summary>
    /// <param name="tabType"></param>
    public void InitTab(TabType tabType) {
        // Only records the tab and does not change visibility, so call it before building the
        // lists to give the new containers the right active state.
        this.tabType = tabType;
    }

    /// <summary>
    /// タブを押したときに呼ぶ
    /// </summary>
    /// <param name="tabType"></param>
    public void OnTabClick(TabType tabType) {
        // Choosing the tab already selected does nothing, so the grid is not laid out again.
        if(this.tabType == tabType) { return; }

        this.tabType = tabType;

        //表示更新
        bool activeFriend = tabType == TabType.FREID;
        bool activeBlock = tabType == TabType.BLOCK;

        foreach(FriendScrollContainer container in friendContainer) { container.gameObject.SetActive(activeFriend); }
        foreach(FriendScrollContainer container in blockContainer) { container.gameObject.SetActive(activeBlock); }
        // Runs after the visibility change so the grid lays out again with the containers now
        // shown.
        SetReposition();
    }

    /// <summary>
    /// 更新時に再配置するか
    /// </summary>
    public void SetReposition() {
        UIGrid uiGrid = gameObject.GetComponent<UIGrid>();
        // NGUI's UIGrid repositions its children on its next update when this flag is set.
        uiGrid.repositionNow = true;

        // Both tabs reset the scroll view; any other value only sets the grid flag.
        switch(tabType) {
            case TabType.FREID:
                uiScrollView.ResetPosition();
                break;
            case TabType.BLOCK:
                uiScrollView.ResetPosition();
                break;
        }
    }

    //--------------------------
    // オブジェクト生成
    //--------------------------
    public static FriendScrollViewer CreateObject(GameObject parentObj) {
        string path = "Prefabs/Friend/FriendScrollViewer";
        // Setting transform.parent keeps the world position, which changes the local values, so
        // the prefab's local position, rotation and scale are saved here and restored after
        // reparenting.
        GameObject obj = (GameObject)Instantiate(Resources.Load(path), Vector3.zero, parentObj.transform.localRotation);

        Vector3 pos = obj.transform.localPosition;
        Quaternion quaternion = obj.transform.localRotation;
        Vector3 scale = obj.transform.localScale;
            
        obj.transform.parent = parentObj.transform;
        obj.transform.localPosition  = pos;
        obj.transform.localRotation = quaternion;
        obj.transform.localScale = scale;

        return obj.GetComponent<FriendScrollViewer>();
    }
}
