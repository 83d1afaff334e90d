/*
 * Mediation plugin that enables smart banners once the native object exists.
 */
using UnityEngine;

namespace Zensatra.Ad
{
public class AdPluginAdMob : AdPluginAdMobMediation {

	// Unity Interface:

	protected override void Awake() {
		base.Awake();
		adInstance.Call("setSmartBanner", true);
	}
}
}
