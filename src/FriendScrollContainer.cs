/*
 * Builds one row of a scrolling friend list. For each friend, Init places a user icon, a name
 * label and, for pending requests, a state sprite, laying entries out left to right. It then sizes
 * a BoxCollider so the row can be dragged through the given UIScrollView. The created widgets are
 * kept in three lists that SetHitEnable and DestroyObject walk later. CreateObject instantiates
 * the prefab under a parent and must be followed by Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FriendScrollContainer : MonoBehaviour
{

    // ScrollContainerサイズ
    public const int CONTAINER_WIDTH = 600;
    public const int CONTAINER_HEIGHT = 140;
    private const string HORYU_SP_NAME = "horyuu";
    private const string SINSEI_SP_NAME = "sinsei";
    private const float STATE_SP_SCALE = 0.7f;
    #region コンテンツデザイン

    /// <summary>
    /// Init adds 110 to x per friend, so four friends sit at x = -230, -120, -10 and 100. Nothing
    /// limits how many entries are placed.
    /// </summary>
    private static readonly Vector3 ICON_BASE_POS = new Vector3(-230, 10, 0);
    private static readonly Dictionary<CommonNGUILabel.ParamType, object> NAME_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>{
        {CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Center},
        {CommonNGUILabel.ParamType.COLOR, Color.white},
        {CommonNGUILabel.ParamType.SIZE, 20},
        {CommonNGUILabel.ParamType.WIDTH, 80},
        {CommonNGUILabel.ParamType.HEIGHT, 25},
    };
    /// <summary>
    /// Offsets from each icon's position: the name label sits 52 below it, and the state sprite 16
    /// right and 28 above.
    /// </summary>
    private static readonly Vector3 NAME_OFFSET = new Vector3(0, -52, 0);
    private static readonly Vector3 STATE_SP_OFFSET = new Vector3(16, 28, 0);

    #endregion

    // ユーザアイコン
    private List<NGUIUserIcon> userIconList = new List<NGUIUserIcon>();
    private List<CommonNGUILabel> userNameList = new List<CommonNGUILabel>();
    private List<CommonNGUISprite> userStateSpList = new List<CommonNGUISprite>();

    /// <summary>
    /// Expects the object to already carry a UIDragScrollView; GetComponent returns null otherwise
    /// and the scrollView assignment throws. index only names the GameObject, so index 2 gives
    /// FrinedScrollContainer_2.
    /// </summary>
    public void Init(UIScrollView uiScrollView, List<FriendData> friendList, int index, Action<string> onUserIconClick)
    {
        name = "FrinedScrollContainer_" + index.ToString();

        var dragScrollView = gameObject.GetComponent<UIDragScrollView>();
        dragScrollView.scrollView = uiScrollView;

        var uiAtlas = HanafudaUtil.LoadResourceAtlas("UI");

        var nowPos = ICON_BASE_POS;
        foreach (var friendData in friendList)
        {
            // Depth restarts at 1 for each friend, so all entries use the same depth range. The
            // name label takes the depth the icon returns, and the post-increment hands the next
            // value to the state sprite. For example, an icon returning 3 gives the label 3 and
            // the state sprite 4.
            int depth = 1;

            // ユーザーアイコン
            var userIcon = NGUIUserIcon.CreateObject(this.gameObject);
            userIcon.Init(friendData.userId, NGUIUserIcon.FrameType.WITH_NAME_BOT);
            userIcon.transform.localPosition = nowPos;
            userIcon.transform.localScale = Vector3.one * STATE_SP_SCALE;
            // Every icon gets the same callback, which receives a string from the icon on click.
            userIcon.SetClickAction(onUserIconClick);
            depth = userIcon.SetDepth(depth);

            userIconList.Add(userIcon);
            
            // ユーザー名
            var userNameLabel = CommonNGUILabel.CreateObject(this.gameObject, true); 
            userNameLabel.SetParam(NAME_LABEL_PARAM);
            userNameLabel.SetParam(CommonNGUILabel.ParamType.TEXT, friendData.userName);
            userNameLabel.SetParam(CommonNGUILabel.ParamType.DEPTH, depth++);
            userNameLabel.SetParam(CommonNGUILabel.ParamType.POS, nowPos + NAME_OFFSET);
            userNameList.Add(userNameLabel);
            
            // ステート
            var requestType = friendData.friendState == Constants.FriendState.REQUEST;
            var responseType = friendData.friendState == Constants.FriendState.REQUESTED;
            if (requestType || responseType)
            {
                var stateSp = CommonNGUISprite.CreateObject(this.gameObject, true);
                if (requestType)
                {
                    // リクエスト状態(送信中)
                    stateSp.Init(uiAtlas, SINSEI_SP_NAME);
                }
                else if (responseType)
                {
                    // レスポンス状態(保留中)
                    stateSp.Init(uiAtlas, HORYU_SP_NAME);
                }
                else
                {
                    // 他の状態の場合
                    stateSp.Init(uiAtlas, string.Empty);
                }

                depth = stateSp.SetDepth(depth);

                stateSp.transform.localPosition = nowPos + STATE_SP_OFFSET;
                stateSp.transform.localScale = Vector3.one * STATE_SP_SCALE;
                userStateSpList.Add(stateSp);
            }
            nowPos.x += 110;
        }

        // コライダー調整
        var collider = gameObject.GetComponent<BoxCollider>();
        if (collider == null)
        {
            collider = gameObject.AddComponent<BoxCollider>();
        }
        collider.size = new Vector2(FriendScrollContainer.CONTAINER_WIDTH, FriendScrollContainer.CONTAINER_HEIGHT);
    }

    /// <summary>
    /// Requires Init to have run so the BoxCollider exists; it toggles the collider together with
    /// each icon's click handling.
    /// </summary>
    public void SetHitEnable(bool enabled)
    {
        var collider = gameObject.GetComponent<BoxCollider>();
        collider.enabled = enabled;
        foreach(var userIcon in userIconList)
        {
            userIcon.SetClickEnable(enabled);
        }
    }

    /// <summary>
    /// Destroys the widgets in all three lists, then this object itself.
    /// </summary>
    public void DestroyObject()
    {
        foreach(var userIcon in userIconList)
        {
            Destroy(userIcon.gameObject);
        }

        foreach(var userNameLabel in userNameList)
        {
            Destroy(userNameLabel.gameObject);
        }

        foreach(var stateSp in userStateSpList)
        {
            Destroy(stateSp.gameObject);
        }

        userIconList.Clear();
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Instantiates at world origin with the parent's local rotation. Saving and restoring the
    /// local transform around the reparent keeps the prefab's local values, instead of the
    /// world-preserving ones Unity computes when transform.parent is assigned.
    /// </summary>
    public static FriendScrollContainer CreateObject(GameObject parentObj)
    {
        string PREFAB_PATH = "Prefabs/Friend/FriendScrollContainer";
        GameObject obj = (GameObject)Instantiate(Resources.Load(PREFAB_PATH), Vector3.zero, parentObj.transform.localRotation);

        Vector3 nowPosition = obj.transform.localPosition;
        Quaternion nowRotation = obj.transform.localRotation;
        Vector3 nowScale = obj.transform.localScale;
        obj.transform.parent = parentObj.transform;
        obj.transform.localPosition = nowPosition;
        obj.transform.localRotation = nowRotation;
        obj.transform.localScale = nowScale;
        
        return obj.GetComponent<FriendScrollContainer>();
    }
}
