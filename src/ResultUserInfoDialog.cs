/*
 * Shows a modal dialog about one user, with a request or approve button, a block button and a back
 * button. `Init` builds every widget once, registers most of them with a `CommonNGUIDialog` under
 * string keys, and leaves the object inactive. `SetData` fills in the name and icon, and picks the
 * action label and message from the friend state. The `Show` and `Hide` coroutines fade the dialog
 * and icon together and turn clicks off while the fades run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Constants;

public class ResultUserInfoDialog : MonoBehaviour
{
	private const int DIALOG_WIDTH    = 560;
    private const int DIALOG_HEIGHT   = 420;

    private const float ACTION_BUTTON_SCALE = 0.8f;
    private const float BLOCK_BUTTON_SCALE = 0.8f;
    private const float CANCEL_BUTTON_SCALE = 0.8f;

    static readonly Vector3 ACTION_BUTTON_POS        = new Vector3(150, -70);
    static readonly Vector3 BLOCK_BUTTON_POS         = new Vector3(-150, -70);
    static readonly Vector3 CANCEL_BUTTON_POS        = new Vector3(0, -160);
    static readonly Vector3 NAME_BG_SP_POS          = new Vector3(80, 116);
    static readonly Vector3 NAME_LABEL_SP_POS       = new Vector3(-30, 116);
    static readonly Dictionary<CommonNGUILabel.ParamType, object> NAME_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>() {
        { CommonNGUILabel.ParamType.PIVOT,  UIWidget.Pivot.Left },
        { CommonNGUILabel.ParamType.POS,    new Vector3(0, 116) },
        { CommonNGUILabel.ParamType.COLOR,  Color.white },
        { CommonNGUILabel.ParamType.SIZE,   26 },
        { CommonNGUILabel.ParamType.WIDTH,  240 },
        { CommonNGUILabel.ParamType.HEIGHT, 40 },
    };
    static readonly Dictionary<CommonNGUILabel.ParamType, object> MSG_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>() {
        { CommonNGUILabel.ParamType.PIVOT,  UIWidget.Pivot.Center },
        { CommonNGUILabel.ParamType.POS,    new Vector3(0, 20) },
        { CommonNGUILabel.ParamType.COLOR,  Color.white },
        { CommonNGUILabel.ParamType.SIZE,   32 },
        { CommonNGUILabel.ParamType.WIDTH,  500 },
        { CommonNGUILabel.ParamType.HEIGHT, 35 },
    };

    static readonly Vector3 USER_ICON_POS    = new Vector3(-160, 120);

    /// <summary>
    /// Every button, label and sprite below except the user icon is added to this dialog, so one
    /// call on it covers their depth, alpha, visibility and click state.
    /// </summary>
    private CommonNGUIDialog dialog;
    private CommonNGUIButton actionButton;
    private CommonNGUIButton blockButton;
    private CommonNGUIButton cancelButton;
    private CommonNGUISprite nameBgSp;
    private CommonNGUISprite nameLabelSp;
    private CommonNGUILabel  nameLabel;
    private CommonNGUILabel  msgLabel;
    private NGUIUserIcon     userIcon;

    // Use this for initialization
    public void Init( System.Action onRequest, System.Action onBlock, System.Action onCancel )
    {
        dialog = CommonNGUIDialog.CreateObject( this.gameObject, true );
        // The dialog is initialised and sized here, before any widget is registered with it.
        dialog.Init( false, 0.8f );
        dialog.SetSize( DIALOG_WIDTH, DIALOG_HEIGHT, false );

        nameLabel = CommonNGUILabel.CreateObject( this.gameObject, true );
        nameLabel.SetParam( NAME_LABEL_PARAM );
        dialog.AddLabel( "name", nameLabel );

        msgLabel  = CommonNGUILabel.CreateObject( this.gameObject, true );
        msgLabel.SetParam( MSG_LABEL_PARAM );
        dialog.AddLabel( "msg",  msgLabel );

        actionButton = CommonNGUIButton.CreateObject( this.gameObject, true );
        actionButton.SetSeType( SoundManager.SeType.SELECT );
        // No label is set on the action button here, because `SetData` chooses it each time the
        // dialog is filled.
        actionButton.SetClickAction( onRequest );
        actionButton.transform.localPosition = ACTION_BUTTON_POS;
        actionButton.transform.localScale    = Vector3.one * ACTION_BUTTON_SCALE;
        dialog.AddButton( "action", actionButton );

        blockButton = CommonNGUIButton.CreateObject( this.gameObject, true );
        blockButton.SetLabel( CommonNGUIButton.ImageIndex.BLOCK );
        blockButton.SetSeType( SoundManager.SeType.SELECT );
        blockButton.SetClickAction( onBlock );
        blockButton.transform.localPosition = BLOCK_BUTTON_POS;
        blockButton.transform.localScale    = Vector3.one * BLOCK_BUTTON_SCALE;
        dialog.AddButton( "block", blockButton );

        cancelButton = CommonNGUIButton.CreateObject( this.gameObject, true );
        cancelButton.SetLabel( CommonNGUIButton.ImageIndex.MODORU );
        cancelButton.SetSeType( SoundManager.SeType.CANCEL );
        cancelButton.SetClickAction( onCancel );
        cancelButton.transform.localPosition = CANCEL_BUTTON_POS;
        cancelButton.transform.localScale    = Vector3.one * CANCEL_BUTTON_SCALE;
        dialog.AddButton( "cancel", cancelButton );

        UIAtlas atlas = HanafudaUtil.LoadResourceAtlas( "UI" );
        nameBgSp = CommonNGUISprite.CreateObject( this.gameObject, true );
        nameBgSp.Init( atlas, "name_frame" );
        nameBgSp.transform.localPosition = NAME_BG_SP_POS;
        dialog.AddSprite( "nameBg", nameBgSp );

        nameLabelSp = CommonNGUISprite.CreateObject( this.gameObject, true );
        nameLabelSp.Init( atlas, "text_name" );
        nameLabelSp.transform.localPosition = NAME_LABEL_SP_POS;
        dialog.AddSprite( "nameLabel", nameLabelSp );

        // The icon is parented to the dialog's object but not registered with it, which is why
        // `SetDepth`, `Show` and `Hide` handle it in separate calls.
        userIcon = NGUIUserIcon.CreateObject( dialog.gameObject );
        // The icon starts with no user; `SetData` supplies the id through `SetUserId`.
        userIcon.Init( string.Empty, NGUIUserIcon.FrameType.NORMAL );
        userIcon.transform.localPosition = USER_ICON_POS;

        SetDepth();
        // The dialog stays hidden until `Show` activates it.
        this.gameObject.SetActive( false );
    }


    /// <summary>
    /// The dialog numbers its own widgets first and returns the next free depth, so the icon is
    /// drawn above all of them. The returned value lets a caller keep numbering after the icon.
    /// </summary>
    public int SetDepth( int depth = 0 )
    {
        depth = dialog.SetDepth( depth );
        depth = userIcon.SetDepth( depth );
        return depth;
    }

    public void SetData( UserInfoData userInfo, FriendData friendData )
    {
		nameLabel.SetParam( CommonNGUILabel.ParamType.TEXT, userInfo.userName );
        userIcon.SetUserId( userInfo.userId );

		// Only an incoming request, state `REQUESTED`, switches the dialog to `SYOUNIN`. A null
		// record and every other state fall through to `SINSEI`, so the dialog never shows block
		// or friend status.
		if ( friendData != null &&
			 friendData.friendState == FriendState.REQUESTED ){
            actionButton.SetLabel( CommonNGUIButton.ImageIndex.SYOUNIN );
			msgLabel.SetParam( CommonNGUILabel.ParamType.TEXT, "友達申請がきています" );

        } else {
            actionButton.SetLabel( CommonNGUIButton.ImageIndex.SINSEI );
			msgLabel.SetParam( CommonNGUILabel.ParamType.TEXT, "友達申請ができます" );
        }
    }

    /// <summary>
    /// This must run as a coroutine. Clicks stay off for the 0.3 s fade plus a 0.1 s margin, so a
    /// tap during the fade-in cannot trigger a button.
    /// </summary>
    public IEnumerator Show()
    {
        if ( !this.gameObject.activeSelf ) {
            this.gameObject.SetActive( true );
        }

        SetHitEnabled( false );
        // Alpha is forced to zero before fading, so the dialog always fades in from fully
        // transparent, even if a previous fade was interrupted.
        dialog.SetAlpha( 0 );
        userIcon.SetAlpha( 0 );

        dialog.Show( 0.3f );
        userIcon.Fade( 1, 0.3f );

        yield return new WaitForSeconds( 0.4f );

        SetHitEnabled( true );
    }

    /// <summary>
    /// Hit testing is switched off only after the 0.4 s wait, so the buttons stay clickable while
    /// the fade-out runs. The object is deactivated at the end, so a later `Show` must reactivate
    /// it.
    /// </summary>
    public IEnumerator Hide()
    {
        dialog.Hide( 0.3f );
        userIcon.Fade( 0, 0.3f );

        yield return new WaitForSeconds( 0.4f );

        SetHitEnabled( false );
        this.gameObject.SetActive( false );
    }

    public void SetHitEnabled( bool ebabled )
    {
        // This toggles clicks on every button registered with the dialog at the same time.
        dialog.SetClickActionEnableAll( ebabled );
    }

    public static ResultUserInfoDialog CreateObject( GameObject parentObj )
    {
        GameObject obj = new GameObject( "ResultUserInfoDialog" );

        Vector3 pos    = obj.transform.localPosition;
        Quaternion rot = obj.transform.localRotation;
        Vector3 scale  = obj.transform.localScale;

        obj.transform.parent        = parentObj.transform;
        obj.transform.localPosition = pos;
        obj.transform.localRotation = rot;
        obj.transform.localScale    = scale;
        // The layer is copied from the parent so the new object matches the parent's layer.
        obj.layer                   = parentObj.layer;

        return obj.AddComponent<ResultUserInfoDialog>();
    }
}
