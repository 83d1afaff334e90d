/*
 * Builds one row of the ranking list from a prefab. CreateObject loads the prefab and parents it.
 * Init then adds child widgets: the user icon, rank and score digit sprites with their unit
 * sprites, the name label and a detail button. It places them at fixed local coordinates and
 * stacks their draw depths through SetDepth. The row's object name comes from the rank so the
 * parent grid can order rows by name, and pressing the button hands the icon's user id to the
 * callback given to Init. SetDepth and OnClickAction read the children Init creates, so Init must
 * run first.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class RankingScrollContainer : MonoBehaviour
{
	#region Constant

	// アイコンのスケール
	private const float ICON_SCALE = 0.65f;

	// 詳細表示ボタン背景サイズ
	private const int BUTOTN_RECORD_BG_WIDTH = 170;
	private const int BUTOTN_RECORD_BG_HEIGHT = 76;

	// 詳細表示ボタンスケール
	private const float BUTTON_RECORD_SCALE = 0.5f;

	// 詳細表示ボタン文字サイズスケール
	private const float BUTTON_RECORD_TEXT_SCALE = 0.8f;
	
	// ランクラベルパラメータ
	private static readonly Dictionary<CommonNGUILabel.ParamType,object> RANK_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType,object>{
		{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Left },
		{ CommonNGUILabel.ParamType.POS , new Vector3( -300, 0, 0 ) },
		{ CommonNGUILabel.ParamType.SIZE, 48 },
		{ CommonNGUILabel.ParamType.COLOR, Color.white },
		{ CommonNGUILabel.ParamType.WIDTH, 180 },
		{ CommonNGUILabel.ParamType.HEIGHT, 55 },
	};
	
	//　ユーザー名ラベルパラメータ
	private static readonly Dictionary<CommonNGUILabel.ParamType,object> USER_NAME_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType,object>{
		{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Left },
		{ CommonNGUILabel.ParamType.POS , new Vector3( -15, 20, 0 ) },
		{ CommonNGUILabel.ParamType.SIZE, 28 },
		{ CommonNGUILabel.ParamType.COLOR, Color.white },
		{ CommonNGUILabel.ParamType.WIDTH, 210 },
		{ CommonNGUILabel.ParamType.HEIGHT, 35 },
	};
	
	// スコアラベルパラメータ
	private static readonly Dictionary<CommonNGUILabel.ParamType,object> SCORE_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType,object>{
		{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Right },
		{ CommonNGUILabel.ParamType.POS , new Vector3( 280, -24, 0 ) },
		{ CommonNGUILabel.ParamType.SIZE, 26 },
		{ CommonNGUILabel.ParamType.COLOR, Color.white },
		{ CommonNGUILabel.ParamType.WIDTH, 250 },
		{ CommonNGUILabel.ParamType.HEIGHT, 35 },
	};

	// ユーザーアイコン根拠座標
	private static readonly Vector3 ICON_POS = new Vector3( -60, 2, 0 );

	// 詳細表示ボタン根拠座標
	private static readonly Vector3 BUTTON_RECORD_POS = new Vector3( 244, 20, 0 );

	// 詳細表示ボタン文字根拠座標
	private static readonly Vector3 BUTTON_RECORD_TEXT_POS = Vector3.down * 2; 
	
	#endregion
	
	#region SerializeField
	// 背景画像
	[SerializeField] private UISprite bgSp = null;
	#endregion
	
	#region private members
	// ユーザーアイコン
	private NGUIUserIcon userIcon = null;
	
	// ランク数字スプライト
	private CommonNGUINumberSprite rankNumSp = null;
	
	// スコア数字スプライト
	private CommonNGUINumberSprite scoreNumSp = null;
	
	// ランク単位スプライト
	private CommonNGUISprite rankUnitSp = null;
	
	// スコア単位スプライト
	private CommonNGUISprite scoreUnitSp = null;
	
	// ユーザー名ラベル
	private CommonNGUILabel userNameLabel = null;
	
	// 詳細表示ボタン
	private CommonNGUIButton recordButton = null;
	
	// 詳細表示ボタン押下処理
	private Action<string> onRecord;
	
	// アイコン取得フラグ
	private bool getIconFlg = false;
	#endregion
	
	#region Private Method
	//--------------------------------------------------- Private Method ---------------------------------------------------
	
	/**
	 * Update処理
	 */
	private void Update()
	{
		
	}
	
	/**
	 * 詳細表示ボタン押下
	 */
	private void OnClickAction()
	{
		// Before Init has run both fields are null and a press does nothing; the id passed on is
		// the one Init gave to the icon, read back from the icon rather than from a field of this
		// class.
		if( this.onRecord != null && this.userIcon != null ) {
			onRecord( this.userIcon.userId );
		}
	} 
	
	#endregion
	
	#region Public Method
	//--------------------------------------------------- Public Method ---------------------------------------------------
	
	/**
	 * 初期化
	 * @param	uiScrollView		スクロールビュー
	 * @param	category			ランキングジャンル
	 * @param	userId				ユーザーID
	 * @param	userName			ユーザー名
	 * @param	rank				順位
	 * @param	score				点数
	 * @param	onRecord			詳細表示ボタン押下処理
	 */
	public void Init( UIScrollView uiScrollView, RankingDataManager.RankingCategory category,
		string userId,  string userName, int rank, int score, Action<string> onRecord
	) {
		// 詳細ボタン押下時処理設定
		this.onRecord = onRecord;
		
		// オブジェクト名設定
		int num = rank*10 + 1;
		// Rank 3 gives the name "31", while RankingScrollMarginContainer names itself rank*10, so
		// its "30" falls between rows "21" and "31" when the viewer's grid, whose customSort is
		// Util.SortByNumericNameAsc, orders its children by these names.
		this.gameObject.name = num.ToString();
		
		// スクロール用コンポーネント設定
		UIDragScrollView dragScrollView =  this.gameObject.GetComponent<UIDragScrollView>();
		// Expects the prefab to carry a UIDragScrollView; linking it to the shared scroll view
		// lets a drag that starts on this row scroll the whole list.
		dragScrollView.scrollView = uiScrollView;

		// ユーザーアイコン初期化
		this.userIcon = NGUIUserIcon.CreateObject( this.gameObject );
		// The icon keeps this user id, and OnClickAction later reads it back to pass to the detail
		// callback.
		this.userIcon.Init( userId, NGUIUserIcon.FrameType.NORMAL );
		this.userIcon.transform.localPosition = ICON_POS;
		this.userIcon.transform.localScale = Vector3.one * ICON_SCALE;
		
		// 画像アトラス取得
		UIAtlas atlas = HanafudaUtil.LoadResourceAtlas("UI");
		
		// 順位数字スプライト生成
		this.rankNumSp = CommonNGUINumberSprite.CreateObject( this.gameObject, true );
		// The rank goes through Util.CapValue with 99999 before being drawn, and the digits start
		// at x = -300 with a left pivot.
		this.rankNumSp.Init( Util.CapValue(rank,99999), UIWidget.Pivot.Left, atlas );
		this.rankNumSp.transform.localPosition = new Vector3( -300, 0, 0 );
		
		// 順位単位スプライト生成
		this.rankUnitSp = CommonNGUISprite.CreateObject( this.gameObject, true );
		this.rankUnitSp.Init( atlas, "num_i" );
		this.rankUnitSp.SetPivot( UIWidget.Pivot.Left );
		this.rankUnitSp.transform.localScale = Vector3.one * 0.7f;
		// The unit sprite follows the digits, allowing 30 units per digit plus a 2-unit gap: a
		// rank with GetNumLength 3 puts it at x = -300 + 90 + 2 = -208. It has to come after
		// rankNumSp.Init so the digit count is known.
		this.rankUnitSp.transform.localPosition = new Vector3( -300+(this.rankNumSp.GetNumLength()*30)+2, -8, 0);
		
		// スコア数字スプライト生成
		this.scoreNumSp = CommonNGUINumberSprite.CreateObject( this.gameObject, true );
		// The score digits are right-pivoted at x = 258 and the unit sprite is left-pivoted at the
		// same x, so the unit always starts where the last digit ends, whatever the number of
		// digits.
		this.scoreNumSp.Init( Util.CapValue(score,999999999), UIWidget.Pivot.Right, atlas );
		this.scoreNumSp.transform.localScale = Vector3.one * 0.55f;
		this.scoreNumSp.transform.localPosition = new Vector3( 258, -20, 0 );
		
		// スコア単位スプライト生成
		this.scoreUnitSp = CommonNGUISprite.CreateObject( this.gameObject, true );
		this.scoreUnitSp.Init( atlas, "num_mon" );
		this.scoreUnitSp.SetPivot( UIWidget.Pivot.Left );
		this.scoreUnitSp.transform.localScale = Vector3.one * 0.45f;
		this.scoreUnitSp.transform.localPosition = new Vector3( 258, -22, 0 );
		
		// ユーザー名ラベル生成
		this.userNameLabel = CommonNGUILabel.CreateObject( this.gameObject, true );
		this.userNameLabel.SetParam( USER_NAME_LABEL_PARAM );
		// USER_NAME_LABEL_PARAM supplies pivot, position, font size, colour and box size; the name
		// text is applied on top of that layout.
		this.userNameLabel.SetParam( CommonNGUILabel.ParamType.TEXT, userName );
		
		// 詳細画面表示ボタン作成
		this.recordButton = CommonNGUIButton.CreateObject( this.gameObject, true );
		this.recordButton.SetSeType( SoundManager.SeType.SELECT );
		this.recordButton.SetLabel( CommonNGUIButton.ImageIndex.SYOUSAI );
		this.recordButton.SetBgImage( CommonNGUIButton.BgIndex.BG_3_BIG_P );
		this.recordButton.SetBgSize( BUTOTN_RECORD_BG_WIDTH, BUTOTN_RECORD_BG_HEIGHT, true );
		this.recordButton.SetTextScale( BUTTON_RECORD_TEXT_SCALE );
		this.recordButton.SetTextPos( BUTTON_RECORD_TEXT_POS );
		this.recordButton.transform.localPosition = BUTTON_RECORD_POS;
		this.recordButton.transform.localScale = Vector3.one * BUTTON_RECORD_SCALE;
		// The click is routed through OnClickAction so its null checks apply.
		this.recordButton.SetClickAction( () => {
			this.OnClickAction();
		});
		
		// 深度設定
		this.SetDepth();
	}
	
	/**
	 * 初期化
	 * @param	uiScrollView		スクロールビュー
	 * @param	category			ランキングジャンル
	 * @param	rankingData			ランキングデータ
	 * @param	onRecord			詳細表示ボタン押下処理
	 */
	public void Init( UIScrollView uiScrollView, RankingDataManager.RankingCategory category,
		RankingData rankingData, Action<string> onRecord
	) {
		// 初期化
		this.Init( uiScrollView, category, rankingData.userId, rankingData.userName,
			rankingData.rank, rankingData.score, onRecord
		);
	}
	
	/**
	 * 消去
	 */
	public void DestroyObj()
	{
		// Destroying the row's GameObject also removes every child widget Init created under it.
		Destroy( this.gameObject );
	}
	
	/**
	 * 深度設定
	 * @param	depth		深度
	 */
	public int SetDepth( int depth=0 )
	{
		// Depths go bottom to top: background, icon, rank unit, rank digits, score unit, score
		// digits, name label, button. Each child's SetDepth takes the current value and returns
		// the next free one, and the background and label take one slot each. The result is the
		// first depth free above this row. Init calls this with 0.
		this.bgSp.depth = depth++;
		depth = this.userIcon.SetDepth( depth );
		depth = this.rankUnitSp.SetDepth( depth );
		depth = this.rankNumSp.SetDepth( depth );
		depth = this.scoreUnitSp.SetDepth( depth );
		depth = this.scoreNumSp.SetDepth( depth );
		this.userNameLabel.SetParam( CommonNGUILabel.ParamType.DEPTH, depth++ );
		depth = this.recordButton.SetDepth( depth );

		return depth;
	}
	
	/**
	 * ボタン押下実行有無設定
	 */
	public void SetClickActionEnable( bool enabled )
	{
		// Only the Collider on the row's root object is switched; the child widgets are left as
		// they are.
		this.gameObject.GetComponent<Collider>().enabled = enabled;
	}
	
	/**
	 * オブジェクト生成
	 */
	public static RankingScrollContainer CreateObject( GameObject parentObj )
	{
		string resourcePath = "Prefabs/Ranking/RankingScrollContainer";
        // The prefab is instantiated from Resources at the world origin with the parent's local
        // rotation, before it has any parent.
        GameObject obj = (GameObject)Instantiate( Resources.Load( resourcePath ), Vector3.zero, parentObj.transform.localRotation );
		
		Vector3 backupPos = obj.transform.localPosition;
        Quaternion backupRot = obj.transform.localRotation;
        Vector3 backupScale = obj.transform.localScale;
        // Assigning transform.parent keeps the world pose. The prefab's local position, rotation
        // and scale are therefore saved before and written back after, making them relative to the
        // new parent.
        obj.transform.parent = parentObj.transform;
        obj.transform.localPosition = backupPos;
        obj.transform.localRotation = backupRot;
        obj.transform.localScale = backupScale;

        // The prefab root is expected to carry this component; if it does not, null is returned.
        RankingScrollContainer rankingScrollContainer = obj.GetComponent<RankingScrollContainer>();

        return rankingScrollContainer;
    }
	#endregion
}
