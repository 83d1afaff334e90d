/*
 * Plays one stamp pop-up. Init places the object at basePos, builds an icon sprite from the
 * stamp's data and leaves it transparent. StartAnime then runs a coroutine that grows the icon
 * from zero scale along a path chosen by ViewType, holds it, fades it out and finally sets endFlg
 * so that GameStampObjectViewer can destroy it. Init must run before StartAnime.
 */
using UnityEngine;
using System.Collections;

public class GameStampObject : MonoBehaviour {
	public enum ViewType {
		PLAYER_MY,
		PLAYER_ENEMY,
		PLAYER_SPECTOR,
		SPECTOR_MY,
		SPECTOR_ENEMY,
		SPECTOR_SPECTOR
	}

	private const float ICON_SP_SCALE = 0.5f;
	private const float TWEEN_BASE_TIME = 0.3f;

	/// <summary>
	/// Start offsets are added to the base position, and end offsets to that start. For PLAYER_MY
	/// with base (0,0), the icon starts at (-30,-20) and ends at (40,60).
	/// </summary>
	private static readonly Vector3 PLAYER_MY_START_POS = new Vector3(-30, -20, 0);
	private static readonly Vector3 PLAYER_MY_END_POS = new Vector3(70, 80, 0);
	private static readonly Vector3 PLAYER_ENEMY_START_POS = new Vector3(30, 20, 0);
	private static readonly Vector3 PLAYER_ENEMY_END_POS = new Vector3(-60, -50, 0);
	private static readonly Vector3 PLAYER_SPECTOR_START_POS = new Vector3(-30, 20, 0);
	private static readonly Vector3 PLAYER_SPECTOR_END_POS = new Vector3(60, -50, 0);

	private static readonly Vector3 SPECTOR_MY_START_POS = new Vector3(-30, -20, 0);
	private static readonly Vector3 SPECTOR_MY_END_POS = new Vector3(70, 80, 0);
	private static readonly Vector3 SPECTOR_ENEMY_START_POS = new Vector3(30, 20, 0);
	private static readonly Vector3 SPECTOR_ENEMY_END_POS = new Vector3(-60, -50, 0);
	private static readonly Vector3 SPECTOR_SEPCTOR_START_POS = new Vector3(-30, -20, 0);
	/// <summary>
	/// Unlike PLAYER_SPECTOR, this path starts below the base and rises: from base (0,0) it runs
	/// from (-30,-20) to (30,30).
	/// </summary>
	private static readonly Vector3 SPECTOR_SEPCTOR_END_POS = new Vector3(60, 50, 0);

	private CommonNGUISprite	iconSp;
	private StampData.StampType	stampType;
	private ViewType			viewType;
	public bool					endFlg { get; private set; }

	//=================================================================================
	// コルーチン.
	//=================================================================================
	private IEnumerator StartAnimation() {
		Vector3 pos = transform.localPosition;
		MyTween tween = null;

		Vector3 startPos = Vector3.zero,
				endPos	 = Vector3.zero;
		
		switch(viewType) {
		case ViewType.PLAYER_MY		:startPos = transform.localPosition + PLAYER_MY_START_POS;
									 endPos = startPos + PLAYER_MY_END_POS;
									 break;
		case ViewType.PLAYER_ENEMY	:startPos = transform.localPosition + PLAYER_ENEMY_START_POS;
									 endPos = startPos + PLAYER_ENEMY_END_POS;
									 break;
		case ViewType.PLAYER_SPECTOR:startPos = transform.localPosition + PLAYER_SPECTOR_START_POS;
									 endPos = startPos + PLAYER_SPECTOR_END_POS;
									 break;
		case ViewType.SPECTOR_MY	:startPos = transform.localPosition + SPECTOR_MY_START_POS;
									 endPos = startPos + SPECTOR_MY_END_POS;
									 break;
		case ViewType.SPECTOR_ENEMY	:startPos = transform.localPosition + SPECTOR_ENEMY_START_POS;
									 endPos = startPos + SPECTOR_ENEMY_END_POS;
									 break;
		case ViewType.SPECTOR_SPECTOR:startPos = transform.localPosition + SPECTOR_SEPCTOR_START_POS;
									 endPos = startPos + SPECTOR_SEPCTOR_END_POS;
									 break;
		}

		// The timeline is a 0.3 s pop-in with a 0.1 s fade-in, then a 1.0 s hold, then a 0.2 s
		// fade-out: 1.5 s in all before endFlg turns true.
		float waitTime = TWEEN_BASE_TIME;
		iconSp.Fade(1.0f, 0.1f);
		// Scale starts at zero so the tween grows the icon to full size while it moves.
		transform.localScale = Vector3.zero;
		transform.localPosition = startPos;
		pos = endPos;
		tween = MyTween.Add(gameObject, waitTime, 0, MyTween.Loop.ONCE);
		tween.Move(pos, new MyTween.Easing(MyTween.EaseBackOut));
		tween.Scale(Vector3.one, new MyTween.Easing(MyTween.EaseBackOut));
		yield return new WaitForSeconds(waitTime);

		waitTime = 1.0f;
		yield return new WaitForSeconds(waitTime);

		waitTime = 0.2f;
		iconSp.Fade(0.0f, waitTime);
		yield return new WaitForSeconds(waitTime);
		endFlg = true;
	}
	//=================================================================================
	// 公開関数.
	//=================================================================================
	/// <summary>
	/// 初期化処理.
	/// </summary>
	public void Init(Vector3 basePos, StampData.StampType stampType, ViewType viewType) {
		this.stampType = stampType;
		this.viewType = viewType;
		endFlg = false;

		this.transform.localPosition = basePos;
		
		// When no data is found for the type, the sprite is still created, but without an atlas.
		StampData data = StampDataManager.instance.GetStampData(stampType);
		UIAtlas atlas = null;
		string spName = string.Empty;
		if(data != null) {
			atlas = HanafudaUtil.LoadResourceAtlas(data.atlasName);
			spName = data.spName;
		}
		//NGUIを生成
		iconSp = CommonNGUISprite.CreateObject(gameObject, true);
		iconSp.Init(atlas, spName);
		// Starts clear so nothing shows until StartAnimation fades the icon in.
		iconSp.SetColor(Constants.COLOR_CLEAR);
		iconSp.transform.localScale = Vector3.one * ICON_SP_SCALE;

		SetDepth(0);
	}
	/// <summary>
	/// 深度設定.
	/// </summary>
	public int SetDepth(int depth = 0) {
		// Returns the next free depth reported by the icon sprite.
		depth = iconSp.SetDepth(depth);
		return depth;
	}
	public void StartAnime() {
		// The coroutine reads iconSp and viewType, so Init must have run before this is called.
		StartCoroutine(StartAnimation());
	}
	/// <summary>
	/// ゲームオブジェクトの生成.
	/// </summary>
	public static GameStampObject CreateObject(GameObject parentObj) {
		GameObject obj = new GameObject("GameStampObject");
		
		Vector3 pos = obj.transform.localPosition;
		Quaternion rot = obj.transform.localRotation;
		Vector3 scale = obj.transform.localScale;
		
		obj.transform.parent = parentObj.transform;
		obj.transform.localPosition = pos;
		obj.transform.localRotation = rot;
		obj.transform.localScale = scale;
		obj.layer = parentObj.layer;
		
		return obj.AddComponent<GameStampObject>();
	}
}
