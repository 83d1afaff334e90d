/*
 * Binds to its native Java class. It expects parameter[0] as a string and parameter[1] as a boxed
 * int, as ConnectorGetAdNetwork builds them, and forwards both to setParameter.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zensatra.Ad
{
public class AdPluginNend : AdPluginNative {

	// Implementation:

	public override string pluginClassName {
		get { return "net.jp.zensatra.ad.AdPluginNend"; }
	}

	public override void SetParameter(List<object> parameter) {
		base.SetParameter(parameter);
		string apiKey = (string)parameter[0];
		int spotId = (int)parameter[1];

		if (UnityEngine.Debug.isDebugBuild) {
			UnityEngine.Debug.Log("SetParameter(" + apiKey + ", " + spotId + ")");
		}

		adInstance.Call("setParameter", apiKey, spotId);
	}
}
}
