// Stands in for NGUI (events and input): UICamera, UIEventListener, EventDelegate, UIButtonColor,
// UIImageButton, UIInput, UIPopupList, NGUITools, TweenColor, Localization.
// Only what src/ uses, written from its callers. A tap is NGUI's "OnClick" message to the touched
// GameObject (UICamera.Notify); "OnPress" and "OnDrag" arrive the same way.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// Sends an NGUI event to go, as a touch would. A GameObject that is inactive, or whose collider
	/// is disabled, cannot be touched and gets nothing.
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy) return;
		Collider col = go.GetComponent<Collider>();
		if (col != null && !col.enabled) return;
		if (obj == null) go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
		else go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}

/// Hands the NGUI events that reach its GameObject to delegates.
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public VectorDelegate onDrag;

	void OnClick() { if (onClick != null) onClick(gameObject); }
	void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
	void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}

public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;

	public EventDelegate(Callback call) { mCallback = call; }

	public void Execute() { if (mCallback != null) mCallback(); }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray()) del.Execute();
	}
}

public class UIButtonColor : MonoBehaviour
{
	public GameObject tweenTarget;
}

/// Shows the normal, hover, pressed or disabled sprite on the UISprite of its object or children.
/// It is enabled while its collider is.
public class UIImageButton : MonoBehaviour
{
	public string normalSprite, hoverSprite, pressedSprite, disabledSprite;
	/// When true the sprite is resized to its image after each change.
	public bool canMakePixelPerfectFlg = true;

	bool isEnabled { get { Collider col = GetComponent<Collider>(); return col == null || col.enabled; } }

	void SetSprite(string spriteName)
	{
		UISprite target = GetComponentInChildren<UISprite>();
		if (target == null || string.IsNullOrEmpty(spriteName)) return;
		target.spriteName = spriteName;
		if (canMakePixelPerfectFlg) target.MakePixelPerfect();
	}

	public void UpdateImage() { SetSprite(isEnabled ? normalSprite : disabledSprite); }

	void OnEnable() { UpdateImage(); }

	void OnPress(bool pressed) { if (isEnabled) SetSprite(pressed ? pressedSprite : normalSprite); }
}

/// A text field. Typing is not modelled: value is set in code, and Submit() ends the input.
public class UIInput : MonoBehaviour
{
	public UILabel label;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	string mValue = string.Empty;

	public string value
	{
		get { return mValue; }
		set { mValue = value ?? string.Empty; if (label != null) label.text = mValue; }
	}

	/// Ends the input as the return key would: raises onSubmit.
	public void Submit()
	{
		EventDelegate.Execute(onSubmit);
	}
}

public class UIPopupList : MonoBehaviour
{
	public static UIPopupList current;

	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	string mSelected;

	/// A new selection raises onChange with current set to this list.
	public string value
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value) return;
			mSelected = value;
			current = this;
			EventDelegate.Execute(onChange);
			current = null;
		}
	}
}

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state) { if (go != null) go.SetActive(state); }
}

/// Moves the colour of the UIWidget (or else the SpriteRenderer) on its object to a target over time.
public class TweenColor : MonoBehaviour
{
	Color from, to;
	float duration, factor = 1f;

	Color value
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) return w.color;
			SpriteRenderer sr = GetComponent<SpriteRenderer>();
			return sr != null ? sr.color : to;
		}
		set
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) { w.color = value; return; }
			SpriteRenderer sr = GetComponent<SpriteRenderer>();
			if (sr != null) sr.color = value;
		}
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tw = go.GetComponent<TweenColor>();
		if (tw == null) tw = go.AddComponent<TweenColor>();
		tw.from = tw.value;
		tw.to = color;
		tw.duration = duration;
		tw.factor = 0f;
		if (duration <= 0f) tw.Sample(1f);
		return tw;
	}

	void Sample(float f)
	{
		factor = Mathf.Clamp01(f);
		value = new Color(from.r + (to.r - from.r) * factor, from.g + (to.g - from.g) * factor,
			from.b + (to.b - from.b) * factor, from.a + (to.a - from.a) * factor);
	}

	void Update() { if (factor < 1f) Sample(factor + Time.deltaTime / duration); }
}

/// Early NGUI 3's Localization component: the languages known and the one chosen.
public class Localization : MonoBehaviour
{
	public static Localization instance { get; private set; }

	public TextAsset[] languages;
	public string currentLanguage { get; set; }

	void Awake() { instance = this; }

	void OnDestroy() { if (instance == this) instance = null; }
}
