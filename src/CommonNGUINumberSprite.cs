/*
 * Displays an integer as a row of digit sprites named num_0 to num_9 from an atlas. SetNumber
 * splits the value into digits from least significant upward, reusing or creating one sprite per
 * digit and blanking leftover sprites. ResetPos then places the digits right to left according to
 * the pivot. Init must set the atlas first, since SetNumber draws from it.
 */
using UnityEngine;
using System.Collections.Generic;

using System;

public class CommonNGUINumberSprite : MonoBehaviour {

    public const int SP_WIDTH = 30;

    private const string SP_NAME_FORMAT = "num_{0}";

    private UIAtlas uiAtlas;

    private int baseDepth;
    /// <summary>
    /// One sprite per digit slot, least significant first; the list only grows, so shorter numbers
    /// leave blanked extra slots.
    /// </summary>
    private List<CommonNGUISprite> spList = new List<CommonNGUISprite>();
    /// <summary>
    /// Digits of the current number, least significant first; the count is the digit count.
    /// </summary>
    private List<int> numList = new List<int>();

    public int number { get; private set; }  // 元の数字

    private UIWidget.Pivot pivot = UIWidget.Pivot.Right;

    // スプライトの位置と大きさをセットする
    private void ResetPos()
    {
        int posMaxX = 0;

        // Only sprites with an atlas are laid out, so blanked leftover slots do not take space.
        List<CommonNGUISprite> spList = new List<CommonNGUISprite>();
        foreach( CommonNGUISprite sp in this.spList ) {
            if( sp.isSetAtlas() ) {
                spList.Add( sp );
            }
        }

        // posMaxX is where the least significant digit goes, and each further digit sits SP_WIDTH
        // to the left. E.g. three digits give 60, 30, 0 with a left pivot, 30, 0, -30 with a
        // centre pivot, and 0, -30, -60 with a right pivot.
        switch( pivot ) {
            case UIWidget.Pivot.TopLeft:
            case UIWidget.Pivot.Left:
            case UIWidget.Pivot.BottomLeft:
                if( spList.Count > 0 ) {
                    posMaxX = (spList.Count-1)*SP_WIDTH;
                }
                break;

            case UIWidget.Pivot.Top:
            case UIWidget.Pivot.Center:
            case UIWidget.Pivot.Bottom:
                if( spList.Count > 0 ) {
                    posMaxX = (spList.Count-1)*SP_WIDTH/2;
                }
                break;

            case UIWidget.Pivot.TopRight:
            case UIWidget.Pivot.Right:
            case UIWidget.Pivot.BottomRight:
                break;
        }

        foreach( CommonNGUISprite sp in spList ) {
            sp.SetPivot(pivot);
            Vector3 pos = sp.transform.localPosition;
            pos.x = posMaxX;
            sp.transform.localPosition = pos;

            posMaxX -= SP_WIDTH;
        }
    }

    // 初期化
    public void Init( int num, UIWidget.Pivot pivot = UIWidget.Pivot.Right, string atlasName = "UI" )
    {
        UIAtlas atlas = HanafudaUtil.LoadResourceAtlas( atlasName );

        Init( num, pivot, atlas );
    }

    // 初期化 AtlasBaseから
    public void Init( int num, UIWidget.Pivot pivot, UIAtlas atlas )
    {
        uiAtlas = atlas;

        // SetPivot skips ResetPos when the pivot is unchanged, but SetNumber always calls it, so
        // layout is applied either way.
        SetPivot( pivot );
        SetNumber( num );
        SetDepth();
    }
    
    // 深度をセットする
    public int SetDepth( int depth = 0  )
    {
        baseDepth = depth;
        foreach( CommonNGUISprite sp in spList ) {
            // Every digit sprite gets the same depth rather than a chained one.
            sp.SetDepth(baseDepth);
        }

        // The post-increment does not change the returned value, so this returns the depth passed
        // in.
        return depth++;
    }

    public void SetNumber( int num )
    {
        this.number = num;

        numList.Clear();

        int numWork = num;
        while( true ) {
            int numIndex = numList.Count;

            int nextNumDiv = numWork/10;
            // E.g. 305 adds digits 5, 0, 3 in that order; the loop stops once the remaining value
            // is below 10, so 0 still yields one digit.
            int numDiv = numWork-(nextNumDiv*10);

            numList.Add( numDiv );

            string spName = string.Format( SP_NAME_FORMAT, numDiv );

            if( spList.Count > numIndex ) {
    			CommonNGUISprite sp = spList[numIndex];
                sp.SetImage( uiAtlas, spName );
            } else {
                CommonNGUISprite sp = CommonNGUISprite.CreateObject( gameObject, true );
                sp.Init( uiAtlas, spName );

                spList.Add( sp );
            }

            if( numWork >= 10 ) {
                numWork /= 10;
            } else {
                break;
            }
        }

        if( spList.Count > numList.Count ) {
            for( int i = numList.Count ; i < spList.Count ; i ++ ) {
                // Slots beyond the digit count are cleared to no atlas, which ResetPos then skips.
                spList[i].SetImage( null, string.Empty ); 
            }
        }

        SetDepth(baseDepth);
        ResetPos();
    }

    public void SetPivot( UIWidget.Pivot pivot )
    {
        // An unchanged pivot returns early without re-laying out.
        if( this.pivot == pivot ) {
            return;
        }

        this.pivot = pivot;

        ResetPos();
    }

    public void SetColor( Color color )
    {
        foreach( CommonNGUISprite sp in spList ) {
            sp.SetColor(color);
        }
    }

    public void Fade( float endAlpha, float time )
    {
        foreach( CommonNGUISprite sp in spList ) {
            sp.Fade( endAlpha, time );
        }
    }

    public void Fade( float startAlpha, float endAlpha, float time )
    {
        foreach( CommonNGUISprite sp in spList ) {
            sp.Fade( startAlpha, endAlpha, time );
        }
    }

    // numの桁数を取得する
    public int GetNumLength()
    {
        // Digit count from the last SetNumber, at least 1 once a number has been set.
        return numList.Count;
    }
    
//======================================================================
// Static関数
//======================================================================
	static public CommonNGUINumberSprite CreateObject( GameObject parentObj, bool activeFlg = true )
	{
		// Same instantiate-then-reparent pattern as the other viewers, keeping the prefab's own
		// local transform.
		string PREFAB_PATH = "Prefabs/Common/CommonNGUINumberSprite";
	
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

        return obj.GetComponent<CommonNGUINumberSprite>();
	}
}
