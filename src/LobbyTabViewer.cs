/*
 * Drives a four-tab filter bar (all, 3, 6 and 12 rounds) built from prefab-assigned NGUI image
 * buttons, text sprites and a background. Init hooks each tab's click through UIEventListener,
 * selects the starting tab and lays out depths. Each click selects its tab locally and then passes
 * the TabType to the caller's onTabClick callback. The selected tab's collider is turned off, so
 * it cannot be clicked again, and its sprite is raised above the other tabs. baseDepth remembers
 * the last start depth, so reselecting redraws in the same depth band.
 */
using UnityEngine;

public class LobbyTabViewer : MonoBehaviour {
    /***********************************
	 *  参照
	 * **********************************/
    [SerializeField]
    private UIImageButton allTabSp;

    [SerializeField]
    private UISprite allTabTextSp;

    [SerializeField]
    private UIImageButton round3TabSp;

    [SerializeField]
    private UISprite round3TabTextSp;

    [SerializeField]
    private UIImageButton round6TabSp;

    [SerializeField]
    private UISprite round6TabTextSp;

    [SerializeField]
    private UIImageButton round12TabSp;

    [SerializeField]
    private UISprite round12TabTextSp;

    /// <summary>
    /// Drawn in SetDepth between the tab sprites and the text sprites.
    /// </summary>
    [SerializeField]
    private UISprite bgSp;

    /***********************************
	 * enum
	 * **********************************/
    public enum TabType {
        ALL,
        ROUND3,
        ROUND6,
        ROUND12
    }

    /***********************************
	 * member
	 * **********************************/
    // const
    private static readonly Vector3 BASE_POS = new Vector3(0, 0, 0);

    // param
    private TabType tabType;

    /// <summary>
    /// Last start depth given to SetDepth; SelectTabType reuses it so a tab change keeps the same
    /// depth band.
    /// </summary>
    private int baseDepth = 0;

    // delegate
    private System.Action<TabType> onTabClick;

    /***********************************
	 * click event
	 * **********************************/
    /*
     * onClick
     */
    private void OnClickAll(GameObject go) {
        // Local selection is applied first; with no callback set, only the visual state changes.
        this.SelectTabType(TabType.ALL);
        if (onTabClick != null) {
            onTabClick(TabType.ALL);
        }
    }

    private void OnClickRound3(GameObject go) {
        this.SelectTabType(TabType.ROUND3);
        if (onTabClick != null) {
            onTabClick(TabType.ROUND3);
        }
    }

    private void OnClickRound6(GameObject go) {
        this.SelectTabType(TabType.ROUND6);
        if (onTabClick != null) {
            onTabClick(TabType.ROUND6);
        }
    }

    private void OnClickRound12(GameObject go) {
        this.SelectTabType(TabType.ROUND12);
        if (onTabClick != null) {
            onTabClick(TabType.ROUND12);
        }
    }

    /***********************************
	 * method
	 * **********************************/
    /*
	 * tabType選択
	 */
    private void SelectTabType(TabType tabType) {
        // Exactly one tab, the selected one, has its collider disabled.
        this.tabType = tabType;
        switch (tabType) {
        case TabType.ALL:
            allTabSp.GetComponent<Collider>().enabled = false;
            round3TabSp.GetComponent<Collider>().enabled = true;
            round6TabSp.GetComponent<Collider>().enabled = true;
            round12TabSp.GetComponent<Collider>().enabled = true;
            break;
        case TabType.ROUND3:
            allTabSp.GetComponent<Collider>().enabled = true;
            round3TabSp.GetComponent<Collider>().enabled = false;
            round6TabSp.GetComponent<Collider>().enabled = true;
            round12TabSp.GetComponent<Collider>().enabled = true;
            break;
        case TabType.ROUND6:
            allTabSp.GetComponent<Collider>().enabled = true;
            round3TabSp.GetComponent<Collider>().enabled = true;
            round6TabSp.GetComponent<Collider>().enabled = false;
            round12TabSp.GetComponent<Collider>().enabled = true;
            break;
        case TabType.ROUND12:
            allTabSp.GetComponent<Collider>().enabled = true;
            round3TabSp.GetComponent<Collider>().enabled = true;
            round6TabSp.GetComponent<Collider>().enabled = true;
            round12TabSp.GetComponent<Collider>().enabled = false;
            break;
        }

        // Each UIImageButton's sprite is refreshed after its collider changes.
        allTabSp.UpdateImage();
        round3TabSp.UpdateImage();
        round6TabSp.UpdateImage();
        round12TabSp.UpdateImage();
        // Depths are recomputed because the raised tab depends on the new tabType.
        SetDepth(this.baseDepth);
    }

    /*
     * init
     */
    public void Init(TabType tabType, System.Action<TabType> onTabClick) {
        this.onTabClick = onTabClick;
        // Assigning onClick replaces any earlier handler, so calling Init again does not stack
        // handlers.
        UIEventListener.Get(allTabSp.gameObject).onClick = OnClickAll;
        UIEventListener.Get(round3TabSp.gameObject).onClick = OnClickRound3;
        UIEventListener.Get(round6TabSp.gameObject).onClick = OnClickRound6;
        UIEventListener.Get(round12TabSp.gameObject).onClick = OnClickRound12;

        this.SelectTabType(tabType);
        SetDepth();
    }

    /*
	 * depath設定
	 */
    public int SetDepth(int depth = 0) {
        this.baseDepth = depth;

        UISprite allTabSprite = allTabSp.gameObject.GetComponent<UISprite>();
        UISprite round3TabSprite = round3TabSp.gameObject.GetComponent<UISprite>();
        UISprite round6TabSprite = round6TabSp.gameObject.GetComponent<UISprite>();
        UISprite round12TabSprite = round12TabSp.gameObject.GetComponent<UISprite>();

        // From start depth d the tabs get d to d + 3 in order, before the boost below.
        allTabSprite.depth = depth++;
        round3TabSprite.depth = depth++;
        round6TabSprite.depth = depth++;
        round12TabSprite.depth = depth++;

        // 選択タブは深くする
        switch (this.tabType) {
        case TabType.ALL:
            allTabSprite.depth += 5;
            break;
        case TabType.ROUND3:
            round3TabSprite.depth += 4;
            break;
        case TabType.ROUND6:
            round6TabSprite.depth += 3;
            break;
        case TabType.ROUND12:
            round12TabSprite.depth += 2;
            break;
        }

        bgSp.depth = depth++;

        // Leaves one unused depth level between the background and the tab texts.
        depth++; // 背景とラベルの区切り

        allTabTextSp.depth = depth++;
        round3TabTextSp.depth = depth++;
        round6TabTextSp.depth = depth++;
        round12TabTextSp.depth = depth++;

        // Texts take d + 6 to d + 9, and d + 10 is returned as the next free depth; with d = 0 the
        // result is 10.
        return depth;
    }

    /*
	 * ヒットイネーブルにする
	 */
    public void SetHitEnable(bool enabled) {
        // Applies to all four tabs; enabling re-opens the selected tab too, and it stays clickable
        // until SelectTabType runs again.
        allTabSp.GetComponent<Collider>().enabled = enabled;
        round3TabSp.GetComponent<Collider>().enabled = enabled;
        round6TabSp.GetComponent<Collider>().enabled = enabled;
        round12TabSp.GetComponent<Collider>().enabled = enabled;
    }

	/***********************************
	 * static method
	 * **********************************/
    /*
	 * タブ作成
	 */
    public static LobbyTabViewer CreateObject(GameObject parentObj) {
        string resourcePath = "Prefabs/Lobby/LobbyTabViewer";
        GameObject createObject = Instantiate(Resources.Load(resourcePath), Vector3.zero, parentObj.transform.localRotation) as GameObject;

        Quaternion setRotate = createObject.transform.localRotation;
        Vector3 setScale = createObject.transform.localScale;

        createObject.transform.parent = parentObj.transform;
        // Unlike the prefab's own position, the bar is always placed at BASE_POS, the parent's
        // local origin.
        createObject.transform.localPosition = LobbyTabViewer.BASE_POS;
        createObject.transform.localRotation = setRotate;
        createObject.transform.localScale = setScale;

        return createObject.GetComponent<LobbyTabViewer>();
    }
}
