/*
 * Base for plugins backed by a native Java object. Awake builds that object from the subclass's
 * pluginClassName, the GameObject name and the debug flag. The create, destroy, visibility, reload
 * and pause calls each forward to a Java method of matching purpose. Static helpers size a banner
 * to the screen and sort the screen's aspect ratio into buckets. Only OnDestroy checks for null,
 * so every other call assumes Awake has already run and succeeded.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zensatra.Ad
{
public abstract class AdPluginNative : AdPlugin {

	public enum AspectType
	{
		Unknown,
		iPad,
		iPhone6p,
		iPhone6,
		iPhone5,
		iPhone4
	}
	protected AndroidJavaObject adInstance;

	/// <summary>
	/// Scales a 320x50 banner, or 768x90 when GetAspectType returns iPad, so that its width equals
	/// the screen's shorter side; for example, a shorter side of 1080 gives a ratio of 3.375 and a
	/// size of 1080x168.75.
	/// </summary>
	public static Vector2 GetBannerSize()
	{
		Vector2 originalBannerSize;
		if(GetAspectType() == AspectType.iPad){
			originalBannerSize = new Vector2(768,90);
		}else{
			originalBannerSize = new Vector2(320,50);
		}

		float ratio = Mathf.Min(Screen.width, Screen.height) / originalBannerSize.x;
		return originalBannerSize * ratio;
	}

	/// <summary>
	/// Divides the long side by the short side, so orientation does not matter, and each bucket
	/// ends at the midpoint between neighbouring reference ratios. For example, 2048x1536 gives
	/// 1.333, which is above 1.3 and below 1.4167, so the result is iPad. Ratios of 1.3 or less
	/// fall through to iPhone4, and ratios of 1.8 or more stay Unknown.
	/// </summary>
	public static AspectType GetAspectType()
	{
		float w = Mathf.Min(Screen.width, Screen.height);
		float h = Mathf.Max(Screen.width, Screen.height);
		float aspect = h / w;

		const float aspect_ipad 	= 4.0f/3;
		const float aspect_iphone4 	= 3.0f/2;
		const float aspect_iphone5 	= 1136.0f/640;
		const float aspect_iphone6  = 16.0f / 9;
		const float aspect_iphone6p = 1334.0f/750;

		AspectType result = AspectType.Unknown;
		if(aspect > 1.3f && aspect < (aspect_ipad + aspect_iphone4) / 2){
			result = AspectType.iPad;
		}else if(aspect < (aspect_iphone4 + aspect_iphone5) / 2){
			result = AspectType.iPhone4;
		}else if(aspect < (aspect_iphone5 + aspect_iphone6) / 2){
			result = AspectType.iPhone5;
		}else if(aspect < (aspect_iphone6 + aspect_iphone6p) / 2){
			result = AspectType.iPhone6p;
		}else if(aspect < 1.8f){
			result = AspectType.iPhone6;
		}

		// https://developer.apple.com/library/ios/#documentation/DeviceInformation/Reference/iOSDeviceCompatibility/Displays/Displays.html

		Debug.Log("w="+w+",h="+h+",aspect="+aspect+",result="+result);

		return result;
	}

	public virtual string pluginClassName {
		get { return string.Empty; }
	}

	// Unity Interface:

	protected virtual void Awake() {
		adInstance = new AndroidJavaObject(pluginClassName, this.gameObject.name, UnityEngine.Debug.isDebugBuild);
	}

	protected virtual void OnDestroy() {
		if(adInstance != null){
			adInstance.Call("onDestroy");
			adInstance.Dispose();
			adInstance = null;
		}
	}
	protected virtual void OnApplicationPause(bool pause) {
		adInstance.Call("onPause", pause);
	}

	public override void SetParameter(List<object> parameter) {
	}

	/// <summary>
	/// Position is sent as its integer order, so reordering the enum changes the value the native
	/// side receives.
	/// </summary>
	public override void CreateBanner(Position position) {
		adInstance.Call("createBanner", (int)position);
	}

	public override void DestroyBanner() {
		adInstance.Call("destroyBanner");
	}

	public override void SetVisible(bool visible) {
		adInstance.Call("setVisibleBanner", visible);
	}

	public override void Reload() {
		adInstance.Call("reloadBanner");
	}

	public static float GetStatusBarHeight()
	{
		return 0;
	}
}
}
