/*
 * Builds and runs a dialog where the player picks which friends may join. It shows a
 * selected/maximum counter above a scrollable list of icons. Init creates the scroll viewer,
 * buttons, labels and number sprites, and it must run before SetList, Show or Hide, which use
 * those objects. SetList fills the viewer with friends in the OK state, all preselected, and the
 * viewer reports each icon toggle back through a callback that adjusts selectCnt. Show and Hide
 * are coroutines that fade the widgets and block clicks during the transition, and
 * GetActiveUserIdList reads the final choice from the viewer.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// 募集中した友達を選択
public class FriendLobbySelectFriendDialog : MonoBehaviour
{
	private const int DIALOG_WIDTH = 600;
	private const int DIALOG_HEIGHT = 780;
	/// <summary>
	/// Put into the noneMsg label by SetList only when zero viewable friends are found; otherwise
	/// that label's text is emptied.
	/// </summary>
	private const string NONE_MSG_TEXT = "友達登録している\nプレイヤーがいません。\n\nタイトル下部の「友達」ボタンから\n友達申請を行いましょう。";

	/// <summary>
	/// Shared scale for the counter's two number sprites and the slash between them.
	/// </summary>
	private const float SELECT_NUM_SP_SCALE = 0.6f;

	// 視聴できる友達
	private static readonly List<Constants.FriendState> VIEW_FRIEND_STATE = new List<Constants.FriendState>()
	{
		Constants.FriendState.OK,
	};

	private static readonly Vector3 DIALOG_INIT_POS			= new Vector3( 0f, -26f, 0f );
	private static readonly Vector3 CLEAR_BUTTON_POS		= new Vector3( -60f, 280f, 0f );
	private static readonly Vector3 SELECT_BUTTON_POS		= new Vector3( -220f, 280f, 0f );
	private static readonly Vector3 BACK_BUTTON_POS			= new Vector3( -150f, -320f, 0f );
	private static readonly Vector3 EXEC_BUTTON_POS			= new Vector3( 150f, -320f, 0f );

	private static readonly Vector3 CLEAR_BUTTON_SCALE		= Vector3.one * 0.5f;
	private static readonly Vector3 SELECT_BUTTON_SCALE		= Vector3.one * 0.5f;
	private static readonly Vector3 BACK_BUTTON_SCALE		= Vector3.one;
	private static readonly Vector3 EXEC_BUTTON_SCALE		= Vector3.one;

	/// <summary>
	/// Header label settings, applied once in Init.
	/// </summary>
	private static readonly Dictionary<CommonNGUILabel.ParamType, object> MSG_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>()
	{
		{ CommonNGUILabel.ParamType.PIVOT,		UIWidget.Pivot.Center },
		{ CommonNGUILabel.ParamType.POS,		new Vector3( 0f, 330f,0f ) },
		{ CommonNGUILabel.ParamType.SIZE,		32 },
		{ CommonNGUILabel.ParamType.WIDTH,		540 },
		{ CommonNGUILabel.ParamType.HEIGHT,		35 },
		{ CommonNGUILabel.ParamType.COLOR,		Color.white },
		{ CommonNGUILabel.ParamType.TEXT,		"参加を許可する友達を選んでください" },
	};

	/// <summary>
	/// Text starts empty; SetList swaps in NONE_MSG_TEXT when the list is empty.
	/// </summary>
	private static readonly Dictionary<CommonNGUILabel.ParamType, object> NONE_MSG_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>()
	{
		{ CommonNGUILabel.ParamType.PIVOT,		UIWidget.Pivot.Center },
		{ CommonNGUILabel.ParamType.POS,		new Vector3( 0f, 0f, 0f ) },
		{ CommonNGUILabel.ParamType.SIZE,		32 },
		{ CommonNGUILabel.ParamType.WIDTH,		540 },
		{ CommonNGUILabel.ParamType.HEIGHT,		300 },
		{ CommonNGUILabel.ParamType.COLOR,		Color.white },
		{ CommonNGUILabel.ParamType.TEXT,		string.Empty },
	};

	/// <summary>
	/// The count is right-pivoted at x 180, the slash sits at 190 and the max is left-pivoted at
	/// 200, so the counter reads count/max around the slash.
	/// </summary>
	private static readonly Vector3 SELECT_NUM_SP_POS = new Vector3( 180f, 280f, 0f );
	private static readonly Vector3 SELECT_MAX_SP_POS = new Vector3( 200f, 280f, 0f );
	private static readonly Vector3 SLASH_SP_POS	  = new Vector3( 190f, 280f, 0f );

	private static readonly Vector3 FADE_INIT_POS = DIALOG_INIT_POS * -1f;


	/// <summary>
	/// Set outright by SetList and by the select-all and clear buttons, and moved by one on each
	/// single icon toggle.
	/// </summary>
	private int selectCnt = 0;	// 選択数
	/// <summary>
	/// Number of friends listed by the last SetList.
	/// </summary>
	private int selectMax = 0;	// 選択最大


	private CommonNGUIDialog dialog			= null;
	private CommonNGUILabel noneMsgLabel	= null;

	private CommonNGUINumberSprite selectNumSp	= null;
	private CommonNGUINumberSprite selectMaxSp	= null;
	private CommonNGUISprite slashSp			= null;

	private FriendLobbySelectScrollViewer selectScrollViewer = null;

	// 全てを選択
	private void OnSelectButton()
	{
		// SetActiveAll does not fire the per-icon toggle callback, so the count is set straight to
		// selectMax here.
		selectScrollViewer.SetActiveAll( true );
		selectCnt = selectMax;
		UpdateSelectNum();

		// Found by the "clear" key registered in Init; the two keys must match.
		CommonNGUIButton ngClear = dialog.GetButton( "clear" );
		ngClear.SetClickActionEnable( true );
	}

	// 全てを解除
	private void OnClearButton()
	{
		// Bulk changes bypass the toggle callback, so the count is forced to 0 here.
		selectScrollViewer.SetActiveAll( false );
		selectCnt = 0;
		UpdateSelectNum();

		CommonNGUIButton ngSelect = dialog.GetButton( "select" );
		ngSelect.SetClickActionEnable( true );
	}

	// アイコンが選択状態の変更
	private void OnChangeSelectUserIcon( bool active )
	{
		// Runs once per click on a single icon, where true means it became selected; with 5 of 5
		// selected, one tap gives 4/5.
		selectCnt += active ? 1 : -1;
		UpdateSelectNum();
	}

	//　選択数の表示更新
	private void UpdateSelectNum()
	{
		selectNumSp.SetNumber( selectCnt );
		selectMaxSp.SetNumber( selectMax );
	}

	//========
	public void Init( UIScrollView uiScrollView, Action onExec, Action onBack )
	{
		// The viewer is created inactive under the scroll view's object and only switched on at
		// the end of Show.
		selectScrollViewer = FriendLobbySelectScrollViewer.CreateObject( uiScrollView.gameObject );
		
		// Each single-icon toggle updates the counter and plays the select or cancel sound for the
		// new state.
		selectScrollViewer.Init( uiScrollView, ( active ) => 
		{ 
			OnChangeSelectUserIcon( active );
			SoundManager.instance.PlaySe( ( active ) ? SoundManager.SeType.SELECT : SoundManager.SeType.CANCEL );
		} );

		CommonNGUIButton ngClear = CommonNGUIButton.CreateObject( this.gameObject );
		CommonNGUIButton ngSelect = CommonNGUIButton.CreateObject( this.gameObject );
		CommonNGUIButton ngBack = CommonNGUIButton.CreateObject( this.gameObject );
		CommonNGUIButton ngExec = CommonNGUIButton.CreateObject( this.gameObject );

		CommonNGUILabel ngMsgLabel	= CommonNGUILabel.CreateObject( this.gameObject );
		noneMsgLabel				= CommonNGUILabel.CreateObject( this.gameObject );

		// The buttons and labels are registered with the dialog by key below, so that GetButton
		// lookups and SetClickActionEnableAll can reach them.
		dialog = CommonNGUIDialog.CreateObject( this.gameObject );

		dialog.Init();
		dialog.SetSize( DIALOG_WIDTH, DIALOG_HEIGHT );
		dialog.transform.localPosition	= DIALOG_INIT_POS;

		dialog.AddLabel( "msg", ngMsgLabel );
		dialog.AddLabel( "noneMsg", noneMsgLabel );

		dialog.AddButton( "clear", ngClear );
		dialog.AddButton( "select", ngSelect );
		dialog.AddButton( "back", ngBack );
		dialog.AddButton( "exec", ngExec );


		ngClear.SetLabel( CommonNGUIButton.ImageIndex.ZENKAIJYO );
		ngClear.SetClickAction( () => { OnClearButton(); } );
		ngClear.SetSeType( SoundManager.SeType.CANCEL );

		ngSelect.SetLabel( CommonNGUIButton.ImageIndex.ZENSENTAKU );
		ngSelect.SetClickAction( () => { OnSelectButton(); } );
		ngSelect.SetSeType( SoundManager.SeType.SELECT );

		ngBack.SetLabel( CommonNGUIButton.ImageIndex.MODORU );
		// Back and exec only hand control to the caller's callbacks, after the configured sound.
		ngBack.SetClickAction( onBack );
		ngBack.SetSeType( SoundManager.SeType.CANCEL );

		ngExec.SetLabel( CommonNGUIButton.ImageIndex.KETTEI );
		ngExec.SetClickAction( onExec );
		ngExec.SetSeType( SoundManager.SeType.SELECT );

		ngMsgLabel.SetParam( MSG_LABEL_PARAM );
		noneMsgLabel.SetParam( NONE_MSG_LABEL_PARAM );

		// スプライト
		UIAtlas lobbyAtlas = HanafudaUtil.LoadResourceAtlas( "UI" );

		// The counter sprites are parented to the dialog, start at 0 in Constants.COLOR_CLEAR, and
		// are faded to 1 in Show.
		selectNumSp = CommonNGUINumberSprite.CreateObject( dialog.gameObject );
		selectNumSp.Init( 0, UIWidget.Pivot.Right, lobbyAtlas );
		selectNumSp.SetColor( Constants.COLOR_CLEAR );
		selectNumSp.transform.localPosition = SELECT_NUM_SP_POS;
		selectNumSp.transform.localScale = Vector3.one * SELECT_NUM_SP_SCALE;

		selectMaxSp = CommonNGUINumberSprite.CreateObject( dialog.gameObject );
		selectMaxSp.Init( 0, UIWidget.Pivot.Left, lobbyAtlas );
		selectMaxSp.SetColor( Constants.COLOR_CLEAR );
		selectMaxSp.transform.localPosition = SELECT_MAX_SP_POS;
		selectMaxSp.transform.localScale = Vector3.one * SELECT_NUM_SP_SCALE;

		slashSp = CommonNGUISprite.CreateObject( dialog.gameObject );
		slashSp.Init( lobbyAtlas, "num_slash" );
		slashSp.SetColor( Constants.COLOR_CLEAR );
		slashSp.transform.localPosition = SLASH_SP_POS;
		slashSp.transform.localScale = Vector3.one * SELECT_NUM_SP_SCALE;

		ngClear.transform.localPosition	= CLEAR_BUTTON_POS;
		ngSelect.transform.localPosition = SELECT_BUTTON_POS;
		ngBack.transform.localPosition = BACK_BUTTON_POS;
		ngExec.transform.localPosition = EXEC_BUTTON_POS;

		ngClear.transform.localScale = CLEAR_BUTTON_SCALE;
		ngSelect.transform.localScale = SELECT_BUTTON_SCALE;
		ngBack.transform.localScale = BACK_BUTTON_SCALE;
		ngExec.transform.localScale = EXEC_BUTTON_SCALE;

		// Applies the default draw order once every widget exists.
		SetDepth();
	}

	//========
	public int SetDepth( int depth = 0 )
	{
		// Each SetDepth takes the next free depth and returns the one after its own widgets, so
		// the dialog draws below the slash and both numbers; the final value lets a caller stack
		// more above.
		depth = dialog.SetDepth( depth );
		depth = slashSp.SetDepth( depth );
		depth = selectNumSp.SetDepth( depth );
		depth = selectMaxSp.SetDepth( depth );

		return depth;
	}

	//========
	public void SetHitEnable( bool enabled )
	{
		// Turns click actions on or off for every button registered with the dialog; Show and Hide
		// use it to block input while animating.
		dialog.SetClickActionEnableAll( enabled );
	}

	//========
	public IEnumerator Show( float time )
	{
		// Hide ends by deactivating this object, so Show turns it back on first.
		if ( !this.gameObject.activeSelf )
		{
			this.gameObject.SetActive( true );
		}

		SetHitEnable( false );

		dialog.Show( time );

		selectNumSp.Fade( 1f, time );
		selectMaxSp.Fade( 1f, time );
		slashSp.Fade( 1f, time );

		// Waits 0.1 s past the animation before showing the list and allowing clicks; for example,
		// time 0.3 waits 0.4 s.
		yield return new WaitForSeconds( time + 0.1f );

		selectScrollViewer.gameObject.SetActive( true );
		SetHitEnable( true );
	}

	//========
	public IEnumerator Hide( float time )
	{
		SetHitEnable( false );

		dialog.Hide( time );

		selectNumSp.Fade( 0f, time );
		selectMaxSp.Fade( 0f, time );
		slashSp.Fade( 0f, time );

		// The list is hidden at once rather than faded, before the wait.
		selectScrollViewer.gameObject.SetActive( false );

		yield return new WaitForSeconds( time + 0.1f );

		// Deactivated only after the wait, so the hide animation can play out.
		this.gameObject.SetActive( false );

		yield break;
	}

	// 表示したリストセット
	public void SetList()
	{
		// Only friends in a state listed in VIEW_FRIEND_STATE are returned for display.
		var friendData = FriendDataManager.instance.GetFriendList( VIEW_FRIEND_STATE );

		// Every listed friend starts selected, matching the containers, which mark each icon
		// selected when they create it; 7 friends show 7/7.
		this.selectCnt = this.selectMax = friendData.Count;
		UpdateSelectNum();

		// Destroys the previous rows and builds new ones from this list.
		selectScrollViewer.SetFriendList( friendData );

		noneMsgLabel.SetParam( CommonNGUILabel.ParamType.TEXT, ( this.selectMax == 0 ) ? NONE_MSG_TEXT : string.Empty );
	}

	// 参加を許可するアクティブユーザIDリスト
	public List<string> GetActiveUserIdList()
	{
		// Ids come back in row order, collected from each container's flags.
		return selectScrollViewer.GetActiveUserIdList();
	}

	/// <summary>
	/// Loads the dialog prefab from Resources, puts it under parentObj, sets it active or inactive
	/// (inactive by default), and returns its component.
	/// </summary>
	public static FriendLobbySelectFriendDialog CreateObject( GameObject parentObj, bool activeFlg = false )
	{
		string prefabPath = "Prefabs/FriendLobby/FriendLobbySelectFriendDialog";

		GameObject obj = ( GameObject )Instantiate( Resources.Load( prefabPath ), Vector3.zero, parentObj.transform.localRotation );

		// Setting transform.parent keeps the world transform and rewrites the local values, so the
		// prefab's own local position, rotation and scale are saved here and restored after
		// parenting.
		Vector3 position		= obj.transform.localPosition;
		Quaternion quaternion	= obj.transform.localRotation;
		Vector3 scale			= obj.transform.localScale;

		obj.transform.parent			= parentObj.transform;
		obj.transform.localPosition		= position;
		obj.transform.localRotation		= quaternion;
		obj.transform.localScale		= scale;
		obj.SetActive( activeFlg );

		return obj.GetComponent<FriendLobbySelectFriendDialog>();
	}
}
