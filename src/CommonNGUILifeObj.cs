/*
 * Drives one life indicator built from an off sprite and three "on" sprite layers through a small
 * state machine. ChangeState calls EndState, stores the new state and then StartState, which
 * launches a coroutine for that state. LIGHT_UP fades the layers in and moves to WAIT_ON after 1
 * s; LIGHT_OUT fades them out and moves to WAIT_OFF after 0.8 s. Init sets index and lightUpFlg
 * and enters INIT, which clears the layers and settles on the matching resting state. SetLightFlg
 * animates a change, while SetLightNoneAnime jumps straight to the result; both ignore a value
 * equal to the current flag.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 汎用NGUIライフオブジェクト.
/// </summary>
public class CommonNGUILifeObj : MonoBehaviour {
	//=========================================================================
	// 定数・列挙型
	//=========================================================================

	/// <summary>調整済みの大きさ.</summary>
	public const float SIZE_X = 68f;

	/// <summary>ON用スプライトの最大アルファ値.</summary>
	private const float ON_SP_MAX_ALPHA = 1.0f;

	/// <summary>ライトON用スプライトの最大アルファ値.</summary>
	private const float ON_LIGHT_SP_MAX_ALPHA = 0.25f;
	
	/// <summary>ライトON用ポイントスプライトの最大アルファ値.</summary>
	private const float ON_LIGHT_POINT_SP_MAX_ALPHA = 0.75f;


	/// <summary>ステート.</summary>
	private enum State {
		INIT,
		WAIT_OFF,
		LIGHT_UP,
		WAIT_ON,
		LIGHT_OUT,
	}

	//=========================================================================
	// 変数
	//=========================================================================
	
	[SerializeField]
	private UISprite offSp;
	
	/// <summary>
	/// onSp, onLightSp and onLightPointSp are the layers faded here; offSp only ever has its depth
	/// set.
	/// </summary>
	[SerializeField]
	private UISprite onSp;
	
	[SerializeField]
	private UISprite onLightSp;
	
	[SerializeField]
	private UISprite onLightPointSp;
	
	/// <summary>ステート.</summary>
	private State state;
	
	//=========================================================================
	// プロパティ
	//=========================================================================
	
	/// <summary>オブジェクトのインデックスの取得.</summary>
	/// <value>The index.</value>
    public int index { get; private set;}
	
	/// <summary>ライトアップ中かフラグの取得.</summary>
	/// <value>true：ライトアップ中かフラグ</value>
	public bool lightUpFlg { get; private set;}
	
	//=========================================================================
	// 関数
	//=========================================================================
	
	/// <summary>ステートチェンジ.</summary>
	/// <param name="nextState">Next state.</param>
	private void ChangeState(State nextState) {
		// StartState reads the new state from the field and receives the old one as its argument.
		EndState(nextState);
		State prevState = state;
		state = nextState;
		StartState(prevState);
	}
	
	/// <summary>ステート終了.</summary>
	/// <param name="nextState">Next state.</param>
	private void EndState(State nextState) {
	}
	
	/// <summary>ステート開始.</summary>
	/// <param name="prevState">Previous state.</param>
	private void StartState(State prevState) {
		switch (state) {
		case State.INIT:
			StartCoroutine(StartInit());
			break;
		case State.WAIT_OFF:
			StartCoroutine(StartWaitOff());
			break;
		case State.LIGHT_UP:
			// Each state runs in its own coroutine and none of them is stopped; after a quick toggle
			// an earlier light-up or light-out coroutine moves on only if its state still holds.
			StartCoroutine(StartLightUp());
			break;
		case State.WAIT_ON:
			StartCoroutine(StartWaitOn());
			break;
		case State.LIGHT_OUT:
			StartCoroutine(StartLightOut());
			break;
		}
	}
	
	/// <summary>ステート開始(初期化).</summary>
	/// <returns>The init.</returns>
	private IEnumerator StartInit() {
		// Running tweens are cleared before zeroing each layer, so an unfinished fade cannot push
		// the alpha back up.
		CleanTween(onSp);
		CleanTween(onLightSp);
		CleanTween(onLightPointSp);
		onSp.alpha = 0.0f;
		onLightSp.alpha = 0.0f;
		onLightPointSp.alpha = 0.0f;
		// After one frame, the resting state is chosen from lightUpFlg.
		yield return null;
		if (lightUpFlg) {
			ChangeState(State.WAIT_ON);
		} else {
			ChangeState(State.WAIT_OFF);
		}
	}
	
	/// <summary>ステート開始(ライトOFF).</summary>
	/// <returns>The wait on.</returns>
	private IEnumerator StartWaitOff() {
		// Same cleanup as INIT, leaving all three on layers hidden.
		CleanTween(onSp);
		CleanTween(onLightSp);
		CleanTween(onLightPointSp);
		onSp.alpha = 0.0f;
		onLightSp.alpha = 0.0f;
		onLightPointSp.alpha = 0.0f;
		yield return null;
	}
	
	/// <summary>ステート開始(ライトON).</summary>
	/// <returns>The light on.</returns>
	private IEnumerator StartLightUp() {
		// Both fades start from zero. onLightSp is not tweened here, so it stays at 0 throughout
		// the light-up.
		onSp.alpha = 0.0f;
		onLightSp.alpha = 0.0f;
		onLightPointSp.alpha = 0.0f;
		MyTween tween = MyTween.Add(onSp.gameObject, 0.5f, 0.0f, MyTween.Loop.ONCE);
		tween.FadeUIWidget(ON_SP_MAX_ALPHA);
		tween = MyTween.Add(onLightPointSp.gameObject, 0.5f, 0.2f, MyTween.Loop.ONCE);
		tween.FadeUIWidget(ON_LIGHT_POINT_SP_MAX_ALPHA);
		// The 1.0 s wait outlasts both 0.5 s tweens, after which WAIT_ON pins the final alphas.
		yield return new WaitForSeconds(1.0f);
		if (state == State.LIGHT_UP) {
			ChangeState(State.WAIT_ON);
		}
	}
	
	/// <summary>ステート開始(ライトON待ち).</summary>
	/// <returns>The off.</returns>
	private IEnumerator StartWaitOn() {
		// Entering this state runs synchronously up to the yield, so onLightSp is 0 afterwards,
		// including after SetLightNoneAnime set it to 0.25.
		onSp.alpha = ON_SP_MAX_ALPHA;
		onLightSp.alpha = 0.0f;
		onLightPointSp.alpha = ON_LIGHT_POINT_SP_MAX_ALPHA;
		yield return null;
	}
	
	/// <summary>ステート開始(ライトOUT).</summary>
	/// <returns>The off.</returns>
	private IEnumerator StartLightOut() {
		// The three layers fade to zero over 0.5 s, 0.1 s and 0.15 s; the 0.8 s wait below covers
		// the longest of them.
		MyTween onTween = MyTween.Add(onSp.gameObject, 0.5f, 0.0f, MyTween.Loop.ONCE);
		onTween.FadeUIWidget(0.0f);
		MyTween pointTween = MyTween.Add(onLightPointSp.gameObject, 0.1f, 0.0f, MyTween.Loop.ONCE);
		pointTween.FadeUIWidget(0.0f);
		MyTween lightTween = MyTween.Add(onLightSp.gameObject, 0.15f, 0.0f, MyTween.Loop.ONCE);
		lightTween.FadeUIWidget(0.0f);
		yield return new WaitForSeconds(0.8f);
		if (state == State.LIGHT_OUT) {
			ChangeState(State.WAIT_OFF);
		}
	}
	
	/// <summary>TweenのCleanフラグをオンにしてスプライトTween削除.</summary>
	/// <param name="sp">Sp.</param>
	private void CleanTween(UISprite sp) {
		// Only a MyTween already present on the sprite's object is cleared.
		MyTween tween = sp.gameObject.GetComponent<MyTween>();
		if (tween != null) {
			tween.Clear();
		}
	}
	
	/// <summary>初期化.</summary>
	/// <param name="index">初期化.</param>
	/// <param name="lightUpFlg">点灯が正しい性かフラグ.</param>
	public void Init(int index, bool lightUpFlg) {
		// Init sets the flag directly and enters INIT, so the first display is not animated.
		this.index = index;
        this.lightUpFlg = lightUpFlg;
		ChangeState(State.INIT);
	}

	/// <summary>Depthの設定を行います.</summary>
	/// <param name="depth">設定するDepth.</param>
	public int SetDepth(int depth = 0) {
		// Uses four consecutive depths with offSp lowest and returns the next free one. For
		// example, 10 gives off 10, on 11, light 12, point 13, and returns 14.
		offSp.depth = depth++;
		onSp.depth = depth++;
		onLightSp.depth = depth++;
		onLightPointSp.depth = depth++;
		return depth;
	}
	
	/// <summary>点灯フラグ設定.</summary>
	/// <param name="lightUpFlg">点灯が正しい性かフラグ.</param>
	public void SetLightFlg(bool lightUpFlg) {
		// Repeating the current value is ignored, so a running light-up or light-out animation is
		// not restarted.
		if (this.lightUpFlg == lightUpFlg) {
			return;
		}
		this.lightUpFlg = lightUpFlg;
		if (lightUpFlg) {
			ChangeState(State.LIGHT_UP);
		} else {
			ChangeState(State.LIGHT_OUT);
		}
	}
	
	/// <summary>点灯フラグをディレイ開始.</summary>
	/// <returns>The light flg.</returns>
	/// <param name="lightUpFlg">点灯が正しい性かフラグ.</param>
	/// <param name="delay">遅延時間.</param>
	public IEnumerator StartLightFlg(bool lightUpFlg, float delay) {
		// With a delay of zero or less the flag is applied in the same call, because a started
		// coroutine runs until its first yield.
		if (delay > 0.0f) {
			yield return new WaitForSeconds(delay);
		}
		SetLightFlg(lightUpFlg);
	}
	
	/// <summary>点灯フラグ(アニメ無し).</summary>
	/// <param name="lightUpFlg">点灯が正しい性かフラグ.</param>
	public void SetLightNoneAnime(bool lightUpFlg) {
		// Same guard as SetLightFlg; the alphas below are set immediately, and the state change
		// then pins them.
		if (this.lightUpFlg == lightUpFlg) {
			return;
		}
		this.lightUpFlg = lightUpFlg;
		
		if (lightUpFlg) {
			onSp.alpha = ON_SP_MAX_ALPHA;
			onLightPointSp.alpha = ON_LIGHT_POINT_SP_MAX_ALPHA;
			onLightSp.alpha = ON_LIGHT_SP_MAX_ALPHA;
			ChangeState(State.WAIT_ON);
		} else {
			onSp.alpha = 0.0f;
			onLightPointSp.alpha = 0.0f;
			onLightSp.alpha = 0.0f;
			ChangeState(State.WAIT_OFF);
		}
	}
	
	/// <summary>生命オブジェクトを生成します.</summary>
	/// <returns>生命オブジェクト.</returns>
	/// <param name="parentObj">親オブジェクト.</param>
	/// <param name="activeFlg">有効フラグ.</param>
	public static CommonNGUILifeObj CreateObject(GameObject parentObj, bool activeFlg = true) {
		string prefabPath = "Prefabs/Common/CommonNGUILifeObj";
		GameObject obj = (GameObject)Instantiate(Resources.Load(prefabPath), Vector3.zero, parentObj.transform.localRotation);
		Vector3 localPos = obj.transform.localPosition;
		Quaternion localRot = obj.transform.localRotation;
		Vector3 localScale = obj.transform.localScale;
		
		obj.transform.parent = parentObj.transform;
		obj.transform.localPosition = localPos;
		obj.transform.localRotation = localRot;
		obj.transform.localScale = localScale;
		
		// The object is activated or deactivated only after the local pose has been restored under
		// the parent.
		obj.SetActive(activeFlg);
		
		return obj.GetComponent<CommonNGUILifeObj>();
	}
}
