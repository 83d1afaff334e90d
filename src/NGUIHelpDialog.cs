/*
 * Builds a modal help panel on a shared dialog base: a title, a multi-line message and one confirm
 * button, each added to the dialog by key. The object is created inactive by default; Init builds
 * the parts, SetData fills in the text, and Show activates the object before starting the dialog's
 * show animation. Depth and visibility go through the dialog, which receives the labels and button
 * via AddLabel and AddButton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NGUIHelpDialog : MonoBehaviour
{
	// ----------------------------------------
	// 定数・パラメータ定義
	// 背景の横幅
	private const int BG_WIDTH = 600;
	// 背景の縦幅
	private const int BG_HEIGHT = 780;
	// タイトルのパラメータ定義
	private static readonly Dictionary<CommonNGUILabel.ParamType, object> TITLE_LABEL_PARAMS = new Dictionary<CommonNGUILabel.ParamType, object> {
		{CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Center},
		{CommonNGUILabel.ParamType.POS, new Vector3(0f, 340f, 0f)},
		{CommonNGUILabel.ParamType.COLOR, Color.yellow},
		{CommonNGUILabel.ParamType.SIZE, 42},
		{CommonNGUILabel.ParamType.WIDTH, 540},
		{CommonNGUILabel.ParamType.HEIGHT, 50},
	};
	// テキストのパラメータ定義
	private static readonly Dictionary<CommonNGUILabel.ParamType, object> MESSAGE_LABEL_PARAMS = new Dictionary<CommonNGUILabel.ParamType, object> {
		{CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.TopLeft},
		{CommonNGUILabel.ParamType.POS, new Vector3(-260f, 290f, 0f)},
		{CommonNGUILabel.ParamType.COLOR, Color.white},
		{CommonNGUILabel.ParamType.SIZE, 32},
		{CommonNGUILabel.ParamType.WIDTH, 520},
		{CommonNGUILabel.ParamType.HEIGHT, 570},
	};

	// ----------------------------------------
	// パラメータ定義
	// 確定ボタンの座標
	private static readonly Vector3 CONFIRM_BUTTON_POS = new Vector3(0f, -330f, 0f);

	// ----------------------------------------
	// メンバ変数
	// 背景スプライト
	private CommonNGUIDialog dialog;
	// タイトルラベル
	private CommonNGUILabel titleLabel;
	// テキストラベル
	private CommonNGUILabel messageLabel;
	// 確定ボタン
	private CommonNGUIButton confirmButton;

	// ----------------------------------------
	// publicメソッド

	// 初期化
	public void Init(Action onConfirm)
	{
		// 背景スプライト
		this.dialog = CommonNGUIDialog.CreateObject(this.gameObject);
		this.dialog.Init(false, 0.8f);
		this.dialog.SetSize(BG_WIDTH, BG_HEIGHT, false);

		// タイトルラベル
		this.titleLabel = CommonNGUILabel.CreateObject(this.gameObject);
		this.titleLabel.SetParam(TITLE_LABEL_PARAMS);
		// Each part is added to the dialog by key; SetDepth, Show and Hide here call only the
		// dialog, never the labels or button directly.
		this.dialog.AddLabel("title", this.titleLabel);

		// テキストラベル
		this.messageLabel = CommonNGUILabel.CreateObject(this.gameObject);
		this.messageLabel.SetParam(MESSAGE_LABEL_PARAMS);
		this.dialog.AddLabel("message", this.messageLabel);

		// 確定ボタン
		this.confirmButton = CommonNGUIButton.CreateObject(this.gameObject);
		this.confirmButton.SetLabel(CommonNGUIButton.ImageIndex.KAKUNIN);
		this.confirmButton.transform.localPosition = CONFIRM_BUTTON_POS;
		// onConfirm goes straight to the button; this class neither wraps it nor hides the dialog
		// itself, so the caller decides what confirming does.
		this.confirmButton.SetClickAction(onConfirm);
		this.confirmButton.SetSeType(SoundManager.SeType.SELECT);
		this.dialog.AddButton("confirm", this.confirmButton);

		// 深度
		this.SetDepth();
	}

	// クリック可否の設定
	public void SetClickActionEnable(bool enable)
	{
		// Only the confirm button is toggled, since it is the one control this dialog adds.
		this.confirmButton.SetClickActionEnable(enable);
	}

	// 深度の設定
	public int SetDepth(int depth = 0)
	{
		depth = this.dialog.SetDepth(depth);
		return depth;
	}

	// ヘルプ情報の登録
	public void SetData(Constants.HelpIndex helpIndex)
	{
		// The empty defaults mean an index missing from either table gives a blank title or
		// message instead of throwing; each table is checked on its own.
		string title = string.Empty;
		string message = string.Empty;

		// titleを取得
		if (Constants.HELP_DATA_TITLE.ContainsKey(helpIndex) == true)
		{
			title = Constants.HELP_DATA_TITLE[helpIndex];
		}

		// messageを取得
		if (Constants.HELP_DATA_MESSAGE.ContainsKey(helpIndex) == true)
		{
			message = Constants.HELP_DATA_MESSAGE[helpIndex];
		}

		// ヘルプ情報を設定
		this.SetData(title, message);
	}

	// ヘルプ情報の登録
	public void SetData(string title, string message)
	{
		// Both labels are overwritten on each call, so passing an empty string clears that line.
		this.titleLabel.SetParam(CommonNGUILabel.ParamType.TEXT, title);
		this.messageLabel.SetParam(CommonNGUILabel.ParamType.TEXT, message);
	}

	// 表示開始
	public void Show(float time)
	{
		if (this.gameObject.activeSelf == false)
		{
			// CreateObject defaults to inactive, so Show activates the object first; Hide does not
			// deactivate it.
			this.gameObject.SetActive(true);
		}
		this.dialog.Show(time);
	}

	// 非表示開始
	public void Hide(float time)
	{
		this.dialog.Hide(time);
	}

	// 作成
	public static NGUIHelpDialog CreateObject(GameObject parentObj, bool activeFlg = false)
	{
		string prefabPath = "Prefabs/Common/NGUIHelpDialog";
		GameObject resultObj = GameObject.Instantiate(Resources.Load(prefabPath) as GameObject, Vector3.zero, parentObj.transform.localRotation) as GameObject;
		Vector3 prefabPos = resultObj.transform.localPosition;
		Quaternion prefabRot = resultObj.transform.localRotation;
		Vector3 prefabScale = resultObj.transform.localScale;
		// Local transform values are saved and restored because assigning transform.parent keeps
		// world position.
		resultObj.transform.parent = parentObj.transform;
		resultObj.transform.localPosition = prefabPos;
		resultObj.transform.localRotation = prefabRot;
		resultObj.transform.localScale = prefabScale;
		resultObj.gameObject.SetActive(activeFlg);

		return resultObj.GetComponent<NGUIHelpDialog>();
	}
}
