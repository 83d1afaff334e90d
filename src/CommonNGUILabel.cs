/*
 * Wraps an NGUI UILabel behind a small typed parameter set: each ParamType key maps to one label
 * or transform property in SetParam. Awake applies DEFAULT_PARAM, so a creator's own SetParam call
 * overrides those defaults afterwards. Alpha can be set at once or tweened with MyTween, and
 * CreateObject instantiates the label prefab under a parent.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 汎用NGUIラベル.
/// </summary>
public class CommonNGUILabel : MonoBehaviour {
	//=========================================================================
	// 定数・列挙型
	//=========================================================================
	
	/// <summary>ラベルParamType.</summary>
	public enum ParamType {
		/// <summary>
		/// These values are the keys of the parameter dictionaries; SetParam casts each boxed value
		/// to the type its case needs.
		/// </summary>
		TEXT = 0,						/// 文字列
		POS,							/// 位置
		PIVOT,							/// 基点
		DEPTH,							/// 深度
		SIZE,							/// サイズ
		WIDTH,							/// 横幅
		HEIGHT,							/// 高さ
		COLOR,							/// テキスト色
		EFFECT_STYLE,					/// エフェクト種類
		EFFECT_OUT_LINE_COLOR,			/// エフェクトアウトライン色
		COLLIDER_AUTO_ADJUST,			/// コライダー自動調整有無
	}
	
	
	//=========================================================================
	// 変数
	//=========================================================================
	
	/// <summary>テキストラベル.</summary>
	public UILabel textLabel;
	
	/// <summary>パラメータ初期値.</summary>
	private static readonly Dictionary<ParamType, object> DEFAULT_PARAM = new Dictionary<ParamType, object>() {
		{ ParamType.TEXT, string.Empty },
		{ ParamType.POS, Vector3.zero },
		{ ParamType.PIVOT, UIWidget.Pivot.Center },
		{ ParamType.DEPTH, 0 },
		{ ParamType.SIZE, 32 },
		{ ParamType.WIDTH, 200 },
		{ ParamType.HEIGHT, 35 },
		{ ParamType.COLOR, Color.black },
		{ ParamType.EFFECT_STYLE, UILabel.Effect.Outline },
		{ ParamType.EFFECT_OUT_LINE_COLOR, Color.black },
		{ ParamType.COLLIDER_AUTO_ADJUST, false }
	};
	
	
	//=========================================================================
	// 関数
	//=========================================================================
	
	/// <summary>起動時.</summary>
	private void Awake() {
		// Defaults go in first, so values a creator sets later, such as the dialog's centred white
		// message settings, replace them.
		SetParam(DEFAULT_PARAM);
	}
	
	/// <summary>パラメータ(単体)の設定.</summary>
	/// <param name="type">Type.</param>
	/// <param name="val">Value.</param>
	public void SetParam(ParamType type, object val) {
		// Values are unboxed with explicit casts, so a wrong boxed type throws
		// InvalidCastException. For example, SIZE needs an int: 32 works, but 32f throws.
		switch (type) {
		case ParamType.TEXT:
			textLabel.text = (string)val;
			break;
		case ParamType.POS:
			// POS moves this root object, not the inner textLabel.
			transform.localPosition = (Vector3)val;
			break;
		case ParamType.PIVOT:
			// A boxed enum can be unboxed to its underlying int, so both a Pivot value and a plain
			// int are accepted here.
			textLabel.pivot = (UIWidget.Pivot)(int)val;
			// After a pivot change the inner label is put back at its parent's origin, leaving
			// positioning to POS.
			textLabel.transform.localPosition = Vector3.zero;
			break;
		case ParamType.DEPTH:
			textLabel.depth = (int)val;
			break;
		case ParamType.SIZE:
			textLabel.fontSize = (int)val;
			break;
		case ParamType.WIDTH:
			textLabel.width = (int)val;
			break;
		case ParamType.HEIGHT:
			textLabel.height = (int)val;
			break;
		case ParamType.COLOR:
			textLabel.color = (Color)val;
			break;
		case ParamType.EFFECT_STYLE:
			textLabel.effectStyle = (UILabel.Effect)(int)val;
			break;
		case ParamType.EFFECT_OUT_LINE_COLOR:
			textLabel.effectColor = (Color)val;
			break;
		case ParamType.COLLIDER_AUTO_ADJUST:
			textLabel.autoResizeBoxCollider = (bool)val;
			break;
		}
	}
	
	/// <summary>パラメータ(複数)の設定.</summary>
	/// <param name="dicParam">Dic parameter.</param>
	public void SetParam(Dictionary<ParamType, object> dicParam) {
		// Each entry goes through the single-value SetParam, so the same casting rules apply to
		// every entry.
		foreach(KeyValuePair<ParamType, object> param in dicParam) {
			SetParam(param.Key, param.Value);
		}
	}
	
	/// <summary>アルファ値の設定.</summary>
	/// <param name="alpha">Alpha.</param>
	public void SetAlpha(float alpha) {
		// Sets alpha immediately, with no tween.
		textLabel.alpha = alpha;
	}
	
	/// <summary>フェードイン.</summary>
	/// <param name="alpha">Alpha.</param>
	/// <param name="duration">Duration.</param>
	public void Fade(float alpha, float duration = 0.3f) {
		// Inactive labels are left untouched, so a hidden label does not receive a tween.
		if (!gameObject.activeSelf) {
			return;
		}
		
		// The tween goes on the inner label's object with 0f as its third argument, matching the
		// dialog's fades.
		MyTween tween = MyTween.Add(textLabel.gameObject, duration, 0f, MyTween.Loop.ONCE);
		tween.FadeUIWidget(alpha);
	}
	
	/// <summary>文字列の横幅を取得.</summary>
	/// <returns>The string width.</returns>
	public int GetStringWidth() {
		// 横幅 = 文字数 * フォントサイズ
		return textLabel.fontSize * textLabel.text.Length;
	}
	
	/// <summary>オブジェクト生成.</summary>
	/// <returns>The object.</returns>
	/// <param name="parentObj">Parent object.</param>
	/// <param name="activeFlg">If set to <c>true</c> active flg.</param>
	public static CommonNGUILabel CreateObject(GameObject parentObj, bool activeFlg = true) {
		string prefabPath = "Prefabs/Common/CommonNGUILabel";
		// Same pattern as the dialog: the local pose is read before parenting and written back
		// afterwards.
		GameObject obj = (GameObject)Instantiate(Resources.Load(prefabPath), Vector3.zero, parentObj.transform.localRotation);
		Vector3 localPos = obj.transform.localPosition;
		Quaternion localRot = obj.transform.localRotation;
		Vector3 localScale = obj.transform.localScale;
		
		obj.transform.parent = parentObj.transform;
		obj.transform.localPosition = localPos;
		obj.transform.localRotation = localRot;
		obj.transform.localScale = localScale;
		obj.gameObject.SetActive(activeFlg);
		
		return obj.GetComponent<CommonNGUILabel>();
	}
}
