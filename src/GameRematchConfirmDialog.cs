/*
 * Shows a modal rematch confirmation: a dialog with a fixed message and two scaled buttons, cancel
 * and rematch. CreateObject makes the object, and Init builds the dialog and leaves it inactive.
 * Show and Hide are coroutines that fade the dialog and keep its buttons unclickable during the
 * fade. Click handlers are attached afterwards through SetOnRematch and SetOnCansel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class GameRematchConfirmDialog : MonoBehaviour {
	// ダイアログサイズ
	private const int DIALOG_WIDTH = 440;
	private const int DIALOG_HEIGHT = 320;
	/// <summary>
	/// Both buttons are drawn at 75% size, 110 units left and right of center and 110 below it.
	/// </summary>
	private const float BUTTON_SCALE = 0.75f;

	private static readonly Dictionary<CommonNGUILabel.ParamType, object> MSG_REMATCH_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>{
		{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Top },
		{ CommonNGUILabel.ParamType.POS, new Vector3(0, 100, 0) },
		{ CommonNGUILabel.ParamType.SIZE, 32 },
		{ CommonNGUILabel.ParamType.WIDTH, 400 },
		{ CommonNGUILabel.ParamType.HEIGHT, 150 },
		{ CommonNGUILabel.ParamType.COLOR, Color.white },
		{ CommonNGUILabel.ParamType.TEXT, "同じ部屋に再戦しますか？\n\n対戦者が既にいた場合は\n観戦者として入室します。" },
	};

	private static readonly Vector3 BUTTON_CANSEL_POS = new Vector3(-110, -110, 0);
	private static readonly Vector3 BUTTON_LEAVE_POS = new Vector3(110, -110, 0);

	// ダイアログ
	CommonNGUIDialog dialog;
	CommonNGUIButton cancelButton;	// キャンセルボタン
	CommonNGUIButton rematchButton;	// 再戦ボタン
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
		// Reuses the dialog's default label rather than creating a new one; its text is fixed in
		// MSG_REMATCH_PARAM.
		msgLabel.SetParam(MSG_REMATCH_PARAM);

		// キャンセルボタン
		cancelButton = CommonNGUIButton.CreateObject(this.gameObject);
		cancelButton.SetLabel(CommonNGUIButton.ImageIndex.CANCEL);
		cancelButton.SetSeType(SoundManager.SeType.CANCEL);
		cancelButton.transform.localPosition = BUTTON_CANSEL_POS;
		cancelButton.transform.localScale = Vector3.one * BUTTON_SCALE;
		dialog.AddButton("cancel", cancelButton);

		// 再戦ボタン
		rematchButton = CommonNGUIButton.CreateObject(this.gameObject);
		rematchButton.SetLabel(CommonNGUIButton.ImageIndex.SAISEN);
		rematchButton.SetSeType(SoundManager.SeType.SELECT);
		rematchButton.transform.localPosition = BUTTON_LEAVE_POS;
		rematchButton.transform.localScale = Vector3.one * BUTTON_SCALE;
		dialog.AddButton("rematch", rematchButton);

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
		// Run through StartCoroutine. It reactivates the object Init deactivated and waits for the
		// 0.3 s fade plus 0.1 s, so clicks open 0.4 s after the call.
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
		// The object is deactivated only after the 0.4 s wait, so the fade-out finishes first.
		dialog.SetClickActionEnableAll(false);
		float wiatTime = 0.3f;
		dialog.Hide(wiatTime);
		yield return new WaitForSeconds(wiatTime + 0.1f);
		this.gameObject.SetActive(false);
	}


	/**
	 *  再戦操作デリゲートセッター
	 */
	public void SetOnRematch(Action onAction){
		// The enabled state is read before setting the action and restored after it, so swapping
		// handlers does not change whether the button accepts clicks.
		bool actionEnable = rematchButton.GetClickActionEnable();
		rematchButton.SetClickAction(onAction);
		rematchButton.SetClickActionEnable(actionEnable);
	}

	/**
	 *  キャンセル操作デリゲートセッター
	 */
	public void SetOnCansel(Action onAction){
		bool actionEnable = cancelButton.GetClickActionEnable();
		cancelButton.SetClickAction(onAction);
		cancelButton.SetClickActionEnable(actionEnable);
	}

	public static GameRematchConfirmDialog CreateObject(GameObject parentObj){
		// Creates an empty object under parentObj with an identity local transform and adds the
		// component; Init still has to be called on it.
		GameObject obj = new GameObject("GameRematchConfirmDialog");
		
		// parentセット後、localの再セット
		obj.transform.parent = parentObj.transform;
		obj.transform.localEulerAngles = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		
		return obj.AddComponent<GameRematchConfirmDialog>();
	}
}
