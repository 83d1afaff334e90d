/*
 * Binds to its native Java class and forwards three string parameters to setParameter, in the
 * order ConnectorGetAdNetwork adds them, logging them in debug builds.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zensatra.Ad
{
public class AdPluginIMobile : AdPluginNative {

	// Implementation:

	public override string pluginClassName {
		get { return "net.jp.zensatra.ad.AdPluginImobile"; }
	}

	public override void SetParameter(List<object> parameter) {
		base.SetParameter(parameter);
		// The list must hold at least three strings; a shorter list or a non-string element
		// throws.
		string publisherId = (string)parameter[0];
		string mediaId = (string)parameter[1];
		string soptId = (string)parameter[2];

		if (UnityEngine.Debug.isDebugBuild) {
			UnityEngine.Debug.Log("SetParameter(publisherId=" + publisherId + ",mediaId=" + mediaId + ",soptId=" + soptId + ")");
		}

		adInstance.Call("setParameter", publisherId, mediaId, soptId);
	}
}
}
