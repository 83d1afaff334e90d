/*
 * Static helpers that find the frontmost sprite under a point by sorting layer and order, convert
 * strings to and from UTF-8 Base64, and load UI atlases from Resources.
 */
using UnityEngine;
using System;

public class HanafudaUtil : MonoBehaviour
{
	// 指定したゲームオブジェクトの位置で、最も手前にあるSpriteを取得する
	public static GameObject GetHitObject( GameObject go )
	{
		if ( go == null )
		{
			return null;
		}
		// Uses the object's own position and excludes the object itself, so something being moved
		// can find what lies beneath it.
		return GetHitObject( go.transform.position, go );
	}

	// 指定したワールド座標地点で、最も手前にあるSpriteを取得する
	public static GameObject GetHitObject( Vector2 worldPoint2d, GameObject notTarget = null )
	{
		GameObject retGO	= null;
		Collider2D [] cols	= Physics2D.OverlapPointAll( worldPoint2d );

		int layerOrder		= int.MinValue;
		int layerDepth		= int.MinValue;
		foreach ( Collider2D col in cols )
		{
			SpriteRenderer spRenderer = col.gameObject.GetComponent< SpriteRenderer >();
			if ( spRenderer != null )
			{
				if ( notTarget != null && col.gameObject == notTarget )
				{
					continue;
				}
				
				// Colliders without a SpriteRenderer, or whose sorting layer is missing from
				// SORTING_LAYER_NAME_ORDER, are ignored.
				if ( !ConstantsSortingLayerName.SORTING_LAYER_NAME_ORDER.ContainsKey( spRenderer.sortingLayerName ) )
				{
					continue;
				}
				
				// A higher layer order wins first, then a higher sortingOrder; on a full tie the
				// collider found first is kept. Returns null when nothing qualifies.
				int curLayerOrder		= ConstantsSortingLayerName.SORTING_LAYER_NAME_ORDER[ spRenderer.sortingLayerName ];
				int curLayerDepth		= spRenderer.sortingOrder;
				
				// 比較する
				if ( curLayerOrder > layerOrder
				 || ( curLayerOrder == layerOrder && curLayerDepth > layerDepth ) )
				{
					layerOrder	= curLayerOrder;
					layerDepth	= curLayerDepth;
					retGO		= col.gameObject;
				}
			}
		}
	
		return retGO;
	}

    // エンコード
	public static string EncordBase64(string inputText)
	{
		return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(inputText));
	}

	// デコード
	public static string DecordBase64(string encodedText)
	{
		// Convert.FromBase64String throws FormatException on malformed input.
		return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(encodedText));
	}

	// アトラスのロード
	public static UIAtlas LoadResourceAtlas( string atlusName )
	{
		// Resources.Load returns null when no UIAtlas exists at this path.
		string atlusPath = "Sprites/Atlas/" + atlusName;
		return Resources.Load<UIAtlas>( atlusPath );
	}
}
