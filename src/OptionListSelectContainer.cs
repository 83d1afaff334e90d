/*
 * Shows one string from a list between a left arrow and a right arrow, and steps through the list
 * when the arrows are clicked. _Init creates one arrow per ArrowType value plus a centered label.
 * _SetParam supplies the list, the wrap flag, an index getter and a change callback, applying them
 * in that fixed key order. OnClickArrow moves the index, wrapping only when repeatFlg is set.
 * SetSelectIndex then clamps the index, hides and disables an end arrow when not wrapping, and
 * writes the label text. selectList must hold at least one item before SetSelectIndex runs.
 */
using UnityEngine;
using System.Collections.Generic;

// オプションリスト選択コンテナ
public class OptionListSelectContainer : OptionListBaseContainer {

	//====================================================================================================
	// サブクラス・デリゲート
	//====================================================================================================
	
	//----------------------------------------
	// 設定値変更後イベント
	//----------------------------------------
	public delegate void DelegateOnChangeSelect(OptionListBaseContainer container, int selectIndex);
	// 選択中の値を設定するデリゲート
	public delegate int DelegeteSetSelectIndex();
		
	//====================================================================================================
	// サブクラス
	//====================================================================================================

	//----------------------------------------
	// 矢印の座標
	//	減算：左
	//	加算：右
	//----------------------------------------
	private static readonly Dictionary<CommonNGUIArrowObject.ArrowType, Vector3> ARROW_POS = new Dictionary<CommonNGUIArrowObject.ArrowType, Vector3>(){
		{CommonNGUIArrowObject.ArrowType.LEFT, new Vector3(40f, 0f, 0f)},
		{CommonNGUIArrowObject.ArrowType.RIGHT, new Vector3(260f, 0f, 0f)},
	};
	//----------------------------------------
	// 矢印の拡大率
	//----------------------------------------
	private const float ARROW_SCALE = 0.6f;
	
	//----------------------------------------
	// パラメータキー
	//	メンバにすると切り離しが大変になるので注意
	//----------------------------------------
	public enum ParamKey
	{
		// 選択リスト
		SELECT_LIST = 0,
		// リストリピートフラグ
		LIST_REPEAT_FLG,
		// 選択インデックス
		SELECT_INDEX,
		// セレクト変更後デリゲート
		DELEGATE_CHANGE_SELECT,
	};
	
	//====================================================================================================
	// メンバ変数
	//====================================================================================================

	// 選択項目ラベル	
	private CommonNGUILabel selectLabel = null;

	// 選択矢印辞書
	private Dictionary<CommonNGUIArrowObject.ArrowType, CommonNGUIArrowObject> dicArrow = new Dictionary<CommonNGUIArrowObject.ArrowType, CommonNGUIArrowObject>();

	//選択ラベルParam
	private Dictionary<CommonNGUILabel.ParamType, object> SELECT_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>(){
		{CommonNGUILabel.ParamType.PIVOT,		UIWidget.Pivot.Center},
		{CommonNGUILabel.ParamType.POS,			new Vector3(150f, 0f, 0f)},
		{CommonNGUILabel.ParamType.COLOR,		Color.white},
		{CommonNGUILabel.ParamType.SIZE,		40},
		{CommonNGUILabel.ParamType.WIDTH,		160}, 
		{CommonNGUILabel.ParamType.HEIGHT,		45},
	};
	
	// 選択リスト
	private List<string> selectList = null;
	// リピートフラグ
	private bool repeatFlg = false;
	// 選択デリゲート
	private DelegateOnChangeSelect onSelect = null;
	// 選択インデックス
	private int selectIndex = 0;

	//----------------------------------------
	// 矢印押下
	//----------------------------------------
	private void OnClickArrow(CommonNGUIArrowObject.ArrowType arrowType) {

		// Only LEFT and RIGHT move the index; any other ArrowType value leaves it unchanged.
		switch(arrowType) {
			case CommonNGUIArrowObject.ArrowType.LEFT: {
				if(this.selectIndex == 0) {
					// Wrapping from the first index adds Count-1. For a 3-item list, 0 becomes 2.
					// Without repeatFlg the index stays at 0.
					this.selectIndex = this.repeatFlg ? (this.selectIndex + (this.selectList.Count - 1)) : this.selectIndex;
				} else {
					this.selectIndex--;
				}
			}	break;

			case CommonNGUIArrowObject.ArrowType.RIGHT: {
				if(this.selectIndex == (this.selectList.Count - 1)) {
					// At the last index, wrapping returns to 0; otherwise the index stays put.
					this.selectIndex = this.repeatFlg ? 0 : this.selectIndex;
				} else {
					this.selectIndex++;
				}
			}	break;
		}

		// The index was changed directly, so this call clamps it and refreshes the arrows and the
		// label to match.
		this.SetSelectIndex(this.selectIndex);

		// 変更イベント
		if(this.onSelect != null) {
			// The callback fires on every arrow click; this method does not check whether the
			// index actually changed.
			this.onSelect(this, this.selectIndex);
		}
	}

	//====================================================================================================
	// メソッド
	//====================================================================================================

	
	//----------------------------------------
	// 初期化
	//----------------------------------------
	protected override void _Init() {

		// 背景画像深度
		int tmpDepth = 0;
		// The background takes depth 0, and the counter then moves to 1, so each later widget
		// stacks above it.
		this.bgSp.depth = tmpDepth++;
		
		//========== 生成 ==========
		
		// 矢印
		foreach(CommonNGUIArrowObject.ArrowType _val in System.Enum.GetValues(typeof(CommonNGUIArrowObject.ArrowType))) {
			// One arrow is created per enum value. The ARROW_POS lookup below throws
			// KeyNotFoundException for any ArrowType value other than LEFT or RIGHT.
			var tmpArrowObj = CommonNGUIArrowObject.CreateObject(this.gameObject);
			tmpArrowObj.Init(_val, (tmpArrowType)=>{
				this.OnClickArrow(tmpArrowType);
			});
			tmpArrowObj.transform.localScale = Vector3.one * OptionListSelectContainer.ARROW_SCALE;
			tmpArrowObj.transform.localPosition = OptionListSelectContainer.ARROW_POS[_val];
			// 初期設定
			tmpArrowObj.Show();
			// The value SetDepth returns becomes the running depth counter, so the label created
			// after the loop lands above every arrow.
			tmpDepth = tmpArrowObj.SetDepth(tmpDepth);
			//------------------------------
			// 辞書に保存
			//------------------------------
			this.dicArrow.Add(_val, tmpArrowObj);
		}

		// 選択項目ラベル
		this.selectLabel = CommonNGUILabel.CreateObject(this.gameObject);
		// The shared parameters center the 160-wide label at x=150, between the arrows at x=40 and
		// x=260.
		this.selectLabel.SetParam(this.SELECT_LABEL_PARAM);
		this.selectLabel.SetParam(CommonNGUILabel.ParamType.DEPTH, tmpDepth++);
	}
	
	//----------------------------------------
	// パラメータのセット
	//----------------------------------------
	protected override void _SetParam(Dictionary<object, object> dicParam) {
		
		// 選択リストパラメータのセット
		if(dicParam.ContainsKey(ParamKey.SELECT_LIST)) {
			// The cast keeps the caller's list object itself, so later changes the caller makes to
			// it show up here. The current index is then re-clamped against the new list.
			this.selectList = (List<string>)dicParam[ParamKey.SELECT_LIST];
			this.SetSelectIndex(this.selectIndex);
		}
		
		// リストリピートフラグ設定
		if(dicParam.ContainsKey(ParamKey.LIST_REPEAT_FLG)) {
			// If the flag arrives without a list ever having been set, SetSelectIndex reads Count
			// on a null list and throws. A list in the same call avoids this, because SELECT_LIST
			// is handled first.
			this.repeatFlg = (bool)dicParam[ParamKey.LIST_REPEAT_FLG];
			this.SetSelectIndex(this.selectIndex);
		}
		
		// 選択インデックス設定処理があるなら設定する
		if(dicParam.ContainsKey(ParamKey.SELECT_INDEX)) {
			// 選択インデックス設定デリゲート
			var tmpSetIndexFunc = (DelegeteSetSelectIndex)dicParam[ParamKey.SELECT_INDEX];
			// 選択インデックスが用意されているなら設定する
			if(tmpSetIndexFunc != null) {
				// The getter is called once, here. Its result can be out of range and is clamped
				// by SetSelectIndex, so a return of 9 on a 3-item list shows index 2.
				this.selectIndex = tmpSetIndexFunc();
				this.SetSelectIndex(this.selectIndex);
			}
		}
		
		// 変更後デリゲートのセット
		if(dicParam.ContainsKey(ParamKey.DELEGATE_CHANGE_SELECT)) {
			// Unlike the ON/OFF container, an absent key leaves the earlier callback in place.
			this.onSelect = (DelegateOnChangeSelect)dicParam[ParamKey.DELEGATE_CHANGE_SELECT];
		}		
	}		

	//----------------------------------------
	// タッチを禁止する
	//----------------------------------------
	protected override void _SetHitEnable(bool enabled) {

		foreach(var _val in this.dicArrow.Values) {
			// Enabling turns on every arrow, including an end arrow that SetSelectIndex had
			// disabled. The next SetSelectIndex call puts the end state back.
			_val.SetClickHitEnable(enabled);
		}
	}
	
	//----------------------------------------
	// 選択中のインデックスを数値で指定して文字列・状態を設定
	// selectIndex:選択中のインデックス
	//----------------------------------------
	public void SetSelectIndex(int selectIndex) {

		// 値をチェック
		if(selectIndex < 0) {
			// Clamps into range: on a 3-item list, -1 becomes 0 and 5 becomes 2. An empty list
			// gives -1 here, and the label lookup below then throws ArgumentOutOfRangeException.
			selectIndex = 0;
		} else if(selectIndex >= this.selectList.Count) {
			selectIndex = this.selectList.Count - 1;
		}
		// 選択中のインデックスを設定
		this.selectIndex = selectIndex;
		// リピートフラグが立っていないなら端の表示を消す
		if(this.repeatFlg == false) {
			// Index 0 is checked before the last index. So for a one-item list, the right arrow
			// stays visible and clickable even though it cannot move anywhere.
			if(selectIndex == 0) {
				// 前後の値をチェック
				this.dicArrow[CommonNGUIArrowObject.ArrowType.LEFT].SetAlpha(0f);
				this.dicArrow[CommonNGUIArrowObject.ArrowType.RIGHT].SetAlpha(1f);
				// 操作の有効・無効を設定
				this.dicArrow[CommonNGUIArrowObject.ArrowType.LEFT].SetClickHitEnable(false);
				this.dicArrow[CommonNGUIArrowObject.ArrowType.RIGHT].SetClickHitEnable(true);

			} else if(selectIndex == (this.selectList.Count - 1)) {
				// 前後の値をチェック
				this.dicArrow[CommonNGUIArrowObject.ArrowType.LEFT].SetAlpha(1f);
				// At the last index, only the right arrow is hidden with alpha 0 and made
				// unclickable.
				this.dicArrow[CommonNGUIArrowObject.ArrowType.RIGHT].SetAlpha(0f);
				// 操作の有効・無効を設定
				this.dicArrow[CommonNGUIArrowObject.ArrowType.LEFT].SetClickHitEnable(true);
				this.dicArrow[CommonNGUIArrowObject.ArrowType.RIGHT].SetClickHitEnable(false);
				
			} else {
				// 端でないなら表示を元に戻す
				this.dicArrow[CommonNGUIArrowObject.ArrowType.LEFT].SetAlpha(1f);
				this.dicArrow[CommonNGUIArrowObject.ArrowType.RIGHT].SetAlpha(1f);
				// 操作を有効に
				this.dicArrow[CommonNGUIArrowObject.ArrowType.LEFT].SetClickHitEnable(true);
				this.dicArrow[CommonNGUIArrowObject.ArrowType.RIGHT].SetClickHitEnable(true);
			}
		// フラグが立っているなら表示を元に戻す
		} else {
			// ループフラグが立っているなら表示を元に戻す
			this.dicArrow[CommonNGUIArrowObject.ArrowType.LEFT].SetAlpha(1f);
			// When wrapping, both arrows are always shown and clickable, since every index has a
			// neighbor on each side.
			this.dicArrow[CommonNGUIArrowObject.ArrowType.RIGHT].SetAlpha(1f);
			// 操作を有効に
			this.dicArrow[CommonNGUIArrowObject.ArrowType.LEFT].SetClickHitEnable(true);
			this.dicArrow[CommonNGUIArrowObject.ArrowType.RIGHT].SetClickHitEnable(true);
		}
		// ラベル設定
		this.selectLabel.SetParam(CommonNGUILabel.ParamType.TEXT, this.selectList[selectIndex]);
	}
	
	//====================================================================================================
	// staticメソッド
	//====================================================================================================
	
	//----------------------------------------
	// 生成
	//----------------------------------------
	public static OptionListSelectContainer CreateObject(UnityEngine.GameObject parentObj) {
		// プレハブ生成
		string prefabName = "Prefabs/Option/Container/OptionListSelectContainer";
		// Same creation path as the ON/OFF container: it loads the prefab and instantiates it at
		// the origin with the parent's local rotation.
		GameObject obj = (GameObject)GameObject.Instantiate(UnityEngine.Resources.Load(prefabName), Vector3.zero, parentObj.transform.localRotation);
		// パラメータ保存
		Vector3 tmpPos = obj.transform.localPosition;
		Quaternion tmpRotation = obj.transform.localRotation;
		// The local values are saved before reparenting because setting transform.parent keeps the
		// world transform. Restoring them applies the prefab's own local values under the new
		// parent.
		Vector3 tmpScale = obj.transform.localScale;
		// 親子関係の適用
		obj.transform.parent = parentObj.transform;
		// パラメータ復元
		obj.transform.localPosition = tmpPos;
		obj.transform.localRotation = tmpRotation;
		obj.transform.localScale = tmpScale;

		// Returns null if the prefab has no OptionListSelectContainer component.
		return obj.GetComponent<OptionListSelectContainer>();
	}
}
