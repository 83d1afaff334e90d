/*
 * Shows a user's face icon from a prefab with a background, an icon texture and a frame, and
 * reports clicks with the user id. SetUserId picks the cached icon or the default one. While the
 * default is shown for another user, it also decides whether to keep rechecking, and Update calls
 * SetIcon again whenever the checker runs out. SetFrameType reshapes the frame and sizes the
 * BoxCollider to match. Extra sprites added by key join depth, colour, alpha and fade changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class NGUIUserIcon : MonoBehaviour {

	public enum FrameType{
		NORMAL,
		WITH_NAME_BOT,
		WITH_NAME_TOP
	}

	private const float ICON_CHECK_RATE = 1.0f;
	private static readonly Dictionary<FrameType,string> FRAME_SP_NAME = new  Dictionary<FrameType, string>(){
		{FrameType.NORMAL,"faceframe"},
		{FrameType.WITH_NAME_BOT,"faceicon_bord"},
		{FrameType.WITH_NAME_TOP,"faceicon_bord"}
	};
	private static readonly Dictionary<FrameType,Vector2> FRAME_SP_SIZE = new  Dictionary<FrameType,Vector2>(){
		{FrameType.NORMAL,new Vector2(128f,128f)},
		{FrameType.WITH_NAME_BOT,new Vector2(128f,156f)},
		{FrameType.WITH_NAME_TOP,new Vector2(128f,156f)}
	};
	private static readonly Dictionary<FrameType, Vector3> FRAME_TYPE_POS = new Dictionary<FrameType, Vector3>(){
		{FrameType.NORMAL     ,Vector3.zero},
		{FrameType.WITH_NAME_BOT,Vector3.down * (25f - 12f)},
		{FrameType.WITH_NAME_TOP ,Vector3.up   * (25f - 12f)}
	};
	private static readonly Dictionary<FrameType, Vector3> FRAME_TYPE_ROT = new Dictionary<FrameType, Vector3>(){
		{FrameType.NORMAL     ,Vector3.zero},
		{FrameType.WITH_NAME_BOT,Vector3.zero},
		{FrameType.WITH_NAME_TOP,Vector3.back * 180f}
	};
    
    [SerializeField] private UISprite bgSp;
    [SerializeField] private UITexture iconTex;
    [SerializeField] private UISprite frameSp;


	/// <summary>
	/// True only while another user's default icon is shown; it gates the recheck in Update.
	/// </summary>
	private bool defIconFlg = false;
	private Action<string> onClickAction = null;
	private TimeChecker updateTimeChecker = null;

	private Dictionary<string,CommonNGUISprite> dicAddSprite = new Dictionary<string,CommonNGUISprite>();


	public string userId {get;private set;}

	/// <summary>
	/// The user's own icon never triggers rechecks. For another user with no info, the checker is
	/// rearmed and a default icon keeps rechecking. With info and the icon flag set, a default icon
	/// rechecks for a friend (OK, REQUEST, REQUESTED) in any of three loading states, and for
	/// anyone else only in REQUIRED_DATA_READJUEST.
	/// </summary>
	void SetIcon(){
		defIconFlg = false;
		var iconTexture = UserIconCache.instance.GetUserIcon(userId);
		if (iconTexture == null) {
			iconTexture = UserIconCache.instance.GetDefaultIcon();
		}
		if (UserData.instance.userInfo.userId != userId) {
			var getUserInfo = GlobalData.instance.GetUserInfo(userId);
			if (getUserInfo == null) {
				defIconFlg = UserIconCache.instance.isDefaultIcon(iconTexture);
				if (updateTimeChecker == null) {
					updateTimeChecker = TimeChecker.CreateChecker(0f);
				}
				updateTimeChecker.Set(ICON_CHECK_RATE);
			} else if(getUserInfo.iconFlg == true) {
				defIconFlg = UserIconCache.instance.isDefaultIcon(iconTexture);
				if (defIconFlg == true){
					var friendData = FriendDataManager.instance.GetFrinedData(userId);
					if (friendData != null && (friendData.friendState == Constants.FriendState.OK || friendData.friendState == Constants.FriendState.REQUEST || friendData.friendState == Constants.FriendState.REQUESTED)) {
						if (getUserInfo.iconState == (int)UserInfoData.IconState.REQUIRED_DATA_READJUEST || getUserInfo.iconState == (int)UserInfoData.IconState.REQUIRED_NEWDATA_LOADING || getUserInfo.iconState == (int)UserInfoData.IconState.REQUIRED_FRIEND) {
							if (updateTimeChecker == null) {
								updateTimeChecker = TimeChecker.CreateChecker(0f);
							}
							updateTimeChecker.Set(ICON_CHECK_RATE);
						}
					}else{
						if (getUserInfo.iconState == (int)UserInfoData.IconState.REQUIRED_DATA_READJUEST) {
							if (updateTimeChecker == null) {
								updateTimeChecker = TimeChecker.CreateChecker(0f);
							}
							updateTimeChecker.Set(ICON_CHECK_RATE);
						}
					}
				}
			}
		}

		iconTex.mainTexture = iconTexture;
	}

	void Update () {

		// Rechecks only while the default icon is shown and the checker reports its time is over;
		// SetIcon decides whether to rearm it.
		if (defIconFlg == true && updateTimeChecker != null && updateTimeChecker.isTimeOver(true)) {
			SetIcon();
		}

	}

	private void OnClickAction(GameObject go){
		if(onClickAction != null){
			onClickAction(userId);
		}
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	public void Init(string userId,FrameType frameType = FrameType.NORMAL){
		// The frame is set first because it sizes the collider, then the icon. Assigning onClick
		// replaces any earlier click handler on this object.
		SetFrameType(frameType);
		SetUserId(userId);
		UIEventListener.Get (this.gameObject).onClick = OnClickAction;
	}

	public void SetUserId(string userId){
		this.userId = userId;
		updateTimeChecker = TimeChecker.CreateChecker(0f);
		SetIcon();
	}

	/// <summary>
	/// Needs a BoxCollider on the same object. The collider is the frame grown by 1.2: a name frame
	/// of 128 × 156 shifted down 13 gives a 153.6 × 187.2 box centred 15.6 down. The top-name frame
	/// is the same sprite turned 180 degrees and shifted up instead.
	/// </summary>
	public void SetFrameType(FrameType frameType){
		this.frameSp.spriteName = FRAME_SP_NAME[frameType];
		this.frameSp.transform.localEulerAngles = FRAME_TYPE_ROT[frameType];
		this.frameSp.width  = Mathf.CeilToInt(FRAME_SP_SIZE[frameType].x);
		this.frameSp.height = Mathf.CeilToInt(FRAME_SP_SIZE[frameType].y);
		this.frameSp.transform.localPosition = FRAME_TYPE_POS[frameType];

		var boxCol = this.GetComponent<BoxCollider>();
		float colliderScale = 1.2f;
		boxCol.size   = new Vector3((float)this.frameSp.width,(float)this.frameSp.height) * colliderScale;
		boxCol.center = this.frameSp.transform.localPosition * colliderScale;
	}

	/// <summary>
	/// Background, texture and frame take three consecutive depths, then each added sprite
	/// continues from there; the next free depth is returned.
	/// </summary>
	public int SetDepth(int depth){
		this.bgSp.depth  = depth++;
		this.iconTex.depth = depth++;
		this.frameSp.depth = depth++;

		foreach(CommonNGUISprite sp in this.dicAddSprite.Values){
			depth = sp.SetDepth(depth);
		}

		return depth;
	}

	/// <summary>
	/// On added sprites this changes only alpha and keeps their colour, unlike SetColor, which
	/// overwrites it.
	/// </summary>
	public void SetAlpha(float alpha){
		this.bgSp.alpha    = alpha;
		this.iconTex.alpha   = alpha;
		frameSp.alpha = alpha;

		foreach(CommonNGUISprite sp in this.dicAddSprite.Values){
			Color color = sp.GetColor();
			color.a = alpha;
			sp.SetColor(color);
		}
	}

	public void SetColor(Color color){
		this.bgSp.color    = color;
		this.iconTex.color   = color;
		frameSp.color = color;

		foreach(CommonNGUISprite sp in this.dicAddSprite.Values){
			sp.SetColor(color);
		}
	}

	/// <summary>
	/// Clicks depend on the BoxCollider, so disabling it stops OnClickAction.
	/// </summary>
	public void SetClickEnable(bool enabled){
		var collider = this.gameObject.GetComponent<BoxCollider>();
		collider.enabled = enabled;
	}

	public void SetClickAction(Action<string> onClickAction){
		this.onClickAction = onClickAction;
	}

	/// <summary>
	/// Starts tweens with no delay on the three base widgets and fades every added sprite over the
	/// same duration.
	/// </summary>
	public void Fade(float alpha,float duration = 0.3f){
		MyTween tween = MyTween.Add(this.bgSp.gameObject,duration,0f);
		tween.FadeUIWidget(alpha);

		tween = MyTween.Add(this.iconTex.gameObject,duration,0f);
		tween.FadeUIWidget(alpha);

		tween = MyTween.Add(this.frameSp.gameObject,duration,0f);
		tween.FadeUIWidget(alpha);

		foreach (CommonNGUISprite sp in this.dicAddSprite.Values) {
			sp.Fade(alpha,duration);
		}
	}

	/// <summary>
	/// A key that is already present is ignored, and the first sprite is kept.
	/// </summary>
	public void AddSprite(string key,CommonNGUISprite sp){
		if (this.dicAddSprite.ContainsKey(key) == false) {
			this.dicAddSprite.Add(key,sp);
		}
	}

	/// <summary>
	/// NGUIUserIconのオブジェクトを生成する
	/// </summary>
	/// <returns>The object.</returns>
	/// <param name="parentObj">Parent object.</param>
	public static NGUIUserIcon CreateObject(GameObject parentObj)
	{
		string path = "Prefabs/Common/NGUIUserIcon";
        // Instantiates the prefab at the origin, then reparents it while keeping the prefab's own
        // local transform, since assigning transform.parent alone keeps the world one.
        GameObject resourceObj = Instantiate(Resources.Load(path), Vector3.zero, parentObj.transform.localRotation) as GameObject;
		var script = resourceObj.GetComponent<NGUIUserIcon>();
		//---------------------
		//<--transform保持-->
		//---------------------
		Vector3 pos = resourceObj.transform.localPosition;
		Quaternion rotate = resourceObj.transform.localRotation;
		Vector3 scale = resourceObj.transform.localScale;

		//---------------------
		//<--親ヒエラルキーに設置-->
		//---------------------
		resourceObj.transform.parent = parentObj.transform;
		resourceObj.transform.localPosition = pos;
		resourceObj.transform.localRotation = rotate;
		resourceObj.transform.localScale = scale;

		return script;
	}
}
