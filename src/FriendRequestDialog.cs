/*
 * Builds and runs a modal friend-request confirmation panel. A static factory instantiates the
 * prefab under a parent, and Init assembles sprites, labels and three buttons into a
 * CommonNGUIDialog plus a separate user icon. SetUserInfo fills in the player shown. Show and Hide
 * are coroutines that fade the dialog and icon together, block clicks until the transition ends,
 * and deactivate the object after fade-out. Callers create the object, call Init with the three
 * click callbacks, then SetUserInfo, before starting Show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FriendRequestDialog : MonoBehaviour
{
    private const int DIALOG_WIDTH = 600;
    private const int DIALOG_HEIGHT = 460;
    /// <summary>
    /// Static layout tables handed to CommonNGUILabel.SetParam. readonly fixes only the reference,
    /// so every dialog instance shares these same dictionary objects.
    /// </summary>
    private static readonly Dictionary<CommonNGUILabel.ParamType, object> MSG_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>
    {
        {CommonNGUILabel.ParamType.PIVOT , UIWidget.Pivot.Top},
        {CommonNGUILabel.ParamType.POS , new Vector3(0, 180, 0)},
        {CommonNGUILabel.ParamType.COLOR , Color.white},
        {CommonNGUILabel.ParamType.SIZE , 32},
        {CommonNGUILabel.ParamType.WIDTH , 560},
        {CommonNGUILabel.ParamType.HEIGHT , 100},
        {CommonNGUILabel.ParamType.TEXT , "以下のプレイヤーが見つかりました。\n友達申請をしますか。"},
    };
    /// <summary>
    /// The name and code tables put their labels at x = 0 with a Left pivot. Text therefore starts
    /// just right of the caption sprites at x = -30, on the same rows (y = 46 and y = -34) as the
    /// frame sprites.
    /// </summary>
    private static readonly Dictionary<CommonNGUILabel.ParamType, object> NAME_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>
    {
        {CommonNGUILabel.ParamType.PIVOT , UIWidget.Pivot.Left},
        {CommonNGUILabel.ParamType.POS , new Vector3(0, 46, 0)},
        {CommonNGUILabel.ParamType.COLOR , Color.white},
        {CommonNGUILabel.ParamType.SIZE , 26},
        {CommonNGUILabel.ParamType.WIDTH , 210},
        {CommonNGUILabel.ParamType.HEIGHT , 30},
    };
    private static readonly Dictionary<CommonNGUILabel.ParamType, object> CODE_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>
    {
        {CommonNGUILabel.ParamType.PIVOT , UIWidget.Pivot.Left},
        {CommonNGUILabel.ParamType.POS , new Vector3(0, -34, 0)},
        {CommonNGUILabel.ParamType.COLOR , Color.white},
        {CommonNGUILabel.ParamType.SIZE , 26},
        {CommonNGUILabel.ParamType.WIDTH , 210},
        {CommonNGUILabel.ParamType.HEIGHT , 30},
    };
    /// <summary>
    /// Back and request share a row at y = -170, mirrored at x = ±150. The half-scale block button
    /// sits at x = -160, directly below the user icon at USER_ICON_POS.
    /// </summary>
    private static readonly Vector3 REQUEST_BUTTON_POS = new Vector3(150f, -170f, 0f);
    private static readonly Vector3 BLOCK_BUTTON_POS = new Vector3(-160f, -64f, 0f);
    private static readonly Vector3 BACK_BUTTON_POS = new Vector3(-150f, -170f, 0f);
    private static readonly Vector3 BLOCK_BUTTON_TEXT_POS = new Vector3(0f, -3f, 0f);
    private const float REQUEST_BUTTON_SCALE = 1f;
    private const float BLOCK_BUTTON_SCALE = 0.5f;
    private const float BACK_BUTTON_SCALE = 1f;
    private const float USER_ICON_SCALE = 1f;
    private NGUIUserIcon userIcon;
    private CommonNGUISprite nameBgSp;
    private CommonNGUISprite codeBgSp;
    private CommonNGUISprite nameLabelSp;
    private CommonNGUISprite codeLabelSp;
    private CommonNGUILabel nameLabel;
    private CommonNGUILabel codeLabel;
    /// <summary>
    /// Each frame and caption pair shares a y with its label table, so the frame at x = 80 sits
    /// behind the text row that starts at x = 0.
    /// </summary>
    private static readonly Vector3 NAME_BG_SP_PIS = new Vector3(80, 46, 0);
    private static readonly Vector3 CODE_BG_SP_PIS = new Vector3(80, -34, 0);
    private static readonly Vector3 NAME_LAVEL_SP_PIS = new Vector3(-30, 46, 0);
    private static readonly Vector3 CODE_LAVEL_SP_PIS = new Vector3(-30, -34, 0);
    private static readonly Vector3 USER_ICON_POS = new Vector3(-160f, 20f, 0f);
    private CommonNGUIDialog dialog;
    /// <summary>
    /// Set only by SetUserInfo and reset to null at the end of Init, so it stays null until
    /// SetUserInfo is called.
    /// </summary>
    public UserInfoData targetUserInfo { get; private set; }

    /// <summary>
    /// Builds every child under this GameObject and wires the three callbacks straight into the
    /// buttons' click actions without keeping them. It must run before SetUserInfo, SetHitEnable,
    /// SetDepth, Show or Hide, since all of those dereference dialog, userIcon or the labels
    /// created here.
    /// </summary>
    public void Init(Action onRequest, Action onBlock, Action onBack)
    {
        this.targetUserInfo = this.targetUserInfo;
        // One atlas serves all four sprites: both frames use name_frame, while the captions use
        // text_name and text_id.
        UIAtlas uiAtlas = HanafudaUtil.LoadResourceAtlas("UI");
        nameBgSp = CommonNGUISprite.CreateObject(gameObject, true);
        nameBgSp.Init(uiAtlas, "name_frame");
        nameBgSp.transform.localPosition = NAME_BG_SP_PIS;

        codeBgSp = CommonNGUISprite.CreateObject(gameObject, true);
        codeBgSp.Init(uiAtlas, "name_frame");
        codeBgSp.transform.localPosition = CODE_BG_SP_PIS;

        nameLabelSp = CommonNGUISprite.CreateObject(gameObject, true);
        nameLabelSp.Init(uiAtlas, "text_name");
        nameLabelSp.transform.localPosition = NAME_LAVEL_SP_PIS;

        codeLabelSp = CommonNGUISprite.CreateObject(gameObject, true);
        codeLabelSp.Init(uiAtlas, "text_id");
        codeLabelSp.transform.localPosition = CODE_LAVEL_SP_PIS;

        // The message text is fixed by MSG_LABEL_PARAM, so this label stays local. nameLabel and
        // codeLabel are kept in fields so SetUserInfo can replace their TEXT.
        var msgLabel = CommonNGUILabel.CreateObject(gameObject, true);
        msgLabel.SetParam(MSG_LABEL_PARAM);

        nameLabel = CommonNGUILabel.CreateObject(gameObject, true);
        nameLabel.SetParam(NAME_LABEL_PARAM);

        codeLabel = CommonNGUILabel.CreateObject(gameObject, true);
        codeLabel.SetParam(CODE_LABEL_PARAM);

        var requestButton = CommonNGUIButton.CreateObject(gameObject, true);
        requestButton.SetLabel(CommonNGUIButton.ImageIndex.SINSEI);
        requestButton.transform.localPosition = REQUEST_BUTTON_POS;
        requestButton.transform.localScale = Vector3.one * REQUEST_BUTTON_SCALE;
        requestButton.SetClickAction(onRequest);
        requestButton.SetSeType(SoundManager.SeType.SELECT);

        var blockButton = CommonNGUIButton.CreateObject(gameObject, true);
        blockButton.SetLabel(CommonNGUIButton.ImageIndex.BLOCK);
        // Unlike the other two buttons, this one swaps its background, is drawn at 0.5 scale, and
        // has its text nudged 3 units down by BLOCK_BUTTON_TEXT_POS.
        blockButton.SetBgImage(CommonNGUIButton.BgIndex.BG_2_P);
        blockButton.transform.localPosition = BLOCK_BUTTON_POS;
        blockButton.transform.localScale = Vector3.one * BLOCK_BUTTON_SCALE;
        blockButton.SetClickAction(onBlock);
        blockButton.SetSeType(SoundManager.SeType.SELECT);
        blockButton.SetTextPos(BLOCK_BUTTON_TEXT_POS);

        var backButton = CommonNGUIButton.CreateObject(gameObject, true);
        backButton.SetLabel(CommonNGUIButton.ImageIndex.MODORU);
        backButton.transform.localPosition = BACK_BUTTON_POS;
        backButton.transform.localScale = Vector3.one * BACK_BUTTON_SCALE;
        backButton.SetClickAction(onBack);
        backButton.SetSeType(SoundManager.SeType.CANCEL);

        // Everything built above is registered with the dialog by key. The user icon is not
        // registered, which is why SetDepth, Show and Hide each make a separate call for it after
        // the dialog call.
        dialog = CommonNGUIDialog.CreateObject(gameObject, true);
        dialog.Init(false, 0.8f);
        dialog.SetSize(DIALOG_WIDTH, DIALOG_HEIGHT, false);
        dialog.AddSprite("nameBg", nameBgSp);
        dialog.AddSprite("codeBg", codeBgSp);
        dialog.AddSprite("nameLabel", nameLabelSp);
        dialog.AddSprite("codeLabel", codeLabelSp);
        dialog.AddLabel("msg", msgLabel);
        dialog.AddLabel("name", nameLabel);
        dialog.AddLabel("code", codeLabel);
        dialog.AddButton("request", requestButton);
        dialog.AddButton("block", blockButton);
        dialog.AddButton("back", backButton);

        // Parented to the dialog's GameObject rather than to this one, so USER_ICON_POS is
        // relative to the dialog.
        userIcon = NGUIUserIcon.CreateObject(dialog.gameObject);
        userIcon.transform.localPosition = USER_ICON_POS;
        userIcon.transform.localScale = Vector3.one * USER_ICON_SCALE;

        this.targetUserInfo = null;
        SetDepth();
    }

    /// <summary>
    /// Replaces the icon, name and code shown. targetUserInfo must not be null, since its members
    /// are read at once; the friend code passes through FriendData.ConvertViewCode before display.
    /// </summary>
    public void SetUserInfo(UserInfoData targetUserInfo)
    {
        this.targetUserInfo = targetUserInfo;
        userIcon.Init(targetUserInfo.userId, NGUIUserIcon.FrameType.NORMAL);
        nameLabel.SetParam(CommonNGUILabel.ParamType.TEXT, targetUserInfo.userName);
        codeLabel.SetParam(CommonNGUILabel.ParamType.TEXT, FriendData.ConvertViewCode(targetUserInfo.friendCode));
    }

    /// <summary>
    /// Turns clicks on or off for everything registered with the dialog in one call; the user icon
    /// is left as it is.
    /// </summary>
    public void SetHitEnable(bool enabled)
    {
        dialog.SetClickActionEnableAll(enabled);
    }

    /// <summary>
    /// The dialog takes the starting depth and returns the value the icon starts from, so the icon
    /// draws above the dialog. The icon's result is passed back so a caller can keep layering from
    /// it.
    /// </summary>
    public int SetDepth(int depth = 0)
    {
        depth = dialog.SetDepth(depth);
        depth = userIcon.SetDepth(depth);
        return depth;
    }

    /// <summary>
    /// Being a coroutine, nothing here runs unless it is started, for example with StartCoroutine.
    /// Clicks stay off for the fade plus 0.1 s, so with time = 0.3 the buttons respond after 0.4 s.
    /// The icon is forced to alpha 0 first so its fade always begins from invisible.
    /// </summary>
    public IEnumerator Show(float time)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        SetHitEnable(false);
        dialog.Show(time);
        userIcon.SetAlpha(0f);
        userIcon.Fade(1f, time);
        yield return new WaitForSeconds(time + 0.1f);
        SetHitEnable(true);
    }

    /// <summary>
    /// Clicks are disabled before fading so no button fires mid-transition. After time + 0.1 s the
    /// object is deactivated; Show reactivates it.
    /// </summary>
    public IEnumerator Hide(float time)
    {
        SetHitEnable(false);
        dialog.Hide(time);
        userIcon.Fade(0f, time);
        yield return new WaitForSeconds(time + 0.1f);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Instantiates the prefab at world origin with the parent's local rotation, then reparents it.
    /// Assigning transform.parent keeps the world transform, so the local values are saved before
    /// and restored after. For example, with a parent at world x = 100 the child would end at local
    /// x = -100, but after restoring it sits at local x = 0. The object stays inactive unless
    /// activeFlg is true.
    /// </summary>
    public static FriendRequestDialog CreateObject(GameObject parentObj, bool activeFlg = false)
    {
        string PREFAB_PATH = "Prefabs/Friend/FriendRequestDialog";
        GameObject obj = (GameObject)Instantiate(Resources.Load(PREFAB_PATH), Vector3.zero, parentObj.transform.localRotation);

        Vector3 nowPosition = obj.transform.localPosition;
        Quaternion nowRotation = obj.transform.localRotation;
        Vector3 nowScale = obj.transform.localScale;
        obj.transform.parent = parentObj.transform;
        obj.transform.localPosition = nowPosition;
        obj.transform.localRotation = nowRotation;
        obj.transform.localScale = nowScale;
        obj.SetActive(activeFlg);

        return obj.GetComponent<FriendRequestDialog>();
    }
}
