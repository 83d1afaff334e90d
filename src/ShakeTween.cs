/*
 * Moves the object down and back up count times. Each frame it works out the current half-swing
 * from the elapsed time. Add keeps one component per object and only stores parameters, so Shake
 * must be called to start the motion.
 */
using UnityEngine;

/// <summary>
/// 揺らしTween. 対象(カメラなど)の位置を上下に count 回揺らし、元の位置に戻す.
/// コンポーネントは残り、次の Add で使い直す.
/// 1回の揺れは range だけ下がって time 秒、戻って time 秒.
/// </summary>
public class ShakeTween : MonoBehaviour {

	public enum ShakeType {
		DOWN_UP,	// 下げて上げる
	}

	private ShakeType shakeType;
	private int count;
	private float range;
	private float time;
	private Vector3 basePos;
	private float elapsed;
	private bool shakeFlg;

	/// <summary>同じオブジェクトに揺れ中の ShakeTween があれば、それを使い直す(元の位置は保つ).</summary>
	public static ShakeTween Add(GameObject go, ShakeType shakeType, int count, float range, float time) {
		ShakeTween tween = go.GetComponent<ShakeTween>();
		if (tween == null) {
			tween = go.AddComponent<ShakeTween>();
		}
		tween.shakeType = shakeType;
		tween.count = count;
		tween.range = range;
		tween.time = time;
		return tween;
	}

	public void Shake() {
		if (!shakeFlg) {
			// The rest position is read only when no shake is running, so restarting in the middle
			// of a shake keeps the original position.
			basePos = transform.localPosition;
		}
		shakeFlg = true;
		elapsed = 0f;
	}

	private void Update() {
		if (!shakeFlg) {
			return;
		}
		elapsed += Time.deltaTime;
		// A zero time ends the shake at once. Example: time 0.1, count 2 and elapsed 0.25 give
		// step 2 (a downward half-swing) and rate 0.5, so the object sits half of range below its
		// rest position.
		int step = time > 0f ? (int)(elapsed / time) : int.MaxValue;
		if (step >= count * 2) {
			transform.localPosition = basePos;
			shakeFlg = false;
			return;
		}
		// 偶数番目で下がり、奇数番目で戻る
		float rate = elapsed / time - step;
		float down = (step % 2 == 0) ? rate : 1f - rate;
		transform.localPosition = basePos + Vector3.down * (range * down);
	}
}
