/*
 * Runs the ranking screen as a state machine: each call to ChangeState closes the current state
 * with EndState and then opens the new one with StartState, which starts the coroutine or dialog
 * for that state. InitCorutine builds every dialog, button and viewer once, restores the view
 * settings saved in GlobalData, and then opens either the category selection or the ranking view.
 * Fetching goes through one shared ConnectObject in ConnectGetRanking, and CheckConnectError sends
 * failures to the dialog states. Type buttons, tabs and the scroll list change the category, type,
 * view and add-view fields and trigger a refetch, while leaving the scene saves those fields so
 * the screen can be restored on return.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class RankingController : MonoBehaviour
{
	/// <summary>
	/// Screen states. Only INIT, SELECT_CATEGORY, VIEW_RANKING and the states that end up in a
	/// dialog wait for user input; the others run one coroutine and then move on.
	/// </summary>
	private enum State
	{
		INIT,
		SELECT_CATEGORY,
		CONNECT_GET_RANKING,
		VIEW_RANKING,
		MESSAGE_DIALOG,
		TO_BACK,
		TO_RECORD,
		ERROR_COMMON,
		CONNECT_ERROR_VERSION_UP,
		CONNECT_ERROR_MAINTENANSE,
		CONNECT_ERROR_BAN,
		CONNECT_ERROR_COMMON,
	}
	
	private const string SELECT_ATLAS_NAME = "Ranking";
	
	/// <summary>
	/// Static, so it is shared with the static Fade method; ToBack and ToRecord set it to null
	/// after the final fade-out, and Fade then does nothing.
	/// </summary>
	private static NGUIFadeObject nguiFade = null;

	/// <summary>
	/// Sprite names for the selection list; the position in this list is the index that the select
	/// callback reads, so index 0 is the monthly category.
	/// </summary>
	private static readonly List<string> SELECT_SP_NAME = new List<string>(){"icon_serectranking_a","icon_serectranking_b"};

	private static readonly List<string> SELECT_FOOT_MESSAGE = new List<string>(){"ランキングの種類を選んで下さい。"};
	private static readonly List<string> VIEW_RANKING_MESSAGE = new List<string>(){"友達のみのランキングは上のタブを友達にすることで表示できます。"};

	[SerializeField] private UIScrollView uiPanelScrollView = null;
	[SerializeField] private UIPanel uiPanelScrollViewUnder = null;
	[SerializeField] private UIPanel uiPanelCentor = null;
	[SerializeField] private UIPanel uiPanelTop = null;
	[SerializeField] private UIPanel uiPanelBottom = null;
	[SerializeField] private UIPanel uiPanelOnNGUI = null;
	[SerializeField] private SpriteRenderer bgSp = null;

	private State state = State.INIT;
	
	private ConnectObject connector = null;
	private NGUIConnectDialog connectDialog = null;
	private CommonNGUIButton backButtom = null;
	private CommonNGUISelectDialog selectViewer = null;
	private CommonNGUIDialog messageDialog = null;
	private RankingScrollViewer scrollViewer = null;
	private RankingTabViewer tabViewer = null;
	private UIHeader uiHeader = null;
	private UIFooter uiFooter = null;
	private CommonNGUISprite dialogFadeSp = null;
	private CommonNGUIButton typeTotalButton = null;
	private CommonNGUIButton typeNowButton = null;
	private CommonNGUIButton typePrevButton = null;
	private CommonNGUIVarticalScrollBar scrollbar = null;
	
	/// <summary>
	/// Query parameters sent with each ranking request and saved to GlobalData when opening a
	/// record; addViewFlg picks the long list of 100 entries over the short list of 5.
	/// </summary>
	private RankingDataManager.RankingCategory rankingCategory = RankingDataManager.RankingCategory.MON;
	private RankingDataManager.RankingType rankingType = RankingDataManager.RankingType.NOW_MONTH;
	private RankingDataManager.RankingViewType rankingViewType = RankingDataManager.RankingViewType.ALL;
	private bool addViewFlg = false;

	/// <summary>
	/// State that HideMessageDialog moves to once the message dialog closes; it is set each time
	/// before MESSAGE_DIALOG is entered.
	/// </summary>
	private State messageNextState = State.SELECT_CATEGORY;

	void Awake()
	{
		this.ChangeState(State.INIT);    
	}

	/// <summary>
	/// Checks the bug reporter every frame; once in ERROR_COMMON it stops checking, so the error
	/// flow starts only once and is not restarted on every frame.
	/// </summary>
	void Update()
	{
		if(this.state != State.ERROR_COMMON)
		{
			if(MyBugReporterManager.instance.ExistErrorLog())
			{
				this.ChangeState(State.ERROR_COMMON);
				return;
			}
		}
	}
	
	/// <summary>
	/// EndState must run while this.state still holds the old state, because it switches on that
	/// value; StartState then runs the new state and receives the previous one.
	/// </summary>
	private void ChangeState(State nextState)
	{
		this.EndState(nextState);

		State prevState = this.state;
		this.state = nextState;
		this.StartState(prevState);
	}

	/// <summary>
	/// Only VIEW_RANKING has cleanup: it turns off the back button, type buttons, list clicks and
	/// tabs, so input is live only while the ranking is shown.
	/// </summary>
	private void EndState(State nextState)
	{
		switch(this.state)
		{
		case State.INIT:
			break;
		case State.SELECT_CATEGORY:
			break;
		case State.VIEW_RANKING:
			this.SetButtonEnable(false);
			this.SetRankingTypeButtonEnable(false);
			this.scrollViewer.SetClickActionEnable(false);
			this.tabViewer.SetHitEnable(false);
			break;
		}
	}

	private void StartState(State prevState)
	{	
		switch(this.state)
		{
		case State.INIT:
			StartCoroutine(InitCorutine());
			break;
		case State.SELECT_CATEGORY:
			this.uiFooter.viewList = SELECT_FOOT_MESSAGE;
			StartCoroutine(this.selectViewer.Show(true));
			break;
		case State.CONNECT_GET_RANKING:
			this.SetButtonEnable(false);
			
			StartCoroutine(ConnectGetRanking());
			break;
		case State.VIEW_RANKING:
			this.uiFooter.viewList = VIEW_RANKING_MESSAGE;
			//リセットしないとボタンが有効にされない
			if(!this.typeTotalButton.gameObject.activeSelf)
				this.typeTotalButton.gameObject.SetActive(true);
			if(!this.typeNowButton.gameObject.activeSelf)
				this.typeNowButton.gameObject.SetActive(true);
			if(!this.typePrevButton.gameObject.activeSelf)
				this.typePrevButton.gameObject.SetActive(true);
			if(!this.backButtom.gameObject.activeSelf)
				this.backButtom.gameObject.SetActive(true);
			
			StartCoroutine(StartViewRanking());

			// Enabling happens after the buttons are reactivated, so their enabled state is
			// applied to active objects.
			this.SetButtonEnable(true);
			this.SetRankingTypeButtonEnable(true);
			this.scrollViewer.SetClickActionEnable(true);

			this.tabViewer.SetHitEnable(true);
			
			break;
		case State.MESSAGE_DIALOG:
			StartCoroutine(ShowMessageDialog());
			break;
		case State.TO_BACK:
			StartCoroutine(ToBack());
			break;
		case State.TO_RECORD:
			StartCoroutine(ToRecord());
			break;
		case State.ERROR_COMMON:
			StartCoroutine(StartErrorCommon());
			break;
		case State.CONNECT_ERROR_VERSION_UP:
			// Every connect error dialog is created on the top NGUI panel at depth 100 and is not
			// shown by any other state.
			CommonNGUIUpdateDialog updateDialog = CommonNGUIUpdateDialog.CreateObject(uiPanelOnNGUI.gameObject);
			updateDialog.Init();
			updateDialog.SetDepth(100);
			StartCoroutine(updateDialog.Show());
			break;
		case State.CONNECT_ERROR_MAINTENANSE:
			CommonNGUIMaintenanceDialog maintenanceDialog = CommonNGUIMaintenanceDialog.CreateObject(uiPanelOnNGUI.gameObject);
			maintenanceDialog.Init(MaintenanceData.instance.type);
			maintenanceDialog.SetDepth(100);
			StartCoroutine(maintenanceDialog.Show());
			break;
		case State.CONNECT_ERROR_BAN:
			NGUIBanDialog banDialog = NGUIBanDialog.CreateObject(uiPanelOnNGUI.gameObject, true);
			banDialog.Init();
			banDialog.SetDepth(100);
			StartCoroutine(banDialog.Show());
			break;
		// Fills in the shared message dialog and enters MESSAGE_DIALOG right away; after the
		// message is dismissed, control returns to SELECT_CATEGORY.
		case State.CONNECT_ERROR_COMMON:
			messageDialog.SetMessage("エラーが発生しました。");
			messageDialog.SetClickAction(() => {
				StartCoroutine(HideMessageDialog());
			});
			messageNextState = State.SELECT_CATEGORY;
			ChangeState(State.MESSAGE_DIALOG);
			break;
		}
	}

	/// <summary>
	/// Builds the UI objects, fades in, and then picks the first state. If a monthly category was
	/// saved and a refetch was flagged, it reloads from the server. If the flag was not set, it
	/// rebuilds the list from RankingDataManager's stored data. If no monthly category was saved,
	/// it opens the category selection.
	/// </summary>
	private IEnumerator InitCorutine()
	{
		//フェードオブジェクト
		nguiFade = NGUIFadeObject.CreateObject(uiPanelOnNGUI.gameObject, true);
		nguiFade.SetAlpha(1.0f);
		nguiFade.SetDepth(1000);
		//ダイアログ用フェードスプライト
		dialogFadeSp = CommonNGUISprite.CreateObject(uiPanelCentor.gameObject, true);
		dialogFadeSp.Init("UI", "fade");
		dialogFadeSp.SetSpriteType(UISprite.Type.Sliced);
		dialogFadeSp.SetImageSize(UIRoot.Width, UIRoot.Height);
		dialogFadeSp.SetColor(Color.clear);
		dialogFadeSp.SetDepth(99);
		
		SoundManager.instance.PlayBgm(SoundManager.BgmType.OTHER);
		
		GlobalData globalData = GlobalData.instance;
		// The saved values are copied out before ClearBackRankingParam runs; the later code uses
		// these local copies.
		RankingDataManager.RankingCategory backRankingCategory = globalData.rankingCategory;
		this.rankingType = globalData.rankingType;
		this.rankingViewType = globalData.rankingViewType;
		this.addViewFlg = globalData.rankingAddViewFlg;
		bool backConnectFlg = globalData.rankingBackConnectFlg;
		globalData.ClearBackRankingParam();
		
		int dialogDepth = 100;
		
		this.connector = ConnectObject.CreateObject();
		
		this.connectDialog = NGUIConnectDialog.CreateObject(uiPanelCentor.gameObject);
		this.connectDialog.Init();
		this.connectDialog.SetDepth(dialogDepth);

		this.messageDialog = CommonNGUIDialog.CreateObject(uiPanelCentor.gameObject);
		this.messageDialog.Init(true, 0.8f);
		this.messageDialog.SetDepth(dialogDepth);
		
		UIAtlas atlas = HanafudaUtil.LoadResourceAtlas(SELECT_ATLAS_NAME);
		
		//SelectViewer準備
		this.selectViewer = CommonNGUISelectDialog.CreateObject(uiPanelCentor.gameObject);
		this.selectViewer.Init();
		this.selectViewer.SetDepth(dialogDepth);
		
		CommonNGUIButton selectButton = this.selectViewer.GetSelectButton();
		CommonNGUIButton cancelButton = this.selectViewer.GetCancelButton();
		
		// Index 0 selects the monthly ranking and starts a fetch; any other index shows a
		// not-available message and then goes back to selection. The cancel callback runs
		// OnBackButton, which in SELECT_CATEGORY leaves the screen.
		this.selectViewer.SetSelectList(atlas, SELECT_SP_NAME, "text_rankingselect", () => {
			int index = this.selectViewer.GetIndex();
			if(index == 0)
			{
				this.rankingCategory = RankingDataManager.RankingCategory.MON;
				StartCoroutine(HideSelectViewer(State.CONNECT_GET_RANKING));
			}
			else
			{
				this.messageDialog.SetMessage("開催されていません。");
				this.messageDialog.SetClickAction(() => {
					StartCoroutine(HideMessageDialog());
				});
				this.messageNextState = State.SELECT_CATEGORY;
				StartCoroutine(HideSelectViewer(State.MESSAGE_DIALOG));
			}
		}, () => {
			OnBackButton();
		});
		this.selectViewer.SetEffect("UIAdd", "icon_serectmonth_bright");

		//タブ
		this.tabViewer = RankingTabViewer.CreateObject(uiPanelScrollViewUnder.gameObject);
		// The two tab callbacks act only when the view type really changes, and they reset
		// addViewFlg, so switching between all and friends always starts from the short list.
		this.tabViewer.Init(this.rankingViewType,
		                    () => {
			if(this.rankingViewType != RankingDataManager.RankingViewType.ALL)
			{
				SoundManager.instance.PlaySe(SoundManager.SeType.SELECT, 1.0f);
				this.rankingViewType = RankingDataManager.RankingViewType.ALL;
				this.addViewFlg = false;
				this.ChangeState(State.CONNECT_GET_RANKING);
			}
		},
		                    () => {
			if(this.rankingViewType != RankingDataManager.RankingViewType.FRIEND_ONLY)
			{
				SoundManager.instance.PlaySe(SoundManager.SeType.SELECT, 1.0f);
				this.rankingViewType = RankingDataManager.RankingViewType.FRIEND_ONLY;
				this.addViewFlg = false;
				this.ChangeState(State.CONNECT_GET_RANKING);
			}
		});
		this.tabViewer.SetHitEnable(false);
		
		//UIHeader
		this.uiHeader = UIHeader.CreateObject(uiPanelTop.gameObject);
		this.uiHeader.Init(UIHeader.CaptionType.RANKING);
		
		//UIFooter
		this.uiFooter = UIFooter.CreateObject(uiPanelBottom.gameObject);
		this.uiFooter.Init();
		
		//ScrollView
		this.scrollViewer = RankingScrollViewer.CreateObject(uiPanelScrollView.gameObject);
		// The first callback stores the chosen user id for the record screen; the second asks for
		// the long list by setting addViewFlg and then refetching.
		this.scrollViewer.Init(uiPanelScrollView,
		                       (string userId) => {
			SoundManager.instance.PlaySe(SoundManager.SeType.SELECT, 1.0f);
			GlobalData.instance.targetRecordUserid = userId;
			this.ChangeState(State.TO_RECORD);
		},
		                       () => {
			this.addViewFlg = true;
			this.ChangeState(State.CONNECT_GET_RANKING);
		});
		
		//ScrollBar
		this.scrollbar = CommonNGUIVarticalScrollBar.CreateObject(uiPanelCentor.gameObject);
		UIPanel scrollViewPanel = uiPanelScrollView.GetComponent<UIPanel>();
		// The bar is 10 units shorter than the scroll panel, rounded up, and its x is 10 units in
		// from the panel's right edge; for example, with height 600 and width 640 the size is 590
		// and x is 310.
		this.scrollbar.SetVarticalSize(Mathf.CeilToInt(scrollViewPanel.height - 10.0f));
		this.scrollbar.transform.localPosition = new Vector3(scrollViewPanel.width / 2.0f - 10,-64,0);
		this.uiPanelScrollView.verticalScrollBar = this.scrollbar.GetUIScrollBar();
		
		//BackButton
		this.backButtom = CommonNGUIButton.CreateObject(uiPanelBottom.gameObject);
		backButtom.SetLabel(CommonNGUIButton.ImageIndex.MODORU);
		backButtom.SetSeType(SoundManager.SeType.CANCEL);
		this.backButtom.transform.localPosition = new Vector3(0,110,0);
		this.backButtom.SetClickAction(() => {
			OnBackButton();
		});
		
		//Type Buttons

		this.typeTotalButton = CommonNGUIButton.CreateObject(uiPanelTop.gameObject);
		this.typeTotalButton.SetLabel(CommonNGUIButton.ImageIndex.TUUSAN);
		this.typeTotalButton.SetTextScale(0.7f);
		this.typeTotalButton.SetBgImage(CommonNGUIButton.BgIndex.BG_3_BIG_R);
		this.typeTotalButton.SetBgSize(156,76);
		this.typeTotalButton.SetSeType(SoundManager.SeType.SELECT);
		this.typeTotalButton.transform.localPosition = new Vector3(-210,-180,0);
		this.typeTotalButton.SetClickAction(() => {
			if(this.rankingType != RankingDataManager.RankingType.TOTAL)
			{
				this.rankingType = RankingDataManager.RankingType.TOTAL;
				this.SetRankingTypeButtonEnable(true);
				this.addViewFlg = false;
				this.ChangeState(State.CONNECT_GET_RANKING);
			}
		});

		this.typeNowButton = CommonNGUIButton.CreateObject(uiPanelTop.gameObject);
		this.typeNowButton.SetLabel(CommonNGUIButton.ImageIndex.KONGETU);
		this.typeNowButton.SetTextScale(0.7f);
		this.typeNowButton.SetBgImage(CommonNGUIButton.BgIndex.BG_3_BIG_R);
		this.typeNowButton.SetBgSize(156,76);
		this.typeNowButton.SetSeType(SoundManager.SeType.SELECT);
		this.typeNowButton.transform.localPosition = new Vector3(0,-180,0);
		this.typeNowButton.SetClickAction(() => {
			if(this.rankingType != RankingDataManager.RankingType.NOW_MONTH)
			{
				this.rankingType = RankingDataManager.RankingType.NOW_MONTH;
				this.SetRankingTypeButtonEnable(true);
				this.addViewFlg = false;
				this.ChangeState(State.CONNECT_GET_RANKING);
			}
		});

		this.typePrevButton = CommonNGUIButton.CreateObject(uiPanelTop.gameObject);
		this.typePrevButton.SetLabel(CommonNGUIButton.ImageIndex.SENGETU);
		this.typePrevButton.SetTextScale(0.7f);
		this.typePrevButton.SetBgImage(CommonNGUIButton.BgIndex.BG_3_BIG_R);
		this.typePrevButton.SetBgSize(156,76);
		this.typePrevButton.SetSeType(SoundManager.SeType.SELECT);
		this.typePrevButton.transform.localPosition = new Vector3(210,-180,0);
		this.typePrevButton.SetClickAction(() => {
			if(this.rankingType != RankingDataManager.RankingType.PREV_MONTH)
			{
				this.rankingType = RankingDataManager.RankingType.PREV_MONTH;
				this.SetRankingTypeButtonEnable(true);
				this.addViewFlg = false;
				this.ChangeState(State.CONNECT_GET_RANKING);
			}
		});

		// Applies the restored rankingType, so the button for the current type starts locked.
		this.SetRankingTypeButtonEnable(true);

		this.bgSp.sprite = GlobalData.instance.titleBgSp;
		
		// The scene starts fully black because nguiFade was set to alpha 1, and this fades it to
		// clear over 0.5 seconds before any state is chosen.
		yield return StartCoroutine(Fade(0.0f, 0.5f));
		
		if(backRankingCategory == RankingDataManager.RankingCategory.MON)
		{
			if(backConnectFlg)
			{
				StartCoroutine(HideSelectViewer(State.CONNECT_GET_RANKING));
			}
			else
			{
				// Uses the restored type, view and add-view flag; rankingCategory keeps its
				// default MON, which matches the saved category in this branch.
				List<RankingData> rankingDataList = RankingDataManager.instance.GetRankingDataList(this.rankingCategory, this.rankingType, this.rankingViewType);
				RankingDataManager.MyRankingData myRankData = RankingDataManager.instance.GetMyRankingData(this.rankingCategory, this.rankingType, this.rankingViewType);
				this.scrollViewer.SetRankingList(this.rankingCategory, rankingDataList, myRankData, this.addViewFlg);
				StartCoroutine(HideSelectViewer(State.VIEW_RANKING));
			}
		}
		else
		{
			ChangeState(State.SELECT_CATEGORY);
		}
	}

	/// <summary>
	/// Dims the screen and shows the connect dialog while the request runs. It asks for 100 entries
	/// when addViewFlg is set and 5 otherwise, and retries up to three times. On success it
	/// requests user info for each entry that UserInfoData does not yet know, one request at a time
	/// on the same connector, and then fills the list and enters VIEW_RANKING. On failure,
	/// CheckConnectError has already changed state, so only the connect dialog is hidden.
	/// </summary>
	private IEnumerator ConnectGetRanking()
	{
		this.dialogFadeSp.Fade(0.75f, 0.3f);
		StartCoroutine(connectDialog.Show());
		
		connector.Init(ConnectObject.ConnectType.GET_RANKING);
		connector.SetTypeFormData("stype", (int)rankingCategory);
		connector.SetTypeFormData("rtype", (int)rankingType);
		connector.SetTypeFormData("vtype", (int)rankingViewType);
		connector.SetTypeFormData("rnum", addViewFlg ? 100 : 5);
		connector.Connect(3);

		while(!connector.isDone)
		{
			yield return null;
		}
		
		if( ! this.CheckConnectError())
		{
			List<RankingData> rankingDataList = RankingDataManager.instance.GetRankingDataList(this.rankingCategory, this.rankingType, this.rankingViewType);
			foreach(RankingData rankingData in rankingDataList)
			{
				UserInfoData userInfo = UserInfoData.GetUserInfo(rankingData.userId);
				if(userInfo == null)
				{
					connector.Init(ConnectObject.ConnectType.GET_USER_INFO);
					connector.SetTypeFormData("userid", UserData.instance.userInfo.userId);
					connector.SetTypeFormData("targetid", rankingData.userId);
					connector.SetTypeFormData("iconver", 0);
					connector.Connect(3);
					
					while(!connector.isDone)
					{
						yield return null;
					}
				}
			}

			// The connect dialog is fully hidden before the list is filled and the view state
			// begins.
			this.dialogFadeSp.Fade(0f, 0.3f);
			yield return StartCoroutine(connectDialog.Hide());

			RankingDataManager.MyRankingData myRankData = RankingDataManager.instance.GetMyRankingData(this.rankingCategory, this.rankingType, this.rankingViewType);
			this.scrollViewer.SetRankingList(this.rankingCategory, rankingDataList, myRankData, this.addViewFlg);

			this.ChangeState(State.VIEW_RANKING);
		}
		else 
		{
			this.dialogFadeSp.Fade(0f, 0.3f);
			yield return StartCoroutine(connectDialog.Hide());
		}
	}

	/// <summary>
	/// Waits for the selection dialog to finish hiding before changing state, so its animation is
	/// not cut short.
	/// </summary>
	private IEnumerator HideSelectViewer(State nextState)
	{
		yield return StartCoroutine(this.selectViewer.Hide());
		this.ChangeState(nextState);
	}
	
	/// <summary>
	/// Shows the message for 0.3 seconds with the dimmer; the dialog's own click action is what
	/// leaves this state.
	/// </summary>
	private IEnumerator ShowMessageDialog()
	{
		this.dialogFadeSp.Fade(0.75f, 0.3f);
		this.messageDialog.Show(0.3f);
		yield return new WaitForSeconds(0.3f);
	}

	/// <summary>
	/// Changes state only after the 0.3-second hide, using messageNextState, which the code set
	/// before opening the dialog.
	/// </summary>
	private IEnumerator HideMessageDialog()
	{
		this.dialogFadeSp.Fade(0f, 0.3f);
		this.messageDialog.Hide(0.3f);
		yield return new WaitForSeconds(0.3f);
		this.ChangeState(this.messageNextState);
	}

	private IEnumerator StartViewRanking()
	{
		yield return null;
	}

	/// <summary>
	/// Stops the music and fades to black before loading the title scene; nguiFade is cleared
	/// because the object belongs to this scene.
	/// </summary>
	private IEnumerator ToBack()
	{
		SoundManager.instance.StopBgm(0.3f);
		yield return StartCoroutine(Fade(1.0f, 0.5f));
		nguiFade = null;
		TransitonController.LoadLevel("Title", false);
	}

	/// <summary>
	/// Saves the current query with the refetch flag set to false, so on return InitCorutine
	/// rebuilds the list from RankingDataManager's stored data instead of connecting again.
	/// </summary>
	private IEnumerator ToRecord()
	{
		GlobalData.instance.SetBackRankingParam(this.rankingCategory, this.rankingType, this.rankingViewType, this.addViewFlg, false);
		
		yield return StartCoroutine(Fade(1.0f, 0.5f));
		nguiFade = null;
		TransitonController.LoadLevel("Record", false);
	}
	
	/// <summary>
	/// Moves the message dialog onto the top panel at depth 999, just under the fade at 1000, so it
	/// stays above every other dialog. Dismissing it hides the dialog and then returns to the title
	/// screen.
	/// </summary>
	private IEnumerator StartErrorCommon()
	{
		this.messageDialog.transform.SetParent(this.uiPanelOnNGUI.transform);
		this.messageDialog.SetDepth(999);
		
		this.dialogFadeSp.Fade(0.75f, 0.3f);
		
		string msg = "エラーが発生しました。\nタイトルに戻ります。";
		
		yield return StartCoroutine(this.messageDialog.ShowCoroutine(0.3f, msg, () => {
			StartCoroutine(this.messageDialog.HideCoroutine(0.3f, () => {
				StartCoroutine(ToBack());
			}));
		}));
	}
	
	/// <summary>
	/// From the ranking view, back goes to category selection; from any other state it leaves the
	/// screen. Both branches re-enable the back button first.
	/// </summary>
	private void OnBackButton()
	{
		switch(this.state)
		{
		case State.VIEW_RANKING:
			this.backButtom.SetClickActionEnable(true);
			ChangeState(State.SELECT_CATEGORY);
			break;
		default:
			this.backButtom.SetClickActionEnable(true);
			ChangeState(State.TO_BACK);
			break;
		}
	}

	private void SetButtonEnable(bool enabled)
	{
		this.backButtom.SetClickActionEnable(enabled);
	}
	
	/// <summary>
	/// With enabled set to true, the button for the current rankingType is locked and the other two
	/// can be clicked; for example, with NOW_MONTH, total and previous can be clicked and now is
	/// locked. With false, all three are locked.
	/// </summary>
	private void SetRankingTypeButtonEnable(bool enabled)
	{
		if(enabled)
		{
			switch(this.rankingType)
			{
			case RankingDataManager.RankingType.TOTAL:
				this.SetRankingTypeButtonEnable(this.typeTotalButton, false);
				this.SetRankingTypeButtonEnable(this.typeNowButton, true);
				this.SetRankingTypeButtonEnable(this.typePrevButton, true);
				break;
			case RankingDataManager.RankingType.NOW_MONTH:
				this.SetRankingTypeButtonEnable(this.typeTotalButton, true);
				this.SetRankingTypeButtonEnable(this.typeNowButton, false);
				this.SetRankingTypeButtonEnable(this.typePrevButton, true);
				break;
			case RankingDataManager.RankingType.PREV_MONTH:
				this.SetRankingTypeButtonEnable(this.typeTotalButton, true);
				this.SetRankingTypeButtonEnable(this.typeNowButton, true);
				this.SetRankingTypeButtonEnable(this.typePrevButton, false);
				break;
			}
		}
		else
		{
			this.SetRankingTypeButtonEnable(this.typeTotalButton, false);
			this.SetRankingTypeButtonEnable(this.typeNowButton, false);
			this.SetRankingTypeButtonEnable(this.typePrevButton, false);
		}
	}
	
	/// <summary>
	/// Enabling adds a press handler and restores the normal image; disabling removes the handler
	/// and shows the reversed image. The reverseFlg checks keep ReverseButtonImage from toggling
	/// the image twice.
	/// </summary>
	private void SetRankingTypeButtonEnable(CommonNGUIButton button, bool enabled)
	{
		if(enabled)
		{
			UIEventListener listener = UIEventListener.Get(button.gameObject);
			listener.onPress = this.OnPressRankingTypeButton;
			if(button.reverseFlg)
				button.ReverseButtonImage();
		}
		else
		{
			UIEventListener listener = UIEventListener.Get(button.gameObject);
			listener.onPress = null;
			if(!button.reverseFlg)
				button.ReverseButtonImage();
		}
		
		// Buttons that can be clicked rest gray, and the locked current type shows white.
		button.SetColor(enabled ? Color.gray : Color.white);
		button.SetClickActionEnableWithViewUpdate(enabled);
	}
	
	/// <summary>
	/// Gives press feedback: the button turns white while held and goes back to gray on release.
	/// </summary>
	private void OnPressRankingTypeButton(GameObject go, bool press)
	{
		CommonNGUIButton comp = go.GetComponent<CommonNGUIButton>();
		if(comp == null)
			return;
		
		comp.SetColor(press ? Color.white : Color.gray);
	}

	/// <summary>
	/// Returns true on any connector error after moving to the matching error state; all three ban
	/// codes share one state, and any other code goes to the generic error.
	/// </summary>
	private bool CheckConnectError()
	{
		bool errorFlg = false;
		
		if(this.connector.errorFlg)
		{
			errorFlg = true;
			switch(this.connector.responseCode)
			{
			case ConnectObject.ResponseCode.ERROR_FORCE_UPDATE:
				this.ChangeState(State.CONNECT_ERROR_VERSION_UP);
				break;
			case ConnectObject.ResponseCode.ERROR_MAINTENANCE:
				this.ChangeState(State.CONNECT_ERROR_MAINTENANSE);
				break;
			case ConnectObject.ResponseCode.ERROR_BAN_ACCOUNT_COMMON:
			case ConnectObject.ResponseCode.ERROR_BAN_ACCOUNT_ICON:
			case ConnectObject.ResponseCode.ERROR_BAN_ACCOUNT_NAME:
				this.ChangeState(State.CONNECT_ERROR_BAN);
				break;
			default:
				this.ChangeState(State.CONNECT_ERROR_COMMON);
				break;
			}
		}
		
		return errorFlg;
	}


	//遷移用フェードイン／アウトを行います.
	public static IEnumerator Fade(float alpha, float time){
		if(nguiFade == null)
		{
			yield break;
		}
		nguiFade.Fade(alpha, time, 0.0f);
		yield return new WaitForSeconds(time);
	}
}
