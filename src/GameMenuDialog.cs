/*
 * Loads a menu panel prefab and lays out a title, any number of keyed buttons and a back button in
 * one column. Init creates the title, the back button and the CommonNGUIDialog that owns them, so
 * it must run before any other call. Each AddButton and each SetButtonEnabled reruns the layout,
 * and the adds also reapply the remembered base depth, so the panel fits its active buttons. Show
 * and Hide are coroutines that keep clicks off for the length of the animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class GameMenuDialog : MonoBehaviour
{
	private const float BUTTON_SCALE = 0.8f;
	private const float MARGIN_SIZE = 30f;

	private static readonly Dictionary<CommonNGUILabel.ParamType, object> TITLE_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>(){
		{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Center },
		{ CommonNGUILabel.ParamType.SIZE, 32 },
		{ CommonNGUILabel.ParamType.COLOR, Color.white },
		{ CommonNGUILabel.ParamType.WIDTH, 200 },
		{ CommonNGUILabel.ParamType.HEIGHT, 35 },
		{ CommonNGUILabel.ParamType.TEXT , "メニュー" },
	};

	private CommonNGUIDialog dialog;
	private CommonNGUIButton backButton;
	private int baseDepth;

	/// <summary>
	/// Keyed by names the caller chooses; a repeated key reuses the stored button rather than
	/// adding another.
	/// </summary>
	private Dictionary<String, CommonNGUIButton> dicButton = new Dictionary<String, CommonNGUIButton>();
	
	//--------------------------------------------------------
	private void AdjustDialogSizeAndPos() {
		float height = 0;

		height += MARGIN_SIZE;
		height += (int)TITLE_LABEL_PARAM[CommonNGUILabel.ParamType.HEIGHT];
		height += MARGIN_SIZE;
		List<CommonNGUIButton> btnList = new List<CommonNGUIButton> ();
		foreach (CommonNGUIButton container in dicButton.Values) {
			// Hidden buttons take no space and are left out of the placement list.
			if (!container.gameObject.activeSelf)
				continue;
			height += container.bgSp.localSize.y * BUTTON_SCALE;
			height += MARGIN_SIZE;
			btnList.Add (container);
		}
		height += backButton.bgSp.localSize.y * BUTTON_SCALE;
		height += MARGIN_SIZE;

		dialog.SetSize(600, Mathf.CeilToInt(height), false); 

		// Positions are centres, so each step moves down half an item, then the other half plus a
		// margin.
		Vector3 pos = Vector3.up * height / 2;
		pos.y -= (MARGIN_SIZE + (int)TITLE_LABEL_PARAM[CommonNGUILabel.ParamType.HEIGHT] / 2);
		dialog.GetLabel ("title").transform.localPosition = pos;
		pos.y -= ((int)TITLE_LABEL_PARAM[CommonNGUILabel.ParamType.HEIGHT] / 2 + MARGIN_SIZE);

		foreach (CommonNGUIButton container in btnList) {
			pos.y -= (container.bgSp.localSize.y * BUTTON_SCALE / 2);
			container.transform.localPosition = pos;
			pos.y -= (container.bgSp.localSize.y * BUTTON_SCALE / 2 + MARGIN_SIZE);
		}
		pos.y -= backButton.bgSp.localSize.y * BUTTON_SCALE / 2;
		backButton.transform.localPosition = pos;
		pos.y -= (backButton.bgSp.localSize.y * BUTTON_SCALE / 2 + MARGIN_SIZE);
	}
	//--------------------------------------------------------
	public void Init(Action onBack)
	{
		CommonNGUILabel titleLabel = CommonNGUILabel.CreateObject(gameObject);
		titleLabel.SetParam(TITLE_LABEL_PARAM);

		backButton = CommonNGUIButton.CreateObject(gameObject);
		backButton.SetLabel(CommonNGUIButton.ImageIndex.MODORU);
		backButton.SetSeType(SoundManager.SeType.CANCEL);
		backButton.SetClickAction(onBack);
		backButton.transform.localScale = Vector3.one * BUTTON_SCALE;

		dialog = CommonNGUIDialog.CreateObject(gameObject);
		dialog.Init(false, BUTTON_SCALE);
		dialog.AddLabel("title", titleLabel);
		dialog.AddButton("back", backButton);

		// CreateObject gives the root its parent's layer; this passes that layer down to the
		// dialog's widgets.
		SetLayer(gameObject.layer);

		AdjustDialogSizeAndPos();
		SetDepth(0);
	}
	//--------------------------------------------------------
	public int SetDepth(int depth = 0)
	{
		// Remembered so AddButton can reapply the same starting depth after new widgets appear.
		baseDepth = depth;
		depth = dialog.SetDepth(depth);
		return depth;
	}
	//--------------------------------------------------------
	public void SetClickActionEnable(bool enabled) {
		dialog.SetClickActionEnableAll(enabled);
	}
	//--------------------------------------------------------
	public void SetLayer(int layer) {
		dialog.SetLayer(layer);
	}
	//--------------------------------------------------------
	public IEnumerator Show(float time) {
		// Activates the panel if needed, then keeps clicks off until the show time has passed.
		if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}
		SetClickActionEnable(false);
		dialog.Show(time);
		yield return new WaitForSeconds(time);
		SetClickActionEnable(true);
	}
	//--------------------------------------------------------
	public IEnumerator Hide(float time) {
		// Clicks go off at once, and the whole object is switched off once the hide time has
		// passed.
		SetClickActionEnable(false);
		dialog.Hide(time);
		yield return new WaitForSeconds(time);
		gameObject.SetActive(false);
	}
	
	//--------------------------------------------------------
	public void AddButton(string key, string label, Action onClick, SoundManager.SeType seType = SoundManager.SeType.SELECT) {
		CommonNGUIButton btn = null;
		// For an existing key, the stored button is relabelled and rebound in place. For a new
		// key, a button is created and registered with both dicButton and the dialog.
		if (dicButton.ContainsKey(key)) {
			btn = dicButton[key];
		} else {
			btn = CommonNGUIButton.CreateObject(gameObject);
			dicButton.Add(key, btn);
			dialog.AddButton(key, btn);
		}

		btn.SetLabel(label);
		btn.SetSeType(seType);
		btn.SetClickAction(onClick);
		btn.transform.localScale = Vector3.one * BUTTON_SCALE;

		// The button is created on this object, so the layer is applied again, the column is
		// relaid out to include it, and depths are reassigned from baseDepth.
		SetLayer(gameObject.layer);
		
		AdjustDialogSizeAndPos();
		SetDepth(baseDepth);
	}
	//--------------------------------------------------------
	public void AddButton(string key, CommonNGUIButton.ImageIndex imageIndex, Action onClick, SoundManager.SeType seType = SoundManager.SeType.SELECT) {
		CommonNGUIButton btn = null;
		if (dicButton.ContainsKey(key)) {
			btn = dicButton[key];
		} else {
			btn = CommonNGUIButton.CreateObject(gameObject);
			dicButton.Add(key, btn);
			dialog.AddButton(key, btn);
		}

		btn.SetLabel(imageIndex);
		btn.SetSeType(seType);
		btn.SetClickAction(onClick);
		btn.transform.localScale = Vector3.one * BUTTON_SCALE;

		SetLayer(gameObject.layer);
		
		AdjustDialogSizeAndPos();
		SetDepth(baseDepth);
	}
	//--------------------------------------------------------
	public void SetButtonLabel(string key, string label) {
		// Unknown keys are ignored.
		if (dicButton.ContainsKey(key)) {
			dicButton[key].SetLabel(label);
		}
	}
	//--------------------------------------------------------
	public void SetButtonLabel(string key, CommonNGUIButton.ImageIndex imageIndex) {
		if (dicButton.ContainsKey(key)) {
			dicButton[key].SetLabel(imageIndex);
		}
	}
	//--------------------------------------------------------
	public void SetButtonEnabled(string key, bool enabled) {
		if (dicButton.ContainsKey(key)) {
			// A deactivated button is skipped by the layout pass, so the panel shrinks around the
			// remaining ones.
			dicButton[key].gameObject.SetActive(enabled);
			AdjustDialogSizeAndPos();
		}
	}
	
	//--------------------------------------------------------
	public static GameMenuDialog CreateObject(GameObject parentObj, bool activeFlg = false)
	{
		// Loads the prefab from Resources and restores its local position, rotation and scale
		// after reparenting. The panel starts inactive unless activeFlg is true, takes the
		// parent's layer, and the component comes from the prefab's root object.
		string path = "Prefabs/Game/GameMenuDialog";
		
		GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load(path), Vector3.zero, parentObj.transform.localRotation);
		Vector3 pos = obj.transform.localPosition;
		Quaternion rot = obj.transform.localRotation;
		Vector3 scl = obj.transform.localScale;
		
		obj.transform.parent = parentObj.transform;
		obj.transform.localPosition = pos;
		obj.transform.localRotation = rot;
		obj.transform.localScale = scl;
		
		obj.gameObject.SetActive(activeFlg);
		
		obj.layer = parentObj.layer;
		return obj.GetComponent<GameMenuDialog>();
	}
}
