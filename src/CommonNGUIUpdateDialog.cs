/*
 * Builds a small two-button dialog entirely in code. CreateObject makes an empty GameObject under
 * a parent and adds this component, and Init must then be called. Init creates the
 * CommonNGUIDialog frame, a message label and two buttons, and registers each with the frame under
 * a string key. One button passes a fixed store address to Application.OpenURL and the other calls
 * Application.Quit. SetDepth and Show only forward to the frame, so both need Init to have run
 * first.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


/// <summary>
/// ダイアログクラス
/// </summary>
public class CommonNGUIUpdateDialog : MonoBehaviour {

    /// <summary>
    /// Passed to the frame's SetSize in Init; the message label and both buttons are placed inside
    /// this 500 by 300 box.
    /// </summary>
    private const int DIALOG_WIDTH = 500;
    private const int DIALOG_HEIGHT = 300;
    /// <summary>
    /// Multiplies Vector3.one, so both buttons are drawn at 80% of their own size on every axis.
    /// </summary>
    private const float BUTTON_SCALE = 0.8f;

    // ダイアログ
    private CommonNGUIDialog dialog;

    //子パーツ
    private CommonNGUILabel msgLabel;
    private CommonNGUIButton updateButton;
    private CommonNGUIButton quitButton;


    //------------------
    // 定数
    //------------------
    private static readonly Dictionary<CommonNGUILabel.ParamType, object> LABEL_MSG_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>()
    {
        {CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Top},
        {CommonNGUILabel.ParamType.POS, new Vector3(0.0f, 100.0f, 0.0f)},
        {CommonNGUILabel.ParamType.COLOR, Color.white},
        {CommonNGUILabel.ParamType.SIZE, 40},
        {CommonNGUILabel.ParamType.WIDTH, 520},
        {CommonNGUILabel.ParamType.HEIGHT, 200},
        {CommonNGUILabel.ParamType.TEXT, "最新版のアプリに\n更新してください。"},
    };

    /// <summary>
    /// The two button positions mirror each other around x = 0, 115 units to each side and 80 below
    /// centre: update sits on the right and quit on the left.
    /// </summary>
    private static Vector3 BUTTON_UPDATE_POS = new Vector3(115.0f, -80.0f, 0.0f);
    private static Vector3 BUTTON_QUIT_POS = new Vector3(-115.0f, -80.0f, 0.0f);


    // ------------------ 以下、ボタンのアクションアクション ------------------

    /// <summary>
    /// アプリ更新
    /// </summary>
    private void OnClickUpdate() {

        // The app keeps running after this call and nothing here hides the dialog, so it is still
        // shown if the player returns.
        Application.OpenURL("market://details?id=com.example.cardgame");
    }

    /// <summary>
    /// 終了
    /// </summary>
    private void OnClickQuit() {

        // Application.Quit is ignored in the Unity editor, so this button appears to do nothing
        // there.
        Application.Quit();
    }


    /// <summary>
    /// 初期化
    /// </summary>
    public void Init() {

        // ダイアログ作成
        this.dialog = CommonNGUIDialog.CreateObject(this.gameObject);
        this.dialog.Init(false);
        this.dialog.SetSize(DIALOG_WIDTH, DIALOG_HEIGHT, false);

        // メッセージラベル
        this.msgLabel = CommonNGUILabel.CreateObject(this.gameObject);
        // The label takes every parameter, including its text, from the one static table that all
        // instances of this class share.
        this.msgLabel.SetParam(LABEL_MSG_PARAM);
        this.dialog.AddLabel("msg", this.msgLabel);

        // 更新ボタン
        this.updateButton =  CommonNGUIButton.CreateObject(this.gameObject);
        this.updateButton.SetLabel(CommonNGUIButton.ImageIndex.KOUSIN);
        this.updateButton.SetSeType(SoundManager.SeType.SELECT);
        // The lambda lets the button's click callback reach this private method.
        this.updateButton.SetClickAction(() => {this.OnClickUpdate();});
        this.updateButton.transform.localPosition = BUTTON_UPDATE_POS;
        this.updateButton.transform.localScale = Vector3.one * BUTTON_SCALE;
        this.dialog.AddButton("update", this.updateButton);

        // 終了ボタン
        this.quitButton =  CommonNGUIButton.CreateObject(this.gameObject);
        this.quitButton.SetLabel(CommonNGUIButton.ImageIndex.SYURYOU);
        this.quitButton.SetSeType(SoundManager.SeType.CANCEL);
        this.quitButton.SetClickAction(() => {this.OnClickQuit();});
        this.quitButton.transform.localPosition = BUTTON_QUIT_POS;
        this.quitButton.transform.localScale = Vector3.one * BUTTON_SCALE;
        this.dialog.AddButton("quit", this.quitButton);

        // Called after every child has been added, so the renumbering starting at depth 0 covers
        // all of them; anything added later would need another SetDepth call.
        this.SetDepth();
    }


    /// <summary>
    /// 深度設定
    /// </summary>
    /// <param name="depth">深度</param>
    public int SetDepth(int depth = 0) {

        // Returns the frame's result unchanged, so a caller can use it as the starting depth for
        // layers stacked above this dialog.
        depth = this.dialog.SetDepth(depth);

        return depth;
    }


    /// <summary>
    /// 表示
    /// </summary>
    public IEnumerator Show(float time = 0.3f) {

        this.dialog.Show(time);

        // With the default of 0.3, a caller that yields on this coroutine resumes about 0.3 s of
        // scaled time later.
        yield return new WaitForSeconds(time);
    }


    /// <summary>
    /// オブジェクト生成
    /// </summary>
    /// <param name="parentObj">親オブジェクト</param>
    /// <returns>生成オブジェクト</returns>
    public static CommonNGUIUpdateDialog CreateObject(GameObject parentObj) {

        // ゲームオブジェクト作成
        var obj = new GameObject("CommonNGUIUpdateDialog");

        // 位置調整
        Vector3 pos = obj.transform.localPosition;
        // Setting transform.parent keeps the world pose, so the fresh object's local pose is saved
        // here and restored after reparenting; it ends at zero position, identity rotation and
        // unit scale relative to the parent.
        Quaternion q = obj.transform.localRotation;
        Vector3 scl = obj.transform.localScale;
        obj.transform.parent = parentObj.transform;
        obj.transform.localPosition = pos;
        obj.transform.localRotation = q;
        obj.transform.localScale = scl;

        // Only the component is created here; the caller still has to call Init before anything is
        // shown.
        return obj.AddComponent<CommonNGUIUpdateDialog>();
    }
}
