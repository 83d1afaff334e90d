/*
 * Builds one selectable stamp tile: a background sprite, the stamp icon and a text label below
 * them. A click on the icon's collider reports the stamp type to the callback given to Init. Init
 * needs non-null bgAtlas and stampData. Show and Hide fade only the two sprites.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameStampSelectContainer : MonoBehaviour {
	/// <summary>
	/// The label is anchored at its bottom edge, 100 units below the tile centre.
	/// </summary>
	private static readonly Dictionary<CommonNGUILabel.ParamType, object> 
	LABEL_TEXT_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>() {
		{ CommonNGUILabel.ParamType.PIVOT,	UIWidget.Pivot.Bottom},
		{ CommonNGUILabel.ParamType.POS,	new Vector3(0, -100, 0)},
		{ CommonNGUILabel.ParamType.COLOR,	Color.white},
		{ CommonNGUILabel.ParamType.SIZE,	30},
		{ CommonNGUILabel.ParamType.WIDTH,	140},
		{ CommonNGUILabel.ParamType.HEIGHT,	35},
	};

	private System.Action<StampData.StampType> onClickAction;

	private CommonNGUISprite	bgSp;
	private	CommonNGUISprite	iconSp;
	private CommonNGUILabel		textLabel;

	public StampData stampData { get; private set; }

	/// <summary>
	/// The click is forwarded only when both a callback and stamp data are set.
	/// </summary>
	private void OnCleck(GameObject go) {
		if(onClickAction != null && stampData != null) {
			onClickAction.Invoke(stampData.type);
		}
	}

	public void Init(UIAtlas bgAtlas, StampData stampData, System.Action<StampData.StampType> onClickAction) {
		this.stampData = stampData;
		this.onClickAction = onClickAction;

		bgSp = CommonNGUISprite.CreateObject(gameObject, true);
		bgSp.Init(bgAtlas, "icon_audience_base");

		iconSp = CommonNGUISprite.CreateObject(gameObject, true);
		// Reuses the background atlas when the icon lives in it; otherwise the icon's atlas is
		// loaded by name.
		if(stampData.atlasName.Equals(bgAtlas.name)) {
			iconSp.Init(bgAtlas, stampData.spName);
		}
		else {
			iconSp.Init(HanafudaUtil.LoadResourceAtlas(stampData.atlasName), stampData.spName);
		}

		textLabel = CommonNGUILabel.CreateObject(gameObject, true);
		textLabel.SetParam(LABEL_TEXT_PARAM);
		textLabel.SetParam(CommonNGUILabel.ParamType.TEXT, stampData.text);

		// Only the icon receives clicks, through a box collider sized to the icon's width and
		// height. SetHitClickEnable toggles this same collider.
		BoxCollider hit = iconSp.gameObject.AddComponent<BoxCollider>();
		hit.size = new Vector3((float)iconSp.width, (float)iconSp.height);
		UIEventListener.Get(iconSp.gameObject).onClick = OnCleck;

		SetDepth(0);
	}
	public int SetDepth(int depth = 0) {
		depth = bgSp.SetDepth(depth);
		depth = iconSp.SetDepth(depth);
		// The label takes the depth the icon returned, and the method returns one more than that,
		// so the label draws above both sprites.
		textLabel.SetParam(CommonNGUILabel.ParamType.DEPTH, depth++);
		return depth;
	}

	public void Show(float time = 0.3f) {
		// Both sprites are reset to clear before fading in, so Show always starts from
		// transparent.
		bgSp.SetColor(Constants.COLOR_CLEAR);
		iconSp.SetColor(Constants.COLOR_CLEAR);
		bgSp.Fade(1, time);
		iconSp.Fade(1, time);
	}
	public void Hide(float time = 0.3f) {
		bgSp.Fade(0, time);
		iconSp.Fade(0, time);
	}

	/// <summary>
	/// 押下切り替えを行う.
	/// </summary>
	public void SetHitClickEnable(bool enabled) {
		BoxCollider hit = iconSp.gameObject.GetComponent<BoxCollider>();
		hit.enabled = enabled;
	}

	public void SetLayer(int layer) {
		// Only the two sprites change layer; the label keeps its own.
		bgSp.gameObject.layer = layer;
		iconSp.gameObject.layer = layer;
	}

	/// <summary>
	/// ゲームオブジェクトの生成.
	/// </summary>
	public static GameStampSelectContainer CreateObject(GameObject parentObj) {
		GameObject obj = new GameObject("GameStampSelectContainer");
		
		Vector3 pos = obj.transform.localPosition;
		Quaternion rot = obj.transform.localRotation;
		Vector3 scale = obj.transform.localScale;
		
		obj.transform.parent = parentObj.transform;
		obj.transform.localPosition = pos;
		obj.transform.localRotation = rot;
		obj.transform.localScale = scale;
		obj.layer = parentObj.layer;
		
		return obj.AddComponent<GameStampSelectContainer>();
	}
}
