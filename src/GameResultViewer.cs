/*
 * Runs the end-of-round and end-of-game result screens on an NGUI panel as a small state machine.
 * Init builds every child widget once and parks the state at TOTAL_RESULT_END_WAIT. Callers then
 * use SetRoundResultState, SetTotalResultState, HideTotalResutl or TotalResult2LeaveRoom, all of
 * which go through SetState: EndState cleans up the outgoing state, the state is swapped, and
 * StartState launches the coroutine for the incoming one. Each coroutine advances the state itself
 * when its timing finishes and may fire a one-shot callback. Round results sum points from
 * GameRoundResultGrid rows, and total results delegate to TotalResultNGUIViewer and may animate a
 * life deduction.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ゲームの結果表示.
/// </summary>
public class GameResultViewer : MonoBehaviour {
	/// <summary>
	/// 状態.
	/// </summary>
	public enum State {
		/// <summary>
		/// 何もなし.
		/// </summary>
		NONE,
		/// <summary>
		/// ラウンド終了時の処理の開始処理.
		/// </summary>
		ROUND_RESULT_START,
		/// <summary>
		/// ラウンド終了.
		/// </summary>
		ROUND_RESULT,
		/// <summary>
		/// ラウンド終了時の処理の終了処理.
		/// </summary>
		ROUND_RESULT_END,
		/// <summary>
		/// ラウンド終了時処理の終了を待つ.
		/// </summary>
		ROUND_RESULT_END_WAIT,
		/// <summary>
		/// トータルの結果処理の開始処理.
		/// </summary>
		TOTAL_RESULT_START,
		/// <summary>
		/// トータル結果.
		/// </summary>
		TOTAL_RESULT,
		/// <summary>
		/// トータルの結果処理の終了処理.
		/// </summary>
		TOTAL_RESULT_END,
		/// <summary>
		/// トータル結果処理の終了を待つ.
		/// </summary>
		TOTAL_RESULT_END_WAIT,
		/// <summary>
		/// トータル結果を敗者が表示して抜ける時の処理1.
		/// </summary>
		TOTAL_RESULT_LEAVE_ROOM_1,
		/// <summary>
		/// トータル結果を敗者が表示して抜ける時の処理2.
		/// </summary>
		TOTAL_RESULT_LEAVE_ROOM_2,
	}

	/// <summary>
	/// レート表示部分のオフセット.
	/// </summary>
	private const int RATE_LABEL_OFFSET = 50;

	/// <summary>
	/// ライフ表示の幅.
	/// </summary>
	private const int LIFE_VIEWER_WIDTH = 400;

	/// <summary>
	/// 部屋を離れるダイアログの幅.
	/// </summary>
	private const int LEAVE_DIALOG_WIDTH = 420;

	/// <summary>
	/// 部屋を離れるダイアログの高さ.
	/// </summary>
	private const int LEAVE_DIALOG_HEIGHT = 300;

	/// <summary>
	/// 部屋を離れるダイアログのメッセージ.
	/// </summary>
	private const string LEAVE_DIALOG_MSG = "敗北したため部屋から\n追い出されました。";

	/// <summary>
	/// 部屋を離れるダイアログのメッセージ.
	/// </summary>
	private const string LEAVE_DIALOG_MSG_DRAW = "引き分けのため部屋から\n追い出されました。";

	/// <summary>
	/// 文数のレートのラベルのパラメータ.
	/// </summary>
	private static readonly Dictionary<CommonNGUILabel.ParamType, object> LABEL_MON_RATE = new Dictionary<CommonNGUILabel.ParamType, object> {
		{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Right },
		{ CommonNGUILabel.ParamType.COLOR, Color.white },
		{ CommonNGUILabel.ParamType.SIZE, 36 },
		{ CommonNGUILabel.ParamType.WIDTH, LEAVE_DIALOG_HEIGHT },
		{ CommonNGUILabel.ParamType.HEIGHT, 40 },
		{ CommonNGUILabel.ParamType.TEXT, "７文以上　　　　×2" },
	};

	/// <summary>
	/// こいこいのラベルのパラメータ.
	/// </summary>
	private static readonly Dictionary<CommonNGUILabel.ParamType, object> LABEL_KOIKOI_RATE = new Dictionary<CommonNGUILabel.ParamType, object> {
		{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Right },
		{ CommonNGUILabel.ParamType.COLOR, Color.white },
		{ CommonNGUILabel.ParamType.SIZE, 36 },
		{ CommonNGUILabel.ParamType.WIDTH, LEAVE_DIALOG_HEIGHT },
		{ CommonNGUILabel.ParamType.HEIGHT, 40 },
		{ CommonNGUILabel.ParamType.TEXT, "相手こいこい　×2" },
	};

	/// <summary>
	/// 合計の文数のラベルのパラメータ.
	/// </summary>
	private static readonly Dictionary<CommonNGUILabel.ParamType, object> LABEL_SUM_MON = new Dictionary<CommonNGUILabel.ParamType, object> {
		{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Right },
		{ CommonNGUILabel.ParamType.COLOR, Color.white },
		{ CommonNGUILabel.ParamType.SIZE, 40 },
		{ CommonNGUILabel.ParamType.WIDTH, LEAVE_DIALOG_HEIGHT },
		{ CommonNGUILabel.ParamType.HEIGHT, 45 },
	};

	/// <summary>
	/// ライフの変化メッセージのラベルのパラメータ.
	/// </summary>
	private static Dictionary<CommonNGUILabel.ParamType, object> LIFE_MSG_PARAM = new Dictionary<CommonNGUILabel.ParamType, object> {
		{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Center },
		{ CommonNGUILabel.ParamType.COLOR, Color.black },
		{ CommonNGUILabel.ParamType.EFFECT_OUT_LINE_COLOR, Color.white },
		{ CommonNGUILabel.ParamType.SIZE, 32 },
		{ CommonNGUILabel.ParamType.WIDTH, 500 },
		{ CommonNGUILabel.ParamType.HEIGHT, 35 },
		{ CommonNGUILabel.ParamType.DEPTH, 20 },
		{ CommonNGUILabel.ParamType.TEXT, "敗北したためライフが減りました" },
	};

	/// <summary>
	/// 状態.
	/// </summary>
	public State state {
		get;
		private set;
	}

	/// <summary>
	/// UIパネル.
	/// </summary>
	private UIPanel uiPanel;

	/// <summary>
	/// ラウンド結果の表示終了時のコールバック.
	/// </summary>
	public Action onFinishRoundResult;

	/// <summary>
	/// ゲーム全体の結果の表示完了時のコールバック.
	/// </summary>
	public Action onFinishTotalResultShow;

	/// <summary>
	/// ゲーム全体の結果の非表示完了時のコールバック.
	/// </summary>
	public Action onFinishTotalResultHide;

	// フラッシュ.
	private NGUIFadeObject nguiFadeObj;

	/// <summary>
	/// 上がり役のリスト.
	/// </summary>
	private List<WinningHandData> winningHands;

	/// <summary>
	/// ラウンド結果の表示グリッド.
	/// </summary>
	private List<GameRoundResultGrid> roundResultGrids;

	/// <summary>
	/// 結果表示.
	/// </summary>
	private CommonNGUISprite resultSp;

	/// <summary>
	/// 文数のレートの表示.
	/// </summary>
	private CommonNGUILabel monRateLabel;

	/// <summary>
	/// こいこいのレートの表示.
	/// </summary>
	private CommonNGUILabel koikoiRateLabel;

	/// <summary>
	/// 合計の文数の表示.
	/// </summary>
	private CommonNGUILabel sumMonLabel;

	/// <summary>
	/// ゲットした文数.
	/// </summary>
	private int getPoint;

	/// <summary>
	/// 計算された文数.
	/// </summary>
	private int totalPoint;

	/// <summary>
	/// こいこいをしたか.
	/// </summary>
	private bool koikoiFlg;

	/// <summary>
	/// ゲームの総合結果の表示.
	/// </summary>
	private TotalResultNGUIViewer totalResultViewer;

	/// <summary>
	/// ゲーム全体の结果データ.
	/// </summary>
	private List<GameRoundDataManager.RoundData> roundDataList;

	// クルクル.
	private CommonNGUISprite rotSp;

	/// <summary>
	/// ライフ表示用のビューワ.
	/// </summary>
	private CommonNGUILifeViewer lifeViewer;

	/// <summary>
	/// ライフ表示用のメッセージ.
	/// </summary>
	private CommonNGUILabel lifeMsgLabel;

	/// <summary>
	/// 離れるダイアログ.
	/// </summary>
	private CommonNGUIDialog leaveDialog;

	/// <summary>
	/// ホームに戻る時のロードレベル.
	/// </summary>
	private string leaveLoadLevel = "Lobby";

	/// <summary>
	/// ライフ表示の位置の最大値.
	/// </summary>
	private static Vector3 LIFE_VIEWER_IN_POS {
		// Puts the life viewer RATE_LABEL_OFFSET (50) units above the bottom edge of the screen;
		// for a UIRoot height of 960 this gives y = -480 + 50 = -430.
		get{ return Vector3.down * (UIRoot.Height / 2 - RATE_LABEL_OFFSET); }
	}

	/// <summary>
	/// ライフ表示の位置の最小値.
	/// </summary>
	private static Vector3 LIFE_VIEWER_OUT_POS {
		// Puts the life viewer 80 units below the bottom edge, off screen; for a height of 960
		// this gives y = -560.
		get{ return Vector3.down * (UIRoot.Height / 2 + 80); }
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update() {

	}

	/// <summary>
	/// 状態を設定.
	/// </summary>
	/// <param name="nextState">Next state.</param>
	private void SetState( State nextState ) {
		// EndState runs while state still holds the old value, so its cleanup switch acts on the
		// state being left. StartState runs after the swap and acts on the new state.
		EndState( nextState );
		State prevState = state;
		state = nextState;
		StartState( prevState );
	}

	/// <summary>
	/// 指定ステイトの終了処理.
	/// </summary>
	/// <param name="nextState">Next state.</param>
	private void EndState( State nextState ) {
		// Only leaving ROUND_RESULT needs cleanup. It hides the draw sprite and the three rate and
		// sum labels so they do not linger into the next round or the totals.
		switch ( state ) {
		default:
		case State.NONE:
			break;
		case State.ROUND_RESULT_START:
			break;
		case State.ROUND_RESULT:
			resultSp.gameObject.SetActive( false );
			monRateLabel.gameObject.SetActive( false );
			koikoiRateLabel.gameObject.SetActive( false );
			sumMonLabel.gameObject.SetActive( false );
			break;
		case State.TOTAL_RESULT_START:
			break;
		}
	}

	/// <summary>
	/// 指定ステイトの開始処理.
	/// </summary>
	/// <param name="prevState">Prev state.</param>
	private void StartState( State prevState ) {
		// Coroutines are started by name in string form, so each name must match its method
		// exactly. The three WAIT states and TOTAL_RESULT_LEAVE_ROOM_2 start nothing and act as
		// idle states until a public method is called.
		switch ( state ) {
		default:
		case State.NONE:
			break;
		case State.ROUND_RESULT_START:
			StartCoroutine( "StartRoundResultAnimetion" );
			break;
		case State.ROUND_RESULT:
			StartCoroutine( "StartRoundResult" );
			break;
		case State.ROUND_RESULT_END:
			StartCoroutine( "StartRoundResultEndAnimetion" );
			break;
		case State.TOTAL_RESULT_START:
			StartCoroutine( "StartTotalResultAnimetion" );
			break;
		case State.TOTAL_RESULT:
			StartCoroutine( "StartTotalResult" );
			break;
		case State.TOTAL_RESULT_END:
			StartCoroutine( "StartTotalResultEndAnimetion" );
			break;
		case State.TOTAL_RESULT_LEAVE_ROOM_1:
			StartCoroutine( "StartTotalResultLeaveRoomAnimetion" );
			break;
		}
	}

	/// <summary>
	/// ラウンド終了時の表示開始.
	/// </summary>
	private IEnumerator StartRoundResultAnimetion() {
		// グリッド壊す.
		DestroyRoundResultObjects();

		// Returns the life viewer off screen at every round start, in case a previous total result
		// slid it in.
		lifeViewer.transform.localPosition = LIFE_VIEWER_OUT_POS;

		// フラッシュ.
		nguiFadeObj.gameObject.SetActive( true );
		MyTween tween = nguiFadeObj.Fade( 1f, 0.3f, 0f );

		// Gives the flash fade time to play before the hand rows appear.
		yield return new WaitForSeconds( 0.5f );

		// The running index and the hand count let each grid work out its own vertical slot.
		int winningIndex = 0;
		if ( winningHands.Count > 0 ) {
			foreach ( WinningHandData winning in winningHands ) {
				var grid = GameRoundResultGrid.CreateObject( uiPanel.gameObject );
				grid.Init( winning, winningIndex, winningHands.Count );
				// Each row animates in its own coroutine, and rows are started 0.2 s apart, so
				// several rows can be animating at the same time.
				StartCoroutine( grid.StartViewAnimetion() );
				roundResultGrids.Add( grid );

				yield return new WaitForSeconds( 0.2f );

				winningIndex++;
			}

			// 終わるの待ち.
			foreach( var grid in roundResultGrids ) {
				// Waits for every row's animeEndFlg in turn, so the rate labels only appear once
				// the last card and point label are shown.
				while( !grid.animeEndFlg ) {
					yield return null;
				}
			}

			// Starts the label column half a row below the stack of rows, then 60 more. With 3
			// hands, y = -127.5 + 50 - 60 = -137.5, while the lowest row sits at -35.
			Vector3 pos = new Vector3( 284f, -winningHands.Count * 85f/2 + 50f, 0f );
			pos.y -= 60f;

			// Uses the same 7-point threshold as the doubling in SetRoundResultState. Each label
			// that is shown moves the next one 50 units down.
			if ( getPoint >= 7 ) {
				yield return new WaitForSeconds( 0.3f );
				SoundManager.instance.PlaySe( SoundManager.SeType.TAKE_OUT_CARD );
				monRateLabel.gameObject.SetActive( true );
				monRateLabel.transform.localPosition = pos;
				pos.y -= 50f;
			} else {
				monRateLabel.gameObject.SetActive( false );
			}

			if ( koikoiFlg ) {
				yield return new WaitForSeconds( 0.3f );
				SoundManager.instance.PlaySe( SoundManager.SeType.TAKE_OUT_CARD );
				koikoiRateLabel.gameObject.SetActive( true );
				koikoiRateLabel.transform.localPosition = pos;
				pos.y -= 50f;
			} else {
				koikoiRateLabel.gameObject.SetActive( false );
			}

			yield return new WaitForSeconds( 0.3f );
			SoundManager.instance.PlaySe( SoundManager.SeType.TAKE_OUT_CARD );

			// totalPoint was already computed by SetRoundResultState, and pos is below whichever
			// rate labels were shown.
			sumMonLabel.SetParam( CommonNGUILabel.ParamType.TEXT, "合計 " + totalPoint + "文" );
			sumMonLabel.SetParam( CommonNGUILabel.ParamType.POS, pos );
			sumMonLabel.gameObject.SetActive( true );

			// resultSp holds the "draw" sprite, so it stays hidden whenever there is at least one
			// hand.
			resultSp.gameObject.SetActive( false );
		} else {
			// With no non-reach hands the round counts as a draw, so only the draw sprite is faded
			// in.
			SoundManager.instance.PlaySe( SoundManager.SeType.TAKE_OUT_CARD );
			yield return StartCoroutine( StartRoundResultSpDrawAnime() );
		}

		// Fades in the spinning loading sprite created in Init, then waits for that fade before
		// entering ROUND_RESULT.
		rotSp.Fade( 1f, 0.15f );
		yield return new WaitForSeconds( 0.15f );

		SetState( State.ROUND_RESULT );
	}

	/// <summary>
	/// ラウンド終了の時のスプライト表示開始.
	/// </summary>
	private IEnumerator StartRoundResultSpDrawAnime() {
		// Starts the sprite fully transparent so that Fade can bring it up from nothing over 0.3
		// s.
		resultSp.SetColor( Constants.COLOR_CLEAR );
		resultSp.gameObject.SetActive( true );
		resultSp.Fade( 1f, 0.3f );
		yield return new WaitForSeconds( 0.3f );
	}

	/// <summary>
	/// ラウンド終了時の表示処理.
	/// </summary>
	private IEnumerator StartRoundResult() {
		// 1秒後に終了.
		yield return new WaitForSeconds( 1f );
		
		// Leaving ROUND_RESULT triggers EndState, which hides the draw sprite and the labels.
		SetState( State.ROUND_RESULT_END );
	}

	/// <summary>
	/// ラウンドの終了時の処理の開始.
	/// </summary>
	private IEnumerator StartRoundResultEndAnimetion() {
		// Removes the hand rows before the spinner fades out.
		DestroyRoundResultObjects();
		rotSp.Fade( 0f, 0.15f );
		yield return new WaitForSeconds( 0.15f );

		// The state is set to the wait state before the callback runs, so the callback can start
		// the next round or the totals. The field is nulled after the call, so a handler assigned
		// from inside the callback is lost.
		SetState( State.ROUND_RESULT_END_WAIT );

		if ( onFinishRoundResult != null ) {
			onFinishRoundResult();
			onFinishRoundResult = null;
		}
	}

	/// <summary>
	/// 総合結果の開始.
	/// </summary>
	private IEnumerator StartTotalResultAnimetion() {
		// 結果を指定.
		totalResultViewer.SetData( roundDataList );
		// Blocks until the total-result viewer's own show animation has finished.
		yield return StartCoroutine( totalResultViewer.Show() );

		if ( totalResultViewer.IsShowLifeViewer() ) {
			// Fills the life viewer from the user's current ticket count and the server's maximum,
			// then slides it in over 0.2 s.
			lifeViewer.SetLifeNum( UserData.instance.userTicketData.hasTicketNum, GlobalData.instance.serverConstantsData.ticketRecoveryMax );
			MyTween tween = MyTween.Add( lifeViewer.gameObject, 0.2f );
			tween.Move( LIFE_VIEWER_IN_POS );

			lifeViewer.SetLightUp();
			yield return new WaitForSeconds( 0.5f );

			// ライフを減らす.
			yield return StartCoroutine( StartSubLifeViewer() );
			yield return new WaitForSeconds( 0.5f );
		}

		// The spinner stays visible through TOTAL_RESULT and is only faded out by the end or
		// leave-room coroutines.
		rotSp.Fade( 1f, 0.15f );

		yield return new WaitForSeconds( 1.5f );

		// The state changes before onFinishTotalResultShow fires, so the callback sees
		// TOTAL_RESULT, which TotalResult2LeaveRoom requires.
		SetState( State.TOTAL_RESULT );

		if ( onFinishTotalResultShow != null ) {
			onFinishTotalResultShow();
			onFinishTotalResultShow = null;
		}
	}

	/// <summary>
	/// ゲーム全体の結果の表示.
	/// </summary>
	private IEnumerator StartTotalResult() {
		// TOTAL_RESULT does nothing by itself and stays put until HideTotalResutl or
		// TotalResult2LeaveRoom is called.
		yield return null;
	}

	/// <summary>
	/// ゲーム全体の結果の終了表示.
	/// </summary>
	private IEnumerator StartTotalResultEndAnimetion() {
		rotSp.Fade( 0f, 0.15f );
		// The hide coroutine is not awaited. The 0.3 s wait below matches the flash fade-out
		// instead.
		StartCoroutine( totalResultViewer.Hide() );
		nguiFadeObj.Fade( 0f, 0.3f, 0f );
		yield return new WaitForSeconds( 0.3f );

		SetState( State.TOTAL_RESULT_END_WAIT );

		if ( onFinishTotalResultHide != null ) {
			onFinishTotalResultHide();
			onFinishTotalResultHide = null;
		}
	}

	/// <summary>
	/// ゲーム全体の結果の終了表示.
	/// </summary>
	private IEnumerator StartTotalResultLeaveRoomAnimetion() {
		rotSp.Fade( 0f, 0.15f );
		// Unlike the normal end, this path waits for the hide to finish completely.
		yield return StartCoroutine( totalResultViewer.Hide() );

		// Assigns the state directly instead of calling SetState, so no EndState or StartState
		// logic runs for this transition.
		state = State.TOTAL_RESULT_LEAVE_ROOM_2;
	}

	/// <summary>
	/// ラウンド終了時のオブジェクト壊す.
	/// </summary>
	private void DestroyRoundResultObjects() {
		// Each row destroys its own GameObject, and the list is cleared so that a later call does
		// not touch destroyed rows.
		foreach( GameRoundResultGrid grid in roundResultGrids ) {
			grid.DestroyObject();
		}
		roundResultGrids.Clear();
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Init( UIPanel uiPanel ) {
		// Must run before any public state method, because every widget and list used by the
		// coroutines is created here.
		this.uiPanel = uiPanel;

		nguiFadeObj = NGUIFadeObject.CreateObject( uiPanel.gameObject, true );
		nguiFadeObj.gameObject.SetActive( false );

		// 役一覧.
		roundResultGrids = new List<GameRoundResultGrid>();

		// 結果表示.
		resultSp = CommonNGUISprite.CreateObject( uiPanel.gameObject, false );
		resultSp.Init( "GameResult", "draw" );
		resultSp.transform.localPosition = Vector3.zero;

		monRateLabel = CommonNGUILabel.CreateObject( uiPanel.gameObject, false );
		monRateLabel.SetParam( LABEL_MON_RATE );

		koikoiRateLabel = CommonNGUILabel.CreateObject( uiPanel.gameObject, false );
		koikoiRateLabel.SetParam( LABEL_KOIKOI_RATE );

		sumMonLabel = CommonNGUILabel.CreateObject( uiPanel.gameObject, false );
		sumMonLabel.SetParam( LABEL_SUM_MON );

		// ゲーム全体の結果の表示.
		totalResultViewer = TotalResultNGUIViewer.CreateObject( uiPanel.gameObject );
		totalResultViewer.Init();
		totalResultViewer.Hide();

		// クルクル.
		rotSp = CommonNGUISprite.CreateObject( uiPanel.gameObject, true );
		rotSp.Init( "UI", "loading" );
		rotSp.SetColor( Constants.COLOR_CLEAR );
		rotSp.SetDepth( 10 );
		rotSp.transform.localScale = Vector3.one * 0.6f;
		// Places the spinner 40 units in from the bottom-right corner of the screen.
		rotSp.transform.localPosition = new Vector3( UIRoot.Width/2 - 40, -(UIRoot.Height/2 - 40), 0 );

		// The spinner rotates 359 degrees per second on a loop. OnStart resets the angle to zero,
		// so each run of the tween begins from the same orientation.
		MyTween tween = MyTween.Add( rotSp.gameObject, 1f, 0f, MyTween.Loop.LOOP );
		tween.Rotate( Vector3.back * 359f, MyTween.EaseLiner );
		tween.OnStart += () => {
			rotSp.transform.localEulerAngles = Vector3.zero;
		};

		// ライフビューワ.
		lifeViewer = CommonNGUILifeViewer.CreateObject( uiPanel.gameObject, true );
		// The life count starts at 0. The real count is set in StartTotalResultAnimetion just
		// before the viewer is shown.
		lifeViewer.Init( 0, GlobalData.instance.serverConstantsData.ticketRecoveryMax );
		lifeViewer.updateFlg = false;
		lifeViewer.SetWidth( LIFE_VIEWER_WIDTH );
		lifeViewer.SetDepth( 20 );
		lifeViewer.transform.localPosition = LIFE_VIEWER_OUT_POS;

		// ライフ変化メッセージ.
		lifeMsgLabel = CommonNGUILabel.CreateObject( uiPanel.gameObject, true );
		lifeMsgLabel.SetParam( LIFE_MSG_PARAM );
		// Places the message 100 units above the bottom edge, and it starts fully transparent
		// until StartSubLifeViewer fades it in.
		lifeMsgLabel.SetParam( CommonNGUILabel.ParamType.POS, Vector3.down * (UIRoot.Height/2 - 100) );
		lifeMsgLabel.SetAlpha( 0f );

		// 退場のダイアログ.
		leaveDialog = CommonNGUIDialog.CreateObject( uiPanel.gameObject, false );
		leaveDialog.Init( true, 0.8f );
		leaveDialog.SetDepth( 100 );
		leaveDialog.SetMessage( LEAVE_DIALOG_MSG );
		leaveDialog.SetSize( LEAVE_DIALOG_WIDTH, LEAVE_DIALOG_HEIGHT );
		// The dialog's hit area covers the whole screen.
		leaveDialog.SetHitSize( UIRoot.Width, UIRoot.Height );

		// 状態.
		state = State.NONE;
		// With state set to NONE first, EndState does nothing, and the wait state starts no
		// coroutine, so the viewer ends up idle.
		SetState( State.TOTAL_RESULT_END_WAIT );
	}

	/// <summary>
	/// ラウンド終了時のオブジェクトを作る.
	/// </summary>
	/// <param name="winningHands">上がり役のリスト.</param>
	/// <param name="koikoiFlg">こいこいをしたか.</param>
	/// <returns>総点数.</returns>
	public int SetRoundResultState( List<WinningHandData> winningHands = null, bool koikoiFlg = false ) {
		// Resets both totals on each call, so no score carries over from a previous round.
		getPoint = 0;
		totalPoint = 0;
		this.koikoiFlg = koikoiFlg;

		this.winningHands = new List<WinningHandData>();
		if ( winningHands != null ) {
			foreach ( WinningHandData winning in winningHands ) {
				// リーチは表示しない.
				if ( winning.reachFlg ) {
					continue;
				}

				this.winningHands.Add( winning );

				// 取った文数計算.
				if ( winning.info.canAddPoint ) {
					// Hands that allow extra points earn one per card beyond successNum; for
					// example, point 1 with 7 cards and successNum 5 gives 1 + 2 = 3.
					// GameRoundResultGrid.Init uses the same rule, so the row values add up to
					// getPoint.
					getPoint += winning.info.point + (winning.cards.Count - winning.info.successNum);
				} else {
					getPoint += winning.info.point;
				}
			}
		}
		totalPoint = getPoint;

		// The two doublings stack. For example, 8 points with koikoi gives 8 × 2 × 2 = 32, while a
		// null or empty list gives 0 and the draw display.
		if ( getPoint >= 7 ) {
			totalPoint *= 2;
		}
		if ( koikoiFlg ) {
			totalPoint *= 2;
		}

		// The returned total is final as soon as the animation starts, and does not wait for the
		// display to finish.
		SetState( State.ROUND_RESULT_START );

		return totalPoint;
	}

	/// <summary>
	/// ゲーム全体の結果の表示を開始.
	/// </summary>
	/// <param name="roundDataList">Round data list.</param>
	public void SetTotalResultState( List<GameRoundDataManager.RoundData> roundDataList ) {
		this.roundDataList = roundDataList;

		SetState( State.TOTAL_RESULT_START );
	}

	/// <summary>
	/// ゲーム全体の結果を画面から消す.
	/// </summary>
	public void HideTotalResutl() {
		SetState( State.TOTAL_RESULT_END );
	}

	/// <summary>
	/// 負け表示からの部屋を出る.
	/// </summary>
	/// <param name="loadLevel">Load level.</param>
	public void TotalResult2LeaveRoom( string loadLevel ) {
		// Calls in any other state are ignored, and leaveLoadLevel keeps its previous value
		// ("Lobby" by default).
		if ( state == State.TOTAL_RESULT ) {
			leaveLoadLevel = loadLevel;
			SetState( State.TOTAL_RESULT_LEAVE_ROOM_1 );
		}
	}

	/// <summary>
	/// ゲーム全体の結果を消して負けメッセージを出す.
	/// </summary>
	public void ViewTotalResult2LeaveRoomMsgDialog( bool drawFlg = false ) {
		leaveDialog.SetUpdateHideTimer(2f);
		// drawFlg picks between the loss and draw messages. When the dialog finishes, it stops the
		// BGM over 0.3 s, makes the ad manager visible if it is hidden, and loads leaveLoadLevel.
		StartCoroutine( leaveDialog.ShowCoroutine( 0.3f, drawFlg==false ? LEAVE_DIALOG_MSG : LEAVE_DIALOG_MSG_DRAW, () => {
			SoundManager.instance.StopBgm( 0.3f );

			if ( Zensatra.Ad.AdManager.instance.visible == false ) {
				Zensatra.Ad.AdManager.instance.SetVisible( true );
			}

			TransitonController.LoadLevel( leaveLoadLevel );
		} ) );
	}

	/// <summary>
	/// ライフを減らす表示.
	/// </summary>
	public IEnumerator StartSubLifeViewer() {
		// The number of lives to remove comes from the server constants for the current round
		// type.
		int subNum = GlobalData.instance.serverConstantsData.GetUsedTicketNum( GlobalData.instance.gameRoundType );

		// メッセージ.
		lifeMsgLabel.Fade( 1f, 0.3f );

		// Lights are updated counting down from the current count; for example, lifeNum 5 with
		// subNum 2 calls UpdateLight(4) then UpdateLight(3). With subNum 0 the loop is skipped.
		// The message stays visible until HideLifeViewer fades it out.
		int lifeNum = lifeViewer.lifeNum;
		for ( int i = 1; i <= subNum; i++ ) {
			lifeViewer.UpdateLight( lifeNum - i );

			SoundManager.instance.PlaySe( SoundManager.SeType.COUNT );

			yield return new WaitForSeconds( 0.05f );
		}

		yield return new WaitForSeconds( 0.3f );
	}

	/// <summary>
	/// ライフ表示.
	/// </summary>
	public IEnumerator ShowLifeViewer() {
		MyTween tween = MyTween.Add( lifeViewer.gameObject, 0.15f );
		tween.Move(LIFE_VIEWER_IN_POS);

		// Waits 0.25 s, longer than the 0.15 s tween, so the move is finished before the caller
		// continues.
		yield return new WaitForSeconds( 0.25f );
	}

	/// <summary>
	/// ライフ消す.
	/// </summary>
	public IEnumerator HideLifeViewer() {
		MyTween tween = MyTween.Add( lifeViewer.gameObject, 0.15f );
		tween.Move( LIFE_VIEWER_OUT_POS );

		lifeMsgLabel.Fade( 0f, 0.15f );

		yield return new WaitForSeconds( 0.25f );
	}

	/// <summary>
	/// 作成.
	/// </summary>
	public static GameResultViewer CreateObject( GameObject parentObj ) {
		string path = "Prefabs/Game/GameResultViewer";
		// Loads the prefab from Resources. SetParent keeps the world position by default, and the
		// result is null if the prefab root has no GameResultViewer component.
		GameObject obj = (GameObject)GameObject.Instantiate( Resources.Load( path ), Vector3.zero, parentObj.transform.localRotation );
		obj.transform.SetParent( parentObj.transform );
		return obj.GetComponent<GameResultViewer>();
	}
}
