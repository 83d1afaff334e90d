/*
 * Shows a banner ad inside bannerRectT. LoadAd downloads an AssetBundle in a coroutine, creates
 * its first asset as a child of bannerRectT, scales it to the shorter screen side and reports the
 * outcome through a callback. SetVisible and the loader share the visible flag, so a banner that
 * finishes loading after SetVisible(false) stays hidden. SetBannerSize reads the pivot and
 * vertical offset that SetPosition leaves behind. A click notifies a parent AdManager and then
 * opens the stored click URL.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;


namespace Zensatra.Ad{

public class AdView : MonoBehaviour
{
	public RectTransform bannerRectT;
	public Button bannerButton;
	public GameObject eventSystem;	// ACE でイベント必須なので

	private Image bannerImage;
	/// <summary>
	/// Set only after a load succeeds and cleared when a load starts, so a failed load lets the
	/// next LoadAd with the same URL retry.
	/// </summary>
	private string bannerUrlLast;
	private string clickUrl;
	private bool visible;
	/// <summary>
	/// Holds the negated status bar height for top positions and zero otherwise; SetBannerSize uses
	/// it as the banner's local y.
	/// </summary>
	private float offsetY = 0.0f;	// 上部余白
	/// <summary>
	/// While this is true, LoadAd drops the call entirely, including its click URL and callback.
	/// </summary>
	private bool loadingAd = false;

	void Start()
	{
		// The bundled EventSystem is activated only when the scene has none, so the button can
		// receive clicks without a second one.
		if( EventSystem.current == null ){
			eventSystem.SetActive( true );
		}
	}

	public void OnClickBanner()
	{
		var manager = GetComponentInParent<AdManager>();
		if( manager != null ){
			manager.OnClickBanner( string.Empty );
		}

		// Invoked by name 0.1 seconds after the manager is notified, so renaming OpenURL would
		// silently stop the link opening.
		Invoke( "OpenURL", 0.1f );
	}

	private void OpenURL() {
		if( !string.IsNullOrEmpty( clickUrl ) ){
			if( Debug.isDebugBuild ){
				Debug.Log( "OpenURL(" + clickUrl + ")" );
			}
			Application.OpenURL( clickUrl );
		}
	}

	// アンカー値を設定する
	public void SetPosition( AdPlugin.Position position, float statusBarHeight = 0.0f )
	{
		// The first switch picks the vertical edge and the second the horizontal one; TopRight,
		// for example, gives anchors and pivot of (1, 1), pinning the banner's top-right corner to
		// the parent's top-right corner.
		float anchorMinX, anchorMaxX, anchorY, pivotX, pivotY;
		
		switch( position )
		{
		case AdPlugin.Position.Top:
		case AdPlugin.Position.TopLeft:
		case AdPlugin.Position.TopRight:
			anchorY = 1.0f;
			pivotY = 1.0f;
			break;
		case AdPlugin.Position.Bottom:
		case AdPlugin.Position.BottomLeft:
		case AdPlugin.Position.BottomRight:
			anchorY = 0.0f;
			pivotY = 0.0f;
			break;

		default:
			throw new Exception( "unsupported position=" + position );
		}

		switch( position ){
		case AdPlugin.Position.TopLeft:
		case AdPlugin.Position.BottomLeft:
			anchorMinX = 0.0f;
			anchorMaxX = 0.0f;
			pivotX = 0.0f;
			break;
		case AdPlugin.Position.Top:
		case AdPlugin.Position.Bottom:
			anchorMinX = 0.5f;
			anchorMaxX = 0.5f;
			pivotX = 0.5f;
			break;
		case AdPlugin.Position.TopRight:
		case AdPlugin.Position.BottomRight:
			anchorMinX = 1.0f;
			anchorMaxX = 1.0f;
			pivotX = 1.0f;
			break;

		default:
			throw new Exception( "unsupported position=" + position );
		}

		// アンカー値を設定
		bannerRectT.anchorMin = new Vector2( anchorMinX, anchorY );
		bannerRectT.anchorMax = new Vector2( anchorMaxX, anchorY );
		bannerRectT.pivot = new Vector2( pivotX, pivotY );

		// 上部余白を計算(for iPhone X)
		offsetY = 0.0f;
		// Only top positions are offset: with statusBarHeight 44, offsetY becomes -44, moving the
		// banner down below the bar.
		switch( position ){
		case AdPlugin.Position.Top:
		case AdPlugin.Position.TopLeft:
		case AdPlugin.Position.TopRight:
		case AdPlugin.Position.Bottom:
		case AdPlugin.Position.BottomLeft:
		case AdPlugin.Position.BottomRight:
			if( position == AdPlugin.Position.Top || position == AdPlugin.Position.TopLeft
				  || position == AdPlugin.Position.TopRight )
			{
				offsetY = -statusBarHeight;
			}
			break;
		}
	}

	public void SetVisible( bool visible ){
		this.visible = visible;
		
		UpdateVisible();
	}

	private void UpdateVisible() {
		// Before any load finishes, only the flag is stored; CreateBannerImage applies it later.
		if( bannerImage != null ){
			bannerImage.gameObject.SetActive( visible );
		}
		// 読み込み中にクリックするとNullException発生するので対策
		bannerButton.interactable = ( visible && bannerImage != null );
	}

	// AssetBundle から広告生成
	// AssetBundle は通常viewのやつ
	public void LoadAd( string bannerUrl, string clickUrl, Action<bool> onFinish )
	{
		if( loadingAd ){
			return;
		}

		this.clickUrl = clickUrl;

		// When the same URL is already shown, only the click URL changes and onFinish is not
		// called.
		if( bannerImage != null && bannerUrlLast == bannerUrl ){
			return;
		}

		StartCoroutine( LoadAd( bannerUrl, onFinish ) );
	}

	private IEnumerator LoadAd( string bannerUrl, Action<bool> onFinish )
	{
		loadingAd = true;
		// Cleared first so an interrupted or failed load never matches the same-URL shortcut in
		// LoadAd.
		bannerUrlLast = string.Empty;

		// すでにGameObjectがあれば削除しておく
		if( bannerImage != null ){
			Destroy( bannerImage.gameObject );
			bannerImage = null;
		}

		// bannerImage is set only by CreateBannerImage, so a null value here covers network
		// errors, empty bundles and non-GameObject assets.
		yield return StartCoroutine( LoadBannerImage( bannerUrl ) );

		bool result;
		if( bannerImage == null ){
			result = false;
		}else{
			SetBannerSize();
			UpdateVisible();

			bannerUrlLast = bannerUrl;

			result = true;
		}

		if( onFinish != null ){
			// Runs on success and failure before loadingAd is reset, so a LoadAd call made from
			// inside the callback is ignored.
			onFinish( result );
		}

		loadingAd = false;
	}
	
	private IEnumerator LoadBannerImage( string bannerUrl )
	{
		using( WWW www = new WWW(bannerUrl ) ){
			yield return www;
			if( !string.IsNullOrEmpty( www.error ) ){
				Debug.Log( www.error );
			}else{
				AssetBundle assetBundle = www.assetBundle;
				if( assetBundle != null ){
					CreateBannerImage( assetBundle );
					// AssetBundleのメモリ解放.
					// CreateBannerImage()で生成したPrefabが読み込んだAssetBundleを参照しているため、falseで行う.
					assetBundle.Unload( false );
				}

				yield return null;
			}
		}
	}

	// Prefab生成
	private void CreateBannerImage( AssetBundle assetBundle )
	{
		// Only the first asset is instantiated; if it is not a GameObject, the cast yields null
		// and nothing is parented.
		var objs = assetBundle.LoadAllAssets();
		if( objs == null || objs.Length == 0 ){
			return;
		}
		UnityEngine.GameObject obj = UnityEngine.Object.Instantiate( objs[ 0 ] ) as GameObject;
		if( obj != null ) {
			Transform trans = obj.transform;
			trans.SetParent( bannerRectT, false );
			
			bannerImage = obj.GetComponent<Image>();
			// Applies the current flag so that a banner hidden during loading does not appear.
			obj.SetActive( visible );
		}
	}

	// サイズを設定する
	// ピクセルが中途半端なので微調整
	private void SetBannerSize()
	{
		if( bannerImage == null ){
			return;
		}

		bannerImage.SetNativeSize();
		var rect = bannerImage.rectTransform;

		var imageSize = rect.sizeDelta;
		// A zero size keeps the native size and avoids dividing by zero below.
		if( Mathf.Approximately( imageSize.x, 0.0f ) || Mathf.Approximately( imageSize.y, 0.0f ) ){
			return;
		}

		var min = Mathf.Min( Screen.width, Screen.height );
		// Matches the width to the shorter screen side: a 320-wide image on a 1080x1920 screen
		// gets a ratio of 3.375 and becomes 1080 wide, with its height scaled by the same factor.
		var ratio = min / imageSize.x;
		var adjust = Mathf.Approximately( ratio, 1.0f );
		// At ratio 1 the pivot and position are left untouched as well.
		if( adjust ){
			return;
		}

		rect.sizeDelta = imageSize * ratio;
		rect.pivot = bannerRectT.pivot;
		rect.localPosition = new Vector3( 0.0f, this.offsetY, 0.0f );
	}

	/// <summary>
	/// Loads a bundle directly, bypassing loadingAd, the same-URL check and any callback, then
	/// forces the banner visible.
	/// </summary>
	public IEnumerator TestAd( string assetBundlePath )
	{
		if( bannerImage != null ){
			Destroy( bannerImage.gameObject );
			bannerImage = null;
		}

		AssetBundle assetBundle = null;
		using( var www = new WWW( assetBundlePath ) ){
			yield return www;

			if( www.error != null ){
				Debug.Log(www.error);
			}else{
				assetBundle = www.assetBundle;
			}
		}

		if( assetBundle != null ){
			CreateBannerImage( assetBundle );
			assetBundle.Unload( false );
			
			yield return null;
		}

		if( bannerImage != null ){
			SetBannerSize();
			SetVisible( true );
		}
	}
}

}
