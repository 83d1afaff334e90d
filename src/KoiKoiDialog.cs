/*
 * Shows the koi-koi decision panel: on the player's own turn it offers agari and koikoi buttons,
 * and otherwise only a waiting message. The panel can be dragged, and releasing it arms a
 * TimeChecker; once that reports time over, Update tweens the panel back to the centre. If an
 * attached GameTimeLimitIconViewer reports time over, Update presses the agari button itself. Init
 * must run before the first Update, which reads timeChecker, and before SetView.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class KoiKoiDialog : MonoBehaviour
{
	public enum Type {
		SELF_KOIKOI,
		OTHER_KOIKOI,
	}

	public enum TextType {
		MAIN,
		GET_MON,
	}

	enum ButtonType {
		AGARI,
		KOIKOI,
	}

	private const int DIALOG_WIDHT = 440;
	private const int DIALOG_HEIGHT = 320;
	private const float RESET_TIME = 5f;

	private static readonly Dictionary<TextType, Dictionary<CommonNGUILabel.ParamType, object>> LABEL_PARAM = new Dictionary<TextType, Dictionary<CommonNGUILabel.ParamType, object>>(){
		{ TextType.MAIN,
			new Dictionary<CommonNGUILabel.ParamType, object>(){
				{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Center },
				{ CommonNGUILabel.ParamType.POS, new Vector3(0, 100, 0) },
				{ CommonNGUILabel.ParamType.COLOR, Color.white },
				{ CommonNGUILabel.ParamType.SIZE, 32 },
				{ CommonNGUILabel.ParamType.WIDTH, 400 },
				{ CommonNGUILabel.ParamType.HEIGHT, 100 },
			}
		},
		{ TextType.GET_MON,
			new Dictionary<CommonNGUILabel.ParamType, object>(){
				{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Top },
				{ CommonNGUILabel.ParamType.POS, new Vector3(0, 10, 0) },
				{ CommonNGUILabel.ParamType.COLOR, Color.white },
				{ CommonNGUILabel.ParamType.SIZE, 32 },
				{ CommonNGUILabel.ParamType.WIDTH, 400 },
				{ CommonNGUILabel.ParamType.HEIGHT, 180 },
			}
		},
	};

	private static readonly Dictionary<Type, string> TITLE_LABEL_MSG = new Dictionary<Type, string>() {
		{ Type.SELF_KOIKOI, "こいこいしますか？" },
		{ Type.OTHER_KOIKOI, "こいこいするか考え中です\nお待ち下さい" },
	};

	private CommonNGUIDialog dialog;
	private Dictionary<ButtonType, CommonNGUIButton> dicButton = new Dictionary<ButtonType, CommonNGUIButton>();
	private Dictionary<TextType, CommonNGUILabel> dicText = new Dictionary<TextType, CommonNGUILabel>();
	/// <summary>
	/// Rearmed by ResetPosition and on each release; when it reports time over, the panel returns
	/// to the centre.
	/// </summary>
	private TimeChecker timeChecker;

	/// <summary>
	/// Set only through SetTimeLimit; while it is null, both the automatic agari and the countdown
	/// display are off.
	/// </summary>
	private GameTimeLimitIconViewer timeLimitViewer;


	//--------------------------------------------------------
	private void Update()
	{
		// The time-limit check takes priority over the return-to-centre check in the same frame.
		// SetTimeOutExecFlg is called before the agari button's click handler runs with a null
		// sender.
		if (timeLimitViewer != null && timeLimitViewer.isTimeOver())
		{
			// 制限時間オーバー
			timeLimitViewer.SetTimeOutExecFlg();
			dicButton[ButtonType.AGARI].OnButtonClick(null);
		} else if (timeChecker.isTimeOver(true)) {
			ResetPosition();
		}
	}
	//--------------------------------------------------------
	public void Init(Action onAgari, Action onKoiKoi)
	{
		dialog = CommonNGUIDialog.CreateObject(gameObject);
		dialog.Init(false, 0.8f);
		dialog.SetSize(DIALOG_WIDHT, DIALOG_HEIGHT, false);
		// The hit area is twice the UI root's width and height, much larger than the 440×320
		// panel, so presses well outside the drawn panel reach the drag listener set below.
		dialog.SetHitSize(UIRoot.Width * 2, UIRoot.Height * 2);

		// One label per TextType, registered with the dialog under the enum's name.
		foreach (TextType type in Enum.GetValues(typeof(TextType))) {
			dicText.Add(type, CommonNGUILabel.CreateObject(gameObject));
			dicText[type].SetParam(LABEL_PARAM[type]);
			dialog.AddLabel(type.ToString(), dicText[type]);
		}

		foreach (ButtonType type in Enum.GetValues(typeof(ButtonType))) {
			dicButton.Add(type, CommonNGUIButton.CreateObject(gameObject));
			dialog.AddButton(type.ToString(), dicButton[type]);
		}

		dicButton[ButtonType.AGARI].SetLabel(CommonNGUIButton.ImageIndex.AGARI);
		// Agari sits on the right and koikoi on the left, both 110 below the centre and at
		// three-quarter size.
		dicButton[ButtonType.AGARI].transform.localPosition = new Vector3(110, -110, 0);
		dicButton[ButtonType.AGARI].transform.localScale = Vector3.one * 0.75f;
		dicButton[ButtonType.AGARI].SetClickAction(onAgari);
		dicButton[ButtonType.AGARI].SetSeType(SoundManager.SeType.SELECT);

		dicButton[ButtonType.KOIKOI].SetLabel(CommonNGUIButton.ImageIndex.KOIKOI);
		dicButton[ButtonType.KOIKOI].transform.localPosition = new Vector3(-110, -110, 0);
		dicButton[ButtonType.KOIKOI].transform.localScale = Vector3.one * 0.75f;
		dicButton[ButtonType.KOIKOI].SetClickAction(onKoiKoi);
		dicButton[ButtonType.KOIKOI].SetSeType(SoundManager.SeType.SELECT);

        // Drags move the panel; presses go to OnUp, which acts only on release.
        UIEventListener events = UIEventListener.Get(dialog.gameObject);
		events.onDrag = OnDrag;
        events.onPress = OnUp;

		dialog.SetClickAction(null);
		dialog.SetClickActionEnable(true);

		timeChecker = TimeChecker.CreateChecker();
		SetDepth(10);
	}
	//--------------------------------------------------------
	public int SetDepth(int depth = 0)
	{
		depth = dialog.SetDepth(depth);
		return depth;
	}
	//--------------------------------------------------------
	private void ResetPosition(bool tweenFlg = true)
	{
		if (tweenFlg) {
			MyTween tw = MyTween.Add(gameObject, 0.2f, 0);
			tw.Move(Vector3.zero, MyTween.EaseBackOut);
		}
		else {
			MyTween tw = gameObject.GetComponent<MyTween>();
			if (tw != null) {
				tw.Clear();
			}
			transform.localPosition = Vector3.zero;
		}
		timeChecker.Set();
	}
	//--------------------------------------------------------
	public void SetView(bool activeFlg, Type type = Type.SELF_KOIKOI, bool cpuPlayFlg = false)
	{
		// Buttons appear only for SELF_KOIKOI; for OTHER_KOIKOI the panel shows just the waiting
		// text.
		bool showButtonFlg = type == Type.SELF_KOIKOI;
		dicButton[ButtonType.AGARI].gameObject.SetActive(showButtonFlg);
		dicButton[ButtonType.KOIKOI].gameObject.SetActive(showButtonFlg);

		gameObject.SetActive(activeFlg);
		if (activeFlg)
		{
			dialog.Show(0.3f);
		}

		dicText[TextType.MAIN].SetParam(CommonNGUILabel.ParamType.TEXT, TITLE_LABEL_MSG[type]);

		// Button clicks follow activeFlg, so a hidden panel's buttons are also disabled.
		dicButton[ButtonType.AGARI].SetClickActionEnable(activeFlg);
		dicButton[ButtonType.KOIKOI].SetClickActionEnable(activeFlg);

		// Every call snaps the panel back to the centre, even when hiding it.
		ResetPosition(false);

		// The 15 s countdown starts only for a human player's own decision, and only when a viewer
		// is attached and the panel is being shown.
		if (!cpuPlayFlg && timeLimitViewer != null && type == Type.SELF_KOIKOI) {
			if (activeFlg)
			{
				// 制限時間
				StartCoroutine(timeLimitViewer.Show(15f,  0.15f));
			}
		}
	}

	//--------------------------------------------------------
	public void SetText(TextType type, string text)
	{
		dicText[type].SetParam(CommonNGUILabel.ParamType.TEXT, text);
	}

	//--------------------------------------------------------
	public void SetTimeLimit(GameTimeLimitIconViewer timeLimitViewer)
	{
		this.timeLimitViewer = timeLimitViewer;
	}

	//--------------------------------------------------------
	public void OnDrag(GameObject go, Vector2 delta) {
		// A running return tween is cleared so it does not fight the drag, and the drag delta is
		// added directly to the local position.
		MyTween tw = gameObject.GetComponent<MyTween>();
		if (tw != null) {
			tw.Clear();
		}
		Vector3 pos = gameObject.transform.localPosition;
		pos.x += delta.x;
		pos.y += delta.y;
		gameObject.transform.localPosition = pos;
	}

	//--------------------------------------------------------
	public void OnUp(GameObject go, bool state) {
		// state is false on release, which arms timeChecker with RESET_TIME; once it reports time
		// over, Update returns the panel to the centre.
		if (!state) {
			timeChecker.Set(RESET_TIME);
		}
	}

	//--------------------------------------------------------
	public static KoiKoiDialog CreateObject(GameObject parentObj, bool activeFlg = true)
	{
		// Active by default, unlike the menu dialogs, and parented with its local transform values
		// restored.
		GameObject obj = new GameObject();
		obj.name = "KoiKoiDialog";
		
		Vector3 pos = obj.transform.localPosition;
		Quaternion rot = obj.transform.localRotation;
		Vector3 scl = obj.transform.localScale;

		obj.transform.parent = parentObj.transform;
		obj.transform.localPosition = pos;
		obj.transform.localRotation = rot;
		obj.transform.localScale = scl;
		
		KoiKoiDialog component = obj.AddComponent<KoiKoiDialog>();
		
		obj.gameObject.SetActive(activeFlg);
		return component;
	}
}
