/*
 * Update notices a new hint list by comparing references and shows it from the first line. It then
 * moves to the next line every VIEW_TIME seconds, fading each line in over FADE_TIME. Init must
 * run first, because Update does nothing until the label exists. CreateObject only instantiates
 * the prefab and does not call Init.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 画面下部のフッター. 帯に、画面ごとのヒント文(viewList)を1行ずつ順番に出す.
/// viewList を差し替えると先頭から出し直す. 親(下端に付いたパネル)の原点を画面の下端とする.
/// </summary>
public class UIFooter : MonoBehaviour {

	private const int HEIGHT = 40;
	/// <summary>1行を出しておく秒数.</summary>
	private const float VIEW_TIME = 4f;
	private const float FADE_TIME = 0.3f;

	/// <summary>表示するヒント文.</summary>
	public List<string> viewList = null;

	private CommonNGUISprite bgSp = null;
	private CommonNGUILabel textLabel = null;
	private List<string> shownList = null;
	private int viewIndex = 0;
	private float viewTime = 0f;

	public void Init() {
		// 帯
		bgSp = CommonNGUISprite.CreateObject(gameObject, true);
		bgSp.Init("UI", "fade");
		bgSp.SetSpriteType(UISprite.Type.Sliced);
		bgSp.SetImageSize(UIRoot.Width, HEIGHT);
		bgSp.SetColor(new Color(0f, 0f, 0f, 0.6f));
		// HEIGHT / 2 is integer division (20), which centres the band just above the parent's
		// origin.
		bgSp.transform.localPosition = new Vector3(0f, HEIGHT / 2, 0f);

		// 文
		textLabel = CommonNGUILabel.CreateObject(gameObject);
		// The label takes the depth returned by the band's SetDepth(0), which puts it on the
		// band's depth chain.
		textLabel.SetParam(new Dictionary<CommonNGUILabel.ParamType, object>() {
			{ CommonNGUILabel.ParamType.POS, new Vector3(0f, HEIGHT / 2, 0f) },
			{ CommonNGUILabel.ParamType.SIZE, 20 },
			{ CommonNGUILabel.ParamType.WIDTH, UIRoot.Width - 20 },
			{ CommonNGUILabel.ParamType.COLOR, Color.white },
			{ CommonNGUILabel.ParamType.DEPTH, bgSp.SetDepth(0) },
		});
	}

	private void Update() {
		if (textLabel == null) {
			return;
		}
		viewTime += Time.deltaTime;
		// This compares references only. Editing the same list in place does not restart it from
		// the first line; assign a new list to do that.
		if (viewList != shownList) {
			// 差し替えられた: 先頭から
			shownList = viewList;
			viewIndex = 0;
			ShowText();
		} else if (viewList != null && viewList.Count > 1 && viewTime >= VIEW_TIME) {
			// Wraps from the last line back to the first; for example, index 2 of 3 becomes 0.
			viewIndex = (viewIndex + 1) % viewList.Count;
			ShowText();
		}
	}

	private void ShowText() {
		viewTime = 0f;
		bool viewFlg = viewList != null && viewList.Count > 0;
		// A null or empty list shows blank text.
		textLabel.SetParam(CommonNGUILabel.ParamType.TEXT, viewFlg ? viewList[viewIndex] : string.Empty);
		textLabel.SetAlpha(0f);
		textLabel.Fade(1f, FADE_TIME);
	}

	public static UIFooter CreateObject(GameObject parentObj) {
		string prefabPath = "Prefabs/Common/UIFooter";
		GameObject obj = (GameObject)Instantiate(Resources.Load(prefabPath), Vector3.zero, parentObj.transform.localRotation);
		obj.transform.parent = parentObj.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		obj.SetActive(true);
		return obj.GetComponent<UIFooter>();
	}
}
