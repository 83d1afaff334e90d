/*
 * Unusable plugin whose Awake always throws, so it never creates a native object.
 */
using UnityEngine;

namespace Zensatra.Ad
{
public class AdPluginIAD : AdPluginNative {

	// Unity Interface:

	protected override void Awake() {
		throw new System.Exception("iAd not support on android");
	}
}
}
