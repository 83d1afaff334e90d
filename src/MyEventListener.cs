/*
 * Turns the state of the left mouse button or primary touch into click, drag and release callbacks
 * on card objects. Get attaches the listener component to an object when it is first needed. Each
 * ListnerProcessor remembers which listener was pressed across frames, so drag and release still
 * reach that card after the pointer leaves it.
 */
using UnityEngine;

/// <summary>
/// SpriteRenderer + Collider2D のオブジェクト(カード)用の入力イベント.
/// CommonCamera が毎フレーム、ポインタ下のリスナー(無ければ null)を ListnerProcessor に渡す.
/// onClick は押した瞬間、onDrag は押している間のポインタの移動量(ワールド座標)、
/// onUp は離した時にポインタ下のリスナー(無ければ押したリスナー)に届く.
/// </summary>
public class MyEventListener : MonoBehaviour {

	public delegate void VoidDelegate(GameObject go);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public VoidDelegate onClick;
	public VoidDelegate onUp;
	public VectorDelegate onDrag;

	public static MyEventListener Get(GameObject go) {
		MyEventListener listener = go.GetComponent<MyEventListener>();
		if (listener == null) {
			listener = go.AddComponent<MyEventListener>();
		}
		return listener;
	}

	/// <summary>マウス(タッチ)の押下状態からイベントを振り分ける.</summary>
	public class ListnerProcessor {
		/// <summary>
		/// Button state from the previous Process call. Comparing it with the current state
		/// separates press, hold and release, so Process must run exactly once per frame.
		/// </summary>
		private bool pressFlg;
		private MyEventListener pressListener;
		private Vector2 prevPoint;

		public void Process(MyEventListener listener, Vector2 point) {
			bool press = Input.GetMouseButton(0);
			if (press && !pressFlg) {
				// 押した
				pressListener = listener;
				prevPoint = point;
				if (listener != null && listener.onClick != null) {
					listener.onClick(listener.gameObject);
				}
			} else if (press) {
				// ドラッグ
				Vector2 delta = point - prevPoint;
				prevPoint = point;
				// Frames where the pointer did not move send no drag, so a card that is held still
				// gets no onDrag calls.
				if (pressListener != null && pressListener.onDrag != null && (delta.x != 0f || delta.y != 0f)) {
					pressListener.onDrag(pressListener.gameObject, delta);
				}
			} else if (pressFlg) {
				// 離した
				MyEventListener upListener = listener != null ? listener : pressListener;
				// A release is sent only if the press began on a listener. Pressing empty space
				// and releasing over a card sends nothing.
				if (pressListener != null && upListener != null && upListener.onUp != null) {
					upListener.onUp(upListener.gameObject);
				}
				pressListener = null;
			}
			pressFlg = press;
		}
	}
}
