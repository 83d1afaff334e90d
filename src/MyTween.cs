/*
 * Interpolates Vector3-shaped values over time on a GameObject. Each Add creates one component
 * that holds a list of tracks, and each track pairs a getter closure and a setter closure with
 * from, to and an easing. Update waits out the delay and reads the start values once. Every frame
 * after that it writes from + (to - from) * easing(t) to each track. Single floats such as an
 * alpha, a Z angle or a member set by reflection are carried in the x component.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// 簡易Tween.
/// Add のたびに新しいコンポーネントが GameObject に付き、遅延明けから duration 秒かけて
/// Move / Scale / Rotate / Fade などで登録した値を補間する。開始値は遅延明けに取る。
/// ONCE と PING_PONG_ONCE は終了時に OnFinish を呼んで自身を削除する。LOOP は終わらない。
/// </summary>
public class MyTween : MonoBehaviour {

	public enum Loop {
		ONCE,			// 1回
		LOOP,			// 繰り返し(ループ毎に OnStart)
		PING_PONG_ONCE,	// 行って戻る(片道 duration 秒)
	}

	/// <summary>イージング. 0～1 の経過率を補間率にする.</summary>
	public delegate float Easing(float t);

	/// <summary>遅延明け(LOOP はループ毎)に呼ばれる.</summary>
	public System.Action OnStart;
	/// <summary>終了時に呼ばれる. Clear した時は呼ばれない.</summary>
	public System.Action OnFinish;

	/// <summary>補間する値1つ分.</summary>
	private class Track {
		public System.Func<Vector3> get;
		public System.Action<Vector3> set;
		public Vector3 from;
		public Vector3 to;
		/// <summary>
		/// Set when the start value is already known: read at start, taken from the current value
		/// when the track is added after start, or given explicitly. The start-time read skips
		/// these tracks.
		/// </summary>
		public bool fromFixed;
		public Easing easing;
	}

	private List<Track> trackList = new List<Track>();
	private float duration;
	private float delay;
	private Loop loop;
	private float elapsed;
	private bool started;
	/// <summary>
	/// True during the return leg of PING_PONG_ONCE. Update then passes 1 - t, so each value runs
	/// from its target back to its start.
	/// </summary>
	private bool backFlg;
	/// <summary>
	/// Set once Stop has called Destroy. Destroy takes effect after the current frame, so Update
	/// and Stop check this flag to avoid running or destroying a second time.
	/// </summary>
	private bool clearFlg;

	//--------------------------------------------------------
	// 生成
	//--------------------------------------------------------
	public static MyTween Add(GameObject go, float duration, float delay = 0f, Loop loop = Loop.ONCE) {
		MyTween tween = go.AddComponent<MyTween>();
		tween.duration = duration;
		tween.delay = delay;
		tween.loop = loop;
		return tween;
	}

	/// <summary>
	/// Shortcut for a ONCE tween that does a single linear move.
	/// </summary>
	public static MyTween Move(GameObject go, Vector3 pos, float duration, float delay) {
		MyTween tween = Add(go, duration, delay);
		tween.Move(pos);
		return tween;
	}

	//--------------------------------------------------------
	// 補間対象の登録
	//--------------------------------------------------------
	public void Move(Vector3 pos, Easing easing = null) {
		AddTrack(() => transform.localPosition, v => transform.localPosition = v, pos, easing);
	}

	public void Scale(Vector3 scale, Easing easing = null) {
		AddTrack(() => transform.localScale, v => transform.localScale = v, scale, easing);
	}

	/// <summary>Z軸だけを回す. 角度は丸めずにそのまま補間する(370 なら 10 度を越えて回る).</summary>
	public void Rotate(float z) {
		// Only z is written back. The current x and y angles are read again on every set and kept
		// as they are.
		AddTrack(() => new Vector3(transform.localEulerAngles.z, 0f, 0f), v => {
			Vector3 angles = transform.localEulerAngles;
			angles.z = v.x;
			transform.localEulerAngles = angles;
		}, new Vector3(z, 0f, 0f), null);
	}

	public void Rotate(Vector3 angles, Easing easing) {
		AddTrack(() => transform.localEulerAngles, v => transform.localEulerAngles = v, angles, easing);
	}

	/// <summary>SpriteRenderer のアルファ.</summary>
	public void Fade(float alpha, Easing easing = null) {
		SpriteRenderer renderer = GetComponent<SpriteRenderer>();
		if (renderer == null) {
			return;
		}
		AddTrack(() => new Vector3(renderer.color.a, 0f, 0f), v => {
			Color color = renderer.color;
			color.a = v.x;
			renderer.color = color;
		}, new Vector3(alpha, 0f, 0f), easing);
	}

	/// <summary>NGUIウィジェットのアルファ.</summary>
	public void FadeUIWidget(float to, Easing easing = null) {
		FadeWidget(to, easing);
	}

	/// <summary>
	/// Fixes the starting alpha, so the fade begins from the given value rather than from whatever
	/// the widget shows when the delay ends.
	/// </summary>
	public void FadeUIWidget(float from, float to) {
		Track track = FadeWidget(to, null);
		if (track != null) {
			track.from = new Vector3(from, 0f, 0f);
			track.fromFixed = true;
		}
	}

	/// <summary>任意オブジェクトの数値プロパティ(またはフィールド)をリフレクションで補間する.</summary>
	public void Tween(object target, string propertyName, float value, Easing easing) {
		const BindingFlags FLAGS = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
		PropertyInfo prop = target.GetType().GetProperty(propertyName, FLAGS);
		FieldInfo field = prop == null ? target.GetType().GetField(propertyName, FLAGS) : null;
		// A property takes precedence over a field with the same name.
		System.Type type = prop != null ? prop.PropertyType : field.FieldType;
		AddTrack(() => new Vector3(System.Convert.ToSingle(prop != null ? prop.GetValue(target) : field.GetValue(target)), 0f, 0f), v => {
			// Int members are rounded to the nearest whole number (2.6 becomes 3). Other types are
			// converted with Convert.ChangeType.
			object val = type == typeof(int) ? (object)Mathf.RoundToInt(v.x) : System.Convert.ChangeType(v.x, type);
			if (prop != null) {
				prop.SetValue(target, val);
			} else {
				field.SetValue(target, val);
			}
		}, new Vector3(value, 0f, 0f), easing);
	}

	/// <summary>
	/// この GameObject の Tween を全て止めて削除する(値は今の位置のまま、OnFinish は呼ばない).
	/// 削除済みの Tween に呼んでも何もしない.
	/// </summary>
	public void Clear() {
		// Uses Unity's overloaded null check, which is true once this component has been
		// destroyed. A second Clear therefore does nothing.
		if (this == null) {
			return;
		}
		// Includes inactive components, but only those on this same GameObject and not on its
		// children. Stop ignores repeat calls, so the final Stop on this tween is harmless.
		foreach (MyTween tween in gameObject.GetComponentsInChildren<MyTween>(true)) {
			if (tween.gameObject == gameObject) {
				tween.Stop();
			}
		}
		Stop();
	}

	//--------------------------------------------------------
	// 内部処理
	//--------------------------------------------------------
	private Track FadeWidget(float to, Easing easing) {
		UIWidget widget = GetComponent<UIWidget>();
		if (widget == null) {
			return null;
		}
		return AddTrack(() => new Vector3(widget.alpha, 0f, 0f), v => widget.alpha = v.x, new Vector3(to, 0f, 0f), easing);
	}

	private Track AddTrack(System.Func<Vector3> get, System.Action<Vector3> set, Vector3 to, Easing easing) {
		Track track = new Track();
		track.get = get;
		track.set = set;
		track.to = to;
		// A null easing falls back to linear.
		track.easing = easing ?? EaseLiner;
		// 既に始まっている時は今の値から
		if (started) {
			track.from = get();
			track.fromFixed = true;
		}
		trackList.Add(track);
		return track;
	}

	private void Stop() {
		if (clearFlg) {
			return;
		}
		clearFlg = true;
		Destroy(this);
	}

	private void Apply(float t) {
		foreach (Track track in trackList) {
			// Example: from 0, to 10 and t 0.5 with linear easing sets 5. The Back easings can
			// return values outside 0 to 1, so the value overshoots its ends.
			track.set(track.from + (track.to - track.from) * track.easing(t));
		}
	}

	private void Update() {
		if (clearFlg) {
			return;
		}
		// Elapsed includes the delay, so progress is measured from elapsed minus delay.
		elapsed += Time.deltaTime;
		if (elapsed < delay) {
			return;
		}
		if (!started) {
			started = true;
			if (OnStart != null) OnStart();
			foreach (Track track in trackList) {
				if (!track.fromFixed) {
					track.from = track.get();
					track.fromFixed = true;
				}
			}
		}

		// A zero or negative duration jumps straight to the end of the leg. Example: delay 0.5,
		// duration 2 and elapsed 1.5 give t = 0.5.
		float t = duration > 0f ? (elapsed - delay) / duration : 1f;
		if (t < 1f) {
			Apply(backFlg ? 1f - t : t);
			return;
		}

		// 片道の終わり
		Apply(backFlg ? 0f : 1f);
		// Only duration is subtracted, so the delay stays counted and the next leg starts
		// immediately with the overshoot carried over. Example: delay 0.5, duration 1 and elapsed
		// 1.6 become 0.6, which gives t 0.1.
		elapsed = duration > 0f ? elapsed - duration : delay;
		if (loop == Loop.LOOP) {
			// A LOOP tween never reaches OnFinish. Each loop reapplies the start values read at
			// the first start; they are not read again.
			if (OnStart != null) OnStart();
			return;
		}
		if (loop == Loop.PING_PONG_ONCE && !backFlg) {
			backFlg = true;
			return;
		}

		// 終了: コールバック中はまだ GetComponent で取れるよう、削除は後
		System.Action finish = OnFinish;
		if (finish != null) finish();
		Stop();
	}

	//--------------------------------------------------------
	// イージング
	//--------------------------------------------------------
	private const float BACK = 1.70158f;

	public static float EaseLiner(float t) {
		return t;
	}

	public static float EaseBackIn(float t) {
		// Dips slightly below 0 early on, then reaches exactly 1 at t = 1. BACK controls how far
		// it dips.
		return t * t * ((BACK + 1f) * t - BACK);
	}

	public static float EaseBackOut(float t) {
		t -= 1f;
		return t * t * ((BACK + 1f) * t + BACK) + 1f;
	}

	public static float EaseExpoIn(float t) {
		// Returns exactly 0 at t = 0, where the formula alone would give a small nonzero value.
		return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
	}

	public static float EaseExpoOut(float t) {
		// Returns exactly 1 at t = 1, where the formula alone would stop just short of 1.
		return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
	}
}
