/*
 * Draws a three-sprite separator placed just before the player's own row when the player is
 * outside the listed ranks. Init names it from the rank so the grid orders it, links it to the
 * scroll view for dragging and layers its sprites through SetDepth.
 */
using UnityEngine;


public class RankingScrollMarginContainer : MonoBehaviour
{
	#region SerializeField
	// ピリオド1画像
	[SerializeField] private UISprite piriodSp1 = null;
	
	// ピリオド2画像
	[SerializeField] private UISprite piriodSp2 = null;
	
	// ピリオド3画像
	[SerializeField] private UISprite piriodSp3 = null;
	#endregion
	
	#region Public Method
	//--------------------------------------------------- Public Method ---------------------------------------------------
	
	/**
	 * 初期化
	 * @param	uiScrollView	スクロールビュー
	 * @param	targetRank		対象ユーザーのランク
	 */
	public void Init( UIScrollView uiScrollView, int targetRank )
	{
		// 順位に応じたオブジェクト番号に変更
		this.SetTargetRank( targetRank );
		
		// スクロール用コンポーネント設定
		UIDragScrollView dragScrollView =  this.gameObject.GetComponent<UIDragScrollView>();
		dragScrollView.scrollView = uiScrollView;
		
		// 深度設定
		this.SetDepth();
	}
	
	/**
	 * 消去
	 */
	public void DestroyObj()
	{
		Destroy( this.gameObject );
	}
	
	/**
	 * 深度設定
	 * @param	depth		深度
	 */
	public int SetDepth( int depth=0 )
	{
		// The three sprites take consecutive depths from the start value, and start + 3 is
		// returned as the next free depth.
		this.piriodSp1.depth = depth++;
		this.piriodSp2.depth = depth++;
		this.piriodSp3.depth = depth++;

		return depth;
	}
	
	/**
	 * ボタン押下実行有無設定
	 */
	public void SetClickActionEnable( bool enabled )
	{
		// Only the Collider on this object's root is switched.
		this.gameObject.GetComponent<Collider>().enabled = enabled;
	}
	
	/**
	 * ランキングのオブジェクト番号を設定
	 * @param	targetRank	対象ユーザーのランク
	 */
	public void SetTargetRank( int targetRank )
	{
		int num = targetRank*10;
		// Rank 42 gives "420", one below the player's row "421" named by RankingScrollContainer,
		// so the separator sorts directly in front of that row.
		this.gameObject.name = num.ToString();
	}
	
	/**
	 * オブジェクト生成
	 */
	public static RankingScrollMarginContainer CreateObject( GameObject parentObj )
	{
		string resourcePath = "Prefabs/Ranking/RankingScrollMarginContainer";
        // Instantiated without a parent, then reparented while the prefab's local position,
        // rotation and scale are restored, since setting the parent keeps world values.
        GameObject obj = (GameObject)Instantiate( Resources.Load( resourcePath ), Vector3.zero, parentObj.transform.localRotation );
		
		Vector3 backupPos = obj.transform.localPosition;
        Quaternion backupRot = obj.transform.localRotation;
        Vector3 backupScale = obj.transform.localScale;
        obj.transform.parent = parentObj.transform;
        obj.transform.localPosition = backupPos;
        obj.transform.localRotation = backupRot;
        obj.transform.localScale = backupScale;
		
        RankingScrollMarginContainer rankingScrollMarginContainer = obj.GetComponent<RankingScrollMarginContainer>();

        return rankingScrollMarginContainer;
    }
	#endregion
}
