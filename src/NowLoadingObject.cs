/*
 * Builds a loading overlay from a prefab. CreateObject places the prefab under a parent and runs
 * Init. Init creates the backdrop, ring and label fully transparent, chains their depths and
 * starts the ring's endless rotation tween. SetShow2Hide then fades all three together and, when
 * hiding, deactivates the object once the fade is done.
 */
using UnityEngine;

/// <summary>
/// Transition シーンの「読み込み中」表示.
/// 画面全体を覆う暗幕、回り続けるリング、文言からなる。透明で作られ、SetShow2Hide でフェードして表示 / 非表示を切り替える.
/// </summary>
public class NowLoadingObject : MonoBehaviour {

	private const string TEXT = "Now Loading...";
	private const float FADE_TIME = 0.2f;
	private const float BG_ALPHA = 0.8f;
	private static readonly Vector3 RING_POS = new Vector3(0f, 20f, 0f);
	private static readonly Vector3 TEXT_POS = new Vector3(0f, -40f, 0f);

	private CommonNGUISprite bgSp = null;
	private CommonNGUISprite ringSp = null;
	private CommonNGUILabel textLabel = null;

	private void Init() {
		UIAtlas atlas = HanafudaUtil.LoadResourceAtlas("UI");

		// 暗幕(入力もここで止める)
		bgSp = CommonNGUISprite.CreateObject(gameObject, true);
		bgSp.Init(atlas, "fade");
		bgSp.SetSpriteType(UISprite.Type.Sliced);
		bgSp.SetImageSize(UIRoot.Width, UIRoot.Height);
		bgSp.SetColor(Color.clear);

		// リング: 1秒で1回転し、ループ毎に角度を戻す
		ringSp = CommonNGUISprite.CreateObject(gameObject, true);
		ringSp.Init(atlas, "loading");
		ringSp.transform.localPosition = RING_POS;
		ringSp.SetColor(Constants.COLOR_CLEAR);
		MyTween tween = MyTween.Add(ringSp.gameObject, 1f, 0f, MyTween.Loop.LOOP);
		// The z angle goes to -359 over one second. The OnStart handler resets the angle to zero
		// at every loop start, so each turn begins from the same place.
		tween.Rotate(Vector3.back * 359f, MyTween.EaseLiner);
		tween.OnStart += () => ringSp.transform.localEulerAngles = Vector3.zero;

		textLabel = CommonNGUILabel.CreateObject(gameObject);
		textLabel.SetParam(CommonNGUILabel.ParamType.TEXT, TEXT);
		textLabel.SetParam(CommonNGUILabel.ParamType.POS, TEXT_POS);
		textLabel.SetParam(CommonNGUILabel.ParamType.COLOR, Color.white);
		textLabel.SetAlpha(0f);

		// The depth returned by each SetDepth call is passed to the next element, so backdrop,
		// ring and label share one depth chain starting at 0.
		int depth = bgSp.SetDepth(0);
		depth = ringSp.SetDepth(depth);
		textLabel.SetParam(CommonNGUILabel.ParamType.DEPTH, depth);
	}

	/// <summary>true で表示(フェードイン)、false で非表示(フェードアウト後に非アクティブ).</summary>
	public void SetShow2Hide(bool showFlg) {
		// The object is activated first so the fades can run even after an earlier hide left it
		// inactive.
		gameObject.SetActive(true);
		float alpha = showFlg ? 1f : 0f;
		// The backdrop reaches only BG_ALPHA, not full opacity, so the screen behind it stays
		// faintly visible.
		bgSp.Fade(alpha * BG_ALPHA, FADE_TIME);
		ringSp.Fade(alpha, FADE_TIME);
		textLabel.Fade(alpha, FADE_TIME);
		if (!showFlg) {
			// A tween with no tracks works as a timer. Its OnFinish fires after FADE_TIME, when
			// the fades are done, and deactivates the object.
			MyTween tween = MyTween.Add(gameObject, FADE_TIME, 0f);
			tween.OnFinish += () => gameObject.SetActive(false);
		}
	}

	public static NowLoadingObject CreateObject(GameObject parentObj) {
		string prefabPath = "Prefabs/Common/NowLoadingObject";
		GameObject obj = (GameObject)Instantiate(Resources.Load(prefabPath), Vector3.zero, parentObj.transform.localRotation);
		obj.transform.parent = parentObj.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		obj.SetActive(true);

		NowLoadingObject nowLoading = obj.GetComponent<NowLoadingObject>();
		nowLoading.Init();
		return nowLoading;
	}
}
