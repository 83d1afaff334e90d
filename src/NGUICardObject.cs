/*
 * Shows a card face as an NGUI sprite, naming the sprite from month and index the same way
 * CardObject does; one public Init overload must run after creation, because SetSprite reads
 * cardInfo.
 */
using UnityEngine;

public class NGUICardObject : MonoBehaviour
{
	const string CARD_SP_NAME_BASE = "card";

	public UISprite		nguiSprite;
	
	private CardObject.CardInfo		cardInfo;
	
	private void Init( int depth, Vector3 pos, Vector3 scale )
	{
		nguiSprite.depth = depth;
		transform.localPosition = pos;
		transform.localScale = scale;
		
		// スプライト設定
		SetSprite();
	}
	
	void SetSprite()
	{
		nguiSprite.spriteName = CARD_SP_NAME_BASE + cardInfo.month.ToString() + cardInfo.monthIndex.ToString();
	}
	
	public void Init( CardObject.Month month, CardObject.MonthIndex monthIndex, int depth, Vector3 pos, Vector3 scale )
	{
		cardInfo = new CardObject.CardInfo( month, monthIndex );
		
		Init( depth, pos, scale );
	}
	
	public void Init( CardObject.CardInfo cardInfo, int depth, Vector3 pos, Vector3 scale )
	{
		// The info is copied, so later changes to the caller's CardInfo don't alter this card.
		this.cardInfo = cardInfo.Copy();
		
		Init( depth, pos, scale );
	}

	public static NGUICardObject CreateObject( GameObject parentObj )
	{
		string RESOURCE_PATH = "Prefabs/Game/NGUICardObject";
		GameObject obj = (GameObject)Instantiate( Resources.Load( RESOURCE_PATH ), Vector3.zero, parentObj.transform.localRotation );
		// The prefab's local position, rotation and scale are saved and restored around
		// reparenting, so they end up relative to the new parent.
		Vector3 pos = obj.transform.localPosition;
		Quaternion rot = obj.transform.localRotation;
		Vector3 scale = obj.transform.localScale;
		obj.transform.parent = parentObj.transform;
		obj.transform.localPosition = pos;
		obj.transform.localRotation = rot;
		obj.transform.localScale = scale;
		return obj.GetComponent<NGUICardObject>();
	}
}
