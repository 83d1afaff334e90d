/*
 * Drives a row of four rule-filter tabs (all, 3, 6 and 12 rounds) for a lobby screen, each a
 * UIImageButton with a separate text sprite over a shared background sprite. Init wires each tab's
 * click to a handler that records the selection and then reports it through the stored callback.
 * SelectTabType disables the chosen tab's collider, refreshes the images and reapplies depths
 * through SetDepth, which stacks the selected tab above the background and the others below it.
 * CreateObject instantiates the prefab under a parent and returns this component, which still
 * needs Init.
 */
using UnityEngine;
using System;

public class FriendLobbyTabViewer : MonoBehaviour
{
    /// <summary>
    /// 基準座標
    /// </summary>
    private static readonly Vector3 BASE_POS = new Vector3(0f, 0f, 0f);

    /// <summary>
    /// Each value names one tab button and its text sprite; SelectTabType and SetDepth switch on
    /// it, and a value outside these four changes no collider and raises no tab.
    /// </summary>
    public enum TabType
    {
        ALL,        // ルール:全て
        ROUND3,     // ルール:3回戦
        ROUND6,     // ルール:6回戦
        ROUND12,    // ルール:12回戦
    }

    /// <summary>
    /// ルール:全て
    /// </summary>
    [SerializeField]
    private UIImageButton allTabSp;

    /// <summary>
    /// Text label of the all tab, kept as a separate sprite so SetDepth can place every label above
    /// the background and all tab bodies.
    /// </summary>
    [SerializeField]
    private UISprite allTabTextSp;

    /// <summary>
    /// ルール:3回戦
    /// </summary>
    [SerializeField]
    private UIImageButton round3TabSp;

    [SerializeField]
    private UISprite round3TabTextSp;

    /// <summary>
    /// ルール:6回戦
    /// </summary>
    [SerializeField]
    private UIImageButton round6TabSp;

    [SerializeField]
    private UISprite round6TabTextSp;

    /// <summary>
    /// ルール:12回戦
    /// </summary>
    [SerializeField]
    private UIImageButton round12TabSp;

    [SerializeField]
    private UISprite round12TabTextSp;

    /// <summary>
    /// Background sprite that SetDepth places just above the unselected tabs and just below the
    /// selected one, so only the selected tab shows in front of it.
    /// </summary>
    [SerializeField]
    private UISprite bgSp;

    /// <summary>
    /// Current selection; SelectTabType writes it before calling SetDepth, which reads it to decide
    /// which tab to raise.
    /// </summary>
    private FriendLobbyTabViewer.TabType tabType;

    /// <summary>
    /// Last depth passed to SetDepth, reused when a tab change restacks the sprites.
    /// </summary>
    private int baseDepth;

    /// <summary>
    /// Callback given to Init; when it is null, clicks still change the selection.
    /// </summary>
    private Action<FriendLobbyTabViewer.TabType> onTabClick;

    /// <summary>
    /// Selects the tab before invoking the callback, so colliders and depths are already updated
    /// when the callback runs; the other three click handlers follow the same pattern.
    /// </summary>
    private void OnClickAll(GameObject go)
    {
        this.SelectTabType(FriendLobbyTabViewer.TabType.ALL);
        if (this.onTabClick != null)
        {
            this.onTabClick(FriendLobbyTabViewer.TabType.ALL);
        }
    }

    private void OnClickRound3(GameObject go)
    {
        this.SelectTabType(FriendLobbyTabViewer.TabType.ROUND3);
        if (this.onTabClick != null)
        {
            this.onTabClick(FriendLobbyTabViewer.TabType.ROUND3);
        }
    }

    private void OnClickRound6(GameObject go)
    {
        this.SelectTabType(FriendLobbyTabViewer.TabType.ROUND6);
        if (this.onTabClick != null)
        {
            this.onTabClick(FriendLobbyTabViewer.TabType.ROUND6);
        }
    }

    private void OnClickRound12(GameObject go)
    {
        this.SelectTabType(FriendLobbyTabViewer.TabType.ROUND12);
        if (this.onTabClick != null)
        {
            this.onTabClick(FriendLobbyTabViewer.TabType.ROUND12);
        }
    }

    /// <summary>
    /// Order matters here: tabType is stored first because SetDepth, called at the end, reads it to
    /// raise the new tab.
    /// </summary>
    private void SelectTabType(FriendLobbyTabViewer.TabType tabType)
    {
        this.tabType = tabType;
        switch (tabType)
        {
            case FriendLobbyTabViewer.TabType.ALL:
                // Disabling the selected tab's collider stops it from taking clicks, so clicking
                // the active tab cannot fire the callback again; every other tab is re-enabled.
                this.allTabSp.GetComponent<Collider>().enabled = false;
                this.round3TabSp.GetComponent<Collider>().enabled = true;
                this.round6TabSp.GetComponent<Collider>().enabled = true;
                this.round12TabSp.GetComponent<Collider>().enabled = true;
                break;
            case FriendLobbyTabViewer.TabType.ROUND3:
                this.allTabSp.GetComponent<Collider>().enabled = true;
                this.round3TabSp.GetComponent<Collider>().enabled = false;
                this.round6TabSp.GetComponent<Collider>().enabled = true;
                this.round12TabSp.GetComponent<Collider>().enabled = true;
                break;
            case FriendLobbyTabViewer.TabType.ROUND6:
                this.allTabSp.GetComponent<Collider>().enabled = true;
                this.round3TabSp.GetComponent<Collider>().enabled = true;
                this.round6TabSp.GetComponent<Collider>().enabled = false;
                this.round12TabSp.GetComponent<Collider>().enabled = true;
                break;
            case FriendLobbyTabViewer.TabType.ROUND12:
                this.allTabSp.GetComponent<Collider>().enabled = true;
                this.round3TabSp.GetComponent<Collider>().enabled = true;
                this.round6TabSp.GetComponent<Collider>().enabled = true;
                this.round12TabSp.GetComponent<Collider>().enabled = false;
                break;
        }
        // Each button's image is refreshed after its collider state has been set.
        this.allTabSp.UpdateImage();
        this.round3TabSp.UpdateImage();
        this.round6TabSp.UpdateImage();
        this.round12TabSp.UpdateImage();
        // Restacks from the previous base depth, so a selection change keeps the viewer in the
        // same depth range.
        this.SetDepth(this.baseDepth);
    }

    /// <summary>
    /// Clicks do nothing until this runs, since it installs the listeners; assigning onClick
    /// replaces any handler an earlier Init set rather than adding another.
    /// </summary>
    public void Init(FriendLobbyTabViewer.TabType tabType, Action<FriendLobbyTabViewer.TabType> onTabClick)
    {
        this.onTabClick = onTabClick;
        UIEventListener.Get(this.allTabSp.gameObject).onClick = new UIEventListener.VoidDelegate(this.OnClickAll);
        UIEventListener.Get(this.round3TabSp.gameObject).onClick = new UIEventListener.VoidDelegate(this.OnClickRound3);
        UIEventListener.Get(this.round6TabSp.gameObject).onClick = new UIEventListener.VoidDelegate(this.OnClickRound6);
        UIEventListener.Get(this.round12TabSp.gameObject).onClick = new UIEventListener.VoidDelegate(this.OnClickRound12);
        this.SelectTabType(tabType);
        // Resets the base to zero after SelectTabType has stacked from the old base, so after Init
        // the sprites occupy depths 0 to 9.
        this.SetDepth(0);
    }

    /// <summary>
    /// Lays out ten consecutive depths from depth and returns the next free value. With depth 0:
    /// tab bodies get 0 to 3, the background 4, the selected tab is raised to 5, the labels get 6
    /// to 9, and 10 is returned so a caller can stack further widgets above.
    /// </summary>
    public int SetDepth(int depth = 0)
    {
        baseDepth = depth;

        UISprite allSp = this.allTabSp.gameObject.GetComponent<UISprite>();
        UISprite round3Sp = this.round3TabSp.gameObject.GetComponent<UISprite>();
        UISprite round6Sp = this.round6TabSp.gameObject.GetComponent<UISprite>();
        UISprite round12Sp = this.round12TabSp.gameObject.GetComponent<UISprite>();

        // Post-increment gives each tab body the current value and advances, leaving depth at the
        // start value plus four.
        allSp.depth = depth++;
        round3Sp.depth = depth++;
        round6Sp.depth = depth++;
        round12Sp.depth = depth++;

        // Each offset lifts the selected tab to the start value plus five whatever its position;
        // for example ROUND6 starts at plus two and gains three, which puts it above the
        // background.
        switch(tabType)
        {
            case TabType.ALL: allSp.depth += 5; break;
            case TabType.ROUND3: round3Sp.depth += 4; break;
            case TabType.ROUND6: round6Sp.depth += 3; break;
            case TabType.ROUND12: round12Sp.depth += 2; break;
        }
        this.bgSp.depth = depth++;
        // Skips the slot the selected tab now holds so no label shares its depth.
        depth++;
        this.allTabTextSp.depth = depth++;
        this.round3TabTextSp.depth = depth++;
        this.round6TabTextSp.depth = depth++;
        this.round12TabTextSp.depth = depth++;
        // One past the last label depth.
        return depth;
    }

    /// <summary>
    /// Sets all four colliders alike, including the selected tab's; the next SelectTabType restores
    /// the rule that the selected tab has no active collider.
    /// </summary>
    public void SetHitEnable(bool enabled)
    {
        this.allTabSp.GetComponent<Collider>().enabled = enabled;
        this.round3TabSp.GetComponent<Collider>().enabled = enabled;
        this.round6TabSp.GetComponent<Collider>().enabled = enabled;
        this.round12TabSp.GetComponent<Collider>().enabled = enabled;
    }

    /// <summary>
    /// Loads the prefab from Resources, parents it under parentObj and returns its
    /// FriendLobbyTabViewer component.
    /// </summary>
    public static FriendLobbyTabViewer CreateObject(GameObject parentObj)
    {
        string pathname = "Prefabs/FriendLobby/FriendLobbyTabViewer";
        GameObject go = UnityEngine.Object.Instantiate(Resources.Load(pathname), Vector3.zero, parentObj.transform.localRotation) as GameObject;
        Quaternion quaternion = go.transform.localRotation;
        Vector3 localScale = go.transform.localScale;
        // Setting parent this way keeps the world transform and so alters local values; the local
        // rotation and scale captured just before are written back, and the local position is set
        // to BASE_POS.
        go.transform.parent = parentObj.transform;
        go.transform.localPosition = FriendLobbyTabViewer.BASE_POS;
        go.transform.localRotation = quaternion;
        go.transform.localScale = localScale;
        return go.GetComponent<FriendLobbyTabViewer>();
    }
}
