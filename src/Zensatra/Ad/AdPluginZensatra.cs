/*
 * Shows self-hosted banners in a prefab view. SetParameter adjusts the AdInfo priorities so that
 * entries whose urlScheme reports as installed get a low value, and keeps an int list parallel to
 * adInfos. Reload draws an index through AdManager and loads that entry into the view.
 * SetParameter must run first, because it fetches the AdManager that CreateBanner and Reload use,
 * and Reload loads nothing until CreateBanner has made the view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Zensatra.Ad
{
public class AdPluginZensatra : AdPlugin {

	public class AdInfo{
		public string bannerUrl;
		public string urlScheme;
		public string clickUrl;
		public int priority;
	}



	// Unity Interface:

	// Implementation:
	void Awake() {
		adInfos = new List<AdInfo>();
		adPriorities = new List<int>();
		adInfoCurrent = null;
	}

	public override void SetParameter(List<object> parameter) {
		adManager = GetComponent<AdManager>();


		// Each element must be an AdPluginZensatra.AdInfo, as ConnectorGetAdNetwork supplies; any
		// other type throws on the cast.
		this.adInfos = parameter.ConvertAll((object obj) => { return (AdInfo)obj; });

		int priorityMin = int.MaxValue;
		this.adInfos.ForEach((AdInfo obj) => {
			priorityMin = Mathf.Min(priorityMin, obj.priority);
		});
		// Half the smallest priority becomes the value for installed apps; for example, priorities
		// 4 and 10 give 2. If this rounds to 0, every priority doubles and installed apps get 1,
		// so priorities 1 and 3 become 2 and 6.
		priorityMin /= 2;
		if(priorityMin == 0){
			priorityMin = 1;
			this.adInfos.ForEach((AdInfo obj) => {
				obj.priority *= 2;
			});
		}
		foreach(var adInfo in this.adInfos){
			if(IsInstalledApp(adInfo.urlScheme)){
				adInfo.priority = priorityMin;
			}
		}

		adPriorities = this.adInfos.ConvertAll((AdInfo obj) => { return obj.priority; });
	}


	public override void CreateBanner(Position position) {
		if (UnityEngine.Debug.isDebugBuild) {
			Debug.Log ("CreateBanner(" + position + ")");
		}

		// The view is built once from the AdView resource prefab and reused by later CreateBanner
		// calls.
		if(this.adView == null){
			var prefab = (GameObject)Resources.Load("AdView");
			var adViewObj = UnityEngine.Object.Instantiate(prefab) as GameObject;
			adViewObj.transform.SetParent(this.transform);
			this.adView = adViewObj.GetComponent<AdView>();
		}

		this.adView.SetPosition(position, AdPluginNative.GetStatusBarHeight());

		adManager.OnFinishCreateBanner("zensatra");
	}

	public override void DestroyBanner() {
		if (UnityEngine.Debug.isDebugBuild) {
			Debug.Log ("DestroyBanner()" );
		}

		if(this.adView != null){
			UnityEngine.Object.Destroy(this.adView.gameObject);
			this.adView = null;

			Resources.UnloadUnusedAssets();
		}
	}

	public override void SetVisible(bool visible) {
		if (UnityEngine.Debug.isDebugBuild) {
			Debug.Log ("SetVisible(" + visible + ")");
		}
		if(this.adView != null){
			this.adView.SetVisible(visible);
		}
	}

	public override void Reload() {
		if (UnityEngine.Debug.isDebugBuild) {
			Debug.Log ("Reload()");
		}

		this.SetAdInfoCurrent();

		if(this.adView != null && this.adInfoCurrent != null){

			this.adView.LoadAd(this.adInfoCurrent.bannerUrl, this.adInfoCurrent.clickUrl, (bool result) => {
				adManager.OnFinishReloadBanner(result.ToString());
			});
		}
	}

	private void SetAdInfoCurrent()
	{
		int index = AdManager.instance.ChoiceRandom(this.adPriorities);

		// An index outside adInfos clears the current ad, so Reload then skips loading.
		if(index < 0 || index >= this.adInfos.Count){
			this.adInfoCurrent = null;
			return;
		}
		this.adInfoCurrent = this.adInfos[index];
	}

	bool IsInstalledApp(string packegeId)
	{
		bool result;
		using (var plugin = new AndroidJavaClass("net.jp.zensatra.ad.AdPluginZensatra")) {
			result = plugin.CallStatic<bool>("isInstalledApp", packegeId);
		}

		return result;
	}

	List<AdInfo> adInfos;
	List<int> adPriorities;
	AdInfo adInfoCurrent;
	AdView adView;

	AdManager adManager;

}
}
