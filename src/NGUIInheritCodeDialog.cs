/*
 * Builds, entirely in code, a dialog that shows the user's code with a fixed explanation text, a
 * tappable mail icon and a back button. CreateObject makes an empty object under the parent; Init
 * then builds every part, registers the parts with a shared dialog base and hides the object, and
 * SetCode fills in the code text. Show and Hide are coroutines that block clicks during the
 * animation, so callers must run them with StartCoroutine or iterate them for anything to happen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NGUIInheritCodeDialog : MonoBehaviour
{
	// ----------------------------------------
	// 定数・パラメータ定義
	// ダイアログの横幅
	private const int DIALOG_WIDTH = 560;
	// ダイアログの縦幅
	private const int DIALOG_HEIGHT = 460;
	// メールアイコンの横幅
	private const int MAIL_WIDTH = 152;
	// メールアイコンの縦幅
	private const int MAIL_HEIGHT = 152;
	// メールアイコンのスケール
	private const float MAIL_SCALE = 0.5f;
	// ボタンのスケール
	private const float BUTTON_SCALE = 0.8f;

	/// <summary>
	/// These label settings are instance fields, so each dialog gets its own dictionaries; the code
	/// label has no TEXT entry because SetCode supplies it.
	/// </summary>
	private Dictionary<CommonNGUILabel.ParamType, object> LABEL_MSG_PARAM = new Dictionary<CommonNGUILabel.ParamType, object> {
		{CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Top},
		{CommonNGUILabel.ParamType.POS, new Vector3(0f, 200f, 0f)},
		{CommonNGUILabel.ParamType.COLOR, Color.white},
		{CommonNGUILabel.ParamType.SIZE, 32},
		{CommonNGUILabel.ParamType.WIDTH, 520},
		{CommonNGUILabel.ParamType.HEIGHT, 220},
		{CommonNGUILabel.ParamType.TEXT, "★お客様コード★\n\n引き継ぎやデータの復元などに\n使用するため大切に保管し\n第三者へ教えたり公開したり\nしないでください。" },
	};
	private Dictionary<CommonNGUILabel.ParamType, object> LABEL_CODE_PARAM = new Dictionary<CommonNGUILabel.ParamType, object> {
		{CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Center},
		{CommonNGUILabel.ParamType.POS, new Vector3(0f, -50f, 0f)},
		{CommonNGUILabel.ParamType.COLOR, Color.white},
		{CommonNGUILabel.ParamType.SIZE, 26},
		{CommonNGUILabel.ParamType.WIDTH, 300},
		{CommonNGUILabel.ParamType.HEIGHT, 30},
	};
	private Dictionary<CommonNGUILabel.ParamType, object> LABEL_MAIL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object> {
		{CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Center},
		{CommonNGUILabel.ParamType.POS, new Vector3(0f, -90f, 0f)},
		{CommonNGUILabel.ParamType.COLOR, Color.white},
		{CommonNGUILabel.ParamType.SIZE, 20},
		{CommonNGUILabel.ParamType.WIDTH, 300},
		{CommonNGUILabel.ParamType.HEIGHT, 25},
		{CommonNGUILabel.ParamType.TEXT, "メールで送信できます" },
	};

	// ----------------------------------------
	// パラメータ定義
	// コードの背景の座標
	private static readonly Vector3 CODE_BG_POS = new Vector3(0f, -50f, 0f);
	// メールアイコンの座標
	private static readonly Vector3 MAIL_POS = new Vector3(200f, -50f, 0f);
	// 戻るボタンの座標
	private static readonly Vector3 BUTTON_BACK_POS = new Vector3(0f, -170f, 0f);

	// ----------------------------------------
	// メンバ変数
	// メールアイコンスプライト
	private CommonNGUISprite mailSp;
	// コード背景スプライト
	private CommonNGUISprite codeBgSp;
	// 背景スプライト
	private CommonNGUIDialog dialog;
	// 説明文言ラベル
	private CommonNGUILabel msgLabel;
	// コードラベル
	private CommonNGUILabel codeLabel;
	// メール文言ラベル
	private CommonNGUILabel mailLabel;
	// 戻るボタン
	private CommonNGUIButton backButton;
	// コールバック
	private Action onMail = null;

	// ----------------------------------------
	// プライベートメソッド

	// メールボタンのクリック
	private void OnClickMail(GameObject go)
	{
		// A mail tap with no callback does nothing, not even the select sound; the sound plays
		// before the callback runs.
		if (this.onMail != null)
		{
			// 決定音の再生
			SoundManager.instance.PlaySe(SoundManager.SeType.SELECT);
			this.onMail();
		}
	}

	// ----------------------------------------
	// publicメソッド

	// 初期化
	public void Init(Action onBack, Action onMail)
	{
		// Stored for OnClickMail; the back action instead goes straight to the button as its click
		// action.
		this.onMail = onMail;
		UIAtlas uiAtlas = HanafudaUtil.LoadResourceAtlas("UI");

		// 背景スプライト
		this.dialog = CommonNGUIDialog.CreateObject(this.gameObject);
		this.dialog.Init(false, 1f);
		this.dialog.SetSize(DIALOG_WIDTH, DIALOG_HEIGHT, false);

		// メールアイコンスプライト
		this.mailSp = CommonNGUISprite.CreateObject(this.gameObject, true);
		this.mailSp.Init(uiAtlas, "mail");
		this.mailSp.transform.localScale = Vector3.one * MAIL_SCALE;
		this.mailSp.transform.localPosition = MAIL_POS;
		this.dialog.AddSprite("mail", this.mailSp);

		// コード背景スプライト
		this.codeBgSp = CommonNGUISprite.CreateObject(this.gameObject, true);
		this.codeBgSp.Init(uiAtlas, "name_frame");
		// The sliced type lets the frame stretch to 286 x 45 behind the code label, which shares
		// its -50 y position.
		this.codeBgSp.SetSpriteType(UISprite.Type.Sliced);
		this.codeBgSp.SetImageSize(286, 45);
		this.codeBgSp.transform.localPosition = CODE_BG_POS;
		this.dialog.AddSprite("codeBg", this.codeBgSp);

		// メール文言ラベル
		this.mailLabel = CommonNGUILabel.CreateObject(this.gameObject);
		this.mailLabel.SetParam(LABEL_MAIL_PARAM);
		this.dialog.AddLabel("mail", this.mailLabel);

		// 説明文言ラベル
		this.msgLabel = CommonNGUILabel.CreateObject(this.gameObject);
		this.msgLabel.SetParam(LABEL_MSG_PARAM);
		this.dialog.AddLabel("msg", this.msgLabel);

		// コードラベル
		this.codeLabel = CommonNGUILabel.CreateObject(this.gameObject);
		this.codeLabel.SetParam(LABEL_CODE_PARAM);
		this.dialog.AddLabel("code", this.codeLabel);

		// 戻るボタン
		this.backButton = CommonNGUIButton.CreateObject(this.gameObject);
		this.backButton.SetLabel(CommonNGUIButton.ImageIndex.MODORU);
		this.backButton.SetClickAction(onBack);
		this.backButton.SetSeType(SoundManager.SeType.CANCEL);
		this.backButton.transform.localPosition = BUTTON_BACK_POS;
		this.backButton.transform.localScale = Vector3.one * BUTTON_SCALE;
		this.dialog.AddButton("back", this.backButton);

		// レイヤーの設定
		this.dialog.SetLayer(LayerMask.NameToLayer("NGUI"));

		// メール押下の追加
		BoxCollider boxCollider = this.mailSp.gameObject.AddComponent<BoxCollider>();
		// The 152 x 152 size is in the icon's local space, so the icon's 0.5 scale halves the tap
		// area on screen as well.
		boxCollider.size = new Vector2(MAIL_WIDTH, MAIL_HEIGHT);
		// Assigning onClick replaces any handler already on the listener rather than adding one.
		UIEventListener.Get(this.mailSp.gameObject).onClick = this.OnClickMail;

		// 深度
		this.SetDepth();

		// 非表示
		this.gameObject.SetActive(false);
	}

	// 深度の設定
	public int SetDepth(int depth = 0)
	{
		// Only the dialog's depth is set; every label, sprite and the button were added to it.
		depth = this.dialog.SetDepth(depth);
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
		this.SetHitEnable(false);

		// ダイアログの表示
		this.dialog.Show(time);

		// 待機
		yield return new WaitForSeconds(time + 0.1f);

		// 操作有効
		this.SetHitEnable(true);
	}

	// 非表示
	public IEnumerator Hide(float time = 0.3f)
	{
		// 操作無効
		this.SetHitEnable(false);

		// ダイアログの非表示
		this.dialog.Hide(time);

		// 待機
		yield return new WaitForSeconds(time + 0.1f);
	}

	// 当たり判定有効無効の変更
	public void SetHitEnable(bool enabled)
	{
		this.dialog.SetClickActionEnableAll(enabled);
	}

	// コード
	public void SetCode(string code)
	{
		// Requires Init to have created codeLabel; it only replaces that label's text.
		this.codeLabel.SetParam(CommonNGUILabel.ParamType.TEXT, code);
	}

	// 作成
	public static NGUIInheritCodeDialog CreateObject(GameObject parentObj)
	{
		// A plain new object rather than a prefab, so all visuals come from Init.
		GameObject resultObj = new GameObject("NGUIInheritCodeDialog");

		// パラメータ調整
		Vector3 prefabPos = resultObj.transform.localPosition;
		Quaternion prefabRot = resultObj.transform.localRotation;
		Vector3 prefabScale = resultObj.transform.localScale;
		resultObj.transform.parent = parentObj.transform;
		resultObj.transform.localPosition = prefabPos;
		resultObj.transform.localRotation = prefabRot;
		resultObj.transform.localScale = prefabScale;
		// Copying the parent's layer keeps the new root on the same layer; Init later sets the
		// dialog to the NGUI layer.
		resultObj.layer = parentObj.layer;

		return resultObj.AddComponent<NGUIInheritCodeDialog>();
	}

}
