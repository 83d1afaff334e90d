/*
 * Shows a notice with a message, a contact button and a quit button, all built in code. The
 * contact button passes a fixed recipient, a subject and a body text from Constants to
 * Util.MailTo. Init forwards dialogMaxAlpha to the frame, builds the children, numbers their
 * depths and then deactivates the frame's own object, not this component's object. Show and Hide
 * keep clicks disabled during the transition and wait 0.1 s longer than the animation time. Show
 * turns clicks back on once it finishes.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


/// <summary>
/// ダイアログクラス
/// </summary>
public class NGUIBanDialog : MonoBehaviour {

    private const int DIALOG_WIDTH = 500;
    private const int DIALOG_HEIGHT = 300;

    /// <summary>
    /// The contact button's background is resized to 350 by 126 and then the whole button is scaled
    /// by 0.55, so it appears about 192.5 by 69.3 in the parent's units.
    /// </summary>
    private const float BUTTON_SUP_SCALE = 0.55f;
    private const int BUTTON_SUP_BG_WIDTH = 350;
    private const int BUTTON_SUP_BG_HEIGHT = 126;

    /// <summary>
    /// The quit button keeps its default background and uses the larger 0.8 scale.
    /// </summary>
    private const float BUTTON_QUIT_SCALE = 0.8f;


    // ダイアログ
    private CommonNGUIDialog dialog;

    //子パーツ
    private CommonNGUILabel msgLabel;
    private CommonNGUIButton supButton;
    private CommonNGUIButton quitButton;



    //------------------
    // 定数
    //------------------
    private static readonly Dictionary<CommonNGUILabel.ParamType, object> LABEL_MSG_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>()
    {
        {CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Top},
        {CommonNGUILabel.ParamType.POS, new Vector3(0.0f, 100.0f, 0.0f)},
        {CommonNGUILabel.ParamType.COLOR, Color.white},
        {CommonNGUILabel.ParamType.SIZE, 32},
        {CommonNGUILabel.ParamType.WIDTH, 580},
        {CommonNGUILabel.ParamType.HEIGHT, 150},
        {CommonNGUILabel.ParamType.TEXT, "禁止行為が確認されたため、\nこのアカウントは停止されました。"},
    };

    /// <summary>
    /// Placed 120 to each side of centre, 80 below it: contact sits on the right and quit on the
    /// left.
    /// </summary>
    private static readonly Vector3 BUTTON_SUPORT_POS = new Vector3(120.0f, -80.0f, 0.0f);
    private static readonly Vector3 BUTTON_QUIT_POS = new Vector3(-120.0f, -80.0f, 0.0f);


    // ------------------ 以下、ボタンのアクションアクション ------------------

    /// <summary>
    /// お問い合わせ
    /// </summary>
    private void OnSup() {

        Util.MailTo("support@cardgame.example", "お問い合わせ（花札Online）", Constants.SUPPORT_MAIL_BODY);
    }

    /// <summary>
    /// 終了
    /// </summary>
    private void OnQuit() {

        Application.Quit();
    }


    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(float dialogMaxAlpha = 0.8f) {

        // ダイアログ作成
        this.dialog = CommonNGUIDialog.CreateObject(this.gameObject);
        // dialogMaxAlpha, 0.8 by default, is passed straight to the frame as its second Init
        // argument.
        this.dialog.Init(false, dialogMaxAlpha);
        this.dialog.SetSize(DIALOG_WIDTH, DIALOG_HEIGHT, false);

        // メッセージラベル
        this.msgLabel = CommonNGUILabel.CreateObject(this.gameObject);
        this.msgLabel.SetParam(LABEL_MSG_PARAM);
        this.dialog.AddLabel("msg", this.msgLabel);

        // お問い合わせボタン
        this.supButton =  CommonNGUIButton.CreateObject(this.gameObject);
        this.supButton.SetLabel(CommonNGUIButton.ImageIndex.OTOIAWASE);
        this.supButton.SetSeType(SoundManager.SeType.SELECT);
        // The background size is set before the transform scale, and the scale then shrinks the
        // whole button, background included.
        this.supButton.SetBgSize(BUTTON_SUP_BG_WIDTH, BUTTON_SUP_BG_HEIGHT, false);
        this.supButton.transform.localScale = Vector3.one * BUTTON_SUP_SCALE;
        this.supButton.transform.localPosition = BUTTON_SUPORT_POS;
        this.supButton.SetClickAction(() => {this.OnSup();});
        this.dialog.AddButton("sup", this.supButton);

        // 終了ボタン
        this.quitButton =  CommonNGUIButton.CreateObject(this.gameObject);
        this.quitButton.SetLabel(CommonNGUIButton.ImageIndex.SYURYOU);
        this.quitButton.SetSeType(SoundManager.SeType.SELECT);
        this.quitButton.transform.localScale = Vector3.one * BUTTON_QUIT_SCALE;
        this.quitButton.transform.localPosition = BUTTON_QUIT_POS;
        this.quitButton.SetClickAction(() => {this.OnQuit();});
        this.dialog.AddButton("quit", this.quitButton);

        // Depths are numbered only after both buttons are registered.
        this.SetDepth();

        // Only the frame object created above is deactivated; this component's own GameObject
        // stays active.
        this.dialog.gameObject.SetActive(false);
    }


    /// <summary>
    /// 深度設定
    /// </summary>
    /// <param name="depth">深度</param>
    public int SetDepth(int depth = 0) {

        depth = this.dialog.SetDepth(depth);

        return depth;
    }


    /// <summary>
    /// 表示
    /// </summary>
    public IEnumerator Show(float time = 0.3f) {

        this.SetHitEnable(false);

        this.dialog.Show(time);

        // The extra 0.1 s is a margin past the animation: with the default 0.3, clicks come back
        // on 0.4 s after Show starts.
        yield return new WaitForSeconds(time + 0.1f);

        this.SetHitEnable(true);
    }


    /// <summary>
    /// 非表示
    /// </summary>
    public IEnumerator Hide(float time = 0.3f) {

        this.SetHitEnable(false);

        this.dialog.Hide(time);

        // Clicks are not turned back on here, so the dialog ignores taps after hiding until Show
        // runs again.
        yield return new WaitForSeconds(time + 0.1f);
    }


    /// <summary>
    /// クリックアクション有効化フラグ設定
    /// </summary>
    /// <param name="enabled">クリックアクション有効化フラグ</param>
    public void SetHitEnable(bool enabled) {

        // Uses the frame's SetClickActionEnable rather than the "All" form used by the other
        // dialogs in this set.
        this.dialog.SetClickActionEnable(enabled);
    }



    /// <summary>
    /// オブジェクト生成
    /// </summary>
    /// <param name="parentObj">親オブジェクト</param>
    /// <returns>生成オブジェクト</returns>
    public static NGUIBanDialog CreateObject(GameObject parentObj, bool activeFlg = true) {

        var obj = new GameObject("NGUIBanDialog");
        // The component is added before reparenting; the pose restore below still leaves the
        // object at its default local pose.
        NGUIBanDialog dialog = obj.AddComponent<NGUIBanDialog>();

        // 位置調整
        Vector3 pos = obj.transform.localPosition;
        Quaternion q = obj.transform.localRotation;
        Vector3 scl = obj.transform.localScale;
        obj.transform.parent = parentObj.transform;
        obj.transform.localPosition = pos;
        obj.transform.localRotation = q;
        obj.transform.localScale = scl;

        return dialog;
    }
}
