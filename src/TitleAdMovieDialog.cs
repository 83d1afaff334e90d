/*
 * Shows a dialog that offers a life reward for watching a video ad and runs the whole ad flow.
 * Update polls AdManager: once it is initialized, a single movie preparation is requested, and
 * once a movie is ready the dialog switches from its waiting layout to its view layout. Pressing
 * view hides the dialog, shows a connecting dialog and reports the start to the server; if
 * accepted, the movie plays and its result is reported and shown in a message dialog. Init must
 * run before Show, Hide, SetDepth or Update, since they all use the children it creates, and every
 * path ends by calling the onFinish callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zensatra.Ad;

public class TitleAdMovieDialog : MonoBehaviour {
	// ------------------------------> クラス定数

	/// <summary>ダイアログの横幅</summary>
	private const int DIALOG_WIDTH = 600;

	/// <summary>ダイアログの縦幅</summary>
	private const int DIALOG_HEIGHT = 450;

	private const string READY_LABEL_TEXT_FORMAT = "★ライフプレゼント★\n\n広告をみてライフを回復しよう！\n無料の動画広告を最後まで見ると\nライフを{0}個回復します。\n複数の動画広告が、連続で\n再生される場合があります。\n\n準備中です。少々お待ち下さい。";
	/// <summary>
	/// Used while no movie is ready. Both layouts share one parameter set, so only the text and the
	/// button layout differ between them.
	/// </summary>
	private static readonly Dictionary<CommonNGUILabel.ParamType, object> READY_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>(){
		{CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Top},
		{CommonNGUILabel.ParamType.POS, new Vector3(0f, 190f, 0f)},
		{CommonNGUILabel.ParamType.COLOR, Color.white},
		{CommonNGUILabel.ParamType.SIZE, 32},
		{CommonNGUILabel.ParamType.WIDTH, 580},
		{CommonNGUILabel.ParamType.HEIGHT, 320},
	};

	private const string VIEW_LABEL_TEXT_FORMAT = "★ライフプレゼント★\n\n広告をみてライフを回復しよう！\n無料の動画広告を最後まで見ると\nライフを{0}個回復します。\n複数の動画広告が、連続で\n再生される場合があります。";
	private static readonly Dictionary<CommonNGUILabel.ParamType, object> VIEW_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>(){
		{CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Top},
		{CommonNGUILabel.ParamType.POS, new Vector3(0f, 190f, 0f)},
		{CommonNGUILabel.ParamType.COLOR, Color.white},
		{CommonNGUILabel.ParamType.SIZE, 32},
		{CommonNGUILabel.ParamType.WIDTH, 580},
		{CommonNGUILabel.ParamType.HEIGHT, 320},
	};


	/// <summary>ボタンの大きさ</summary>
	private const float BUTTON_SCALE = 1f;

	/// <summary>ボタンの表示座標</summary>
	private static readonly Vector3 BUTTON_VIEW_POS = new Vector3(150f, -170f, 0f);
	/// <summary>
	/// With the view button shown, cancel sits on the left and view on the right; while waiting,
	/// cancel is centred alone.
	/// </summary>
	private static readonly Vector3 BUTTON_VIEW_CANCEL_POS = new Vector3(-150f, -170f, 0f);
	private static readonly Vector3 BUTTON_READY_CANCEL_POS = new Vector3(0f, -170f, 0f);



	private const string SHOW_MOVIEW_BAD_END = "動画の視聴が完了しなかったため\nライフを獲得できませんでした。";



	// ------------------------------> クラス変数
	private static bool readyMovieFlg = false;



	// ------------------------------> インスタンス変数
	private bool canFlg;

	private CommonNGUIDialog dialog;
	private CommonNGUILabel msgLabel;
	private CommonNGUIButton viewButton;
	private CommonNGUIButton cancelButton;
	private ConnectObject connector;
	private NGUIConnectDialog connectDialog;
	private CommonNGUIDialog msgDialog;
	private System.Action onFinish;



	// ------------------------------> MonoBehaviour実装

	void Update(){
		AdManager adManager = AdManager.instance;
		if(!readyMovieFlg){
			if(!adManager.isInitialized){
				return;
			}


			// Set before ReadyMovie so that the next frame moves on to polling IsReadyMovie
			// instead of requesting again.
			readyMovieFlg = true;
			adManager.ReadyMovie();
		}else {
			if(!canFlg){
				if(!adManager.IsReadyMovie()){
					return;
				}


				canFlg = true;


				// Switches a dialog that is already on screen to the view layout as soon as the
				// movie is ready.
				SetView();
			}
		}
	}



	// ------------------------------> インスタンスメソッド

	private void SetView(){
		if(canFlg){
			viewButton.gameObject.SetActive(true);
			viewButton.SetAlpha(1f);
			cancelButton.transform.localPosition = BUTTON_VIEW_CANCEL_POS;

			msgLabel.SetParam(VIEW_LABEL_PARAM);
			// The gift count from the server constants fills the {0} slot; a count of 3 gives a
			// line saying 3 lives are restored.
			msgLabel.SetParam(CommonNGUILabel.ParamType.TEXT, string.Format(VIEW_LABEL_TEXT_FORMAT, GlobalData.instance.serverConstantsData.adMovieGiftNum));

		}else {
			viewButton.gameObject.SetActive(false);
			cancelButton.transform.localPosition = BUTTON_READY_CANCEL_POS;

			msgLabel.SetParam(READY_LABEL_PARAM);
			msgLabel.SetParam(CommonNGUILabel.ParamType.TEXT, string.Format(READY_LABEL_TEXT_FORMAT, GlobalData.instance.serverConstantsData.adMovieGiftNum));
		}
	}



	/// <summary>準備前</summary>
	private IEnumerator StartViewAdMovie(){
		string errorMsg = string.Empty;

		// The dialog is fully hidden before the connecting dialog appears; that Show is not
		// awaited, so it animates while the request runs.
		yield return StartCoroutine(Hide());
		StartCoroutine(connectDialog.Show());

		connector.Init(ConnectObject.ConnectType.START_VIEW_AD_MOVIE);
		connector.Connect();

		while(!connector.isDone){
			yield return null;
		}



		// The "cannot view" case is checked before the generic failure, so a refusal from the
		// server or a false flag in the ad data gets its own message even when the response code
		// is SUCCESS.
		if(connector.responseCode == ConnectObject.ResponseCode.ERROR_CANT_AD_MOVIE
			|| !ServerAdMovieData.instance.canFlg){
			errorMsg = "現在、動画広告を\n視聴することが出来ません。";
		}else if(connector.responseCode != ConnectObject.ResponseCode.SUCCESS){
			errorMsg = "エラーが発生しました。";
		}



		// An empty errorMsg means the start request succeeded.
		if(!string.IsNullOrEmpty(errorMsg)){
			yield return StartCoroutine(connectDialog.Hide(0.5f));

			yield return StartCoroutine(msgDialog.ShowCoroutine(0.3f, errorMsg, () => {
				msgDialog.Hide(0.3f);
			}));

			while(msgDialog.showFlg){
				yield return null;
			}

			if(onFinish != null)				onFinish();
		}else {
			// On success the connecting dialog stays up while the movie plays and is hidden in
			// StartEndAdMovie; the callback's bool says whether the movie was watched to the end.
			AdManager.instance.ShowMovie((bool result) => {
				StartCoroutine(StartEndAdMovie(result));
			});
		}
	}



	private IEnumerator StartEndAdMovie(bool result){
		string errorMsg = string.Empty;

		// The end is reported to the server only for a finished movie; an unfinished one goes
		// straight to the no-reward message.
		if(result){
			connector.Init(ConnectObject.ConnectType.END_VIEW_AD_MOVIE);
			connector.Connect();

			while(!connector.isDone){
				yield return null;
			}



			if(connector.responseCode != ConnectObject.ResponseCode.SUCCESS){
				errorMsg = "エラーが発生しました。";
			}



			yield return StartCoroutine(connectDialog.Hide(0.5f));



			if(!string.IsNullOrEmpty(errorMsg)){
				yield return StartCoroutine(msgDialog.ShowCoroutine(0.3f, errorMsg, () => {
					msgDialog.Hide(0.3f);
				}));

				while(msgDialog.showFlg){
					yield return null;
				}
			}else {
				yield return StartCoroutine(msgDialog.ShowCoroutine(0.3f, "ライフを" + GlobalData.instance.serverConstantsData.adMovieGiftNum + "個付与しました。", () => {
					msgDialog.Hide(0.3f);
				}));

				while(msgDialog.showFlg){
					yield return null;
				}
			}
		}else {
			yield return StartCoroutine(connectDialog.Hide(0.5f));

			yield return StartCoroutine(msgDialog.ShowCoroutine(0.3f, SHOW_MOVIEW_BAD_END, () => {
				msgDialog.Hide(0.3f);
			}));

			while(msgDialog.showFlg){
				yield return null;
			}
		}


		// Reached on every branch, so the caller is told once the flow is over, whatever the
		// outcome.
		if(onFinish != null)			onFinish();
	}




	// ------------------------------> パブリックメソッド

	public void Init(System.Action onFinish){
		this.onFinish = onFinish;

		canFlg = false;

		// The main dialog is created first because the label and both buttons are added to it.
		dialog = CommonNGUIDialog.CreateObject(gameObject, true);
		dialog.Init(false);

		dialog.SetSize(DIALOG_WIDTH, DIALOG_HEIGHT, false);

		msgLabel = CommonNGUILabel.CreateObject(gameObject, true);
		dialog.AddLabel("msg", msgLabel);

		viewButton = CommonNGUIButton.CreateObject(gameObject, true);
		viewButton.SetLabel(CommonNGUIButton.ImageIndex.JIKKOU);
		viewButton.SetSeType(SoundManager.SeType.SELECT);
		viewButton.transform.localScale = Vector3.one * BUTTON_SCALE;
		viewButton.transform.localPosition = BUTTON_VIEW_POS;
		viewButton.SetClickAction(delegate() {
			// Clicks are turned off before the flow starts so a second tap cannot launch a second
			// run.
			SetHitEnable(false);
			StartCoroutine(StartViewAdMovie());
		});
		dialog.AddButton("view", viewButton);

		cancelButton = CommonNGUIButton.CreateObject(gameObject, true);
		cancelButton.SetLabel(CommonNGUIButton.ImageIndex.CANCEL);
		cancelButton.SetSeType(SoundManager.SeType.CANCEL);
		cancelButton.transform.localScale = Vector3.one * BUTTON_SCALE;
		cancelButton.transform.localPosition = BUTTON_VIEW_CANCEL_POS;
		// Cancel calls the caller's callback directly, with no hide animation of its own.
		cancelButton.SetClickAction(onFinish);
		dialog.AddButton("cancel", cancelButton);

		msgDialog = CommonNGUIDialog.CreateObject(gameObject, false);
		msgDialog.Init(true);

		connector = ConnectObject.CreateObject();
		connectDialog = NGUIConnectDialog.CreateObject(gameObject);
		connectDialog.Init();
		connectDialog.gameObject.SetActive(false);

		// SetDepth needs the main, message and connecting dialogs, so it runs only after all three
		// exist.
		SetView();
		SetDepth();
		gameObject.SetActive(false);

	}



	public int SetDepth(int depth = 0){
		// Each call takes the depth returned by the previous one, which layers the main, message
		// and connecting dialogs in that order.
		depth = dialog.SetDepth(depth);
		depth = msgDialog.SetDepth(depth);
		depth = connectDialog.SetDepth(depth);
		return depth;
	}



	/// <summary>
	/// The layout is rebuilt on every Show so that it reflects the current value of canFlg.
	/// </summary>
	public IEnumerator Show(float time = 0.3f){
		if(!gameObject.activeSelf)
			gameObject.SetActive(true);

		SetHitEnable(false);
		SetView();
		dialog.Show(time);
		// Clicks stay off through the animation plus a 0.1 s margin, e.g. 0.4 s for the default
		// 0.3 s.
		yield return new WaitForSeconds(time + 0.1f);
		SetHitEnable(true);
	}

	/// <summary>
	/// Only fades the dialog and blocks clicks; the GameObject stays active.
	/// </summary>
	public IEnumerator Hide(float time = 0.3f){
		SetHitEnable(false);
		dialog.Hide(time);
		yield return new WaitForSeconds(time + 0.1f);
	}

	public void SetHitEnable(bool enabled){
		dialog.SetClickActionEnableAll(enabled);
	}





	// ------------------------------> クラスメソッド

	public static TitleAdMovieDialog CreateObject(GameObject parentObj){
		GameObject newObj = new GameObject("TitleAdMovieDialog");
		// The default local transform is saved before parenting and restored afterwards, so the
		// new object sits at the parent's origin with unit scale instead of keeping its world
		// values.
		Vector3 pos = newObj.transform.localPosition;
		Quaternion rot = newObj.transform.localRotation;
		Vector3 scl = newObj.transform.localScale;
		newObj.transform.parent = parentObj.transform;
		newObj.transform.localPosition = pos;
		newObj.transform.localRotation = rot;
		newObj.transform.localScale = scl;
		// The parent's layer is copied so the same camera renders the dialog.
		newObj.layer = parentObj.layer;
		return newObj.AddComponent<TitleAdMovieDialog>();
	}
}
