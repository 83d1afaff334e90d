/*
 * Builds a dialog where the user types a code and then either runs or cancels. The prefab supplies
 * the UIInput field; Init builds the dialog base, message label and two buttons, moves the input
 * under the dialog, gives it a frame and text label, and then hides the object. The exec button
 * hands the typed text to the stored callback. Show and Hide are coroutines that fade the input
 * parts alongside the dialog and block clicks during the animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NGUIInheritInputDialog : MonoBehaviour
{
	// ----------------------------------------
	// 定数・パラメータ定義
	// ダイアログの横幅
	private const int DIALOG_WIDTH = 500;
	// ダイアログの縦幅
	private const int DIALOG_HEIGHT = 360;
	// ボタンのスケール
	private const float BUTTON_SCALE = 0.8f;

	// 入力位置
	private static readonly Vector3 INPUT_POS = new Vector3(0f, -20f, 0f);

	// メッセージのパラメータ定義
	private static readonly Dictionary<CommonNGUILabel.ParamType, object> LABEL_MSG_PARAM = new Dictionary<CommonNGUILabel.ParamType, object> {
		{CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Top},
		{CommonNGUILabel.ParamType.POS, new Vector3(0f, 130f, 0f)},
		{CommonNGUILabel.ParamType.COLOR, Color.white},
		{CommonNGUILabel.ParamType.SIZE, 32},
		{CommonNGUILabel.ParamType.WIDTH, 400},
		{CommonNGUILabel.ParamType.HEIGHT, 100},
		{CommonNGUILabel.ParamType.TEXT, "データ引き継ぎを行います。\n予め発行したお客様コードを\n入力してください。" }
	};
	// 入力文字のパラメータ定義
	private static readonly Dictionary<CommonNGUILabel.ParamType, object> LABEL_INPUT_PARAM = new Dictionary<CommonNGUILabel.ParamType, object> {
		{CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Center},
		{CommonNGUILabel.ParamType.POS, new Vector3(0f, 0f, 0f)},
		{CommonNGUILabel.ParamType.COLOR, Color.white},
		{CommonNGUILabel.ParamType.SIZE, 26},
		{CommonNGUILabel.ParamType.WIDTH, 300},
		{CommonNGUILabel.ParamType.HEIGHT, 30},
	};

	// 実行ボタンの座標
	private static readonly Vector3 BUTTON_EXEC_POS = new Vector3(120f, -120f, 0f);
	// 戻るボタンの座標
	private static readonly Vector3 BUTTON_CANCEL_POS = new Vector3(-120f, -120f, 0f);

	// ----------------------------------------
	// serializeField
	// 入力欄
	[SerializeField]
	private UIInput uiInput;

	// ----------------------------------------
	// メンバ変数
	// 入力文字背景スプライト
	private CommonNGUISprite inputBgSp;
	// 入力文字ラベル
	private CommonNGUILabel inputLabel;
	// 背景スプライト
	private CommonNGUIDialog dialog;
	// 説明文言ラベル
	private CommonNGUILabel msgLabel;
	// 実行ボタン
	private CommonNGUIButton execButton;
	// 戻るボタン
	private CommonNGUIButton cancelButton;
	// 入力完了時のコールバック
	private Action<string> onInputFinish = null;

	// ----------------------------------------
	// プライベートメソッド

	// 入力終了時の処理
	private void OnInputFinish()
	{
		if (this.onInputFinish != null)
		{
			// Passes the raw input value unchanged; no empty-text or format checks are done here.
			this.onInputFinish(this.uiInput.value);
		}
	}

	// ----------------------------------------
	// publicメソッド

	// 初期化
	public void Init(Action<string> onInputFinish = null, Action onCancel = null)
	{
		// Both callbacks are optional: with a null onInputFinish the exec click calls nothing, and
		// onCancel is null-checked inside the cancel lambda that captures it.
		this.onInputFinish = onInputFinish;

		// 背景スプライト
		this.dialog = CommonNGUIDialog.CreateObject(this.gameObject);
		this.dialog.Init(false, BUTTON_SCALE);
		this.dialog.SetSize(DIALOG_WIDTH, DIALOG_HEIGHT, false);

		// 説明文言ラベル
		this.msgLabel = CommonNGUILabel.CreateObject(this.gameObject);
		this.msgLabel.SetParam(LABEL_MSG_PARAM);
		this.dialog.AddLabel("msg", this.msgLabel);

		// 実行ボタン
		this.execButton = CommonNGUIButton.CreateObject(this.gameObject);
		this.execButton.SetLabel(CommonNGUIButton.ImageIndex.JIKKOU);
		this.execButton.SetSeType(SoundManager.SeType.SELECT);
		this.execButton.SetClickAction(()=>
		{
			this.OnInputFinish();
		});
		this.execButton.transform.localPosition = BUTTON_EXEC_POS;
		this.execButton.transform.localScale = Vector3.one * BUTTON_SCALE;
		this.dialog.AddButton("exec", this.execButton);

		// 戻るボタン
		this.cancelButton = CommonNGUIButton.CreateObject(this.gameObject);
		this.cancelButton.SetLabel(CommonNGUIButton.ImageIndex.CANCEL);
		this.cancelButton.SetSeType(SoundManager.SeType.CANCEL);
		this.cancelButton.SetClickAction(()=>
		{
			if (onCancel != null) onCancel();
		});
		this.cancelButton.transform.localPosition = BUTTON_CANCEL_POS;
		this.cancelButton.transform.localScale = Vector3.one * BUTTON_SCALE;
		this.dialog.AddButton("cancel", this.cancelButton);

		// Reparenting puts the input in the dialog's space; localPosition is set right after, so
		// the world position kept by SetParent does not matter.
		this.uiInput.transform.SetParent(this.dialog.transform);
		this.uiInput.transform.localPosition = INPUT_POS;

		UIAtlas uiAtlas = HanafudaUtil.LoadResourceAtlas("UI");

		// 入力文字背景スプライト
		this.inputBgSp = CommonNGUISprite.CreateObject(this.uiInput.gameObject);
		this.inputBgSp.Init(uiAtlas, "name_frame");
		this.inputBgSp.SetSpriteType(UISprite.Type.Sliced);
		this.inputBgSp.SetImageSize(286, 45);

		// 入力文字ラベル
		this.inputLabel = CommonNGUILabel.CreateObject(this.uiInput.gameObject);
		this.inputLabel.SetParam(LABEL_INPUT_PARAM);
		// Pointing UIInput at this label makes the typed text appear in it.
		this.uiInput.label = this.inputLabel.textLabel;

		// 深度
		this.SetDepth();

		// 予め非表示
		this.gameObject.SetActive(false);
	}

	// 深度の設定
	public int SetDepth(int depth = 0)
	{
		depth = this.dialog.SetDepth(depth);
		depth = this.inputBgSp.SetDepth(depth);
		// The label takes the value returned by the frame, and the running depth then moves one
		// past it before the exec button; e.g. if the frame returns 7, the label is 7 and exec
		// starts at 8.
		this.inputLabel.SetParam(CommonNGUILabel.ParamType.DEPTH, depth++);
		depth = this.execButton.SetDepth(depth);
		return depth;
	}

	// 表示
	public IEnumerator Show(float time = 0.3f)
	{
		if (this.gameObject.activeSelf == false)
		{
			this.gameObject.SetActive(true);
		}

		// 操作無効
		this.SetClickActionEnable(false);

		// ダイアログの表示
		this.dialog.Show(time);

		// The input parts start fully transparent and fade in over the same time as the dialog.
		this.inputLabel.SetAlpha(0f);
		this.inputBgSp.SetColor(Constants.COLOR_CLEAR);
		this.inputLabel.Fade(1f, time);
		this.inputBgSp.Fade(1f, time);

		// 待機
		yield return new WaitForSeconds(time + 0.1f);

		// 操作有効
		this.SetClickActionEnable(true);
	}

	// 非表示
	public IEnumerator Hide(float time = 0.3f)
	{
		// 操作無効
		this.SetClickActionEnable(false);

		// ダイアログの非表示
		this.dialog.Hide(time);
		// Fades the input parts out with the dialog; clicks stay disabled afterwards.
		this.inputLabel.Fade(0f, time);
		this.inputBgSp.Fade(0f, time);

		// 待機
		yield return new WaitForSeconds(time + 0.1f);
	}

	// クリック有効無効の変更
	public void SetClickActionEnable(bool enabled)
	{
		// Requires a BoxCollider on the prefab's input object; GetComponent returns null otherwise
		// and the next line would throw.
		BoxCollider boxCollider = this.uiInput.gameObject.GetComponent<BoxCollider>();
		boxCollider.enabled = enabled;
		this.dialog.SetClickActionEnableAll(enabled);
	}

	// 作成
	public static NGUIInheritInputDialog CreateObject(GameObject parentObj)
	{
		// Unlike the code dialog, this one comes from a prefab that carries the serialized
		// uiInput.
		string prefabPath = "Prefabs/Common/NGUIInheritInputDialog";
		GameObject resultObj = GameObject.Instantiate(Resources.Load(prefabPath) as GameObject, Vector3.zero, parentObj.transform.localRotation) as GameObject;
		Vector3 prefabPos = resultObj.transform.localPosition;
		Quaternion prefabRot = resultObj.transform.localRotation;
		Vector3 prefabScale = resultObj.transform.localScale;
		// Local values are saved and restored because assigning transform.parent keeps world
		// position; the object stays as the prefab left it until Init hides it.
		resultObj.transform.parent = parentObj.transform;
		resultObj.transform.localPosition = prefabPos;
		resultObj.transform.localRotation = prefabRot;
		resultObj.transform.localScale = prefabScale;

		return resultObj.GetComponent<NGUIInheritInputDialog>();
	}
}
