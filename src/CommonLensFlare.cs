/*
 * Fades a LensFlare's brightness over time: SetLightOn or SetLightOff stores the range, duration
 * and delay, leaves WAIT and activates the object, and LateUpdate then waits out the delay and
 * interpolates each frame until Finish resets to WAIT and fires the one-shot onFinish.
 */
using UnityEngine;
using System;

public class CommonLensFlare : MonoBehaviour
{
	public enum LightType : int
	{
		WAIT,
		ON,
		OFF,
	}
	
	public const float DEFAULT_BRIGHTNESS = 0.8f;				//デフォルト輝度
	public const float DEFAULT_POS_Z = 10;						//デフォルトZポジション
	
	//メンバー変数
	[SerializeField] private LensFlare lensFlareObj;			//レンズフレアオブジェクト
	private float duration = 0.0f;								//処理時間
	private float time = 0.0f;									//経過時間
	private float delay = 0.0f;									//遅延時間
	private float startBrightness = 0.0f;						//開始輝度
	private float endBrightness = 0.0f;							//終了輝度
	private LightType lightType = LightType.WAIT;				//ライトタイプ
	public Action onFinish;
	//ライト点灯
	private void LateUpdate()
	{
		if(lightType == LightType.WAIT)
		{
			return;
		}
		
		//ディレイ処理
		if(delay > 0.0f)
		{
			delay -= Time.deltaTime;
			if(delay < 0.0f)
			{
				// Overshoot carries over, e.g. delay 0.05 with deltaTime 0.08 leaves -0.03, so the
				// fade starts at time 0.03; brightness is not updated on this frame.
				time = 0.0f - delay;
				delay = 0.0f;
			}
			return;
		}
		
		time += Time.deltaTime;
		if(time > duration)
		{
			// Clamping lands the last frame exactly on endBrightness and makes the equality test
			// below true.
			time = duration;
		}
		
		//輝度変更
		float brightness = 0.0f;
		if(lightType == LightType.ON)
		{
			brightness = startBrightness + ((endBrightness - startBrightness) * time / duration);
		}
		else
		{
			// This is the ON formula rearranged: start 0, end 0.8, duration 0.4 and time 0.1 give
			// 0.2 in either branch.
			brightness = endBrightness + ((startBrightness - endBrightness) * (duration - time) / duration);
		}
		lensFlareObj.brightness = brightness;
		
		//終了判定
		if(time == duration)
		{
			Finish();
		}
	}
	
	//終了
	private void Finish()
	{
		lightType = LightType.WAIT;
		
		// The field is cleared before the call so the callback can set a new onFinish or start
		// another fade without losing it.
		Action actionTemp = onFinish;
		onFinish = null;
		if(actionTemp != null)
		{
			actionTemp();
		}
	}
	
	//初期化
	public void Init(float blightness = DEFAULT_BRIGHTNESS, float posZ = DEFAULT_POS_Z)
	{
		lensFlareObj.brightness = blightness;
		lensFlareObj.transform.localPosition = new Vector3(0f, 0f, posZ);
	}
	
	//輝度アップ
	public void SetLightOn(float startBrightness, float endBrightness, float duration = 0.4f, float delay = 0.0f)
	{
		this.duration = duration;
		this.delay = delay;
		
		this.startBrightness = startBrightness;
		this.endBrightness = endBrightness;
		
		lightType = LightType.ON;
		time = 0.0f;
		lensFlareObj.brightness = startBrightness;
		
		// Unity calls LateUpdate only on active objects, so this is what starts the fade.
		gameObject.SetActive(true);
	}
	
	//輝度ダウン
	public void SetLightOff(float startBrightness, float endBrightness, float duration = 0.4f, float delay = 0.0f)
	{
		this.duration = duration;
		this.delay = delay;
		
		this.startBrightness = startBrightness;
		this.endBrightness = endBrightness;
		
		lightType = LightType.OFF;
		time = 0.0f;
		lensFlareObj.brightness = startBrightness;
		
		gameObject.SetActive(true);
	}
	
	//オブジェクト生成
	public static CommonLensFlare CreateObject(GameObject parentObj, bool activeFlg = false)
	{
		string path = "Prefabs/Common/LensFlare/CommonLensFlare";
		GameObject obj = GameObject.Instantiate(Resources.Load(path), Vector3.zero, parentObj.transform.localRotation) as GameObject;
		
		Vector3 localPos = obj.transform.localPosition;
		Quaternion localRot = obj.transform.localRotation;
		Vector3 localScal = obj.transform.localScale;
		// Assigning parent keeps world values, so the local values captured above are written back
		// to make them relative to the new parent.
		obj.transform.parent = parentObj.transform;
		obj.transform.localPosition = localPos;
		obj.transform.localRotation = localRot;
		obj.transform.localScale = localScal;
		obj.SetActive(activeFlg);
		
		return obj.GetComponent<CommonLensFlare>();
	}
}
