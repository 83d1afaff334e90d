/*
 * Fades a sprite through MyTween and keeps its Collider2D in step with the visible alpha, so a
 * nearly transparent sprite stops taking hits. Fade records the target state at once, while Update
 * watches the actual alpha each frame. The hit-only state instead keeps the collider on while the
 * sprite fades to fully transparent.
 */
using UnityEngine;

public class FadeObject : MonoBehaviour {
	private SpriteRenderer spRenderer;

	/// <summary>
	/// Starts as FADE_OFF, the enum's first value, until Fade or SetStateHitOnly is called.
	/// </summary>
	private State state;

	private enum State{
		FADE_OFF,
		FADE_ON,
		HIT_ONLY
	}

	private const float DEFAULT_ALPHA = 0.4f;

	private const float HIT_ENABLE_LINE = 0.05f;

		
	void Awake () {
		spRenderer = gameObject.GetComponent<SpriteRenderer> ();
	}

	void Update(){
		if (state == State.HIT_ONLY) {
			if (!gameObject.GetComponent<Collider2D> ().enabled) gameObject.GetComponent<Collider2D> ().enabled = true;
			return;
		}

		// アルファ値が一定以下なら判定を切る
		if (gameObject.GetComponent<Collider2D> ().enabled) {
			var color = spRenderer.color;
			if (color.a < FadeObject.HIT_ENABLE_LINE) {
				gameObject.GetComponent<Collider2D> ().enabled = false;
				return;
			}
		}
		if (!gameObject.GetComponent<Collider2D> ().enabled) {
			if (spRenderer.color.a >= HIT_ENABLE_LINE) {
				gameObject.GetComponent<Collider2D> ().enabled = true;
			}
		}
	}

	public MyTween Fade(float alpha = DEFAULT_ALPHA, float duration = 0.3f, float delay = .0f){
		// The state comes from the target alpha when the fade starts, so isFadeOff can already be
		// true while the sprite is still visible.
		if (alpha < FadeObject.HIT_ENABLE_LINE) {
			state = State.FADE_OFF;
		} else {
			state = State.FADE_ON;
		}
		var tween = MyTween.Add(this.gameObject, duration, delay, MyTween.Loop.ONCE);
		tween.Fade (alpha, null);
		return tween;
	}

	public MyTween SetStateHitOnly(float duration = 0.3f, float delay = .0f){
		state = State.HIT_ONLY;
		gameObject.GetComponent <Collider2D> ().enabled = true;
		var tween = MyTween.Add(this.gameObject, duration, delay, MyTween.Loop.ONCE);
		tween.Fade (0f, null);
		return tween;
	}

	/// <summary>
	/// フェードインしているか
	/// </summary>
	public bool isFadeOn(){
		return state == State.FADE_ON;
	}
	/// <summary>
	/// フェードアウトしているか
	/// </summary>
	public bool isFadeOff(){
		return state == State.FADE_OFF;
	}

	public bool isStateHitOnly(){
		return state == State.HIT_ONLY;
	}

	/// <summary>
	/// フェードオブジェクト作成
	/// </summary>
	public static FadeObject CreateObject(GameObject parentObj, bool activeFlg = true)
	{
		string resoursesPath = "Prefabs/Common/FadeObject";
		// The new object takes the parent's world position and rotation and is then parented, so its world pose
		// follows the parent.
		var commonObj = (GameObject)Instantiate(Resources.Load(resoursesPath), parentObj.transform.position, parentObj.transform.rotation);
		commonObj.transform.SetParent(parentObj.transform);
		commonObj.gameObject.SetActive (activeFlg);

		return commonObj.GetComponent<FadeObject>();
	}
}
