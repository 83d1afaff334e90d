/*
 * Builds a menu panel entirely in code and stacks GameMenuContainer rows, each with its own
 * height, between a title and a back button. Init creates the CommonNGUIDialog, the title and the
 * back button, so it must run before any other call. AddContainer reparents a row under the
 * dialog, then reruns layout and depth. Depth, click enabling, Show and Hide fan out from the
 * dialog to every stored container.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class GameMenuDialog2 : MonoBehaviour
{
	private const float BUTTON_SCALE = 0.8f;
	private const float MARGIN_SIZE = 25f;

	private static readonly Dictionary<CommonNGUILabel.ParamType, object> TITLE_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>(){
		{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Center },
		{ CommonNGUILabel.ParamType.SIZE, 32 },
		{ CommonNGUILabel.ParamType.COLOR, Color.white },
		{ CommonNGUILabel.ParamType.WIDTH, 200 },
		{ CommonNGUILabel.ParamType.HEIGHT, 35 },
		{ CommonNGUILabel.ParamType.TEXT , "メニュー" },
	};

	private CommonNGUIDialog dialog;
	private CommonNGUILabel titleLabel;
	private CommonNGUIButton backButton;
	private int baseDepth;

	/// <summary>
	/// Holds every row added, active or not; inactive rows still receive the depth, click and show
	/// calls.
	/// </summary>
	private Dictionary<String, GameMenuContainer> dicContainer = new Dictionary<String, GameMenuContainer>();
	
	//--------------------------------------------------------
	private void AdjustDialogSizeAndPos() {
		float height = 0;

		height += MARGIN_SIZE;
		height += (int)TITLE_LABEL_PARAM[CommonNGUILabel.ParamType.HEIGHT];
		height += MARGIN_SIZE;
		List<GameMenuContainer> containerList = new List<GameMenuContainer> ();
		foreach (GameMenuContainer container in dicContainer.Values) {
			if (!container.gameObject.activeSelf)
				continue;
			height += container.containerHeight;
			height += MARGIN_SIZE;
			containerList.Add (container);
		}
		height += backButton.bgSp.localSize.y * BUTTON_SCALE;
		height += MARGIN_SIZE;

		dialog.SetSize(600, Mathf.CeilToInt(height), false); 

		Vector3 pos = Vector3.up * height / 2;
		pos.y -= (MARGIN_SIZE + (int)TITLE_LABEL_PARAM[CommonNGUILabel.ParamType.HEIGHT] / 2);
		dialog.GetLabel ("title").transform.localPosition = pos;
		pos.y -= ((int)TITLE_LABEL_PARAM[CommonNGUILabel.ParamType.HEIGHT] / 2 + MARGIN_SIZE);

		// This loop walks only the active containers, matching the height counted above.
		foreach (GameMenuContainer container in containerList) {
			// containerHeight is an int, so the halves are truncated: an 81-high row moves 40 down
			// here, then 40 plus the margin below.
			pos.y -= container.containerHeight / 2;
			container.transform.localPosition = pos;
			pos.y -= (container.containerHeight / 2 + MARGIN_SIZE);
		}

		pos.y -= backButton.bgSp.localSize.y * BUTTON_SCALE / 2;
		backButton.transform.localPosition = pos;
		pos.y -= (backButton.bgSp.localSize.y * BUTTON_SCALE / 2 + MARGIN_SIZE);
	}
	//--------------------------------------------------------
	public void Init(Action onBack)
	{
		dialog = CommonNGUIDialog.CreateObject(gameObject);
		dialog.Init(false, 1f);

		titleLabel = CommonNGUILabel.CreateObject(gameObject);
		titleLabel.SetParam(TITLE_LABEL_PARAM);
		dialog.AddLabel("title", titleLabel);

		backButton = CommonNGUIButton.CreateObject(gameObject);
		backButton.SetLabel(CommonNGUIButton.ImageIndex.MODORU);
		backButton.SetSeType(SoundManager.SeType.CANCEL);
		backButton.SetClickAction(onBack);
		backButton.transform.localScale = Vector3.one * BUTTON_SCALE;
		dialog.AddButton("back", backButton);

		SetLayer(gameObject.layer);

		AdjustDialogSizeAndPos();
		// On this first call baseDepth still holds its default of 0.
		SetDepth(baseDepth);
	}
	//--------------------------------------------------------
	public int SetDepth(int depth = 0)
	{
		baseDepth = depth;
		// Depths chain: each SetDepth returns the next free depth. If the dialog returns 5 and a
		// row uses two, the next row starts at 7, and the final value is handed back.
		depth = dialog.SetDepth(depth);
		foreach (GameMenuContainer container in dicContainer.Values) {
			depth = container.SetDepth(depth);
		}
		return depth;
	}
	//--------------------------------------------------------
	public void SetClickActionEnable(bool enabled) {
		dialog.SetClickActionEnableAll(enabled);
		foreach (GameMenuContainer container in dicContainer.Values) {
			container.SetClickActionEnable(enabled);
		}
	}
	//--------------------------------------------------------
	public void SetLayer(int layer) {
		dialog.SetLayer(layer);
	}
	//--------------------------------------------------------
	public void AddContainer(string key, GameMenuOneButtonContainer container) {
		// A repeated key is ignored: the stored row stays, and the new one is left where it is.
		if (dicContainer.ContainsKey(key))
		{
			return;
		}
		// Parented to the dialog, so the localPosition that layout sets is relative to the panel.
		container.transform.SetParent (dialog.transform);
		dicContainer.Add(key, container);

		SetLayer(gameObject.layer);

		AdjustDialogSizeAndPos();
		SetDepth(baseDepth);
	}
	//--------------------------------------------------------
	public void AddContainer(string key, GameMenuOnOffContainer container) {
		if (dicContainer.ContainsKey(key))
		{
			return;
		}
		container.transform.SetParent (dialog.transform);
		dicContainer.Add(key, container);

		SetLayer(gameObject.layer);

		AdjustDialogSizeAndPos();
		SetDepth(baseDepth);
	}
	//--------------------------------------------------------
	public IEnumerator Show(float time) {
		// Activates the panel if needed, starts the dialog's and every row's show animation, and
		// keeps clicks off for the given time.
		if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}
		SetClickActionEnable(false);
		dialog.Show(time);
		foreach (GameMenuContainer container in dicContainer.Values) {
			container.Show (time);
		}
		yield return new WaitForSeconds(time);
		SetClickActionEnable(true);
	}
	//--------------------------------------------------------
	public IEnumerator Hide(float time) {
		SetClickActionEnable(false);
		dialog.Hide(time);
		foreach (GameMenuContainer container in dicContainer.Values) {
			container.Hide (time);
		}
		// The object stays active after the wait, and clicks stay off until Show runs again.
		yield return new WaitForSeconds(time);
	}
	
	//--------------------------------------------------------
	public static GameMenuDialog2 CreateObject(GameObject parentObj, bool activeFlg = false)
	{
		// Creates an empty object under the parent and restores its local transform values after
		// reparenting. It then sets the object active by the flag, copies the parent's layer and
		// attaches the component.
		GameObject obj = new GameObject("GameMenuDialog2");
		Vector3 pos = obj.transform.localPosition;
		Quaternion rot = obj.transform.localRotation;
		Vector3 scl = obj.transform.localScale;
		obj.transform.parent = parentObj.transform;
		obj.transform.localPosition = pos;
		obj.transform.localRotation = rot;
		obj.transform.localScale = scl;
		
		obj.gameObject.SetActive(activeFlg);
		
		obj.layer = parentObj.layer;
		return obj.AddComponent<GameMenuDialog2>();
	}
}
