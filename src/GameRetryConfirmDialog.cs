/*
 * Shows a confirmation for buying a retry, built like the rematch dialog: a dialog with a message
 * label, a cancel button and a purchase button. The label gets its text only when SetWinChainNum
 * fills the win-streak count into MSG_FORMAT. Init builds the dialog and deactivates it. Show and
 * Hide fade it as coroutines, with clicks blocked meanwhile, and handlers are added through
 * SetOnRetry and SetOnCansel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class GameRetryConfirmDialog : MonoBehaviour {
	// ダイアログサイズ
	private const int DIALOG_WIDTH = 440;
	private const int DIALOG_HEIGHT = 320;
	/// <summary>
	/// {0} is the only placeholder; SetWinChainNum fills it in.
	/// </summary>
	private const string MSG_FORMAT = "リトライの購入\n\nリトライを購入することで、\n{0}連勝のまま退室します。";
	private const float BUTTON_SCALE = 0.75f;

	/// <summary>
	/// This parameter set has no TEXT entry; SetWinChainNum supplies the text.
	/// </summary>
	private static readonly Dictionary<CommonNGUILabel.ParamType, object> MSG_RETRY_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>{
		{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Top },
		{ CommonNGUILabel.ParamType.POS, new Vector3(0, 100, 0) },
		{ CommonNGUILabel.ParamType.SIZE, 32 },
		{ CommonNGUILabel.ParamType.WIDTH, 400 },
		{ CommonNGUILabel.ParamType.HEIGHT, 150 },
		{ CommonNGUILabel.ParamType.COLOR, Color.white },
	};

	private static readonly Vector3 BUTTON_CANSEL_POS = new Vector3(-110, -110, 0);
	private static readonly Vector3 BUTTON_LEAVE_POS = new Vector3(110, -110, 0);

	// ダイアログ
	CommonNGUIDialog dialog;
	CommonNGUIButton cancelButton;	// キャンセルボタン
	CommonNGUIButton retryButton;	// リトライボタン
	CommonNGUILabel msgLabel;

	/**
	 *  初期化
	 */
	public void Init(Action onCancel = null, Action onLeave = null){
		dialog = CommonNGUIDialog.CreateObject(this.gameObject);
		dialog.Init(true);

		dialog.SetSize(DIALOG_WIDTH, DIALOG_HEIGHT);

		// メッセージ
		msgLabel = dialog.GetLabel("CND_DEFAULT");
		msgLabel.SetParam(MSG_RETRY_PARAM);

		// キャンセルボタン
		cancelButton = CommonNGUIButton.CreateObject(this.gameObject);
		cancelButton.SetLabel(CommonNGUIButton.ImageIndex.CANCEL);
		cancelButton.SetSeType(SoundManager.SeType.CANCEL);
		cancelButton.transform.localPosition = BUTTON_CANSEL_POS;
		cancelButton.transform.localScale = Vector3.one * BUTTON_SCALE;
		dialog.AddButton("cancel", cancelButton);

		// リトライボタン
		retryButton = CommonNGUIButton.CreateObject(this.gameObject);
		// Shown with the purchase image and the select sound, to the right of cancel.
		retryButton.SetLabel(CommonNGUIButton.ImageIndex.KOUNYU);
		retryButton.SetSeType(SoundManager.SeType.SELECT);
		retryButton.transform.localPosition = BUTTON_LEAVE_POS;
		retryButton.transform.localScale = Vector3.one * BUTTON_SCALE;
		dialog.AddButton("retry", retryButton);

		// デプス切り替え
		SetDepth();

		// 初期状態ではHIDE
		this.gameObject.SetActive(false);
	}

	/**
	 *  デプス切り替え
	 */
	public int SetDepth(int depth = 0){
		depth = dialog.SetDepth(depth);
		return depth;
	}

	/**
	 *  オープン画面を表示
	 */
	public IEnumerator Show(){
		// Run through StartCoroutine; clicks open 0.4 s after the call, a 0.3 s fade plus a 0.1 s
		// margin.
		if(!this.gameObject.activeSelf){
			this.gameObject.SetActive(true);
		}

		dialog.SetClickActionEnableAll(false);
		float wiatTime = 0.3f;
		dialog.Show(wiatTime);
		yield return new WaitForSeconds(wiatTime + 0.1f);
		dialog.SetClickActionEnableAll(true);
	}

	
	/**
	 *  オープン画面を非表示
	 */
	public IEnumerator Hide(){
		// The object goes inactive only when the 0.4 s wait ends, after the fade.
		dialog.SetClickActionEnableAll(false);
		float wiatTime = 0.3f;
		dialog.Hide(wiatTime);
		yield return new WaitForSeconds(wiatTime + 0.1f);
		this.gameObject.SetActive(false);
	}

	/**
	 *  リトライ操作デリゲートセッター
	 */
	public void SetOnRetry(Action onAction){
		// Keeps the button's enabled state across the handler change, so setting a handler during
		// a fade does not open clicks early.
		bool actionEnable = retryButton.GetClickActionEnable();
		retryButton.SetClickAction(onAction);
		retryButton.SetClickActionEnable(actionEnable);
	}

	/**
	 *  キャンセル操作デリゲートセッター
	 */
	public void SetOnCansel(Action onAction){
		bool actionEnable = cancelButton.GetClickActionEnable();
		cancelButton.SetClickAction(onAction);
		cancelButton.SetClickActionEnable(actionEnable);
	}

	/**
	 *  連勝数セッター
	 */
	public void SetWinChainNum(int chainNum){
		// Call after Init, which sets msgLabel. For example, chainNum 5 replaces {0} with 5.
		msgLabel.SetParam(CommonNGUILabel.ParamType.TEXT, string.Format(MSG_FORMAT, chainNum));
	}

	public static GameRetryConfirmDialog CreateObject(GameObject parentObj){
		// Makes an empty object under parentObj with an identity local transform; call Init on the
		// returned component before Show.
		GameObject obj = new GameObject("GameRetryConfirmDialog");
		
		// parentセット後、localの再セット
		obj.transform.parent = parentObj.transform;
		obj.transform.localEulerAngles = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		
		return obj.AddComponent<GameRetryConfirmDialog>();
	}
}
