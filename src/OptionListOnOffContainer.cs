/*
 * Builds an option row with an ON button and an OFF button that act as a two-way switch. _Init
 * creates both buttons and wires their clicks. A click first updates the flag through SetFlg and
 * then calls the matching delegate, if one was supplied through _SetParam. SetFlg always enables
 * only the button for the opposite state, so the current state cannot be pressed again. _Init must
 * run before SetFlg, SetOn or SetOff, because SetFlg uses both buttons without null checks.
 */
using UnityEngine;
using System.Collections.Generic;

// オプションリストON/OFF切り替えコンテナ
public class OptionListOnOffContainer : OptionListBaseContainer {

	//====================================================================================================
	// サブクラス・デリゲート
	//====================================================================================================
	
	//----------------------------------------
	// 設定値変更後イベント
	//----------------------------------------
	public delegate void DelegateOnClickOn(OptionListBaseContainer container);
	/// <summary>
	/// Both delegate types have the same signature but are distinct types. The value stored under
	/// each ParamKey must be of the matching type, or the cast in _SetParam throws
	/// InvalidCastException.
	/// </summary>
	public delegate void DelegateOnClickOff(OptionListBaseContainer container);
	
	//====================================================================================================
	// サブクラス
	//====================================================================================================
	
	//----------------------------------------
	// パラメータキー
	//	メンバにすると切り離しが大変になるので注意
	//----------------------------------------
	public enum ParamKey
	{
		/// <summary>
		/// The keys are boxed into a Dictionary&lt;object, object&gt;, so a lookup matches only
		/// when the same enum type is used. A plain int 0 key would not match DELEGATE_ON.
		/// </summary>
		DELEGATE_ON = 0,
		DELEGATE_OFF,
	};
	
	//====================================================================================================
	// メンバ変数
	//====================================================================================================

	// ON
	private CommonNGUIButton onClickButton = null;
	// OFF
	private CommonNGUIButton offClickButton = null;

	// ON/OFFフラグ
	private bool onFlg = true;

	// ON押下デリゲート
	private DelegateOnClickOn ocClickOn = null;
	// OFF押下デリゲート
	private DelegateOnClickOff ocClickOff = null;
	
	//====================================================================================================
	// メソッド
	//====================================================================================================


	//----------------------------------------
	// ON押下
	//----------------------------------------
	private void OnClickOnButton() {

		// The state changes before the delegate runs, so the callback already sees isOnFlg()
		// return true.
		this.SetOn();
		
		// The delegate is optional and stays null when _SetParam received no DELEGATE_ON key.
		if(this.ocClickOn != null) {
			this.ocClickOn(this);
		}
	}

	//----------------------------------------
	// OFF押下
	//----------------------------------------
	private void OnClickOffButton() {

		this.SetOff();
		
		if(this.ocClickOff != null) {
			this.ocClickOff(this);
		}
	}

	//----------------------------------------
	// 初期化
	//----------------------------------------
	protected override void _Init() {
	
		// ON
		this.onClickButton = CommonNGUIButton.CreateObject(this.gameObject);
		this.onClickButton.SetLabel(CommonNGUIButton.ImageIndex.ON);
		// ON sits at local x=80 and OFF at x=220, both at half scale.
		this.onClickButton.transform.localPosition = Vector3.right * 80f;
		this.onClickButton.transform.localScale = Vector3.one * 0.5f;
		this.onClickButton.SetDepth(1);
		this.onClickButton.ReverseButtonImage();
		this.onClickButton.SetClickAction(()=>{
				this.OnClickOnButton();
		});
		// SEタイプの設定
		this.onClickButton.SetSeType(SoundManager.SeType.CANCEL);
		
		// OFF
		this.offClickButton = CommonNGUIButton.CreateObject(this.gameObject);
		this.offClickButton.SetLabel(CommonNGUIButton.ImageIndex.OFF);
		this.offClickButton.transform.localPosition = Vector3.right * 220f;
		this.offClickButton.transform.localScale = Vector3.one * 0.5f;
		this.offClickButton.SetDepth(1);
		this.offClickButton.ReverseButtonImage();
		this.offClickButton.SetClickAction(()=>{
				this.OnClickOffButton();
		});
		// SEタイプの設定
		this.offClickButton.SetSeType(SoundManager.SeType.CANCEL);

		// Applies the initial flag. With the default true, ON is disabled and OFF is enabled.
		this.SetFlg(this.onFlg);
	}
	
	//----------------------------------------
	// パラメータのセット
	//----------------------------------------
	protected override void _SetParam(Dictionary<object, object> dicParam) {
		
		// ON押下デリゲートのセット
		if(dicParam.ContainsKey(ParamKey.DELEGATE_ON)) {
			// Each _SetParam call replaces both delegates, so leaving a key out clears any handler
			// set before. A key present with a null value also gives null.
			this.ocClickOn = (DelegateOnClickOn)dicParam[ParamKey.DELEGATE_ON];
		} else {
			this.ocClickOn = null;
		}
		
		// OFF押下デリゲートのセット
		if(dicParam.ContainsKey(ParamKey.DELEGATE_OFF)) {
			this.ocClickOff = (DelegateOnClickOff)dicParam[ParamKey.DELEGATE_OFF];
		} else {
			this.ocClickOff = null;
		}
	}

	//----------------------------------------
	// タッチを禁止する
	//----------------------------------------
	protected override void _SetHitEnable(bool enabled) {
		// Re-enabling works out each button from onFlg instead of simply turning it on, so the
		// selected side stays unpressable. With onFlg true, ON is disabled and OFF is enabled.
		if(enabled) {
			if(this.onClickButton != null) {
				this.onClickButton.SetClickActionEnableWithViewUpdate(!this.onFlg);
			}
			if(this.offClickButton != null) {
				this.offClickButton.SetClickActionEnableWithViewUpdate(this.onFlg);
			}
		} else {
			// Disabling switches off both buttons whatever the current flag is.
			if(this.onClickButton != null) {
				this.onClickButton.SetClickActionEnable(false);
			}
			if(this.offClickButton != null) {
				this.offClickButton.SetClickActionEnable(false);
			}
		}
	}
	
	//====================================================================================================
	// メソッド
	//====================================================================================================

	//----------------------------------------
	// ON/OFFフラグのセット
	//----------------------------------------
	public void SetFlg(bool flg) {
		// There are no null checks here, so calling this before _Init creates the buttons throws
		// NullReferenceException. With flg false, ON becomes enabled and OFF disabled.
		this.onFlg = flg;
		
		// スイッチの状態更新
		this.onClickButton.SetClickActionEnableWithViewUpdate(!this.onFlg);
		this.offClickButton.SetClickActionEnableWithViewUpdate(this.onFlg);
	}
	
	//----------------------------------------
	// 外からONにする処理
	//----------------------------------------
	public void SetOn() {

		// Calling SetOn from outside does not invoke the ON delegate; only a button click does.
		this.SetFlg(true);
	}
	
	//----------------------------------------
	// 外からOFFにする処理
	//----------------------------------------
	public void SetOff() {
		
		this.SetFlg(false);
	}

	// ON/OFF状態を返す
	public bool isOnFlg(){
		return this.onFlg;
	}
	
	//====================================================================================================
	// staticメソッド
	//====================================================================================================

	//----------------------------------------
	// 生成
	//----------------------------------------
    public static OptionListOnOffContainer CreateObject(UnityEngine.GameObject parentObj) {
		// プレハブ生成
		string prefabName = "Prefabs/Option/Container/OptionListOnOffContainer";
		// Loads the prefab from Resources and instantiates it at the origin with the parent's
		// local rotation.
		GameObject obj = (GameObject)GameObject.Instantiate(UnityEngine.Resources.Load(prefabName), Vector3.zero, parentObj.transform.localRotation);
		// パラメータ保存
		Vector3 tmpPos = obj.transform.localPosition;
		// The local values are saved because assigning transform.parent keeps the world transform,
		// which changes the local values. Restoring them makes the prefab's own local values apply
		// relative to the parent.
		Quaternion tmpRotation = obj.transform.localRotation;
		Vector3 tmpScale = obj.transform.localScale;
		// 親子関係の適用
		obj.transform.parent = parentObj.transform;
		// パラメータ復元
		obj.transform.localPosition = tmpPos;
		obj.transform.localRotation = tmpRotation;
		obj.transform.localScale = tmpScale;

		// Returns null if the prefab has no OptionListOnOffContainer component.
		return obj.GetComponent<OptionListOnOffContainer>();
	}
}
