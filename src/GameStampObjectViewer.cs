/*
 * Owns the stamp pop-ups on screen. PushStamp creates each one, initialises it, gives it the
 * stored base depth and starts its animation. Update sweeps the list every TIME_CHECK_SPAN seconds
 * and destroys stamps that have finished. Init must be called to create the checker; until then
 * Update never sweeps.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameStampObjectViewer : MonoBehaviour {
	private const float TIME_CHECK_SPAN = 10.0f;

	private int	 baseDepth;

	private TimeChecker						timeChecker;
	private List<GameStampObject>			stampList = new List<GameStampObject>();

	//=================================================================================
	// Unity標準系.
	//=================================================================================
	private void Update() {
		// Because sweeps run every 10 s, a finished stamp can stay in the list for up to 10 s
		// after its endFlg is set.
		if(timeChecker != null && timeChecker.isTimeOver(true)) {
			DeleteCheck();
			timeChecker.Set(TIME_CHECK_SPAN);
		}
	}

	//=================================================================================
	// 処理.
	//=================================================================================
	private void DeleteCheck() {
		// Finished stamps are collected first and removed afterwards, since removing from
		// stampList while enumerating it would throw.
		List<GameStampObject> removeList = new List<GameStampObject>();
		foreach(GameStampObject s in stampList) {
			if(s.endFlg) {
				Destroy(s.gameObject);
				removeList.Add(s);
			}
		}

		foreach(GameStampObject obj in removeList) {
			stampList.Remove(obj);
		}
	}

	//=================================================================================
	// 公開関数.
	//=================================================================================
	/// <summary>
	/// 初期化処理.
	/// </summary>
	public void Init() {
		timeChecker = TimeChecker.CreateChecker(TIME_CHECK_SPAN);
	}
	/// <summary>
	/// 深度設定.
	/// </summary>
	public int SetDepth(int depth = 0) {
		// Only stores the value, so every stamp pushed later starts at the same depth. The input
		// is returned unchanged.
		baseDepth = depth;
		return depth;
	}
	public void PushStamp(Vector3 basePos, StampData.StampType stampType, GameStampObject.ViewType viewType) {
		GameStampObject obj = GameStampObject.CreateObject(this.gameObject);
		obj.Init(basePos, stampType, viewType);
		obj.SetDepth(baseDepth);
		obj.StartAnime();
		stampList.Add(obj);
	}
	public void DeleteAllStamp() {
		// Destroys every stamp whether or not it has finished.
		foreach(GameStampObject obj in stampList) {
			Destroy(obj.gameObject);
		}
		
		stampList.Clear();
	}
	/// <summary>
	/// ゲームオブジェクトの生成.
	/// </summary>
	public static GameStampObjectViewer CreateObject(GameObject parentObj) {
		GameObject obj = new GameObject("GameStampObjectViewer");
		
		Vector3 pos = obj.transform.localPosition;
		Quaternion rot = obj.transform.localRotation;
		Vector3 scale = obj.transform.localScale;
		
		obj.transform.parent = parentObj.transform;
		obj.transform.localPosition = pos;
		obj.transform.localRotation = rot;
		obj.transform.localScale = scale;
		obj.layer = parentObj.layer;
		
		return obj.AddComponent<GameStampObjectViewer>();
	}
}
