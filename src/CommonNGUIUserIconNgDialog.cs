/*
 * Shows a notice with two message labels and two buttons, one for help and one for close. The
 * caller supplies both click actions to Init, and they are attached to the buttons as given.
 * CreateObject parents an empty object and copies the parent's layer. Init builds the frame and
 * its children, numbers their depths and leaves the object inactive. Show switches the object back
 * on and keeps clicks disabled until the show time has passed. Hide disables clicks and waits, but
 * it leaves the object active.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


/// <summary>
/// ダイアログクラス
/// </summary>
public class CommonNGUIUserIconNgDialog : MonoBehaviour {

    /// <summary>
    /// 660 tall means the frame reaches 330 above and 330 below centre, which leaves room for the
    /// label, button, label and button stack described by the tables below.
    /// </summary>
    private const int DIALOG_WIDTH = 600;
    private const int DIALOG_HEIGHT = 660;
    private const float BUTTON_SCALE = 0.8f;


    // ダイアログ
    private CommonNGUIDialog dialog;

    //子パーツ
    private CommonNGUILabel msgLabel1;
    private CommonNGUILabel msgLabel2;
    private CommonNGUIButton helpButton;
    private CommonNGUIButton closeButton;


    //------------------
    // 定数
    //------------------
    private Dictionary<CommonNGUILabel.ParamType, object> LABEL_MSG_1_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>()
    {
        {CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Top},
        {CommonNGUILabel.ParamType.POS, new Vector3(0.0f, 290.0f, 0.0f)},
        {CommonNGUILabel.ParamType.COLOR, Color.white},
        {CommonNGUILabel.ParamType.SIZE, 32},
        {CommonNGUILabel.ParamType.WIDTH, 580},
        {CommonNGUILabel.ParamType.HEIGHT, 320},
        {CommonNGUILabel.ParamType.TEXT, "アイコン（プロフィール画像）に\n問題のある画像が使われているため\nアイコンの公開が停止されました。\n\n「タイトル」もしくは「設定」より、\nアイコンの変更をお願いします。\n\nアイコンの詳細については\n以下をご確認下さい。"},
    };
    /// <summary>
    /// Both label tables are per-instance fields, so each dialog builds its own dictionaries. With
    /// a top pivot, the first label spans y 290 down to -30 (height 320). The second spans -120
    /// down to -230 (height 110), which leaves a gap between them for the help button.
    /// </summary>
    private Dictionary<CommonNGUILabel.ParamType, object> LABEL_MSG_2_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>()
    {
        {CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Top},
        {CommonNGUILabel.ParamType.POS, new Vector3(0.0f, -120.0f, 0.0f)},
        {CommonNGUILabel.ParamType.COLOR, Color.white},
        {CommonNGUILabel.ParamType.SIZE, 32},
        {CommonNGUILabel.ParamType.WIDTH, 580},
        {CommonNGUILabel.ParamType.HEIGHT, 110},
        {CommonNGUILabel.ParamType.TEXT, "悪質な場合にはアカウントが\n停止される場合がございますので\n予めご了承ください。"},
    };

    /// <summary>
    /// Help at y = -70 sits in the gap between the two labels; close at y = -270 sits below the
    /// second label, inside the frame's lower edge at -330.
    /// </summary>
    private static readonly Vector3 BUTTON_HELP_POS = new Vector3(0.0f, -70.0f, 0.0f);
    private static readonly Vector3 BUTTON_CLOSE_POS = new Vector3(0.0f, -270.0f, 0.0f);



    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(System.Action onClose, System.Action onHelp) {

        // ダイアログ作成
        this.dialog = CommonNGUIDialog.CreateObject(this.gameObject);
        // The second argument is BUTTON_SCALE, so the frame receives 0.8 here.
        this.dialog.Init(false, BUTTON_SCALE);
        this.dialog.SetSize(DIALOG_WIDTH, DIALOG_HEIGHT, false);

        // メッセージラベル１
        this.msgLabel1 = CommonNGUILabel.CreateObject(this.gameObject);
        this.msgLabel1.SetParam(LABEL_MSG_1_PARAM);
        this.dialog.AddLabel("msg1", this.msgLabel1);

        // メッセージラベル２
        this.msgLabel2 = CommonNGUILabel.CreateObject(this.gameObject);
        this.msgLabel2.SetParam(LABEL_MSG_2_PARAM);
        this.dialog.AddLabel("msg2", this.msgLabel2);

        // ヘルプボタン
        this.helpButton =  CommonNGUIButton.CreateObject(this.gameObject);
        this.helpButton.SetLabel(CommonNGUIButton.ImageIndex.HELP);
        this.helpButton.transform.localPosition = BUTTON_HELP_POS;
        this.helpButton.transform.localScale = Vector3.one * BUTTON_SCALE;

        // The caller's action is attached directly, so whatever onHelp does runs on click with no
        // extra handling in this class.
        this.helpButton.SetClickAction(onHelp);
        this.dialog.AddButton("help", this.helpButton);


        // 閉じるボタン
        this.closeButton =  CommonNGUIButton.CreateObject(this.gameObject);
        this.closeButton.SetLabel(CommonNGUIButton.ImageIndex.TOJIRU);
        this.closeButton.transform.localPosition = BUTTON_CLOSE_POS;
        this.closeButton.transform.localScale = Vector3.one * BUTTON_SCALE;

        // The close button also runs the caller's action directly; this class never hides itself
        // in response.
        this.closeButton.SetClickAction(onClose);
        this.dialog.AddButton("close", this.closeButton);


        // Depths are assigned only after all four children are registered, so every one of them is
        // covered.
        this.SetDepth();

        // The object stays hidden from creation until the first Show call.
        this.gameObject.SetActive(false);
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

        // Init leaves the object inactive, so Show turns it on before the frame plays its show.
        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
        }

        // Clicks stay off while the frame animates in and come back on only after the full time
        // has passed; for example, with 0.3 s, input returns 0.3 s after Show starts.
        this.SetClickActionEnable(false);

        this.dialog.Show(time);

        yield return new WaitForSeconds(time);

        this.SetClickActionEnable(true);
    }


    /// <summary>
    /// 非表示
    /// </summary>
    public IEnumerator Hide(float time = 0.3f) {

        // Clicks stay disabled after the hide finishes, and only a later Show turns them back on.
        this.SetClickActionEnable(false);

        this.dialog.Hide(time);

        yield return new WaitForSeconds(time);
    }


    /// <summary>
    /// クリックアクション有効化フラグ設定
    /// </summary>
    /// <param name="enabled">クリックアクション有効化フラグ</param>
    public void SetClickActionEnable(bool enabled) {

        // Forwards to the frame's switch that covers all of its registered click actions.
        this.dialog.SetClickActionEnableAll(enabled);
    }


    /// <summary>
    /// オブジェクト生成
    /// </summary>
    /// <param name="parentObj">親オブジェクト</param>
    /// <returns>生成オブジェクト</returns>
    public static CommonNGUIUserIconNgDialog CreateObject(GameObject parentObj) {


        var obj = new GameObject("CommonNGUIUserIconNgDialog");

        // 位置調整
        Vector3 pos = obj.transform.localPosition;
        Quaternion q = obj.transform.localRotation;
        Vector3 scl = obj.transform.localScale;
        // The local pose is saved before reparenting and restored afterwards, as in the other
        // dialogs, so the object sits at its default pose under the parent.
        obj.transform.parent = parentObj.transform;
        obj.transform.localPosition = pos;
        obj.transform.localRotation = q;
        obj.transform.localScale = scl;
        // A new GameObject starts on the default layer, so it copies the parent's layer to match
        // it.
        obj.layer = parentObj.layer;

        return obj.AddComponent<CommonNGUIUserIconNgDialog>();
    }
}
