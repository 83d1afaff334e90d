/*
 * Builds one row of a scrollable user list: a background, a name caption and label, a user icon,
 * and either an action button or a status sprite. `Init` creates every child widget, hooks the row
 * into the scroll view, and then calls `UpdateView` and `SetDepth`. `UpdateView` reads the friend
 * record for the row's user and shows exactly one of the button or the status sprite. Clicking the
 * button passes the row's user id to the callback supplied to `Init`.
 */
using UnityEngine;
using System.Collections.Generic;
using static Constants;

public class ResultScrollContainer : MonoBehaviour
{
    /// <summary>
    /// The row size is also used by `ResultScrollViewer` as the grid cell size, and by `Init` as
    /// the collider size, so changing it changes the list spacing and the touch area.
    /// </summary>
    public const int BG_WIDTH = 640;
    public const int BG_HEIGHT = 100;

    private const float BUTTON_SCALE = 0.7f;
    private const float ICON_SCALE = 0.65f;

    static readonly Vector3    NAME_LABEL_POS = new Vector3(-150, 30);
    static readonly Vector3    BUTTON_POS     = new Vector3(200, 6);
    static readonly Dictionary<CommonNGUILabel.ParamType, object> NAME_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>() {
        { CommonNGUILabel.ParamType.PIVOT,  UIWidget.Pivot.Left },
        { CommonNGUILabel.ParamType.POS,    new Vector3(-160, -6) },
        { CommonNGUILabel.ParamType.COLOR,  Color.white },
        { CommonNGUILabel.ParamType.SIZE,   32 },
        { CommonNGUILabel.ParamType.WIDTH,  250 },
        { CommonNGUILabel.ParamType.HEIGHT, 35 },
    };

    static readonly Dictionary<CommonNGUILabel.ParamType, object> STATE_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>() {
        { CommonNGUILabel.ParamType.PIVOT,  UIWidget.Pivot.Right },
        { CommonNGUILabel.ParamType.POS,    new Vector3(200+80, 6) },
        { CommonNGUILabel.ParamType.COLOR,  Color.white },
        { CommonNGUILabel.ParamType.SIZE,   32 },
        { CommonNGUILabel.ParamType.WIDTH,  180 },
        { CommonNGUILabel.ParamType.HEIGHT, 35 },
    };

    static readonly Vector3    ICON_POS       = new Vector3(-230, 6);

	/// <summary>
	/// Kept so the click callback and `UpdateView` can read the user id and name after `Init`
	/// returns.
	/// </summary>
	private UserInfoData		userInfo;
	private CommonNGUISprite	bgSp;
    private CommonNGUISprite    nameLabelSp;
    private CommonNGUIButton    actionButton;
    private CommonNGUILabel     nameLabel;
	private CommonNGUISprite	stateSp;
    private NGUIUserIcon        userIcon;
    private System.Action<string> onAction;

	/// <summary>
	/// The callback receives the id of the user this row shows; a null callback makes the click do
	/// nothing beyond the button's own sound.
	/// </summary>
	private void OnClickAction()
	{
		if ( onAction != null ) {
            onAction( userInfo.userId );
        }
	}

    // Use this for initialization
    public void Init( UIScrollView uiScrollView, UserInfoData userInfo, System.Action<string> onAction )
    {
        // Both fields must be set before any widget exists, because the button's click lambda and
        // the closing `UpdateView` call read them.
        this.userInfo = userInfo;
		this.onAction = onAction;

		UIAtlas atlas = HanafudaUtil.LoadResourceAtlas( "UI" );
		bgSp = CommonNGUISprite.CreateObject( this.gameObject, true );
		bgSp.Init( atlas, "settei_p" );
		bgSp.SetImageSize( BG_WIDTH, BG_HEIGHT );

        nameLabelSp = CommonNGUISprite.CreateObject( this.gameObject, true );
		nameLabelSp.Init( atlas, "text_name" );
        nameLabelSp.transform.localPosition = NAME_LABEL_POS;

		actionButton = CommonNGUIButton.CreateObject( this.gameObject, true );
        actionButton.transform.localPosition = BUTTON_POS;
        actionButton.transform.localScale    = Vector3.one * BUTTON_SCALE;
        actionButton.SetClickAction( () => { OnClickAction(); } );
        actionButton.SetSeType( SoundManager.SeType.SELECT );

        nameLabel = CommonNGUILabel.CreateObject( this.gameObject, true );
        nameLabel.SetParam( NAME_LABEL_PARAM );

		stateSp = CommonNGUISprite.CreateObject( this.gameObject, false );
        // The image starts empty and is chosen later by `UpdateView`, which swaps it according to
        // the friend state.
        stateSp.Init( atlas, string.Empty );
        stateSp.transform.localPosition = new Vector3( 200, 0 );
        stateSp.transform.localScale    = Vector3.one * BUTTON_SCALE;

        userIcon = NGUIUserIcon.CreateObject( this.gameObject );
        userIcon.Init( userInfo.userId, NGUIUserIcon.FrameType.NORMAL );
        userIcon.transform.localPosition = ICON_POS;
        userIcon.transform.localScale    = Vector3.one * ICON_SCALE;

		nameLabel.SetParam( CommonNGUILabel.ParamType.TEXT, userInfo.userName );

		// An existing `UIDragScrollView` is reused rather than added twice; it lets a drag that
		// starts on this row move the list.
		UIDragScrollView uiDsv = this.gameObject.GetComponent<UIDragScrollView>();
		if ( uiDsv == null ) {
			uiDsv = this.gameObject.AddComponent<UIDragScrollView>();
		}
		uiDsv.scrollView = uiScrollView;

        // The collider covers the full 640x100 background so that touches anywhere on the row
        // reach the drag handler.
        BoxCollider col = this.gameObject.AddComponent<BoxCollider>();
        col.size = new Vector3( BG_WIDTH, BG_HEIGHT );

		// `UpdateView` runs before `SetDepth`, so depths are assigned once every child already
		// exists and has its first image.
		UpdateView();
		SetDepth();
    }

    /// <summary>
    /// Each child's `SetDepth` takes a starting depth and returns the next free one, so the call
    /// order is the draw order from back to front: background, caption, button, label, status
    /// sprite, icon. The returned value is where a caller can continue numbering.
    /// </summary>
    public int SetDepth( int depth = 0 )
	{
		depth = bgSp.SetDepth( depth );
        depth = nameLabelSp.SetDepth( depth );
        depth = actionButton.SetDepth( depth );
        // The post-increment gives the label the current value and reserves it; if the button
        // returns 5, the label gets 5 and the status sprite starts at 6.
        nameLabel.SetParam( CommonNGUILabel.ParamType.DEPTH, depth++ );
        depth = stateSp.SetDepth( depth );
        depth = userIcon.SetDepth( depth );
        return depth;
	}

    public void UpdateView()
	{
		nameLabel.SetParam( CommonNGUILabel.ParamType.TEXT, userInfo.userName );

		// 友達状態に合わせてボタンの上に文字を出しているため、フレンド状態から
		FriendData fd = FriendDataManager.instance.GetFrinedData( userInfo.userId );
		// A null record means no relationship, so the request button is shown. The block test
		// comes before every `friendState` test, so a blocked user whose state is OK still shows
		// the block sprite. Each branch leaves exactly one of `stateSp` and `actionButton` active.
		if ( fd == null ) {
			// 知り合いでないのでボタンは必要
			stateSp.gameObject.SetActive( false );
			actionButton.gameObject.SetActive( true );
            actionButton.SetLabel( CommonNGUIButton.ImageIndex.SINSEI );

		} else if ( fd.blockState == BlockState.OWN ||
					fd.blockState == BlockState.EACH_OTHER ) {
			// ブロックされたユーザとのことであれボタンはいらない
			stateSp.gameObject.SetActive( true );
			actionButton.gameObject.SetActive( false );
            stateSp.SetImage( "buttun_txt_block" );

		} else {
			if ( fd.friendState == FriendState.REQUEST ) {
				// 申請しているのでボタンはいらない
				stateSp.gameObject.SetActive( true );
				actionButton.gameObject.SetActive( false );
                stateSp.SetImage( "buttun_txt_sinseityuu" );

			} else if ( fd.friendState == FriendState.REQUESTED ) {
				// 申請来ているので承認ボタン
				stateSp.gameObject.SetActive( false );
				actionButton.gameObject.SetActive(true);
                actionButton.SetLabel( CommonNGUIButton.ImageIndex.SYOUNIN );

			} else if ( fd.friendState == FriendState.OK ) {
				// 友達なのでボタンはいらない
				stateSp.gameObject.SetActive( true );
				actionButton.gameObject.SetActive( false );
                stateSp.SetImage( "buttun_txt_tomodati" );

			} else {
				// 例え当てはまらないケースだとしても、保険としてボタンはいる
				stateSp.gameObject.SetActive( false );
				actionButton.gameObject.SetActive( true );
                actionButton.SetLabel( CommonNGUIButton.ImageIndex.SINSEI );
			}
		}
	}

    /// <summary>
    /// Only the row, its background, button and icon are moved to the layer; the other children
    /// keep the layer they were created with.
    /// </summary>
    public void SetLayer( int layer )
	{
        this.gameObject.layer       = layer;
        bgSp.gameObject.layer       = layer;
        actionButton.gameObject.layer = layer;
        userIcon.gameObject.layer   = layer;
	}

	/// <summary>
	/// This must follow `Init`, because the `BoxCollider` it looks up is added there.
	/// </summary>
	public void SetHitEnable( bool enabled )
	{
		BoxCollider col = this.gameObject.GetComponent<BoxCollider>();
		col.enabled = enabled;
        actionButton.SetClickActionEnable( enabled );
	}

	/// <summary>
	/// Setting `Transform.parent` keeps the world pose, so the local position, rotation and scale
	/// read from the fresh object are written back to place it at the parent's origin with unit
	/// scale.
	/// </summary>
	public static ResultScrollContainer CreateObject( GameObject parentObj )
	{
		GameObject obj = new GameObject( "ResultScrollContainer" );

		Vector3 pos    = obj.transform.localPosition;
		Quaternion rot = obj.transform.localRotation;
		Vector3 scale  = obj.transform.localScale;

		obj.transform.parent        = parentObj.transform;
		obj.transform.localPosition = pos;
		obj.transform.localRotation = rot;
		obj.transform.localScale    = scale;

		return obj.AddComponent<ResultScrollContainer>();
	}
}
