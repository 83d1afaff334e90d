/*
 * Builds a dialog for answering a friend request received from another player, with three buttons
 * that hand the choice back through caller-supplied callbacks. CreateObject makes an empty
 * GameObject and attaches this component, so Init must then build every sprite, label and button.
 * Init registers them with a CommonNGUIDialog, adds a user icon outside it, sets depths and hides
 * the object. SetFriendData fills in the player shown, and the Show and Hide coroutines fade the
 * dialog and icon together while clicks are blocked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FriendReserveDialog : MonoBehaviour
{
    // コンテナサイズ
    private const int DIALOG_WIDTH = 600;
    private const int DIALOG_HEIGHT = 520;
    private const float BUTTON_SCALE = 0.8f;

    #region コンテンツデザイン

    /// <summary>
    /// The title and message texts are fixed here, while the name and code labels below get their
    /// TEXT later from SetFriendData. readonly fixes only the references, so all instances share
    /// these dictionaries.
    /// </summary>
    private static readonly Dictionary<CommonNGUILabel.ParamType, object> TITLE_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>{
        {CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Center},
        {CommonNGUILabel.ParamType.POS, new Vector3(0, 200, 0)},
        {CommonNGUILabel.ParamType.COLOR, Color.white},
        {CommonNGUILabel.ParamType.SIZE, 32},
        {CommonNGUILabel.ParamType.WIDTH, 560},
        {CommonNGUILabel.ParamType.HEIGHT, 70},
        {CommonNGUILabel.ParamType.TEXT, "以下のプレイヤーから\n友達申請が届いています。"},
    };

    private static readonly Dictionary<CommonNGUILabel.ParamType, object> MSG_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>{
        {CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.TopLeft},
        {CommonNGUILabel.ParamType.POS, new Vector3(-230, -20, 0)},
        {CommonNGUILabel.ParamType.COLOR, Color.white},
        {CommonNGUILabel.ParamType.SIZE, 32},
        {CommonNGUILabel.ParamType.WIDTH, 560},
        {CommonNGUILabel.ParamType.HEIGHT, 105},
        {CommonNGUILabel.ParamType.TEXT, "「削除」をすると、申請を削除します。\n「保留」をすると、後で処理します。\n「承認」をすると、友達になります。"},
    };

    /// <summary>
    /// Name and code rows sit at y = 110 and y = 30, matching the frame and caption sprite
    /// positions below. The Left pivot at x = 0 starts text just right of the captions at x = -30.
    /// </summary>
    private static readonly Dictionary<CommonNGUILabel.ParamType, object> NAME_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>{
        {CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Left},
        {CommonNGUILabel.ParamType.POS, new Vector3(0, 110, 0)},
        {CommonNGUILabel.ParamType.COLOR, Color.white},
        {CommonNGUILabel.ParamType.SIZE, 26},
        {CommonNGUILabel.ParamType.WIDTH, 240},
        {CommonNGUILabel.ParamType.HEIGHT, 40},
    };
    private static readonly Dictionary<CommonNGUILabel.ParamType, object> CODE_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>{
        {CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Left},
        {CommonNGUILabel.ParamType.POS, new Vector3(0, 30, 0)},
        {CommonNGUILabel.ParamType.COLOR, Color.white},
        {CommonNGUILabel.ParamType.SIZE, 26},
        {CommonNGUILabel.ParamType.WIDTH, 240},
        {CommonNGUILabel.ParamType.HEIGHT, 40},
    };

    private static readonly Vector3 NAME_BG_SP_POS = new Vector3(80, 110, 0);
    private static readonly Vector3 NAME_LABEL_SP_POS = new Vector3(-30, 110, 0);
    private static readonly Vector3 CODE_BG_SP_POS = new Vector3(80, 30, 0);
    private static readonly Vector3 CODE_LABEL_SP_POS = new Vector3(-30, 30, 0);
    /// <summary>
    /// The three buttons share a row at y = -200, spaced 200 apart: remove on the left, reserve in
    /// the centre, ok on the right. The icon's y of 70 lies midway between the name and code rows.
    /// </summary>
    private static readonly Vector3 OK_BUTTON_POS = new Vector3(200f, -200f, 0f);
    private static readonly Vector3 RESERVE_BUTTON_POS = new Vector3(0, -200f, 0f);
    private static readonly Vector3 REMOVE_BUTTON_POS = new Vector3(-200f, -200f, 0f);
    private static readonly Vector3 USER_ICON_POS = new Vector3(-160f, 70f, 0f);

    #endregion

    /// <summary>
    /// Stored by Init; the same delegates are also passed straight to the buttons' click actions.
    /// </summary>
    private Action onOk;
    private Action onReserve;
    private Action onRemove;


    private CommonNGUIDialog dialog;
    private CommonNGUILabel titleLabel;
    private CommonNGUILabel msgLabel;
    private NGUIUserIcon userIcon;
    private CommonNGUISprite nameBgSp;
    private CommonNGUISprite nameLabelSp;
    private CommonNGUISprite codeBgSp;
    private CommonNGUISprite codeLabelSp;

    private CommonNGUILabel nameLabel;
    private CommonNGUILabel codeLabel;
    private CommonNGUIButton okButton;
    private CommonNGUIButton reserveButton;
    private CommonNGUIButton removeButton;

    /// <summary>
    /// Must run once after CreateObject and before SetDepth, SetFriendData, SetHitEnable, Show or
    /// Hide, all of which dereference the children created here. Leaves the object inactive, so
    /// nothing appears until Show.
    /// </summary>
    public void Init(Action onOk, Action onReserve, Action onRemove)
    {
        this.onOk = onOk;
        this.onReserve = onReserve;
        this.onRemove = onRemove;

        // 下地属スプライト
        var uiAtlas = HanafudaUtil.LoadResourceAtlas("UI");

        nameBgSp = CommonNGUISprite.CreateObject(gameObject, true);
        nameBgSp.Init(uiAtlas, "name_frame");
        nameBgSp.transform.localPosition = NAME_BG_SP_POS;

        nameLabelSp = CommonNGUISprite.CreateObject(gameObject, true);
        nameLabelSp.Init(uiAtlas, "text_name");
        nameLabelSp.transform.localPosition = NAME_LABEL_SP_POS;

        codeBgSp = CommonNGUISprite.CreateObject(gameObject, true);
        codeBgSp.Init(uiAtlas, "name_frame");
        codeBgSp.transform.localPosition = CODE_BG_SP_POS;

        codeLabelSp = CommonNGUISprite.CreateObject(gameObject, true);
        codeLabelSp.Init(uiAtlas, "text_id");
        codeLabelSp.transform.localPosition = CODE_LABEL_SP_POS;

        // タイトルラベル

        titleLabel = CommonNGUILabel.CreateObject(gameObject, true);
        titleLabel.SetParam(TITLE_LABEL_PARAM);

        // 説明文ラベル
        msgLabel = CommonNGUILabel.CreateObject(gameObject, true);
        msgLabel.SetParam(MSG_LABEL_PARAM);

        // プレイヤー名ラベル
        nameLabel = CommonNGUILabel.CreateObject(gameObject, true);
        nameLabel.SetParam(NAME_LABEL_PARAM);

        // プレイヤーコードラベル
        codeLabel = CommonNGUILabel.CreateObject(gameObject, true);
        codeLabel.SetParam(CODE_LABEL_PARAM);

        // 承認ボタン
        okButton = CommonNGUIButton.CreateObject(gameObject, true);
        okButton.SetLabel(CommonNGUIButton.ImageIndex.SYOUNIN);
        okButton.transform.localPosition = OK_BUTTON_POS;
        okButton.transform.localScale = Vector3.one * BUTTON_SCALE;
        okButton.SetClickAction(onOk);
        okButton.SetSeType(SoundManager.SeType.CANCEL);

        // 保留ボタン
        reserveButton = CommonNGUIButton.CreateObject(gameObject, true);
        reserveButton.SetLabel(CommonNGUIButton.ImageIndex.HORYU);
        reserveButton.transform.localPosition = RESERVE_BUTTON_POS;
        reserveButton.transform.localScale = Vector3.one * BUTTON_SCALE;
        reserveButton.SetClickAction(onReserve);
        reserveButton.SetSeType(SoundManager.SeType.SELECT);

        // 削除ボタン
        removeButton = CommonNGUIButton.CreateObject(gameObject, true);
        removeButton.SetLabel(CommonNGUIButton.ImageIndex.SAKUJYO);
        removeButton.transform.localPosition = REMOVE_BUTTON_POS;
        removeButton.transform.localScale = Vector3.one * BUTTON_SCALE;
        removeButton.SetClickAction(onRemove);
        removeButton.SetSeType(SoundManager.SeType.SELECT);

        // ダイアログの作成

        dialog = CommonNGUIDialog.CreateObject(gameObject, true);
        // Each child built above is registered under its own key. The user icon is created
        // afterwards and kept outside the dialog, so SetDepth, Show and Hide handle it with a
        // separate call.
        dialog.Init(false, BUTTON_SCALE);
        dialog.SetSize(DIALOG_WIDTH, DIALOG_HEIGHT, false);
        dialog.AddSprite("nameBgSp", nameBgSp);
        dialog.AddSprite("nameLabelSp", nameLabelSp);
        dialog.AddSprite("codeBgSp", codeBgSp);
        dialog.AddSprite("codeLabelSp", codeLabelSp);
        dialog.AddLabel("title", titleLabel);
        dialog.AddLabel("msg", msgLabel);
        dialog.AddLabel("name", nameLabel);
        dialog.AddLabel("code", codeLabel);
        dialog.AddButton("ok", okButton);
        dialog.AddButton("reserve", reserveButton);
        dialog.AddButton("remove", removeButton);
        // Parented to the dialog's GameObject, so USER_ICON_POS is relative to the dialog.
        userIcon = NGUIUserIcon.CreateObject(dialog.gameObject);
        userIcon.transform.localPosition = USER_ICON_POS;
        SetDepth();
        // Hidden at the end of setup; Show activates the object again.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The dialog consumes depths from the given start and returns where the icon begins, putting
    /// the icon above the dialog. The icon's result is returned so callers can stack more widgets
    /// on top.
    /// </summary>
    public int SetDepth(int depth = 0)
    {
        depth = dialog.SetDepth(depth);
        depth = userIcon.SetDepth(depth);
        return depth;
    }

    /// <summary>
    /// Shows the given player; friendData must not be null, since its members are read at once. The
    /// friend code is written as given, without the FriendData.ConvertViewCode step that
    /// FriendRequestDialog applies.
    /// </summary>
    public void SetFriendData(FriendData friendData)
    {
        userIcon.Init(friendData.userId, NGUIUserIcon.FrameType.NORMAL);
        nameLabel.SetParam(CommonNGUILabel.ParamType.TEXT, friendData.userName);
        codeLabel.SetParam(CommonNGUILabel.ParamType.TEXT, friendData.friendCode);
    }

    /// <summary>
    /// Enables or disables clicks on everything registered with the dialog; the user icon is not
    /// included.
    /// </summary>
    public void SetHitEnable(bool enabled)
    {
        dialog.SetClickActionEnableAll(enabled);
    }

    /// <summary>
    /// Runs only when started as a coroutine. Clicks are blocked for the fade time plus 0.1 s, so
    /// with the default 0.3 s the buttons respond after 0.4 s. The icon is reset to alpha 0 so its
    /// fade always starts from invisible.
    /// </summary>
    public IEnumerator Show(float time = 0.3f)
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
    /// Blocks clicks first so no callback fires during the fade-out, then deactivates the object
    /// once time + 0.1 s has passed (0.4 s by default).
    /// </summary>
    public IEnumerator Hide(float time = 0.3f)
    {
        SetHitEnable(false);
        dialog.Hide(time);
        userIcon.Fade(0f, time);
        yield return new WaitForSeconds(time + 0.1f);
        gameObject.SetActive(false);
    }

    public void SetHitEnabled(bool enabled)
    {

    }

    /// <summary>
    /// Creates a bare GameObject rather than a prefab and adds this component, so the result has no
    /// children until Init runs. Assigning transform.parent keeps the world transform. Restoring
    /// the fresh object's identity local values after reparenting puts it at the parent's origin,
    /// with no extra rotation or scale. The object stays active here; Init is what hides it.
    /// </summary>
    public static FriendReserveDialog CreateObject(GameObject parentObj)
    {
        var obj = new GameObject("FriendReserveDialog");
        Vector3 nowPosition = obj.transform.localPosition;
        Quaternion nowRotation = obj.transform.localRotation;
        Vector3 nowScale = obj.transform.localScale;
        obj.transform.parent = parentObj.transform;
        obj.transform.localPosition = nowPosition;
        obj.transform.localRotation = nowRotation;
        obj.transform.localScale = nowScale;

        return obj.AddComponent<FriendReserveDialog>();
    }
}
