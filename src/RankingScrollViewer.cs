/*
 * Holds the scrollable ranking list. Init stores the scroll view and callbacks and gives the
 * UIGrid on this object a name-based sort. SetRankingList rebuilds the rows from a list of
 * RankingData, keeping them in a dictionary keyed by user id, plus at most one separator and one
 * add-view button. CrearRankingList destroys all three kinds. Init must run before SetRankingList,
 * because new rows receive the stored scroll view and record callback.
 */
using UnityEngine;

using System.Collections.Generic;
using System;

public class RankingScrollViewer : MonoBehaviour
{
	# region Private members
	// スクロールビュー
	private UIScrollView uiScrollView = null;
	
	// ユーザーのランキング表示用オブジェクト
	private RankingScrollMarginContainer marginContainer = null;
	// 次の20人を表示用オブジェクト
	private RankingScrollAddViewContainer addViewContainer = null;

	// ランキングオブジェクトリスト
	private Dictionary<string, RankingScrollContainer> dicContainers = new Dictionary<string, RankingScrollContainer>();
	
	// 詳細押下処理
	private Action<string> onRecord;

	// 次の20人押下処理
	private Action onAddView;
	# endregion

	# region Private Method
	//--------------------------------------------------- Private Method ---------------------------------------------------
	
	/**
	 * リスト再配置
	 */
	private void SetReposition()
	{
		UIGrid grid = this.gameObject.GetComponent<UIGrid>();
		// repositionNow asks the grid to lay out its children again in sort order, and
		// ResetPosition then moves the scroll view back to its starting position.
		grid.repositionNow = true;
		this.uiScrollView.ResetPosition();
	}
	
	# endregion
	
	# region Public Method
	//--------------------------------------------------- Public Method ---------------------------------------------------
	
	/**
	 * 初期化
	 * @param	uiScrollView	スクロールビュー
	 * @param	onRecord		詳細表示押下処理
	 * @param	onAddView		次の20人押下処理
	 */
	public void Init( UIScrollView uiScrollView, Action<string> onRecord, Action onAddView=null )
	{
		this.uiScrollView = uiScrollView;
		this.onRecord = onRecord;
		this.onAddView = onAddView;
		
		// UIGrid取得
		UIGrid grid = this.gameObject.GetComponent<UIGrid>();
		// Rows and separators are named with numbers derived from rank, and this sort is what the
		// grid uses on those names.
		grid.customSort = Util.SortByNumericNameAsc;
	}
	
	/**
	 * ランキングリスト設定
	 * @param	category		ランキングジャンル
	 * @param	rankingList		ランキングリスト
	 * @param	myRankData		自分のランキングデータ
	 * @param	addViewFlg		追加表示フラグ
	 */
	public void SetRankingList( RankingDataManager.RankingCategory category, List<RankingData> rankingList,
		RankingDataManager.MyRankingData myRankData, bool addViewFlg=false )
	{
		// Everything from the previous call is destroyed first, so each call fully replaces the
		// list.
		this.CrearRankingList();
		
		// 引数がnullの場合
		if( rankingList == null ) {
			// With a null list the viewer is left empty and no reposition is done.
			return;
		}
		
		// ランキング表示オブジェクトを生成する
		foreach( RankingData data in rankingList ) {
			RankingScrollContainer container = RankingScrollContainer.CreateObject( this.gameObject );
			
			container.Init( this.uiScrollView, category, data, this.onRecord );
			
			// Dictionary.Add throws if the same user id appears twice in the list.
			this.dicContainers.Add( data.userId, container );
		}
		
		// リストに含まれていなければプレイヤー自身をランキング表示
		UserInfoData userInfo = UserData.instance.userInfo;
		// The player's own row is added only when the player's id is not among the listed rows,
		// ranking data exists and its rank is above 0. That row also gets a separator named so it
		// sorts just before it.
		if( !this.dicContainers.ContainsKey( userInfo.userId ) && myRankData != null && myRankData.rank > 0 ) {
			RankingScrollContainer container = RankingScrollContainer.CreateObject( this.gameObject );
			container.Init( this.uiScrollView, category, userInfo.userId, userInfo.userName,
				myRankData.rank, myRankData.score, this.onRecord );
			
			this.dicContainers.Add( userInfo.userId, container );
			
			this.marginContainer = RankingScrollMarginContainer.CreateObject( this.gameObject );
			marginContainer.Init( this.uiScrollView, myRankData.rank );
		}
		
		// 次の20人を表示ボタン生成
		if( !addViewFlg && rankingList.Count >= 5 ) {
			addViewContainer = RankingScrollAddViewContainer.CreateObject( this.gameObject );
			addViewContainer.Init( uiScrollView, this.onAddView );
		}
		
		// リスト再配置
		this.SetReposition();
	}
	
	/**
	 * ランキングリスト削除
	 */
	public void CrearRankingList()
	{
		// ランキングコンテナ削除
		foreach( RankingScrollContainer container in this.dicContainers.Values ) {
			container.DestroyObj();
		}
		
		// ランキングリストを削除
		this.dicContainers.Clear();
		
		// ユーザーのランキング表示用オブジェクト削除
		if( this.marginContainer != null ) {
			this.marginContainer.DestroyObj();
			// The fields are nulled so later clears and SetClickActionEnable skip objects already
			// destroyed.
			this.marginContainer = null;
		}
		
		// 次の20人を表示用オブジェクト削除
		if( this.addViewContainer != null ) {
			this.addViewContainer.DestroyObj();
			this.addViewContainer = null;
		}
	}
	
	/**
	 * ボタン押下実行有無設定
	 */
	public void SetClickActionEnable( bool enabled )
	{
		// ランキングコンテナコンポーネント設定
		foreach( RankingScrollContainer container in this.dicContainers.Values ) {
			// Each row, the add-view button and the separator switch the Collider on their own
			// root object.
			container.SetClickActionEnable( enabled );
		}
		
		// 次の20人を表示ボタンコンポーネント設定
		if( this.addViewContainer != null ) {
			this.addViewContainer.SetClickActionEnable( enabled );
		}
		
		// ユーザーオブジェクトコンポーネント設定
		if( this.marginContainer != null ) {
			this.marginContainer.SetClickActionEnable( enabled );
		}
	}

	/**
	 * オブジェクト生成
	 */
	public static RankingScrollViewer CreateObject( GameObject parentObj ) {
		string resourcePath = "Prefabs/Ranking/RankingScrollViewer";
        // Same instantiate-then-reparent pattern as the row container, keeping the prefab's local
        // transform.
        GameObject obj = (GameObject)Instantiate( Resources.Load( resourcePath ), Vector3.zero, parentObj.transform.localRotation );
		
		Vector3 backupPos = obj.transform.localPosition;
        Quaternion backupRot = obj.transform.localRotation;
        Vector3 backupScale = obj.transform.localScale;
        obj.transform.parent = parentObj.transform;
        obj.transform.localPosition = backupPos;
        obj.transform.localRotation = backupRot;
        obj.transform.localScale = backupScale;

        RankingScrollViewer rankingScrollView = obj.GetComponent<RankingScrollViewer>();

        return rankingScrollView;

    }
	# endregion
}
