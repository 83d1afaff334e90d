/*
 * Configures a reusable NGUI button prefab. Its caption is either a UILabel or a 2D sprite loaded
 * from Resources, and its background sprite set comes from a fixed table. Sprite captions widen
 * the background when they are too wide, and the BoxCollider can be sized to match. That same
 * collider gates clicks: SetClickAction enables it only when a callback exists, and OnButtonClick
 * turns it off before it plays the sound effect and runs the callback. Depth, alpha, colour and
 * fades are applied to all three widgets together so that they stay in step.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class CommonNGUIButton : MonoBehaviour 
{
	#region CONST
	/// <summary>
	/// Horizontal padding added to the caption sprite's width when the background width is worked
	/// out in SetLabel(ImageIndex).
	/// </summary>
	private const int BUTTON_FRAME_MARGIN_WIDTH = 74;
	#endregion CONST
	
	#region ENUM
	/// <summary>
	/// 画像リスト
	/// </summary>
	public enum ImageIndex
	{
		AGARI = 0,
		CANCEL,
		KOUSIN,
		DASU,
		GAME_START,
		HAI,
		IIE,
		JIKKOU,
		KAKUNIN,
		KOIKOI,
		MODORU,
		MODORU2,
		SUSUMU,
		TUGIHE,
		TOJIRU,
		OFF,
		ON,
		OK,
		SYURYOU,
		KENSAKU,
		KETTEI,
		KOUNYU,
		MENU,
		SYOUTAI,
		KONGETU,
		SENGETU,
		TUUSAN,
		SAKUSEI,
		TAISYUTU,
		TAISITU,	
		JYUNBI_OK,	
		ASOBU,	
		ASOBANAI,	
		SYOUNIN,	
		SINSEI,	
		BLOCK,	
		HORYU,	
		ZENSENTAKU,	
		KAIJYO,	
		ZENKAIJYO,
		BLOCK_KAIJYO,	
		TOMODATI_KAIJYO,	
		TORIKESHI,	
		SAKUJYO,
		SANKA,
		NG_SETTEI,
		NG_KAIJYO,
		TEFUDA_KOUKAI,
		TEFUDA_HIKOUKAI,
		OTOIAWASE,
		SAISEN,
		HELP,
		DOUGA_SICHOU,
		SYOUSAI,
		HIKITUGI_NI_TUITE,
		CODE_KAKUNIN,
		CODE_NYURYOKU,
		KAKANAI,
		ATODE,
		KAKU,
		ROUND_3,
		ROUND_6,
		ROUND_12,
	}
	
	/// <summary>
	/// Every ImageIndex value has an entry, so the lookups in SetLabel succeed for any declared
	/// value. The names are loaded from Sprites/ButtonText/.
	/// </summary>
	private static readonly Dictionary<ImageIndex, string> IMAGE_RES_NAME_MAP = new Dictionary<ImageIndex, string>()
	{
		{ImageIndex.AGARI, "txt_agari"},
		{ImageIndex.CANCEL, "txt_cancel"},
		{ImageIndex.KOUSIN, "buttun_txt_kousin"},
		{ImageIndex.DASU, "txt_dasu"},
		{ImageIndex.GAME_START, "txt_gamestart"},
		{ImageIndex.HAI, "txt_hai"},
		{ImageIndex.IIE, "txt_iie"},
		{ImageIndex.JIKKOU, "txt_jikkou"},
		{ImageIndex.KAKUNIN, "txt_kakunin"},
		{ImageIndex.KOIKOI, "txt_koikoi"},
		{ImageIndex.MODORU, "txt_modoru"},
		{ImageIndex.MODORU2, "title_buttun_modoru"},
		{ImageIndex.SUSUMU, "buttun_txt_susumu"},
		{ImageIndex.TUGIHE, "txt_tugihe"},
		{ImageIndex.TOJIRU, "buttun_txt_tojiru"},
		{ImageIndex.OFF, "txt_off"},
		{ImageIndex.ON, "txt_on"},
		{ImageIndex.OK, "txt_ok"},
		{ImageIndex.SYURYOU, "txt_syuryou"},
		{ImageIndex.KENSAKU, "buttun_txt_kensaku"},
		{ImageIndex.KETTEI, "buttun_txt_kettei"},
		{ImageIndex.KOUNYU, "txt_kounyu"},
		{ImageIndex.MENU, "buttun_txt_menu"},
		{ImageIndex.SYOUTAI, "buttun_txt_syoutai"},
		{ImageIndex.KONGETU, "title_buttun_kongetu"},
		{ImageIndex.SENGETU, "title_buttun_sengetu"},
		{ImageIndex.TUUSAN, "title_buttun_tuusan"},
		{ImageIndex.SAKUSEI, "buttun_txt_sakusei"},
		{ImageIndex.TAISYUTU, "buttun_txt_taisyutu"},
		{ImageIndex.TAISITU, "buttun_txt_taisitu"},
		{ImageIndex.JYUNBI_OK, "buttun_txt_ok"},
		{ImageIndex.ASOBU, "buttun_txt_asobu"},
		{ImageIndex.ASOBANAI, "buttun_txt_asobanai"},
		{ImageIndex.SANKA, "buttun_txt_sanka"},
		{ImageIndex.NG_SETTEI, "buttun_txt_NGsettei"},
		{ImageIndex.NG_KAIJYO, "buttun_txt_NGkaijyo"},
		{ImageIndex.SYOUNIN, "buttun_txt_syounin"},
		{ImageIndex.SINSEI, "buttun_txt_sinsei"},
		{ImageIndex.BLOCK, "buttun_txt_block"},
		{ImageIndex.HORYU, "buttun_txt_hryuu"},
		{ImageIndex.ZENSENTAKU, "buttun_txt_zensentaku"},
		{ImageIndex.KAIJYO, "buttun_txt_kaijyo"},
		{ImageIndex.ZENKAIJYO, "buttun_txt_zenkaijyo"},
		{ImageIndex.BLOCK_KAIJYO, "buttun_txt_blockkaijyo"},
		{ImageIndex.TOMODATI_KAIJYO, "buttun_txt_tomodatikaijyo"},
		{ImageIndex.TORIKESHI, "buttun_txt_torikesi"},
		{ImageIndex.SAKUJYO, "buttun_txt_sakujyo"},
		{ImageIndex.TEFUDA_KOUKAI, "buttun_txt_tefudakoukai"},
		{ImageIndex.TEFUDA_HIKOUKAI, "buttun_txt_hikoukai"},
		{ImageIndex.OTOIAWASE, "buttun_txt_otoiawase"},
		{ImageIndex.SAISEN, "buttun_txt_saisen"},
		{ImageIndex.HELP, "buttun_txt_help"},
		{ImageIndex.DOUGA_SICHOU, "buttun_txt_dougasityou"},
		{ImageIndex.SYOUSAI, "title_buttun_syousai"},
		{ImageIndex.HIKITUGI_NI_TUITE, "buttun_txt_hikituginituite"},
		{ImageIndex.CODE_KAKUNIN, "buttun_txt_codekakunin"},
		{ImageIndex.CODE_NYURYOKU, "buttun_txt_codenyuryoku"},
		{ImageIndex.KAKANAI, "txt_kakanai"},
		{ImageIndex.ATODE, "txt_atode"},
		{ImageIndex.KAKU, "txt_review"},
		{ImageIndex.ROUND_3, "title_buttun_3month"},
		{ImageIndex.ROUND_6, "title_buttun_6month"},
		{ImageIndex.ROUND_12, "title_buttun_12month"},
	};
	#endregion ENUM


	public UISprite bgSp;	// ボタンの背景画像
	public UI2DSprite textSp;	// ボタンのテキスト画像
	public UILabel textLabel;	// ボタンのテキストラベル
	private UIImageButton uiImagebutton;	// ボタン画像
	private System.Action onClickAction;		// クリックされた時の挙動
	private SoundManager.SeType seType;	// SEの種類
	
	#region BG_INDEX
	public enum BgIndex
	{
		BG_1 = 0,
		BG_2_P,
		BG_2_R,
		BG_3_BIG_P,
		BG_3_BIG_R,
		BG_4,
		BG_5,
	}
	
	/// <summary>
	/// Entry 0 is the normal sprite; entry 1 is used for the hover, pressed and disabled states
	/// (see SetBgImage).
	/// </summary>
	private static readonly Dictionary<BgIndex, List<string>> BG_RES_NAME_MAP = new Dictionary<BgIndex, List<string>>()
	{
		{BgIndex.BG_1, new List<string>{ "buttun_0", "buttun_1"}},
		{BgIndex.BG_2_P, new List<string>{ "title_buttun_purple", "title_buttun_purple_push"}},
		{BgIndex.BG_2_R, new List<string>{ "title_buttun_red", "title_buttun_red_push"}},
		{BgIndex.BG_3_BIG_P, new List<string>{ "title_buttun_b_purple", "title_buttun_b_purple_push"}},
		{BgIndex.BG_3_BIG_R, new List<string>{ "title_buttun_b_red", "title_buttun_b_red_push"}},
		{BgIndex.BG_4, new List<string>{ "icon_menu_off", "icon_menu_on"}},
		{BgIndex.BG_5, new List<string>{ "icon_present_off", "icon_present_on"}}
	};
	#endregion BG_INDEX
	
	/// <summary>
	/// The default background size of 234×84. Its ratio is also kept when a long caption sprite
	/// widens the frame.
	/// </summary>
	private static readonly Vector2 BUTTON_FRAME_MIN_SCALE = new Vector2(234, 84);

	/// <summary>
	/// Becomes true after an odd number of ReverseButtonImage calls; Awake resets it to false.
	/// </summary>
	public bool reverseFlg {get; private set;}
	
	/// <summary>
	/// 初期化処理
	/// </summary>
	private void Awake()
	{
		uiImagebutton = gameObject.GetComponent<UIImageButton>();
		uiImagebutton.canMakePixelPerfectFlg = false;
		// Routes every click on this object through OnButtonClick, which handles the collider,
		// sound and callback in order.
		UIEventListener.Get(gameObject).onClick = OnButtonClick;
		
		reverseFlg = false;
	}
	
	/// <summary>
	/// Raises the enable event.
	/// </summary>
	void OnEnable()
	{
		// Each time the object becomes active, the background shows the current normal sprite
		// again.
		bgSp.spriteName = uiImagebutton.normalSprite;
	}
	
	/// <summary>
	/// テキストラベルのセット
	/// </summary>
	/// <param name="text">セットしたいテキスト文</param>
	public void SetLabel(string text)
	{
		// The text sprite and the label are exclusive: only the one in use stays active, which
		// also decides what Fade animates.
		textSp.gameObject.SetActive(false);
		textLabel.gameObject.SetActive(true);
		textLabel.text = text;

		// ボタンの枠のサイズを最小サイズにする
		UIWidget bgWidget = bgSp.gameObject.GetComponent<UIWidget>();
		// A text caption always resets the frame to 234×84 and does not grow to fit long text.
		bgWidget.width = Mathf.CeilToInt(BUTTON_FRAME_MIN_SCALE.x);
		bgWidget.height = Mathf.CeilToInt(BUTTON_FRAME_MIN_SCALE.y);
	}
	
	/// <summary>
	/// テキスト画像での表示
	/// </summary>
	/// <param name="index">セットしたいImageのリソースインデックス</param>
	public void SetLabel(ImageIndex index)
	{
		textSp.gameObject.SetActive(true);
		textLabel.gameObject.SetActive(false);

		// Reloads only when the sprite name differs. Setting the same index again therefore skips
		// the resize below and leaves the background size as it was.
		if (textSp.sprite2D == null || !textSp.sprite2D.name.Equals(IMAGE_RES_NAME_MAP[index]))
		{
			textSp.sprite2D = Resources.Load<Sprite>("Sprites/ButtonText/" + IMAGE_RES_NAME_MAP[index]);

			if (textSp.sprite2D != null)
			{
				textSp.MakePixelPerfect();

				// テキスト画像が画像枠のサイズに収まらない場合サイズ変更
				UIWidget textWidget = textSp.gameObject.GetComponent<UIWidget>();
				UIWidget bgWidget = bgSp.gameObject.GetComponent<UIWidget>();
				// The frame grows once the text is wider than 160 (234 minus 74). For example, a
				// width of 200 gives a frame 274 wide and ceil(84×274/234) = 99 high.
				if ((textWidget.width + BUTTON_FRAME_MARGIN_WIDTH) > BUTTON_FRAME_MIN_SCALE.x)
				{
					bgWidget.width = textWidget.width + BUTTON_FRAME_MARGIN_WIDTH;
					bgWidget.height = Mathf.CeilToInt(BUTTON_FRAME_MIN_SCALE.y * (textWidget.width + BUTTON_FRAME_MARGIN_WIDTH) / BUTTON_FRAME_MIN_SCALE.x);
				}
				else
				{
					bgWidget.width = Mathf.CeilToInt(BUTTON_FRAME_MIN_SCALE.x);
					bgWidget.height = Mathf.CeilToInt(BUTTON_FRAME_MIN_SCALE.y);
				}
			}
			else
			{
				// A failed load leaves textSp empty and the background size unchanged; it is only
				// logged in debug builds.
				if (Debug.isDebugBuild)
				{
					Debug.Log("@CommonNGUIButton SetLabel imgSp null index:"+index);
				}
			}
		}
	}
	
	/// <summary>
	/// ボタンマークのスケール調整
	/// </summary>
	/// <param name="scale">スケール値</param>
	public void SetTextScale(float scale)
	{
		textSp.transform.localScale = Vector3.one * scale;
		textLabel.transform.localScale = Vector3.one * scale;
	}
	
	/// <summary>
	/// ボタンマークの位置調整
	/// </summary>
	/// <param name="pos">ピクセル座標</param>
	public void SetTextPos(Vector3 pos)
	{
		textSp.transform.localPosition = pos;
		textLabel.transform.localPosition = pos;
	}
	
	/// <summary>
	/// ボタンの背景をセットする
	/// </summary>
	/// <param name="bgIndex">セットしたい画像のインデックス</param>
	public void SetBgImage(BgIndex bgIndex)
	{
		// Sets all four state sprites from the table entry, then UpdateImage refreshes what the
		// button displays.
		uiImagebutton.normalSprite = BG_RES_NAME_MAP[bgIndex][0];
		uiImagebutton.hoverSprite = BG_RES_NAME_MAP[bgIndex][1];
		uiImagebutton.pressedSprite = BG_RES_NAME_MAP[bgIndex][1];
		uiImagebutton.disabledSprite = BG_RES_NAME_MAP[bgIndex][1];
		uiImagebutton.UpdateImage();
	}
	
	/// <summary>
	/// ボタンの背景サイズをデフォルトサイズにする
	/// </summary>
	public void SetBgSize()
	{
		SetBgSize(Mathf.CeilToInt(BUTTON_FRAME_MIN_SCALE.x), Mathf.CeilToInt(BUTTON_FRAME_MIN_SCALE.y));
	}
	
	/// <summary>
	/// ボタンの背景サイズ調整
	/// </summary>
	/// <param name="width">横幅</param>
	/// <param name="height">高さ</param>
	/// <param name="sliceFlg">スライスで表示するかどうか</param>
	public void SetBgSize(int width, int height, bool sliceFlg = false)
	{
		bgSp.width = width;
		bgSp.height = height;
		// Passing false never switches the type back, so a sprite that has been made Sliced stays
		// Sliced.
		if (sliceFlg)
		{
			bgSp.type = UISprite.Type.Sliced;
		}
		// The collider is resized to match the new background so that the clickable area follows
		// the visible frame.
		SetColliderSize();
	}
	
	/// <summary>
	/// コライダーサイズの調整
	/// </summary>
	public void SetColliderSize()
	{
		UIWidget widget = bgSp.gameObject.GetComponent<UIWidget>();
		// Copies the background widget's current width and height into the collider, with a depth
		// of 0.
		SetColliderSize(new Vector3(widget.width, widget.height, 0));
	}
	
	/// <summary>
	/// コライダーサイズの調整
	/// </summary>
	/// <param name="width">横幅</param>
	/// <param name="height">高さ</param>
	public void SetColliderSize(int width, int height)
	{
		SetColliderSize(new Vector3(width, height, 0));
	}
	
	/// <summary>
	/// コライダーサイズの調整
	/// </summary>
	/// <param name="size">サイズ</param>
	public void SetColliderSize(Vector3 size)
	{
		// 当たり判定の位置調整
		BoxCollider collider = gameObject.GetComponent<BoxCollider>();
		collider.size = size;
	}
	
	/// <summary>
	/// 加算したコライダーサイズの調整
	/// </summary>
	public void SetColliderSizeWithAddScale(int addWidth, int addHeight)
	{
		UIWidget widget = bgSp.gameObject.GetComponent<UIWidget>();
		// Grows the collider beyond the visible frame. For example, a 234×84 background with (20,
		// 10) gives a 254×94 hit box; negative values shrink it.
		SetColliderSize(new Vector3(widget.width + addWidth, widget.height + addHeight, 0));
	}
	
	/// <summary>
	/// クリック時のアクションを登録します
	/// </summary>
	/// <param name="onClickAction">OnClickAction.</param>
	public void SetClickAction(System.Action onClickAction)
	{
		this.onClickAction = onClickAction;
		// A null callback disables the collider, so a button with no action cannot be clicked at
		// all.
		SetClickActionEnable(onClickAction != null);
	}
	
	/// <summary>
	/// ボタンの画像を反転させる
	/// </summary>
	public void ReverseButtonImage()
	{
		// Swaps only the normal and disabled sprites and does not call UpdateImage. Calling this
		// twice restores the original pair.
		string temp = uiImagebutton.normalSprite;
		string temp2 = uiImagebutton.disabledSprite;
		
		// 取っといた奴を入れ替える
		uiImagebutton.normalSprite = temp2;
		uiImagebutton.disabledSprite = temp;
		
		reverseFlg = !reverseFlg;
	}
	
	/// <summary>
	/// クリックを許可するかどうかを設定する。
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public void SetClickActionEnable(bool enable)
	{
		BoxCollider collider = gameObject.GetComponent<BoxCollider>();
		// This BoxCollider is the same one OnButtonClick turns off, so this call is how a handled
		// button is made clickable again.
		collider.enabled = enable;
		
		// 画像を元の状態に戻す必要がある場合は戻しておく
		if (enabled)
		{
			bgSp.spriteName = uiImagebutton.normalSprite;
		}
	}
	
	/// <summary>
	/// クリックが有効かどうか参照する
	/// </summary>
	/// <returns><c>true</c> if this instance get click action enable; otherwise, <c>false</c>.</returns>
	public bool GetClickActionEnable()
	{
		BoxCollider collider = gameObject.GetComponent<BoxCollider>();
		return collider.enabled;
	}
	
	/// <summary>
	/// クリックを許可するかどうかを設定する。画像の表示も更新する
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public void SetClickActionEnableWithViewUpdate(bool enable)
	{
		BoxCollider collider = gameObject.GetComponent<BoxCollider>();
		collider.enabled = enable;
		// Unlike SetClickActionEnable, this asks UIImageButton to redraw right after the collider
		// state changes.
		uiImagebutton.UpdateImage();
	}
	
	/// <summary>
	/// 深度セットする処理
	/// </summary>
	/// <param name="depth">Depth.</param>
	public int SetDepth(int depth)
	{
		int ret = depth;
		
		// Assigns consecutive depths to background, text sprite and label, and returns the next
		// free depth. For example, SetDepth(10) gives 10, 11 and 12 and returns 13.
		bgSp.depth = ret++;
		textSp.depth = ret++;
		textLabel.depth = ret++;
		
		return ret;
	}
	
	/// <summary>
	/// アルファ値を変更する
	/// </summary>
	/// <param name="alpha">アルファ値</param>
	public void SetAlpha(float alpha)
	{
		bgSp.alpha = alpha;
		textSp.alpha = alpha;
		textLabel.alpha = alpha;
	}
	
	/// <summary>
	/// 色を変更する
	/// </summary>
	/// <param name="color">色</param>
	public void SetColor(Color color)
	{
		bgSp.color = color;
		textSp.color = color;
		textLabel.color = color;
	}
	
	/// <summary>
	/// 指定のアルファ値まであげる
	/// </summary>
	public void Fade(float alpha, float duration = 0.3f)
	{
		// An inactive button is skipped entirely and keeps its alpha.
		if (this.gameObject.activeSelf == false) { return; }
		
		// The background always fades. Each caption widget fades only if it is active, so the
		// hidden one keeps its old alpha.
		MyTween tween = MyTween.Add(bgSp.gameObject, duration, 0f, MyTween.Loop.ONCE);
		tween.FadeUIWidget(alpha);
		
		// 表示しているやつだけフェード
		if (textSp.gameObject.activeSelf)
		{
			tween = MyTween.Add(textSp.gameObject, duration, 0f, MyTween.Loop.ONCE);
			tween.FadeUIWidget(alpha);
		}
		
		if (textLabel.gameObject.activeSelf)
		{
			tween = MyTween.Add(textLabel.gameObject, duration, 0f, MyTween.Loop.ONCE);
			tween.FadeUIWidget(alpha);
		}
	}
	
	/// <summary>
	/// SE種類を変える
	/// </summary>
	/// <param name="seType">SEタイプ</param>
	public void SetSeType(SoundManager.SeType seType)
	{
		this.seType = seType;
	}
	
	#region STATIC
	/// <summary>
	/// 共通NGUIボタンスクリップトを作成する
	/// </summary>
	/// <returns>共通NGUIボタンスクリップ</returns>
	/// <param name="parentObj">親</param>
	/// <param name="activeFlg">作った時に表示するかどうか</param>
	public static CommonNGUIButton CreateObject(GameObject parentObj, bool activeFlg = true)
	{
		string resName = "Prefabs/Common/CommonNGUIButton";
		
		GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load(resName), Vector3.zero, parentObj.transform.localRotation);
		Vector3 pos = obj.transform.localPosition;
		Quaternion rot = obj.transform.localRotation;
		Vector3 scale = obj.transform.localScale;
		obj.transform.parent = parentObj.transform;
		obj.transform.localPosition = pos;
		obj.transform.localRotation = rot;
		obj.transform.localScale = scale;
		obj.gameObject.SetActive(activeFlg);
		
		return obj.GetComponent<CommonNGUIButton>();
	}

	#endregion STATIC
	
	#region CALLBACK
	/// <summary>
	/// タッチイベントデリゲート
	/// </summary>
	public delegate void VoidDelegate (object go);
	
	/// <summary>
	/// ボタンをクリックした時の処理
	/// </summary>
	/// <param name="go">本体</param>
	public void OnButtonClick(object go)
	{
		// Disabling the collider first blocks repeated taps. The button stays unclickable until a
		// caller re-enables it with SetClickActionEnable, SetClickActionEnableWithViewUpdate or a
		// non-null SetClickAction.
		SetClickActionEnable(false);

		// SetClickActionする前にSEタイプをNONEにセットして、コードの方で個別に鳴らして回らないようにする
		if (seType != SoundManager.SeType.NONE)
		{
			// No sound plays when seType is NONE, so callers can play their own sound inside the
			// callback instead.
			SoundManager.instance.PlaySe(seType, 1f, 0f, true);
		}

		if (onClickAction != null) 
		{ 
			onClickAction(); 
		}
	}
	#endregion CALLBACK
}
