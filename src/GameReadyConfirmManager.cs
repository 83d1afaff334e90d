/*
 * Drives the panel shown before a match: a fading dialog with a message, a ready button and a
 * leave button that slide between a row on screen and a row below the bottom edge of the UI root,
 * plus a time-limit icon. Init must run first, because every other member uses the widgets it
 * creates. Three flags pick both the message text and the button positions: targetCpuFlg, isPlayer
 * and readyOkFlg. Each setter changes one flag, then either places the buttons at once or, while
 * the panel is shown, slides them out and back in to their new spots. Clicks reach the caller
 * through the actions passed to Init.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GameReadyConfirmManager : MonoBehaviour {
	private const int DIALOG_WIDTH = 460;
	private const int DIALOG_HEIGHT = 280;
	private const string SPECTOR_MESSAGE = "対戦者の準備が完了すると\n対局を開始します\n\n少々お待ち下さい";
	private const string TARGET_CPU_MESSAGE = "他の参加者を待っています。\n\n参加者がいない状態で\n「準備ＯＫ」を押すと\nコンピュータが1戦\nお相手いたします。";
	private const string TARGET_PLAYER_MESSAGE = "互いの準備が完了すると\n対局を開始します\n\n準備OKボタンを\n押してお待ち下さい";
	private const string READY_OK_MESSAGE = "対戦相手が準備中です\n\n少々お待ち下さい";
	/// <summary>
	/// These are offsets from the bottom edge of the UI root: a shown button sits 45 units above it
	/// and a hidden one 60 units below it. For example, if UIRoot.Height were 640, shown y = -320 +
	/// 45 = -275 and hidden y = -320 - 60 = -380.
	/// </summary>
	private const int IN_POS_Y = (60 - 15);
	private const int OUT_POS_Y = (45 + 15);

	private static readonly Vector3 DIALOG_POS = new Vector3(40, 35);
	/// <summary>
	/// Applied once in Init: centered white 32-point text that wraps inside 380 by 220, the dialog
	/// size less 80 and 60.
	/// </summary>
	private static readonly Dictionary<CommonNGUILabel.ParamType, object> MSG_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>{
		{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Center },
		{ CommonNGUILabel.ParamType.POS, new Vector3(0, 0, 0) },
		{ CommonNGUILabel.ParamType.COLOR, Color.white },
		{ CommonNGUILabel.ParamType.SIZE, 32 },
		{ CommonNGUILabel.ParamType.WIDTH, DIALOG_WIDTH - 80 },
		{ CommonNGUILabel.ParamType.HEIGHT, DIALOG_HEIGHT-60 },
	};
	
	// 相手の情報
	public bool targetCpuFlg { get; private set; } // 対戦CPUならtrue
	public bool isPlayer { get; private set; } // プレイヤーならtrue
	public bool readyOkFlg { get; private set; } // 準備完了したならtrue
	/// <summary>
	/// True between ShowTimeLimit and HideTimeLimit; ForceReadButtonAction acts only while it is
	/// set.
	/// </summary>
	public bool timeLimitFlg { get; private set; }

	CommonNGUIDialog dialog;

	/// <summary>
	/// True after Show, false in Init and after Hide; the setters check it to choose between
	/// animating and placing the buttons directly.
	/// </summary>
	bool viewFlg;

	CommonNGUILabel messageLabel;
	CommonNGUIButton readyButton;
	CommonNGUIButton leaveButton;

	GameTimeLimitIconViewer timeLimitViewer;

	/// <summary>
	/// The ready button sits 165 units right of center and the leave button 165 units left; the
	/// leave button moves to the center once the player is ready.
	/// </summary>
	private static readonly Vector3 RIGHT_BUTTON_POS = new Vector3(152 + 13, 0, 0);
	private static readonly Vector3 LEFT_BUTTON_POS = new Vector3(-(152 + 13), 0, 0);
	private static readonly Vector3 CENTOR_BUTTON_POS = new Vector3(0, 0, 0);

	/**
	 *  メッセージをセット
	 */
	private void SetMessageText(){
		// Picks the text in priority order: a spectator (isPlayer false) always gets
		// SPECTOR_MESSAGE; a ready player gets READY_OK_MESSAGE; otherwise targetCpuFlg chooses
		// between the CPU and player waiting texts.
		if(!isPlayer){
			messageLabel.SetParam(CommonNGUILabel.ParamType.TEXT, SPECTOR_MESSAGE);
		}
		else{
			if(readyOkFlg){
				messageLabel.SetParam(CommonNGUILabel.ParamType.TEXT, READY_OK_MESSAGE);
			}
			else{
				// 対戦STARTボタンの有無でメッセージを変える
				if(targetCpuFlg){
					messageLabel.SetParam(CommonNGUILabel.ParamType.TEXT, TARGET_CPU_MESSAGE);
				}
				else{
					messageLabel.SetParam(CommonNGUILabel.ParamType.TEXT, TARGET_PLAYER_MESSAGE);
				}
			}
		}
	}

	/**
	 *  準備完了ボタンの位置を求める
	 */
	private Vector3 GetReadyButtonPos(bool inPosFlg){
		// Spectators and ready players get the hidden y whatever inPosFlg is, so the ready button
		// never appears for them. Only an unready player sees it, when inPosFlg is true. Both
		// targetCpuFlg branches give the same right-hand spot.
		Vector3 pos = Vector3.zero;
		if(!isPlayer){
			pos = RIGHT_BUTTON_POS;
			pos.y = -UIRoot.Height / 2 - OUT_POS_Y;
		}
		else{
			if(readyOkFlg){
				pos = RIGHT_BUTTON_POS;
				pos.y = -UIRoot.Height / 2 - OUT_POS_Y;
			}
			else{
				if(targetCpuFlg){
					pos = RIGHT_BUTTON_POS;
					pos.y = -UIRoot.Height / 2 + (inPosFlg ? IN_POS_Y : -OUT_POS_Y);
				}
				else{
					pos = RIGHT_BUTTON_POS;
					pos.y = -UIRoot.Height / 2 + (inPosFlg ? IN_POS_Y : -OUT_POS_Y);
				}
			}
		}

		return pos;
	}

	/**
	 *  退室ボタンの位置を求める
	 */
	private Vector3 GetLeaveButtonPos(bool inPosFlg){
		// For a spectator x stays 0 and y is always the hidden row. A ready player gets the button
		// centered and an unready player gets it on the left, in both cases following inPosFlg.
		Vector3 pos = Vector3.zero;
		if(!isPlayer){
			pos.y = -UIRoot.Height / 2 - OUT_POS_Y;
		}
		else{
			if(readyOkFlg){
				pos = CENTOR_BUTTON_POS;
				pos.y = -UIRoot.Height / 2 + (inPosFlg ? IN_POS_Y : -OUT_POS_Y);
			}
			else{
				if(targetCpuFlg){
					pos = LEFT_BUTTON_POS;
					pos.y = -UIRoot.Height / 2 + (inPosFlg ? IN_POS_Y : -OUT_POS_Y);
				}
				else{
					pos = LEFT_BUTTON_POS;
					pos.y = -UIRoot.Height / 2 + (inPosFlg ? IN_POS_Y : -OUT_POS_Y);
				}
			}
		}

		return pos;
	}

	
	/**
	 *  初期化
	 */
	public void Init(bool targetCpuFlg, Action onReady, Action onLeave){
		// isPlayer starts false, so the first layout is the spectator one until SetIsPlayer runs;
		// everything built here is a child of this object.
		isPlayer = false;
		timeLimitFlg = false;

		// ダイアログ作成
		dialog = CommonNGUIDialog.CreateObject(this.gameObject);
		dialog.Init(false);

		// 準備完了ボタン作成
		readyButton = CommonNGUIButton.CreateObject(this.gameObject);
		readyButton.SetLabel(CommonNGUIButton.ImageIndex.JYUNBI_OK);
		readyButton.SetBgSize(254, 92, false);
		readyButton.SetSeType(SoundManager.SeType.SELECT);
		// ForceReadButtonAction also goes through this button, so onReady serves both manual and
		// forced presses.
		readyButton.SetClickAction(onReady);

		// 退室ボタン作成
		leaveButton = CommonNGUIButton.CreateObject(this.gameObject);
		leaveButton.SetLabel(CommonNGUIButton.ImageIndex.TAISITU);
		leaveButton.SetBgSize(254, 92, false);
		leaveButton.SetSeType(SoundManager.SeType.CANCEL);
		leaveButton.SetClickAction(onLeave);

		// メッセージ作成
		messageLabel = CommonNGUILabel.CreateObject(this.gameObject);
		messageLabel.SetParam(MSG_LABEL_PARAM);
		dialog.AddLabel("message", messageLabel);

		// ダイアログサイズ
		dialog.SetSize(DIALOG_WIDTH, DIALOG_HEIGHT);

		// ポジション
		dialog.transform.localPosition = DIALOG_POS;

		// 制限時間表示
		timeLimitViewer = GameTimeLimitIconViewer.CreateObject(this.gameObject);
		// The icon sits centered on the shown-button row and stays inactive until ShowTimeLimit.
		timeLimitViewer.Init(5);
		timeLimitViewer.transform.localPosition = new Vector3(0, -UIRoot.Height / 2 + IN_POS_Y, 0);
		timeLimitViewer.gameObject.SetActive(false);

		// 対戦CPUならtrue
		this.targetCpuFlg = targetCpuFlg;

		// メッセージをセット
		SetMessageText();

		// デプス
		SetDepth();

		// 初期状態はHIDE
		viewFlg = false;
		// Alpha 0 together with viewFlg false is the hidden state that Show later fades in from.
		dialog.SetAlpha(0.0f);

		readyButton.transform.localPosition = GetReadyButtonPos(false);
		leaveButton.transform.localPosition = GetLeaveButtonPos(false);

		Debug.Log("targetCpuFlg:" + targetCpuFlg);
	}

	/**
	 *  デプス設定
	 */
	public int SetDepth(int depth = 0){
		// Depths are assigned in a chain: each widget gets the value returned by the previous
		// call, starting from depth, in the order ready button, leave button, time-limit icon,
		// dialog. The last value is returned so a caller can stack more widgets above.
		depth = readyButton.SetDepth(depth);
		depth = leaveButton.SetDepth(depth);
		depth = timeLimitViewer.SetDepth(depth);
		depth = dialog.SetDepth(depth);

		return depth;
	}

	public void Show(float time = 0.3f){
		// Clicks are off while the buttons move, and each button is re-enabled only by its own
		// tween's OnFinish. Each button is first placed at its hidden spot, then slides to its
		// shown spot over time seconds.
		SetHitEnable(false);

		viewFlg = true;
		dialog.Fade(1.0f, time);

		readyButton.transform.localPosition = GetReadyButtonPos(false);
		MyTween tween = MyTween.Add(readyButton.gameObject, time, 0, MyTween.Loop.ONCE);
		tween.Move(GetReadyButtonPos(true));
		tween.OnFinish += () => {
			readyButton.SetClickActionEnable(true);
		};

		leaveButton.transform.localPosition = GetLeaveButtonPos(false);
		tween = MyTween.Add(leaveButton.gameObject, time, 0, MyTween.Loop.ONCE);
		tween.Move(GetLeaveButtonPos(true));
		tween.OnFinish += () => {
			leaveButton.SetClickActionEnable(true);
		};
	}

	/// <summary>
	/// Clicks stay disabled after this; only Show turns them back on. Passing timeWith false leaves
	/// the time-limit icon and timeLimitFlg unchanged.
	/// </summary>
	public void Hide(float time = 0.3f, bool timeWith = true){
		SetHitEnable(false);

		viewFlg = false;
		dialog.Fade(0.0f, time);

		MyTween tween = MyTween.Add(readyButton.gameObject, time, 0, MyTween.Loop.ONCE);
		tween.Move(GetReadyButtonPos(false));
		tween = MyTween.Add(leaveButton.gameObject, time, 0, MyTween.Loop.ONCE);
		tween.Move(GetLeaveButtonPos(false));

		if(timeWith){
			HideTimeLimit();
		}
	}

	public void ShowTimeLimit(){
		// The viewer's Show and Hide are coroutines, so they run on this component; timeLimitFlg
		// changes at once, before the animation ends.
		StartCoroutine(timeLimitViewer.Show(10, 0.05f));
		timeLimitFlg = true;
	}

	public void HideTimeLimit(){
		StartCoroutine(timeLimitViewer.Hide(0.05f));
		timeLimitFlg = false;
	}

	public bool isTimeOver(){
		return (timeLimitViewer.isTimeOver());
	}

	/// <summary>
	/// Presses the ready button on the player's behalf, but only while the time limit is shown;
	/// otherwise it does nothing.
	/// </summary>
	public void ForceReadButtonAction(){
		if(timeLimitFlg){
			readyButton.OnButtonClick(null);
		}
	}

	/**
	 *  ヒット判定有効無効切り替え
	 */
	public void SetHitEnable(bool enabled){
		readyButton.SetClickActionEnable(enabled);
		leaveButton.SetClickActionEnable(enabled);
	}	

	/**
	 *  対戦相手がCPUかのフラグセッター
	 */
	public void SetTargetCpuFlg(bool targetCpuFlg){
		// While shown, each button slides to its hidden spot. OnFinish then places it at the
		// hidden spot again and slides it in, 0.15 s each way. When the panel is hidden, the
		// buttons are just placed off screen. The message updates at once in both cases.
		this.targetCpuFlg = targetCpuFlg;

		if(viewFlg){
			Vector3 localPosition = GetReadyButtonPos(false);
			MyTween tween = MyTween.Add(readyButton.gameObject, 0.15f, 0, MyTween.Loop.ONCE);
			tween.Move(localPosition);
			tween.OnFinish += () => {
				readyButton.transform.localPosition = GetReadyButtonPos(false);
				tween = MyTween.Add(readyButton.gameObject, 0.15f, 0, MyTween.Loop.ONCE);
				tween.Move(GetReadyButtonPos(true));
			};

			localPosition = GetLeaveButtonPos(false);
			tween = MyTween.Add(leaveButton.gameObject, 0.15f, 0, MyTween.Loop.ONCE);
			tween.Move(localPosition);
			tween.OnFinish += () => {
				leaveButton.transform.localPosition = GetLeaveButtonPos(false);
				tween = MyTween.Add(leaveButton.gameObject, 0.15f, 0, MyTween.Loop.ONCE);
				tween.Move(GetLeaveButtonPos(true));
			};
		}
		else{
			dialog.SetAlpha(0.0f);
			readyButton.transform.localPosition = GetReadyButtonPos(false);
			leaveButton.transform.localPosition = GetLeaveButtonPos(false);
		}

		SetMessageText();

		Debug.Log("targetCpuFlg:" + targetCpuFlg);
	}

	/**
	 *  プレイヤーかどうかのフラグセッター 
	 */
	public void SetIsPlayer(bool isPlayer){
		// Same out-then-in sequence, but isPlayer is assigned only after the slide-out targets are
		// computed. The buttons leave by the old layout's hidden spots, while the OnFinish
		// callbacks run later and read the new value.
		if(viewFlg){
			Vector3 localPosition;
			localPosition = GetReadyButtonPos(false);
			MyTween tween = MyTween.Add(readyButton.gameObject, 0.15f, 0, MyTween.Loop.ONCE);
			tween.Move(localPosition);
			tween.OnFinish += () => {
				readyButton.transform.localPosition = GetReadyButtonPos(false);
				tween = MyTween.Add(readyButton.gameObject, 0.15f, 0, MyTween.Loop.ONCE);
				tween.Move(GetReadyButtonPos(true));
			};

			localPosition = GetLeaveButtonPos(false);
			tween = MyTween.Add(leaveButton.gameObject, 0.15f, 0, MyTween.Loop.ONCE);
			tween.Move(localPosition);
			tween.OnFinish += () => {
				leaveButton.transform.localPosition = GetLeaveButtonPos(false);
				tween = MyTween.Add(leaveButton.gameObject, 0.15f, 0, MyTween.Loop.ONCE);
				tween.Move(GetLeaveButtonPos(true));
			};

			this.isPlayer = isPlayer;
		}
		else{
			this.isPlayer = isPlayer;
			dialog.SetAlpha(0.0f);
			readyButton.transform.localPosition = GetReadyButtonPos(false);
			leaveButton.transform.localPosition = GetLeaveButtonPos(false);
		}

		SetMessageText();
	}

	/**
	 *  準備完了しているかのフラグセッター
	 */
	public void SetReadyOk(bool readyOkFlg){
		// Same sequence as SetIsPlayer. For example, when a player turns ready, the ready button
		// slides out and stays hidden, and the leave button comes back in at the center.
		if(viewFlg){
			Vector3 localPosition;
			localPosition = GetReadyButtonPos(false);
			MyTween tween = MyTween.Add(readyButton.gameObject, 0.15f, 0, MyTween.Loop.ONCE);
			tween.Move(localPosition);
			tween.OnFinish += () => {
				readyButton.transform.localPosition = GetReadyButtonPos(false);
				tween = MyTween.Add(readyButton.gameObject, 0.15f, 0, MyTween.Loop.ONCE);
				tween.Move(GetReadyButtonPos(true));
			};

			localPosition = GetLeaveButtonPos(false);
			tween = MyTween.Add(leaveButton.gameObject, 0.15f, 0, MyTween.Loop.ONCE);
			tween.Move(localPosition);
			tween.OnFinish += () => {
				leaveButton.transform.localPosition = GetLeaveButtonPos(false);
				tween = MyTween.Add(leaveButton.gameObject, 0.15f, 0, MyTween.Loop.ONCE);
				tween.Move(GetLeaveButtonPos(true));
			};

			this.readyOkFlg = readyOkFlg;
		}
		else{
			this.readyOkFlg = readyOkFlg;
			readyButton.transform.localPosition = GetReadyButtonPos(false);
			leaveButton.transform.localPosition = GetLeaveButtonPos(false);
		}
		SetMessageText();
	}

	public static GameReadyConfirmManager CreateObject(GameObject parentObj, bool activeFlg = true) {
		const string PREFAB_PATH = "Prefabs/Game/GameReadyConfirmManager";

		// The prefab must carry a GameReadyConfirmManager component, or the final GetComponent
		// returns null.
		GameObject obj = (GameObject)Instantiate(Resources.Load(PREFAB_PATH), Vector3.zero, parentObj.transform.localRotation);

		// 現在の値を記憶しておいてあとで入れてあげる
		Vector3 localPosition = obj.transform.localPosition;
		Quaternion localRotation = obj.transform.localRotation;
		Vector3 localScale = obj.transform.localScale;
		
		// parentに入れてあげる
		obj.transform.parent = parentObj.transform;
		
		// 値を再セット
		obj.transform.localPosition = localPosition;
		obj.transform.localRotation = localRotation;
		obj.transform.localScale = localScale;
		
		// 使わないものはActiveをfalseで
		obj.SetActive(activeFlg);

		return obj.GetComponent<GameReadyConfirmManager>();
	}
}
