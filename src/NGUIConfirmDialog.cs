/*
 * Runs a prefab-based message dialog with a confirm button and a back button, registered with the
 * frame under the keys "confirm", "back" and "msg". Init must run first, because every other
 * method looks these parts up through the frame. SetType then chooses the mode: NONE hides both
 * buttons and gives the frame itself the confirm action, CONFIRM shows only a centred confirm
 * button, and CONFIRM_BACK shows both. The type stored by SetType also decides how SetHitEnable
 * treats the frame's collider. Show activates the object and disables input until the transition
 * ends; Hide deactivates it afterwards.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


public class NGUIConfirmDialog : MonoBehaviour {

    /// <summary>
    /// In NONE no button is shown, and a tap on the frame itself runs the confirm action.
    /// </summary>
    public enum ConfirmType {
        NONE,
        CONFIRM,                // 確認(もとに戻るメソッドは別途設定して使用してください)
        CONFIRM_BACK,           // 確認・戻る
    }

    private CommonNGUIDialog dialog;
    /// <summary>
    /// Holds NONE, the enum's first member, until SetType is called; SetHitEnable reads it on every
    /// call.
    /// </summary>
    private ConfirmType confirmType;

    //------------------
    // 定数
    //------------------
    private static readonly Vector3 BUTTON_POS_LEFT = new Vector3(-150.0f, -140.0f, 0.0f);
    /// <summary>
    /// Confirm is centred when it is the only button; for two buttons, back goes 150 left and
    /// confirm 150 right, all 140 below centre.
    /// </summary>
    private static readonly Vector3 BUTTON_POS_CENTOR = new Vector3(0.0f, -140.0f, 0.0f);
    private static readonly Vector3 BUTTON_POS_RIGHT = new Vector3(150.0f, -140.0f, 0.0f);

    /// <summary>
    /// This table has no text entry, so the message comes from a later SetMessage call; it is
    /// static and shared by every instance.
    /// </summary>
    private static readonly Dictionary<CommonNGUILabel.ParamType, object> DEFAULT_MESSAGE_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>()
    {
        {CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Top},
        {CommonNGUILabel.ParamType.POS, new Vector3(0.0f, 160.0f, 0.0f)},
        {CommonNGUILabel.ParamType.COLOR, Color.white},
        {CommonNGUILabel.ParamType.SIZE, 36},
        {CommonNGUILabel.ParamType.WIDTH, 560},
        {CommonNGUILabel.ParamType.HEIGHT, 300},
    };


    /// <summary>
    /// 初期化
    /// </summary>
    public void Init() {

        CommonNGUIButton confirmButton = CommonNGUIButton.CreateObject(gameObject);
        confirmButton.SetLabel(CommonNGUIButton.ImageIndex.KAKUNIN);
        confirmButton.SetSeType(SoundManager.SeType.SELECT);

        CommonNGUIButton backButton = CommonNGUIButton.CreateObject(gameObject);
        backButton.SetLabel(CommonNGUIButton.ImageIndex.MODORU);
        backButton.SetSeType(SoundManager.SeType.CANCEL);

        CommonNGUILabel msgLabel = CommonNGUILabel.CreateObject(gameObject);
        msgLabel.SetParam(DEFAULT_MESSAGE_PARAM);

        // ダイアログ作成
        dialog = CommonNGUIDialog.CreateObject(gameObject);
        dialog.Init(false, 0.8f);
        // The frame's hit area is sized to UIRoot's width and height rather than to a dialog box
        // size.
        dialog.SetHitSize(UIRoot.Width, UIRoot.Height);
        dialog.AddLabel("msg", msgLabel);
        dialog.AddButton("confirm", confirmButton);
        dialog.AddButton("back", backButton);

        // Depth is numbered after all three children are registered with the frame.
        SetDepth();
    }

    /// <summary>
    /// 深度設定
    /// </summary>
    /// <param name="depth">深度</param>
    public int SetDepth(int depth = 0) {

        depth = dialog.SetDepth(depth);

        return depth;
    }


    /// <summary>
    /// Switches every click action first. In the button modes, enabling also turns off the frame's
    /// own collider. Disabling never turns that collider back on, and in NONE the frame's collider
    /// is left as the frame set it, since the frame itself is the tap target.
    /// </summary>
    public void SetHitEnable(bool enabled) {

        dialog.SetClickActionEnableAll(enabled);

        if (confirmType != ConfirmType.NONE) {

            if (enabled) {
                // 戻るが表示されている or 確認のみの場合は、
                // ダイアログの空間を戻るが選択できるようにヒット処理OFF
                dialog.GetComponent<Collider>().enabled = false;
            }
        }
    }


    /// <summary>
    /// 表示
    /// </summary>
    public IEnumerator Show(float time) {

        // Hide leaves the object inactive, so Show reactivates it before the frame plays its show.
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        SetHitEnable(false);

        dialog.Show(time);

        // Input returns 0.1 s after the animation ends, so a tap made while the dialog is still
        // appearing cannot fire an action.
        yield return new WaitForSeconds(time + 0.1f);

        SetHitEnable(true);
    }


    /// <summary>
    /// 非表示
    /// </summary>
    public IEnumerator Hide(float time) {

        SetHitEnable(false);

        dialog.Hide(time);

        yield return new WaitForSeconds(time + 0.1f);

        // Deactivation waits until the hide animation and its 0.1 s margin have finished, so the
        // fade is not cut short.
        gameObject.SetActive(false);
    }


    /// <summary>
    /// ダイアログタイプ設定
    /// </summary>
    public void SetType(ConfirmType confirmType, System.Action onConfirm, System.Action onBack = null) {

        // The type is stored first so that SetHitEnable calls made after this point use the new
        // mode.
        this.confirmType = confirmType;

        // These lookups use the keys registered in Init, so SetType only works after Init.
        CommonNGUIButton confirmButton = dialog.GetButton("confirm");
        CommonNGUIButton backButton = dialog.GetButton("back");

        switch (confirmType) {

            case ConfirmType.NONE:

                confirmButton.gameObject.SetActive(false);
                backButton.gameObject.SetActive(false);

                // With both buttons hidden, onConfirm is attached to the frame itself, so a tap
                // anywhere on it confirms.
                dialog.SetClickAction(onConfirm);

                break;

            case ConfirmType.CONFIRM:

                confirmButton.gameObject.SetActive(true);
                backButton.gameObject.SetActive(false);

                // In the button modes the frame-level action is switched off so that only the
                // buttons respond; onBack is ignored when only confirm is shown.
                dialog.SetClickActionEnable(false);

                confirmButton.transform.localPosition = BUTTON_POS_CENTOR;
                confirmButton.SetClickAction(onConfirm);

                break;

            case ConfirmType.CONFIRM_BACK:

                confirmButton.gameObject.SetActive(true);
                backButton.gameObject.SetActive(true);

                dialog.SetClickActionEnable(false);

                confirmButton.transform.localPosition = BUTTON_POS_RIGHT;
                backButton.transform.localPosition = BUTTON_POS_LEFT;

                confirmButton.SetClickAction(onConfirm);
                // onBack is attached as given, and it is null when the default argument is used.
                backButton.SetClickAction(onBack);

                break;
        }
    }


    /// <summary>
    /// ダイアログタイプ : NONE 設定
    /// </summary>
    public void SetTypeNone(System.Action onConfirm) {

        SetType(ConfirmType.NONE, onConfirm);
    }

    /// <summary>
    /// ダイアログタイプ : CONFIRM 設定
    /// </summary>
    public void SetTypeConfirmOnly(System.Action onConfirm) {

        SetType(ConfirmType.CONFIRM, onConfirm);
    }

    /// <summary>
    /// ダイアログタイプ : CONFIRM_BACK 設定
    /// </summary>
    public void SetTypeConfirmBack(System.Action onConfirm, System.Action onBack) {

        SetType(ConfirmType.CONFIRM_BACK, onConfirm, onBack);
    }


    /// <summary>
    /// メッセージ設定
    /// </summary>
    public void SetMessage(string message) {

        // Only the text changes; position, size and colour keep whatever was set last.
        CommonNGUILabel msgLabel = dialog.GetLabel("msg");

        msgLabel.SetParam(CommonNGUILabel.ParamType.TEXT, message);
    }


    /// <summary>
    /// メッセージパラメータ設定
    /// </summary>
    public void SetMessageParam(CommonNGUILabel.ParamType type, object val) {

        CommonNGUILabel msgLabel = dialog.GetLabel("msg");

        msgLabel.SetParam(type, val);
    }


    /// <summary>
    /// メッセージパラメータ設定
    /// </summary>
    public void SetMessageParam(Dictionary<CommonNGUILabel.ParamType, object> dicParam) {

        CommonNGUILabel msgLabel = dialog.GetLabel("msg");

        msgLabel.SetParam(dicParam);
    }


    /// <summary>
    /// オブジェクト生成
    /// </summary>
    /// <param name="parentObj">親オブジェクト</param>
    /// <returns>生成オブジェクト</returns>
    public static NGUIConfirmDialog CreateObject(GameObject parentObj, bool activeFlg = false) {

        // リソースからゲームオブジェクト生成
        string PREFAB_PATH = "Prefabs/Common/NGUIConfirmDialog";
        // The prefab is created at world origin with the parent's local rotation, and its local
        // pose is restored under the parent below.
        GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load(PREFAB_PATH), Vector3.zero, parentObj.transform.localRotation);

        // 位置調整
        Vector3 pos = obj.transform.localPosition;
        Quaternion q = obj.transform.localRotation;
        Vector3 scl = obj.transform.localScale;
        obj.transform.parent = parentObj.transform;
        obj.transform.localPosition = pos;
        obj.transform.localRotation = q;
        obj.transform.localScale = scl;

        // activeFlg defaults to false, so a new dialog stays hidden until Show activates it.
        obj.SetActive(activeFlg);

        return obj.GetComponent<NGUIConfirmDialog>();
    }
}
