/*
 * Builds a four-button modal dialog at runtime and gives each button an action supplied by the
 * caller. CreateObject makes an empty child object under the given parent and adds this component.
 * Init must run next, because it creates the dialog that SetDepth, Show, Hide and SetHitEnable all
 * forward to. Init leaves the object inactive; Show activates it and fades it in with clicks
 * blocked, and Hide blocks clicks while it fades out. Show and Hide are coroutines and only wait
 * when run through StartCoroutine.
 */
using UnityEngine;
using System.Collections;

public class NGUIInheritSelectDialog : MonoBehaviour {
    const int DIALOG_WIDTH = 400;
    const int DIALOG_HEIGHT = 440;
    const int BUTTON_WIDTH = 282;
    const int BUTTON_HEIGHT = 102;
    const float BUTTON_SCALE = 0.65f;
    /// <summary>
    /// The buttons are stacked in one column 100 units apart, from help at the top (y 150) to back
    /// at the bottom (y -150).
    /// </summary>
    static readonly Vector3 BUTTON_HELP_POS = new Vector3(0, 150, 0);
    static readonly Vector3 BUTTON_CONFIRM_POS = new Vector3(0, 50, 0);
    static readonly Vector3 BUTTON_INPUT_POS = new Vector3(0, -50, 0);
    static readonly Vector3 BUTTON_BACK_POS = new Vector3(0, -150, 0);

    CommonNGUIDialog dialog;
    CommonNGUIButton helpButton;
    CommonNGUIButton confirmButton;
    CommonNGUIButton inputButton;
    CommonNGUIButton backButton;

    /// <summary>
    /// Each action is passed to its button as given. Only the back button uses the cancel sound
    /// effect; the other three use select.
    /// </summary>
    public void Init(System.Action onHelp, System.Action onConfirm, System.Action onInput, System.Action onBack) {
        dialog = CommonNGUIDialog.CreateObject(gameObject, true);
        dialog.Init(true);
        dialog.SetSize(DIALOG_WIDTH, DIALOG_HEIGHT);

        helpButton = CommonNGUIButton.CreateObject(gameObject, true);
        helpButton.SetLabel(CommonNGUIButton.ImageIndex.HELP);
        helpButton.SetBgSize(BUTTON_WIDTH, BUTTON_HEIGHT);
        helpButton.SetSeType(SoundManager.SeType.SELECT);
        helpButton.SetClickAction(onHelp);
        helpButton.transform.localPosition = BUTTON_HELP_POS;
        // The 282x102 background is scaled by 0.65, so each button covers about 183x66 units,
        // which fits inside the 100-unit spacing.
        helpButton.transform.localScale = Vector3.one * BUTTON_SCALE;
        dialog.AddButton("help", helpButton);

        confirmButton = CommonNGUIButton.CreateObject(gameObject, true);
        confirmButton.SetLabel(CommonNGUIButton.ImageIndex.CODE_KAKUNIN);
        confirmButton.SetBgSize(BUTTON_WIDTH, BUTTON_HEIGHT);
        confirmButton.SetSeType(SoundManager.SeType.SELECT);
        confirmButton.SetClickAction(onConfirm);
        confirmButton.transform.localPosition = BUTTON_CONFIRM_POS;
        confirmButton.transform.localScale = Vector3.one * BUTTON_SCALE;
        dialog.AddButton("confirm", confirmButton);

        inputButton = CommonNGUIButton.CreateObject(gameObject, true);
        inputButton.SetLabel(CommonNGUIButton.ImageIndex.CODE_NYURYOKU);
        inputButton.SetBgSize(BUTTON_WIDTH, BUTTON_HEIGHT);
        inputButton.SetSeType(SoundManager.SeType.SELECT);
        inputButton.SetClickAction(onInput);
        inputButton.transform.localPosition = BUTTON_INPUT_POS;
        inputButton.transform.localScale = Vector3.one * BUTTON_SCALE;
        dialog.AddButton("input", inputButton);

        backButton = CommonNGUIButton.CreateObject(gameObject, true);
        backButton.SetLabel(CommonNGUIButton.ImageIndex.MODORU);
        backButton.SetBgSize(BUTTON_WIDTH, BUTTON_HEIGHT);
        backButton.SetSeType(SoundManager.SeType.CANCEL);
        backButton.SetClickAction(onBack);
        backButton.transform.localPosition = BUTTON_BACK_POS;
        backButton.transform.localScale = Vector3.one * BUTTON_SCALE;
        dialog.AddButton("back", backButton);

        // Layering starts from depth 0 here; a caller that needs the dialog above other widgets
        // calls SetDepth again after Init.
        SetDepth();

        // The dialog starts hidden, and Show is the only method here that reactivates the object.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns the dialog's own result, so several widgets can be layered by feeding one return
    /// value into the next call.
    /// </summary>
    public int SetDepth(int depth = 0) {
        depth = dialog.SetDepth(depth);
        return depth;
    }

    public IEnumerator Show(float time = 0.3f) {
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }
        // Clicks stay off for the whole fade-in, so a button cannot fire while the dialog is still
        // appearing.
        SetHitEnable(false);
        dialog.Show(time);
        yield return new WaitForSeconds(time);
        SetHitEnable(true);
    }

    public IEnumerator Hide(float time = 0.3f) {
        // The object stays active after the fade-out, and clicks stay off until the next Show.
        SetHitEnable(false);
        dialog.Hide(time);
        yield return new WaitForSeconds(time);
    }

    public void SetHitEnable(bool enabled) {
        dialog.SetClickActionEnableAll(enabled);
    }

    /// <summary>
    /// Setting transform.parent keeps the world pose and rewrites the local values. So the new
    /// object's identity local position, rotation and scale are saved first and restored
    /// afterwards, which leaves it at the parent's origin. The layer is copied from the parent.
    /// </summary>
    public static NGUIInheritSelectDialog CreateObject(GameObject parentObj) {
        GameObject prefab = new GameObject("NGUIInheritSelectDialog");
        Vector3 pos = prefab.transform.localPosition;
        Quaternion rot = prefab.transform.localRotation;
        Vector3 scale = prefab.transform.localScale;

        prefab.transform.parent = parentObj.transform;
        prefab.transform.localPosition = pos;
        prefab.transform.localRotation = rot;
        prefab.transform.localScale = scale;
        prefab.layer = parentObj.layer;
        return prefab.AddComponent<NGUIInheritSelectDialog>();
    }
}
