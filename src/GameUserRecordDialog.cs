/*
 * Builds and drives a scrollable dialog of one player's game records. It has an overall section,
 * one section per online round length, and a friend section, and each row lives in a container
 * stored under a caption-plus-title string key. Init creates every widget and row once. SetUser
 * then looks up record data; until that data exists and Show has finished, it only arms a timer
 * that Update polls to call SetUser again. Once data is ready, SetUser sums per-round records into
 * section totals, computes floored percentage rates, ranks sent stamps and writes each value into
 * its keyed row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Expects the prefab to supply uiPanel, carrying a UIScrollView, and uiGrid. Init must run before
/// SetUser, Show, Hide or SetDepth, since all of them use objects that Init creates.
/// </summary>
public class GameUserRecordDialog : MonoBehaviour {

	/// <summary>
	/// Seconds between SetUser retries while record data is missing or the dialog is still opening.
	/// It is also the fade time passed to the connect indicator's Hide once data arrives.
	/// </summary>
	private const float CHECK_TIME = 0.5f;

	private const int DIALOG_WIDTH = 600;
	private const int DIALOG_HEIGHT = 840;

	private const int BUTTON_BG_WIDTH = 256;
	private const int BUTTON_BG_HEIGHT = 92;
	private const float BUTTON_SCALE = 0.914f;

	private const int FRAME_SP_WIDTH = 584;
	private const int FRAME_SP_HEIGHT = 520;

	private const int NAME_BG_SP_WIDTH = 360;
	private const int NAME_BG_SP_HEIGHT = 60;

	private const float NAME_LABEL_SP_SCALE = 1.2f;

	/// <summary>
	/// Shown under the NG button while the user is not on the NG list; the next message replaces it
	/// once they are.
	/// </summary>
	private const string NG_MESSAGE = "NGプレイヤーにするとスタンプが表示されません";
	private const string UN_NG_MESSAGE = "NGプレイヤーを解除するとスタンプが表示されます";

	/// <summary>
	/// These captions and titles are both visible label text and parts of the containers dictionary
	/// keys. A title must stay unique within its section, or Dictionary.Add throws during Init.
	/// Repeats across sections are fine because each key is prefixed by a different caption.
	/// </summary>
	private const string TOTAL_CAPTION = "全国 総合";
	private const string TOTAL_MON_NUM = "総合獲得文";
	private const string TOTAL_NOW_RANK = "今の順位";
	private const string TOTAL_MAX_RANK = "最高順位";
	private const string TOTAL_NOW_CHAIN_NUM = "現在連勝数";
	private const string TOTAL_MAX_CHAIN_NUM = "最大連勝数";
	private const string TOTAL_GRADE = "総合段位";
	private const string TOTAL_KOIKOI = "総合こいこい数";
	private const string TOTAL_ROUND_KOIKOI = "月の最大こいこい数";
	private const string TOTAL_KOIKOI_RATE = "こいこい率";
	private const string TOTAL_MOST_ROUND_MODE = "最多 月戦";

	private const string TOTAL_BATTLE_NUM = "対戦 回数";
	private const string TOTAL_WIN_RATE = "対戦 勝率";
	private const string TOTAL_WIN_NUM = "対戦 勝利回数";
	private const string TOTAL_LOSE_NUM = "対戦 敗北回数";
	private const string TOTAL_DRAW_NUM = "対戦 引分回数";

	private const string TOTAL_ROUND_WIN_RATE = "月 勝率";
	private const string TOTAL_ROUND_WIN_NUM = "月 勝利回数";
	private const string TOTAL_ROUND_LOSE_NUM = "月 敗北回数";
	private const string TOTAL_ROUND_DRAW_NUM = "月 引分回数";

	private const string ONLINE_MON_NUM_TITLE = "総合獲得文";
	private const string ONLINE_NOW_CHAIN_WIN_NUM_TITLE = "現在連勝数";
	private const string ONLINE_MAX_CHAIN_WIN_NUM_TITLE = "最大連勝数";
	private const string ONLINE_GREAD_TITLE = "段位";

	private const string ONLINE_BATTLE_NUM_TITLE = "対戦 回数";
	private const string ONLINE_WIN_RATE_TITLE = "対戦 勝率";
	private const string ONLINE_WIN_NUM_TITLE = "対戦 勝利回数";
	private const string ONLINE_LOSE_NUM_TITLE = "対戦 敗北回数";
	private const string ONLINE_DRAW_NUM_TITLE = "対戦 引分回数";

	private const string FRIEND_CAPTION = "合言葉＆友達と対戦";
	private const string FRIEND_BATTLE_NUM = "対戦 回数";
	private const string FRIEND_WIN_RATE_TITLE = "対戦 勝率";
	private const string FRIEND_WIN_NUM_TITLE = "対戦 勝利回数";
	private const string FRIEND_LOSE_NUM_TITLE = "対戦 敗北回数";
	private const string FRIEND_DRAW_NUM_TITLE = "対戦 引分回数";
	private const string FRIEND_REQUEST_NUM = "友達申請数";
	private const string FRIEND_OK_NUM = "友達承認数";
	private const string FRIEND_BLOCK_NUM = "ブロック数";

	/// <summary>
	/// Local position given to the dialog root in Init, 50 units below the parent's origin.
	/// </summary>
	private static readonly Vector3 BASE_POS = Vector3.down * 50f;

	/// <summary>
	/// Back and NG buttons sit side by side for another player's record. For the player's own
	/// record, SetUser moves the back button to BUTTON_CENTOR_POS and hides the NG button.
	/// </summary>
	private static readonly Vector3 BUTTON_BACK_POS = new Vector3(-150f, -360f, 0f);
	private static readonly Vector3 BUTTON_NG_POS = new Vector3(150f, -360f, 0f);
	private static readonly Vector3 BUTTON_CENTOR_POS = new Vector3(0f, -360f, 0f);

	private static readonly Vector3 FRAME_SP_POS = new Vector3(0f, -10f, 0f);

	private static readonly Vector3 NAME_BG_SP_POS = new Vector3(80f, 330f, 0f);
	private static readonly Vector3 NAME_LABEL_SP_POS = new Vector3(-60f, 330f, 0f);
	/// <summary>
	/// Static parameter set passed whole to SetParam. The left pivot makes the name grow rightward
	/// from x = -15 inside the name frame.
	/// </summary>
	private static Dictionary<CommonNGUILabel.ParamType, object> NAME_LABEL_PARAM =
		new Dictionary<CommonNGUILabel.ParamType, object> () {
		{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Left },
		{ CommonNGUILabel.ParamType.POS, new Vector3 (-15f, 330f) },
		{ CommonNGUILabel.ParamType.COLOR, Color.white },
		{ CommonNGUILabel.ParamType.SIZE, 32 },
		{ CommonNGUILabel.ParamType.WIDTH, 260 },
		{ CommonNGUILabel.ParamType.HEIGHT, 35 }
	};
	/// <summary>
	/// Centered message line just above the buttons; its text is filled later by SetUser and
	/// OnCliclNgAction.
	/// </summary>
	private static Dictionary<CommonNGUILabel.ParamType, object> NG_LABEL_PARAM =
		new Dictionary<CommonNGUILabel.ParamType, object> () {
		{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Center },
		{ CommonNGUILabel.ParamType.POS, new Vector3 (0f, -298f) },
		{ CommonNGUILabel.ParamType.COLOR, Color.white },
		{ CommonNGUILabel.ParamType.SIZE, 26 },
		{ CommonNGUILabel.ParamType.WIDTH, 580 },
		{ CommonNGUILabel.ParamType.HEIGHT, 30 }
	};

	/// <summary>
	/// USER_ICON_NG_POS is relative to the icon, because the NG mark is created as the icon's
	/// child.
	/// </summary>
	private static readonly Vector3 USER_ICON_POS = new Vector3(-190f, 330f, 0f);
	private static readonly Vector3 USER_ICON_NG_POS = new Vector3(-22f, -40f, 0f);

	/// <summary>
	/// Only x and y are used, as the grid's cell width and height.
	/// </summary>
	private static readonly Vector3 CELL_SIZE = new Vector3 (640f, 70f, 1f);

	/// <summary>
	/// Round lengths listed per game mode. The online list decides which round sections Init
	/// creates and SetUser fills. The friend and password lists only decide which record entries
	/// are summed into the friend section. Each round type is mapped to an int through
	/// CONNECT_SEND_ROUND_TYPE before lookup in the record dictionaries.
	/// </summary>
	private static readonly Dictionary<Constants.GameMode, List<Constants.RoundType>> VIEW_DATA =
		new Dictionary<Constants.GameMode, List<Constants.RoundType>> () {
		{ Constants.GameMode.ONLINE, new List<Constants.RoundType> () {
			Constants.RoundType.ROUND_3,
			Constants.RoundType.ROUND_6,
			Constants.RoundType.ROUND_12
			}
		},
		{ Constants.GameMode.FRIEND, new List<Constants.RoundType> () {
			Constants.RoundType.ROUND_3,
			Constants.RoundType.ROUND_6,
			Constants.RoundType.ROUND_12
			}
		},
		{ Constants.GameMode.PASSWORD, new List<Constants.RoundType> () {
			Constants.RoundType.ROUND_3,
			Constants.RoundType.ROUND_6,
			Constants.RoundType.ROUND_12
			}
		}
	};

	/// <summary>
	/// True only from the end of Show's waits until Hide starts; SetUser leaves the rows untouched
	/// while it is false.
	/// </summary>
	public bool showFlg { get; private set; }

	/// <summary>
	/// Must carry a UIScrollView; Init reads it from this panel and hands it to every row
	/// container.
	/// </summary>
	[SerializeField]
	private UIPanel uiPanel = null;

	/// <summary>
	/// Parent of every row container; Init sets its cell size.
	/// </summary>
	[SerializeField]
	private UIGrid uiGrid = null;

	/// <summary>
	/// Last user passed to SetUser. Update re-sends it on each retry, and the button handlers read
	/// its userId.
	/// </summary>
	private UserInfoData userInfo = null;
	private CommonNGUIDialog dialog = null;
	private NGUIUserIcon userIcon = null;
	private CommonNGUISprite ngSp = null;
	private CommonNGUILabel nameLabel = null;
	private CommonNGUISprite nameBgSp;
	private CommonNGUISprite nameLabelSp;

	private CommonNGUISprite frameSp;

	private CommonNGUIButton backButton = null;
	/// <summary>
	/// Both callbacks receive the displayed user's id.
	/// </summary>
	private System.Action<string> onBack = null;
	private CommonNGUIButton ngButton = null;
	private System.Action<string> onNg = null;
	private CommonNGUILabel ngLabel = null;

	private UIScrollView uiScrollView = null;

	/// <summary>
	/// Caption rows are keyed by the caption alone, value rows by caption plus row title. SetUser
	/// finds rows with the same string concatenations that Init used, so both sides must change
	/// together.
	/// </summary>
	private Dictionary<string, GameUserRecordContainer> containers =
		new Dictionary<string, GameUserRecordContainer> ();

	/// <summary>
	/// Connecting indicator. Show displays it, SetUser hides it once data is found, and Hide hides
	/// it again.
	/// </summary>
	private NGUIConnectDialog connectDialog = null;

	/// <summary>
	/// Set true when SetUser has filled the rows, which stops Update from retrying. It goes back to
	/// false whenever SetUser finds no data or the dialog not yet shown.
	/// </summary>
	private bool getRecordFlg = false;

	/// <summary>
	/// Retry timer created in Init. SetUser sets it to CHECK_TIME to schedule a retry and to 0 once
	/// the rows are filled.
	/// </summary>
	private TimeChecker timeChecker = null;

	/// <summary>
	/// Must hold every round type in VIEW_DATA for ONLINE, or the indexer in Init throws
	/// KeyNotFoundException.
	/// </summary>
	private readonly Dictionary<Constants.RoundType, GameUserRecordContainer.CaptionType> ONLINE_ROUND_CAPTION =
		new Dictionary<Constants.RoundType, GameUserRecordContainer.CaptionType>() {
		{ Constants.RoundType.ROUND_3, GameUserRecordContainer.CaptionType.ONLINE_ROND_3 },
		{ Constants.RoundType.ROUND_6, GameUserRecordContainer.CaptionType.ONLINE_ROND_6 },
		{ Constants.RoundType.ROUND_12, GameUserRecordContainer.CaptionType.ONLINE_ROND_12 }
	};

	/// <summary>
	/// Once the timer reports time over, retries SetUser for the stored user until a call fills the
	/// rows. A failing SetUser sets the timer to CHECK_TIME again, so retries come about every half
	/// second. Unity skips Update on inactive objects, so retries stop after Hide deactivates the
	/// dialog.
	/// </summary>
	void Update() {
		if (timeChecker != null) {
			if (timeChecker.isTimeOver (true)) {
				if (!getRecordFlg) {
					if (userInfo != null) {
						//何度でも呼ぶ
						SetUser (userInfo);
					}
				}
			}
		}
	}

	/// <summary>
	/// Asks the grid to lay out its rows again, and snaps the scroll view to its start only when
	/// all rows fit in the view. containers.Count includes rows hidden by SetUser, so it is always
	/// 62 after Init: 62 × 70 = 4340 units, compared with the panel's view height.
	/// </summary>
	private void SetReposition() {
		if (containers == null || uiGrid == null || uiScrollView == null || uiScrollView.panel == null) {
			return;
		}
		uiGrid.repositionNow = true;
		if (containers.Count * uiGrid.cellHeight <= uiScrollView.panel.GetViewSize ().y) {
			uiScrollView.ResetPosition ();
		}
		return;
	}

	/// <summary>
	/// SetUser must have run first, since the callback is given userInfo.userId.
	/// </summary>
	private void OnClickBackAction() {
		if (onBack != null) {
			onBack (userInfo.userId);
		}
	}

	/// <summary>
	/// Calls onNg first and only then reads the NG list, so the label, button image and NG mark
	/// show whatever state the callback left behind. If the callback changes the list later, the
	/// dialog keeps showing the old state until SetUser runs again.
	/// </summary>
	private void OnCliclNgAction() {
		if (onNg != null) {
			onNg (userInfo.userId);
		}
		if (GlobalData.instance.isNgUser (userInfo.userId)) {
			ngLabel.SetParam (CommonNGUILabel.ParamType.TEXT, UN_NG_MESSAGE);
			ngButton.SetLabel (CommonNGUIButton.ImageIndex.NG_KAIJYO);
			ngSp.gameObject.SetActive (true);
		} else {
			ngLabel.SetParam (CommonNGUILabel.ParamType.TEXT, NG_MESSAGE);
			ngButton.SetLabel (CommonNGUIButton.ImageIndex.NG_SETTEI);
			ngSp.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Builds the whole dialog once: frame, buttons, name area, user icon with NG mark, connect
	/// indicator and 62 row containers, then assigns depths. A second call would add the same keys
	/// to containers again, and Dictionary.Add throws on duplicates.
	/// </summary>
	public void Init(System.Action<string> onBack, System.Action<string> onNg) {
		this.onBack = onBack;
		this.onNg = onNg;
		transform.localPosition = BASE_POS;
		showFlg = false;
		// uiPanel is a serialized field, so it must be set in the prefab.
		uiScrollView = uiPanel.GetComponent<UIScrollView> ();

		// Buttons, sprites and labels below are registered on this dialog under string names,
		// which lets SetHitEnable switch clicks for all of them at once.
		dialog = CommonNGUIDialog.CreateObject (gameObject, true);
		dialog.Init (false, 0.8f);
		dialog.SetSize (DIALOG_WIDTH, DIALOG_HEIGHT);

		backButton = CommonNGUIButton.CreateObject (gameObject, true);
		backButton.SetLabel (CommonNGUIButton.ImageIndex.MODORU);
		backButton.SetBgSize (BUTTON_BG_WIDTH, BUTTON_BG_HEIGHT);
		backButton.transform.localScale = Vector3.one * BUTTON_SCALE;
		backButton.transform.localPosition = BUTTON_BACK_POS;
		backButton.SetSeType (SoundManager.SeType.CANCEL);
		backButton.SetClickAction (() => {
			OnClickBackAction ();
		});
		dialog.AddButton ("back", backButton);

		ngButton = CommonNGUIButton.CreateObject (gameObject, true);
		// No label image is set here; SetUser picks the set or release image before the button is
		// seen.
		ngButton.SetBgSize (BUTTON_BG_WIDTH, BUTTON_BG_HEIGHT);
		ngButton.transform.localScale = Vector3.one * BUTTON_SCALE;
		ngButton.transform.localPosition = BUTTON_NG_POS;
		ngButton.SetSeType (SoundManager.SeType.SELECT);
		ngButton.SetClickAction (() => {
			OnCliclNgAction ();
		});
		dialog.AddButton ("ng", ngButton);

		// Every sprite below takes its image by name from this one atlas.
		UIAtlas atlas = HanafudaUtil.LoadResourceAtlas("UI");

		frameSp = CommonNGUISprite.CreateObject(gameObject, true);
		frameSp.Init(atlas, "tab_frame");
		frameSp.transform.localPosition = FRAME_SP_POS;
		frameSp.SetSpriteType (UISprite.Type.Sliced);
		frameSp.SetImageSize (FRAME_SP_WIDTH, FRAME_SP_HEIGHT);
		dialog.AddSprite ("frame", frameSp);

		nameBgSp = CommonNGUISprite.CreateObject (gameObject, true);
		nameBgSp.Init (atlas, "name_frame");
		nameBgSp.SetSpriteType (UISprite.Type.Sliced);
		nameBgSp.SetImageSize (NAME_BG_SP_WIDTH, NAME_BG_SP_HEIGHT);
		nameBgSp.transform.localPosition = NAME_BG_SP_POS;
		dialog.AddSprite ("nameBg", nameBgSp);

		nameLabelSp = CommonNGUISprite.CreateObject (gameObject, true);
		nameLabelSp.Init (atlas, "text_name");
		nameLabelSp.transform.localPosition = NAME_LABEL_SP_POS;
		nameLabelSp.transform.localScale = Vector3.one * NAME_LABEL_SP_SCALE;
		dialog.AddSprite ("nameLabel", nameLabelSp);

		nameLabel = CommonNGUILabel.CreateObject(gameObject, true);
		nameLabel.SetParam (NAME_LABEL_PARAM);
		dialog.AddLabel ("name", nameLabel);

		ngLabel = CommonNGUILabel.CreateObject(gameObject, true);
		ngLabel.SetParam (NG_LABEL_PARAM);
		dialog.AddLabel ("ng", ngLabel);

		// The icon hangs under the dialog object rather than the root. It starts with an empty
		// user id until SetUser gives it one.
		userIcon = NGUIUserIcon.CreateObject (dialog.gameObject);
		userIcon.Init (string.Empty, NGUIUserIcon.FrameType.NORMAL);
		userIcon.transform.localPosition = USER_ICON_POS;
		userIcon.SetClickEnable (false);
		// The NG mark is a child of the icon, so it moves and fades with it; SetUser and
		// OnCliclNgAction toggle its visibility.
		ngSp = CommonNGUISprite.CreateObject (userIcon.gameObject);
		ngSp.Init (atlas, "ng");
		ngSp.transform.localPosition = USER_ICON_NG_POS;
		userIcon.AddSprite ("ng", ngSp);

		// Puts the dialog and its registered parts on the OnNGUI layer.
		dialog.SetLayer (LayerMask.NameToLayer ("OnNGUI"));

		connectDialog = NGUIConnectDialog.CreateObject (gameObject);
		connectDialog.Init ();

		// SetReposition uses cellHeight to decide whether the rows fit.
		uiGrid.cellWidth = CELL_SIZE.x;
		uiGrid.cellHeight = CELL_SIZE.y;

		string bufCaption = string.Empty;
		string bufRow = string.Empty;

		GameUserRecordContainer container = null;

		// Overall section: a caption row, sixteen value rows and three stamp rows, each added
		// under TOTAL_CAPTION plus its title.
		bufCaption = TOTAL_CAPTION;
		container = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
		container.InitCaption (uiScrollView, GameUserRecordContainer.CaptionType.ONLINE_TOTAL);
		containers.Add (bufCaption, container);

		bufRow = TOTAL_MON_NUM;
		container = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
		container.InitRecord (uiScrollView, bufRow, GameUserRecordContainer.RecordUnitType.MON);
		containers.Add (bufCaption + bufRow, container);

		bufRow = TOTAL_NOW_CHAIN_NUM;
		container = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
		container.InitRecord (uiScrollView, bufRow, GameUserRecordContainer.RecordUnitType.CHAIN);
		containers.Add (bufCaption + bufRow, container);

		bufRow = TOTAL_MAX_CHAIN_NUM;
		container = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
		container.InitRecord (uiScrollView, bufRow, GameUserRecordContainer.RecordUnitType.CHAIN);
		containers.Add (bufCaption + bufRow, container);

		bufRow = TOTAL_GRADE;
		container = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
		container.InitRecord (uiScrollView, bufRow, GameUserRecordContainer.RecordUnitType.GREAD);
		containers.Add (bufCaption + bufRow, container);

		bufRow = TOTAL_KOIKOI;
		container = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
		container.InitRecord (uiScrollView, bufRow, GameUserRecordContainer.RecordUnitType.NUM);
		containers.Add (bufCaption + bufRow, container);

		bufRow = TOTAL_ROUND_KOIKOI;
		container = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
		container.InitRecord (uiScrollView, bufRow, GameUserRecordContainer.RecordUnitType.NUM);
		containers.Add (bufCaption + bufRow, container);

		bufRow = TOTAL_MOST_ROUND_MODE;
		container = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
		container.InitRecord (uiScrollView, bufRow, GameUserRecordContainer.RecordUnitType.ROUND);
		containers.Add (bufCaption + bufRow, container);

		bufRow = TOTAL_BATTLE_NUM;
		container = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
		container.InitRecord (uiScrollView, bufRow, GameUserRecordContainer.RecordUnitType.NUM);
		containers.Add (bufCaption + bufRow, container);

		bufRow = TOTAL_WIN_RATE;
		container = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
		container.InitRecord (uiScrollView, bufRow, GameUserRecordContainer.RecordUnitType.PERCENT);
		containers.Add (bufCaption + bufRow, container);

		bufRow = TOTAL_WIN_NUM;
		container = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
		container.InitRecord (uiScrollView, bufRow, GameUserRecordContainer.RecordUnitType.NUM);
		containers.Add (bufCaption + bufRow, container);

		bufRow = TOTAL_LOSE_NUM;
		container = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
		container.InitRecord (uiScrollView, bufRow, GameUserRecordContainer.RecordUnitType.NUM);
		containers.Add (bufCaption + bufRow, container);

		bufRow = TOTAL_DRAW_NUM;
		container = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
		container.InitRecord (uiScrollView, bufRow, GameUserRecordContainer.RecordUnitType.NUM);
		containers.Add (bufCaption + bufRow, container);

		bufRow = TOTAL_ROUND_WIN_RATE;
		container = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
		container.InitRecord (uiScrollView, bufRow, GameUserRecordContainer.RecordUnitType.PERCENT);
		containers.Add (bufCaption + bufRow, container);

		bufRow = TOTAL_ROUND_WIN_NUM;
		container = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
		container.InitRecord (uiScrollView, bufRow, GameUserRecordContainer.RecordUnitType.NUM);
		containers.Add (bufCaption + bufRow, container);

		bufRow = TOTAL_ROUND_LOSE_NUM;
		container = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
		container.InitRecord (uiScrollView, bufRow, GameUserRecordContainer.RecordUnitType.NUM);
		containers.Add (bufCaption + bufRow, container);

		bufRow = TOTAL_ROUND_DRAW_NUM;
		container = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
		container.InitRecord (uiScrollView, bufRow, GameUserRecordContainer.RecordUnitType.NUM);
		containers.Add (bufCaption + bufRow, container);

		// Stamp rows are keyed No.1 to No.3 followed by the stamp title. SetUser rebuilds the same
		// keys to place the three most-sent stamps.
		for (int i = 0; i < 3; i++) {
			bufRow = "No." + (i + 1) + " スタンプ";
			container = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
			container.InitStamp (uiScrollView, bufRow, 0);
			containers.Add (bufCaption + bufRow, container);
		}

		// One section per online round type. The caption is the mode name, a space and the round
		// name, followed by a caption row and nine value rows keyed under it.
		foreach (Constants.RoundType roundType in VIEW_DATA[Constants.GameMode.ONLINE]) {
			int bufRoundType = Constants.CONNECT_SEND_ROUND_TYPE [Constants.GameMode.ONLINE] [roundType];
			bufCaption = string.Empty;
			bufRow = string.Empty;
			container = null;

			bufCaption = Constants.GAME_MODE_NAME [Constants.GameMode.ONLINE] + " " + Constants.ROUND_NAME [roundType];

			container = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
			container.InitCaption (uiScrollView, ONLINE_ROUND_CAPTION [roundType]);
			containers.Add (bufCaption, container);

			bufRow = ONLINE_MON_NUM_TITLE;
			container = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
			container.InitRecord (uiScrollView, bufRow, GameUserRecordContainer.RecordUnitType.MON);
			containers.Add (bufCaption + bufRow, container);

			bufRow = ONLINE_NOW_CHAIN_WIN_NUM_TITLE;
			container = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
			container.InitRecord (uiScrollView, bufRow, GameUserRecordContainer.RecordUnitType.CHAIN);
			containers.Add (bufCaption + bufRow, container);

			bufRow = ONLINE_MAX_CHAIN_WIN_NUM_TITLE;
			container = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
			container.InitRecord (uiScrollView, bufRow, GameUserRecordContainer.RecordUnitType.CHAIN);
			containers.Add (bufCaption + bufRow, container);

			// The grade title is prefixed with the round name, so SetUser builds this key as
			// caption, round name and ONLINE_GREAD_TITLE.
			bufRow = Constants.ROUND_NAME [roundType] + ONLINE_GREAD_TITLE;
			container = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
			container.InitRecord (uiScrollView, bufRow, GameUserRecordContainer.RecordUnitType.GREAD);
			containers.Add (bufCaption + bufRow, container);

			bufRow = ONLINE_BATTLE_NUM_TITLE;
			container = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
			container.InitRecord (uiScrollView, bufRow, GameUserRecordContainer.RecordUnitType.NUM);
			containers.Add (bufCaption + bufRow, container);

			bufRow = ONLINE_WIN_RATE_TITLE;
			container = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
			container.InitRecord (uiScrollView, bufRow, GameUserRecordContainer.RecordUnitType.PERCENT);
			containers.Add (bufCaption + bufRow, container);

			bufRow = ONLINE_WIN_NUM_TITLE;
			container = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
			container.InitRecord (uiScrollView, bufRow, GameUserRecordContainer.RecordUnitType.NUM);
			containers.Add (bufCaption + bufRow, container);

			bufRow = ONLINE_LOSE_NUM_TITLE;
			container = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
			container.InitRecord (uiScrollView, bufRow, GameUserRecordContainer.RecordUnitType.NUM);
			containers.Add (bufCaption + bufRow, container);

			bufRow = ONLINE_DRAW_NUM_TITLE;
			container = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
			container.InitRecord (uiScrollView, bufRow, GameUserRecordContainer.RecordUnitType.NUM);
			containers.Add (bufCaption + bufRow, container);
		}

		// Friend section: a caption, five battle rows, three stamp rows and three friend-count
		// rows, covering both friend and password games.
		string bufFriendCaption = string.Empty;
		string bufFriendRow = string.Empty;

		GameUserRecordContainer friendContainer = null;

		bufFriendCaption = FRIEND_CAPTION;
		friendContainer = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
		friendContainer.InitCaption (uiScrollView, GameUserRecordContainer.CaptionType.FRIEND);
		containers.Add (bufFriendCaption, friendContainer);

		bufFriendRow = FRIEND_BATTLE_NUM;
		friendContainer = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
		friendContainer.InitRecord (uiScrollView, bufFriendRow, GameUserRecordContainer.RecordUnitType.NUM);
		containers.Add (bufFriendCaption + bufFriendRow, friendContainer);

		bufFriendRow = FRIEND_WIN_RATE_TITLE;
		friendContainer = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
		friendContainer.InitRecord (uiScrollView, bufFriendRow, GameUserRecordContainer.RecordUnitType.PERCENT);
		containers.Add (bufFriendCaption + bufFriendRow, friendContainer);

		bufFriendRow = FRIEND_WIN_NUM_TITLE;
		friendContainer = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
		friendContainer.InitRecord (uiScrollView, bufFriendRow, GameUserRecordContainer.RecordUnitType.NUM);
		containers.Add (bufFriendCaption + bufFriendRow, friendContainer);

		bufFriendRow = FRIEND_LOSE_NUM_TITLE;
		friendContainer = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
		friendContainer.InitRecord (uiScrollView, bufFriendRow, GameUserRecordContainer.RecordUnitType.NUM);
		containers.Add (bufFriendCaption + bufFriendRow, friendContainer);

		bufFriendRow = FRIEND_DRAW_NUM_TITLE;
		friendContainer = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
		friendContainer.InitRecord (uiScrollView, bufFriendRow, GameUserRecordContainer.RecordUnitType.NUM);
		containers.Add (bufFriendCaption + bufFriendRow, friendContainer);

		for (int i = 0; i < 3; i++) {
			bufFriendRow = "No." + (i + 1) + " スタンプ";
			friendContainer = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
			friendContainer.InitStamp (uiScrollView, bufFriendRow, 0);
			containers.Add (bufFriendCaption + bufFriendRow, friendContainer);
		}

		bufFriendRow = FRIEND_REQUEST_NUM;
		friendContainer = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
		friendContainer.InitRecord (uiScrollView, bufFriendRow, GameUserRecordContainer.RecordUnitType.NUM);
		containers.Add (bufFriendCaption + bufFriendRow, friendContainer);

		bufFriendRow = FRIEND_OK_NUM;
		friendContainer = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
		friendContainer.InitRecord (uiScrollView, bufFriendRow, GameUserRecordContainer.RecordUnitType.NUM);
		containers.Add (bufFriendCaption + bufFriendRow, friendContainer);

		bufFriendRow = FRIEND_BLOCK_NUM;
		friendContainer = GameUserRecordContainer.CreateObject (uiGrid.gameObject, true);
		friendContainer.InitRecord (uiScrollView, bufFriendRow, GameUserRecordContainer.RecordUnitType.NUM);
		containers.Add (bufFriendCaption + bufFriendRow, friendContainer);
		// The timer must exist before SetUser runs, because SetUser calls Set on it.
		timeChecker = TimeChecker.CreateChecker (0f);
		SetReposition ();
		// Assigns depths from 0 to the freshly built widgets.
		SetDepth ();
	}

	/// <summary>
	/// Hands out draw depths in sequence. Each part takes the current value and returns the next
	/// free one, so the dialog, icon, connect indicator and rows stack in that order. Returns the
	/// first depth left over, so a caller can stack more widgets above.
	/// </summary>
	public int SetDepth(int depth = 0) {
		depth = dialog.SetDepth (depth);
		depth = userIcon.SetDepth (depth);
		depth = connectDialog.SetDepth (depth);
		foreach (GameUserRecordContainer container in containers.Values) {
			depth = container.SetDepth (depth);
		}
		return depth;
	}

	/// <summary>
	/// Shows the given user and, when possible, fills every row from their records. It always sets
	/// the icon, name and NG controls first, then looks up the record dictionary. If that is null
	/// or Show has not finished, it arms the retry timer and returns with the rows unchanged.
	/// Otherwise it aggregates and writes all values, so repeated calls from Update are expected.
	/// </summary>
	public void SetUser(UserInfoData userInfo) {
		this.userInfo = userInfo;
		userIcon.SetUserId (userInfo.userId);
		nameLabel.SetParam (CommonNGUILabel.ParamType.TEXT, userInfo.userName);
		// For the player's own record, the NG controls are hidden and the back button is centered.
		// For anyone else, the NG label, button image and mark follow the NG list.
		if (UserData.instance.userInfo.userId.Equals (userInfo.userId)) {
			backButton.transform.localPosition = BUTTON_CENTOR_POS;
			ngButton.gameObject.SetActive (false);
			ngLabel.gameObject.SetActive (false);
			ngSp.gameObject.SetActive (false);
		} else {
			backButton.transform.localPosition = BUTTON_BACK_POS;
			ngButton.gameObject.SetActive (true);
			ngLabel.gameObject.SetActive (true);
			if (GlobalData.instance.isNgUser (userInfo.userId)) {
				ngLabel.SetParam (CommonNGUILabel.ParamType.TEXT, UN_NG_MESSAGE);
				ngButton.SetLabel (CommonNGUIButton.ImageIndex.NG_KAIJYO);
				ngSp.gameObject.SetActive (true);
			} else {
				ngLabel.SetParam (CommonNGUILabel.ParamType.TEXT, NG_MESSAGE);
				ngButton.SetLabel (CommonNGUIButton.ImageIndex.NG_SETTEI);
				ngSp.gameObject.SetActive (false);
			}
		}
		//ゲームモードごとのレコードデータを取得
		Dictionary<int, UserRecordBaseData> dic= UserRecordDataGetConnector.instance.GetRecordData (userInfo.userId);

		// Per-round chain counts come from the user info itself, keyed by the same round type ints
		// as dic.
		Dictionary<int, UserRecordChainWinData> chainWindataDic = userInfo.dicUserRecordChainWinData;

		// Overall monthly figures, the round-mode counts and stamp counts come from this per-user
		// store rather than from dic.
		GameCommonData gameCommonData = GameCommonDataManager.instance.GetGameCommonData (userInfo.userId);
		// Filling needs both conditions: data has arrived, and Show has completed. Otherwise the
		// rows stay as they were and Update retries after CHECK_TIME.
		if (dic == null || showFlg == false) {
			getRecordFlg = false;
			timeChecker.Set (CHECK_TIME);
		} else {
			StartCoroutine (this.connectDialog.Hide (CHECK_TIME));
			getRecordFlg = true;
			timeChecker.Set (0f);
			float waitTime = 0.1f;
			// Every row, stamp rows included, is told to show after 0.1 seconds; stamp slots with
			// no stamp are deactivated later in this call.
			foreach (GameUserRecordContainer showContainer in containers.Values) {
				StartCoroutine(showContainer.Show (waitTime));
			}
			object obj = null;

			//ユーザーの段位
			int max_grade = 0;
			//現在連勝数
			int max_chain = 0;


			//総合情報
			//獲得文
			int monNum = 0;
			//総合こいこい数
			int koikoiNum = 0;

			//月別合計情報
			//koikoi発生数
			obj = gameCommonData.GetViewData (GameCommonData.Type.ONLINE_ROUND_KOIKOI_NUM);
			// View values are boxed. A null becomes 0, and any other value must be a boxed int for
			// the unboxing cast to succeed.
			int roundKoikoiNum = (obj == null) ? 0 : (int)obj;
			//対戦数
			int roundBattleNum = 0;
			//対戦勝利
			int roundBattleWinNum = 0;
			//対戦敗北数
			int roundBattleLoseNum = 0;
			//対戦引分数
			int roundBattleDrawNum = 0;

			obj = gameCommonData.GetViewData (GameCommonData.Type.ONLINE_ROUND_WIN_NUM);
			int tmpRoundWin = (obj == null) ? 0 : (int)obj;
			obj = gameCommonData.GetViewData (GameCommonData.Type.ONLINE_ROUND_LOSE_NUM);
			int tmpRoundLose = (obj == null) ? 0 : (int)obj;
			obj = gameCommonData.GetViewData (GameCommonData.Type.ONLINE_ROUND_DRAW_NUM);
			int tmpRoundDraw = (obj == null) ? 0 : (int)obj;
			//月の合計数
			int roundSum = tmpRoundWin + tmpRoundLose + tmpRoundDraw;

			// Picks the round length played most. The comparisons use >, so ties keep the earlier
			// length, and all-zero counts leave ROUND_3. Counts 5, 5, 2 give ROUND_3; counts 1, 4,
			// 4 give ROUND_6.
			Constants.RoundType mostRoundMode = Constants.RoundType.ROUND_3;
			int maxRoundModeCount = 0;
			int tmpModeCount = 0;

			obj = gameCommonData.GetViewData (GameCommonData.Type.ONLINE_PLAY_ROUND_MODE_3);
			tmpModeCount = (obj == null) ? 0 : (int)obj;
			if (tmpModeCount > maxRoundModeCount) {
				mostRoundMode = Constants.RoundType.ROUND_3;
				maxRoundModeCount = tmpModeCount;
			}
			obj = gameCommonData.GetViewData (GameCommonData.Type.ONLINE_PLAY_ROUND_MODE_6);
			tmpModeCount = (obj == null) ? 0 : (int)obj;
			if (tmpModeCount > maxRoundModeCount) {
				mostRoundMode = Constants.RoundType.ROUND_6;
				maxRoundModeCount = tmpModeCount;
			}
			obj = gameCommonData.GetViewData (GameCommonData.Type.ONLINE_PLAY_ROUND_MODE_12);
			tmpModeCount = (obj == null) ? 0 : (int)obj;
			if (tmpModeCount > maxRoundModeCount) {
				mostRoundMode = Constants.RoundType.ROUND_12;
				maxRoundModeCount = tmpModeCount;
			}

			// For each online round length, reads chain and battle data under its round type int,
			// writes that section's rows and adds to the overall totals. A missing entry leaves
			// that section's values at 0, but every row is still written.
			foreach (Constants.RoundType roundType in VIEW_DATA[Constants.GameMode.ONLINE]) {
				int bufRoundType = Constants.CONNECT_SEND_ROUND_TYPE [Constants.GameMode.ONLINE] [roundType];
				//どんなデータでもコンテナは存在する
				//最大連勝数
				int bufMaxChainNum = 0;
				int bufNowChainNum = 0;
				//段位
				int bufGrade = 0;
				//対戦数
				int bufBattleNum = 0;
				//対戦勝利
				int bufBattleWinNum = 0;
				//対戦敗北数
				int bufBattleLoseNum = 0;
				//対戦引分数
				int bufBattleDrawNum = 0;
				//獲得文
				int bufAllMonNum = 0;
				// max_chain keeps the highest current chain over all rounds, and max_grade the
				// highest best chain. For example, current chains 2, 5, 0 and best chains 8, 6, 3
				// give max_chain 5 and max_grade 8.
				if (chainWindataDic.ContainsKey (bufRoundType)) {
					bufNowChainNum = chainWindataDic [bufRoundType].chainWinNum;
					bufMaxChainNum = chainWindataDic [bufRoundType].chainWinMax;
					if (max_chain < bufNowChainNum) {
						max_chain = bufNowChainNum;
					}
					if (max_grade < bufMaxChainNum) {
						max_grade = bufMaxChainNum;
					}
				}

				// Battles are wins plus losses plus draws, e.g. 7 + 2 + 1 = 10. These counts, the
				// earned amount and the koikoi count also add into the overall section.
				if (dic.ContainsKey (bufRoundType)) {
					bufAllMonNum = dic [bufRoundType].getMonNum;
					bufBattleWinNum = dic [bufRoundType].winNum;
					bufBattleLoseNum = dic [bufRoundType].loseNum;
					bufBattleDrawNum = dic [bufRoundType].drawNum;
					bufBattleNum = bufBattleWinNum + bufBattleLoseNum + bufBattleDrawNum;

					roundBattleNum += bufBattleNum;
					roundBattleWinNum += bufBattleWinNum;
					roundBattleLoseNum += bufBattleLoseNum;
					roundBattleDrawNum += bufBattleDrawNum;

					monNum += bufAllMonNum;
					koikoiNum += dic [bufRoundType].koikoiNum;
				}

				GameUserRecordContainer roundContainer = null;
				string roundKey = Constants.GAME_MODE_NAME [Constants.GameMode.ONLINE] + " " + Constants.ROUND_NAME [roundType];
				//獲得文
				roundContainer = containers [roundKey + ONLINE_MON_NUM_TITLE];
				roundContainer.SetValue (bufAllMonNum);
				//現在連勝数
				roundContainer = containers [roundKey + ONLINE_NOW_CHAIN_WIN_NUM_TITLE];
				roundContainer.SetValue (bufNowChainNum);

				roundContainer = containers [roundKey + ONLINE_MAX_CHAIN_WIN_NUM_TITLE];
				roundContainer.SetValue (bufMaxChainNum);

				// The grade row receives the same best-chain value as the row above it.
				roundContainer = containers [roundKey + Constants.ROUND_NAME [roundType] + ONLINE_GREAD_TITLE];
				roundContainer.SetValue (bufMaxChainNum);

				roundContainer = containers [roundKey + ONLINE_BATTLE_NUM_TITLE];
				roundContainer.SetValue (bufBattleNum);

				roundContainer = containers [roundKey + ONLINE_WIN_RATE_TITLE];
				// The rate is floored and guarded against zero battles. 7 wins of 10 gives 70, 2
				// of 3 gives floor(66.67) = 66, and 0 battles gives 0.
				roundContainer.SetValue ((bufBattleNum <= 0) ? 0 : Mathf.FloorToInt (((float)bufBattleWinNum / (float)bufBattleNum) * 100f));

				roundContainer = containers [roundKey + ONLINE_WIN_NUM_TITLE];
				roundContainer.SetValue (bufBattleWinNum);

				roundContainer = containers [roundKey + ONLINE_LOSE_NUM_TITLE];
				roundContainer.SetValue (bufBattleLoseNum);

				roundContainer = containers [roundKey + ONLINE_DRAW_NUM_TITLE];
				roundContainer.SetValue (bufBattleDrawNum);

			}
			//合言葉数
			int bufTogetherBattleNum = 0;
			//合言葉勝利
			int bufTogetherBattleWinNum = 0;
			//合言葉敗北数
			int bufTogetherBattleLoseNum = 0;
			//合言葉引分数
			int bufTogetherBattleDrawNum = 0;
			//友達数
			int bufFriendBattleNum = 0;
			//友達勝利
			int bufFriendBattleWinNum = 0;
			//友達敗北数
			int bufFriendBattleLoseNum = 0;
			//友達引分数
			int bufFriendBattleDrawNum = 0;
			// Friend and password records are summed separately, then combined, so the friend
			// section shows both kinds of games together.
			foreach (Constants.RoundType roundType in VIEW_DATA[Constants.GameMode.FRIEND]) {
				int bufRoundType = Constants.CONNECT_SEND_ROUND_TYPE [Constants.GameMode.FRIEND] [roundType];
				if (dic.ContainsKey (bufRoundType)) {
					bufFriendBattleWinNum += dic [bufRoundType].winNum;
					bufFriendBattleLoseNum += dic [bufRoundType].loseNum;
					bufFriendBattleDrawNum += dic [bufRoundType].drawNum;
					bufFriendBattleNum += dic [bufRoundType].winNum + dic [bufRoundType].loseNum + dic [bufRoundType].drawNum;
				}
			}

			foreach (Constants.RoundType roundType in VIEW_DATA[Constants.GameMode.PASSWORD]) {
				int bufRoundType = Constants.CONNECT_SEND_ROUND_TYPE [Constants.GameMode.PASSWORD] [roundType];
				if (dic.ContainsKey (bufRoundType)) {
					bufTogetherBattleWinNum += dic [bufRoundType].winNum;
					bufTogetherBattleLoseNum += dic [bufRoundType].loseNum;
					bufTogetherBattleDrawNum += dic [bufRoundType].drawNum;
					bufTogetherBattleNum += dic [bufRoundType].winNum + dic [bufRoundType].loseNum + dic [bufRoundType].drawNum;
				}
			}

			int friendBattleNum = bufFriendBattleNum + bufTogetherBattleNum;
			int friendBattleWinNum = bufFriendBattleWinNum + bufTogetherBattleWinNum;
			int friendBattleLoseNum = bufFriendBattleLoseNum + bufTogetherBattleLoseNum;
			int friendBattleDrawNum = bufFriendBattleDrawNum + bufTogetherBattleDrawNum;


			GameUserRecordContainer userCaptionContainer = null;
			string friendKey = FRIEND_CAPTION;
			userCaptionContainer = containers [friendKey + FRIEND_BATTLE_NUM];
			userCaptionContainer.SetValue (friendBattleNum);
			userCaptionContainer = containers [friendKey + FRIEND_WIN_RATE_TITLE];
			// Same floored rate as the round sections, over the combined friend and password
			// battles.
			userCaptionContainer.SetValue ((friendBattleNum <= 0) ? 0 : Mathf.FloorToInt (((float)friendBattleWinNum / (float)friendBattleNum) * 100f));
			userCaptionContainer = containers [friendKey + FRIEND_WIN_NUM_TITLE];
			userCaptionContainer.SetValue (friendBattleWinNum);
			userCaptionContainer = containers [friendKey + FRIEND_LOSE_NUM_TITLE];
			userCaptionContainer.SetValue (friendBattleLoseNum);
			userCaptionContainer = containers [friendKey + FRIEND_DRAW_NUM_TITLE];
			userCaptionContainer.SetValue (friendBattleDrawNum);

			//スタンプ送信数
			List<StampSortData> friendStampSortList = new List<StampSortData> ();
			// Stamp counts for friend games; when this is null, the three friend stamp rows are
			// left untouched.
			GameCommonData.StampRecordData friendStampRecordData = (GameCommonData.StampRecordData)gameCommonData.GetViewData (GameCommonData.Type.FRIEND_PUSH_STAMP_NUM);
			if (friendStampRecordData != null) {
				// Collects every stamp type that counts as pushable and was sent at least once.
				foreach (StampData.StampType value in System.Enum.GetValues(typeof(StampData.StampType))) {
					if (!StampDataManager.isPushStamp (value)) {
						continue;
					}
					int num = friendStampRecordData.GetPushNum (value);
					if (num == 0) {
						continue;
					}
					StampSortData sortData = new StampSortData (value, num);
					friendStampSortList.Add (sortData);
				}

				// Sorts by count, highest first. List.Sort is not stable, so stamps with equal
				// counts may come out in either order.
				friendStampSortList.Sort (delegate(StampSortData a, StampSortData b) {
					return b.num - a.num;
				} );

				// Fills the three stamp rows from the top of the list and deactivates rows with no
				// stamp. With only two distinct stamps sent, row No.3 is hidden.
				for (int i = 0; i < 3; i++) {
					string stampKey = "No." + (i + 1) + " スタンプ";
					userCaptionContainer = containers[friendKey + stampKey];
					if (i < friendStampSortList.Count) {
						StampSortData sortData = friendStampSortList [i];
						userCaptionContainer.SetStampValue(sortData.stampType, sortData.num);
					}
					else {
						userCaptionContainer.gameObject.SetActive (false);
					}
				}

			}

			// Request, accepted and block counts are read straight from the common data, 0 when
			// absent.
			obj = gameCommonData.GetViewData (GameCommonData.Type.FRIEND_REQUEST_NUM);
			int requestNum = (obj == null) ? 0 : (int)obj;
			userCaptionContainer = containers[friendKey + FRIEND_REQUEST_NUM];
			userCaptionContainer.SetValue (requestNum);

			obj = gameCommonData.GetViewData (GameCommonData.Type.FRIEND_OK_NUM);
			int okNum = (obj == null) ? 0 : (int)obj;
			userCaptionContainer = containers[friendKey + FRIEND_OK_NUM];
			userCaptionContainer.SetValue (okNum);

			obj = gameCommonData.GetViewData (GameCommonData.Type.FRIEND_BLOCK_NUM);
			int blockNum = (obj == null) ? 0 : (int)obj;
			userCaptionContainer = containers[friendKey + FRIEND_BLOCK_NUM];
			userCaptionContainer.SetValue (blockNum);

			// Overall section: sums gathered from the online rounds only, plus values read from
			// the common data.
			string bufCaption = TOTAL_CAPTION;
			string key = string.Empty;
			GameUserRecordContainer container = null;

			key = bufCaption + TOTAL_MON_NUM;
			container = containers [key];
			container.SetValue (monNum);

			key = bufCaption + TOTAL_NOW_CHAIN_NUM;
			container = containers [key];
			// Shows the highest current chain of any single round, not a sum across rounds.
			container.SetValue (max_chain);

			key = bufCaption + TOTAL_MAX_CHAIN_NUM;
			container = containers [key];
			container.SetValue (max_grade);

			key = bufCaption + TOTAL_GRADE;
			container = containers [key];
			container.SetValue (max_grade);

			key = bufCaption + TOTAL_KOIKOI;
			container = containers [key];
			container.SetValue (koikoiNum);

			key = bufCaption + TOTAL_ROUND_KOIKOI;
			container = containers [key];
			container.SetValue (roundKoikoiNum);

			key = bufCaption + TOTAL_MOST_ROUND_MODE;
			container = containers [key];
			// Written as the enum's integer value into the row that Init created with the ROUND
			// unit type.
			container.SetValue ((int)mostRoundMode);

			key = bufCaption + TOTAL_BATTLE_NUM;
			container = containers [key];
			container.SetValue (roundBattleNum);

			key = bufCaption + TOTAL_WIN_RATE;
			container = containers [key];
			// Win rate over all online rounds, e.g. 12 wins in 30 battles gives 40.
			container.SetValue ((roundBattleNum <= 0) ? 0 : Mathf.FloorToInt (((float)roundBattleWinNum / (float)roundBattleNum) * 100f));

			key = bufCaption + TOTAL_WIN_NUM;
			container = containers [key];
			container.SetValue (roundBattleWinNum);

			key = bufCaption + TOTAL_LOSE_NUM;
			container = containers [key];
			container.SetValue (roundBattleLoseNum);

			key = bufCaption + TOTAL_DRAW_NUM;
			container = containers [key];
			container.SetValue (roundBattleDrawNum);

			key = bufCaption + TOTAL_ROUND_WIN_RATE;
			container = containers [key];
			// Uses the separate round win, loss and draw counts from the common data. For example,
			// 5 wins out of 5 + 3 + 2 = 10 gives 50.
			container.SetValue ((roundSum <= 0) ? 0 : Mathf.FloorToInt (((float)tmpRoundWin / (float)roundSum) * 100f));

			key = bufCaption + TOTAL_ROUND_WIN_NUM;
			container = containers [key];
			container.SetValue (tmpRoundWin);

			key = bufCaption + TOTAL_ROUND_LOSE_NUM;
			container = containers [key];
			container.SetValue (tmpRoundLose);

			key = bufCaption + TOTAL_ROUND_DRAW_NUM;
			container = containers [key];
			container.SetValue (tmpRoundDraw);

			List<StampSortData> stampSortList = new List<StampSortData> ();
			// Same top-three stamp ranking as the friend section, from online stamp counts,
			// filling the overall section's stamp rows.
			GameCommonData.StampRecordData stampRecordData = (GameCommonData.StampRecordData)gameCommonData.GetViewData (GameCommonData.Type.ONLINE_PUSH_STAMP_NUM);
			if (stampRecordData != null) {
				foreach (StampData.StampType value in System.Enum.GetValues(typeof(StampData.StampType))) {
					if (!StampDataManager.isPushStamp (value)) {
						continue;
					}
					int num = stampRecordData.GetPushNum (value);
					if (num == 0) {
						continue;
					}
					StampSortData sortData = new StampSortData (value, num);
					stampSortList.Add (sortData);
				}

				stampSortList.Sort (delegate(StampSortData a, StampSortData b) {
					return b.num - a.num;
				} );

				for (int i = 0; i < 3; i++) {
					string stampKey = "No." + (i + 1) + " スタンプ";
					container = containers[bufCaption + stampKey];
					if (i < stampSortList.Count) {
						StampSortData sortData = stampSortList [i];
						container.SetStampValue(sortData.stampType, sortData.num);
					}
					else {
						container.gameObject.SetActive (false);
					}
				}
			}
			// Relays out the grid after rows may have been hidden, then always returns the scroll
			// view to its start so a new user is shown from the beginning.
			SetReposition ();
			uiScrollView.ResetPosition ();
		}
	}

	/// <summary>
	/// Coroutine that opens the dialog. It activates the object, blocks clicks and fades the dialog
	/// and icon in over 0.3 seconds while the connect indicator appears. After two 0.3-second waits
	/// it enables clicks and sets showFlg. A SetUser made before this ends only arms the retry, so
	/// the rows fill on a later Update.
	/// </summary>
	public IEnumerator Show() {
		if (!gameObject.activeSelf) {
			gameObject.SetActive (true);
		}
		showFlg = false;
		SetHitEnable (false);
		float waitTime = 0.3f;
		dialog.Show (waitTime);
		userIcon.Fade (1f, waitTime);
		StartCoroutine(this.connectDialog.Show (waitTime));
		yield return new WaitForSeconds (waitTime);
		yield return new WaitForSeconds (waitTime);
		SetHitEnable (true);
		showFlg = true;
	}

	/// <summary>
	/// Coroutine that closes the dialog. It clears showFlg and clicks first, so neither a click nor
	/// a fill happens mid-fade, then starts the fade-outs. After 0.4 seconds it deactivates the
	/// object, which also stops Update and this component's remaining coroutines.
	/// </summary>
	public IEnumerator Hide() {
		showFlg = false;
		SetHitEnable (false);
		float waitTime = 0.3f;
		dialog.Hide (waitTime);
		userIcon.Fade (0f, waitTime);
		StartCoroutine (this.connectDialog.Hide (waitTime));
		foreach (GameUserRecordContainer container in containers.Values) {
			StartCoroutine (container.Hide (0.1f));
		}
		yield return new WaitForSeconds (waitTime + 0.1f);
		gameObject.SetActive (false);
	}

	/// <summary>
	/// Applies to every button registered with the dialog, so to both back and NG.
	/// </summary>
	public void SetHitEnable(bool enabled) {
		dialog.SetClickActionEnableAll (enabled);
	}

	/// <summary>
	/// Instantiates the prefab from Resources and reparents it under parentObj. Setting
	/// transform.parent alone keeps world values, so the prefab's own local position, rotation and
	/// scale are restored afterwards, then the active state is set. Init still has to be called on
	/// the returned component.
	/// </summary>
	public static GameUserRecordDialog CreateObject(GameObject parentObj, bool active = false) {
		string path = "Prefabs/Game/GameUserRecordDialog";
		GameObject obj = Instantiate (Resources.Load (path), Vector3.zero, parentObj.transform.localRotation) as GameObject;
		Vector3 pos = obj.transform.localPosition;
		Quaternion rot = obj.transform.localRotation;
		Vector3 scale = obj.transform.localScale;
		obj.transform.parent = parentObj.transform;
		obj.transform.localPosition = pos;
		obj.transform.localRotation = rot;
		obj.transform.localScale = scale;
		obj.SetActive (active);

		return obj.GetComponent<GameUserRecordDialog> ();
	}

	/// <summary>
	/// Pairs a stamp type with how often it was sent, used to rank the top three stamps.
	/// </summary>
	private class StampSortData {

		public StampData.StampType stampType;
		public int num;

		public StampSortData(StampData.StampType stampType, int num) {
			this.stampType = stampType;
			this.num = num;
		}
	}

}
