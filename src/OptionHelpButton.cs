/*
 * Help button for the option screen. Init stores the help page to show and hooks the sprite's
 * click, which plays the select sound and, unless the index is NONE, asks OptionController to open
 * that help dialog. CreateObject instantiates the prefab under a parent and keeps the prefab's
 * local transform.
 */
using UnityEngine;

/// <summary>
/// オプション画面のヘルプボタン.
/// </summary>
public class OptionHelpButton : MonoBehaviour
{
	public UISprite bgSp;	// ヘルプのラベル

	// 表示するヘルプ
	private Constants.HelpIndex helpIndex;

		

	// クリックアクション
	private void OnClickAction(GameObject go)
	{
		SoundManager.instance.PlaySe(SoundManager.SeType.SELECT);
		// NONE still plays the click sound but opens nothing.
		if(helpIndex == Constants.HelpIndex.NONE)
		{
			return;
		}
		OptionController.ShowOptionHelpDialog(helpIndex);
	}

	public void Init(Constants.HelpIndex helpIndex)
	{
		this.helpIndex = helpIndex;
		UIEventListener.Get(bgSp.gameObject).onClick = OnClickAction;
	}
	
	
	public void SetHitEnable(bool enabled) 
	{
		// Assumes the sprite carries a Collider; disabling it stops clicks from reaching the
		// button.
		bgSp.GetComponent<Collider>().enabled = enabled;
	}

	// ゲームオブジェクトをカプセル化したものをクラスから取得する処理
	public static OptionHelpButton CreateObject(GameObject parentObj)
	{
		string prebafPath = "Prefabs/Option/OptionHelpButton";
		// Setting transform.parent keeps the world pose and recomputes the local values, so the
		// prefab's local position, rotation and scale are saved here and restored after parenting.
		GameObject obj = (GameObject)Instantiate(Resources.Load(prebafPath), Vector3.zero, parentObj.transform.localRotation);
		// 自分の状態を保持
		Vector3 pos = obj.transform.localPosition;
		Quaternion rot = obj.transform.localRotation;
		Vector3 scl = obj.transform.localScale;
		// 親子付け
		obj.transform.parent = parentObj.transform;
		// 自分の状態をセット
		obj.transform.localPosition = pos;
		obj.transform.localRotation = rot;
		obj.transform.localScale = scl;
		
		return obj.GetComponent<OptionHelpButton>();
	}
}
