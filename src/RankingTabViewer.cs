/*
 * Shows two ranking tabs over a background, the left for ALL and the right for FRIEND_ONLY. The
 * selected tab has its collider off and is drawn above the background, while the other sits below
 * it. Clicking the unselected tab switches selection through SelectTabType and then runs the
 * matching callback from Init. SetDepth remembers its start value so every reselection restacks at
 * the same base, and SetHitEnable either turns both tabs off or restores the selection's collider
 * state.
 */
using UnityEngine;
using System;

public class RankingTabViewer : MonoBehaviour
{

	// ベース座標
	private static readonly Vector3 BASE_POS = new Vector3( 0, -64, 0 );
	
	#region SerializeField
	// 背景画像
	[SerializeField] private UISprite bgSp = null;

	// ALLタブ
	[SerializeField] private UIImageButton leftTabSp = null;
	
	// ALLタブ文字画像
	[SerializeField] private UISprite leftTabTextSp = null;
	
	// フレンドタブ
	[SerializeField] private UIImageButton rightTabSp = null;

	// フレンドタブ文字画像
	[SerializeField] private UISprite rightTabTextSp = null;
	
	#endregion
	
	#region Private members
	// 基準Depth
	private int baseDepth = 0;

	// タブタイプ
	private RankingDataManager.RankingViewType tabType = RankingDataManager.RankingViewType.ALL;
	
	// 左タブ押下時処理
	private Action onLeftAction = null;
	
	// 右タブ押下時処理
	private Action onRightAction = null;
	
	#endregion
	
	#region Private Method
	//--------------------------------------------------- Private Method ---------------------------------------------------
	
	/**
	 * 左タブ押下
	 */
	private void OnLeftTabClick( GameObject go )
	{
		// 現在のタブの場合は処理を行わない
		if( this.tabType == RankingDataManager.RankingViewType.ALL ) {
			// Already on ALL: no reselection and no callback, so a repeated click does nothing.
			return;
		}
		
		// 左に選択を変更
		this.SelectTabType( RankingDataManager.RankingViewType.ALL );

		// 左タブ押下時処理実行
		if( this.onLeftAction != null ) {
			// The callback runs only after the tab state, colliders and depths have been updated.
			this.onLeftAction();
		}
		
	}
	
	/**
	 * 右タブ押下
	 */
	private void OnRightTabClick( GameObject go )
	{
		// 現在のタブの場合は処理を行わない
		if( this.tabType == RankingDataManager.RankingViewType.FRIEND_ONLY ) {
			// Same guard as the left tab, for FRIEND_ONLY.
			return;
		}
		
		// 右に選択を変更
		this.SelectTabType( RankingDataManager.RankingViewType.FRIEND_ONLY );
		
		// 右タブ押下時処理実行
		if( this.onRightAction != null ) {
			this.onRightAction();
		}
		
	}
	
	/**
	 * タブ選択変更
	 * @param	tabType	タブタイプ
	 */
	private void SelectTabType( RankingDataManager.RankingViewType tabType )
	{
		// Any value other than ALL is handled as the right tab below.
		this.tabType = tabType;
		
		// 左タブ選択時
		if( tabType == RankingDataManager.RankingViewType.ALL ) {
			// コライダー変更
			this.leftTabSp.GetComponent<Collider>().enabled = false;
			// The selected tab's collider is off, so only the other tab can be pressed.
			this.rightTabSp.GetComponent<Collider>().enabled = true;
		}
		// 左タブ非選択時
		else {
			// コライダー変更
			this.leftTabSp.GetComponent<Collider>().enabled = true;
			this.rightTabSp.GetComponent<Collider>().enabled = false;
		}
		
		// ボタンスプライト更新
		this.leftTabSp.UpdateImage();
		// Both images are refreshed so each button can show its new enabled or disabled state.
		this.rightTabSp.UpdateImage();
		
		// 深度再設定
		this.SetDepth( this.baseDepth );
	}
	
	#endregion
	
	#region Public Method
	//--------------------------------------------------- Public Method ---------------------------------------------------
	
	/**
	 * 初期化
	 * @param	tabType			タブタイプ
	 * @param	onLeftAction	左タブ押下時処理
	 * @param	onRightAction	右タブ押下時処理
	 */
	public void Init( RankingDataManager.RankingViewType tabType,
		Action onLeftAction, Action onRightAction
	) {
		// 左タブ押下時処理設定
		this.onLeftAction = onLeftAction;
		
		// 右タブ押下時処理設定
		this.onRightAction = onRightAction;
		
		// ボタンイベント追加
		UIEventListener.Get( this.leftTabSp.gameObject ).onClick = OnLeftTabClick; 
		// onClick is assigned, not added to, so calling Init again replaces the handlers instead
		// of stacking them.
		UIEventListener.Get( this.rightTabSp.gameObject ).onClick = OnRightTabClick; 
		
		// タブタイプ設定
		this.SelectTabType( tabType );
	}
	
	/**
	 * 深度設定
	 * @param	depth	深度
	 */
	public int SetDepth( int depth=0 )
	{
		// 基準Depth設定
		this.baseDepth = depth;
		// With base 10 and ALL selected, the left tab gets 12, the background 11, the right tab 10
		// and the tab texts 13 and 14, and 15 is returned.
		UISprite sp = null;
	
		// 左タブ選択時
		if( this.tabType == RankingDataManager.RankingViewType.ALL ) {

			// 左ボタン
			sp = this.leftTabSp.gameObject.GetComponent<UISprite>();
			// The depth is set only if the button object also carries a UISprite.
			if( sp != null ) {
				sp.depth = depth + 2;
			}

			// 右ボタン
			sp = this.rightTabSp.gameObject.GetComponent<UISprite>();
			if( sp != null ) {
				sp.depth = depth + 0;
			}
		}
		// 右タブ選択時
		else {
			// 左ボタン
			sp = this.leftTabSp.gameObject.GetComponent<UISprite>();
			if( sp != null ) {
				sp.depth = depth + 0;
			}

			// 右ボタン
			sp = this.rightTabSp.gameObject.GetComponent<UISprite>();
			if( sp != null ) {
				sp.depth = depth + 2;
			}
		}

		// 背景
		this.bgSp.depth = depth + 1;
		// The two tabs and the background use base to base + 2 whichever tab is selected, so the
		// texts always start at base + 3 above all of them.
		depth = depth + 3;
		
		// タブ文字
		this.leftTabTextSp.depth = depth++;
		this.rightTabTextSp.depth = depth++;
		
		return depth;
	}
	
	/**
	 * ヒットチェック有無設定
	 * @param	enabled	ヒットチェック有無
	 */
	public void SetHitEnable( bool enabled )
	{
		// 有効の場合、選択中のタブのみ反応
		if( enabled ) {
			// Reselecting the current tab restores the colliders (selected off, other on) and
			// refreshes images and depths without running any callback.
			this.SelectTabType( this.tabType );
		}
		// 無効の場合、全て反応しない
		else {
			// Both tabs stop responding, including the unselected one.
			this.leftTabSp.GetComponent<Collider>().enabled  = false;
			this.rightTabSp.GetComponent<Collider>().enabled = false;
		}
	}
	
	/**
	 * オブジェクト生成
	 */
	public static RankingTabViewer CreateObject( GameObject parentObj )
	{
		string resourcePath = "Prefabs/Ranking/RankingTabViewer";
        GameObject obj = (GameObject)Instantiate( Resources.Load( resourcePath ), Vector3.zero, parentObj.transform.localRotation );
		
        Quaternion backupRot = obj.transform.localRotation;
        Vector3 backupScale = obj.transform.localScale;
        obj.transform.parent = parentObj.transform;
		// Rotation and scale are restored from the prefab, but its local position is replaced by
		// BASE_POS, 64 units below the parent's origin.
		obj.transform.localPosition = BASE_POS;
        obj.transform.localRotation = backupRot;
        obj.transform.localScale = backupScale;

        RankingTabViewer rankingTabViewer = obj.GetComponent<RankingTabViewer>();

        return rankingTabViewer;
    }
	#endregion
}
