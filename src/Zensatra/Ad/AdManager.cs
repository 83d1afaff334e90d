/*
 * A lazily created component that persists across scenes and drives banner and movie ads.
 * GetAdNetwork runs a coroutine that fetches the networks, attaches one plugin per network with
 * its parameters and priority, and then sets isInitialized. A CreateBanner call made earlier is
 * stored and replayed at that point. The banner network is drawn once by weighted chance, and
 * create, reload and click results are reported through connectors added in Awake. Movie ads use
 * the same weighted draw before the movie SDK loads and shows them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zensatra.Ad
{
/// <summary>
/// 広告マネージャー。広告サーバーから取得したネットワークのバナーと動画広告を扱う。
/// AdPlugin はこのオブジェクトに付き、ネイティブからのコールバックもここに届く。
/// </summary>
public class AdManager : MonoBehaviour {

	private static AdManager _instance;

	/// <summary>
	/// 初回参照時に作成し、シーンをまたいで保持する。
	/// </summary>
	public static AdManager instance {
		get {
			if(_instance == null){
				var obj = new GameObject("AdManager");
				// Keeps the object, its plugins and its repeating reload across scene loads.
				DontDestroyOnLoad(obj);
				_instance = obj.AddComponent<AdManager>();
			}
			return _instance;
		}
	}

	/// <summary>バナーの表示状態</summary>
	public bool visible { get; private set; }

	/// <summary>広告ネットワークの取得が終わったか</summary>
	public bool isInitialized { get; private set; }

	// Unity Interface:

	void Awake() {
		// Both result connectors are created up front, so ReportResult and ShowMovie can start
		// them at any time.
		connectorExecAdResult = gameObject.AddComponent<ConnectorExecAdResult>();
		connectorExecAdResultMovie = gameObject.AddComponent<ConnectorExecAdResultMovie>();
	}

	// Implementation:

	public void GetAdNetwork() {
		StartCoroutine(StartGetAdNetwork());
	}

	private IEnumerator StartGetAdNetwork() {
		var connector = gameObject.AddComponent<ConnectorGetAdNetwork>();
		// Waits for the request to finish before reading adInfos, reloadTime and movieInfos from
		// the connector.
		yield return StartCoroutine(connector.Connect());

		// ネットワークごとにプラグインを付けてパラメータを渡す
		foreach(var adInfo in connector.adInfos){
			var plugin = AddPlugin(adInfo.id);
			plugin.SetParameter(adInfo.parameter);
			// The three lists are parallel: index i in plugins, pluginIds and priorities describes
			// the same network. This is why the single index from ChoiceRandom selects from all
			// three.
			plugins.Add(plugin);
			pluginIds.Add(adInfo.id);
			priorities.Add(adInfo.priority);
		}
		reloadTime = connector.reloadTime;
		movieInfos = connector.movieInfos;
		// The connector is removed once its results have been copied.
		Destroy(connector);

		isInitialized = true;

		// 取得前に作成要求があればここで作成する
		if(bannerRequested){
			// Replays with the most recent visibility, because CreateBanner and SetVisible both
			// store it even before initialization.
			CreateBanner(bannerPosition, visible);
		}
	}

	private AdPlugin AddPlugin(AdNetwork.Id id) {
		switch(id){
		case AdNetwork.Id.AdMobMediation:	return gameObject.AddComponent<AdPluginAdMobMediation>();
		case AdNetwork.Id.Nend:				return gameObject.AddComponent<AdPluginNend>();
		case AdNetwork.Id.Zensatra:			return gameObject.AddComponent<AdPluginZensatra>();
		case AdNetwork.Id.AdMob:			return gameObject.AddComponent<AdPluginAdMob>();
		case AdNetwork.Id.iAd:				return gameObject.AddComponent<AdPluginIAD>();
		// Any other ID gets the last plugin type.
		default:							return gameObject.AddComponent<AdPluginIMobile>();
		}
	}

	/// <summary>
	/// The network is drawn by priority once; later calls only change the visibility. Without any
	/// network no banner is made.
	/// </summary>
	public void CreateBanner(AdPlugin.Position position, bool visible) {
		this.visible = visible;
		if(!isInitialized){
			// Only the latest position is kept if several calls arrive before initialization.
			bannerRequested = true;
			bannerPosition = position;
			return;
		}
		bannerRequested = false;

		if(banner == null){
			// The draw happens only while no banner exists, so the chosen network is kept for the
			// object's lifetime.
			int index = ChoiceRandom(priorities);
			if(index < 0){
				return;
			}
			banner = plugins[index];
			bannerId = pluginIds[index];
			banner.CreateBanner(position);
		}
		banner.SetVisible(visible);
	}

	public void SetVisible(bool visible) {
		this.visible = visible;
		if(banner != null){
			banner.SetVisible(visible);
		}
	}

	/// <summary>
	/// Weighted draw: returns an index with a chance proportional to its weight, or -1 when the weights
	/// add up to nothing.
	/// </summary>
	public int ChoiceRandom(List<int> priorities) {
		int total = 0;
		foreach(int priority in priorities){
			total += priority;
		}
		if(total <= 0){
			return -1;
		}

		// Example: weights 3, 1, 2 give a total of 6. Value 3 becomes 0 after the first weight and
		// -1 after the second, so index 1 is returned. Values 0 to 2 pick index 0, and values 4
		// and 5 pick index 2.
		int value = UnityEngine.Random.Range(0, total);
		for(int i = 0; i < priorities.Count; i++){
			value -= priorities[i];
			if(value < 0){
				return i;
			}
		}
		return -1;
	}

	private void ReloadBanner() {
		if(banner != null){
			banner.Reload();
		}
	}

	// プラグインからのコールバック

	public void OnFinishCreateBanner(string result) {
		ReportResult(AdResult.ResultType.CREATE);
		// Reloads right after creation, then every reloadTime seconds; a reloadTime of zero or
		// less means only that first reload. InvokeRepeating finds the method by its name string,
		// so renaming ReloadBanner breaks the timer.
		ReloadBanner();
		if(reloadTime > 0){
			InvokeRepeating("ReloadBanner", reloadTime, reloadTime);
		}
	}

	public void OnFinishReloadBanner(string result) {
		bool success;
		// Any result other than text that parses as true counts as a failed reload.
		ReportResult(bool.TryParse(result, out success) && success ? AdResult.ResultType.RELOAD : AdResult.ResultType.RELOAD_FAIL);
	}

	public void OnClickBanner(string result) {
		ReportResult(AdResult.ResultType.CLICK);
	}

	private void ReportResult(AdResult.ResultType type) {
		// Each report carries the network chosen for the banner. Until a banner exists, bannerId
		// holds the enum's default value.
		var results = new List<AdResult.Result>{ new AdResult.Result{ resultType = type, adNetworkId = bannerId } };
		StartCoroutine(connectorExecAdResult.Connect(results));
	}

	// 動画広告

	/// <summary>
	/// Draws a movie network by priority and starts loading it; nothing happens without one.
	/// </summary>
	public void ReadyMovie() {
		// Movie priorities are copied into a plain list so the banner's weighted draw can be
		// reused. Before initialization the list is empty and nothing is loaded.
		int index = ChoiceRandom(movieInfos.ConvertAll(info => info.priority));
		if(index < 0){
			return;
		}
		movie = movieInfos[index];
		// Parameters are passed as strings in the order the server sent them.
		MovieAdSdk.Initialize(AdConfig.Id2Code(movie.id), movie.parameter.ConvertAll(p => p.ToString()).ToArray());
	}

	public bool IsReadyMovie() {
		return movie != null && MovieAdSdk.IsReady(AdConfig.Id2Code(movie.id));
	}

	/// <summary>
	/// onFinish gets true only when the movie was watched to the end; the result is reported to the
	/// ad server.
	/// </summary>
	public void ShowMovie(Action<bool> onFinish) {
		if(movie == null){
			onFinish(false);
			return;
		}
		// The ID is copied so the completion callback reports the movie that was actually shown,
		// even if a later ReadyMovie replaces movie.
		var movieId = movie.id;
		MovieAdSdk.Show(AdConfig.Id2Code(movieId), (bool finished) => {
			var results = new List<AdResult.ResultMovie>{ new AdResult.ResultMovie{
				resultType = finished ? AdResult.ResultTypeMovie.FINISH : AdResult.ResultTypeMovie.SKIP, movieId = movieId } };
			StartCoroutine(connectorExecAdResultMovie.Connect(results));
			onFinish(finished);
		});
	}

	List<AdPlugin> plugins = new List<AdPlugin>();
	List<AdNetwork.Id> pluginIds = new List<AdNetwork.Id>();
	List<int> priorities = new List<int>();
	int reloadTime;

	AdPlugin banner;
	AdNetwork.Id bannerId;
	bool bannerRequested;
	AdPlugin.Position bannerPosition;

	List<ConnectorGetAdNetwork.MovieInfo> movieInfos = new List<ConnectorGetAdNetwork.MovieInfo>();
	ConnectorGetAdNetwork.MovieInfo movie;

	ConnectorExecAdResult connectorExecAdResult;
	ConnectorExecAdResultMovie connectorExecAdResultMovie;
}
}
