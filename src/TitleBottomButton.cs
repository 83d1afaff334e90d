/*
 * Builds one of the title screen's bottom-row buttons from a prefab and spaces the buttons evenly
 * across the screen width. BUTTON_DATA maps each type to its text sprite, background sprite and
 * slot index. CreateObject instantiates and parents the prefab, and Init applies the data for one
 * type and sets its x position. A click turns the button's collider off, plays the select sound
 * and passes the type to the callback, so the caller has to switch clicks back on with
 * SetClickActionEnable.
 */
using UnityEngine;
using System.Collections.Generic;

public class TitleBottomButton : MonoBehaviour {
	// ------------------------------> 内部クラス

	public enum ButtonType
	{
		SHOP = 0,
		FRIEND = 1,
		RECORD,
		OPTION,
		RANKING,
	}


	public class ButtonData{
		public ButtonType type { get; private set; }
		public string textSpName { get; private set; }
		public string bgSpName { get; private set;}
		public int viewIndex { get; private set; }

		public ButtonData(ButtonType type, string spTextName, string spBgName, int viewIndex){
			this.type = type;
			this.textSpName = spTextName;
			this.bgSpName = spBgName;
			this.viewIndex = viewIndex;
		}
	}



	// ------------------------------> クラス定数

	/// <summary>ボタンの大きさ</summary>
	private static readonly Vector3 BUTTON_SCALE = new Vector3(126f, 72f, 1f);

	/// <summary>
	/// Holds an entry for each of the five enum values, so the lookup in Init cannot miss;
	/// viewIndex runs 0–4 from left to right.
	/// </summary>
	private static readonly Dictionary<ButtonType, ButtonData> BUTTON_DATA = new Dictionary<ButtonType, ButtonData>(){
		{ButtonType.SHOP, new ButtonData(ButtonType.SHOP, "txt_shop", "title_buttun_purple", 0)},
		{ButtonType.FRIEND, new ButtonData(ButtonType.FRIEND, "title_buttun_tomodati", "title_buttun_red", 1)},
		{ButtonType.RECORD, new ButtonData(ButtonType.RECORD, "txt_senseki", "title_buttun_red", 2)},
		{ButtonType.OPTION, new ButtonData(ButtonType.OPTION, "txt_option", "title_buttun_red", 3)},
		{ButtonType.RANKING, new ButtonData(ButtonType.RANKING, "txt_ranking", "title_buttun_red", 4)},
	};

	/// <summary>Spriteのテキストぶんのズレ量</summary>
	private static readonly Vector3 SP_TEXT_POS = new Vector3(0f, -3f, 0f);

	/// <summary>ボタンを押下されているであろうようなテクスチャの接尾語</summary>
	private const string SUFFIX_BUTTON_PUSH = "_push";

	/// <summary>ボタンが表示される数の最大数（余白計算に使う）</summary>
	private const int VIEW_INDEX_MAX = 5;


    public UIImageButton uiImagebutton;
    public UISprite		 bgSp;
	public UISprite		textSp;

	// ------------------------------> インスタンス変数

	private ButtonType buttonType;

	private System.Action<ButtonType> onClick;


	// ------------------------------> インスタンスメソッド


	private void OnButtonClick(GameObject go){
        // The collider is turned off before the callback, which blocks repeated clicks even when
        // no callback is set.
        SetClickActionEnable(false);
		if(onClick != null){
			SoundManager.instance.PlaySe(SoundManager.SeType.SELECT);
			onClick(buttonType);
		}
	}



	public void Init(ButtonType buttonType, System.Action<ButtonType> onClick){
		this.buttonType = buttonType;
		this.onClick = onClick;

		UIEventListener.Get(gameObject).onClick = OnButtonClick;		// クリックを受け取る用に


		ButtonData data = BUTTON_DATA[buttonType];
		textSp.spriteName = data.textSpName;
		textSp.MakePixelPerfect();
		textSp.transform.localPosition = SP_TEXT_POS;

		bgSp.width = (int)BUTTON_SCALE.x;
		bgSp.height = (int)BUTTON_SCALE.y;

        uiImagebutton.canMakePixelPerfectFlg = false;
        uiImagebutton.normalSprite = data.bgSpName;
		// The hover, pressed and disabled states all use the background name plus "_push".
		uiImagebutton.hoverSprite = data.bgSpName + SUFFIX_BUTTON_PUSH;
		uiImagebutton.pressedSprite = data.bgSpName + SUFFIX_BUTTON_PUSH;
		uiImagebutton.disabledSprite = data.bgSpName + SUFFIX_BUTTON_PUSH;

        uiImagebutton.UpdateImage();


		// The leftover width is split into six equal gaps, one before each of the five buttons and
		// one after the last. For a width of 960: (960 − 630) / 6 = 55.
		float space = ((float)UIRoot.Width - bgSp.width * VIEW_INDEX_MAX) / (VIEW_INDEX_MAX + 1);
		Vector3 pos = gameObject.transform.localPosition;
		// Left edge, plus gaps, plus earlier buttons, plus half a button. For width 960 and index
		// 2: −480 + 165 + 252 + 63 = 0, so the middle button is centred.
		pos.x = -UIRoot.Width / 2 + space * (data.viewIndex + 1) + bgSp.width * data.viewIndex + bgSp.width / 2;
		gameObject.transform.localPosition = pos;
	}




	/// <summary>ボタンの押下入力を受け取るかどうかを変える</summary>
	public void SetClickActionEnable(bool enable){
        gameObject.GetComponent<Collider>().enabled = enable;
        // While this component is enabled, the background goes back to the normal sprite, whatever
        // value enable has.
        if (this.enabled)
        {
            bgSp.spriteName = uiImagebutton.normalSprite;
        }
	}





	// ------------------------------> クラスメソッド

	public static TitleBottomButton CreateObject(GameObject parentObj){
		string path = "Prefabs/Title/TitleBottomButton";
		GameObject newObj = (GameObject)Instantiate(Resources.Load(path), Vector3.zero, parentObj.transform.localRotation);
		// Rotation and scale are read before parenting and reapplied afterwards so that assigning
		// the parent does not alter them.
		Quaternion rot = newObj.transform.localRotation;
		Vector3 scl = newObj.transform.localScale;
		newObj.transform.parent = parentObj.transform;
		newObj.transform.localPosition = Vector3.up * BUTTON_SCALE.y / 2;	// 下の陰が削れるのをなくす用
		newObj.transform.localRotation = rot;
		newObj.transform.localScale = scl;
		return newObj.GetComponent<TitleBottomButton>();
	}
}
