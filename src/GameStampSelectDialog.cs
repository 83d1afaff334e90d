/*
 * Builds a modal dialog listing the stamps a player can send and lays their icons out in a grid.
 * Init creates the dialog frame, message label, back button and background sprite, then one
 * container per sendable stamp, sorted by viewIndex. ResetPosition sizes the dialog from the
 * number of rows, and SetDepth hands draw depths down in the same order. Init leaves the object
 * inactive, so Show must run before it is seen; Show and Hide block clicks while their animations
 * play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameStampSelectDialog : MonoBehaviour
{
    private const int DIALOG_WIDTH = 560;
    private const int ONE_LINE_ICON_NUM = 5;
    private const float ICON_SCALE = 0.5f;

    private const int ICON_SIZE         = 64;
    private const int ICON_MARGIN_HEIGHT= 20;
    private const int ICON_MARGIN_WIDTH = 30;

    private CommonNGUIDialog dialog;
    private CommonNGUILabel msgLabel;
    private CommonNGUIButton backButton;
    private CommonNGUISprite stampBgSp;

    /// <summary>
    /// Kept in viewIndex order once Init has sorted it; both the layout and the depth order follow
    /// this list.
    /// </summary>
    private List<GameStampSelectContainer> containers = new List<GameStampSelectContainer>();

    private static readonly Dictionary<CommonNGUILabel.ParamType, object> LABEL_MSG_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>() {
        {CommonNGUILabel.ParamType.PIVOT,          UIWidget.Pivot.Center},
        {CommonNGUILabel.ParamType.COLOR,          Color.white},
        {CommonNGUILabel.ParamType.SIZE,              32},
        {CommonNGUILabel.ParamType.WIDTH,            580},
        {CommonNGUILabel.ParamType.HEIGHT,            35},
        {CommonNGUILabel.ParamType.TEXT,           "送信するスタンプを選択してください"},
    };

    /// <summary>
    /// Places icons left to right in rows, then grows the dialog to fit. With 7 stamps: 2 rows,
    /// iconHeight 2*64+20=148, first row y=42, second y=-42, x steps -188, -94, 0, 94, 188.
    /// </summary>
    private void ResetPosition()
    {
        int dlgHeight = 240;

        int lineNum    = Mathf.CeilToInt(containers.Count / (float)ONE_LINE_ICON_NUM);
        int iconHeight = lineNum * ICON_SIZE + (lineNum-1) * ICON_MARGIN_HEIGHT;

        float baseX       = -188f;
        int   lineForIcon = 0;

        // The first row sits half the grid height up, so the grid is centred vertically on the
        // dialog.
        var pos = new Vector3(baseX, iconHeight / 2 - ICON_SIZE / 2);

        foreach (var c in containers)
        {
            c.transform.localPosition = pos;

            lineForIcon++;
            // Wraps after ONE_LINE_ICON_NUM icons, as lineNum counts the rows.
            if (lineForIcon >= ONE_LINE_ICON_NUM)
            {
                lineForIcon = 0;
                pos.y -= (ICON_SIZE + ICON_MARGIN_HEIGHT);
                pos.x =  baseX;
            }
            else
            {
                pos.x += (ICON_SIZE + ICON_MARGIN_WIDTH);
            }
        }

        // With 7 stamps the dialog is 388 high, the label sits at y 134 and the back button at y
        // -141 (integer division).
        dlgHeight += iconHeight;
        stampBgSp.SetImageSize(544, iconHeight + ICON_MARGIN_WIDTH);

        msgLabel.SetParam(CommonNGUILabel.ParamType.POS, new Vector3(0f, (dlgHeight - 120)/2));
        backButton.transform.localPosition = new Vector3(0f,  -(dlgHeight - 105) / 2);

        dialog.SetSize(DIALOG_WIDTH, dlgHeight);
    }

    public void Init(System.Action<StampData.StampType> onClick, System.Action onBack)
    {
        dialog = CommonNGUIDialog.CreateObject(this.gameObject);
        dialog.Init();

        msgLabel = CommonNGUILabel.CreateObject(this.gameObject);
        msgLabel.SetParam(LABEL_MSG_PARAM);
        dialog.AddLabel("msg", msgLabel);

        backButton = CommonNGUIButton.CreateObject(this.gameObject);
        backButton.SetLabel(CommonNGUIButton.ImageIndex.MODORU);
        backButton.SetSeType(SoundManager.SeType.CANCEL);
        backButton.SetClickAction(onBack);
        dialog.AddButton("back", backButton);

        stampBgSp = CommonNGUISprite.CreateObject(this.gameObject);
        stampBgSp.Init("UI", "tab_frame");
        stampBgSp.SetSpriteType(UISprite.Type.Sliced);
        dialog.AddSprite("stampBg", stampBgSp);

        UIAtlas atlas = HanafudaUtil.LoadResourceAtlas("Stamp");

        // Walks every StampType but keeps only those with data that isPushStamp accepts.
        foreach (StampData.StampType stampType in System.Enum.GetValues(typeof(StampData.StampType)))
        {
            StampData stampData = StampDataManager.instance.GetStampData(stampType);
            if (stampData == null)                          continue;
            if (StampDataManager.isPushStamp(stampType)==false)     continue;

            // Containers are parented to the dialog object, not this one, so they show and hide
            // with it.
            GameStampSelectContainer container = GameStampSelectContainer.CreateObject(this.dialog.gameObject);
            container.Init(atlas, stampData, onClick);
            container.SetLayer(this.gameObject.layer);
            container.transform.localScale = Vector3.one * ICON_SCALE;

            containers.Add(container);
        }

        // Sorting happens before ResetPosition and SetDepth, so both follow viewIndex.
        containers.Sort((a, b) => a.stampData.viewIndex - b.stampData.viewIndex);

        this.dialog.SetLayer(this.gameObject.layer);

        ResetPosition();

        SetDepth();
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Chains depth through the dialog and then each container; each returns the next free depth,
    /// which is passed on and finally returned to the caller.
    /// </summary>
    public int SetDepth(int depth = 0)
    {
        depth = dialog.SetDepth(depth);
        foreach (GameStampSelectContainer container in containers) depth = container.SetDepth(depth);

        return depth;
    }

    /// <summary>
    /// Clicks stay off until the animation time plus 0.1s has passed; the containers always use
    /// 0.3s, whatever time is passed in.
    /// </summary>
    public IEnumerator Show(float time = 0.3f)
    {
        if (!gameObject.activeSelf) gameObject.SetActive(true);

        SetHitClickEnable(false);

        dialog.Show(time);
        foreach (GameStampSelectContainer container in containers) container.Show(0.3f);

        yield return new WaitForSeconds(time + 0.1f);

        SetHitClickEnable(true);
    }

    /// <summary>
    /// Leaves the game object active and clicks disabled; Show turns clicks back on.
    /// </summary>
    public IEnumerator Hide(float time = 0.3f)
    {
        SetHitClickEnable(false);

        dialog.Hide(time);
        foreach (GameStampSelectContainer container in containers) container.Hide(0.3f);

        yield return new WaitForSeconds(time + 0.1f);
    }

    public void SetHitClickEnable(bool enabled)
    {
        dialog.SetClickActionEnableAll(enabled);

        foreach (GameStampSelectContainer c in containers)
        {
            c.SetHitClickEnable(enabled);
        }
    }

    /// <summary>
    /// Setting transform.parent keeps the world pose, so the local values saved first are put back
    /// to leave the new object at the parent's origin, unrotated and unscaled.
    /// </summary>
    public static GameStampSelectDialog CreateObject(GameObject parentObj)
    {
        GameObject obj = new GameObject("GameStampSelectDialog");

        Vector3 localPosition = obj.transform.localPosition;
        Quaternion localRotation = obj.transform.localRotation;
        Vector3 localScale = obj.transform.localScale;

        obj.transform.parent = parentObj.transform;
        obj.transform.localPosition = localPosition;
        obj.transform.localRotation = localRotation;
        obj.transform.localScale = localScale;

        obj.layer = parentObj.layer;

        return obj.AddComponent<GameStampSelectDialog>();
    }
}
