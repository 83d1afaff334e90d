/*
 * Base behaviour for one row of an options list. CreateObject builds the concrete row for a Type.
 * Init stores the scroll view and creates the optional help button and title label. It also makes
 * sure a drag-scroll component and a box collider exist, then calls the _Init hook. SetParam fills
 * the title and help index from a keyed dictionary, then hands the same dictionary to the subclass
 * hook.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class OptionListBaseContainer : MonoBehaviour
{
	public enum BaseParamKey
	{
		HELP_INDEX,
		TITLE_NAME,
	}

	public enum Type
	{
		EXEC,						// 実行
		ON_OFF,						// on,off
		SELECT,						// 選択
		SLIDER,						// 値
		PULLDPWN,					// リスト
		USER_INFO,					// アイコン＋名前
	}

	/// <summary>
	/// Row height in NGUI units, written to the background sprite during Init.
	/// </summary>
	public const int HEIGHT = 100;
	/// <summary>
	/// Shared by every row: the title is left-pivoted at local x = -200, 32 in size, white.
	/// </summary>
	protected static readonly Dictionary<CommonNGUILabel.ParamType, object> TITLE_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>()
					{
						{CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Left}
						,{CommonNGUILabel.ParamType.POS, new Vector3(-200, 0f, 0f)}
						,{CommonNGUILabel.ParamType.SIZE, 32}
						,{CommonNGUILabel.ParamType.COLOR, Color.white}
					};

	protected OptionListBaseContainer.Type type;
	protected UIScrollView uiScrollView;
	protected UIDragScrollView uiDragScrollView;
	
	[SerializeField]
	protected UISprite bgSp;

	protected OptionHelpButton helpButton;
	protected CommonNGUILabel titleLabel;

	private void Init(bool helpCreateFlg = true, bool titleCreateFlg = true)
	{
		if (helpCreateFlg)
		{
			this.helpButton = OptionHelpButton.CreateObject(this.gameObject);
			// At x = -280 the help button sits left of the title's -200 anchor.
			this.helpButton.transform.localPosition = Vector3.left * 280;
		}

		if (titleCreateFlg)
		{
			this.titleLabel = CommonNGUILabel.CreateObject(this.gameObject, true);
			this.titleLabel.SetParam(TITLE_PARAM);
		}

		this.uiDragScrollView = this.gameObject.GetComponent<UIDragScrollView>();
		if (this.uiDragScrollView == null)
		{
			this.uiDragScrollView = this.gameObject.AddComponent<UIDragScrollView>();
		}
		// Dragging the row then scrolls the list, so the public Init must have stored uiScrollView
		// before this runs.
		this.uiDragScrollView.scrollView = this.uiScrollView;

		// The collider is added without a size; SetGridHitSize sets it later.
		BoxCollider coll = this.gameObject.GetComponent<BoxCollider>();
		if (coll == null)
		{
			coll = this.gameObject.AddComponent<BoxCollider>();
		}
		if (this.bgSp != null)
		{
			this.bgSp.height = OptionListBaseContainer.HEIGHT;
		}

		// Runs last, so overrides can use the label, button and collider created above.
		this._Init();
	}

	private void SetParamTitle(string title)
	{
		if (this.titleLabel != null)
		{
			this.titleLabel.SetParam(CommonNGUILabel.ParamType.TEXT, title);
		}
	}

	private void SetParamHelpIndex(Constants.HelpIndex helpIndex)
	{
		if (this.helpButton != null)
		{
			this.helpButton.Init(helpIndex);
		}
	}

	protected virtual void _Init()
	{
		if (Debug.isDebugBuild)
		{
			Debug.Log("Call OptionListBaseContainer.InitVirtual()");
		}
	}

	protected virtual void _SetParam(Dictionary<object, object> dicParam)
	{
	}

	protected virtual void _SetHitEnable(bool enabled)
	{
	}

	/// <summary>
	/// Call before SetParam, since the title label and help button only exist after this.
	/// </summary>
	public virtual void Init(UIScrollView uiScrollView, bool helpCreateFlg = true, bool titleCreateFlg = true)
	{
		this.uiScrollView = uiScrollView;

		this.Init(helpCreateFlg, titleCreateFlg);
	}

	public void SetParam(Dictionary<object, object> dicParam)
	{
		// A missing TITLE_NAME clears the title to empty, but a missing HELP_INDEX leaves the
		// button as it was.
		if (dicParam.ContainsKey(BaseParamKey.TITLE_NAME))
		{
			this.SetParamTitle((string)dicParam[BaseParamKey.TITLE_NAME]);
		}
		else
		{
			this.SetParamTitle(string.Empty);
		}

		if (dicParam.ContainsKey(BaseParamKey.HELP_INDEX))
		{
			this.SetParamHelpIndex((Constants.HelpIndex)dicParam[BaseParamKey.HELP_INDEX]);
		}

		// Gets the whole dictionary, so subclass keys can sit beside the base keys.
		this._SetParam(dicParam);
	}

	public void SetGridHitSize(Vector3 size)
	{
		BoxCollider coll = this.gameObject.GetComponent<BoxCollider>();
		if (coll != null)
		{
			coll.size = size;
		}
	}

	/// <summary>
	/// クリック可能フラグのセット
	/// </summary>
	public void SetHitEnable(bool enabled)
	{
		BoxCollider coll = this.gameObject.GetComponent<BoxCollider>();
		if (coll != null)
		{
			coll.enabled = enabled;
		}
		// helpButton stays null when Init ran with helpCreateFlg false.
		if(this.helpButton != null)
		{
			this.helpButton.SetHitEnable(enabled);
		}

		this._SetHitEnable(enabled);
	}

	public static OptionListBaseContainer CreateObject(GameObject parentObj, OptionListBaseContainer.Type type)
	{
		OptionListBaseContainer container = null;

		// SLIDER and PULLDPWN have no case, so the method returns null for them.
		switch (type)
		{
		case OptionListBaseContainer.Type.EXEC:
			container = OptionListExecContainer.CreateObject(parentObj);
			break;
		case OptionListBaseContainer.Type.ON_OFF:
			container = OptionListOnOffContainer.CreateObject(parentObj);
			break;
		case OptionListBaseContainer.Type.SELECT:
			container = OptionListSelectContainer.CreateObject(parentObj);
			break;
		case OptionListBaseContainer.Type.USER_INFO:
			container = OptionListIconNameContainer.CreateObject(parentObj);
			break;
		}

		if (container != null)
		{
			container.type = type;
		}

		return container;
	}

}
