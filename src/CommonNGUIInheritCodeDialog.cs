/*
 * Creates an empty GameObject under a parent, copies the parent's layer and adds this component to
 * it. As written, Init does nothing, SetDepth returns the given depth and Show and Hide each wait
 * one frame.
 */
using UnityEngine;
using System.Collections;

public class CommonNGUIInheritCodeDialog : MonoBehaviour {

	/// <summary>CommonNGUIダイアログ幅.</summary>
	private const int DIALOG_WIDTH = 600;

	/// <summary>CommonNGUIダイアログ高さ.</summary>
	private const int DIALOG_HEIGHT = 480;
	
	/// <summary>CommonNGUIダイアログ.</summary>
	private CommonNGUIDialog dialog;

	/// <summary>メッセージラベル.</summary>
	private CommonNGUILabel msgLabel;

	/// <summary>閉じるボタン.</summary>
	private CommonNGUIButton closeButton;

	/// <summary>初期化.</summary>
	public void Init() {
	}
	/// <summary>深度設定.</summary>
	/// <param name="depth">Depth.</param>
	public int SetDepth(int depth=0) {
		// Returns the depth it was given, so chained depth assignment continues from the same
		// value.
		return depth;
	}
	
	/// <summary>表示.</summary>
	public IEnumerator Show(float tme=0.3f) {
		// Yields a single frame, so a caller waiting on this coroutine resumes on the next frame.
		yield return null;
	}
	
	/// <summary>非表示.</summary>
	/// <param name="tme">Tme.</param>
	public IEnumerator Hide(float tme=0.3f) {
		yield return null;
	}
	
	/// <summary>オブジェクト生成.</summary>
	/// <returns>The object.</returns>
	/// <param name="parentObj">親オブジェクト</param>
	public static CommonNGUIInheritCodeDialog CreateObject(GameObject parentObj) {
		// A new GameObject starts with zero position, identity rotation and unit scale; these are
		// restored after parenting so the local pose stays default.
		GameObject obj = new GameObject("CommonNGUIInheritCodeDialog");
		Vector3 localPos = obj.transform.localPosition;
		Quaternion localRot = obj.transform.localRotation;
		Vector3 localScale = obj.transform.localScale;
		
		obj.transform.parent = parentObj.transform;
		obj.transform.localPosition = localPos;
		obj.transform.localRotation = localRot;
		obj.transform.localScale = localScale;
		// The new object takes the parent's layer, so it sits on the same layer as its parent.
		obj.layer = parentObj.layer;
		
		return obj.AddComponent<CommonNGUIInheritCodeDialog>();
	}
}
