/*
 * Init builds a fixed-height band and a centred caption below the parent's origin, taking the
 * caption text from a table keyed by CaptionType. CreateObject only instantiates the prefab, so
 * callers must call Init afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 画面上部のヘッダー. 帯と、画面ごとの見出し(CaptionType)を出す.
/// 親(上端に付いたパネル)の原点を画面の上端として、その下に並べる.
/// </summary>
public class UIHeader : MonoBehaviour {

	public enum CaptionType {
		LOBBY,
		FRIEND,
		OPTION,
		RANKING,
		RECORD,
	}

	private const int HEIGHT = 80;

	/// <summary>
	/// Every CaptionType needs an entry here. A missing entry makes the lookup in Init throw
	/// KeyNotFoundException.
	/// </summary>
	private static readonly Dictionary<CaptionType, string> CAPTION_TEXT = new Dictionary<CaptionType, string>() {
		{ CaptionType.LOBBY, "ロビー" },
		{ CaptionType.FRIEND, "友達" },
		{ CaptionType.OPTION, "オプション" },
		{ CaptionType.RANKING, "ランキング" },
		{ CaptionType.RECORD, "戦績" },
	};

	private CommonNGUISprite bgSp = null;
	private CommonNGUILabel captionLabel = null;

	public void Init(CaptionType captionType) {
		// 帯
		bgSp = CommonNGUISprite.CreateObject(gameObject, true);
		bgSp.Init("UI", "dialog");
		bgSp.SetSpriteType(UISprite.Type.Sliced);
		bgSp.SetImageSize(UIRoot.Width, HEIGHT);
		// The negative half height (-40) puts the band's centre below the parent's origin, so the
		// band hangs down from the top edge.
		bgSp.transform.localPosition = new Vector3(0f, -HEIGHT / 2, 0f);

		// 見出し
		captionLabel = CommonNGUILabel.CreateObject(gameObject);
		captionLabel.SetParam(new Dictionary<CommonNGUILabel.ParamType, object>() {
			{ CommonNGUILabel.ParamType.TEXT, CAPTION_TEXT[captionType] },
			{ CommonNGUILabel.ParamType.POS, new Vector3(0f, -HEIGHT / 2, 0f) },
			{ CommonNGUILabel.ParamType.SIZE, 36 },
			{ CommonNGUILabel.ParamType.WIDTH, UIRoot.Width },
			{ CommonNGUILabel.ParamType.COLOR, Color.white },
			{ CommonNGUILabel.ParamType.DEPTH, bgSp.SetDepth(0) },
		});
	}

	public static UIHeader CreateObject(GameObject parentObj) {
		string prefabPath = "Prefabs/Common/UIHeader";
		GameObject obj = (GameObject)Instantiate(Resources.Load(prefabPath), Vector3.zero, parentObj.transform.localRotation);
		obj.transform.parent = parentObj.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		obj.SetActive(true);
		return obj.GetComponent<UIHeader>();
	}
}
