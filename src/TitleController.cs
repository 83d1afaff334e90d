/*
 * Runs the title screen as a state machine. ChangeState closes the current state, stores the new
 * one and starts it, usually by launching a coroutine. InitCorutine builds every dialog, button
 * and overlay once, fades in and plays the intro. It then picks the first interactive state,
 * putting an error-log upload ahead of it when a log exists. From WAIT, button and dialog
 * callbacks lead to selection lists, dialogs, server calls or scene loads, and dialog close
 * callbacks return to WAIT. Fields such as message, msgNextState, connectNextState,
 * targetProductCode and userName carry data from the code that sets them to the coroutine that
 * later reads them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Attached to the title scene; Awake starts the state machine, and every later transition goes
/// through ChangeState.
/// </summary>
public class TitleController : MonoBehaviour
{
	private const int MSG_DIALOG_WIDTH = 480;
	private const int MSG_DIALOG_HEIGHT = 320;

	/// <summary>
	/// Full-screen fade overlay shared with the static Fade helper. It is created in InitCorutine
	/// and set back to null just before each scene load, and Fade does nothing while it is null.
	/// </summary>
	private static NGUIFadeObject nguiFade = null;

	/// <summary>
	/// Parent panel for most dialogs and buttons created at runtime; depths set on those children
	/// decide what draws over what.
	/// </summary>
	[SerializeField] private UIPanel uiPanel;
	/// <summary>
	/// Holds the fade overlay and the debug label.
	/// </summary>
	[SerializeField] private UIPanel uiPanelOnNGUI;
	/// <summary>
	/// Holds the bottom scene-change buttons and the friend-request badge.
	/// </summary>
	[SerializeField] private UIPanel uiPanelBottom;
	[SerializeField] private UIPanel uiPanelTop;

	[SerializeField] private SpriteRenderer bgSp;

	[SerializeField] private GameObject titleAnimeObj;
	[SerializeField] private GameObject titleStopObj;

	[SerializeField] private GameObject zensatraLogoSp;

	/// <summary>
	/// Name waiting to be sent to the server. The user-info viewer's name callback compares against
	/// it to skip unchanged names. UserData is updated only after the server accepts the name.
	/// </summary>
	private string userName = string.Empty;

	/// <summary>
	/// Starts at INIT, so the first ChangeState in Awake finds nothing to close in EndState.
	/// </summary>
	private State state = State.INIT;
	/// <summary>
	/// State to enter once the error-log upload finishes; InitCorutine stores its real choice here
	/// before diverting to CONNECT_LOG.
	/// </summary>
	private State connectNextState = State.WAIT;
	private Dictionary<TitleBottomButton.ButtonType, TitleBottomButton> dicBottomButton = null;
	private ConnectObject connector = null;
	private CommonNGUISprite dialogFadeSp = null;
	private NGUIConnectDialog connectDialog = null;
	private TitleUserInfoViewer userInfoViewer = null;
	private CommonNGUISelectDialog selectViewer = null;
	private CommonNGUIButton startButton = null;
	private NGUILaunchAppDialog launchDialog = null;
	private CommonLensFlareManager lensflareManager = null;
	private CommonNGUINumberSprite friendNotificationNumSp = null;
	private CommonNGUISprite friendNotificationBgSp = null;
	private CommonNGUIDialog messageDialog = null;
	private CommonNGUIButton presentButton = null;
	private TitleAdMovieDialog adMovieDialog = null;
	private TitleReviewDialog reviewDialog = null;
	/// <summary>
	/// Text for the next VIEW_MESSAGE state; it must be set before ChangeState(State.VIEW_MESSAGE).
	/// </summary>
	private string message = string.Empty;
	/// <summary>
	/// State that HideMessage enters after the message dialog closes.
	/// </summary>
	private State msgNextState = State.WAIT;
	private NGUIConfirmDialog zensatraConfirmDialog = null;

	private NGUIShopDialog shopDialog = null;

	/// <summary>
	/// Product chosen in the shop dialog and read by ConnectPurchase; an empty or unknown code
	/// sends the flow straight back to WAIT.
	/// </summary>
	private string targetProductCode = string.Empty;

	private CommonNGUIUserIconNgDialog ngUserIconDialog = null;

	private CommonNGUILabel debugLabel = null;

	//====================================================
	//基礎
	//====================================================
	void Awake()
	{
		// Because state is still INIT, EndState does nothing and StartState launches InitCorutine.
		ChangeState(State.INIT);
	}

	//====================================================
	//基礎
	//====================================================
	private static bool firstFlg = true;
	private void Update()
	{
		// The state test runs first, so presentButton, which InitCorutine creates, is not read
		// while the state is still INIT.
		if(state == State.WAIT && presentButton.gameObject.activeSelf)
		{
			int saveTicketNum = UserData.instance.userTicketData.hasTicketNum;
			int saveMaxTicket = GlobalData.instance.serverConstantsData.ticketRecoveryMax;
			// Hides the extra-ticket button once ads are unavailable or tickets are full. For
			// example, with a recovery max of 5 and 5 tickets held, it is hidden. This check only
			// hides the button; ShowTitleAnime and the review-dialog close callback are where it
			// can be shown.
			if(!ServerAdMovieData.instance.canFlg || saveTicketNum >= saveMaxTicket)
			{
				presentButton.gameObject.SetActive(false);
			}
		}
	}

	//====================================================
	//ステート切換
	//====================================================
	private void ChangeState(State nextState)
	{
		// EndState runs while state still holds the old value. state is updated before StartState,
		// so the switch there and any coroutine it launches see the new state.
		EndState(nextState);
		State prevState = state;
		state = nextState;
		StartState(prevState);
	}

	private void EndState(State nextState)
	{
		switch(state)
		{
		case State.INIT:
			break;
		case State.WAIT:
			// Leaving WAIT locks every title button and stops the lens-flare loop, so clicks
			// during a transition or dialog start nothing else.
			SetClickActionEnable(false);
			StopLensFlare();
			break;
		case State.SELECT_FRINED_MODE:
			break;
		case State.TO_OFFLINE:
			break;
		case State.TO_LOBBY:
			break;
		case State.TO_FREND_LOBBY:
			break;
		case State.TO_FRIEND:
			break;
		case State.TO_RECORD:
			break;
		case State.TO_OPTION:
			break;
		case State.TO_RANKING:
			break;
		case State.TO_MIYABI:
			break;
		case State.TO_ZENSATRA:
			break;

		case State.CONNECT_SET_NAME:
			break;
		}
	}

	private void StartState(State prevState)
	{
		// States with no case here start nothing; they change only through callbacks registered
		// elsewhere.
		switch(state)
		{
		case State.INIT:
			StartCoroutine(InitCorutine());
			break;
		case State.WAIT:
			SetClickActionEnable(true);
			// Started by name so that StopLensFlare can stop it with StopCoroutine(string).
			StartCoroutine("StartLensFlare");
			break;
		case State.SELECT_MODE:
			StartCoroutine(ShowSelectMode());
			break;
		case State.SELECT_FRINED_MODE:
			StartCoroutine(ShowSelectFriend());
			break;
		case State.TO_OFFLINE:
			StartCoroutine(ToGame());
			break;
		case State.TO_LOBBY:
			StartCoroutine(ToLobby());
			break;
		case State.TO_FREND_LOBBY:
			StartCoroutine(ToFriendLobby());
			break;
		case State.TO_FRIEND:
			StartCoroutine(ToFriend());
			break;
		case State.TO_RECORD:
			StartCoroutine(ToRecord());
			break;
		case State.TO_OPTION:
			StartCoroutine(ToOption());
			break;
		case State.TO_RANKING:
			StartCoroutine(ToRanking());
			break;
		case State.TO_MIYABI:
			StartCoroutine(ToMiyabi());
			break;
		case State.TO_ZENSATRA:
			StartCoroutine(ToZensatra());
			break;

		case State.VIEW_SHOP:
			StartCoroutine(ViewShop());
			break;
		case State.VIEW_AD_DIALOG:
			StartCoroutine(ViewAdMovieDialog());
			break;
		case State.VIEW_REVIEW:
			StartCoroutine(ViewReviewDialog());
			break;
		case State.VIEW_NG_ICON:
			StartCoroutine(ViewNgIconDialog());
			break;
		case State.CONNECT_SET_NAME:
			StartCoroutine(ConnectSetUserName());
			break;
		case State.CONNECT_PURCHASE:
			StartCoroutine(ConnectPurchase());
			break;
		case State.CONNECT_LOG:
			StartCoroutine(ConnectSendLog());
			break;
		// The three error states each create a new dialog at depth 100. No code in this class
		// leaves these states.
		case State.CONNECT_ERROR_VERSION_UP:
			{
				CommonNGUIUpdateDialog updateDialog = CommonNGUIUpdateDialog.CreateObject(uiPanel.gameObject);
				updateDialog.Init();
				updateDialog.SetDepth(100);
				StartCoroutine(updateDialog.Show(0.3f));
				break;
			}
		case State.CONNECT_ERROR_MAINTENANCE:
			{
				CommonNGUIMaintenanceDialog maintenanceDialog = CommonNGUIMaintenanceDialog.CreateObject(uiPanel.gameObject);
				maintenanceDialog.Init(MaintenanceData.instance.type);
				maintenanceDialog.SetDepth(100);
				StartCoroutine(maintenanceDialog.Show(0.3f));
				break;
			}
		case State.CONNECT_ERROR_BAN:
			{
				NGUIBanDialog banDialog = NGUIBanDialog.CreateObject(uiPanel.gameObject, true);
				banDialog.Init(0.8f);
				banDialog.SetDepth(100);
				StartCoroutine(banDialog.Show(0.3f));
				break;
			}
		case State.VIEW_MESSAGE:
			StartCoroutine(ShowMessage());
			break;
		}
	}

	//====================================================
	//初期化
	//====================================================
	private IEnumerator InitCorutine()
	{
		// Created fully opaque at depth 50, so the screen stays covered until the Fade(0f, 0.5f)
		// further down.
		nguiFade = NGUIFadeObject.CreateObject(uiPanelOnNGUI.gameObject, true);
		nguiFade.SetAlpha(1f);
		nguiFade.SetDepth(50);

		SoundManager.instance.PlayBgm(SoundManager.BgmType.TITLE, 0.75f);

		//ダイアログフェード画像
		dialogFadeSp = CommonNGUISprite.CreateObject(uiPanel.gameObject, true);
		dialogFadeSp.Init("UI", "fade");
		dialogFadeSp.SetSpriteType(UISprite.Type.Sliced);
		dialogFadeSp.SetImageSize(UIRoot.Width, UIRoot.Height);
		dialogFadeSp.SetColor(Color.clear);
		dialogFadeSp.SetDepth(99);

		//コネクトダイアログ
		connectDialog = NGUIConnectDialog.CreateObject(uiPanel.gameObject);
		connectDialog.Init();
		connectDialog.SetDepth(100);

		//コネクター
		connector = ConnectObject.CreateObject();

		//ボタン背景生成
		dicBottomButton = new Dictionary<TitleBottomButton.ButtonType, TitleBottomButton>();
		//春の手紙おかわり
		TitleBottomButton bottomButton = TitleBottomButton.CreateObject(uiPanelBottom.gameObject);
		// All five buttons are built the same way. Each stays hidden until ShowTitleAnime, and
		// each sends its own type to OnButtomButtonClick.
		bottomButton.Init(TitleBottomButton.ButtonType.SHOP, (type) =>
			{
				OnButtomButtonClick(type);
			});
		bottomButton.gameObject.SetActive(false);
		dicBottomButton.Add(TitleBottomButton.ButtonType.SHOP, bottomButton);
		//友達
		bottomButton = TitleBottomButton.CreateObject(uiPanelBottom.gameObject);
		bottomButton.Init(TitleBottomButton.ButtonType.FRIEND, (type) =>
			{
				OnButtomButtonClick(type);
			});
		bottomButton.gameObject.SetActive(false);
		dicBottomButton.Add(TitleBottomButton.ButtonType.FRIEND, bottomButton);
		//戦績
		bottomButton = TitleBottomButton.CreateObject(uiPanelBottom.gameObject);
		bottomButton.Init(TitleBottomButton.ButtonType.RECORD, (type) =>
			{
				OnButtomButtonClick(type);
			});
		bottomButton.gameObject.SetActive(false);
		dicBottomButton.Add(TitleBottomButton.ButtonType.RECORD, bottomButton);
		//オプション
		bottomButton = TitleBottomButton.CreateObject(uiPanelBottom.gameObject);
		bottomButton.Init(TitleBottomButton.ButtonType.OPTION, (type) =>
			{
				OnButtomButtonClick(type);
			});
		bottomButton.gameObject.SetActive(false);
		dicBottomButton.Add(TitleBottomButton.ButtonType.OPTION, bottomButton);
		//ランキング
		bottomButton = TitleBottomButton.CreateObject(uiPanelBottom.gameObject);
		bottomButton.Init(TitleBottomButton.ButtonType.RANKING, (type) =>
			{
				OnButtomButtonClick(type);
			});
		bottomButton.gameObject.SetActive(false);
		dicBottomButton.Add(TitleBottomButton.ButtonType.RANKING, bottomButton);

		//プレイヤー情報生成
		userInfoViewer = TitleUserInfoViewer.CreateObject(uiPanel.gameObject);
		// The first two callbacks bracket icon editing (StartSetUserIcon and EndSetUserIcon). The
		// last receives an edited name and starts the name-change request only when that name
		// differs from userName.
		userInfoViewer.Init(uiPanel, () =>
			{
				StartSetUserIcon();
			}, () =>
			{
				EndSetUserIcon();
			}, 100, (newName) =>
			{
				if(userName != newName)
				{
					if(Debug.isDebugBuild)
					{
						Debug.Log("userName:" + userName + " newName:" + newName);
					}

					userName = newName;
					ChangeState(State.CONNECT_SET_NAME);
				}
			});
		// Placed 280 units below the panel centre, and shown by ShowTitleAnime.
		userInfoViewer.transform.localPosition = Vector3.down * 280f;
		userInfoViewer.SetDepth(0);
		userInfoViewer.gameObject.SetActive(false);

		//対戦相手選択生成
		selectViewer = CommonNGUISelectDialog.CreateObject(uiPanel.gameObject, false);
		selectViewer.Init();
		selectViewer.SetDepth(100);
		CommonNGUIButton selectButton = selectViewer.GetSelectButton();
		CommonNGUIButton cancelButton = selectViewer.GetCancelButton();
		cancelButton.SetLabel(CommonNGUIButton.ImageIndex.CANCEL);

		//花札使用アプリ起動画面生成
		launchDialog = NGUILaunchAppDialog.CreateObject(uiPanel.gameObject, false);
		// Every path through these callbacks hides the dialog, clears the dim and returns to WAIT.
		launchDialog.Init((result) =>
			{
                if(result)
                {
                    StartCoroutine(launchDialog.Hide(0.3f));
                    dialogFadeSp.Fade(0f, 0.3f);
                    ChangeState(State.WAIT);
                }
                else
                {
                    StartCoroutine(launchDialog.Hide(0.3f));
                    dialogFadeSp.Fade(0f, 0.3f);
                    ChangeState(State.WAIT);
                }
				return;
			}, () =>
			{
				StartCoroutine(launchDialog.Hide(0.3f));
				dialogFadeSp.Fade(0f, 0.3f);
				ChangeState(State.WAIT);
			});
		launchDialog.SetDepth(120);

		//スタートボタン生成
		startButton = CommonNGUIButton.CreateObject(uiPanel.gameObject, false);
		startButton.SetSeType(SoundManager.SeType.SELECT);
		// The start button is the only way into SELECT_MODE.
		startButton.SetClickAction(() =>
			{
				ChangeState(State.SELECT_MODE);
            });
		startButton.transform.localPosition = new Vector3(0, -150, 0);
		startButton.transform.localScale = Vector3.one;
		startButton.SetLabel(CommonNGUIButton.ImageIndex.GAME_START);

		//アプリ紹介生成
		zensatraConfirmDialog = NGUIConfirmDialog.CreateObject(uiPanel.gameObject, false);
		zensatraConfirmDialog.Init();
		// Both buttons hide the dialog, clear the dim and return to WAIT; only the first also
		// opens an external page in the browser.
		zensatraConfirmDialog.SetType(NGUIConfirmDialog.ConfirmType.CONFIRM_BACK, () =>
			{
				StartCoroutine(zensatraConfirmDialog.Hide(0.3f));
				dialogFadeSp.Fade(0f, 0.3f);
				ChangeState(State.WAIT);
				Application.OpenURL("http://www.apps.example/sp/products.html");
			}, () =>
			{
				StartCoroutine(zensatraConfirmDialog.Hide(0.3f));
				dialogFadeSp.Fade(0f, 0.3f);
				ChangeState(State.WAIT);
			});
		zensatraConfirmDialog.SetMessage("★みどりアプリの紹介★\n\nブラウザを起動し、\nみどりのページへ遷移します。\nよろしいでしょうか？");
		zensatraConfirmDialog.SetDepth(120);

		//レンズフレアマネージャ生成
		lensflareManager = CommonLensFlareManager.CreateObject(true);
		lensflareManager.Init();

		//フレンド申請通知数
		int friendNotificationNum = FriendSaveData.instance.GetTitleNotificationNum();
		if(friendNotificationNum > 0)
		{
			Vector3 pos = dicBottomButton[TitleBottomButton.ButtonType.FRIEND].transform.localPosition;
			// Offsets the speech-bubble badge 58 right and 34 up from the friend button; the
			// number sits 6 units higher than the bubble.
			pos.x += 58f;
			pos.y += 34;

			UIAtlas bottomAtlas = HanafudaUtil.LoadResourceAtlas("UI");
			//吹き出し背景
			friendNotificationBgSp = CommonNGUISprite.CreateObject(uiPanelBottom.gameObject, true);
			friendNotificationBgSp.Init(bottomAtlas, "life_fukidasi");
			friendNotificationBgSp.transform.localPosition = pos;
			friendNotificationBgSp.SetColor(Constants.COLOR_CLEAR);
			friendNotificationBgSp.SetDepth(10);

			pos.y += 6;
			//数字生成
			friendNotificationNumSp = CommonNGUINumberSprite.CreateObject(uiPanelBottom.gameObject, true);
			// The count passes through Util.CapValue with a limit of 99 before it is drawn.
			friendNotificationNumSp.Init(Util.CapValue(friendNotificationNum, 99), UIWidget.Pivot.Center, bottomAtlas);
			friendNotificationNumSp.transform.localPosition = pos;
			friendNotificationNumSp.transform.localScale = Vector3.one * 0.6f;
			// The badge starts transparent and ShowTitleAnime fades it in with the other title UI.
			friendNotificationNumSp.SetColor(Constants.COLOR_CLEAR);
			friendNotificationNumSp.SetDepth(11);
		}

		//背景
		bgSp.sprite = GlobalData.instance.titleBgSp;

		//ショップダイアログ生成
		shopDialog = NGUIShopDialog.CreateObject(uiPanel.gameObject, true);
		// Buying stores the product code and goes to CONNECT_PURCHASE without clearing the dim,
		// because the purchase result appears in the message dialog over the same dim. Closing
		// clears the dim and returns to WAIT.
		shopDialog.Init((productCode) =>
			{
				targetProductCode = productCode;
				StartCoroutine(shopDialog.Hide(0.3f));
				ChangeState(State.CONNECT_PURCHASE);
			}, () =>
			{
				dialogFadeSp.Fade(0f, 0.3f);
				StartCoroutine(shopDialog.Hide(0.3f));
				ChangeState(State.WAIT);
			}, 0.8f);
		shopDialog.SetDepth(100);

		//NGアイコンダイアログ
		ngUserIconDialog = CommonNGUIUserIconNgDialog.CreateObject(uiPanel.gameObject);
		// Both buttons close the dialog and return to WAIT; the second also opens a help page in
		// the browser.
		ngUserIconDialog.Init(() =>
			{
				dialogFadeSp.Fade(0f, 0.3f);
				StartCoroutine(ngUserIconDialog.Hide(0.3f));
				ChangeState(State.WAIT);
			}, () =>
			{
				dialogFadeSp.Fade(0f, 0.3f);
				StartCoroutine(ngUserIconDialog.Hide(0.3f));
				ChangeState(State.WAIT);
				Application.OpenURL("http://app.help.example/help/99.html#99");
			});
		ngUserIconDialog.SetDepth(100);

		//メッセージダイアログ生成
		messageDialog = CommonNGUIDialog.CreateObject(uiPanel.gameObject, false);
		messageDialog.Init(true, 0.8f);
		messageDialog.SetSize(580, 400, false);
		messageDialog.SetDepth(100);

		//追加チケットボタン
		presentButton = CommonNGUIButton.CreateObject(uiPanel.gameObject, false);
		presentButton.SetLabel(string.Empty);
		presentButton.SetBgImage(CommonNGUIButton.BgIndex.BG_5);
		presentButton.SetBgSize(100, 100, false);
		presentButton.transform.localScale = Vector3.one * 0.8f;
		// Placed at the same height as the start button (-150), off to the right side.
		presentButton.transform.localPosition = new Vector3(230f, -150f, 0f);
		presentButton.SetSeType(SoundManager.SeType.SELECT);
		presentButton.SetClickAction(() =>
			{
				ChangeState(State.VIEW_AD_DIALOG);
			});

		//動画ダイアログ
		adMovieDialog = TitleAdMovieDialog.CreateObject(uiPanel.gameObject);
		adMovieDialog.Init(()=>
			{
				dialogFadeSp.Fade(0f, 0.3f);
				StartCoroutine(adMovieDialog.Hide(0.3f));
				ChangeState(State.WAIT);
			});
		adMovieDialog.SetDepth(100);

		//レビューダイアログ
		reviewDialog = TitleReviewDialog.CreateObject(uiPanel.gameObject);
		// On close, visibility of the extra-ticket button is worked out again with the same rule
		// as ShowTitleAnime, before returning to WAIT.
		reviewDialog.Init(()=>
			{
				dialogFadeSp.Fade(0f, 0.3f);
				StartCoroutine(reviewDialog.Hide(0.3f));

				if(ServerAdMovieData.instance.canFlg)
				{
					int saveTicketNum = UserData.instance.userTicketData.hasTicketNum;
					int saveMaxTicket = GlobalData.instance.serverConstantsData.ticketRecoveryMax;
					presentButton.gameObject.SetActive(saveTicketNum < saveMaxTicket);
				}
				ChangeState(State.WAIT);
			});
		reviewDialog.SetDepth(100);

		// Buttons stay locked until the first WAIT state enables them. This must come after
		// userInfoViewer is created, because SetClickActionEnable uses it without a null check.
		SetClickActionEnable(false);

		// The label shows version and user id only in development builds.
		if(Debug.isDebugBuild)
		{
			string dispText = string.Empty;
			dispText += "Ver" + NativeUtilLib.BundleVersion;
			dispText += "\nリリース環境";
			dispText += "\nUserId:" + UserData.instance.userInfo.userId;

			debugLabel = CommonNGUILabel.CreateObject(uiPanelOnNGUI.gameObject, true);
			debugLabel.SetParam(CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.TopLeft);
			debugLabel.SetParam(CommonNGUILabel.ParamType.POS, new Vector3(-310f, UIRoot.Height / 2 - 120));
			debugLabel.SetParam(CommonNGUILabel.ParamType.COLOR, Color.white);
			debugLabel.SetParam(CommonNGUILabel.ParamType.SIZE, 26);
			debugLabel.SetParam(CommonNGUILabel.ParamType.WIDTH, 600);
			debugLabel.SetParam(CommonNGUILabel.ParamType.HEIGHT, 80);
			debugLabel.SetParam(CommonNGUILabel.ParamType.TEXT, dispText);
			debugLabel.SetParam(CommonNGUILabel.ParamType.DEPTH, 100);
		}

		//扇の輪っかアニメ
		titleStopObj.SetActive(!firstFlg);

		//フェードが終わるまで待つ
		yield return StartCoroutine(Fade(0f, 0.5f));

		yield return StartCoroutine(ShowTitleAnime());

		//遷移先状態決め
		State nextState = State.WAIT;
		// Priority order is NG-icon notice first, then the review request, then WAIT. For example,
		// with reviewViewTiming 2 and one ticket held, the review is shown if the server has not
		// turned reviews off and the review flag is ON.
		bool ngIconFlg = (bool)UserData.instance.GetSaveParam(UserData.SaveType.NG_VIEW_FLG);
		if(ngIconFlg)
		{
			nextState = State.VIEW_NG_ICON;
		}
		else if(UserData.instance.userTicketData.hasTicketNum <= GlobalData.instance.serverConstantsData.reviewViewTiming &&
				!GlobalData.instance.serverConstantsData.reviewOffFlg &&
				FlagData.instance.CheckServerFlgReview() == Constants.FlagState.ON)
		{
			nextState = State.VIEW_REVIEW;
		}
		else
		{
			nextState = State.WAIT;
		}

		//エラーログがあれば送信
		if(MyBugReporterManager.instance.ExistErrorLog())
		{
			connectNextState = nextState;
			nextState = State.CONNECT_LOG;
		}

		//ステートを抜ける
		ChangeState(nextState);
	}

	/// <summary>
	/// The first visit waits 1.1 s for the intro animation. Later visits go straight to showing the
	/// title UI, the banner and the badge.
	/// </summary>
	private IEnumerator ShowTitleAnime()
	{
		if(firstFlg == true)
		{
			titleAnimeObj.SetActive(true);
			yield return new WaitForSeconds(1.1f);
			firstFlg = false;
		}

		//バナー広告作成
		Zensatra.Ad.AdManager.instance.CreateBanner(Zensatra.Ad.AdPlugin.Position.Top, true);

		startButton.gameObject.SetActive(true);
		userInfoViewer.gameObject.SetActive(true);
		zensatraLogoSp.SetActive(true);
		foreach(TitleBottomButton bottomButton in dicBottomButton.Values)
		{
			bottomButton.gameObject.SetActive(true);
		}

		if(friendNotificationBgSp != null)
		{
			friendNotificationBgSp.Fade(1f, 0.3f);
		}
		if(friendNotificationNumSp != null)
		{
			friendNotificationNumSp.Fade(1f, 0.3f);
		}

		StartCoroutine(userInfoViewer.StartLifeLightUp());

		// The extra-ticket button is shown only when ads are available and tickets are below the
		// recovery max.
		if(ServerAdMovieData.instance.canFlg)
		{
			int lifeNum = UserData.instance.userTicketData.hasTicketNum;
			int lifeMax = GlobalData.instance.serverConstantsData.ticketRecoveryMax;
			presentButton.gameObject.SetActive(lifeNum < lifeMax);
		}
	}

	//====================================================
	//レンズフレア
	//====================================================
	private IEnumerator StartLensFlare()
	{
		// Each pass moves the flare from left to right over 1.5 s and hides it when it finishes.
		// After 3.5 s it starts itself again by name, so the loop runs until StopLensFlare.
		CommonLensFlare lensflare = lensflareManager.GetLensFlare("default");
		lensflare.gameObject.SetActive(true);

		lensflare.transform.localPosition = new Vector3(-2.40f, 0.30f, 0f);
		MyTween tween = MyTween.Add(lensflare.gameObject, 1.5f, 0f, MyTween.Loop.ONCE);
		tween.Move(new Vector3(2.40f, 0.60f, 0f), null);
		lensflare.SetLightOff(0.5f, 0f, 1.0f, 0.5f);

		lensflare.onFinish += () =>
			{
				lensflare.gameObject.SetActive(false);
			};

		yield return new WaitForSeconds(3.5f);

		StartCoroutine("StartLensFlare");
	}

	private void StopLensFlare()
	{
		// StopCoroutine with a name stops the pending restart; the flare is then hidden at once in
		// case a pass was mid-way.
		StopCoroutine("StartLensFlare");
		CommonLensFlare lensflare = lensflareManager.GetLensFlare("default");
		lensflare.gameObject.SetActive(false);
	}

	//====================================================
	//対戦相手表示
	//====================================================
	private IEnumerator ShowSelectMode()
	{
		// The list order fixes the index handling below: 0 online lobby, 1 password lobby, 2
		// friend lobby, 3 app-launch dialog, 4 app-introduction confirm dialog.
		UIAtlas atlas = HanafudaUtil.LoadResourceAtlas("Title");

		List<CommonNGUISelectDialog.SelectData> selectDataList = new List<CommonNGUISelectDialog.SelectData>
		{
			new CommonNGUISelectDialog.SelectData("icon_modeserect_2", "全国のプレイヤーと対戦します", string.Empty),
			new CommonNGUISelectDialog.SelectData("icon_modeserect_3", "同じ合言葉を入力した\nプレイヤー限定で対戦します", string.Empty),
			new CommonNGUISelectDialog.SelectData("icon_modeserect_1", "友達登録済みの\nプレイヤー限定で対戦します", string.Empty),
			new CommonNGUISelectDialog.SelectData("icon_modeserect_0", "1人用の花札MIYABIを起動します", string.Empty),
			new CommonNGUISelectDialog.SelectData("icon_modeserect_5", "みどり定番アプリのご紹介", string.Empty),
		};
		selectViewer.SetSelectList(atlas, selectDataList, "text_modeselect", () =>
			{
				// The index is stored in GlobalData and passed back as the last argument, so
				// reopening the list preselects the last choice.
				GlobalData.instance.titleSelectModeIndex = selectViewer.GetIndex();
				if(GlobalData.instance.titleSelectModeIndex == 0)
				{
					StartCoroutine(HideSelectMode(State.TO_LOBBY));
				}
				else if(GlobalData.instance.titleSelectModeIndex == 1)
				{
					GlobalData.instance.gameMode = Constants.GameMode.PASSWORD;
					StartCoroutine(HideSelectMode(State.TO_FREND_LOBBY));
				}
				else if(GlobalData.instance.titleSelectModeIndex == 2)
				{
					GlobalData.instance.gameMode = Constants.GameMode.FRIEND;
					StartCoroutine(HideSelectMode(State.TO_FREND_LOBBY));
				}
				else if(GlobalData.instance.titleSelectModeIndex == 3)
				{
					// The launch dialog is filled in here, before TO_MIYABI shows it through
					// ToMiyabi.
					launchDialog.SetData("net.jp.zensatra.hanafuda", "net.jp.zensatra.hanafuda", "花札MIYABI", "花札の練習に「花札ＭＩＹＡＢＩ」は\nいかがでしょうか？\n\n「花札ＯＮＬＩＮＥ」と同じ極上の操作感、\n溢れる臨場感、圧倒的なクオリティ。\n日常の喧騒を忘れ、”MIYABI”な\n心地良さを存分に味わってください。");
					StartCoroutine(HideSelectMode(State.TO_MIYABI));
				}
				else if(GlobalData.instance.titleSelectModeIndex == 4)
				{
					StartCoroutine(HideSelectMode(State.TO_ZENSATRA));
				}
			}, () =>
			{
				// Cancel still records the highlighted index, then goes back to WAIT.
				GlobalData.instance.titleSelectModeIndex = selectViewer.GetIndex();
				StartCoroutine(HideSelectMode(State.WAIT));
			}, GlobalData.instance.titleSelectModeIndex);
		selectViewer.SetEffect("UIAdd", "icon_modeserect_bright1");
		yield return StartCoroutine(selectViewer.Show(true));
	}

	/// <summary>
	/// The state changes only after the list has finished hiding, so the next state's dialog or
	/// fade does not overlap it.
	/// </summary>
	private IEnumerator HideSelectMode(State nextState)
	{
		yield return StartCoroutine(selectViewer.Hide());
		ChangeState(nextState);
	}

	private IEnumerator HideSelectRound()
	{
		yield return StartCoroutine(selectViewer.Hide());
		yield return new WaitForSeconds(0.01f);
		ChangeState(State.WAIT);
	}

	//====================================================
	//対戦モード表示(友達)
	//====================================================
	private IEnumerator ShowSelectFriend()
	{
		// Closes the current list with a tween, swaps in the two-entry list, and reopens it. Hits
		// are disabled the whole time so a tap during the swap is ignored.
		float tweenTime = 0.2f;
		float otherTweenTime = 0.2f;
		selectViewer.SetHitEnable(false);
		yield return StartCoroutine(selectViewer.CloseCoroutine(tweenTime, otherTweenTime));

		//==========================================
		UIAtlas atlas = HanafudaUtil.LoadResourceAtlas("Title");

		List<string> spNameList = new List<string>
		{
			"icon_modeserect_3",
			"icon_modeserect_4",
		};
		selectViewer.SetSelectList(atlas, spNameList, "text_modeselect", () =>
			{
				GlobalData.instance.titleSelectFriendModeIndex = selectViewer.GetIndex();
				// Index 0 selects password play; any other index selects friend play. Both go to
				// the friend lobby scene.
				if(GlobalData.instance.titleSelectFriendModeIndex == 0)
				{
					GlobalData.instance.gameMode = Constants.GameMode.PASSWORD;
				}
				else
				{
					GlobalData.instance.gameMode = Constants.GameMode.FRIEND;
				}
				StartCoroutine(selectViewer.Hide());
				ChangeState(State.TO_FREND_LOBBY);
			}, () =>
			{
				GlobalData.instance.titleSelectFriendModeIndex = selectViewer.GetIndex();
				StartCoroutine(HideSelectRound());
			}, GlobalData.instance.titleSelectFriendModeIndex);
		selectViewer.SetEffect("UIAdd", "icon_modeserect_bright2");
		yield return StartCoroutine(selectViewer.OpenCoroutine(tweenTime, otherTweenTime));
		selectViewer.SetHitEnable(true);
	}

	private IEnumerator HideSelectFriend()
	{
		yield return StartCoroutine(selectViewer.Hide());
		yield return new WaitForSeconds(0.01f);
		ChangeState(State.WAIT);
	}

	//====================================================
	//ゲーム遷移
	//====================================================
	private IEnumerator ToGame()
	{
		//プレイヤープロパティ登録
		//ハッシュ設定
		ExitGames.Client.Photon.Hashtable customPlayerProperties = GamePlayerData.CreateCustomPlayerProperties();
		// Player properties are set before the fade so they are in place when the Game scene
		// loads.
		PhotonNetwork.player.SetCustomProperties(customPlayerProperties);

		SoundManager.instance.StopBgm(0.3f);

		yield return StartCoroutine(Fade(1f, 0.5f));

		// Cleared before the level loads so the static Fade helper no longer drives this scene's
		// overlay; it yields at once until a new one is assigned.
		nguiFade = null;

		TransitonController.LoadLevel("Game", false);
	}

	private IEnumerator ToLobby()
	{
		// Only the public lobby sets the mode here; the friend lobby uses the mode that the
		// selection callback already stored.
		GlobalData.instance.gameMode = Constants.GameMode.ONLINE;

		SoundManager.instance.StopBgm(0.3f);

		yield return StartCoroutine(Fade(1f, 0.5f));

		nguiFade = null;

		TransitonController.LoadLevel("Lobby", false);
	}

	private IEnumerator ToFriendLobby()
	{
		SoundManager.instance.StopBgm(0.3f);

		yield return StartCoroutine(Fade(1f, 0.5f));

		nguiFade = null;

		TransitonController.LoadLevel("FriendLobby", false);
	}

	private IEnumerator ToFriend()
	{
		SoundManager.instance.StopBgm(0.3f);

		yield return StartCoroutine(Fade(1f, 0.5f));

		nguiFade = null;

		TransitonController.LoadLevel("Friend", false);
	}

	private IEnumerator ToRecord()
	{
		SoundManager.instance.StopBgm(0.3f);

		yield return StartCoroutine(Fade(1f, 0.5f));

		nguiFade = null;

		TransitonController.LoadLevel("Record", false);
	}

	private IEnumerator ToOption()
	{
		SoundManager.instance.StopBgm(0.3f);

		yield return StartCoroutine(Fade(1f, 0.5f));

		nguiFade = null;

		TransitonController.LoadLevel("Option", false);
	}

	private IEnumerator ToRanking()
	{
		SoundManager.instance.StopBgm(0.3f);

		yield return StartCoroutine(Fade(1f, 0.5f));

		nguiFade = null;

		TransitonController.LoadLevel("Ranking", false);
	}

	//==================================================
	private IEnumerator ToMiyabi()
	{
		// Only dims and shows the dialog; its own callbacks leave this state.
		dialogFadeSp.Fade(0.75f, 0.3f);
		yield return StartCoroutine(launchDialog.Show(0.3f));
	}

	private IEnumerator ToZensatra()
	{
		dialogFadeSp.Fade(0.75f, 0.3f);
		yield return StartCoroutine(zensatraConfirmDialog.Show(0.3f));
	}

	//==================================================
	//ショップ表示
	//==================================================
	private IEnumerator ViewShop()
	{
		dialogFadeSp.Fade(0.75f, 0.3f);
		yield return StartCoroutine(shopDialog.Show(0.3f));
	}

	//==================================================
	//追加チケットダイアログ切替
	//==================================================
	private IEnumerator ViewAdMovieDialog()
	{
		dialogFadeSp.Fade(0.75f, 0.3f);
		yield return StartCoroutine(adMovieDialog.Show(0.3f));
	}

	private IEnumerator ViewReviewDialog()
	{
		dialogFadeSp.Fade(0.75f, 0.3f);
		yield return StartCoroutine(reviewDialog.Show(0.3f));
	}

	private IEnumerator ViewNgIconDialog()
	{
		// The flag is cleared before the dialog is shown, so the notice appears once per set flag.
		UserData.instance.SetSaveParam(UserData.SaveType.NG_VIEW_FLG, false, true);
		dialogFadeSp.Fade(0.75f, 0.3f);
		yield return StartCoroutine(ngUserIconDialog.Show(0.3f));
	}

	//==================================================
	//通信
	//==================================================
	private IEnumerator ConnectSetUserName()
	{
		// Locks buttons, dims the screen and shows the connect dialog, then polls every 0.1 s
		// until the request completes.
		SetClickActionEnable(false);

		dialogFadeSp.Fade(0.75f, 0.3f);
		yield return StartCoroutine(connectDialog.Show(0.5f));

		connector.Init(ConnectObject.ConnectType.CHANGE_NAME);
		connector.SetTypeFormData("username", userName);
		connector.Connect(3);
		while(!connector.isDone)
		{
			yield return new WaitForSeconds(0.1f);
		}

		yield return StartCoroutine(connectDialog.Hide(0.5f));

		if(connector.errorFlg)
		{
			// Force-update, maintenance and ban codes go to their error states and end here.
			// Name-related codes and any other failure set a message and fall through to the
			// message path.
			switch(connector.responseCode)
			{
			case ConnectObject.ResponseCode.ERROR_FORCE_UPDATE:
				ChangeState(State.CONNECT_ERROR_VERSION_UP);
				yield break;
			case ConnectObject.ResponseCode.ERROR_MAINTENANCE:
				ChangeState(State.CONNECT_ERROR_MAINTENANCE);
				yield break;
			case ConnectObject.ResponseCode.ERROR_BAN_ACCOUNT_COMMON:
			case ConnectObject.ResponseCode.ERROR_BAN_ACCOUNT_ICON:
			case ConnectObject.ResponseCode.ERROR_BAN_ACCOUNT_NAME:
				ChangeState(State.CONNECT_ERROR_BAN);
				yield break;
			case ConnectObject.ResponseCode.ERROR_NAME_NG:
				message = "[ffff00]" + userName + "[ffffff]\nにNGワードが含まれているため\n設定出来ませんでした。\n別の名前を入力してください。";
				break;
			case ConnectObject.ResponseCode.ERROR_NAME_EMPTY:
				message = "名前を入力してください。";
				break;
			case ConnectObject.ResponseCode.ERROR_NAME_OVER:
				message = "入力した名前が文字数オーバーだったため\n設定出来ませんでした。\n別の名前を入力してください。";
				break;
			default:
				message = "通信エラーが発生しました。";
				break;
			}

			//名前を戻す
			userInfoViewer.SetName(UserData.instance.userInfo.userName);

			msgNextState = State.WAIT;
			ChangeState(State.VIEW_MESSAGE);
		}
		else
		{
			//自分のデータ更新
			UserData.instance.userInfo.userName = userName;

			dialogFadeSp.Fade(0f, 0.3f);
			ChangeState(State.WAIT);
		}
	}

	private IEnumerator ConnectPurchase()
	{
		// With an empty or unknown product code, the dim is cleared and no purchase is sent.
		if(string.IsNullOrEmpty(targetProductCode) || !GlobalData.instance.dicServerShopData.ContainsKey(targetProductCode))
		{
			dialogFadeSp.Fade(0f, 0.3f);
			ChangeState(State.WAIT);
			yield break;
		}

		ServerShopData shopData = GlobalData.instance.dicServerShopData[targetProductCode];
		InAppPurchaseManager.instance.ConnectPurchase(shopData);
		// Polls every frame while the purchase manager reports it is connecting.
		while(InAppPurchaseManager.instance.connecting)
		{
			yield return null;
		}

		// Success and failure both go to VIEW_MESSAGE and then WAIT; the only difference is which
		// message the purchase manager supplies.
		if(!InAppPurchaseManager.instance.errorFlg)
		{
			message = InAppPurchaseManager.instance.successMsg;
			msgNextState = State.WAIT;
			ChangeState(State.VIEW_MESSAGE);
		}
		else
		{
			message = InAppPurchaseManager.instance.errorMsg;
			msgNextState = State.WAIT;
			ChangeState(State.VIEW_MESSAGE);
		}
	}

	/// <summary>
	/// Uploads the stored error log with device and OS details and waits every frame for
	/// completion. The log is cleared whether or not the upload failed, and then connectNextState
	/// is entered.
	/// </summary>
	private IEnumerator ConnectSendLog()
	{
		SetClickActionEnable(false);

		dialogFadeSp.Fade(0.75f, 0.3f);
		yield return StartCoroutine(connectDialog.Show(0.5f));

		connector.Init(ConnectObject.ConnectType.SEND_ERROR_LOG);
		connector.SetTypeFormData("appid", NativeUtilLib.GetUniqueId());
		connector.SetTypeFormData("appver", 3);
		connector.SetTypeFormData("os", 1);
		connector.SetTypeFormData("osver", SystemInfo.operatingSystem);
		connector.SetTypeFormData("device", SystemInfo.deviceModel);
		connector.SetTypeFormData("error", MyBugReporterManager.instance.GetLog());
		connector.Connect(3);

		while(!connector.isDone)
		{
			yield return null;
		}

		yield return StartCoroutine(connectDialog.Hide(0.5f));

		//ログを送ったらクリア
		MyBugReporterManager.instance.ClearLog();

		if(connector.errorFlg && Debug.isDebugBuild)
		{
			Debug.Log("ConnectSendLog error responseCode:" + connector.responseCode);
		}

		dialogFadeSp.Fade(0f, 0.3f);
		ChangeState(connectNextState);
	}

	//==================================================
	//アイコン・名前設定
	//==================================================
	private void StartSetUserIcon()
	{
		StopLensFlare();
		dialogFadeSp.Fade(0.75f, 0.3f);
		SetClickActionEnable(false);
	}

	private void EndSetUserIcon()
	{
		// Restarted by name to match StopLensFlare, and buttons unlock because the state is still
		// WAIT.
		StartCoroutine("StartLensFlare");
		dialogFadeSp.Fade(0f, 0.3f);
		SetClickActionEnable(true);
	}

	//==================================================
	//メッセージダイアログ
	//==================================================
	private IEnumerator ShowMessage()
	{
		// The dialog's close callback starts HideMessage; the dim set by the earlier state stays
		// on until then.
		yield return StartCoroutine(messageDialog.ShowCoroutine(0.3f, message, () =>
			{
				StartCoroutine(HideMessage());
			}));
    }

	private IEnumerator HideMessage()
	{
		// The dim is cleared and msgNextState entered only after the hide tween ends.
		yield return StartCoroutine(messageDialog.HideCoroutine(0.3f, () =>
			{
				dialogFadeSp.Fade(0f, 0.3f);
				ChangeState(msgNextState);
			}));
	}

	//==================================================
	//シーン遷移ボタンが押されたとき
	//==================================================
	private void OnButtomButtonClick(TitleBottomButton.ButtonType type)
	{
		// Shop opens a dialog inside this scene; the other types leave for another scene. Any
		// unlisted type is ignored.
		switch(type)
		{
		case TitleBottomButton.ButtonType.SHOP:
			ChangeState(State.VIEW_SHOP);
			break;
		case TitleBottomButton.ButtonType.FRIEND:
			ChangeState(State.TO_FRIEND);
			break;
		case TitleBottomButton.ButtonType.RECORD:
			ChangeState(State.TO_RECORD);
			break;
		case TitleBottomButton.ButtonType.OPTION:
			ChangeState(State.TO_OPTION);
			break;
		case TitleBottomButton.ButtonType.RANKING:
			ChangeState(State.TO_RANKING);
			break;
		default:
			return;
		}
	}

	//==================================================
	//ボタン入力制御
	//==================================================
	private void SetClickActionEnable(bool enable)
	{
		// startButton, dicBottomButton and presentButton are null-checked. userInfoViewer is not,
		// so this must run only after InitCorutine has created it.
		if(startButton != null)
		{
			startButton.SetClickActionEnable(enable);
		}
		if(dicBottomButton != null)
		{
			foreach(TitleBottomButton bottomButton in dicBottomButton.Values)
			{
				bottomButton.SetClickActionEnable(enable);
			}
		}
		if(presentButton != null)
		{
			presentButton.SetClickActionEnable(enable);
		}
		userInfoViewer.SetClickActionEnable(enable);
	}

	//==================================================
	//ステート
	//==================================================
	private enum State
	{
		/// <summary>
		/// Numbered from 0 in declaration order; StartState and EndState switch on these names, not
		/// on their numbers.
		/// </summary>
		INIT = 0,
		WAIT,
		SELECT_MODE,
		SELECT_FRINED_MODE,
		TO_OFFLINE,
		TO_LOBBY,
		TO_FREND_LOBBY,
		TO_FRIEND,
		TO_RECORD,
		TO_OPTION,
		TO_RANKING,
		TO_MIYABI,
		TO_ZENSATRA,

		VIEW_SHOP,
		VIEW_AD_DIALOG,
		VIEW_REVIEW,
		VIEW_NG_ICON,
		CONNECT_SET_NAME,
		CONNECT_PURCHASE,
		CONNECT_LOG,
		CONNECT_ERROR_VERSION_UP,
		CONNECT_ERROR_MAINTENANCE,
		CONNECT_ERROR_BAN,

		VIEW_MESSAGE,
	}

	//====================================================
	//疑似ライブラリ
	//====================================================
	public static IEnumerator Fade(float alpha, float time)
	{
		// Static so any coroutine can fade the shared overlay. It starts the fade and then waits
		// the same time, so callers that yield on it resume once the fade is done.
		if(nguiFade == null)yield break;

		nguiFade.Fade(alpha, time);
		yield return new WaitForSeconds(time);
	}
}
