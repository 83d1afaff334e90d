/*
 * Draws the spectator band over the game board in one of two layouts. PLAYER_SPECTOR places an
 * 85-unit band at the top, with a border line under it and a static text sprite. SPECTOR_SPECTOR
 * places a 115-unit band at the bottom, with an inverted border above it, a leave button, a footer
 * label showing the spectator's place, and a text sprite that Update fades in and out.
 * CreateObject instantiates the prefab, and Init must follow before SetDepth, which uses the
 * sprites Init builds.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameSpectorBgObj : MonoBehaviour {

	public const int BG_TOP_HEIGHT = 85;
	public const int BG_BUTTON_HEIGHT = 115;
	public const int LINE_HEIGHT = 40;
	private const string BOT_LABEL_FORMAT = "あなたは{0}番目の観戦者です";

	public enum Type {
		PLAYER_SPECTOR,
		SPECTOR_SPECTOR,
	}

	private const float TIMECHECK_ON_WAIT = 1f;
	private const float TIMECHECK_OFF_WAIT = 0.5f;

	/// <summary>
	/// Label settings applied to the footer label in the SPECTOR_SPECTOR layout.
	/// </summary>
	private static readonly Dictionary<CommonNGUILabel.ParamType, object> BOT_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>() {
		{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Center },
		{ CommonNGUILabel.ParamType.POS, new Vector3(0f, 10f, 0f) },
		{ CommonNGUILabel.ParamType.COLOR, Color.white },
		{ CommonNGUILabel.ParamType.SIZE, 20 },
		{ CommonNGUILabel.ParamType.WIDTH, 600 },
		{ CommonNGUILabel.ParamType.HEIGHT, 30 },
	};

	private Type type;
	private CommonNGUISprite bgSp;
	private List<CommonNGUISprite> lineSpList;
	private CommonNGUILabel textLabel;
	private CommonNGUISprite textSp;
	private CommonNGUIButton leaveButton;

	private CommonNGUISprite textBgSp;

	private bool viewAlphaOnFlg;
	private TimeChecker timeChecker;

	/// <summary>
	/// Only SPECTOR_SPECTOR creates the timer, so this does nothing in the top layout. Each toggle
	/// fades over 2 s; the next toggle comes 2.5 s after a fade-out and 3 s after a fade-in, so the
	/// text blinks on a 5.5 s cycle.
	/// </summary>
	private void Update() {
		if (timeChecker != null && timeChecker.isTimeOver(true)) {
			if (viewAlphaOnFlg) {
				float time = 2f;
				textSp.Fade(0f, time);
				timeChecker.Set(time + TIMECHECK_OFF_WAIT);
				viewAlphaOnFlg = false;
			} else {
				float time = 2f;
				textSp.Fade(1f, time);
				timeChecker.Set(time + TIMECHECK_ON_WAIT);
				viewAlphaOnFlg = true;
			}
		}
	}

	public void Init(Type type, System.Action onLeaveButton = null) {
		this.type = type;
		UIAtlas gameAtlas = HanafudaUtil.LoadResourceAtlas("Game");
		//背景
		bgSp = CommonNGUISprite.CreateObject(gameObject);
		bgSp.Init(gameAtlas, "spectorBg");
		bgSp.SetColor(Color.black);

		lineSpList = new List<CommonNGUISprite>();
		textSp = CommonNGUISprite.CreateObject(gameObject);
		if (type == Type.PLAYER_SPECTOR) {
			// 上にある
			bgSp.SetPivot(UIWidget.Pivot.Top);
			bgSp.transform.localPosition = Vector3.zero;
			bgSp.SetImageSize(UIRoot.Width, BG_TOP_HEIGHT);
			
			// 線
			CommonNGUISprite lineSp = CommonNGUISprite.CreateObject(gameObject);
			lineSp.Init(gameAtlas, "bord_kansensya_1");
			lineSp.SetPivot(UIWidget.Pivot.Top);
			lineSp.SetSpriteType(UISprite.Type.Sliced);
			lineSp.SetImageSize(UIRoot.Width, LINE_HEIGHT);
			// Placed 84 units down, one unit inside the 85-unit band, so the line overlaps the
			// band's lower edge with no gap.
			lineSp.transform.localPosition = Vector3.down * (BG_TOP_HEIGHT - 1);
			lineSpList.Add(lineSp);

			//テキスト
			textSp.Init(gameAtlas, "txt_kansensya");
			textSp.transform.localScale = Vector3.one * 1f;
			textSp.transform.localPosition = new Vector3(UIRoot.Width / 2 - 50, -105, 0);
		} else {
			// 下にある
			bgSp.SetPivot(UIWidget.Pivot.Bottom);
			bgSp.transform.localPosition = Vector3.zero;
			bgSp.SetImageSize(UIRoot.Width, BG_BUTTON_HEIGHT);
			
			// 線
			CommonNGUISprite lineSp = CommonNGUISprite.CreateObject(gameObject);
			lineSp.Init(gameAtlas, "bord_kansensya_1");
			lineSp.SetPivot(UIWidget.Pivot.Top);
			lineSp.SetSpriteType(UISprite.Type.Sliced);
			lineSp.SetImageSize(UIRoot.Width, LINE_HEIGHT);
			// Rotated 180 degrees about its top pivot, the line extends upward from 114 units, one
			// unit inside the bottom band's top edge.
			lineSp.transform.localEulerAngles = new Vector3(0f, 0f, 180);
			lineSp.transform.localPosition = Vector3.up * (BG_BUTTON_HEIGHT - 1);
			lineSpList.Add(lineSp);

			//観戦終了ボタン
			leaveButton = CommonNGUIButton.CreateObject(gameObject);
			leaveButton.SetLabel(CommonNGUIButton.ImageIndex.TAISITU);
			leaveButton.SetBgImage(CommonNGUIButton.BgIndex.BG_3_BIG_P);
			leaveButton.SetBgSize(170, 104);
			// Sits 66 units in from the right edge, at 0.6 scale.
			leaveButton.transform.localPosition = new Vector3(UIRoot.Width / 2 - 66, 72, 0);
			leaveButton.transform.localScale = Vector3.one * 0.6f;
			leaveButton.SetClickAction(onLeaveButton);

			// Bottom系のラベル
			UIAtlas common = HanafudaUtil.LoadResourceAtlas("UI");
			textBgSp = CommonNGUISprite.CreateObject(gameObject);
			textBgSp.Init(common, "footer");
			textBgSp.transform.localPosition = new Vector3(0, -2, 0);

			textLabel = CommonNGUILabel.CreateObject(gameObject);
			textLabel.SetParam(BOT_LABEL_PARAM);

			// テキスト
			textSp.Init(gameAtlas, "txt_kansentyu");
			textSp.transform.localScale = Vector3.one * 0.55f;
			textSp.transform.localPosition = new Vector3(-UIRoot.Width / 2 + 50, 135, 0);

			// Starts in the faded-out state, so the first toggle, after 0.5 s, fades the text in.
			viewAlphaOnFlg = false;
			timeChecker = TimeChecker.CreateChecker(0f);
			timeChecker.Set(TIMECHECK_OFF_WAIT);
		}
	}

	public int SetDepth(int depth = 0) {
		depth = bgSp.SetDepth(depth);
		foreach (var lineSp in lineSpList) {
			depth = lineSp.SetDepth(depth);
		}
		if (leaveButton != null) {
			depth = leaveButton.SetDepth(depth);
		}
		if (textBgSp != null) {
			depth = textBgSp.SetDepth(depth);
		}
		if (textLabel != null) {
			// The post-increment gives the label the current depth and then moves on by one. For
			// example, entering with 10, the label gets 10 and textSp starts at 11.
			textLabel.SetParam(CommonNGUILabel.ParamType.DEPTH, depth++);
		}
		depth = textSp.SetDepth(depth);
		return depth;
	}

	/// <summary>
	/// Does nothing in the top layout, which has no leave button.
	/// </summary>
	public void SetHitEnable(bool enabled) {
		if (leaveButton != null) {
			leaveButton.SetClickActionEnable(enabled);
		}
	}

	/// <summary>
	/// 人数更新
	/// </summary>
	public void SetSpectorNum(int spectorMaxNum, int myIndex) {
		// Only the bottom layout has the label. myIndex fills the format, so 3 puts 3 in as the
		// spectator's place.
		if (textLabel != null && type == Type.SPECTOR_SPECTOR) {
			textLabel.SetParam(CommonNGUILabel.ParamType.TEXT, string.Format(BOT_LABEL_FORMAT, myIndex));
		}
	}

	#region 静的メソッド

	public static GameSpectorBgObj CreateObject(GameObject parentObj) {
		//Object取得
		string path = "Prefabs/Game/GameSpectorBgObj";
		GameObject obj = (GameObject)Instantiate(Resources.Load(path), Vector3.zero, parentObj.transform.localRotation);

		//位置情報保存
		Vector3 localPosition = obj.transform.localPosition;
		Quaternion localRotation = obj.transform.localRotation;
		Vector3 loacalScale = obj.transform.localScale;

		//親を設定
		obj.transform.parent = parentObj.transform;

		//位置情報復元
		obj.transform.localPosition = localPosition;
		obj.transform.localRotation = localRotation;
		obj.transform.localScale = loacalScale;

		return obj.GetComponent<GameSpectorBgObj>();
	}

	#endregion 静的メソッド
}
