/*
 * Builds a life-purchase dialog. It picks the server shop entries whose product codes are listed
 * for display, sorts them by price, and stacks one row per entry between a title label and a back
 * button. Init must run first, because it creates the dialog, label, button and rows that every
 * other method uses. Show and Hide are coroutines that fade all parts together and block clicks
 * while the fade runs. A buy press in a row hands that row's product code to the caller's buy
 * action.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class NGUIShopDialog : MonoBehaviour {

	private const int DIALOG_WIDTH = 600;
	private const int TOP_MARGIN = 30;
	private const int CONTAINER_MARGIN = 40;
	private const int BOT_MARGIN = 30;

	private const float BACK_BUTTON_SCALE = 0.8f;

	/// <summary>
	/// Init reads only the list under key 1; a server entry whose product code is not in that list
	/// gets no row.
	/// </summary>
	public static readonly Dictionary<int, List<string>> VIEW_PRODUCT_CODE = new Dictionary<int, List<string>>() {
		{1,new List<string>(){ "jp.zensatra.hfvs.life03","jp.zensatra.hfvs.life15","jp.zensatra.hfvs.life30"}},
		{2,new List<string>(){ "jp.zensatra.hfvs.life03","jp.zensatra.hfvs.life15","jp.zensatra.hfvs.life30"}}
	};

	//タイトルラベル設定
	private static readonly Dictionary<CommonNGUILabel.ParamType,object> TITILE_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>(){
		{ CommonNGUILabel.ParamType.PIVOT,UIWidget.Pivot.Top },
		{ CommonNGUILabel.ParamType.COLOR, Color.white },
		{ CommonNGUILabel.ParamType.SIZE, CONTAINER_MARGIN },
		{ CommonNGUILabel.ParamType.WIDTH, 500 },
		{ CommonNGUILabel.ParamType.HEIGHT, 45 },
		{ CommonNGUILabel.ParamType.TEXT, "ライフの購入" }
	};

	/// <summary>
	/// Rows keyed by product code and filled once by Init. Layout, depth, fading and click
	/// switching all walk its values, so every row takes part in each of them.
	/// </summary>
	private Dictionary<string,ShopViewContainer> dicShopViewContainers = new Dictionary<string, ShopViewContainer>();

	private CommonNGUIDialog dialog = null;
	private CommonNGUILabel titleLabel = null;
	private CommonNGUIButton backButton = null;

	/// <summary>
	/// Sizes the dialog to fit its content and places the parts top-down from the top edge. With
	/// three rows the height is 30 + 30 + 45 + 3 × (70 + 40) + 40 + 68 = 543, where 68 is 84 × 0.8
	/// rounded up. The title then sits at y = 271 - 30 = 241, the rows at 121, 11 and -99, and the
	/// back button at -214.
	/// </summary>
	void SetAdjust(){
		//ダイアログのサイズ変更設定
		int dialogHeight = TOP_MARGIN + BOT_MARGIN + (int)TITILE_LABEL_PARAM[CommonNGUILabel.ParamType.HEIGHT]
			+ dicShopViewContainers.Count * (ShopViewContainer.CONTAINER_HEIGHT + CONTAINER_MARGIN)
				+ CONTAINER_MARGIN + Mathf.CeilToInt(84f * BACK_BUTTON_SCALE);
		dialog.SetSize(DIALOG_WIDTH, dialogHeight, false);

		Vector3 calcPosition = Vector3.zero;
		// Integer division drops the half on an odd height, so a height of 543 gives 271 rather
		// than 271.5.
		calcPosition.y = dialogHeight / 2 - TOP_MARGIN;

		//---------------------
		//<--タイトルラベル場所調整-->
		//---------------------
		titleLabel.SetParam(CommonNGUILabel.ParamType.POS,calcPosition);

		// The title's pivot is its top, so stepping down by its height plus one margin reaches the
		// top edge of the first row.
		calcPosition.y -= ((int)(TITILE_LABEL_PARAM[CommonNGUILabel.ParamType.HEIGHT]) + CONTAINER_MARGIN);

		//---------------------
		//<--初期コンテナ場所調整-->
		//---------------------
		foreach (ShopViewContainer shopViewContainer in dicShopViewContainers.Values) {
			//次に設置するPos更新
			calcPosition.y = calcPosition.y - (ShopViewContainer.CONTAINER_HEIGHT / 2f);
			// Rows are placed by their centre, so y moves down half a row before placing and
			// another half plus a margin after. This puts row centres 110 apart.
			shopViewContainer.rootGo.transform.localPosition = calcPosition;
			calcPosition.y -= (ShopViewContainer.CONTAINER_HEIGHT / 2f + CONTAINER_MARGIN);
		}

		//---------------------
		//<--戻るボタン場所調整-->
		//---------------------

		calcPosition.y -= (CONTAINER_MARGIN);

		// Together with the margin already stepped after the last row, this leaves two margins
		// above the back button, matching the single extra CONTAINER_MARGIN term in the height
		// formula.
		this.backButton.transform.localPosition = calcPosition;
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	public void Init(Action<string> onBuyAction,Action onBack,float dialogMaxAlpha = 0.8f)
	{
		//ServerShopDataに入っている、ライフの購入画面で表示するデータのみのListを作る
		List<ServerShopData> serverShopDataListInThisDialog = new List<ServerShopData>();
		// Keeps only the entries whose product code is in the key-1 display list; all other global
		// shop data is ignored by this dialog.
		foreach (ServerShopData itemShopData in GlobalData.instance.dicServerShopData.Values) {
			if (!VIEW_PRODUCT_CODE[1].Contains(itemShopData.productCode)) {
				continue;
			}
			serverShopDataListInThisDialog.Add(itemShopData);
		}
		//----------------------
		//<--ダイアログ生成-->
		//----------------------
		dialog = CommonNGUIDialog.CreateObject(this.gameObject,true);
		dialog.Init(false,dialogMaxAlpha);
		//タイトルラベルの生成設定
		titleLabel = CommonNGUILabel.CreateObject(this.gameObject);
		titleLabel.SetParam(TITILE_LABEL_PARAM);
		dialog.AddLabel("title",titleLabel);
		//戻るボタン生成設定
		backButton = CommonNGUIButton.CreateObject(this.gameObject);
		backButton.SetLabel(CommonNGUIButton.ImageIndex.CANCEL);
		backButton.SetSeType(SoundManager.SeType.CANCEL);
		backButton.transform.localScale = Vector3.one * BACK_BUTTON_SCALE;
		backButton.SetClickAction(onBack);
		dialog.AddButton("back",backButton);

		// Rows are built in ascending price order; List.Sort is not stable, so entries with equal
		// prices have no fixed order.
		serverShopDataListInThisDialog.Sort( 
			(ServerShopData a,ServerShopData b) => {
				return a.price - b.price;
			}
			);
		
		// The UI atlas is loaded once here and passed to every row, so the row constructor skips
		// its own load.
		var atlas = HanafudaUtil.LoadResourceAtlas("UI");
		//上記の表示するデータを使用してShopViewContainerを生成していく
		foreach (ServerShopData itemShopData in serverShopDataListInThisDialog) {
			ShopViewContainer shopViewContainer = new ShopViewContainer(dialog.gameObject,itemShopData,(string productCode)=>{
					onBuyAction(productCode);
				},atlas);
			// Dictionary.Add throws if two shown entries share a product code.
			dicShopViewContainers.Add(itemShopData.productCode,shopViewContainer);
		}
			
		// Layout and layering run only after the loop, because they need every row to exist.
		SetAdjust();
		SetDepth();
		// The rows were parented to the dialog's object, so deactivating it hides them as well.
		dialog.gameObject.SetActive(false);
	}

	/// <summary>
	/// Threads one running depth through the dialog and then through each row, each part returning
	/// the next free value. The final value is returned so a caller can layer more widgets above.
	/// </summary>
	public int SetDepth(int depth = 0){
		//ダイアログの基準デプス値を格納
		depth = dialog.SetDepth(depth);
		foreach (ShopViewContainer shopViewContainer in dicShopViewContainers.Values) {
			depth = shopViewContainer.SetDepth(depth);
		}

		return depth;
	}

	/// <summary>
	/// Must be run as a coroutine. Clicks stay off for the fade time plus 0.1 seconds, so no press
	/// is taken mid-fade.
	/// </summary>
	public IEnumerator Show(float time  = 0.3f){
		SetHitEnable(false);
		dialog.Show(time);
		foreach (ShopViewContainer shopViewContainer in dicShopViewContainers.Values) {
			shopViewContainer.Show(time);
		}
		yield return new WaitForSeconds(time + 0.1f);
		SetHitEnable(true);
	}

	/// <summary>
	/// Clicks are turned off and not turned back on, so after Hide the buttons stay inert until
	/// Show or SetHitEnable(true) runs.
	/// </summary>
	public  IEnumerator Hide(float time  = 0.3f){
		SetHitEnable(false);
		dialog.Hide(time);
		foreach (ShopViewContainer shopViewContainer in dicShopViewContainers.Values) {
			shopViewContainer.Hide(time);
		}
		yield return new WaitForSeconds(time + 0.1f);
	}

	public void SetHitEnable(bool enabled){
		backButton.SetClickActionEnable(enabled);
		foreach (ShopViewContainer shopViewContainer in dicShopViewContainers.Values) {
			shopViewContainer.SetHitEnable(enabled);
		}
	}

	/// <summary>
	/// NGUIShopDialogのオブジェクトを生成する
	/// </summary>
	/// <returns>The object.</returns>
	/// <param name="parentObj">Parent object.</param>
	public static NGUIShopDialog CreateObject(GameObject parentObj,bool activeFlg = true)
	{
		// Makes an empty object under parentObj that carries this component; Init still has to be
		// called before any other method.
		var resourceObj = new GameObject("NGUIShopDialog");

		var script = resourceObj.AddComponent<NGUIShopDialog>();

		//---------------------
		//<--transform保持-->
		//---------------------
		Vector3 pos = resourceObj.transform.localPosition;
		Quaternion rotate = resourceObj.transform.localRotation;
		Vector3 scale = resourceObj.transform.localScale;

		//---------------------
		//<--親ヒエラルキーに設置-->
		//---------------------
		resourceObj.transform.parent = parentObj.transform;
		// Assigning transform.parent keeps the world transform, so the saved local position,
		// rotation and scale are written back to sit relative to the parent instead.
		resourceObj.transform.localPosition = pos;
		resourceObj.transform.localRotation = rotate;
		resourceObj.transform.localScale = scale;
		resourceObj.SetActive(activeFlg);

		return script;
	}

	/// <summary>
	/// One row of the list: life icon, amount number and label, price number and label, and a buy
	/// button. All of them are children of one root object, which the dialog moves as a whole.
	/// </summary>
	private class ShopViewContainer{

		public const int CONTAINER_HEIGHT = 70;

		private const float ICON_SCALE = 1f;
		private const float NUM_SP_SCALE = 0.8f;
		private const float PRICE_SP_SCALE = 0.8f;
		private const float BUY_BUTTON_SCALE = 0.8f;

		private static readonly Vector3 ICON_POS = new Vector3(-240f,0f,0f);
		private static readonly Vector3 NUM_SP_POS = new Vector3(-120f,2f,0f);
		private static readonly Dictionary<CommonNGUILabel.ParamType,object> NUM_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>(){
			{ CommonNGUILabel.ParamType.PIVOT,UIWidget.Pivot.Left },
			{ CommonNGUILabel.ParamType.POS,new Vector3(-120f,-4f,0f) },
			{ CommonNGUILabel.ParamType.SIZE,32 },
			{ CommonNGUILabel.ParamType.COLOR,Color.white },
			{ CommonNGUILabel.ParamType.WIDTH,CONTAINER_HEIGHT },
			{ CommonNGUILabel.ParamType.HEIGHT,35 },
			{ CommonNGUILabel.ParamType.TEXT,"個" }
		};
		private static readonly Vector3 PRICE_SP_POS = new Vector3(40f,2f,0f);
		private static readonly Dictionary<CommonNGUILabel.ParamType,object> PRICE_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>(){
			{ CommonNGUILabel.ParamType.PIVOT,UIWidget.Pivot.Left },
			{ CommonNGUILabel.ParamType.POS,new Vector3(40f,-4f,0f) },
			{ CommonNGUILabel.ParamType.SIZE,32 },
			{ CommonNGUILabel.ParamType.COLOR,Color.white },
			{ CommonNGUILabel.ParamType.WIDTH,CONTAINER_HEIGHT },
			{ CommonNGUILabel.ParamType.HEIGHT,35 },
			{ CommonNGUILabel.ParamType.TEXT,"円" }
		};
		private static readonly Vector3 BUY_BUTTON_POS = new Vector3(200f,0f,0f);

		public ServerShopData shopData{ get; private set; }
		public GameObject rootGo {get; private set;}
		public CommonNGUISprite iconSp {get; private set;}
		public CommonNGUINumberSprite numSp {get; private set;}
		public CommonNGUILabel numLabel {get; private set;}
		public CommonNGUINumberSprite priceSp {get; private set;}
		public CommonNGUILabel priceLabel {get; private set;}
		public CommonNGUIButton buyButton {get; private set;}

		private Action<string> onBuyAction = null;

		/// <summary>
		/// ShopViewContainerクラスのコンストラクタ
		/// </summary>
		/// <param name="parent">Parent.</param>
		public ShopViewContainer(GameObject parent,ServerShopData shopData,Action<string> onBuyAction,UIAtlas atlas = null){

			// Builds the row's widgets under a fresh root at the parent's origin; SetAdjust later
			// moves only that root. If no atlas is passed, the constructor loads one itself.
			this.shopData = shopData;
			this.onBuyAction = onBuyAction;

			//----------------------
			//<--ルートオブジェクト生成-->
			//----------------------
			this.rootGo = new GameObject("ShopViewData");
			this.rootGo.transform.SetParent(parent.transform);
			this.rootGo.transform.localEulerAngles = Vector3.zero;
			this.rootGo.transform.localScale       = Vector3.one;
			this.rootGo.transform.localPosition    = Vector3.zero;

			if (atlas == null) {
				atlas = HanafudaUtil.LoadResourceAtlas("UI");
			}

			//----------------------
			//<--子コンポーネント生成-->
			//----------------------
			iconSp = CommonNGUISprite.CreateObject(this.rootGo);
			iconSp.Init(atlas,"life_on");
			iconSp.transform.localScale = Vector3.one * ICON_SCALE;
			iconSp.transform.localPosition = ICON_POS;

			numSp = CommonNGUINumberSprite.CreateObject(this.rootGo);
			numSp.Init(shopData.num,UIWidget.Pivot.Right,atlas);
			numSp.transform.localScale = Vector3.one * NUM_SP_SCALE;
			numSp.transform.localPosition = NUM_SP_POS;

			numLabel = CommonNGUILabel.CreateObject(this.rootGo);
			numLabel.SetParam(NUM_LABEL_PARAM);

			priceSp = CommonNGUINumberSprite.CreateObject(this.rootGo);
			priceSp.Init(shopData.price,UIWidget.Pivot.Right,atlas);
			priceSp.transform.localScale = Vector3.one * PRICE_SP_SCALE;
			priceSp.transform.localPosition = PRICE_SP_POS;

			priceLabel = CommonNGUILabel.CreateObject(this.rootGo);
			priceLabel.SetParam(PRICE_LABEL_PARAM);

			buyButton = CommonNGUIButton.CreateObject(this.rootGo);
			buyButton.SetLabel(CommonNGUIButton.ImageIndex.KOUNYU);
			buyButton.SetSeType(SoundManager.SeType.SELECT);
			buyButton.transform.localScale = Vector3.one * BUY_BUTTON_SCALE;
			buyButton.transform.localPosition = BUY_BUTTON_POS;
			buyButton.SetBgSize(200, 84, false);
			buyButton.SetClickAction(() => { this.OnClick(); });

			this.SetDepth();
		}

		/// <summary>
		/// Hands out depths in drawing order: the icon first, then one value each for the two
		/// labels, then the number sprites and the button, each returning its next free depth.
		/// </summary>
		public int SetDepth(int depth = 0){
			//----------------------
			//<--Depth設定-->;
			//----------------------
			depth = iconSp.SetDepth(depth);
			numLabel.SetParam(CommonNGUILabel.ParamType.DEPTH,depth++);
			priceLabel.SetParam(CommonNGUILabel.ParamType.DEPTH,depth++);
			depth = numSp.SetDepth(depth);
			depth = priceSp.SetDepth(depth);
			depth = buyButton.SetDepth(depth);
			return depth;
		}


		/// <summary>
		/// Every part is set fully transparent before fading to opaque, so a fade-in always starts
		/// from invisible, even if the row was left visible.
		/// </summary>
		public void Show(float time){
			iconSp.SetColor(Constants.COLOR_CLEAR);
			numSp.SetColor(Constants.COLOR_CLEAR);
			numLabel.SetAlpha(0f);
			priceSp.SetColor(Constants.COLOR_CLEAR);
			priceLabel.SetAlpha(0f);
			buyButton.SetColor(Constants.COLOR_CLEAR);
			iconSp.Fade(1f,time);
			numSp.Fade(1f,time);
			numLabel.Fade(1f,time);
			priceSp.Fade(1f,time);
			priceLabel.Fade(1f,time);
			buyButton.Fade(1f,time);
		}

		public void Hide(float time){
			iconSp.Fade(0f,time);
			numSp.Fade(0f,time);
			numLabel.Fade(0f,time);
			priceSp.Fade(0f,time);
			priceLabel.Fade(0f,time);
			buyButton.Fade(0f,time);
		}

		public void SetHitEnable(bool enabled){
			buyButton.SetClickActionEnable(enabled);
		}

		/// <summary>
		/// Sends this row's product code to the stored buy action, and does nothing when none was
		/// given.
		/// </summary>
		private void OnClick(){
			if (this.onBuyAction != null) {
				this.onBuyAction(this.shopData.productCode);
			}
		}
	}
}
