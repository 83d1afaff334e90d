/*
 * Draws the friend screen's tab header: a left friend tab, a right block tab, a background, and a
 * "count / max" friend counter. Clicking the tab that is not selected selects it, enables the
 * collider of the other tab only, and grays the counter on the block tab. It then sets depths
 * again so the selected tab is drawn above the background and the other tab below it, and then
 * runs the external callback. Init creates the counter sprites before SelectTabType uses them.
 * SetDepth returns the next free depth.
 */
using UnityEngine;

/// <summary>
/// フレンド一覧画面の共通部ビュワー
/// </summary>
public class FriendTabViewer : MonoBehaviour {

    public enum TabType {
        FRIEND = 0,
        BLOCK = 1,
    }

    //-------------------------
    // フィールド
    //-------------------------

    [SerializeField] private UIImageButton leftTabSp;
    [SerializeField] private UISprite leftTabTextSp;
    [SerializeField] private UIImageButton rightTabSp;
    [SerializeField] private UISprite rightTabTextSp;
    [SerializeField] private UISprite bgSp;

    /// <summary>
    /// The selected tab; it decides collider state, counter color and tab depth order.
    /// </summary>
    private TabType tabType;
    /// <summary>
    /// Saved so SelectTabType can apply depths again from the same start.
    /// </summary>
    private int baseDepth;

    /// <summary>
    /// CreateObject uses this instead of the prefab's own local position.
    /// </summary>
    private static readonly Vector3 BASE_POS = new Vector3(0f, 0, 0);
    private static readonly Vector3 NUM_SP_POS = new Vector3(-100f, 260, 0);
    private static readonly Vector3 MAX_SP_POS = new Vector3(-80f, 260, 0);
    private static readonly Vector3 SLASH_SP_POS = new Vector3(-90f, 260f, 0);
    private const float NUM_SP_SCALE = 0.5f;
    private const float MAX_SP_SCALE = 0.5f;
    private const float SLASH_SP_SCALE = 0.5f;

    CommonNGUISprite slashSp;
    CommonNGUINumberSprite numSp;
    CommonNGUINumberSprite maxSp;

    //外部イベント
    private System.Action onLeftAction;
    private System.Action onRightAction;

    //---------------------
    // クリックイベント
    //---------------------

    /// <summary>
    /// 左タブ押したときのイベント(フレンド
    /// </summary>
    /// <param name="go"></param>
    private void OnLeftTabClick(GameObject go) {
        // Needed because SetHitEnable(true) turns the selected tab's collider back on.
        if(TabType.FRIEND == tabType) {return;}

        //左を選択中にする
        SelectTabType(TabType.FRIEND);

        //外部イベント実行
        if(onLeftAction != null) { onLeftAction(); }

    }

    /// <summary>
    /// 右タブ押したときのイベント(ブロック
    /// </summary>
    /// <param name="go"></param>
    private void OnRightTabClick(GameObject go) {
        if(TabType.BLOCK == tabType) {return;}
        
        //右を選択中にする
        SelectTabType(TabType.BLOCK);

        //外部イベント実行
        if(onRightAction != null) { onRightAction(); }

    }

    //--------------------
    // 汎用
    //--------------------

    /// <summary>
    /// ボタンの表示を考慮して選択中にさせる
    /// </summary>
    /// <param name="tabType"></param>
    private void SelectTabType(TabType tabType) {

        this.tabType = tabType;

        //クリックを不許可にして表示を考える
        if(tabType == TabType.FRIEND) {
            // The selected tab's collider is off so it cannot be clicked again; only the other tab
            // accepts clicks.
            leftTabSp.GetComponent<Collider>().enabled = false;
            rightTabSp.GetComponent<Collider>().enabled = true;

            //数字とマーク
            numSp.SetColor(Color.white);
            maxSp.SetColor(Color.white);
            slashSp.SetColor(Color.white);
        }else {
            leftTabSp.GetComponent<Collider>().enabled = true;
            rightTabSp.GetComponent<Collider>().enabled = false;

            //数字とマーク
            numSp.SetColor(Color.gray);
            maxSp.SetColor(Color.gray);
            slashSp.SetColor(Color.gray);
        }


        //イメージ更新
        leftTabSp.UpdateImage();
        rightTabSp.UpdateImage();

        //深度設定が変わるので再設定
        SetDepth(baseDepth);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(TabType tabType, System.Action onLeftAction, System.Action onRightAction) {

        //外部アクション登録
        this.onLeftAction = onLeftAction;
        this.onRightAction = onRightAction;

        //フレンド数関連
        UIAtlas baseAtlas = HanafudaUtil.LoadResourceAtlas("UI");

        numSp = CommonNGUINumberSprite.CreateObject(gameObject, true);
        // Starts at 0 until SetFriendNum; the right pivot makes digits grow leftward from x -100,
        // the max uses a left pivot from x -80, and the slash sits between at -90.
        numSp.Init(0, UIWidget.Pivot.Right, baseAtlas);
        numSp.transform.localPosition = NUM_SP_POS;
        numSp.transform.localScale = Vector3.one * NUM_SP_SCALE;

        maxSp = CommonNGUINumberSprite.CreateObject(gameObject, true);
        // Uses the maximum friend count from the server constants.
        maxSp.Init(GlobalData.instance.serverConstantsData.friendMax, UIWidget.Pivot.Left, baseAtlas);
        maxSp.transform.localPosition = MAX_SP_POS;
        maxSp.transform.localScale = Vector3.one * MAX_SP_SCALE;

        slashSp = CommonNGUISprite.CreateObject(gameObject, true);
        slashSp.Init(baseAtlas, "num_slash");
        slashSp.transform.localPosition = SLASH_SP_POS;
        slashSp.transform.localScale = Vector3.one * SLASH_SP_SCALE;

        //コールバック登録
        UIEventListener.Get(leftTabSp.gameObject).onClick = OnLeftTabClick;
        UIEventListener.Get(rightTabSp.gameObject).onClick = OnRightTabClick;

        //デフォ表示じゃ選択中かの決定
        SelectTabType(tabType);
        
        SetDepth();
    }

    /// <summary>
    /// 深度更新
    /// </summary>
    /// <param name="depth"></param>
    /// <returns>次に使える深度</returns>
    public int SetDepth(int depth = 0) {
        baseDepth = depth;


        UISprite sp = null;
        // Worked example for depth 0 on the friend tab: left tab 2, background 1, right tab 0,
        // text sprites 3 and 4, then the counter parts from 5.
        if(TabType.FRIEND == tabType) {
            sp = leftTabSp.gameObject.GetComponent<UISprite>();
            if(sp != null) {sp.depth = depth + 2;}

            sp = rightTabSp.gameObject.GetComponent<UISprite>();
            if(sp != null) {sp.depth = depth;}

        }else {
            sp = leftTabSp.gameObject.GetComponent<UISprite>();
            if(sp != null) {sp.depth = depth;}

            sp = rightTabSp.gameObject.GetComponent<UISprite>();
            if(sp != null) {sp.depth = depth + 2;}

        }
        bgSp.depth = depth + 1;
        // Three depths are reserved for the two tabs and the background.
        depth += 3;

        leftTabTextSp.depth = depth++;
        rightTabTextSp.depth = depth++;

        //フレンド数関連

        depth = slashSp.SetDepth(depth);
        depth = numSp.SetDepth(depth);
        depth = maxSp.SetDepth(depth);

        return depth;
    }

    /// <summary>
    /// 現在のフレンド数を反映
    /// </summary>
    /// <param name="num"></param>
    public void SetFriendNum(int num) {
        // Only the current count changes; the maximum stays as Init set it.
        numSp.SetNumber(num);
    }

    /// <summary>
    /// 操作可能か
    /// </summary>
    /// <param name="enabled"></param>
    public void SetHitEnable(bool enabled) {
        // Enables or disables both tabs together, including the selected one.
        leftTabSp.GetComponent<Collider>().enabled  = enabled;
        rightTabSp.GetComponent<Collider>().enabled = enabled;
    }

    /// <summary>
    /// オブジェクト生成
    /// </summary>
    /// <param name="parentObj"></param>
    /// <returns></returns>
    public static FriendTabViewer CreateObject(GameObject parentObj) {
        string path = "Prefabs/Friend/FriendTabViewer";
        GameObject obj = (GameObject)Instantiate(Resources.Load(path), Vector3.zero, parentObj.transform.localRotation);

        Quaternion quaternion = obj.transform.localRotation;
        Vector3 scale = obj.transform.localScale;
            
        obj.transform.parent = parentObj.transform;
        // Local rotation and scale are saved and restored around the parent change; position is
        // set to BASE_POS.
        obj.transform.localPosition  = BASE_POS;
        obj.transform.localRotation = quaternion;
        obj.transform.localScale = scale;

        return obj.GetComponent<FriendTabViewer>();
    }
}
