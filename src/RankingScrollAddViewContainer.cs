/*
 * Runs the "show more" entry at the end of a ranking scroll list: clicking its button sprite plays
 * a select sound and calls the action given to Init, and dragging on it scrolls the list it is
 * attached to. CreateObject builds it from a prefab under a parent, and Init must then be called
 * to connect it.
 */
using UnityEngine;
using System;

public class RankingScrollAddViewContainer : MonoBehaviour
{
	[SerializeField] private UISprite buttonSp = null;
	[SerializeField] private UISprite textSp = null;

	//自身がクリックされた時のアクション
	private System.Action onAddView = null;
	
	/// <summary>
	/// Does nothing, not even the sound, when no action was given.
	/// </summary>
	private void OnAddView(GameObject go)
	{
		if(this.onAddView != null)
		{
			SoundManager.instance.PlaySe(SoundManager.SeType.SELECT, 1.0f);
			this.onAddView();
		}
	}
	
	public void Init(UIScrollView uiScrollView,
	                 System.Action onAddView)
	{
		this.onAddView = onAddView;
		base.gameObject.name = int.MaxValue.ToString();

		UIDragScrollView uiDragScrollView = base.gameObject.GetComponent<UIDragScrollView>();
		uiDragScrollView.scrollView = uiScrollView;
		
		UIEventListener.Get(this.buttonSp.gameObject).onClick = this.OnAddView;
		
		this.SetDepth();
	}
	
	public void DestroyObj()
	{
		Destroy(this.gameObject);
	}

	/// <summary>
	/// Gives the button and the text consecutive depths starting at the given value and returns the
	/// next free depth; for example, 0 gives button 0, text 1, and returns 2.
	/// </summary>
	public int SetDepth(int depth = 0)
	{
		this.buttonSp.depth = depth++;
		this.textSp.depth = depth++;

		return depth;
	}
	
	public void SetClickActionEnable(bool enabled)
	{
		this.buttonSp.gameObject.GetComponent<Collider>().enabled = enabled;
	}
	
	//オブジェクトの生成
	public static RankingScrollAddViewContainer CreateObject(GameObject parentObj)
	{
		string path= "Prefabs/Ranking/RankingScrollAddViewContainer";
		GameObject prefabObj = (GameObject)Instantiate(Resources.Load(path) , Vector3.zero , parentObj.transform.localRotation);
		
		// Setting transform.parent keeps the world transform, so the prefab's local values are
		// saved first and restored after parenting.
		Vector3 pos = prefabObj.transform.localPosition;
		Quaternion qua = prefabObj.transform.localRotation;
		Vector3 scl = prefabObj.transform.localScale;
		
		prefabObj.transform.parent = parentObj.transform;
		prefabObj.transform.localPosition = pos;
		prefabObj.transform.localRotation = qua;
		prefabObj.transform.localScale = scl;
		return prefabObj.GetComponent<RankingScrollAddViewContainer>();
	}
}
