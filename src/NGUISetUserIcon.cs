/*
 * Shows the player's icon and runs the flow that replaces it with a picture from the device.
 * Clicking the icon opens a warning dialog, and its confirm button opens the native file picker.
 * The picker's result goes to OnFinishDialog and, for an existing file, on to
 * StartConnectChangeIcon, which uploads the image as PNG and updates the icon cache and user data.
 * Each failure checked here, and a cancel in the picker, shows the message dialog, whose click
 * hides it and calls onFinish. Success and the warning's cancel button also end in onFinish. Init
 * must run first, because it builds all three dialogs and the connector.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class NGUISetUserIcon : MonoBehaviour {
    /// <summary>
    /// Shown for any picker cancel on every platform, because OnFinishDialog does not check the
    /// platform.
    /// </summary>
    const string IOS_CANCEL_MSG = "画像の選択が行えない場合には\niPhoneの設定をご確認ください。\n\n[設定]→[プライバシー]→\n[写真]から「花札 Online」の\n設定をオンにしてください。";
    const string COMMON_CANCEL_MSG = "キャンセルしました。";
    const string COMMON_ERROR_MSG = "エラーが発生しました。\n\nアイコンの設定に\n失敗しました。";
    /// <summary>
    /// Coroutines wait these durations after starting a Show or Hide, so the next step begins once
    /// the animation ends.
    /// </summary>
    const float WARNING_DIALOG_ANIME_TIME = 0.3f;
    const float MESSAGE_DIALOG_ANIME_TIME = 0.3f;
    /// <summary>
    /// The warning dialog's two texts are fixed in these parameter sets, with the help text above
    /// the centre and the notice below it.
    /// </summary>
    static readonly Dictionary<CommonNGUILabel.ParamType, object> HELP_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>() {
        { CommonNGUILabel.ParamType.COLOR, Color.white },
        { CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Top },
        { CommonNGUILabel.ParamType.SIZE, 32 },
        { CommonNGUILabel.ParamType.POS, new Vector3(0, 250f, 0) },
        { CommonNGUILabel.ParamType.WIDTH, 560 },
        { CommonNGUILabel.ParamType.HEIGHT, 200 },
        { CommonNGUILabel.ParamType.TEXT, "公序良俗に反した画像、\nまたは不快な画像をアイコンに\n使用しないでください。\n\n詳細はヘルプをご確認ください。" },
    };
    static readonly Dictionary<CommonNGUILabel.ParamType, object> CONFIRM_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>() {
        { CommonNGUILabel.ParamType.COLOR, Color.white },
        { CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Top },
        { CommonNGUILabel.ParamType.SIZE, 32 },
        { CommonNGUILabel.ParamType.POS, new Vector3(0, -70f, 0) },
        { CommonNGUILabel.ParamType.WIDTH, 560 },
        { CommonNGUILabel.ParamType.HEIGHT, 150 },
        { CommonNGUILabel.ParamType.TEXT, "悪質な画像が確認された場合には\nアカウントの停止などの\n処置をとらせていただきます。" },
    };

    [SerializeField]
	UISprite bgSp;
    [SerializeField]
    UITexture iconTex;
    [SerializeField]
    UISprite frameSp;
    CommonNGUIDialog warningDialog;
    CommonNGUIDialog messageDialog;
    NGUIConnectDialog connectDialog;
    ConnectObject connector;
    System.Action onStart;
    System.Action onFinish;

    /// <summary>
    /// Callback from the native file picker. A cancel wins even when a path is given, then a
    /// missing or empty path is rejected, and only an existing file goes on to the upload.
    /// </summary>
    void OnFinishDialog(string filePath, bool cancel) {
        if (Debug.isDebugBuild) Debug.Log("OnFinishDialog filePath:" + filePath + " cancel:" + cancel);
        if (cancel) {//キャンセル
            StartCoroutine(ShowMessageDialog(IOS_CANCEL_MSG));
            return;
        }
        if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath)) {//値が未設定 or ファイルが存在しない
            StartCoroutine(ShowMessageDialog(COMMON_CANCEL_MSG));
            return;
        }
        StartCoroutine(StartConnectChangeIcon(filePath));
    }

    IEnumerator StartConnectChangeIcon(string filePath) {
        // The warning dialog is hidden before anything else, so it is gone whether the upload
        // succeeds or fails.
        warningDialog.Hide(WARNING_DIALOG_ANIME_TIME);
        yield return new WaitForSeconds(WARNING_DIALOG_ANIME_TIME);

        // The file is read in full and turned into a texture by UserIconCache.CreateTexture. A
        // null result stops here, before any network call.
        byte[] iconBytes = File.ReadAllBytes(filePath);
        Texture2D icon = UserIconCache.CreateTexture(iconBytes);
        if (icon == null) {
            if (Debug.isDebugBuild) StartCoroutine(ShowMessageDialog("エラーが発生しました。\n\nアイコンの設定に\n失敗しました。\nicon error"));
            else StartCoroutine(ShowMessageDialog(COMMON_ERROR_MSG));//エラー
            yield break;
        }
        // The connect dialog is shown only if it is not already up, and later hidden only if it is
        // still up.
        if (!connectDialog.gameObject.activeSelf) {
            yield return StartCoroutine(connectDialog.Show(0.5f));
        }
        //ConnectObject
        connector.Init(ConnectObject.ConnectType.CHNAGE_ICON);
        string userId = UserData.instance.userInfo.userId;
        connector.SetTypeFormData("userid", userId);
        connector.SetTypeFormData("appver", 3);
        // The icon is sent as PNG encoded again from the texture, not as the original file bytes.
        connector.SetTypeFormData("icon", icon.EncodeToPNG());
        connector.Connect(3);
        // Polls isDone every 0.1 seconds until the request finishes.
        while (connector.isDone == false) {
            yield return new WaitForSeconds(0.1f);
        }
        if (connectDialog.gameObject.activeSelf) {
            yield return StartCoroutine(connectDialog.Hide(0.5f));
        }
        if (connector.errorFlg) {
            if (Debug.isDebugBuild) StartCoroutine(ShowMessageDialog("エラーが発生しました。\n\nアイコンの設定に\n失敗しました。\nconnect error"));
            else StartCoroutine(ShowMessageDialog(COMMON_ERROR_MSG));//エラー
            yield break;
        }
        //キャッシュ更新
        UserIconCache.instance.SetCache(userId, UserData.instance.userInfo.iconVer, icon);
        //データ更新
        if (Debug.isDebugBuild) Debug.Log("iconState:" + UserData.instance.userInfo.iconState);
        UserData.instance.userInfo.iconState = 1;
        // UpdateIcon then reads the newly cached texture back for the current user id.
        UpdateIcon();
        if (onFinish != null) onFinish();
    }

    /// <summary>
    /// Falls back to the default icon when the cache has nothing for the current user id.
    /// </summary>
    void UpdateIcon() {
        Texture2D icon = UserIconCache.instance.GetUserIcon(UserData.instance.userInfo.userId);
        if (icon == null) {
            icon = UserIconCache.instance.GetDefaultIcon();
        }
        iconTex.mainTexture = icon;
    }

    /// <summary>
    /// Turns off the icon's collider so repeated taps cannot stack dialogs. Nothing in this class
    /// turns it back on, so the caller does that through SetClickActionEnable.
    /// </summary>
    void OnIconClick(GameObject go) {
        SoundManager.instance.PlaySe(SoundManager.SeType.SELECT);
        SetClickActionEnable(false);

        if (onStart != null) {
            onStart();
        }

        StartCoroutine(ShowConfirmDialog());
    }

    /// <summary>
    /// The warning's buttons are blocked for the length of the fade-in.
    /// </summary>
    IEnumerator ShowConfirmDialog() {
        warningDialog.SetClickActionEnableAll(false);
        warningDialog.Show(WARNING_DIALOG_ANIME_TIME);
        yield return new WaitForSeconds(WARNING_DIALOG_ANIME_TIME);
        warningDialog.SetClickActionEnableAll(true);
    }

    /// <summary>
    /// Reached from the warning's cancel button; it ends the flow without any message.
    /// </summary>
    IEnumerator HideConfirmDialog() {
        warningDialog.SetClickActionEnableAll(false);
        warningDialog.Hide(WARNING_DIALOG_ANIME_TIME);
        yield return new WaitForSeconds(WARNING_DIALOG_ANIME_TIME);
        if (onFinish != null) {
            onFinish();
        }
    }

    /// <summary>
    /// This can run while the warning is still open, for example after a picker cancel, so the
    /// warning is hidden first. The click action is set again on each call, replacing the previous
    /// one.
    /// </summary>
    IEnumerator ShowMessageDialog(string msg) {
        if (warningDialog.gameObject.activeSelf) {
            warningDialog.Hide(WARNING_DIALOG_ANIME_TIME);
            yield return new WaitForSeconds(WARNING_DIALOG_ANIME_TIME);
        }
        messageDialog.SetClickAction(delegate() {
            StartCoroutine(OnMessageDialogClick());
        });
        messageDialog.SetClickActionEnableAll(false);
        messageDialog.SetMessage(msg);
        messageDialog.Show(MESSAGE_DIALOG_ANIME_TIME);
        yield return new WaitForSeconds(MESSAGE_DIALOG_ANIME_TIME);
        messageDialog.SetClickActionEnableAll(true);
    }

    IEnumerator OnMessageDialogClick() {
        messageDialog.Hide(MESSAGE_DIALOG_ANIME_TIME);
        yield return new WaitForSeconds(MESSAGE_DIALOG_ANIME_TIME);
        if (onFinish != null) {
            onFinish();
        }
    }

    /// <summary>
    /// Opens the help page in the system browser through Application.OpenURL.
    /// </summary>
    void JumpWebHelp() {
        Application.OpenURL("http://app.help.example/help/99.html#99");
    }

    /// <summary>
    /// Each dialog is created under uiPanel rather than under this object, so it is placed within
    /// the panel and not relative to the icon.
    /// </summary>
    public void Init(UIPanel uiPanel, System.Action onStart = null, System.Action onFinish = null, int dialogDepth = 0) {
        this.onStart = onStart;
        this.onFinish = onFinish;

        UIEventListener.Get(gameObject).onClick = OnIconClick;

        messageDialog = CommonNGUIDialog.CreateObject(uiPanel.gameObject, false);
        messageDialog.Init(true);
        messageDialog.SetSize(500, 350);
        // The final depths come from SetDialogDepth(10) at the end of Init, which reassigns all
        // three dialogs in this same order.
        dialogDepth = messageDialog.SetDepth(dialogDepth);

        warningDialog = CommonNGUIDialog.CreateObject(uiPanel.gameObject, false);
        warningDialog.Init(true);
        warningDialog.transform.localPosition = Vector3.zero;
        warningDialog.SetSize(600, 600);

        CommonNGUILabel label = CommonNGUILabel.CreateObject(warningDialog.gameObject, true);
        label.SetParam(HELP_LABEL_PARAM);
        warningDialog.AddLabel("help", label);

        label = CommonNGUILabel.CreateObject(warningDialog.gameObject, true);
        label.SetParam(CONFIRM_LABEL_PARAM);
        warningDialog.AddLabel("confirm", label);

        CommonNGUIButton helpButton = CommonNGUIButton.CreateObject(warningDialog.gameObject, true);
        helpButton.SetLabel(CommonNGUIButton.ImageIndex.HELP);
        // The help button sits at the centre between the two texts; confirm and cancel share y
        // -250, on the right and left.
        helpButton.transform.localPosition = Vector3.up * 0f;
        helpButton.transform.localScale = Vector3.one * 0.8f;
        helpButton.SetClickAction(() => { JumpWebHelp(); });
        helpButton.SetSeType(SoundManager.SeType.SELECT);
        warningDialog.AddButton("help", helpButton);

        CommonNGUIButton applyButton = CommonNGUIButton.CreateObject(warningDialog.gameObject, true);
        applyButton.SetLabel(CommonNGUIButton.ImageIndex.KAKUNIN);
        applyButton.transform.localPosition = new Vector3(150, -250f, 0);
        applyButton.transform.localScale = Vector3.one * 0.8f;
        applyButton.SetClickAction(() => {
            // The native picker calls OnFinishDialog with the chosen path and a cancel flag.
            DialogPlugin.instance.ShowFileSelectDialog(OnFinishDialog);
        });
        applyButton.SetSeType(SoundManager.SeType.SELECT);
        warningDialog.AddButton("confirm", applyButton);

        CommonNGUIButton cancelButton = CommonNGUIButton.CreateObject(warningDialog.gameObject, true);
        cancelButton.SetLabel(CommonNGUIButton.ImageIndex.CANCEL);
        cancelButton.transform.localPosition = new Vector3(-150, -250f, 0);
        cancelButton.transform.localScale = Vector3.one * 0.8f;
        cancelButton.SetClickAction(() => { StartCoroutine(HideConfirmDialog()); });
        cancelButton.SetSeType(SoundManager.SeType.CANCEL);
        warningDialog.AddButton("cancel", cancelButton);

        dialogDepth = warningDialog.SetDepth(dialogDepth);

        connectDialog = NGUIConnectDialog.CreateObject(uiPanel.gameObject);
        connectDialog.Init();
        dialogDepth = connectDialog.SetDepth(dialogDepth);

        // One connector is created here and reused by every upload.
        connector = ConnectObject.CreateObject();
        connector.Init(ConnectObject.ConnectType.CHNAGE_ICON);

        UpdateIcon();
        SetDepth(0);
        //messageDialog と warningDialog より connectDialogの方が深い所に配置する
        SetDialogDepth(10);
    }

    /// <summary>
    /// Base, icon and frame take three consecutive depths, and the next free one is returned:
    /// SetDepth(0) gives 0, 1 and 2 and returns 3.
    /// </summary>
    public int SetDepth(int depth) {
        bgSp.depth = depth++;
        iconTex.depth = depth++;
        frameSp.depth = depth++;
        return depth;
    }

    /// <summary>
    /// Chains the dialogs in the order message, warning, connect, each starting where the previous
    /// one returned, so the connect dialog gets the highest values. Null dialogs are skipped, so a
    /// call before Init returns depth unchanged.
    /// </summary>
    public int SetDialogDepth(int depth) {
        if (messageDialog != null) depth = messageDialog.SetDepth(depth);
        if (warningDialog != null) depth = warningDialog.SetDepth(depth);
        if (connectDialog != null) depth = connectDialog.SetDepth(depth);
        return depth;
    }

    /// <summary>
    /// Expects a BoxCollider on this object; passing true is how a caller makes the icon clickable
    /// again after a flow.
    /// </summary>
    public void SetClickActionEnable(bool enabled) {
        gameObject.GetComponent<BoxCollider>().enabled = enabled;
    }

    /// <summary>
    /// Unlike the other factories, this one does not set the active state, so the object keeps the
    /// prefab's own.
    /// </summary>
    public static NGUISetUserIcon CreateObject(GameObject parentObj) {
        string FileName = "Prefabs/Common/NGUISetUserIcon";
        GameObject prefab = (GameObject)Instantiate(Resources.Load(FileName), Vector3.zero, parentObj.transform.localRotation);
        Vector3 pos = prefab.transform.localPosition;
        Quaternion rot = prefab.transform.localRotation;
        Vector3 scale = prefab.transform.localScale;

        prefab.transform.parent = parentObj.transform;
        prefab.transform.localPosition = pos;
        prefab.transform.localRotation = rot;
        prefab.transform.localScale = scale;
        return prefab.GetComponent<NGUISetUserIcon>();
    }
}
