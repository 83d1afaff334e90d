/*
 * Runs the option screen as a state machine. Awake registers the instance in a static listener
 * list and enters INIT, whose coroutine builds the fade sprites, dialogs, scroll list, header,
 * footer and back button, fades in and moves to WAIT. Every state change goes through ChangeState,
 * which runs EndState for the old state and StartState for the new one, and most dialog and
 * connection coroutines return to WAIT when they finish. Other option-screen code reaches the live
 * instance through the static methods at the end, which forward to each registered listener.
 * Update forces the common error state whenever the bug reporter holds an error log.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// オプション画面のベースになるクラス
/// </summary>
public class OptionController : MonoBehaviour, OptionEventListner.EventListner
{
	/////////////////////////////////////
	// 定数
	/////////////////////////////////////
	//ダイアログの深度
	public const int DIALOG_FADE_DEPTH = 100;
	/// <summary>
	/// Dialogs share depth 101 so they draw just above the dialog fade sprite at DIALOG_FADE_DEPTH
	/// 100.
	/// </summary>
	public const int CONNECT_DIALOG_DEPTH = 101;
	public const int HELP_DIALOG_DEPTH = 101;
	public const int ICON_DIALOG_DEPTH = 101;
	public const int MSG_DIALOG_DEPTH = 101;
	public const int INHERIT_DIALOG_DEPTH = 101;
	// ステートの設定
	public enum State
	{
		INIT,
		WAIT,
		TO_BACK,
		SHOW_HELP_DIALOG,
		SHOW_MSG_DIALOG,
		SHOW_INHERIT_DIALOG,
		CONNECTING,
		/// <summary>
		/// Update enters ERROR_COMMON from the bug reporter, and CheckConnectResponseError enters
		/// the ERROR_CONNECT states after a failed request.
		/// </summary>
		ERROR_COMMON,
		ERROR_CONNECT_VERSION_UP,
		ERROR_CONNECT_MAINTENANCE,
		ERROR_CONNECT_BAN,
		ERROR_CONNECT_COMMON
	};
	// ダイアログのアニメーション時間
	private const float DIALOG_ANIME_TIME = 0.3f;
	/// <summary>
	/// Scroll view hosting the option list; InitCorutine uses the size of its UIPanel for the
	/// scroll bar's length and position.
	/// </summary>
	[SerializeField]
	private UIScrollView uiScrollView;
	[SerializeField]
		private UIPanel uiPanelBottom = null;
	[SerializeField]
		private UIPanel uiPanelTop = null;
	[SerializeField]
		private UIPanel uiPanel = null;
	/// <summary>
	/// Overlay panel that holds the screen fade, the update and ban dialogs, and the message dialog
	/// when it shows the common error.
	/// </summary>
	[SerializeField]
		private UIPanel uiPanelOnNGUI = null;
	[SerializeField]
		private SpriteRenderer bgSp = null;
	///////////////////////////
	// メンバ変数
	///////////////////////////
	//内部ステート
	private State state = State.INIT;
	//スクロールビュー
	private OptionListScrollViewer scrollViewer;
	//コネクター
	private ConnectObject connector;
	//コネクション終了時のアクション
	private Action onConnectFinish;
	//NGUIスプライト
	//ダイアログにかっこいいフェードをかける用のスプライト
	private CommonNGUISprite dialogFadeSp;
	//NGUIのダイアログ
	//接続ダイアログ
	private NGUIConnectDialog connectDialog;
	//ヘルプダイアログ
	private NGUIHelpDialog helpDialog;
	//メッセージダイアログ
	private CommonNGUIDialog msgDialog;
	// 引継ぎダイアログ
	private NGUIInheritSelectDialog inheritSelectDialog;
	private NGUIInheritCodeDialog inheritCodeDialog;
	private NGUIInheritInputDialog inheritInputDialog;
	// UIヘッダー
	private	UIHeader uiHeader;
	// UIフッター
	private UIFooter uiFooter;
	// スクロールバー
	private CommonNGUIVarticalScrollBar scrollbar;
	// 戻るボタン
	private CommonNGUIButton buttonBack;

	//NGUIフェード
	private static NGUIFadeObject nguiFade = null;

	// イベントリスナーのリスト
	private static List<OptionEventListner.EventListner> eventListnerList = new List<OptionEventListner.EventListner>();

	/// <summary>
	/// 起動処理.
	/// </summary>
	void Awake()
	{
		//リストをクリアして自クラスをリストに追加
		eventListnerList.Clear();
		// The static list is cleared first, so only the most recently woken controller receives
		// the static broadcasts below.
		eventListnerList.Add(this);

		//初期化処理を行う
		ChangeState(State.INIT);
	}

	/// <summary>
	/// 更新処理.
	/// </summary>
	void Update()
	{
		// エラー処理
		switch (state)
		{
			// ERROR_COMMON skips the check, because an error log that stays present would
			// otherwise re-enter the error state every frame and restart its dialog.
			case State.ERROR_COMMON:
				break;
			default:
				// リポータにエラーがあったら強制でエラーページへ
				if (MyBugReporterManager.instance.ExistErrorLog())
				{
					ChangeState(State.ERROR_COMMON);
					return;
				}
				break;
		}
	}
	
	/// <summary>
	///　指定ステートへの変更
	/// </summary>
	/// <param name="nextState">遷移先のステート</param>
	void ChangeState(State nextState)
	{
		//ステートの終了
		EndState(nextState);

		// EndState must run while state still holds the old value and StartState reads the new
		// one, so the assignment sits between them. StartState may call ChangeState again, as
		// ERROR_CONNECT_COMMON does through ShowMessageDialog.
		State prevState = state;

		//ステートの変更
		state = nextState;

		//ステートの開始
		StartState(prevState);
	}

	/// <summary>
	/// ステートの終了
	/// </summary>
	/// <param name="nextState">遷移先のステート</param>
	private void EndState(State nextState)
	{
		//今までのステートの終了処理を行う
		switch (state)
		{
			case State.INIT:
				break;
			case State.WAIT:
				// Leaving WAIT blocks the back button and the list, so no second action can start
				// while a dialog or a connection runs.
				SetClickActionEnable(false);
				break;
			case State.TO_BACK:
				//戻る処理中は何もしない
				break;
			case State.SHOW_HELP_DIALOG:
				break;
			case State.SHOW_MSG_DIALOG:
				break;
			case State.CONNECTING:
				break;
		}
	}

	/// <summary>
	/// ステートの開始
	/// </summary>
	/// <param name="prevState">遷移元のステート</param>
	private void StartState(State prevState)
	{
		//入ったステートごとの初期化を行う
		switch (state)
		{
			case State.INIT:
				StartCoroutine(InitCorutine());
				break;
			case State.WAIT:
				SetClickActionEnable(true);
				break;
			case State.TO_BACK:
				StartCoroutine(ToBack());
				break;
			case State.SHOW_HELP_DIALOG:
				StartCoroutine(ShowHelp());
				break;
			case State.SHOW_MSG_DIALOG:
				StartCoroutine(ShowMessage());
				break;
			case State.SHOW_INHERIT_DIALOG:
				StartCoroutine(ShowInheritDialog());
				break;
				
			case State.CONNECTING:
				StartCoroutine(StartConnect());
				break;
			case State.ERROR_COMMON:
				StartCoroutine(StartErrorCommon());
				break;
			case State.ERROR_CONNECT_VERSION_UP:
				// Update and ban dialogs go on the overlay panel and the maintenance dialog on the
				// main panel; each one is created fresh on entry at the fade depth.
				var updateDialog = CommonNGUIUpdateDialog.CreateObject(uiPanelOnNGUI.gameObject);
				updateDialog.Init();
				updateDialog.SetDepth(DIALOG_FADE_DEPTH);
				StartCoroutine(updateDialog.Show(DIALOG_ANIME_TIME));
				break;
			
			case State.ERROR_CONNECT_MAINTENANCE:
				var dialog = CommonNGUIMaintenanceDialog.CreateObject(uiPanel.gameObject);
				dialog.Init(MaintenanceData.instance.type);
				dialog.SetDepth(DIALOG_FADE_DEPTH);
				StartCoroutine(dialog.Show(DIALOG_ANIME_TIME));
				break;
			
			case State.ERROR_CONNECT_BAN:
				// BAN
				var banDialog = NGUIBanDialog.CreateObject(uiPanelOnNGUI.gameObject, true);
				banDialog.Init();
				banDialog.SetDepth(DIALOG_FADE_DEPTH);
				StartCoroutine(banDialog.Show(DIALOG_ANIME_TIME));
				break;
			case State.ERROR_CONNECT_COMMON:
				// Reuses the message dialog path, so this state is left at once for
				// SHOW_MSG_DIALOG.
				ShowMessageDialog("エラーが発生しました。");
				break;
		}
	}
	
	/// <summary>
	/// 初期化処理のコルーチン
	/// </summary>
	private IEnumerator InitCorutine()
	{
		//////////////////////////////////////////////////
		//NGUIの初期化
		//////////////////////////////////////////////////

		//フェードスプライト
		nguiFade = NGUIFadeObject.CreateObject(uiPanelOnNGUI.gameObject, true);
		// The screen fade starts opaque at depth 1000, above every dialog, and the fade-in at the
		// end of this coroutine reveals the screen.
		nguiFade.SetAlpha(1.0f);
		nguiFade.SetDepth(1000);

		//ダイアログフェードスプライト
		dialogFadeSp = CommonNGUISprite.CreateObject(uiPanel.gameObject, true);
		dialogFadeSp.Init("UI", "fade");
		dialogFadeSp.SetSpriteType(UISprite.Type.Sliced);
		// The backdrop covers the whole UI root and starts transparent; dialogs fade it up to 0.75
		// alpha behind themselves.
		dialogFadeSp.SetImageSize(UIRoot.Width, UIRoot.Height);
		dialogFadeSp.SetColor(Color.clear);
		dialogFadeSp.SetDepth(DIALOG_FADE_DEPTH);
		SoundManager.instance.PlayBgm(SoundManager.BgmType.OTHER, 0.75f);

		// 接続ダイアログ
		connectDialog = NGUIConnectDialog.CreateObject(uiPanel.gameObject);
		connectDialog.Init();
		// 最前面へ
		connectDialog.SetDepth(CONNECT_DIALOG_DEPTH);

		// アイテムリスト
		scrollViewer = OptionListScrollViewer.CreateObject(uiScrollView.gameObject);
		scrollViewer.Init(uiScrollView);
		
		// スクロールバー
		scrollbar = CommonNGUIVarticalScrollBar.CreateObject(uiPanel.gameObject);
		var scrollViewPanel = uiScrollView.GetComponent<UIPanel>();
		// The bar is 10 units shorter than the scroll panel, rounded up, and sits 10 units inside
		// its right edge; a panel 600 high and 640 wide gives length 590 at x 310.
		scrollbar.SetVarticalSize(Mathf.CeilToInt(scrollViewPanel.height - 10));
		scrollbar.transform.localPosition = new Vector3(scrollViewPanel.width / 2 - 10, 15, 0);
		uiScrollView.verticalScrollBar = scrollbar.GetUIScrollBar();
			

		// ヘルプダイアログ
		helpDialog = NGUIHelpDialog.CreateObject(uiPanel.gameObject);
		helpDialog.transform.localPosition = Vector3.down * 27;
		helpDialog.Init(() => {
			StartCoroutine(HideHelp());
		});
		helpDialog.SetDepth(HELP_DIALOG_DEPTH);


		// メッセージダイアログ
		msgDialog = CommonNGUIDialog.CreateObject(uiPanel.gameObject);
		msgDialog.Init();
		msgDialog.SetDepth(MSG_DIALOG_DEPTH);
		msgDialog.SetClickAction(() => {
			StartCoroutine(HideMessage());
		});


		// 引継ぎダイアログ
		inheritSelectDialog = NGUIInheritSelectDialog.CreateObject(uiPanel.gameObject);
		// Web版へ遷移
		inheritSelectDialog.Init(() => {	// オペレータ更新ページ
			Application.OpenURL("http://app.hanafuda-game.example/help/98.html");
			// Branches that leave the inherit flow clear the backdrop and return to WAIT, while
			// the code and input branches keep it up for the next dialog.
			dialogFadeSp.Fade(0.0f, 0f, DIALOG_ANIME_TIME);
			StartCoroutine(inheritSelectDialog.Hide(DIALOG_ANIME_TIME));
			ChangeState(State.WAIT);
		},() => {	// 引継ぎコード入力
			StartCoroutine(inheritSelectDialog.Hide(DIALOG_ANIME_TIME));
			StartCoroutine(inheritCodeDialog.Show(DIALOG_ANIME_TIME));
		},() => {	// コード出力
			StartCoroutine(inheritSelectDialog.Hide(DIALOG_ANIME_TIME));
			StartCoroutine(inheritInputDialog.Show(DIALOG_ANIME_TIME));
		},() => {	// 閉じる
			dialogFadeSp.Fade(0.0f, 0f, DIALOG_ANIME_TIME);
			StartCoroutine(inheritSelectDialog.Hide(DIALOG_ANIME_TIME));
			ChangeState(State.WAIT);
		});
		inheritSelectDialog.SetDepth(INHERIT_DIALOG_DEPTH);
		


		inheritCodeDialog = NGUIInheritCodeDialog.CreateObject(uiPanel.gameObject);
		inheritCodeDialog.Init(() => {	// 閉じるボタン
			dialogFadeSp.Fade(0.0f, 0f, DIALOG_ANIME_TIME);
			StartCoroutine(inheritCodeDialog.Hide(DIALOG_ANIME_TIME));
			ChangeState(State.WAIT);
		}, () => {	// メールを送るボタン
			// Sends the stored inherit code through Util.MailTo, then closes the dialog the same
			// way as the close button.
			Util.MailTo(string.Empty, "花札Online お客様コード", "お客様コードは「" + UserData.instance.inheritCode + "」です。\n大切に保管し、第三者へ教えたり\n公開したりしないでください。");
			dialogFadeSp.Fade(0.0f, 0f, DIALOG_ANIME_TIME);
			StartCoroutine(inheritCodeDialog.Hide(DIALOG_ANIME_TIME));
			ChangeState(State.WAIT);
		});
		// The code shown is read from UserData once, when the screen is built.
		inheritCodeDialog.SetCode(UserData.instance.inheritCode);
		// 描画順を最前面へ
		inheritCodeDialog.SetDepth(INHERIT_DIALOG_DEPTH);
		

		inheritInputDialog = NGUIInheritInputDialog.CreateObject(uiPanel.gameObject);
		inheritInputDialog.Init((string inheritCode) => {	// 引継ぎボタン
			StartCoroutine(inheritInputDialog.Hide(DIALOG_ANIME_TIME));
			// The state does not change here, so the screen stays in SHOW_INHERIT_DIALOG until
			// StartConnectInherit shows its result or an error changes the state.
			StartCoroutine(StartConnectInherit(inheritCode));
		}, () => {	// 戻るボタン
			dialogFadeSp.Fade(0.0f, 0f, DIALOG_ANIME_TIME);
			StartCoroutine(inheritInputDialog.Hide(DIALOG_ANIME_TIME));
			ChangeState(State.WAIT);
		});
		inheritInputDialog.SetDepth(INHERIT_DIALOG_DEPTH);

		//////////////////////////////////////////////////
		//その他NGUIの初期化
		//////////////////////////////////////////////////

		// UIヘッダー
		uiHeader = UIHeader.CreateObject(uiPanelTop.gameObject);
		uiHeader.Init(UIHeader.CaptionType.OPTION);

		// UIフッター
		uiFooter = UIFooter.CreateObject(uiPanelBottom.gameObject);
		uiFooter.Init();
		uiFooter.viewList = new List<string>{
			"「？」アイコンをタップするとヘルプが表示されます。",
			"アイコン画像や名前をタップすると変更することが出来ます。",
		};
		
		// ボタン
		// 戻るボタン
		buttonBack = CommonNGUIButton.CreateObject(uiPanelBottom.gameObject);
		buttonBack.SetClickAction(() =>
		{
			ChangeState(State.TO_BACK);
		});
		buttonBack.SetSeType(SoundManager.SeType.CANCEL);
		buttonBack.transform.localScale = Vector3.one * 1f;
		buttonBack.transform.localPosition = new Vector3(0, 110, 0);
		buttonBack.SetLabel(CommonNGUIButton.ImageIndex.MODORU);

		// 背景
		bgSp.sprite = GlobalData.instance.titleBgSp;

		// ボタンのクリック禁止
		SetClickActionEnable(false);
		//フェードイン
		yield return StartCoroutine(Fade(0f, 0.5f));
		ChangeState(State.WAIT);
	}

	/// <summary>
	/// Toggles hit detection on the back button and the option list. scrollViewer has no null
	/// check, so this must not run before InitCorutine creates it.
	/// </summary>
	private void SetClickActionEnable(bool enable)
	{
		if(buttonBack != null)
		{
			buttonBack.SetClickActionEnable(enable);
		}
		scrollViewer.SetHitEnable(enable);
	}
	
	/// <summary>
	/// 戻る処理のコルーチン
	/// </summary>
	private IEnumerator ToBack(string prevScene = "")
	{
		// An empty prevScene falls back to the scene recorded by TransitonController; the error
		// path passes Title explicitly.
		SoundManager.instance.StopBgm(0.3f);
		yield return StartCoroutine(TitleController.Fade(1f, 0.5f));
		// Clearing nguiFade makes later Fade calls end at once instead of driving this screen's
		// fade object.
		nguiFade = null;
		if(string.IsNullOrEmpty(prevScene))
		{
			prevScene = TransitonController.prevScene;
		}
		TransitonController.LoadLevel(prevScene, false, 0f);
	}
	
	/// <summary>
	/// ヘルプを表示する
	/// </summary>
	/// <returns>The action.</returns>
	private IEnumerator ShowHelp () 
	{
		////////////////////////////////////////
		// ダイアログの設定
		////////////////////////////////////////

		// ヘルプダイアログの表示
		dialogFadeSp.Fade(0f, 0.75f, DIALOG_ANIME_TIME);
		// The backdrop fades from 0 to 0.75 behind the dialog, and the dialog's buttons are
		// enabled only after the wait.
		helpDialog.Show(DIALOG_ANIME_TIME);

		// 待ち
		yield return DIALOG_ANIME_TIME;
		// ボタンのヒットを許可
		helpDialog.SetClickActionEnable(true);
	}
	
	/// <summary>
	/// ヘルプを非表示する
	/// </summary>
	/// <returns>The action.</returns>
	private IEnumerator HideHelp ()
	{
		////////////////////////////////////////
		// ダイアログの設定
		////////////////////////////////////////

		// ボタンのヒットを禁止
		helpDialog.SetClickActionEnable(false);

		// ヘルプダイアログの非表示
		dialogFadeSp.Fade(0f, DIALOG_ANIME_TIME);
		// The buttons were blocked first, so a second close cannot start while the hide animation
		// plays.
		helpDialog.Hide(DIALOG_ANIME_TIME);

		// 待ち
		yield return DIALOG_ANIME_TIME;

		// ヒットを有効に
		ChangeState(State.WAIT);
	}
	
	/// <summary>
	/// メッセージを表示する
	/// </summary>
	/// <returns>The action.</returns>
	private IEnumerator ShowMessage () 
	{
		////////////////////////////////////////
		// ダイアログの設定
		////////////////////////////////////////

		// メッセージダイアログの表示
		dialogFadeSp.Fade(0.75f, DIALOG_ANIME_TIME);
		msgDialog.Show(DIALOG_ANIME_TIME);
		// The click action is set again on every show because StartConnectInherit replaces it with
		// one that quits the app.
		msgDialog.SetClickAction(() =>
		{
			StartCoroutine(HideMessage());
		});

		// 待ち
		yield return new WaitForSeconds(DIALOG_ANIME_TIME);
		// ボタンのヒットを許可
		msgDialog.SetClickActionEnable(true);
	}
	
	/// <summary>
	/// メッセージを非表示する
	/// </summary>
	/// <returns>The action.</returns>
	private IEnumerator HideMessage ()
	{
		////////////////////////////////////////
		// ダイアログの設定
		////////////////////////////////////////

		// ボタンのヒットを禁止
		msgDialog.SetClickActionEnable(false);

		// メッセージダイアログの非表示
		msgDialog.Hide(DIALOG_ANIME_TIME);

		// ダイアログフェードの非表示
		dialogFadeSp.Fade(0f, DIALOG_ANIME_TIME);

		// 待ち
		yield return new WaitForSeconds(DIALOG_ANIME_TIME);

		// ヒットを有効に
		ChangeState(State.WAIT);
	}

	/// <summary>
	/// 引継ぎダイアログを表示する
	/// </summary>
	private IEnumerator ShowInheritDialog()
	{
		dialogFadeSp.Fade(0.75f, DIALOG_ANIME_TIME);
		// The select dialog's own callbacks handle every way out of this state.
		yield return StartCoroutine(inheritSelectDialog.Show(DIALOG_ANIME_TIME));
	}

	/// <summary>
	/// 引き継ぎ通信の開始.
	/// </summary>
	/// <returns>The connect.</returns>
	/// <param name="inheritCode">引き継ぎコード.</param>
	private IEnumerator StartConnectInherit(string inheritCode)
	{
		dialogFadeSp.Fade(0.75f, DIALOG_ANIME_TIME);
		// The connect dialog stays up for the whole request, with the backdrop at 0.75.
		StartCoroutine(connectDialog.Show(0.5f));
		//コネクター準備
		if (connector == null) {
			// A connector stored earlier by SetConnectState is reused and reinitialised for the
			// inherit request.
			connector = ConnectObject.CreateObject();
		}
		// 引き継ぎ実行
		connector.Init(ConnectObject.ConnectType.EXEC_INHERIT);
		// 必要情報を格納
		connector.SetTypeFormData("appid", NativeUtilLib.GetUniqueId());
		connector.SetTypeFormData("appver", 3);
		connector.SetTypeFormData("code", inheritCode);

		connector.SetTypeFormData("os", 1);
		connector.SetTypeFormData("osver", SystemInfo.operatingSystem);
		connector.SetTypeFormData("device", SystemInfo.deviceModel);

		connector.Connect(3);
		
		// Polls isDone once per frame until the request finishes.
		while (!connector.isDone) { 
			yield return null;
		}

		// 同期終わったらダイアログを閉じる
		StartCoroutine(connectDialog.Hide(0.5f));

		// エラーチェック
		if(!CheckConnectResponseError())
		{
			// On success the only way out is quitting the app, through the replaced click action.
			msgDialog.SetMessage("引き継ぎに成功しました。\n\nアプリを再起動して下さい。");
			msgDialog.Show(DIALOG_ANIME_TIME);
			msgDialog.SetClickAction(() =>
			{
				Application.Quit();
			});
			
			// 待ち
			yield return new WaitForSeconds(DIALOG_ANIME_TIME);
			// ボタンのヒットを許可
			msgDialog.SetClickActionEnable(true);
		}
	}

	/// <summary>
	/// 通信の開始.
	/// </summary>
	/// <returns>The connect.</returns>
	private IEnumerator StartConnect()
	{
		
		dialogFadeSp.Fade(0.75f, DIALOG_ANIME_TIME);
		StartCoroutine(connectDialog.Show(0.5f));

		// connector comes from SetConnectState, which stores it before it enters CONNECTING.
		connector.Connect(3);
		
		while (!connector.isDone) { 
			yield return null;
		}

		StartCoroutine(connectDialog.Hide(0.5f));

		// エラーチェック
		if(!CheckConnectResponseError())
		{
			// onConnectFinish runs first. Then a non-empty message, such as the msg passed to
			// SetConnectState, is shown; otherwise the screen returns to WAIT.
			if (onConnectFinish != null) {
				onConnectFinish();
			}
			dialogFadeSp.Fade(0.0f, DIALOG_ANIME_TIME);
			// メッセージを表示する
			if (!string.IsNullOrEmpty(msgDialog.GetMessage())) {
				ChangeState(State.SHOW_MSG_DIALOG);
			}else{
				ChangeState(State.WAIT);
			}
		}
		
	}
	
	/// <summary>
	/// Returns true when the connector flagged an error, and also moves to the matching error or
	/// message state; false means the caller handles success, or the name errors that its callback
	/// explains.
	/// </summary>
	private bool CheckConnectResponseError()
	{
		// The three inherit failures go through ShowMessageDialog, which returns to WAIT once the
		// message is dismissed. Ban, maintenance and forced update each enter their own error
		// state.
		bool retFlg = false;
		if (connector.errorFlg) {
			
			retFlg = true;
			
			switch(connector.responseCode)
			{
				//引き継ぎに失敗
				case ConnectObject.ResponseCode.ERROR_USED_INHERIT_CODE:
					ShowMessageDialog("既に使用されているため\n正常に引き継げませんでした。");
					break;
				
				case ConnectObject.ResponseCode.ERROR_NONE_INHERIT_DATA:
					ShowMessageDialog("存在しないコードが入力されたため\n正常に引き継げませんでした。");
					break;
				case ConnectObject.ResponseCode.ERROR_NONE_INHERIT_USER:
					ShowMessageDialog("該当するユーザーが居ないため\n正常に引き継げませんでした。");
					break;
				//バン
				case ConnectObject.ResponseCode.ERROR_BAN_ACCOUNT_COMMON:
				case ConnectObject.ResponseCode.ERROR_BAN_ACCOUNT_ICON:
				case ConnectObject.ResponseCode.ERROR_BAN_ACCOUNT_NAME:
					ChangeState(State.ERROR_CONNECT_BAN);
					break;
				//名前の誤りは呼び出し元のコールバックがメッセージを出す
				case ConnectObject.ResponseCode.ERROR_NAME_EMPTY:
				case ConnectObject.ResponseCode.ERROR_NAME_OVER:
				case ConnectObject.ResponseCode.ERROR_NAME_NG:
					retFlg = false;
					break;
				//メンテ
				case ConnectObject.ResponseCode.ERROR_MAINTENANCE:
					ChangeState(State.ERROR_CONNECT_MAINTENANCE);
					break;
				//バージョンアップ
				case ConnectObject.ResponseCode.ERROR_FORCE_UPDATE:
					ChangeState(State.ERROR_CONNECT_VERSION_UP);
					break;
				//予期せぬ異常
				default:
					ChangeState(State.ERROR_CONNECT_COMMON);
					break;
			}
		}
		
		return retFlg;
	}

	/// <summary>
	/// 起動時表示ため
	/// </summary>
	/// <returns>The action.</returns>
	private IEnumerator StartErrorCommon()
	{
		// The dialog moves under the overlay panel at depth 999, so it sits above the other
		// dialogs but below the screen fade at 1000.
		msgDialog.transform.SetParent(uiPanelOnNGUI.transform);
		msgDialog.SetDepth(999);
		dialogFadeSp.Fade(0.75f, DIALOG_ANIME_TIME);
		string msg = "エラーが発生しました。\nタイトルに戻ります。";
		// Closing the message hides it and then runs ToBack to the Title scene. The state stays
		// ERROR_COMMON throughout, so Update does not trigger it again.
		yield return StartCoroutine(msgDialog.ShowCoroutine(DIALOG_ANIME_TIME, msg, () =>
		{
			StartCoroutine(msgDialog.HideCoroutine(DIALOG_ANIME_TIME, () => 
			{
				StartCoroutine(ToBack("Title"));
			}));
		}));
	}

	private IEnumerator StartPurchaseConsume(string productCode)
	{
		dialogFadeSp.Fade(0.75f, DIALOG_ANIME_TIME);

		// Input stays blocked while InAppPurchase reports isConsume, which is polled each frame.
		SetClickActionEnable(false);
		InAppPurchase.instance.Consume(productCode);
		while (InAppPurchase.instance.isConsume) {
			yield return null;
		}

		SetClickActionEnable(true);
		dialogFadeSp.Fade(0f, DIALOG_ANIME_TIME);
		yield return new WaitForSeconds(DIALOG_ANIME_TIME);
	}


	// UIのパネルを渡す
	public UIPanel GetUIPanel()
	{
		return uiPanel;
	}

	//ヘルプダイアログを表示する
	public void ShowHelpDialog(Constants.HelpIndex helpIndex)
	{
		// Help opens only from WAIT, so a click during another dialog or a connection is ignored.
		if(state != State.WAIT || helpDialog == null)
		{
			return;
		}

		helpDialog.SetData(helpIndex);
		ChangeState(State.SHOW_HELP_DIALOG);
	}

	//メッセージダイアログを表示する
	public void ShowMessageDialog(string msg)
	{
		// Unlike help there is no state check, so once msgDialog exists this can interrupt any
		// state, including CONNECTING.
		if(msgDialog == null)
		{
			return;
		}

		msgDialog.SetMessage(msg);
		ChangeState(State.SHOW_MSG_DIALOG);
	}	

	//引継ぎダイアログを表示する
	public void ShowInherit()
	{
		ChangeState(State.SHOW_INHERIT_DIALOG);
	}

	//ダイアログフェードを表示する
	public void ShowDialogFade()
	{
		// Same backdrop fade as the help dialog, for callers that show their own dialogs; it
		// changes neither state nor input.
		dialogFadeSp.Fade(0.0f, 0.75f, DIALOG_ANIME_TIME);
	}
	
	//ダイアログフェードを非表示にする
	public void HideDialogFade()
	{
		dialogFadeSp.Fade(0.0f, DIALOG_ANIME_TIME);
	}
	
	//通信を開始する
	public void SetConnectState(ConnectObject connector, Action onConnectFinish, string msg = "")
	{
		// Ignored unless the screen is in WAIT and a connector is given. msg becomes the text
		// shown after a successful request.
		if(state != State.WAIT || connector == null)
		{
			return;
		}

		this.connector = connector;
		this.onConnectFinish = onConnectFinish;
		msgDialog.SetMessage(msg);
		ChangeState(State.CONNECTING);
	}

	// クリック判定を切り替える
	public void SetHitEnable(bool enabled)
	{
		SetClickActionEnable(enabled);
	}

	/// <summary>
	/// Any state may be entered here; there is no WAIT check.
	/// </summary>
	public void SetChangeState(State nextState)
	{
		ChangeState(nextState);
	}
	
	public void OnDebugPuchaseConsume(string productCode)
	{
		StartCoroutine(StartPurchaseConsume(productCode));
	}

	////////////////////////////////////////
	// static
	////////////////////////////////////////
	
	public static IEnumerator Fade(float alpha, float time)
	{
		// Does nothing before InitCorutine creates nguiFade or after ToBack clears it.
		if(nguiFade == null) yield break;
		nguiFade.Fade(alpha, time, 0f);
		yield return new WaitForSeconds(time);
	}

	public static UIPanel GetOptionUIPanel()
	{
		// Returns the first non-null panel from the listeners, or null when the list is empty.
		UIPanel uiPanel = null;
		foreach(var listner in eventListnerList)
		{
			uiPanel = listner.GetUIPanel();
			if(uiPanel != null)
			{
				break;
			}
		}

		return uiPanel;
	}

	public static void ShowOptionHelpDialog(Constants.HelpIndex helpIndex)
	{
		// Each broadcast below forwards to every registered listener; since Awake clears the list
		// before adding, there is at most one, the current controller.
		foreach(var listner in eventListnerList)
		{
			listner.ShowHelpDialog(helpIndex);
		}
	}

	public static void ShowOptionMsgDialog(string msg)
	{
		foreach(var listner in eventListnerList)
		{
			listner.ShowMessageDialog(msg);
		}
	}

	public static void ShowOptionInheritDialog()
	{
		foreach(var listner in eventListnerList)
		{
			listner.ShowInherit();
		}
	}

	public static void ShowOptionDialogFade()
	{
		foreach(var listner in eventListnerList)
		{
			listner.ShowDialogFade();
		}
	}

	public static void HideOptionDialogFade()
	{
		foreach(var listner in eventListnerList)
		{
			listner.HideDialogFade();
		}
	}

	public static void StartOptionConnect(ConnectObject connector, Action onConnectFinish, string msg = "")
	{
		foreach(var listner in eventListnerList)
		{
			listner.SetConnectState(connector, onConnectFinish, msg);
		}
	}

	public static void SetOptionHitEnable(bool enabled)
	{
		foreach(var listner in eventListnerList)
		{
			listner.SetHitEnable(enabled);
		}
	}

	public static void SetOptionChangeState(State nextState)
	{
		foreach(var listner in eventListnerList)
		{
			listner.SetChangeState(nextState);
		}
	}

	public static void OnDebugPurchaseConsume(string productCode)
	{
		foreach(var listner in eventListnerList)
		{
			listner.OnDebugPuchaseConsume(productCode);
		}
	}
}
