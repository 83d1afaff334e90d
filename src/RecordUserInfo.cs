/*
 * Builds a nameplate widget under its own GameObject: a fixed-size background sprite, a user icon
 * on the left, a name frame with a caption sprite, and a left-aligned white text label.
 * CreateObject only attaches the component under a parent. Init must then be called before
 * SetDepth or SetUser, since both use the child fields that Init fills. SetDepth passes a depth
 * through the children in drawing order, and SetUser sends a user's id to the icon and their name
 * to the label.
 */
using UnityEngine;
using System.Collections.Generic;

public class RecordUserInfo : MonoBehaviour {
	// 定数宣言
	private const float USER_ICON_SCALE = 1.0f;		// ユーザアイコンの大きさ
	private const int BG_WIDTH = 540;				// 背景の横幅
	private const int BG_HEIGHT = 146;				// 背景の高さ

	/// <summary>
	/// Local offsets from this object's center: the icon sits 180 units left, and the name frame
	/// sits 80 units right.
	/// </summary>
	private static readonly Vector3 USER_ICON_POS = new Vector3(-180, 0, 0);
	private static readonly Vector3 SP_NAME_BG_POS = new Vector3(80, 0, 00);
	private static readonly Vector3 SP_NAME_POS = new Vector3(-26, 0, 00);
	/// <summary>
	/// Applied in one SetParam call. With a Left pivot at x=10, the text starts 10 units right of
	/// center and has a box 240 wide and 30 high.
	/// </summary>
	private static readonly Dictionary<CommonNGUILabel.ParamType, object> LABEL_NAME_PARAM
		= new Dictionary<CommonNGUILabel.ParamType, object>(){
		{CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Left},
			{CommonNGUILabel.ParamType.POS, new Vector3(10, 0, 0)},
			{CommonNGUILabel.ParamType.COLOR, Color.white},
			{CommonNGUILabel.ParamType.SIZE, 26},
			{CommonNGUILabel.ParamType.WIDTH, 240},
			{CommonNGUILabel.ParamType.HEIGHT, 30},
	};

	// 変数宣言
	private CommonNGUISprite bgSp;
	private NGUIUserIcon userIcon;
	private CommonNGUISprite nameBgSp;
	private CommonNGUISprite nameSp;
	private CommonNGUILabel nameLabel;

	// 初期化
	public void Init() {
		// アトラス読み込み
		UIAtlas cachedAtlas = HanafudaUtil.LoadResourceAtlas("UI");

		// 背景生成
		this.bgSp = CommonNGUISprite.CreateObject(this.gameObject, true);
		this.bgSp.Init(cachedAtlas, "nameplate_0");
		this.bgSp.SetImageSize(BG_WIDTH, BG_HEIGHT);

		// ユーザアイコン生成
		this.userIcon = NGUIUserIcon.CreateObject(this.gameObject);
		// The icon starts with the id string "-1" until SetUser passes a real id through
		// SetUserId.
		this.userIcon.Init("-1", NGUIUserIcon.FrameType.NORMAL);
		this.userIcon.transform.localPosition = USER_ICON_POS;
		this.userIcon.transform.localScale = Vector3.one * USER_ICON_SCALE;

		// 名前背景
		this.nameBgSp = CommonNGUISprite.CreateObject(this.gameObject, true);
		this.nameBgSp.Init(cachedAtlas, "name_frame");
		this.nameBgSp.transform.localPosition = SP_NAME_BG_POS;

		// 名前ラベル
		this.nameSp = CommonNGUISprite.CreateObject(this.gameObject, true);
		this.nameSp.Init(cachedAtlas, "text_name");
		this.nameSp.transform.localPosition = SP_NAME_POS;

		// The label takes no atlas; its pivot, position, color, size and box all come from
		// LABEL_NAME_PARAM.
		this.nameLabel = CommonNGUILabel.CreateObject(this.gameObject, true);
		this.nameLabel.SetParam(LABEL_NAME_PARAM);

		// 奥行き設定
		SetDepth(0);
	}

	// 奥行き設定
	public int SetDepth(int depth = 0) {
		// Each child's SetDepth returns the depth handed to the next child, so the layering
		// follows this call order.
		depth = this.bgSp.SetDepth(depth);
		depth = this.userIcon.SetDepth(depth);
		depth = this.nameBgSp.SetDepth(depth);
		depth = this.nameSp.SetDepth(depth);
		// Post-increment: the label gets the current value and the method returns one more. For
		// example, if nameSp returns 5, the label gets depth 5 and 6 is returned, so a caller can
		// stack further widgets above.
		this.nameLabel.SetParam(CommonNGUILabel.ParamType.DEPTH, depth++);

		return depth;
	}

	// ユーザデータ設定
	public void SetUser(UserInfoData userInfo) {
		// ユーザアイコン
		this.userIcon.SetUserId(userInfo.userId);

		// ユーザネーム
		this.nameLabel.SetParam(CommonNGUILabel.ParamType.TEXT, userInfo.userName);
	}

	// オブジェクト生成
	public static RecordUserInfo CreateObject(GameObject parentObj) {
		// ゲームオブジェクト追加
		GameObject go = new GameObject("RecordUserInfo");

		// 初期値を保持
		Vector3 bkPos = go.transform.localPosition;
		Quaternion bkRot = go.transform.localRotation;
		Vector3 bkScl = go.transform.localScale;

		// 親の子に変更
		go.transform.parent = parentObj.transform;

		// 初期値を戻す
		go.transform.localPosition = bkPos;
		// Assigning transform.parent keeps the world pose, which would change these local values.
		// Restoring the values saved from the fresh object places it at the parent's origin with
		// the parent's rotation and scale.
		go.transform.localRotation = bkRot;
		go.transform.localScale = bkScl;

		// 親と同レイヤーに変更
		go.layer = parentObj.layer;

		// コンポーネント追加
		RecordUserInfo instance = go.AddComponent<RecordUserInfo>();

		// Init is not called here; the caller must call it before using the instance.
		return instance;
	}
}
