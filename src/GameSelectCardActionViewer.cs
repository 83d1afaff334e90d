/*
 * Shows the bottom-of-screen controls for a card choice. Choosing from the hand shows a take-out
 * and a cancel button; choosing from the deck shows a centred take-out button with a prompt; while
 * the opponent acts only a message is shown. Init must run first, because it creates the dialog
 * and both buttons and stores the three callbacks. Each Show coroutine parks the buttons off
 * screen, disables clicks, moves them in over 0.1 s, then attaches the callback and sets the
 * state. The matching Hide coroutine reverses this and sets the state back to NONE.
 */
using UnityEngine;
using System.Collections;

public class GameSelectCardActionViewer : MonoBehaviour {

	public enum State {
		NONE,
		HAND_SELECT,
		DECK_SELECT,
		ENEMY_PLAY,
	}

	private const int DIALOG_WIDTH = 300, DIALOG_HEIGHT = 120;
	private const string MSG_TEXT_DECK_SELECT = "選択してください";
	private const string MSG_TEXT_ENEMY_SELECT = "対戦相手が\n操作中です";

	private CommonNGUIDialog msgDialog;
	private CommonNGUIButton takeOutButton, cancelButton;

	private System.Action onTakeOutHand, onTakeOutDeck, onCancel;

	private State _state;

	/// <summary>
	/// Set by every Show and cleared only at the end of a Hide, so a second Show with no Hide in
	/// between does nothing.
	/// </summary>
	private bool showFlg;

	/// <summary>
	/// On-screen positions sit 45 units above the bottom edge of the UI root (-Height / 2). The OUT
	/// positions below are 60 units beneath that edge, off screen, so each tween moves a button 105
	/// units.
	/// </summary>
	private static Vector3 LEFT_BUTTON_POS {
		get { return new Vector3(-150f, -UIRoot.Height / 2 + 45, 0); }
	}
	private static Vector3 RIGHT_BUTTON_POS {
		get { return new Vector3(150, -UIRoot.Height / 2 + 45, 0); }
	}
	private static Vector3 CENTOR_BUTTON_POS {
		get { return new Vector3(0, -UIRoot.Height / 2 + 45, 0); }
	}

	private static Vector3 LEFT_BUTTON_OUT_POS {
		get { return new Vector3(-150f, -UIRoot.Height / 2 - 60, 0); }
	}
	private static Vector3 RIGHT_BUTTON_OUT_POS {
		get { return new Vector3(150, -UIRoot.Height / 2 - 60, 0); }
	}
	private static Vector3 CENTOR_BUTTON_OUT_POS {
		get { return new Vector3(0, -UIRoot.Height / 2 - 60, 0); }
	}

	/// <summary>
	/// The message sits 160 units (deck) or 140 units (opponent) above the bottom edge, above the
	/// buttons.
	/// </summary>
	private static Vector3 MSG_TEXT_DECK_POS {
		get { return new Vector3(0, -UIRoot.Height / 2 + 160, 0); }
	}
	private static Vector3 MSG_TEXT_ENEMY_POS {
		get { return new Vector3(0, -UIRoot.Height / 2 + 140, 0); }
	}

	public State state {
		get { return _state; }
	}


	public void Init(System.Action onTakeOutHand, System.Action onTakeOutDeck, System.Action onCancel) {
		// 初期化
		_state = State.NONE;
		this.onTakeOutHand = onTakeOutHand;
		this.onTakeOutDeck = onTakeOutDeck;
		this.onCancel = onCancel;

		// dialogを作る
		msgDialog = CommonNGUIDialog.CreateObject(gameObject);
		msgDialog.Init(true);
		// The dialog starts invisible; only the deck and opponent Show coroutines fade it in.
		msgDialog.SetAlpha(0f);
		msgDialog.SetSize(DIALOG_WIDTH, DIALOG_HEIGHT, false);


		// 出すボタンを作る
		takeOutButton = CommonNGUIButton.CreateObject(gameObject);
		takeOutButton.SetLabel(CommonNGUIButton.ImageIndex.DASU);
		takeOutButton.transform.localPosition = RIGHT_BUTTON_OUT_POS;
		takeOutButton.SetSeType(SoundManager.SeType.SELECT);

		// キャンセルボタンを作る
		cancelButton = CommonNGUIButton.CreateObject(gameObject);
		cancelButton.SetLabel(CommonNGUIButton.ImageIndex.CANCEL);
		cancelButton.transform.localPosition = LEFT_BUTTON_OUT_POS;
		cancelButton.SetSeType(SoundManager.SeType.CANCEL);

		// デフォルト設定
		SetDepth();

	}

	/// <summary>
	/// Chains the depths: each widget starts from the value the previous one returned, and the
	/// result is the next free depth for anything layered above.
	/// </summary>
	public int SetDepth(int depth = 0) {

		depth = msgDialog.SetDepth(depth);
		depth = takeOutButton.SetDepth(depth);
		depth = cancelButton.SetDepth(depth);

		return depth;
	}


	#region 手札選択
	public IEnumerator ShowHandAction() {

		if (showFlg) {
			yield break;
		}

		// 表示
		float time = 0.1f;
		showFlg = true;
		// Hand selection shows no message, so the dialog is kept transparent.
		msgDialog.SetAlpha(0f);

		// ボタンを描く 
		takeOutButton.transform.localPosition = RIGHT_BUTTON_OUT_POS;
		cancelButton.transform.localPosition = LEFT_BUTTON_OUT_POS;



		// Clicks stay disabled while the buttons move; the callbacks are attached only after the
		// tween time has passed.
		takeOutButton.SetClickActionEnable(false);
		cancelButton.SetClickActionEnable(false);

		// 表示
		MyTween tween = MyTween.Add(takeOutButton.gameObject, time, 0f);
		tween.Move(RIGHT_BUTTON_POS);
		tween = MyTween.Add(cancelButton.gameObject, time, 0f);
		tween.Move(LEFT_BUTTON_POS);

		yield return new WaitForSeconds(time);

		takeOutButton.SetClickAction(onTakeOutHand);
		cancelButton.SetClickAction(onCancel);

		_state = State.HAND_SELECT;
	}


	public IEnumerator HideHandAction() {

		float time = 0.1f;

		takeOutButton.SetClickActionEnable(false);
		cancelButton.SetClickActionEnable(false);

		// 非表示
		MyTween tween = MyTween.Add(takeOutButton.gameObject, time, 0f);
		tween.Move(RIGHT_BUTTON_OUT_POS);
		tween = MyTween.Add(cancelButton.gameObject, time, 0f);
		tween.Move(LEFT_BUTTON_OUT_POS);

		yield return new WaitForSeconds(time);

		showFlg = false;
		// The state returns to NONE only after the tween time, so code reading state during a hide
		// still sees the old value.
		_state = State.NONE;

	}
	#endregion 手札選択




	#region 山札選択
	public IEnumerator ShowDeckAction() {
		float time = 0.1f;
		if (showFlg) {
			yield break;
		}

		// 表示
		showFlg = true;
		msgDialog.transform.localPosition = MSG_TEXT_DECK_POS;
		msgDialog.SetMessage(MSG_TEXT_DECK_SELECT);
		msgDialog.SetAlpha(0f);
		msgDialog.Fade(1f, time);


		// ボタンを描く 
		takeOutButton.transform.localPosition = CENTOR_BUTTON_OUT_POS;
		// In deck selection the cancel button stays parked off screen and gets no callback.
		cancelButton.transform.localPosition = LEFT_BUTTON_OUT_POS;

		takeOutButton.SetClickActionEnable(false);
		cancelButton.SetClickActionEnable(false);


		// 表示
		MyTween tween = MyTween.Add(takeOutButton.gameObject, time, 0f);
		tween.Move(CENTOR_BUTTON_POS);

		yield return new WaitForSeconds(time);

		takeOutButton.SetClickAction(onTakeOutDeck);

		_state = State.DECK_SELECT;
	}


	public IEnumerator HideDeckAction() {
		float time = 0.1f;

		msgDialog.Fade(0f, time);

		takeOutButton.SetClickActionEnable(false);
		cancelButton.SetClickActionEnable(false);

		// 非表示
		MyTween tween = MyTween.Add(takeOutButton.gameObject, time, 0f);
		// Only the take-out button moves out, matching ShowDeckAction, which left cancel off
		// screen.
		tween.Move(CENTOR_BUTTON_OUT_POS);

		yield return new WaitForSeconds(time);

		showFlg = false;
		_state = State.NONE;

	}
	#endregion 山札選択




	#region 敵選択中

	public IEnumerator ShowEnemyAction() {
		float time = 0.1f;
		if (showFlg) {
			yield break;
		}

		// 表示
		showFlg = true;
		msgDialog.SetAlpha(0f);
		msgDialog.transform.localPosition = MSG_TEXT_ENEMY_POS;
		msgDialog.SetMessage(MSG_TEXT_ENEMY_SELECT);
		msgDialog.Fade(1f, time);


		// ボタンを描く 
		takeOutButton.transform.localPosition = RIGHT_BUTTON_OUT_POS;
		cancelButton.transform.localPosition = LEFT_BUTTON_OUT_POS;

		// No button is moved in while the opponent acts; only the message fades in.
		takeOutButton.SetClickActionEnable(false);
		cancelButton.SetClickActionEnable(false);

		yield return new WaitForSeconds(time);

		_state = State.ENEMY_PLAY;
	}


	public IEnumerator HideEnemyAction() {
		float time = 0.1f;

		msgDialog.Fade(0f, time);

		takeOutButton.SetClickActionEnable(false);
		cancelButton.SetClickActionEnable(false);

		yield return new WaitForSeconds(time);

		showFlg = false;
		_state = State.NONE;
	}

	#endregion




	#region 静的メソッド

	// 生成メソッド
	public static GameSelectCardActionViewer CreateObject(GameObject parentObj)
	{
		// Creates an empty object under the parent with zero rotation and position and unit scale.
		// Init still has to be called on the returned component.
		GameObject obj = new GameObject("GameSelectCardActionViewer");

		obj.transform.parent = parentObj.transform;

		obj.transform.localEulerAngles = Vector3.zero;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;

		var instance = obj.AddComponent<GameSelectCardActionViewer>();

		return instance;
	}

	#endregion 静的メソッド
}
