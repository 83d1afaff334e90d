/*
 * Builds an NGUI dialog from a prefab: a background sprite plus keyed sprites, labels and buttons,
 * which are registered through the Add methods and reparented under the dialog. Init must run
 * first; it can create the default message label, sizes the BoxCollider to the UIRoot width and
 * height, disables clicks and assigns depths. Show zeroes every alpha, then fades all parts in and
 * scales the root up from zero, while Hide and HideCoroutine fade the parts out and shrink the
 * root. Clicks reach OnDialogClick through the listener set in SetClickAction, and an optional
 * timer polled in Update takes the same path.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 汎用NGUIダイアログ.
/// </summary>
public class CommonNGUIDialog : MonoBehaviour {

	//=========================================================================
	// 定数・列挙型
	//=========================================================================

	public const int DEFAULT_WIDTH = 600;
	public const int DEFAULT_HEIGHT = 400;
	
	/// <summary>メッセージの横余白.</summary>
	private const int TEXT_WIDTH_MARGIN = 60;
	/// <summary>メッセージの縦余白.</summary>
	private const int TEXT_HEIGHT_MARGIN = 50;
	
	/// <summary>あたり判定を横に足す長さ.</summary>
	private const int HIT_COL_ADD_WIDTH = 40;
	/// <summary>あたり判定を縦に足す長さ.</summary>
	private const int HIT_COL_ADD_HEIGHT = 40;
	
	/// <summary>デフォルトメッセージラベルキー.</summary>
	public const string DEFAULT_MSG_LABEL_KEY = "CND_DEFAULT";
	
	/// <summary>背景のアルファ値制限.</summary>
	public const float BG_ALPHA_LIMIT = 0.8f;
	
	//=========================================================================
	// 変数
	//=========================================================================

	/// <summary>背景スプライト.</summary>
	public UISprite bgSp;
	
	/// <summary>ダイアログをクリックした時の処理.</summary>
	private System.Action onClickAction;
	
	/// <summary>時間切れで閉じるフラグ.</summary>
	private bool timeHideFlg;
	
	/// <summary>更新時間チェック.</summary>
	private TimeChecker updateTimeChecker;
	
	/// <summary>アルファ値制限.</summary>
	private float alphaLimit = BG_ALPHA_LIMIT;
    
	/// <summary>デフォルトメッセージラベルパラメータ.</summary>
	private Dictionary<CommonNGUILabel.ParamType, object> DEFAULT_MESSAGE_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>() {
		{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Center },
		{ CommonNGUILabel.ParamType.POS, Vector3.zero },
		{ CommonNGUILabel.ParamType.COLOR, Color.white },
		{ CommonNGUILabel.ParamType.SIZE, 32 },
		{ CommonNGUILabel.ParamType.WIDTH, DEFAULT_WIDTH - TEXT_WIDTH_MARGIN },
		{ CommonNGUILabel.ParamType.HEIGHT, DEFAULT_HEIGHT - TEXT_HEIGHT_MARGIN },
	};

	/// <summary>辞書(スプライト).</summary>
	private Dictionary<string, CommonNGUISprite> dicSp = new Dictionary<string, CommonNGUISprite>();
	
	/// <summary>辞書(ラベル).</summary>
	private Dictionary<string, CommonNGUILabel> dicLabel = new Dictionary<string, CommonNGUILabel>();

	/// <summary>辞書(ボタン).</summary>
	private Dictionary<string, CommonNGUIButton> dicButton = new Dictionary<string, CommonNGUIButton>();
	
	//=========================================================================
	// プロパティ
	//=========================================================================
	
	/// <summary>表示中フラグの取得.</summary>
	/// <value>When show flg.</value>
	public bool showFlg { get; private set; }
	
	//=========================================================================
	// 関数
	//=========================================================================
	
	void Update() {
		// Polls only after SetUpdateHideTimer has created the checker. On time-over the dialog
		// goes through the click path with no sender, so a stored click action runs once, exactly
		// as if the dialog had been clicked.
		if (updateTimeChecker != null && updateTimeChecker.isTimeOver(true)) {
			// 時間切れで閉じる
			OnDialogClick(null);
		}
	}
	
	/// <summary>初期化.</summary>
	/// <param name="createDefaultLabelFlg">Create default label flg.</param>
	/// <param name="alphaLimit">Alpha limit.</param>
	public void Init(bool createDefaultLabelFlg = true, float alphaLimit = BG_ALPHA_LIMIT) {
		// Fade and SetAlpha cap only the background at this value; children still reach full
		// alpha.
		this.alphaLimit = alphaLimit;
		
		showFlg = false;
		
		// メッセージラベル
		if (createDefaultLabelFlg) {
			// The label is created under this object and given defaults sized from the dialog
			// minus margins (600−60=540 wide, 400−50=350 high). It is then registered under
			// DEFAULT_MSG_LABEL_KEY so SetMessage, GetMessage and SetSize can find it.
			CommonNGUILabel label = CommonNGUILabel.CreateObject(gameObject);
			label.SetParam(DEFAULT_MESSAGE_LABEL_PARAM);
			AddLabel(DEFAULT_MSG_LABEL_KEY, label);
		}
		
		// あたり判定の大きさ
		SetHitSize(UIRoot.Width, UIRoot.Height);
		
		// クリック時処理無効
		SetClickActionEnable(false);
		
		// 深度初期化
		SetDepth(0);
	}
	
	/// <summary>メッセージを設定.</summary>
	/// <param name="message">Message.</param>
	public void SetMessage(string message) {
		// After Init(false) there is no default label, so the message is dropped without any
		// error.
		if (dicLabel.ContainsKey(DEFAULT_MSG_LABEL_KEY)) {
			dicLabel[DEFAULT_MSG_LABEL_KEY].SetParam(CommonNGUILabel.ParamType.TEXT, message);
		}
	}
	
	/// <summary>メッセージを取得.</summary>
	/// <returns>The message.</returns>
	public string GetMessage() {
		if (dicLabel.ContainsKey(DEFAULT_MSG_LABEL_KEY)) {
			return dicLabel[DEFAULT_MSG_LABEL_KEY].textLabel.text;
		}
		// Returns an empty string when no default label was created.
		return string.Empty;
	}
	
	/// <summary>クリック時処理設定.</summary>
	/// <param name="onClickAction">On click action.</param>
	public void SetClickAction(System.Action onClickAction) {
		// Passing null stores null and disables the collider, so the dialog body stops taking
		// clicks until a new action is set.
		this.onClickAction = onClickAction;
		SetClickActionEnable(onClickAction != null);

		// The listener's onClick is assigned rather than added to, so repeated calls leave a
		// single handler.
		UIEventListener.Get(gameObject).onClick = OnDialogClick;
	}
	
	/// <summary>クリック時処理のアクション有効切替.</summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public void SetClickActionEnable(bool enable) {
		// Needs a Collider on this GameObject. Toggling it switches click detection for the dialog
		// body without changing the stored action.
		gameObject.GetComponent<Collider>().enabled = enable;
	}

	/// <summary>全てのクリック時処理のアクション有効切替.</summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public void SetClickActionEnableAll(bool enable) {
		SetClickActionEnable(enable);
		// Each registered button toggles its own click handling in turn.
		foreach (CommonNGUIButton button in dicButton.Values) {
			button.SetClickActionEnable(enable);
		}
	}
	
	/// <summary>深度の設定.</summary>
	/// <returns>The depth.</returns>
	/// <param name="depth">Depth.</param>
	public int SetDepth(int depth = 0) {
		// The two steps leave placeDepth equal to the requested depth. For example, with depth 5
		// the background gets 5 and the first child starts at 6.
		int diffDepth = depth - bgSp.depth;
		int placeDepth = bgSp.depth + diffDepth;
		bgSp.depth = placeDepth++;
		
		// Each sprite's SetDepth returns the next free depth. Widgets therefore stack above the
		// background in this order: sprites, then labels (one depth each), then buttons.
		foreach (CommonNGUISprite sp in dicSp.Values) {
			placeDepth = sp.SetDepth(placeDepth);
		}
		
		foreach (CommonNGUILabel label in dicLabel.Values) {
			label.SetParam(CommonNGUILabel.ParamType.DEPTH, placeDepth++);
		}
		
		foreach (CommonNGUIButton button in dicButton.Values) {
			placeDepth = button.SetDepth(placeDepth);
		}
		// Returns the next unused depth, so a caller can place further widgets above the whole
		// dialog.
		return placeDepth;
	}
	
	/// <summary>ダイアログの大きさ.</summary>
	/// <param name="width">Width.</param>
	/// <param name="height">Height.</param>
	/// <param name="withHitSizeFlg">If set to <c>true</c> with hit size flg.</param>
	public void SetSize(int width = DEFAULT_WIDTH, int height = DEFAULT_HEIGHT, bool withHitSizeFlg = false) {
		bgSp.width = width;
		bgSp.height = height;
		if (dicLabel.ContainsKey(DEFAULT_MSG_LABEL_KEY)) {
			CommonNGUILabel label = dicLabel[DEFAULT_MSG_LABEL_KEY];
			// The default label keeps the margins. For example, SetSize(800, 500) gives a 740×450
			// text area.
			label.SetParam(CommonNGUILabel.ParamType.WIDTH, width - TEXT_WIDTH_MARGIN);
			label.SetParam(CommonNGUILabel.ParamType.HEIGHT, height - TEXT_HEIGHT_MARGIN);
		}
		
		if (withHitSizeFlg) {
			// When requested, the collider becomes 40 larger than the background in each
			// direction, so 600×400 gives 640×440.
			SetHitSize();
		}
	}
	
	/// <summary>あたり判定の大きさ.</summary>
	public void SetHitSize() {
		SetHitSize(bgSp.width + HIT_COL_ADD_WIDTH, bgSp.height + HIT_COL_ADD_HEIGHT);
	}
	
	/// <summary>あたり判定の大きさ.</summary>
	/// <param name="width">Width.</param>
	/// <param name="height">Height.</param>
	public void SetHitSize(int width, int height) {
		// The prefab must carry a BoxCollider. The Vector2 converts to a Vector3 with z = 0.
		BoxCollider col = gameObject.GetComponent<BoxCollider>();
		col.size = new Vector2(width, height);
	}
	
	/// <summary>レイヤー設定.</summary>
	/// <param name="layer">Layer.</param>
	public void SetLayer(int layer) {
		// Only the root and each registered element's own GameObject receive the layer; their
		// child objects keep theirs.
		gameObject.layer = layer;
		foreach (CommonNGUISprite sp in dicSp.Values) {
			sp.gameObject.layer = layer;
		}
		foreach (CommonNGUILabel label in dicLabel.Values) {
			label.gameObject.layer = layer;
		}
		foreach (CommonNGUIButton button in dicButton.Values) {
			button.gameObject.layer = layer;
		}
	}
	
	/// <summary>表示.</summary>
	/// <param name="time">Time.</param>
	public void Show(float time) {

		// The object is activated first so the tweens started below can run.
		if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}

		showFlg = true;
		
		// 背景アルファ値
		bgSp.alpha = 0.0f;

		// 文字色クリア
		foreach (CommonNGUISprite sp in dicSp.Values) {
			// Show zeroes every child, including inactive ones, but Fade below brings back only
			// the active ones.
			sp.SetColor(Constants.COLOR_CLEAR);
		}
		
		// ラベル
		foreach (CommonNGUILabel label in dicLabel.Values) {
			label.SetAlpha(0.0f);
		}
		
		// ボタン
		foreach (CommonNGUIButton button in dicButton.Values) {
			button.SetAlpha(0.0f);
		}
		
		// 並列処理
		Fade(1.0f, time);
		
		// Scale starts at zero, and the tween grows it to one over the same time as the fade, with
		// expo-out easing.
		transform.localScale = Vector3.zero;
		MyTween tw = MyTween.Add(gameObject, time, 0.0f, MyTween.Loop.ONCE);
		tw.Scale(Vector3.one, new MyTween.Easing(MyTween.EaseExpoOut));
	}
	
	/// <summary>表示コルーチン.
	/// コーチンで時間を見ながらClickActionを設定したい時に使用して下さい。
	/// 時間を見ない時はShow()で大丈夫です.</summary>
	/// <returns>The coroutine.</returns>
	/// <param name="time">Time.</param>
	/// <param name="message">Message.</param>
	/// <param name="clickAction">Click action.</param>
	public IEnumerator ShowCoroutine(float time, string message = "", System.Action clickAction = null) {
		// The collider stays off while the show animation plays. The message is set before Show so
		// it fades in along with its label.
		SetClickActionEnable(false);
		SetMessage(message);
		Show(time);
		// The click action is wired only after the animation finishes; with no clickAction the
		// collider stays disabled.
		yield return new WaitForSeconds(time);
		if (clickAction != null) {
			SetClickAction(clickAction);
		}
	}
	
	/// <summary>非表示.</summary>
	/// <param name="time">Time.</param>
	public void Hide(float time) {
		// showFlg clears at once, not when the fade ends.
		showFlg = false;
		Fade(0.0f, time);
		MyTween tween = MyTween.Add(gameObject, time, 0.0f, MyTween.Loop.ONCE);
		tween.Scale(Vector3.zero, new MyTween.Easing(MyTween.EaseBackIn));
		// When the scale tween finishes, the MyTween on the root is fetched again and cleared.
		tween.OnFinish += () => {
			tween = gameObject.GetComponent<MyTween>();
			tween.Clear();
		};
	}
	
	/// <summary>非表示(コールバック付).</summary>
	/// <returns>The coroutine.</returns>
	/// <param name="time">Time.</param>
	/// <param name="action">Action.</param>
	public IEnumerator HideCoroutine(float time, System.Action action = null) {
		// Clearing the action also disables the collider, so no click can fire while the dialog
		// fades out.
		SetClickAction(null);
		showFlg = false;
		Fade(0.0f, time);
		MyTween tween = MyTween.Add(gameObject, time, 0.0f, MyTween.Loop.ONCE);
		tween.Scale(Vector3.zero, new MyTween.Easing(MyTween.EaseBackIn));
		yield return new WaitForSeconds(time + 0.1f);	// EaseBackInバグ対策
		// The scale tween is cleared after the wait, and the callback runs only once the dialog
		// has shrunk.
		tween.Clear();
		
		if (action != null) {
			action();
		}
	}
	
	/// <summary>フェード.</summary>
	/// <param name="alpha">Alpha.</param>
	/// <param name="duration">Duration.</param>
	public void Fade(float alpha, float duration = 0.3f) {
		// With alphaLimit 0.8, Fade(1.0) drives the background to 0.8 and the children to 1.0.
		// Fade(0.5) drives all of them to 0.5.
		MyTween tween = MyTween.Add(bgSp.gameObject, duration, 0f, MyTween.Loop.ONCE);
		tween.FadeUIWidget(alpha > alphaLimit ? alphaLimit : alpha);
		
		foreach (CommonNGUISprite sp in dicSp.Values) {
			if (sp.gameObject.activeSelf) {
				sp.Fade(alpha, duration);
			}
		}
		
		foreach (CommonNGUILabel label in dicLabel.Values) {
			if (label.gameObject.activeSelf) {
				label.Fade(alpha, duration);
			}
		}
		
		foreach (CommonNGUIButton button in dicButton.Values) {
			if (button.gameObject.activeSelf) {
				button.Fade(alpha, duration);
			}
		}
	}
	
	/// <summary>アルファ値を設定.</summary>
	/// <param name="alpha">Alpha.</param>
	public void SetAlpha(float alpha) {
		// The same cap as Fade applies. Sprites are recolored white with the given alpha, which
		// replaces any earlier tint.
		bgSp.alpha = alpha > alphaLimit ? alphaLimit : alpha;

		foreach (CommonNGUISprite sp in dicSp.Values) {
			if (sp.gameObject.activeSelf) {
				sp.SetColor(new Color(1f, 1f, 1f, alpha));
			}
		}
		
		foreach (CommonNGUILabel label in dicLabel.Values) {
			if (label.gameObject.activeSelf) {
				label.SetAlpha(alpha);
			}
		}
		
		foreach (CommonNGUIButton button in dicButton.Values) {
			if (button.gameObject.activeSelf) {
				button.SetAlpha(alpha);
			}
		}
	}
	
	/// <summary>スプライトを追加.</summary>
	/// <param name="key">Key.</param>
	/// <param name="sp">Sp.</param>
	public void AddSprite(string key, CommonNGUISprite sp) {
		// A duplicate key keeps the first element; the new one is neither stored nor reparented.
		if (!dicSp.ContainsKey(key)) {
			dicSp.Add(key, sp);
			if (transform != sp.transform.parent) {
				// SetParent with one argument keeps the element's world position.
				sp.transform.SetParent(transform);
			}
		} else {
			if (Debug.isDebugBuild) { Debug.Log("AddSprite error key:" + key); }
		}
	}
	
	/// <summary>スプライトを取得.</summary>
	/// <returns>The sprite.</returns>
	/// <param name="key">Key.</param>
	public CommonNGUISprite GetSprite(string key) {
		// Returns null for an unknown key, so callers must check the result.
		if (dicSp.ContainsKey(key)) {
			return dicSp[key];
		}
		return null;
	}
	
	/// <summary>ラベルを追加.</summary>
	/// <param name="key">Key.</param>
	/// <param name="label">Label.</param>
	public void AddLabel(string key, CommonNGUILabel label) {
		if (!dicLabel.ContainsKey(key)) {
			dicLabel.Add(key, label);
			if (transform != label.transform.parent) {
				label.transform.SetParent(transform);
			}
		} else {
			if (Debug.isDebugBuild) { Debug.Log("AddLabel error key:" + key); }
		}
	}
	
	/// <summary>ラベルを取得.</summary>
	/// <returns>The label.</returns>
	/// <param name="key">Key.</param>
	public CommonNGUILabel GetLabel(string key) {
		if (dicLabel.ContainsKey(key)) {
			return dicLabel[key];
		}
		return null;
	}
	
	/// <summary>ボタンを追加.</summary>
	/// <param name="key">Key.</param>
	/// <param name="button">Button.</param>
	public void AddButton(string key, CommonNGUIButton button) {
		// Registered buttons are also included in the SetClickActionEnableAll, SetDepth, SetLayer,
		// Fade and SetAlpha loops.
		if (!dicButton.ContainsKey(key)) {
			dicButton.Add(key, button);
			if (transform != button.transform.parent) {
				button.transform.SetParent(transform);
			}
		} else {
			if (Debug.isDebugBuild) { Debug.Log("AddButton error key:" + key); }
		}
	}
	
	/// <summary>ボタンを取得.</summary>
	/// <returns>The button.</returns>
	/// <param name="key">Key.</param>
	public CommonNGUIButton GetButton(string key) {
		if (dicButton.ContainsKey(key)) {
			return dicButton[key];
		}
		return null;
	}
	
	/// <summary>オブジェクト生成.</summary>
	/// <returns>The object.</returns>
	/// <param name="parentObj">Parent object.</param>
	/// <param name="activeFlg">If set to <c>true</c> active flg.</param>
	public static CommonNGUIDialog CreateObject(GameObject parentObj, bool activeFlg = true) {
		string prefabPath = "Prefabs/Common/CommonNGUIDialog";
		// The prefab is instantiated at the world origin, using the parent's local rotation.
		GameObject obj = (GameObject)Instantiate(Resources.Load(prefabPath), Vector3.zero, parentObj.transform.localRotation);
		Vector3 localPos = obj.transform.localPosition;
		Quaternion localRot = obj.transform.localRotation;
		Vector3 localScale = obj.transform.localScale;
		
		// Assigning transform.parent keeps the world pose. The prefab's local position, rotation
		// and scale read beforehand are therefore written back so they apply relative to the new
		// parent.
		obj.transform.parent = parentObj.transform;
		obj.transform.localPosition = localPos;
		obj.transform.localRotation = localRot;
		obj.transform.localScale = localScale;
		obj.gameObject.SetActive(activeFlg);
		
		return obj.GetComponent<CommonNGUIDialog>();
	}
	
	/// <summary>切断時間でダイアログを閉じる時間を更新.</summary>
	/// <param name="time">Time.</param>
	public void SetUpdateHideTimer(float time) {
		if (updateTimeChecker == null) {
			// The checker is created once and reused; each call sets it to the new time.
			updateTimeChecker = TimeChecker.CreateChecker(0f);
		}
		updateTimeChecker.Set(time);
	}
	
	/// <summary>ダイアログをクリック.</summary>
	/// <param name="go">Go.</param>
	private void OnDialogClick(object go) {
		// The timer is set to zero on every click and on every time-out, whether or not an action
		// is stored.
		if (updateTimeChecker != null) {
			updateTimeChecker.Set(0.0f);
		}
		if (onClickAction != null) {
			// The select sound plays only when there is an action to run.
			SoundManager.instance.PlaySe(SoundManager.SeType.SELECT, 1f, 0f, true);
			SetClickActionEnable(false);
			// The action is copied and the field cleared before the call, so a second click or
			// time-out cannot run it again. An action that calls SetClickAction also keeps its
			// newly set handler.
			System.Action clickAction = onClickAction;
			onClickAction = null;
			clickAction();
		}
	}
}
