/*
 * Binds to its own native Java class. In debug builds, after base Awake creates the native object,
 * it registers each configured test device. SetParameter forwards parameter[0], cast to string, to
 * setParameter.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zensatra.Ad
{
public class AdPluginAdMobMediation : AdPluginNative {

	// Implementation:

	public override string pluginClassName {
		get { return "net.jp.zensatra.ad.AdPluginAdMobMediation"; }
	}

	protected override void Awake() {
		base.Awake();

		if(UnityEngine.Debug.isDebugBuild){
			foreach(var deviceId in AdConfig.adMobTestDevices){
				adInstance.Call("addTestDevice", deviceId);
			}
		}
	}

	public override void SetParameter(List<object> parameter) {
		base.SetParameter(parameter);
		string adUnitId = (string)parameter[0];
		adInstance.Call("setParameter", adUnitId);
	}
}
}
