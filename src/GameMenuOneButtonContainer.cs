/*
 * Builds a menu row with a left-aligned title label and a single button that runs a given action,
 * under a new GameObject hung beneath a parent. Init must follow CreateObject, because SetLayer,
 * SetDepth, Show, Hide and SetClickActionEnable use the label and button that Init creates. Unlike
 * the ON/OFF row, it keeps no state, so enabling is passed straight to the button.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameMenuOneButtonContainer : GameMenuContainer
{
	private const float BUTTON_SCALE = 0.8f;

	/** 定数. */
	private static readonly Vector3 BUTTON_POS = new Vector3(150, 0.0f, 0.0f);
	private static readonly Dictionary<CommonNGUILabel.ParamType, object> TITLE_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>()
	{{CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Left},
	 {CommonNGUILabel.ParamType.POS, new Vector3(-260, 0.0f, 0.0f)},
	 {CommonNGUILabel.ParamType.COLOR, Color.white},
	 {CommonNGUILabel.ParamType.SIZE, 32},
	 {CommonNGUILabel.ParamType.WIDTH, 200},
	 {CommonNGUILabel.ParamType.HEIGHT, 35}};

	/** タイトルラベル. */
	private CommonNGUILabel titleLabel;
	/** ボタン */
	private CommonNGUIButton button;


	/// <summary>
	/// レイヤーを設定
	/// </summary>
	private void SetLayer()
	{
		// Requires a parent and copies its layer to this object, the label and the button.
		gameObject.layer = transform.parent.gameObject.layer;
		titleLabel.gameObject.layer = gameObject.layer;
		button.gameObject.layer = gameObject.layer;
	}


	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(string title, CommonNGUIButton.ImageIndex buttonImage, Action onClick)
	{
		this.menuType = GameMenuContainer.MenuType.BUTTON_ONE;
		this.containerHeight = 60;

		this.titleLabel = CommonNGUILabel.CreateObject(gameObject, true);
		this.titleLabel.SetParam(TITLE_LABEL_PARAM);
		this.titleLabel.SetParam(CommonNGUILabel.ParamType.TEXT, title);

		// There is no SetBgSize call here, so the button keeps whatever background size
		// CreateObject gives it.
		this.button = CommonNGUIButton.CreateObject(gameObject, true);
		this.button.SetLabel(buttonImage);
		this.button.SetSeType(SoundManager.SeType.SELECT);
        button.transform.localPosition = BUTTON_POS;
        button.transform.localScale = Vector3.one * BUTTON_SCALE;
		// The caller's action is handed to the button as it is, with no wrapper.
		this.button.SetClickAction(onClick);

		SetLayer();
		SetDepth();
	}


	/// <summary>
	/// 深度を設定
	/// </summary>
	public override int SetDepth(int depth=0)
	{
		// Example with depth 0: the label gets 0, the button numbers from 1, and whatever the
		// button returns is passed back.
		titleLabel.SetParam(CommonNGUILabel.ParamType.DEPTH, depth++);
		depth = button.SetDepth(depth);
		return depth;
	}


	/// <summary>
	/// 表示
	/// </summary>
	public override void Show(float time)
	{
		// Alpha is set to 0 before fading in, so Show always starts from transparent.
		titleLabel.SetAlpha(0.0f);
	    button.SetAlpha(0.0f);

		titleLabel.Fade(1.0f, time);
		button.Fade(1.0f, time);
	}


	/// <summary>
	/// 非表示
	/// </summary>
	public override void Hide(float time)
	{
		titleLabel.Fade(0.0f, time);
		button.Fade(0.0f, time);
	}


	/// <summary>
	/// クリック可不可を設定
	/// </summary>
	public override void SetClickActionEnable(bool enabled)
	{
		// Passed straight to the button through the variant without WithViewUpdate.
		button.SetClickActionEnable(enabled);
	}


	/// <summary>
	/// 親にぶら下げる形で作成
	/// </summary>
	public static GameMenuOneButtonContainer CreateObject(GameObject parentObj)
	{
		// Saves and restores the default local transform around reparenting, so the row keeps an
		// identity offset under its parent.
		GameObject buttonObj = new GameObject("GameMenuOneButtonContainer");
		Vector3 pos = buttonObj.transform.localPosition;
    	Quaternion quaternion = buttonObj.transform.localRotation;
    	Vector3 scale = buttonObj.transform.localScale;
    	buttonObj.transform.parent = parentObj.transform;
    	buttonObj.transform.localPosition = pos;
    	buttonObj.transform.localRotation = quaternion;
    	buttonObj.transform.localScale = scale;
		return buttonObj.AddComponent<GameMenuOneButtonContainer>();
	}
}
