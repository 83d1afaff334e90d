/*
 * Sizes an orthographic camera so that one world unit is one design pixel. Each frame it hands the
 * object under the pointer, through that object's MyEventListener (or null when nothing is hit),
 * to one shared ListnerProcessor. SetClipHeight can later narrow the view to a centered band.
 */
using UnityEngine;

public class CommonCamera : MonoBehaviour{
	public bool fixWidthFlg;
	public float manualWidth = 640;
	public float manualHeight = 960;

	public bool hitCheckFlg = true;

	MyEventListener.ListnerProcessor myeventlistnerProcesser = new MyEventListener.ListnerProcessor();

	private const float spriteBaseSize = 1f;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		var windowRate = (float)Screen.height/(float)Screen.width;
		if (fixWidthFlg) {
			manualHeight = manualWidth*windowRate; // 遊び部分設定
		} else {
			// Example: a 1536x2048 screen gives a rate of 1.333, so the width becomes 960 × 0.75 =
			// 720 and the height stays 960.
			if (windowRate < 1.5f) {
				// 1.5f未満なら高さ基準で幅を設定
				windowRate = (float)Screen.width/(float)Screen.height;
				manualWidth = manualHeight*windowRate; // 遊び部分設定
			} else {
				manualHeight = manualWidth*windowRate; // 遊び部分設定
			}
		}
		
		GetComponent<Camera>().orthographicSize = manualHeight / spriteBaseSize / 2f;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update(){
		if (hitCheckFlg) {

			Vector2 tapPoint = GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);

			GameObject hitObj = HanafudaUtil.GetHitObject(tapPoint, null);
			if (hitObj != null) {
				MyEventListener myevent = hitObj.GetComponent<MyEventListener>();
				myeventlistnerProcesser.Process(myevent, tapPoint);
			} else {
				myeventlistnerProcesser.Process(null, tapPoint);
			}
		}
	}

	// 外部からクリップの矩形を設定する
	public void SetClipHeight(float height){
		// The viewport and the orthographic size shrink by the same rate, so the scale stays the
		// same. A height of 480 out of 960 gives a rect with y 0.25 and height 0.5, and a size of
		// 240.
		float clipRate = height / manualHeight;
		GetComponent<Camera>().rect = new Rect (0f, (1f-clipRate) / 2f, 1f, clipRate);
		GetComponent<Camera>().orthographicSize = manualHeight / spriteBaseSize / 2f * clipRate;
	}
}
