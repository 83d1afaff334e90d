/*
 * Shows a confirmation dialog that offers to open another app and reports through a callback
 * whether a launch was requested. Init builds the dialog, two buttons and two labels. SetData then
 * fills the labels and stores the app id and store address that OnLaunch reads when the launch
 * button is pressed. OnLaunch opens the app if it is installed and the store page otherwise, while
 * the cancel button runs the caller's cancel action directly. CreateObject instantiates a prefab
 * that must carry this component, and Init must follow before SetData, Show or Hide.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NGUILaunchAppDialog : MonoBehaviour {
    const int DIALOG_WIDTH = 600;
    const int DIALOG_HEIGHT = 560;

    /// <summary>
    /// The two buttons sit side by side, 150 units left and right of centre, near the bottom edge
    /// of the 560-high dialog.
    /// </summary>
    static readonly Vector3 LAUNCH_BUTTON_POS = new Vector3(150f, -220f, 0f);
    static readonly Vector3 CANCEL_BUTTON_POS = new Vector3(-150f, -220f, 0f);
    /// <summary>
    /// Layout settings for the title label are shared by every instance; SetData adds the text
    /// separately.
    /// </summary>
    static readonly Dictionary<CommonNGUILabel.ParamType, object> TITLE_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>() {
        { CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Center },
        { CommonNGUILabel.ParamType.POS, new Vector3(0f, 220f, 0f) },
        { CommonNGUILabel.ParamType.COLOR, Color.white },
        { CommonNGUILabel.ParamType.SIZE, 40 },
        { CommonNGUILabel.ParamType.WIDTH, 580 },
        { CommonNGUILabel.ParamType.HEIGHT, 43 },
    };
    static readonly Dictionary<CommonNGUILabel.ParamType, object> MESSAGE_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>() {
        { CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Center },
        { CommonNGUILabel.ParamType.POS, new Vector3(0f, 0f, 0f) },
        { CommonNGUILabel.ParamType.COLOR, Color.white },
        { CommonNGUILabel.ParamType.SIZE, 32 },
        { CommonNGUILabel.ParamType.WIDTH, 580 },
        { CommonNGUILabel.ParamType.HEIGHT, 300 },
    };

    CommonNGUIDialog dialog;
    CommonNGUIButton launchButton;
    CommonNGUIButton cancelButton;
    CommonNGUILabel titleLabel;
    CommonNGUILabel messageLabel;

    /// <summary>
    /// These stay empty until SetData runs, and an empty appId makes OnLaunch report false at once.
    /// </summary>
    string appId = string.Empty;
    string storeUrl = string.Empty;

    /// <summary>
    /// Called at most once per OnLaunch: false when nothing could be opened, true after an open
    /// request was made.
    /// </summary>
    System.Action<bool> onFinishLaunch;

    /// <summary>
    /// A true result means a launch or store page was requested, not that it opened, because the
    /// results of LaunchApp and OpenURL are not checked.
    /// </summary>
    void OnLaunch() {
        if (string.IsNullOrEmpty(appId)) {
            if (onFinishLaunch != null) onFinishLaunch(false);
            return;
        }
        if (NativeUtilLib.CheckInstalled(appId)) {
            if (Debug.isDebugBuild) Debug.Log("Launch App");
            NativeUtilLib.LaunchApp(appId);
        } else {
            if (!string.IsNullOrEmpty(storeUrl)) {
                if (Debug.isDebugBuild) Debug.Log("Launch Store");

                // On iPhone, storeUrl is used as a full address. Elsewhere it is appended to a
                // market URI prefix, so on those platforms it must hold only the package id.
                bool isIPhone = Application.platform == RuntimePlatform.IPhonePlayer;
                string url = isIPhone ? storeUrl : "market://details?id=" + storeUrl;
                Application.OpenURL(url);
            } else {
                // Without a store address there is nowhere to send the user, so the callback gets
                // false and the true call below is skipped.
                if (Debug.isDebugBuild) Debug.Log("Launch Store error storeUrl null or empty");
                if (onFinishLaunch != null) onFinishLaunch(false);
                return;
            }
        }
        if (onFinishLaunch != null) onFinishLaunch(true);
    }

    /// <summary>
    /// Both callbacks may be null. The launch button always runs OnLaunch, which checks
    /// onFinishLaunch for null before calling it.
    /// </summary>
    public void Init(System.Action<bool> onFinishLaunch = null, System.Action onFinishCancel = null) {
        this.onFinishLaunch = onFinishLaunch;

        dialog = CommonNGUIDialog.CreateObject(gameObject, true);
        dialog.Init(false);
        dialog.SetSize(DIALOG_WIDTH, DIALOG_HEIGHT);

        launchButton = CommonNGUIButton.CreateObject(gameObject, true);
        launchButton.SetLabel(CommonNGUIButton.ImageIndex.ASOBU);
        launchButton.SetSeType(SoundManager.SeType.SELECT);
        launchButton.SetBgImage(CommonNGUIButton.BgIndex.BG_1);
        launchButton.SetBgSize(262, 95);
        launchButton.transform.localScale = Vector3.one * 0.9f;
        launchButton.SetClickAction(new System.Action(() => { OnLaunch(); }));
        launchButton.transform.localPosition = LAUNCH_BUTTON_POS;
        dialog.AddButton("launch", launchButton);

        cancelButton = CommonNGUIButton.CreateObject(gameObject, true);
        cancelButton.SetLabel(CommonNGUIButton.ImageIndex.ASOBANAI);
        cancelButton.SetSeType(SoundManager.SeType.CANCEL);
        cancelButton.SetBgImage(CommonNGUIButton.BgIndex.BG_1);
        cancelButton.SetBgSize(262, 95);
        cancelButton.transform.localScale = Vector3.one * 0.9f;
        // The cancel action is passed straight through, so no result callback fires on cancel.
        cancelButton.SetClickAction(onFinishCancel);
        cancelButton.transform.localPosition = CANCEL_BUTTON_POS;
        dialog.AddButton("cancel", cancelButton);

        titleLabel = CommonNGUILabel.CreateObject(gameObject, true);
        titleLabel.SetParam(NGUILaunchAppDialog.TITLE_LABEL_PARAM);
        dialog.AddLabel("title", titleLabel);

        messageLabel = CommonNGUILabel.CreateObject(gameObject, true);
        messageLabel.SetParam(NGUILaunchAppDialog.MESSAGE_LABEL_PARAM);
        dialog.AddLabel("message", messageLabel);

        // Init does not deactivate the object; its starting state comes from CreateObject's
        // activeFlg.
        SetDepth();
    }

    public int SetDepth(int depth = 0) {
        depth = dialog.SetDepth(depth);
        return depth;
    }

    public IEnumerator Show(float time = 0.3f) {
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }
        SetHitEnable(false);
        // The fade always lasts 0.3 seconds whatever time is passed; time only controls how long
        // clicks stay blocked.
        dialog.Fade(1f, 0.3f);
        yield return new WaitForSeconds(time);
        SetHitEnable(true);
    }

    public IEnumerator Hide(float time = 0.3f) {
        SetHitEnable(false);
        dialog.Fade(0f, 0.3f);
        yield return new WaitForSeconds(time);
    }

    public void SetHitEnable(bool enabled) {
        dialog.SetClickActionEnableAll(enabled);
    }

    /// <summary>
    /// Must follow Init, because the labels are created there. The ids are stored as given, so null
    /// or empty values reach the checks in OnLaunch.
    /// </summary>
    public void SetData(string appId, string storeUrl, string title, string message) {
        this.appId = appId;
        this.storeUrl = storeUrl;

        titleLabel.SetParam(CommonNGUILabel.ParamType.TEXT, title);
        messageLabel.SetParam(CommonNGUILabel.ParamType.TEXT, message);
    }

    /// <summary>
    /// Loads the prefab from Resources, spawns it at the origin with the parent's local rotation,
    /// then reparents it. Setting parent keeps the world pose, so the prefab's local position,
    /// rotation and scale are saved first and restored afterwards. The object starts inactive
    /// unless activeFlg is true.
    /// </summary>
    public static NGUILaunchAppDialog CreateObject(GameObject parentObj, bool activeFlg = false) {
        string FileName = "Prefabs/Common/NGUILaunchAppDialog";
        GameObject prefab = (GameObject)Instantiate(Resources.Load(FileName), Vector3.zero, parentObj.transform.localRotation);
        Vector3 pos = prefab.transform.localPosition;
        Quaternion rot = prefab.transform.localRotation;
        Vector3 scale = prefab.transform.localScale;

        prefab.transform.parent = parentObj.transform;
        prefab.transform.localPosition = pos;
        prefab.transform.localRotation = rot;
        prefab.transform.localScale = scale;
        prefab.gameObject.SetActive(activeFlg);
        return prefab.GetComponent<NGUILaunchAppDialog>();
    }
}
