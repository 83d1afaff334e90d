/*
 * Builds and drives a paged information popup. Init creates the dialog, the title and message
 * labels, the close, back and next buttons, the background strips and the "now / max" page
 * counter, then hides the object, so it must run before any other call. SetData splits the message
 * into pages stored in msgList, resets the counter and shows page one. The current and last page
 * numbers live only in the two number sprites, and OnClickArrow, SetPageData, Show and
 * SetHitEnable all read them from there. Show and Hide are coroutines that block input while the
 * dialog fades.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BootInfomationDialog : MonoBehaviour
{
    private const int DIALOG_WIDTH = 600;
    private const int DIALOG_HEIGHT = 600;

    private const float BUTTON_SCALE = 0.6f;
    private const int BUTTON_WIDTH = 180;
    private const int BUTTON_HEIGHT = 80;
    /// <summary>
    /// Stored as an array because that is the form String.Split accepts for a string separator; it
    /// marks each page break in the message text.
    /// </summary>
    private static readonly string[] NEXT_PAGE_TAG = new string[]{"$改ページ$"};

    private const float ARROW_SCALE = 0.6f;

    private const float SP_NUM_SCALE = 0.6f;
    private const float SP_SLASH_SCALE = 0.6f;
    private const float SP_BG_SCALE = 0.8f;

    private const int SP_TOP_BG_WIDTH = 730;
    private const int SP_TOP_BG_HEIGHT = 80;
    private const int SP_BOT_BG_WIDTH = 730;
    private const int SP_BOT_BG_HEIGHT = 64;

    /// <summary>
    /// Applied in one SetParam call in Init; the title is centred near the top of the 600x600
    /// dialog.
    /// </summary>
    private static readonly Dictionary<CommonNGUILabel.ParamType, object> LABEL_TITLE_PARAM = new Dictionary<CommonNGUILabel.ParamType, object> ()
    {
        { CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Center },
        { CommonNGUILabel.ParamType.POS, new Vector3(0, 262, 0) },
        { CommonNGUILabel.ParamType.COLOR, Color.yellow },
        { CommonNGUILabel.ParamType.SIZE, 40 },
        { CommonNGUILabel.ParamType.WIDTH, 500 },
        { CommonNGUILabel.ParamType.HEIGHT, 45 },
    };
    /// <summary>
    /// Top-left pivot at (-280, 205) with a 560-wide box, so text starts 20 units inside the left
    /// edge of the 600-wide dialog.
    /// </summary>
    private static readonly Dictionary<CommonNGUILabel.ParamType, object> LABEL_MSG_PARAM = new Dictionary<CommonNGUILabel.ParamType, object> ()
    {
        { CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.TopLeft },
        { CommonNGUILabel.ParamType.POS, new Vector3(-280, 205, 0) },
        { CommonNGUILabel.ParamType.COLOR, Color.white },
        { CommonNGUILabel.ParamType.SIZE, 32 },
        { CommonNGUILabel.ParamType.WIDTH, 560 },
        { CommonNGUILabel.ParamType.HEIGHT, 420 },
    };
    private static readonly Vector3 BUTTON_POS = new Vector3(252, -269, 0);
    private static readonly Vector3 BUTTON_TEXT_POS = new Vector3(0, -2, 0);

    private static readonly Vector3 ARROW_LEFT_POS  = new Vector3(-160, -268, 0);
    private static readonly Vector3 ARROW_RIGHT_POS = new Vector3(160, -268, 0);

    private static readonly Vector3 SP_NOW_NUM_POS = new Vector3(-10, -268, 0);
    private static readonly Vector3 SP_MAX_NUM_POS = new Vector3(10, -268, 0);
    private static readonly Vector3 SP_SLASH_POS = new Vector3(0, -268, 0);
    /// <summary>
    /// The top strip reuses the footer image and is turned upside down in Init.
    /// </summary>
    private static readonly Vector3 SP_TOP_BG_POS = new Vector3(0, 260, 0);
    private static readonly Vector3 SP_BOT_BG_POS = new Vector3(0, -266, 0);

    private CommonNGUIDialog dialog;
    private CommonNGUILabel titleLabel;
    private CommonNGUILabel msgLabel;
    private CommonNGUIButton confirmButton;
    private CommonNGUIButton leftButton, rightButton;
    private CommonNGUINumberSprite nowPageNumSp, maxPageNumSp;
    private CommonNGUISprite topBgSp, botBgSp;
    private CommonNGUISprite slashSp;

    /// <summary>
    /// Kept as passed to SetData, including null.
    /// </summary>
    private ServerInfomationData infoData;
    /// <summary>
    /// One entry per page; page n is read from index n - 1.
    /// </summary>
    private List<string> msgList;

    /// <summary>
    /// Any arrow type other than LEFT counts as forward. At the first or last page the click does
    /// nothing; for example, with 3 pages and page 3 showing, a forward click leaves the page and
    /// text unchanged.
    /// </summary>
    private void OnClickArrow(CommonNGUIArrowObject.ArrowType arrowType)
    {
        var nowPage = nowPageNumSp.number;
        var maxPage = maxPageNumSp.number;

        switch(arrowType)
        {
        case CommonNGUIArrowObject.ArrowType.LEFT:
            if(nowPage > 1)
            {
                --nowPage;
                nowPageNumSp.SetNumber(nowPage);
                SetPageData();
            }
            break;
        default:
            if(nowPage < maxPage)
            {
                ++nowPage;
                nowPageNumSp.SetNumber(nowPage);
                SetPageData();
            }
            break;
        }
    }

    private void SetPageData()
    {
        var nowPage = nowPageNumSp.number;
        var maxPage = maxPageNumSp.number;

        // The number sprites count from 1 and the list from 0. This needs SetData to have filled
        // msgList with at least nowPage entries.
        msgLabel.SetParam(CommonNGUILabel.ParamType.TEXT, msgList[nowPage - 1]);

        if(nowPage != 1)
        {
            leftButton.gameObject.SetActive(true);
            leftButton.SetAlpha(1);
        }
        else
        {
            leftButton.gameObject.SetActive(false);
        }

        // On the last page the close button takes the place of the next button. Both sit at
        // ARROW_RIGHT_POS, so only one of them is ever active.
        if(nowPage != maxPage)
        {
            rightButton.gameObject.SetActive(true);
            confirmButton.gameObject.SetActive(false);
        }
        else
        {
            rightButton.gameObject.SetActive(false);
            confirmButton.gameObject.SetActive(true);
            confirmButton.SetColor(Color.white);
        }

        // Turns input back on after the page has changed; the arrows stay enabled only when there
        // is more than one page.
        SetHitEnable(true);
    }

    public void Init(Action onConfirm)
    {
        // This atlas supplies the strips, the slash and the digits.
        var atlas = HanafudaUtil.LoadResourceAtlas("UI");

        // ダイアログ
        dialog = CommonNGUIDialog.CreateObject(gameObject, true);
        dialog.Init(false);
        dialog.SetSize(DIALOG_WIDTH, DIALOG_HEIGHT, false);

        // タイトルラベル
        titleLabel = CommonNGUILabel.CreateObject(dialog.gameObject, true);
        titleLabel.SetParam(LABEL_TITLE_PARAM);
        dialog.AddLabel("title", titleLabel);

        // メッセージ
        msgLabel = CommonNGUILabel.CreateObject(dialog.gameObject, true);
        msgLabel.SetParam(LABEL_MSG_PARAM);
        dialog.AddLabel("msg", msgLabel);

        // 閉じるボタン
        confirmButton = CommonNGUIButton.CreateObject(dialog.gameObject, true);
        confirmButton.SetLabel(CommonNGUIButton.ImageIndex.TOJIRU);
        confirmButton.SetBgImage(CommonNGUIButton.BgIndex.BG_2_P);
        confirmButton.SetBgSize(BUTTON_WIDTH, BUTTON_HEIGHT);
        confirmButton.SetTextPos(BUTTON_TEXT_POS);
        // The touch area is twice the drawn background in each direction, 360x160 against 180x80,
        // so the small scaled button is easier to hit.
        confirmButton.SetColliderSize(BUTTON_WIDTH * 2, 160);
        confirmButton.transform.localScale = Vector3.one * BUTTON_SCALE;
        // The close button uses the next button's slot, not BUTTON_POS.
        confirmButton.transform.localPosition = ARROW_RIGHT_POS;
        confirmButton.SetClickAction(onConfirm);
        confirmButton.SetSeType(SoundManager.SeType.SELECT);
        dialog.AddButton("confirm", confirmButton);

        // 左ボタン
        leftButton = CommonNGUIButton.CreateObject(dialog.gameObject, true);
        leftButton.SetLabel(CommonNGUIButton.ImageIndex.MODORU);
        leftButton.SetBgImage(CommonNGUIButton.BgIndex.BG_2_R);
        leftButton.SetBgSize(BUTTON_WIDTH, BUTTON_HEIGHT);
        leftButton.SetTextPos(BUTTON_TEXT_POS);
        leftButton.SetColliderSize(BUTTON_WIDTH * 2, 160);
        leftButton.transform.localScale = Vector3.one * BUTTON_SCALE;
        leftButton.transform.localPosition = ARROW_LEFT_POS;
        leftButton.SetClickAction(() => OnClickArrow(CommonNGUIArrowObject.ArrowType.LEFT));
        leftButton.SetSeType(SoundManager.SeType.SELECT);
        dialog.AddButton("left", leftButton);

        // 右ボタン
        rightButton = CommonNGUIButton.CreateObject(dialog.gameObject, true);
        rightButton.SetLabel(CommonNGUIButton.ImageIndex.TUGIHE);
        rightButton.SetBgImage(CommonNGUIButton.BgIndex.BG_2_R);
        rightButton.SetBgSize(BUTTON_WIDTH, BUTTON_HEIGHT);
        rightButton.SetTextPos(BUTTON_TEXT_POS);
        rightButton.SetColliderSize(BUTTON_WIDTH * 2, 160);
        rightButton.transform.localScale = Vector3.one * BUTTON_SCALE;
        rightButton.transform.localPosition = ARROW_RIGHT_POS;
        rightButton.SetClickAction(() => OnClickArrow(CommonNGUIArrowObject.ArrowType.RIGHT));
        rightButton.SetSeType(SoundManager.SeType.SELECT);
        dialog.AddButton("right", rightButton);

        // 上スプライトの背景
        topBgSp = CommonNGUISprite.CreateObject(dialog.gameObject, true);
        topBgSp.Init(atlas, "footer");
        topBgSp.SetImageSize(SP_TOP_BG_WIDTH, SP_TOP_BG_HEIGHT);
        topBgSp.transform.localScale = Vector3.one * SP_BG_SCALE;
        // A 180 degree turn around Z flips the footer image so it frames the top edge.
        topBgSp.transform.localEulerAngles = new Vector3(0, 0, 180);
        topBgSp.transform.transform.localPosition = SP_TOP_BG_POS;
        dialog.AddSprite("topBg", topBgSp);

        // 下スプライトの背景
        botBgSp = CommonNGUISprite.CreateObject(dialog.gameObject, true);
        botBgSp.Init(atlas, "footer");
        botBgSp.SetImageSize(SP_BOT_BG_WIDTH, SP_BOT_BG_HEIGHT);
        botBgSp.transform.localScale = Vector3.one * SP_BG_SCALE;
        botBgSp.transform.transform.localPosition = SP_BOT_BG_POS;
        dialog.AddSprite("botBg", botBgSp);

        // ページ番号数字(現在)
        nowPageNumSp = CommonNGUINumberSprite.CreateObject(dialog.gameObject, true);
        // A right pivot at x = -10 and a left pivot at x = 10 make the two numbers grow away from
        // the slash at 0, so "n/m" stays centred. The number sprites are not added to the dialog,
        // so SetDepth and Show/Hide handle them separately.
        nowPageNumSp.Init(1, UIWidget.Pivot.Right, atlas);
        nowPageNumSp.transform.localScale = Vector3.one * SP_NUM_SCALE;
        nowPageNumSp.transform.localPosition = SP_NOW_NUM_POS;

        // ページ番号数字(最大)
        maxPageNumSp = CommonNGUINumberSprite.CreateObject(dialog.gameObject, true);
        maxPageNumSp.Init(1, UIWidget.Pivot.Left, atlas);
        maxPageNumSp.transform.localScale = Vector3.one * SP_NUM_SCALE;
        maxPageNumSp.transform.localPosition = SP_MAX_NUM_POS;

        // ページ番号数字(区切り線)
        slashSp = CommonNGUISprite.CreateObject(dialog.gameObject, true);
        slashSp.Init(atlas, "num_slash");
        slashSp.transform.localScale = Vector3.one * SP_SLASH_SCALE;
        slashSp.transform.localPosition = SP_SLASH_POS;
        dialog.AddSprite("slash", slashSp);

        // This needs every widget to exist, so it must come after they are all created.
        SetDepth();
        // The popup stays hidden until Show is called.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Each SetDepth call takes the depth returned by the previous one. The page numbers therefore
    /// get depths after all of the dialog's widgets, and the return value lets a caller stack more
    /// widgets on top.
    /// </summary>
    public int SetDepth(int depth = 0)
    {
        depth = dialog.SetDepth(depth);
        depth = nowPageNumSp.SetDepth(depth);
        depth = maxPageNumSp.SetDepth(depth);
        return depth;
    }

    public IEnumerator Show(float time = 0.3f)
    {
        if(!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        // Input stays off for the whole fade-in so no button can be clicked while half visible.
        SetHitEnable(false);

        var nowPage = nowPageNumSp.number;
        var maxPage = maxPageNumSp.number;

        // With several pages the buttons follow the current page, as in SetPageData. With a single
        // page only the close button is shown.
        if(maxPage > 1)
        {
            if(nowPage != 1)
            {
                leftButton.gameObject.SetActive(true);
            }
            else
            {
                leftButton.gameObject.SetActive(false);
            }

            if(nowPage != maxPage)
            {
                rightButton.gameObject.SetActive(true);
                confirmButton.gameObject.SetActive(false);
            }
            else
            {
                rightButton.gameObject.SetActive(false);
                confirmButton.gameObject.SetActive(true);
            }

            nowPageNumSp.Fade(0, 1, time);
            maxPageNumSp.Fade(0, 1, time);
        }
        else
        {
            confirmButton.gameObject.SetActive(true);
            leftButton.gameObject.SetActive(false);
            rightButton.gameObject.SetActive(false);

            nowPageNumSp.Fade(0, 1, time);
            maxPageNumSp.Fade(0, 1, time);
        }

        dialog.Show(time);
        // The extra 0.1 s makes sure the fade has finished before input comes back.
        yield return new WaitForSeconds(time + 0.1f);

        SetHitEnable(true);
    }

    public IEnumerator Hide(float time = 0.3f)
    {
        SetHitEnable(false);

        // This fades the counter to 0 but leaves the GameObject active. Input stays disabled until
        // the next Show.
        nowPageNumSp.Fade(0, time);
        maxPageNumSp.Fade(0, time);

        dialog.Hide(time);
        yield return new WaitForSeconds(time + 0.1f);
    }

    public void SetHitEnable(bool enabled)
    {
        dialog.SetClickActionEnableAll(enabled);
        // The arrows can be clicked only when there is more than one page, whatever enabled says.
        leftButton.SetClickActionEnable(enabled && maxPageNumSp.number > 1);
        rightButton.SetClickActionEnable(enabled && maxPageNumSp.number > 1);
    }

    /// <summary>
    /// Passing null stores null and returns at once, leaving the previous title, pages and counter
    /// as they were.
    /// </summary>
    public void SetData(ServerInfomationData infoData)
    {
        this.infoData = infoData;

        if(infoData == null)
        {
            return;
        }

        // タイトルをセット
        titleLabel.SetParam(CommonNGUILabel.ParamType.TEXT, infoData.title);

        // メッセージを分けてセット
        msgList = new List<string>(infoData.msg.Split(NEXT_PAGE_TAG, StringSplitOptions.None));

        // ページ数をセット
        nowPageNumSp.SetNumber(1);
        maxPageNumSp.SetNumber(msgList.Count);

        // ページデータをセット
        SetPageData();
    }
    
    /// <summary>
    /// Setting transform.parent keeps the world pose and changes the local values. Saving and then
    /// restoring the fresh local position, rotation and scale places the object at the parent's
    /// origin with unit scale. The layer is copied so the object renders in the parent's layer.
    /// </summary>
    public static BootInfomationDialog CreateObject(GameObject parentObj)
    {
        var obj = new GameObject(typeof(BootInfomationDialog).Name);

        var pos = obj.transform.localPosition;
        var rot = obj.transform.localRotation;
        var scl = obj.transform.localScale;
        obj.transform.parent = parentObj.transform;
        obj.transform.localPosition = pos;
        obj.transform.localRotation = rot;
        obj.transform.localScale = scl;
        obj.layer = parentObj.layer;

        return obj.AddComponent<BootInfomationDialog>();
    }
}
