/*
 * Draws a row of life icons for the held ticket count, plus a bubble with a plus sign and a number
 * for any lives beyond the row's length. SetLifeNum, called by Init, lays out lifeMax icons
 * centred on zero. When the count exceeds the row it creates the overflow sprites, then reapplies
 * depth and width scaling. While updateFlg is set, LateUpdate feeds the current ticket count to
 * UpdateLight, which lights or dims icons one by one with staggered coroutines and adjusts the
 * overflow number.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CommonNGUILifeViewer : MonoBehaviour {

	public const float WIDTH_NONE_LIMIT = -1f;
	public const float WIDTH_SCALE_MAX = 1f;

	private const float ADD_NUM_SCALE = 0.5f;
	
	private const float LIGHT_UP_TIME = 0.3f;
	private const float LIGHT_UP_DELAY = 0.1f;
	
	private static readonly Vector3 ADD_LIFE_BG_OFFSET = new Vector3( 30f, 30f, 0f);
	private static readonly Vector3 ADD_LIFE_PLUS_OFFSET = new Vector3( 12f, 36f, 0f);
	private static readonly Vector3 ADD_LIFE_NUM_OFFSET = new Vector3( 24f, 37f, 0f);
	
	/// <summary>
	/// Count currently shown; UpdateLight compares the new count against it to find how many icons
	/// change.
	/// </summary>
	public int lifeNum { get; private set; } 				// 表示ライフ 
	public bool updateFlg { get; set; }
	
	[SerializeField] private GameObject lifeParentObj;
	private CommonNGUISprite addLifeBgSp;
	private CommonNGUISprite addSp;
	private CommonNGUINumberSprite addNumberSp;
	private int baseDepth;
	
	private List<CommonNGUILifeObj> lifeObjList = new List<CommonNGUILifeObj>();

	/// <summary>
	/// Stored by SetWidth so SetLifeNum can reapply the last width limit after relayout.
	/// </summary>
	private float widthMax = WIDTH_NONE_LIMIT;
	
	void LateUpdate()
	{
		if( !updateFlg ) {
			return;
		}
		
		UpdateLight( UserData.instance.userTicketData.hasTicketNum );
	}
	
	private bool CheckCreateAddObj()
	{
		// The three overflow sprites are created in SetLifeNum only when the count exceeds the
		// row; callers check this before touching them.
		return addLifeBgSp != null && addSp != null && addNumberSp != null;
	}
	
	// 初期化
	public void Init( int lifeNum, int lifeMax )
	{
		updateFlg = true;
	
		// Earlier icons are discarded so SetLifeNum rebuilds the row from scratch.
		foreach( CommonNGUILifeObj lifeObj in lifeObjList ) {
			// The icon game objects are destroyed along with their components.
			Destroy( lifeObj.gameObject );
		}
		
		lifeObjList.Clear();
	
		baseDepth = 0;
		
		SetLifeNum( lifeNum, lifeMax );
	}
	
	// 深度をセットする
	public int SetDepth( int depth = 0  )
	{
		baseDepth = depth;
		// Depth is chained: each icon's SetDepth returns the next value, and the three overflow
		// sprites then stack above the icons.
		foreach( CommonNGUILifeObj lifeObj in lifeObjList ) {
			depth = lifeObj.SetDepth( depth );
		}
		
		if( CheckCreateAddObj() ) {
			depth = addLifeBgSp.SetDepth( depth );
			depth = addSp.SetDepth( depth );
			depth = addNumberSp.SetDepth( depth );
		}
		
		return depth;
	}
	
	// ライフの更新
	public void UpdateLight( int updateLifeNum )
	{
		// Negative counts clamp to zero.
		if( updateLifeNum < 0 ) {
			updateLifeNum = 0;
		}
	
		// lifeNumを更新すべき
		if( updateLifeNum > lifeNum ) {
			// 1個ずつ光らせる
			int times = updateLifeNum - lifeNum;
			// E.g. shown 2 of a 5-icon row, new count 4: icons 2 and 3 light with delays of 0 and
			// 0.1 seconds.
			for( int i = 0 ; i < times ; i ++ ) {
				if( lifeNum + i < lifeObjList.Count ) {
					StartCoroutine( lifeObjList[lifeNum + i].StartLightFlg( true, LIGHT_UP_DELAY * i ) );
				}
			}
			
			// 表示最大値を超えてるならばNumberを更新
			if( updateLifeNum > lifeObjList.Count ) {
				// Calling SetLifeNum with the current row length creates or reinitialises the
				// overflow number as updateLifeNum minus the row length. That is why the overflow
				// sprites exist for the fade-in that follows.
				SetLifeNum( updateLifeNum, lifeObjList.Count );
				
				addLifeBgSp.gameObject.SetActive( true );
				addSp.gameObject.SetActive( true );
				addNumberSp.gameObject.SetActive( true );
			
				float WAIT_TIME = 0.2f;

				addLifeBgSp.Fade( 1f, 1f, WAIT_TIME );
				addSp.Fade( 1f, 1f, WAIT_TIME );
				addNumberSp.Fade( 1f, 1f, WAIT_TIME );
			}
			
			lifeNum = updateLifeNum;
		}
        // lifeNumが下がる場合
        else if( updateLifeNum < lifeNum )
		{
			// On a decrease, the overflow number absorbs the drop first and only the remainder
			// dims icons.
			int times = lifeNum - updateLifeNum;
			
			// 表示最大値を超えている場合、余りの数から減らす
			if( lifeNum > lifeObjList.Count )
			{
                // E.g. row 5, shown 8, new 6: times is 2 and the overflow of 3 covers it, so the
                // number goes from 3 to 1 and no icon dims.
                if(lifeNum - lifeObjList.Count - times >= 0){
				    if( CheckCreateAddObj() ) {
				    	addNumberSp.SetNumber( addNumberSp.number - times );
				    	
				    	if( addNumberSp.number == 0 ) {
							addLifeBgSp.gameObject.SetActive( false );
							addSp.gameObject.SetActive( false );
							addNumberSp.gameObject.SetActive( false );
				    	}
				    }
					times = 0;
				} else {
					// E.g. row 5, shown 8, new 3: times 5 minus the overflow of 3 leaves 2 icons
					// to dim, and the bubble hides.
					times -= (lifeNum - lifeObjList.Count);
					
					if( CheckCreateAddObj() ) {
						addLifeBgSp.gameObject.SetActive( false );
						addSp.gameObject.SetActive( false );
						addNumberSp.gameObject.SetActive( false );
					}
				}
			}
			
			if( times > 0 ) {
				for( int i = 0 ; i < times ; i++ ) {
					// Icons dim from the right end backwards: from index lifeNum-1 when the old
					// count fit in the row, otherwise from the last icon. E.g. row 5, shown 8, new
					// 3 dims icons 4 and 3.
					if( lifeNum < lifeObjList.Count ) {
                        StartCoroutine(lifeObjList[lifeNum-(i+1)].StartLightFlg(false, LIGHT_UP_DELAY * i));
 					} else {
                        StartCoroutine(lifeObjList[lifeObjList.Count-(i+1)].StartLightFlg(false, LIGHT_UP_DELAY * i));
                    }
				}
			}
			
			lifeNum = updateLifeNum;
		}
	}
	
	// ライフの描画を始める
	public IEnumerator StartLightUp( float lightUpDelay = LIGHT_UP_DELAY )
	{
		// Lights the first lifeNum icons, pausing lightUpDelay after each when it is positive,
		// then fades the overflow sprites in from alpha 0 if there are overflow lives.
		for( int aryNum = 0 ; aryNum < lifeObjList.Count ; aryNum ++ ) {
			if( aryNum >= this.lifeNum ) {
				break;
			}
			
			lifeObjList[aryNum].SetLightFlg( true );
			
			if( lightUpDelay > 0f ) {
				yield return new WaitForSeconds( lightUpDelay );
			}
		}
		
		if( this.lifeNum > lifeObjList.Count && addLifeBgSp != null && addSp != null && addNumberSp != null ) {
			float waitTime = 0.2f;

			addLifeBgSp.Fade( 0f, 1f, waitTime );
			addSp.Fade( 0f, 1f, waitTime );
			addNumberSp.Fade( 0f, 1f, waitTime );
			
			yield return new WaitForSeconds( waitTime );
		}
	}
	
	// ライフの描画設定
	public void SetLightUp()
	{
		// Same selection as StartLightUp, but applied at once: icons light without animation and
		// the overflow sprites turn white.
		for( int aryNum = 0 ; aryNum < lifeObjList.Count ; aryNum ++ ) {
			if( aryNum >= this.lifeNum ) {
				break;
			}
			
			lifeObjList[aryNum].SetLightNoneAnime( true );
		}
		
		if( this.lifeNum > lifeObjList.Count && addLifeBgSp != null && addSp != null && addNumberSp != null ) {
			addLifeBgSp.SetColor( Color.white );
			addSp.SetColor( Color.white );
			addNumberSp.SetColor( Color.white );
		}
	}
	
	// ライフの表示してる数をセットする
	public void SetLifeNum( int lifeNum, int lifeMax )
	{
		this.lifeNum = lifeNum;

		// 位置を合わせる
		Vector3 pos = Vector3.zero;
		// Centres the row, e.g. lifeMax 5 starts at -2 × SIZE_X and steps by SIZE_X; existing
		// icons are reused and missing ones are created unlit.
		pos.x = -(lifeMax-1)/2f*CommonNGUILifeObj.SIZE_X;
		
		for( int i = 0 ; i < lifeMax ; i ++ ) {
			CommonNGUILifeObj lifeObj;
			
			if( i < lifeObjList.Count ) {
				lifeObj = lifeObjList[i];
			} else {
				lifeObj = CommonNGUILifeObj.CreateObject( lifeParentObj, true );
				lifeObj.Init(i, false );
				
				lifeObjList.Add( lifeObj );
			}
			
			lifeObj.transform.localPosition = pos;
			pos.x += CommonNGUILifeObj.SIZE_X;
		}
		
		// Overflow sprites are created clear and become visible later through StartLightUp,
		// SetLightUp or UpdateLight; an existing number sprite is reinitialised with the new
		// overflow.
		if( lifeNum > lifeMax ) {
			UIAtlas atlas = HanafudaUtil.LoadResourceAtlas( "UI" );
		
			// 余りを表示するスプライトを作る
			if( addLifeBgSp == null ) {
				addLifeBgSp = CommonNGUISprite.CreateObject( gameObject, true );
				addLifeBgSp.Init( atlas, "life_fukidasi" );
				addLifeBgSp.SetColor( Constants.COLOR_CLEAR );
			}
			
			if( addSp == null ) {
				addSp = CommonNGUISprite.CreateObject( gameObject, true );
				addSp.Init( atlas, "num_plus" );
				addSp.SetColor( Constants.COLOR_CLEAR );
                addSp.transform.localScale = Vector3.one * ADD_NUM_SCALE;
			}
			
			if( addNumberSp == null ) {
				addNumberSp = CommonNGUINumberSprite.CreateObject( gameObject, true );
				addNumberSp.Init( lifeNum-lifeMax, UIWidget.Pivot.Left, "UI" );
				addNumberSp.SetColor( Constants.COLOR_CLEAR );
                addNumberSp.transform.localScale = Vector3.one * ADD_NUM_SCALE;
			} else {
				addNumberSp.Init( lifeNum-lifeMax, UIWidget.Pivot.Left, "UI" );
			}
		} else {
			// 消す
			if( addLifeBgSp != null && addLifeBgSp.gameObject.activeSelf ) {
				addLifeBgSp.gameObject.SetActive( false );
			}
			
			if( addSp != null && addSp.gameObject.activeSelf  ) {
				addSp.gameObject.SetActive( false );
			}
			
			if( addNumberSp != null && addNumberSp.gameObject.activeSelf ) {
				addNumberSp.gameObject.SetActive( false );
			}
		}
		
		// 深度もセットする
		SetDepth( baseDepth );
		
		SetWidth( widthMax );
	}
	
	// 横幅を確定する
	public void SetWidth( float widthMax = WIDTH_NONE_LIMIT, float scaleMax = WIDTH_SCALE_MAX )
	{
		this.widthMax = widthMax;
	
		float scale = 1f;
		int num = lifeObjList.Count;
		
		float offsetX = widthMax/2f;
		
		// 制限なしor横広げる必要ないor1より大きくならない場合
		if( widthMax == WIDTH_NONE_LIMIT || num == 0 ) {
			if( scale > scaleMax ) {
				scale = scaleMax;
			}
			
			offsetX = (num-1)/2f * CommonNGUILifeObj.SIZE_X * scale;
		} else {
			// 制限あるとき
			scale = widthMax / (num * CommonNGUILifeObj.SIZE_X);
			
			if( scale > scaleMax ) {
				scale = scaleMax;
			}
		}
		
		// Only the icons' parent is scaled; the overflow sprites are moved by offsetX instead.
		lifeParentObj.transform.localScale = Vector3.one * scale;
		
		
		if( lifeNum > lifeObjList.Count && addLifeBgSp != null && addSp != null && addNumberSp != null ) {
			addLifeBgSp.transform.localPosition = (Vector3.right*offsetX) + ADD_LIFE_BG_OFFSET;
			addSp.transform.localPosition = (Vector3.right*offsetX) + ADD_LIFE_PLUS_OFFSET;
			addNumberSp.transform.localPosition = (Vector3.right*offsetX) + ADD_LIFE_NUM_OFFSET;
		}
	}
	
//======================================================================
// Static関数
//======================================================================
	static public CommonNGUILifeViewer CreateObject( GameObject parentObj, bool activeFlg = true )
	{
		// Same instantiate-then-reparent pattern, restoring the prefab's own local transform after
		// parenting.
		string PREFAB_PATH = "Prefabs/Common/Life/CommonNGUILifeViewer";
	
        var obj = (GameObject)GameObject.Instantiate(
            Resources.Load(PREFAB_PATH),
            Vector3.zero,
            parentObj.transform.localRotation
        );
		
		Vector3 pos = obj.transform.localPosition;
		Quaternion rot = obj.transform.localRotation;
		Vector3 scale = obj.transform.localScale;
		
		obj.transform.parent = parentObj.transform;
		obj.transform.localPosition = pos;
		obj.transform.localRotation = rot;
		obj.transform.localScale = scale;
        obj.SetActive(activeFlg);

        return obj.GetComponent<CommonNGUILifeViewer>();
	}
}
