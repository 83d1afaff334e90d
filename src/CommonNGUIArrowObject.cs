/*
 * Creates and drives a left or right arrow button built from two NGUI sprites: the arrow, which
 * takes the clicks, and an effect sprite that is mirrored for LEFT. Callers make one with
 * CreateObject and then must call Init before showing it. Init stores the direction, callback and
 * animation flag, hooks the click and sets the sprite and default depths. Show and ShowCoroutine
 * record the current local position and start an endless outward-and-back bounce from it.
 * HideCoroutine fades the arrow out, stops the bounce, resets the position and then deactivates
 * the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// 共通NGUI矢印ボタンクラス
/// </summary>
public class CommonNGUIArrowObject : MonoBehaviour
{
	public enum ArrowType
	{
		LEFT,
		RIGHT,
	}
	
	[SerializeField]
	private UISprite arrowSp;					// 矢印画像

	[SerializeField]
	private UISprite effectSp;					// エフェクト画像
	
	private ArrowType arrowType;				// 矢印のタイプ
	/// <summary>
	/// When null, a click neither plays the sound effect nor does anything else.
	/// </summary>
	private Action<ArrowType> onAction;			// タッチした時のコールバック
	/// <summary>
	/// Only InitAnimation, StartAnimation and ClearAnimation read this. When it is false the arrow stays still and
	/// animeStartPos keeps its old value.
	/// </summary>
	private bool animationFlg;					// アニメーションを行うかどうか
	[SerializeField]
	private float animationTime = 0.7f;			// アニメーションにかける時間
	[SerializeField]
	private float animationMoveX = 10;			// アニメーションで移動させるX軸
	/// <summary>
	/// Set from the current localPosition each time Show or ShowCoroutine runs with animation on;
	/// it is both the return point of every bounce and the place ClearAnimation snaps back to.
	/// </summary>
	private Vector3 animeStartPos = Vector3.zero;	// アニメーションを開始する時の位置
	private SoundManager.SeType seType = SoundManager.SeType.SELECT;	// SEの種類

	// 矢印の画像名
	private static readonly Dictionary<ArrowType, string> ARROW_SP_NAME = new Dictionary<ArrowType, string>()
	{
		{ArrowType.LEFT, "cursor_r"},	// ←ではなく→
		{ArrowType.RIGHT, "cursor_l"},	// →ではなく←
	};

	/// <summary>
	/// アニメーションの初期化
	/// </summary>
	private void InitAnimation()
	{
		if (animationFlg == false) { return; }
		animeStartPos = transform.localPosition;
	}

	/// <summary>
	/// アニメーションを開始
	/// </summary>
	private void StartAnimation()
	{
		if (animationFlg == false) { return; }

		// Pushes away from centre: LEFT moves toward negative x and RIGHT toward positive x. For
		// example, with a start x of 100 and animationMoveX of 10, LEFT goes to 90 and then back
		// to 100.
		Vector3 targetPos = animeStartPos;
		if (arrowType == ArrowType.LEFT)
		{
			targetPos.x -= animationMoveX;
		}
		else
		{
			targetPos.x += animationMoveX;
		}

		MyTween tween = MyTween.Add(gameObject, animationTime, 0f, MyTween.Loop.ONCE);
		tween.Move(targetPos, new MyTween.Easing(MyTween.EaseExpoOut));
		// Each leg is a single tween, so the loop is built by chaining: out with expo-out, back
		// with back-out, then StartAnimation again. It repeats until ClearAnimation clears the
		// tween on this object.
		tween.OnFinish += delegate() {
			tween = MyTween.Add(gameObject, animationTime, 0f, MyTween.Loop.ONCE);
			tween.Move(animeStartPos, new MyTween.Easing(MyTween.EaseBackOut));
			tween.OnFinish += delegate() {
				// 終わったら最初から
				StartAnimation();
			};
		};
	}

	/// <summary>
	/// アニメーションのクリア
	/// </summary>
	private void ClearAnimation()
	{
		// Only the MyTween on the root object is cleared. Fade tweens live on arrowSp's own object
		// and are not touched here.
		MyTween tween = gameObject.GetComponent<MyTween>();
		if (tween != null)
		{
			tween.Clear();
		}
		if (animationFlg)
		{
			transform.localPosition = animeStartPos;
		}
	}

	/// <summary>
	/// スプライト画像に矢右画像をセットする処理
	/// </summary>
	private void SetSprite()
	{
		arrowSp.spriteName = ARROW_SP_NAME[arrowType];
		arrowSp.MakePixelPerfect();
		// A scale of -1 on x mirrors the effect for LEFT, so one effect image serves both
		// directions.
		effectSp.transform.localScale = arrowType == ArrowType.LEFT ? new Vector3(-1f, 1f, 1f) : Vector3.one;
	}					                  

	private void OnClickAction(GameObject go)
	{
		if (onAction != null)
		{
			// Plays the configured sound effect just before the callback, which receives this
			// arrow's direction.
			SoundManager.instance.PlaySe(seType, 1f, 0f, true);
			onAction(arrowType);
		}
	}
	
	#region LIFVCYCLE
	/// <summary>
	/// 初期化処理
	/// </summary>
	/// <param name="arrowType">作る矢印のタイプ</param>
	/// <param name="onAction">タッチした時のコールバック</param>
	/// <param name="animationFlg">アニメーションをするかどうか</param>
	public void Init(ArrowType arrowType, Action<ArrowType> onAction, bool animationFlg = true)
	{
		// These three fields must be set before SetSprite and the later Show calls, because those
		// read them.
		this.arrowType = arrowType;
		this.onAction = onAction;
		this.animationFlg = animationFlg;

		// ボタンにタッチイベントをつける
		UIEventListener.Get(arrowSp.gameObject).onClick = OnClickAction;
		
		// 画像をセットする
		SetSprite();
		
		// デフォルトの深度セットをする
		SetDepth();
	}
	#endregion

	#region PUBLIC FUNCTION
	/// <summary>
	/// 深度セットする処理
	/// </summary>
	/// <param name="depth">Depth.</param>
	public int SetDepth(int depth = 0)
	{
		// Post-increment puts the arrow at depth and the effect at depth+1, and returns depth+2 as
		// the next free depth. For example, SetDepth(5) gives 5 and 6 and returns 7.
		arrowSp.depth = depth++;
		effectSp.depth = depth++;
		return depth;
	}

	/// <summary>
	/// クリックの衝突判定を起こすかどうか
	/// </summary>
	/// <param name="enabled">もしtrueであれば</param>
	public void SetClickHitEnable(bool enabled)
	{
		// Switches only the collider on the arrow sprite's object, which is the object that
		// carries the click listener.
		arrowSp.gameObject.GetComponent<Collider>().enabled = enabled;
	}
	
	/// <summary>
	/// アルファ値を変更する
	/// </summary>
	/// <param name="alpha">アルファ値</param>
	public void SetAlpha(float alpha)
	{
		arrowSp.alpha = alpha;
	}
	
	/// <summary>
	/// 表示する
	/// </summary>
	public void Show()
	{
		if (gameObject.activeSelf == false)
		{
			gameObject.SetActive(true);
		}
		
		SetAlpha(1);
		InitAnimation();
		StartAnimation();
	}
	
	/// <summary>
	/// 表示
	/// </summary>
	/// <param name="time">表示時間</param>
	public IEnumerator ShowCoroutine(float time)
	{
		if (gameObject.activeSelf == false)
		{
			gameObject.SetActive(true);
		}
		
		// Fades only the arrow sprite from 0 to 1. The effect sprite's alpha is not changed.
		MyTween tween = MyTween.Add(arrowSp.gameObject, time, 0, MyTween.Loop.ONCE);
		tween.FadeUIWidget(0, 1);
		
		InitAnimation();
		StartAnimation();
		
		// Lets a caller yield on this coroutine to wait until the fade-in should be finished.
		yield return new WaitForSeconds(time);
	}
	
	/// <summary>
	/// 非表示
	/// </summary>
	/// <param name="time">非表示時間</param>
	public IEnumerator HideCoroutine(float time)
	{
		MyTween tween = MyTween.Add(arrowSp.gameObject, time, 0, MyTween.Loop.ONCE);
		tween.FadeUIWidget(0);
		// Stops the bounce at once while the fade runs.
		ClearAnimation();
		
		yield return new WaitForSeconds(time);
		// Deactivates only after the fade time has passed.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// SE種類を変える
	/// </summary>
	/// <param name="seType">SEタイプ</param>
	public void SetSeType(SoundManager.SeType seType = SoundManager.SeType.SELECT)
	{
		this.seType = seType;
	}
	#endregion

	#region STATIC
	/// <summary>
	/// 共通NGUI矢印ボタンスクリップトを作成する
	/// </summary>
	/// <returns>共通NGUI矢印ボタンスクリップ</returns>
	/// <param name="parentObj">親</param>
	/// <param name="activeFlg">作った時に表示するかどうか</param>
	public static CommonNGUIArrowObject CreateObject(GameObject parentObj, bool activeFlg = true)
	{
		string resName = "Prefabs/Common/CommonNGUIArrowObject";
		
		// Setting transform.parent keeps the world pose, so the prefab's local position, rotation
		// and scale are saved first and restored after parenting. This makes them apply relative
		// to parentObj.
		GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load(resName), Vector3.zero, parentObj.transform.localRotation);
		Vector3 pos = obj.transform.localPosition;
		Quaternion rot = obj.transform.localRotation;
		Vector3 scale = obj.transform.localScale;
		obj.transform.parent = parentObj.transform;
		obj.transform.localPosition = pos;
		obj.transform.localRotation = rot;
		obj.transform.localScale = scale;
		obj.SetActive(activeFlg);
		
		return obj.GetComponent<CommonNGUIArrowObject>();
	}
	#endregion
}
