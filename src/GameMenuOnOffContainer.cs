/*
 * Builds a menu row with a left-aligned title label and a pair of ON/OFF buttons, all placed under
 * one GameObject and used as a two-way toggle. CreateObject hangs a new object under a parent, and
 * Init must run next, because SetDepth, Show, Hide and SetClickActionEnable all use the label and
 * buttons that Init creates. The current state lives in onFlg. The button matching that state is
 * made unclickable, so only the opposite choice can be pressed. Pressing it flips the state, swaps
 * which button is enabled and runs the matching callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameMenuOnOffContainer : GameMenuContainer
{	
	/** 定数. */
	private const float BUTTON_SCALE = 0.7f;
	/// <summary>
	/// The ON button sits left of the OFF button, and both share the title's row, whose label
	/// starts at x = -260.
	/// </summary>
	private static readonly Vector3 BUTTON_ON_POS = new Vector3(80, 0.0f, 0.0f);
	private static readonly Vector3 BUTTON_OFF_POS = new Vector3(220, 0.0f, 0.0f);
	/// <summary>
	/// One dictionary shared by every instance; Init applies it to the title label and then sets
	/// the text on its own.
	/// </summary>
	private static readonly Dictionary<CommonNGUILabel.ParamType, object> TITLE_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>()
	{{CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Left},
	 {CommonNGUILabel.ParamType.POS, new Vector3(-260, 0.0f, 0.0f)},
	 {CommonNGUILabel.ParamType.COLOR, Color.white},
	 {CommonNGUILabel.ParamType.SIZE, 32},
	 {CommonNGUILabel.ParamType.WIDTH, 200},
	 {CommonNGUILabel.ParamType.HEIGHT, 35}};

	/** クリック時の処理. */
	private Action onClickOn;
	private Action onClickOff;
	/** タイトルラベル */
	private CommonNGUILabel titleLabel;
	/** ONボタン. */
	private CommonNGUIButton onButton;
	/** OFFボタン. */
	private CommonNGUIButton offButton;
	/** ON/OFF状態. */
	private bool onFlg = true;


	/// <summary>
	/// クリック時の処理をする
	/// </summary>
	private void OnClickButton(bool onFlg)
	{
		// Stored first so that later calls to SetClickActionEnable work from the new state.
		this.onFlg = onFlg;

		if(onFlg){
			// The pressed button is disabled so the same state can't be chosen twice, and the
			// other button is enabled as the way back.
			onButton.SetClickActionEnableWithViewUpdate(false);
			offButton.SetClickActionEnableWithViewUpdate(true);

			// Either callback may be null, in which case only the buttons change.
			if(onClickOn != null){
				onClickOn();
			}
		}else{
			onButton.SetClickActionEnableWithViewUpdate(true);
			offButton.SetClickActionEnableWithViewUpdate(false);

			if(onClickOff != null){
				onClickOff();
			}
		}
	}


	/// <summary>
	/// レイヤーを設定
	/// </summary>
	private void SetLayer()
	{
		// Needs a parent, so it relies on CreateObject having set one; it copies the parent's
		// layer to this object and to each child part.
		gameObject.layer = transform.parent.gameObject.layer;
		titleLabel.gameObject.layer = gameObject.layer;
		onButton.gameObject.layer = gameObject.layer;
		offButton.gameObject.layer = gameObject.layer;
	}


	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(string title, bool onFlg, Action onClickOn, Action onClickOff)
	{
		this.menuType = GameMenuContainer.MenuType.BUTTON_ON_OFF;
		this.onFlg = onFlg;
		this.onClickOn = onClickOn;
		this.onClickOff = onClickOff;
		this.containerHeight = 60;

		this.titleLabel = CommonNGUILabel.CreateObject(gameObject, true);
		this.titleLabel.SetParam(TITLE_LABEL_PARAM);
		this.titleLabel.SetParam(CommonNGUILabel.ParamType.TEXT, title);

		this.onButton = CommonNGUIButton.CreateObject(gameObject, true);
		this.onButton.SetLabel(CommonNGUIButton.ImageIndex.ON);
		this.onButton.SetBgSize(170, 84);
		this.onButton.SetSeType(SoundManager.SeType.SELECT);
        onButton.transform.localPosition = BUTTON_ON_POS;
        onButton.transform.localScale = Vector3.one * BUTTON_SCALE;
        this.onButton.ReverseButtonImage();
		this.onButton.SetClickAction(()=>{OnClickButton(true);});
		// With onFlg true, ON starts disabled and OFF enabled. Unlike OnClickButton, this uses the
		// variant without WithViewUpdate.
		this.onButton.SetClickActionEnable(!onFlg);

		this.offButton = CommonNGUIButton.CreateObject(gameObject, true);
		this.offButton.SetLabel(CommonNGUIButton.ImageIndex.OFF);
		this.offButton.SetSeType(SoundManager.SeType.SELECT);
		this.offButton.SetBgSize(170, 84);
        offButton.transform.localPosition = BUTTON_OFF_POS;
        offButton.transform.localScale = Vector3.one * BUTTON_SCALE;
        this.offButton.ReverseButtonImage();
		this.offButton.SetClickAction(()=>{OnClickButton(false);});
		this.offButton.SetClickActionEnable(onFlg);

		SetLayer();
		// Numbering starts from the default depth of 0.
		SetDepth();
	}


	/// <summary>
	/// 深度を設定
	/// </summary>
	public override int SetDepth(int depth=0)
	{
		// Example with depth 0: the label gets 0, the OFF button starts at 1, the ON button
		// continues from OFF's return value, and the next free depth is returned.
		titleLabel.SetParam(CommonNGUILabel.ParamType.DEPTH, depth++);
		depth = offButton.SetDepth(depth);
		depth = onButton.SetDepth(depth);
		return depth;
	}


	/// <summary>
	/// 表示
	/// </summary>
	public override void Show(float time)
	{
		// Alpha is reset to 0 first, so the fade always starts from transparent, even if the row
		// is already visible.
		titleLabel.SetAlpha(0.0f);
	    onButton.SetAlpha(0.0f);
	    offButton.SetAlpha(0.0f);

		titleLabel.Fade(1.0f, time);
		onButton.Fade(1.0f, time);
		offButton.Fade(1.0f, time);
	}


	/// <summary>
	/// 非表示
	/// </summary>
	public override void Hide(float time)
	{
		titleLabel.Fade(0.0f, time);
		onButton.Fade(0.0f, time);
		offButton.Fade(0.0f, time);
	}


	/// <summary>
	/// クリック可不可を設定
	/// </summary>
	public override void SetClickActionEnable(bool enabled)
	{
		// The flag is combined with the state. With enabled true and onFlg true, ON gets false and
		// OFF gets true; with enabled false, both get false.
		onButton.SetClickActionEnableWithViewUpdate(enabled && !onFlg);
		offButton.SetClickActionEnableWithViewUpdate(enabled && onFlg);
	}


	/// <summary>
	/// 親にぶら下げる形で作成
	/// </summary>
	public static GameMenuOnOffContainer CreateObject(GameObject parentObj)
	{
		// The default local transform is saved before reparenting and restored after it. Setting
		// transform.parent keeps the world pose, so without the restore the object would take on
		// offsets that undo the parent's transform.
		GameObject buttonObj = new GameObject("GameMenuOnOffContainer");
		Vector3 pos = buttonObj.transform.localPosition;
    	Quaternion quaternion = buttonObj.transform.localRotation;
    	Vector3 scale = buttonObj.transform.localScale;
    	buttonObj.transform.parent = parentObj.transform;
    	buttonObj.transform.localPosition = pos;
    	buttonObj.transform.localRotation = quaternion;
    	buttonObj.transform.localScale = scale;
		return buttonObj.AddComponent<GameMenuOnOffContainer>();
	}
}
