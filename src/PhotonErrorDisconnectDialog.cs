/*
 * Builds and shows a modal dialog saying the connection was lost, made of CommonNGUI dialog,
 * button and label parts. CreateObject makes a child GameObject and adds this component. Init must
 * run next: it builds the parts and leaves the object inactive. Show activates the object, plays a
 * 0.3-second appearance with taps disabled, then enables them. Pressing confirm runs the optional
 * callback, then loads the Boot scene.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;


public class PhotonErrorDisconnectDialog : MonoBehaviour {

    

    #region ============ 変数・定数 =====================

    /// <summary>
    /// Visible dialog size. The tap area is set apart from this to cover the whole UIRoot.
    /// </summary>
    private const int DIALOG_WIDTH = 420;
    private const int DIALOG_HEIGHT = 300;

    #region ---------ボタン

    // 「確認」ボタン
    private static readonly Vector3 CONFIRM_BUTTON_POS = new Vector3(0, -80, 0);

    #endregion

    #region ---------画像

    // TIPs：基本画像は Script/CommonNGUI/CommonNGUITexture.cs 参照
    #endregion

    #region ---------テキスト

    // メッセージテキスト
    private static readonly Dictionary<CommonNGUILabel.ParamType, object> MSG_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object> {
        { CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Center },
        { CommonNGUILabel.ParamType.POS, new Vector3( 0, 50, 0 ) },
        { CommonNGUILabel.ParamType.COLOR, Color.white },
        { CommonNGUILabel.ParamType.SIZE, 32 },
        { CommonNGUILabel.ParamType.WIDTH, 380 },
        { CommonNGUILabel.ParamType.HEIGHT, 35 },
        { CommonNGUILabel.ParamType.TEXT, "通信が切断されました" }
    };

    #endregion

    #region ---------共通

    private CommonNGUIDialog dialog;    //ダイアログ
    private CommonNGUIButton confirmButton;  //確認ボタン
    private CommonNGUILabel msgLabel; //メッセージ

    #endregion

    #region ---------動作

    /// <summary>
    /// May be null. It runs before the scene load.
    /// </summary>
    private Action onConfirm;

    #endregion

    #endregion

    #region ============ 関数・メソッド =================

    #region ------------動作

    // 確認ボタン押下
    private void OnConfirmAction ()
    {
        // The callback runs first so it acts before the scene changes.
        if (onConfirm != null)
            onConfirm();

        TransitonController.LoadLevel("Boot", false);
    }

    // ダイアログタッチリセット
    private void SetDialogClickAction ()
    {
        // The handler only registers itself again, so tapping the dialog area takes no other
        // action here.
        dialog.SetClickAction(() => {
            SetDialogClickAction();
        });
    }

    #endregion

    #region ------------共通

    // 初期化
    public void Init(Action onConfirm = null)
    {
        this.onConfirm = onConfirm;
        
        // ダイアログ設定
        dialog = CommonNGUIDialog.CreateObject(gameObject, true);
        // Init must come before the size, button and label calls below.
        dialog.Init();
        dialog.SetSize(DIALOG_WIDTH, DIALOG_HEIGHT);       // 画像確認してサイズ変えてる
        dialog.SetHitSize(UIRoot.Width, UIRoot.Height);     // 外側タッチ時のダイアログ消去
        SetDialogClickAction();
        
        // ボタン設定
        confirmButton = CommonNGUIButton.CreateObject(gameObject, true);
        confirmButton.SetLabel(CommonNGUIButton.ImageIndex.KAKUNIN);
        confirmButton.SetSeType(SoundManager.SeType.SELECT);
        // Confirm is the only path shown that leaves this dialog, through the Boot scene load.
        confirmButton.SetClickAction(() => { OnConfirmAction(); });
        confirmButton.transform.localPosition = CONFIRM_BUTTON_POS;
        // The button is registered with the dialog, so SetClickActionEnableAll covers it too.
        dialog.AddButton("confirm", confirmButton);

        /*
         *   TIPs: CommonNGUIButton.SetTextLabel() も有り
        */

        // メッセージテキスト
        msgLabel = CommonNGUILabel.CreateObject(gameObject, true);
        msgLabel.SetParam(MSG_LABEL_PARAM);
        dialog.AddLabel("msg", msgLabel);
        
        // Called with the default depth of 0.
        SetDepth();     // ダイアログDepth設定
        // Inactive until Show activates it.
        gameObject.SetActive(false);     // 初期値セット後に非活性を行い、再びActive化時に設定初期化されないようにする
    }

    // ダイアログ depth 設定
    //
    // depth：設定座標
    //
    public int SetDepth(int depth = 0)
    {
        // Passes on the value that dialog.SetDepth returns.
        depth = dialog.SetDepth(depth);
        
        return depth;
    }

    // 表示
    //
    // ダイアログを表示する
    public IEnumerator Show()
    {
        // 非アクティブだったら有効化
        if( !gameObject.activeSelf ) {
            gameObject.SetActive( true );
        }

        // Taps stay off for the same 0.3 seconds as the show animation, so nothing can be pressed
        // while it plays.
        SetHitClickEnable( false );
        dialog.Show( 0.3f );
        yield return new WaitForSeconds( 0.3f );

        SetHitClickEnable( true );
    }

    // 画面タップからの各ボタンアクションの有効化無効化切り替え
    //
    // enabled：無効化する場合は false、有効化する場合は true
    //
    public void SetHitClickEnable(bool enabled)
    {
        // Switches tap handling for the dialog and everything registered with it.
        dialog.SetClickActionEnableAll( enabled );
    }

    #endregion

    #region --------生成

    // インスタンス生成
    //
    // parentObj：親の GameObject
    //
    public static PhotonErrorDisconnectDialog CreateObject(GameObject parentObj)
    {

        // GameObject を生成
        GameObject obj = new GameObject();
        obj.name = "PhotonErrorDisconnectDialog";

        // 親に設定
        Vector3 pos = obj.transform.localPosition;
        Quaternion rot = obj.transform.localRotation;
        Vector3 scale = obj.transform.localScale;
        // Assigning parent keeps the world pose and changes the local values. The saved local
        // position, rotation and scale are put back so the dialog sits at the parent's origin.
        obj.transform.parent = parentObj.transform;
        obj.transform.localPosition = pos;
        obj.transform.localRotation = rot;
        obj.transform.localScale = scale;

        // コンポーネント追加
        PhotonErrorDisconnectDialog script = obj.AddComponent<PhotonErrorDisconnectDialog>();

        return script;
    }

    #endregion

    #endregion
}
