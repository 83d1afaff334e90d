/*
 * Builds and animates the in-game stamp button bar: an on/off button, a config button and one
 * button per stamp type in the user's stamp list, all hung under either a player root or a
 * spectator root. Init must run first; it builds both roots off-screen, creates the buttons and
 * lays them out through SetDepth and SetRoot. Show and Hide are coroutines that slide the active
 * root between its out and in positions and, while the bar is open (onFlg), fan the buttons out or
 * pull them back through OpenCloseButton. SetCoolDown greys and disables the stamp buttons, and
 * Update lifts the cooldown once the shared timeChecker runs out. The isPlayer flag set by Show
 * picks the root, scale, spacing and hit size that every later layout uses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameStampButtonViewer : MonoBehaviour {
	private const int	PLAYER_BUTTON_POS_OFFSET_X	= 85;
	private const float PLAYER_BUTTON_SCALE			= 0.5f;
	private const int	SEPCTOR_BUTTON_POS_OFFSET_X	= 75;
	private const float SPECTOR_BUTTON_SCALE		= 0.5f;
	/// <summary>
	/// Seconds handed to timeChecker when a cooldown starts; Update ends the cooldown once this
	/// time has run out.
	/// </summary>
	private const float COOL_DOWN_TIME				= 2.0f;
	private TimeChecker _timeChecker = null;

	private Dictionary<StampData.StampType, GameStampButton> dicStampButton = new Dictionary<StampData.StampType, GameStampButton>();

	/// <summary>
	/// Index 0 is the config button and later entries follow the order of UserData's stamp list, so
	/// RefreshStamopIcon reads stamp buttons at an offset of one. The on/off button is kept out of
	/// this list, which leaves it untouched by hit enabling and cooldown colouring.
	/// </summary>
	private List<GameStampButton>	stampButtonList	= new List<GameStampButton>();
	private GameObject				playerButtonRoot;
	private GameObject				spectorButtonRoot;
	private GameStampButton			onoffButton;

	/// <summary>
	/// Creates the checker on first use and sets it to zero, so Update and SetCoolDown can call it
	/// before any cooldown has started. Because the getter always fills the field, the null test in
	/// Update always passes.
	/// </summary>
	private TimeChecker timeChecker {
		get {
			if(_timeChecker == null) {
				_timeChecker = TimeChecker.CreateChecker(0);
				_timeChecker.Set(0);				
			}
			return _timeChecker;
		}
	}
	/// <summary>
	/// Set only after Show's slide-in wait has finished and cleared at the start of Hide; SetOnOff
	/// animates the buttons only while this is true.
	/// </summary>
	public bool showFlg { get; private set; }
	public bool onFlg { get; private set; }
	public bool coolDownFlg { get; private set; }
	private bool isPlayer = false;

	//=================================================================================
	// Unity標準.
	//=================================================================================
	private void Update() {
		// Once the checker has run out during a cooldown, the bar is re-enabled and whitened a
		// single time, so later hit or colour changes are not overridden.
		if(coolDownFlg && timeChecker != null && timeChecker.isTimeOver(true)) {
			SetCoolDown(false);
		}
	}

	//=================================================================================
	// 処理.
	//=================================================================================
	private void SetRoot() {
		// Puts the active root back at its out position and reparents every button under it at the
		// root's scale, centred on it. Init calls this, and Show calls it again after isPlayer
		// changes so the buttons follow the right root. Resetting each local position to zero also
		// collapses any fanned-out layout.
		Transform rootTrans = null;
		float scale = 1.0f;
		if(isPlayer) {
			playerButtonRoot.transform.localPosition = GetOutPosPlayer();
			rootTrans = playerButtonRoot.transform;
			scale = PLAYER_BUTTON_SCALE;
		}
		else {
			spectorButtonRoot.transform.localPosition = GetOutPosSpector();
			rootTrans = spectorButtonRoot.transform;
			scale = SPECTOR_BUTTON_SCALE;
		}

		//子のスタンプボタンを設定.
		int width	= 128;
		int height	= 128;

		if(isPlayer) {
			width	= 165;
			height	= 200;
		}
		onoffButton.transform.SetParent(rootTrans);
		onoffButton.transform.localScale = Vector3.one * scale;
		onoffButton.transform.transform.localPosition = Vector3.zero;
		onoffButton.SetHitScale(width, height);
		foreach(GameStampButton btn in stampButtonList) {
			btn.transform.SetParent(rootTrans);
			btn.transform.localScale = Vector3.one * scale;
			btn.transform.transform.localPosition = Vector3.zero;
			btn.SetHitScale(width, height);
		}
	}
	private Vector3 GetInPosPlayer() {
		// In and out positions are measured from the UIRoot centre. The out positions keep the
		// same height as the in positions but sit 100 units past the right edge, so Show and Hide
		// slide the bar horizontally.
		return new Vector3(213.0f, (float)(-UIRoot.Height / 2 + 40));
	}
	private Vector3 GetInPosSpector() {
		return new Vector3((float)(UIRoot.Width / 2 - 32), (float)(-UIRoot.Height / 2 + 150));
	}
	private Vector3 GetOutPosPlayer() {
		return new Vector3((float)(UIRoot.Width / 2 + 100), (float)(-UIRoot.Height / 2 + 40));
	}
	private Vector3 GetOutPosSpector() {
		return new Vector3((float)(UIRoot.Width / 2 + 100), (float)(-UIRoot.Height / 2 + 150));
	}
	/// <summary>
	/// Opening tweens the on/off button to the root centre with a back-out ease and spreads the
	/// list buttons to the left. Closing tweens every button back to the centre without easing.
	/// </summary>
	private void OpenCloseButton(bool openFlg, float time) {
		if(openFlg) {
			int offset_x = 0;
			Vector3 offsetPos = Vector3.right;
			float scale = 1.0f;
			if(isPlayer) {
				offset_x = PLAYER_BUTTON_POS_OFFSET_X;
				offsetPos = Vector3.left;
				scale = PLAYER_BUTTON_SCALE;

				onoffButton.transform.localScale = Vector3.one * scale;
				Vector3 pos = Vector3.zero;
				MyTween tween = MyTween.Add(onoffButton.gameObject, time, 0, MyTween.Loop.ONCE);
				tween.Move(pos, new MyTween.Easing(MyTween.EaseBackOut));

				// Stamp buttons take offsets of 5, 4, 3 and so on times the step, while the config
				// button at index 0 keeps one step and does not use up a count. For a player step
				// of 85, the first stamp goes to x = -425 and the next to -340, while config sits
				// at -85.
				int cnt = 5;
				foreach(GameStampButton button in stampButtonList) {
					button.transform.localScale = Vector3.one * scale;

					if(button.stampType != StampData.StampType.CONFIG) {
						pos = offsetPos * (offset_x * (cnt--));
					}
					else {
						pos = offsetPos * (offset_x);
					}
					tween = MyTween.Add(button.gameObject, time, 0, MyTween.Loop.ONCE);
					tween.Move(pos, new MyTween.Easing(MyTween.EaseBackOut));
				}
			}
			else {
				offset_x = SEPCTOR_BUTTON_POS_OFFSET_X;
				offsetPos = Vector3.left;
				scale = SPECTOR_BUTTON_SCALE;

				onoffButton.transform.localScale = Vector3.one * scale;
				Vector3 pos = Vector3.zero;
				MyTween tween = MyTween.Add(onoffButton.gameObject, time, 0, MyTween.Loop.ONCE);
				tween.Move(pos, new MyTween.Easing(MyTween.EaseBackOut));

				int cnt = 5;
				foreach(GameStampButton button in stampButtonList) {
					button.transform.localScale = Vector3.one * scale;

					if(button.stampType != StampData.StampType.CONFIG) {
						pos = offsetPos * (offset_x * (cnt--));
					}
					else {
						pos = offsetPos * (offset_x);
					}
					tween = MyTween.Add(button.gameObject, time, 0, MyTween.Loop.ONCE);
					tween.Move(pos, new MyTween.Easing(MyTween.EaseBackOut));
				}
			}
		}
		else {
			MyTween tween = MyTween.Add(onoffButton.gameObject, time, 0, MyTween.Loop.ONCE);
			tween.Move(Vector3.zero, null);

			foreach(GameStampButton button in stampButtonList) {
				tween = MyTween.Add(button.gameObject, time, 0, MyTween.Loop.ONCE);
				tween.Move(Vector3.zero, null);
			}
		}
	}

	//=================================================================================
	// 公開関数.
	//=================================================================================
	/// <summary>
	/// 初期化.
	/// </summary>
	public void Init(System.Action<StampData.StampType> onClick) {
		// Both roots start at their out positions, so the bar is off-screen until Show slides one
		// of them in. The buttons are created on this object first and then reparented by SetRoot.
		playerButtonRoot = new GameObject("playerButtonRoot");
		playerButtonRoot.transform.SetParent(transform);
		playerButtonRoot.transform.localScale = Vector3.one;
		playerButtonRoot.transform.localPosition = GetOutPosPlayer();

		spectorButtonRoot = new GameObject("spectorButtonRoot");
		spectorButtonRoot.transform.SetParent(transform);
		spectorButtonRoot.transform.localScale = Vector3.one;
		spectorButtonRoot.transform.localPosition = GetOutPosSpector();

		onoffButton = GameStampButton.CreateObject(this.gameObject);
		onoffButton.Init(StampData.StampType.ON_OFF, onClick);

		GameStampButton cfgBtn = GameStampButton.CreateObject(this.gameObject);
		cfgBtn.Init(StampData.StampType.CONFIG, onClick);
		stampButtonList.Add(cfgBtn);

		// Adds one button per stamp type after the config button, in list order, which is the
		// layout RefreshStamopIcon expects.
		List<StampData.StampType> list = UserData.instance.GetStampList();
		foreach(StampData.StampType type in list) {
			GameStampButton btn = GameStampButton.CreateObject(this.gameObject);
			btn.Init(type, onClick);
			stampButtonList.Add(btn);
		}
		// Resetting isPlayer to false makes the first SetRoot place the buttons under the
		// spectator root; Show moves them again later.
		showFlg = false;
		isPlayer = false;
		onFlg = false;
		SetDepth(0);
		SetRoot();
	}
	/// <summary>
	/// 深度設定.
	/// </summary>
	public int SetDepth(int depth = 0) {
		// Chains depth through the buttons, each returning the next depth to use. The on/off
		// button gets the highest values and so draws on top in NGUI.
		foreach(GameStampButton button in stampButtonList) {
			depth = button.SetDepth(depth);
		}
		depth = onoffButton.SetDepth(depth);
		return depth;
	}
	/// <summary>
	/// スタンプボタンの押下切替.
	/// </summary>
	public void SetHitEnable(bool enabled) {
		foreach(GameStampButton button in stampButtonList) {
			button.SetHitEnable(enabled);
		}
	}
	/// <summary>
	/// クールダウン状態の切り替え.
	/// </summary>
	public void SetCoolDown(bool coolDownFlg) {
		// Starting a cooldown disables and greys only the list buttons, leaving the on/off button
		// active. Ending it re-enables the buttons, whitens them and sets the checker to zero.
		this.coolDownFlg = coolDownFlg;
		if(coolDownFlg) {
			SetHitEnable(false);
			foreach(GameStampButton button in stampButtonList) {
				button.SetColor(Color.gray);
			}
			timeChecker.Set(COOL_DOWN_TIME);
		}
		else {
			SetHitEnable(true);
			foreach(GameStampButton button in stampButtonList) {
				button.SetColor(Color.white);
			}
			timeChecker.Set(0);
		}
	}
	/// <summary>
	/// ゲーム開始時にスタンプボタンを表示する.
	/// </summary>
	public IEnumerator Show(float wait, bool isPlayer) {
		// isPlayer must be set before SetRoot so the buttons are moved under the root that is
		// about to slide in. Hits stay off during the slide.
		this.isPlayer = isPlayer;
		SetHitEnable(false);
		SetRoot();
		MyTween tween = null;
		if(isPlayer) {
			playerButtonRoot.transform.localPosition = GetOutPosPlayer();
			tween = MyTween.Add(playerButtonRoot.gameObject, wait, 0, MyTween.Loop.ONCE);
			tween.Move(GetInPosPlayer(), null);
		}
		else {
			spectorButtonRoot.transform.localPosition = GetOutPosSpector();
			tween = MyTween.Add(spectorButtonRoot.gameObject, wait, 0, MyTween.Loop.ONCE);
			tween.Move(GetInPosSpector(), null);
		}

		//開いた状態でバトルに入ってきた場合の対応.
		if(onFlg) {
			// The fan-out runs for the same duration as the slide-in.
			OpenCloseButton(true, wait);
		}
		// Waits an extra 0.1 s past the tween time before marking the bar shown and enabling hits.
		yield return new WaitForSeconds(wait + 0.1f);
		showFlg = true;
		SetHitEnable(true);
	}
	/// <summary>
	/// バトル終了時にスタンプボタンを非表示にする.
	/// </summary>
	public IEnumerator Hide(float wait) {
		// showFlg is cleared before the wait, so a SetOnOff call during the slide-out changes
		// state without animating. Hits are left disabled.
		SetHitEnable(false);
		MyTween tween = null;
		if(isPlayer) {
			tween = MyTween.Add(playerButtonRoot.gameObject, wait, 0, MyTween.Loop.ONCE);
			tween.Move(GetOutPosPlayer(), null);
		}
		else {
			tween = MyTween.Add(spectorButtonRoot.gameObject, wait, 0, MyTween.Loop.ONCE);
			tween.Move(GetOutPosSpector(), null);
		}

		if(onFlg) {
			OpenCloseButton(false, wait);
		}

		showFlg = false;
		yield return new WaitForSeconds(wait + 0.1f);
	}
	/// <summary>
	/// 開閉処理.
	/// </summary>
	public void SetOnOff(bool onFlg) {
		// Pushes the open state to every button, including the on/off button. The spread is
		// animated over 0.3 s only while the bar is shown; otherwise Show applies the open layout
		// on its next run.
		this.onFlg = onFlg;
		onoffButton.SetOnOff(onFlg);
		foreach(GameStampButton button in stampButtonList) {
			button.SetOnOff(onFlg);
		}

		if(showFlg) {
			OpenCloseButton(onFlg, 0.3f);
		}
	}
	/// <summary>
	/// 個別所持代替反映.
	/// </summary>
	public void RefreshStamopIcon() {
		List<StampData.StampType> list = UserData.instance.GetStampList();

		// Maps list[i] onto stampButtonList[i + 1], skipping the config button at index 0. No
		// buttons are added here, so the list must be no longer than it was when Init ran.
		for(int i = 0; i < list.Count; i++) {
			GameStampButton button = stampButtonList[i+1];
			button.SetStampType(list[i]);
		}
	}
	/// <summary>
	/// ゲームオブジェクトの生成.
	/// </summary>
	public static GameStampButtonViewer CreateObject(GameObject parentObj) {
		// The local pose is read before parenting and written back afterwards, so the new object
		// keeps the identity local position, rotation and scale under the parent. It also takes
		// the parent's layer.
		GameObject obj = new GameObject("GameStampButtonViewer");
		
		Vector3 pos = obj.transform.localPosition;
		Quaternion rot = obj.transform.localRotation;
		Vector3 scale = obj.transform.localScale;
		
		obj.transform.parent = parentObj.transform;
		obj.transform.localPosition = pos;
		obj.transform.localRotation = rot;
		obj.transform.localScale = scale;
		obj.layer = parentObj.layer;
		
		return obj.AddComponent<GameStampButtonViewer>();
	}
}
