/*
 * Builds a modal pass-phrase prompt on top of a CommonNGUIDialog. Init creates the search and back
 * buttons and the message label, registers them with the dialog, moves the prefab's serialized
 * UIInput into the dialog and fills it from the stored PASSWORD option. Show and Hide are
 * coroutines that fade the dialog and the input together, with colliders off until the fade time
 * plus 0.1 seconds has passed. The search button hands the current input text to the callback
 * given to Init, while back invokes its own callback directly. CreateObject comes first, then
 * Init, because SetDepth, Show and Hide all use the dialog that Init creates.
 */
using System.Collections.Generic;

using UnityEngine;

public class FriendLobbyPassInputDialog : MonoBehaviour
{
	/// <summary>
	/// Shared by every instance; places the message above the input, at y 140, with its top edge as
	/// the pivot.
	/// </summary>
	private static readonly Dictionary<CommonNGUILabel.ParamType, object> MSG_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>() {
        {CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Top},
        {CommonNGUILabel.ParamType.POS, new Vector3(0, 140, 0)},
        {CommonNGUILabel.ParamType.COLOR, Color.white},
        {CommonNGUILabel.ParamType.SIZE, 32},
        {CommonNGUILabel.ParamType.WIDTH, 560},
        {CommonNGUILabel.ParamType.HEIGHT, 80},
        {CommonNGUILabel.ParamType.TEXT, "友達と取り決めた合言葉を入力して\n「検索」を押してください。"},
    };

    private static readonly Vector3 SEARCH_BUTTON_POS = new Vector3(150, -140, 0);
    private static readonly Vector3 BACK_BUTTON_POS = new Vector3(-150, -140, 0);
    private static readonly Vector3 INPUT_POS = new Vector3(-200, 0, 0);

	/// <summary>
	/// Assigned in the prefab; Init reparents it under the dialog so it moves and fades together
	/// with the dialog.
	/// </summary>
	[SerializeField]
	private UIInput passInput;

	private System.Action<string> onSearch;

	private CommonNGUIDialog dialog;

    /// <summary>
    /// Gives the optional Background sprite the next depth and the label the one after it,
    /// returning the first unused depth: depth 5 gives background 5 and label 6 and returns 7; with
    /// no Background child, the label gets 5 and it returns 6.
    /// </summary>
    private int SetInpuDepth(UIInput uiInput, int depth) {
        Transform bgTrans = uiInput.transform.FindChild("Background");
        if (bgTrans != null) {
            UISprite sprite = bgTrans.GetComponent<UISprite>();
            sprite.depth = depth++;
        }
        uiInput.label.depth = depth++;
        return depth;
    }

    private void SetInputAlpha(UIInput uiInput, float alpha) {
        Transform bgTrans = uiInput.transform.FindChild("Background");
        if (bgTrans != null) {
            UISprite sprite = bgTrans.GetComponent<UISprite>();
            sprite.alpha = alpha;
        }
        uiInput.label.alpha = alpha;
    }

    /// <summary>
    /// Starts tweens with no delay that bring the background (when present) and the label to the
    /// given alpha over duration; it returns without waiting for them.
    /// </summary>
    private void FadeInput(UIInput uiInput, float alpha, float duration) {

        MyTween tween;
        Transform bgTrans = uiInput.transform.FindChild("Background");
        if (bgTrans != null) {
            tween = MyTween.Add(bgTrans.gameObject, duration, 0.0f);
            tween.FadeUIWidget(alpha);
        }
        tween = MyTween.Add(uiInput.label.gameObject, duration, 0.0f);
        tween.FadeUIWidget(alpha);
    }

	/// <summary>
	/// Reads passInput.value at click time, so the callback receives whatever the user has typed by
	/// then.
	/// </summary>
	private void OnSearchButton() {
		if (onSearch != null) {
            onSearch(passInput.value);
        }
	}

	public void Init(System.Action<string> onSearch, System.Action onBack) {
		this.onSearch = onSearch;

		CommonNGUIButton searchButton = CommonNGUIButton.CreateObject(gameObject, true);
		searchButton.SetLabel(CommonNGUIButton.ImageIndex.KENSAKU);
		searchButton.SetClickAction(() => OnSearchButton());
		searchButton.SetSeType(SoundManager.SeType.SELECT);


        CommonNGUIButton backButton = CommonNGUIButton.CreateObject(gameObject, true);
        backButton.SetLabel(CommonNGUIButton.ImageIndex.MODORU);
        backButton.SetClickAction(onBack);
        backButton.SetSeType(SoundManager.SeType.CANCEL);

		CommonNGUILabel label = CommonNGUILabel.CreateObject(gameObject, true);
		label.SetParam(MSG_LABEL_PARAM);

		dialog = CommonNGUIDialog.CreateObject(gameObject,  true);
		dialog.Init(false, 0.8f);
		dialog.AddLabel("msg", label);
		dialog.AddButton("search", searchButton);
		dialog.AddButton("back", backButton);

        searchButton.transform.localPosition = SEARCH_BUTTON_POS;
        backButton.transform.localPosition = BACK_BUTTON_POS;


		// A null or empty stored option leaves the field as an empty string.
		var password = (string)OptionData.instance.GetOptionParam(OptionData.OptionType.PASSWORD);
        // Must follow dialog creation because the input is parented to dialog.transform.
        passInput.transform.SetParent(dialog.transform);
        passInput.transform.localPosition = INPUT_POS;
		passInput.value = !string.IsNullOrEmpty(password) ? password : string.Empty;

        SetDepth();
	}

    /// <summary>
    /// Stacks the dialog's widgets first and the input above them, so the input draws over the
    /// dialog.
    /// </summary>
    public int SetDepth(int depth = 0) {
        depth = dialog.SetDepth(depth);
        depth = SetInpuDepth(passInput, depth);
        return depth;
    }

    public void SetHitEnable(bool enabled) {
        dialog.SetClickActionEnableAll(enabled);
        passInput.GetComponent<Collider>().enabled = enabled;
    }

    /// <summary>
    /// As an iterator, nothing here runs until it is started as a coroutine; the input starts fully
    /// transparent and only becomes clickable after time + 0.1 seconds, e.g. 0.3 gives 0.4 s.
    /// </summary>
    public System.Collections.IEnumerator Show(float time) {
        if (!this.gameObject.activeSelf) {
            this.gameObject.SetActive(true);
        }
        SetHitEnable(false);
        dialog.Show(time);
        SetInputAlpha(passInput, 0.0f);
        FadeInput(passInput, 1.0f, time);

        yield return new WaitForSeconds(time + 0.1f);
        SetHitEnable(true);
    }

    /// <summary>
    /// Disables hits at once and deactivates the whole object only after the fade window; a later
    /// Show activates it again.
    /// </summary>
    public System.Collections.IEnumerator Hide(float time) {
        SetHitEnable(false);
        dialog.Hide(time);
        FadeInput(passInput, 0.0f, time);

        yield return new WaitForSeconds(time + 0.1f);
        this.gameObject.SetActive(false);
    }

    public static FriendLobbyPassInputDialog CreateObject(GameObject parentObj, bool activeFlg = false) {
        var path = "Prefabs/FriendLobby/FriendLobbyPassInputDialog";
        // Setting transform.parent keeps world values, so the prefab's local position, rotation
        // and scale are captured first and restored after reparenting.
        var newObject = (GameObject)MonoBehaviour.Instantiate(Resources.Load(path), Vector3.zero, parentObj.transform.localRotation);

        Vector3 pos = newObject.transform.localPosition;
        Quaternion rot = newObject.transform.localRotation;
        Vector3 scale = newObject.transform.localScale;

        newObject.transform.parent = parentObj.transform;
        newObject.transform.localPosition = pos;
        newObject.transform.localRotation = rot;
        newObject.transform.localScale = scale;

        newObject.SetActive(activeFlg);

        return newObject.GetComponent<FriendLobbyPassInputDialog>();
    }
}
