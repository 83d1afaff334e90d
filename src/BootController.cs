/*
 * Runs the app's startup sequence as a state machine in which each state starts one coroutine, and
 * that coroutine picks the next state by calling ChangeState. The normal path is boot request,
 * user creation if needed, pending purchases, gifts, inherit code, friend list, an optional return
 * to the last Photon room, then news and notices, and finally the Title or Game scene. Server
 * replies pass through CheckConnectResponseError, which can divert any step to user creation or to
 * an error screen. All requests share one ConnectObject, so each step reads whatever response the
 * most recent request left on it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class BootController : MonoBehaviour {

	[SerializeField] public UIPanel uiPanel;
	/// <summary>
	/// Current state; ChangeState writes it before StartState reads it, so StartState dispatches on
	/// the new value.
	/// </summary>
	private State state = State.INIT;
	private List<State> nextStateList = new List<State>();
	/// <summary>
	/// Result of StartJoinPhotonLobby: true only when a room named like the saved last room appears
	/// in the lobby's room list.
	/// </summary>
	private bool joinRoom;
	/// <summary>
	/// Set when the boot request finds no stored user id ("-1"), so END_BOOT shows the inherit code
	/// dialog once before leaving; StartViewInheritDialog clears it.
	/// </summary>
	private bool initUserFlg;

	// コンポーネント
	private NGUIConnectDialog connectDialog;
	private ConnectObject connector;
	private CommonNGUIDialog messageDialog;
	private CommonNGUIButton supportButton;
	private BootInfomationDialog infoDialog;
	private NGUIInheritCodeDialog inheritCodeDialog;
	private CommonNGUILabel debugUserIdLabel;
	private CommonNGUILabel debugStateLabel;

	private enum State {
		INIT,
		CONNECT_BOOT,
		CHECK_IN_ROOM,
		JOIN_LAST_ROOM,
		CONNECT_CREATE_USER,
		CONNECT_CHECK_PURCHASE,
		CONNECT_VIEW_GIFT,
		CONEECT_GET_INHERIT_CODE,
		CONNECT_GET_FRIEND,
		VIEW_INFOMATION,
		CONNECT_LEAVE_ROOM,
		VIEW_INHERIT_CODE,
		CONNECT_ERROR_VERSION_UP,
		CONNECT_ERROR_MAINTENANCE,
		CONNECT_ERROR_BAN,
		CONNECT_ERROR_COMMON,
		END_BOOT,
		TO_GAME,
	}

	// Use this for initialization
	void Awake () {
		// Setting -1 lets the platform use its default frame rate.
		Application.targetFrameRate = -1;
		// StartCoroutine runs StartInit synchronously up to its first yield, so the debug labels
		// exist before the first Update reads them.
		ChangeState( State.INIT );
	}
	
	// Update is called once per frame
	void Update () {
		// The labels are created only in debug builds by StartInit, so this guard must match that
		// one.
		if( Debug.isDebugBuild ){
			this.debugUserIdLabel.SetParam( CommonNGUILabel.ParamType.TEXT, "Ver" + NativeUtilLib.BundleVersion + " "
													+ "リリース環境" + " "
													+ "UserId:" + UserData.instance.userInfo.userId );
			this.debugStateLabel.SetParam( CommonNGUILabel.ParamType.TEXT, "State:" + this.state );
		}
	}

	/// <summary>
	/// Changing state never stops the previous coroutine, so each coroutine must call ChangeState
	/// as its last step and never run on after it.
	/// </summary>
	private void ChangeState( State nextState ){
		if (Debug.isDebugBuild) {
			Debug.Log( "Boot ChangeState nextState:" + nextState );
		}
		EndState( nextState );
		State currentState = this.state;
		this.state = nextState;
		StartState( currentState );
	}
	private void EndState( State nextState ){
	}
	private void StartState( State prevState ){
		switch( this.state ){
		case State.INIT:
			StartCoroutine( StartInit() );
			break;
		case State.CONNECT_BOOT:
			StartCoroutine( StartConnectBoot() );
			break;
		case State.CHECK_IN_ROOM:
			StartCoroutine( StartCheckInRoom() );
			break;
		case State.JOIN_LAST_ROOM:
			StartCoroutine( StartJoinLastRoom() );
			break;
		case State.CONNECT_CREATE_USER:
			StartCoroutine( StartConnectCreateUser() );
			break;
		case State.CONNECT_CHECK_PURCHASE:
			StartCoroutine( StartConnectCheckPurchase() );
			break;
		case State.CONNECT_VIEW_GIFT:
			StartCoroutine( StartConnectViewGift() );
			break;
		case State.CONEECT_GET_INHERIT_CODE:
			StartCoroutine( StartConnectGetInheritCode() );
			break;
		case State.CONNECT_GET_FRIEND:
			StartCoroutine( StartConnectGetFriendData() );
			break;
		case State.VIEW_INFOMATION:
			StartCoroutine( StartShowViewInfoMessage() );
			break;
		case State.CONNECT_LEAVE_ROOM:
			StartCoroutine( StartConnectLeaveRoom() );
			break;
		case State.VIEW_INHERIT_CODE:
			StartCoroutine( StartViewInheritDialog() );
			break;
		case State.CONNECT_ERROR_VERSION_UP:
			// The three error states below each open a dialog at depth 100 and set no next state,
			// so startup stops there.
			var updateDialog = CommonNGUIUpdateDialog.CreateObject( this.uiPanel.gameObject );
			updateDialog.Init();
			updateDialog.SetDepth( 100 );
			StartCoroutine( updateDialog.Show( 0.3f ) );
			break;
		case State.CONNECT_ERROR_MAINTENANCE:
			var maintenanceDialog = CommonNGUIMaintenanceDialog.CreateObject( this.uiPanel.gameObject );
			maintenanceDialog.Init( MaintenanceData.instance.type );
			maintenanceDialog.SetDepth( 100 );
			StartCoroutine( maintenanceDialog.Show( 0.3f ) );
			break;
		case State.CONNECT_ERROR_BAN:
			var banDialog = NGUIBanDialog.CreateObject( this.uiPanel.gameObject, true );
			banDialog.Init( 1.0f );
			banDialog.SetDepth( 100 );
			StartCoroutine( banDialog.Show( 0.3f ) );
			break;
		case State.CONNECT_ERROR_COMMON:
			StartCoroutine( StartConnectErrorCommon() );
			break;
		case State.END_BOOT:
			// After a new user is created, the inherit code dialog appears first; closing it
			// re-enters END_BOOT with the flag cleared, and only then does EndBoot run.
			if( this.initUserFlg ){
				ChangeState( State.VIEW_INHERIT_CODE );
			}else{
				StartCoroutine( EndBoot() );
			}
			break;
		case State.TO_GAME:
			StartCoroutine( StartToGame() );
			break;
		}
	}

	private IEnumerator StartInit(){
		// Only logged here; StartConnectBoot checks it again before sending the log.
		var errorExistFlg = MyBugReporterManager.instance.ExistErrorLog();
		if( Debug.isDebugBuild ){
			Debug.Log( "errorExistFlg:" + errorExistFlg );
		}
		// Every later state uses the dialogs and connector created here, so INIT must run before
		// any other state.
		this.connectDialog = NGUIConnectDialog.CreateObject( this.uiPanel.gameObject );
		this.connectDialog.Init();
		this.connector  = ConnectObject.CreateObject();
		
		Zensatra.Ad.AdConfig.Init( "YOUR_AD_MEDIA_ID", NativeUtilLib.BundleVersion );
		Zensatra.Ad.AdManager.instance.GetAdNetwork();

		this.messageDialog = CommonNGUIDialog.CreateObject( uiPanel.gameObject, false );
		this.messageDialog.Init( true, 0.8f );
		this.messageDialog.SetDepth( 10 );

		this.infoDialog = BootInfomationDialog.CreateObject( this.uiPanel.gameObject );
		// Close callback of the info dialog: while unread info remains it re-enters
		// VIEW_INFOMATION to show the next item, otherwise it goes straight to END_BOOT.
		this.infoDialog.Init(
			()=>{
				ServerInfomationData infoData = ServerInfomationManager.instance.GetInfoData();
				if( infoData != null ){
					ServerInfomationManager.instance.ReadInfoData( infoData );
					StartCoroutine( StartHideViewInfoMessage( State.VIEW_INFOMATION ) );
				}else{
					StartCoroutine( StartHideViewInfoMessage( State.END_BOOT ) );
				}
			}
		);

		this.supportButton = CommonNGUIButton.CreateObject( this.uiPanel.gameObject, false );
		this.supportButton.SetLabel( CommonNGUIButton.ImageIndex.OTOIAWASE );
		this.supportButton.transform.localScale = Vector3.one * 0.8f;
		// Places the button 60 units above the bottom edge; with a root height of 960, y = -(480 -
		// 60) = -420.
		this.supportButton.transform.localPosition = Vector3.down * ( ( UIRoot.Height / 2 ) - 60 );
		this.supportButton.SetClickAction( ()=>{
			Util.MailTo( "support@mail.example", "お問い合わせ（花札Online）", Constants.SUPPORT_MAIL_BODY );
			// The button hides after one click and reappears only when StartConnectErrorCommon
			// shows it again.
			this.supportButton.gameObject.SetActive( false );
		});

		if( Debug.isDebugBuild ){
			this.debugUserIdLabel = CommonNGUILabel.CreateObject( this.uiPanel.gameObject, true );
			this.debugUserIdLabel.SetParam( CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.TopLeft );
			this.debugUserIdLabel.SetParam( CommonNGUILabel.ParamType.COLOR, Color.black );
			this.debugUserIdLabel.SetParam( CommonNGUILabel.ParamType.SIZE, 32 );
			this.debugUserIdLabel.SetParam( CommonNGUILabel.ParamType.WIDTH, 600 );
			this.debugUserIdLabel.SetParam( CommonNGUILabel.ParamType.HEIGHT, 70 );
			// Both labels are pinned to the top-left corner, and the state label sits 35 units
			// below the user id label.
			this.debugUserIdLabel.SetParam( CommonNGUILabel.ParamType.POS, new Vector3( -UIRoot.Width/2, UIRoot.Height/2 ) );
			this.debugUserIdLabel.SetParam( CommonNGUILabel.ParamType.EFFECT_STYLE, UILabel.Effect.None );
			this.debugStateLabel = CommonNGUILabel.CreateObject( this.uiPanel.gameObject, true );
			this.debugStateLabel.SetParam( CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.TopLeft );
			this.debugStateLabel.SetParam( CommonNGUILabel.ParamType.COLOR, Color.black );
			this.debugStateLabel.SetParam( CommonNGUILabel.ParamType.SIZE, 32 );
			this.debugStateLabel.SetParam( CommonNGUILabel.ParamType.WIDTH, 600 );
			this.debugStateLabel.SetParam( CommonNGUILabel.ParamType.HEIGHT, 70 );
			this.debugStateLabel.SetParam( CommonNGUILabel.ParamType.POS, new Vector3( -UIRoot.Width/2, UIRoot.Height/2 - 35 ) );
			this.debugStateLabel.SetParam( CommonNGUILabel.ParamType.EFFECT_STYLE, UILabel.Effect.None );
		}
		// Waits one frame so the objects created above have started before the boot request
		// begins.
		yield return null;
		ChangeState( State.CONNECT_BOOT );
	}

	//WebAPI実行
	private IEnumerator StartConnectBoot(){
		if( !this.connectDialog.gameObject.activeSelf ){
			yield return StartCoroutine( this.connectDialog.Show( 0.5f ) );
		}

		connector.Init( ConnectObject.ConnectType.BOOT );
		var userId = UserData.instance.userInfo.userId;
		// "-1" marks a device without a user: no userid is sent, and CheckConnectResponseError
		// will route to user creation.
		if( userId != "-1" ){
			connector.SetTypeFormData( "userid", int.Parse(userId) );
		}else{
			this.initUserFlg = true;
		}
		connector.SetTypeFormData( "appid", NativeUtilLib.GetUniqueId() );
		connector.SetTypeFormData( "appver", 3 );
		connector.SetTypeFormData( "cver", 0 );
		connector.SetTypeFormData( "iconver", UserData.instance.userInfo.iconVer );
		connector.SetTypeFormData( "os", 1 );
		connector.SetTypeFormData( "osver", SystemInfo.operatingSystem );
		connector.SetTypeFormData( "device", SystemInfo.deviceModel );

		connector.Connect (3);
		while (!connector.isDone) {
			yield return new WaitForSeconds (0.1f);
		}

		// The next state comes from the boot reply only; the save and log requests below cannot
		// change it.
		var nextState = CheckConnectResponseError( State.CONNECT_CHECK_PURCHASE );
		// Local game data is uploaded only when the boot reply was clean, and it is marked sent
		// only if that upload did not fail.
		if( nextState == State.CONNECT_CHECK_PURCHASE ){
			GameCommonData commonData = GameCommonDataManager.instance.GetMyGameCommonData();
			this.connector.Init( ConnectObject.ConnectType.SAVE_GAME_DATA );
			this.connector.SetTypeFormData( "gamedata", commonData.GetSendData() );
			this.connector.Connect(3);
			while (!connector.isDone) {
				yield return null;
			}
			if( !connector.errorFlg ){
				commonData.SendSuccess();
			}
		}

		// errorFlg here belongs to the last request made, either the save upload or the boot
		// request, and the log is cleared whatever the send result.
		if( !connector.errorFlg && MyBugReporterManager.instance.ExistErrorLog() ) {
			this.connector.Init( ConnectObject.ConnectType.SEND_ERROR_LOG );
			this.connector.SetTypeFormData( "appid", NativeUtilLib.GetUniqueId() );
			this.connector.SetTypeFormData( "appver", 3 );
			this.connector.SetTypeFormData( "os", 1 );
			this.connector.SetTypeFormData( "osver", SystemInfo.operatingSystem );
			this.connector.SetTypeFormData( "device", SystemInfo.deviceModel );
			this.connector.SetTypeFormData( "error", MyBugReporterManager.instance.GetLog() );
			this.connector.Connect(3);
			while (!connector.isDone) {
				yield return null;
			}
			MyBugReporterManager.instance.ClearLog();
		}

		InAppPurchaseManager.instance.InitAppPurchase();
		// Waits until purchase resumption has finished and its pending count reaches zero before
		// leaving this state.
		while( InAppPurchase.instance.isResume ){
			yield return null;
		}
		while( InAppPurchase.instance.cntResume > 0 ){
			yield return null;
		}
		ChangeState( nextState );
	}

	private IEnumerator StartCheckInRoom(){
		// Without saved last-game data there is no room to rejoin, so the leftover room is simply
		// reported as left.
		if( !GameBattleSaveData.instance.EnableLastGameData() ){
			ChangeState( State.CONNECT_LEAVE_ROOM );
			yield break;
		}
		if( !this.connectDialog.gameObject.activeSelf ){
			yield return StartCoroutine( this.connectDialog.Show( 0.5f ) );
		}
		yield return StartCoroutine( this.StartJoinPhotonLobby() );

		if( this.joinRoom ){
			ChangeState( State.JOIN_LAST_ROOM );
		}else{
			ChangeState( State.CONNECT_LEAVE_ROOM );
		}
	}

	private IEnumerator StartJoinPhotonLobby(){
		//My初期化(再接続考慮)
		PhotonNetwork.player.SetCustomProperties( GamePlayerData.CreateCustomPlayerProperties() );
		PhotonConnectManager.ConnectResultType resultType = PhotonConnectManager.ConnectResultType.ERROR_COMMON;
		PhotonConnectManager pcm = RPCManager.instance.pcm;
		// The lobby is chosen by the saved game mode, used as an index into the lobby name table.
		string lobbyName = Constants.PHOTON_LOBBY_NAME[ GameBattleSaveData.instance.lastGameMode ];

		// The callback stores the result; if it never fires, resultType stays ERROR_COMMON.
		yield return StartCoroutine( pcm.ConnectLobby( lobbyName, (PhotonConnectManager.ConnectResultType obj)=>{
			resultType = obj;
		}));

		switch( resultType ){
			case PhotonConnectManager.ConnectResultType.SUCCESS:
				// ConnectLobby can report success before the lobby is entered, so this polls every
				// 0.1 s until IN_LOBBY.
				while( pcm.state != PhotonConnectManager.State.IN_LOBBY ){
					yield return new WaitForSeconds( 0.1f );
				}

				//入室中のルームを探す
				this.joinRoom = false;
				List<RoomInfo> roomInfoList = new List<RoomInfo>( PhotonNetwork.GetRoomList() );
				foreach( RoomInfo roomInfo in roomInfoList ){
					// Only a name match is checked; the room list is copied before it is iterated.
					if( roomInfo.name.Equals( GameBattleSaveData.instance.lastInRoomName ) ){
						this.joinRoom = true;
						break;
					}
				}
				if( !this.joinRoom ){
					// Without a room to rejoin, the Photon connection is closed before
					// CONNECT_LEAVE_ROOM.
					yield return StartCoroutine( RPCManager.instance.pcm.DisconnectCoroutine( (PhotonConnectManager.ConnectResultType obj)=>{
					} ));
				}
				break;
			case PhotonConnectManager.ConnectResultType.ERROR_MAX_CCU_REACHED:
				this.joinRoom = false;
				break;
			case PhotonConnectManager.ConnectResultType.ERROR_COMMON:
				this.joinRoom = false;
				break;
		}
	}

	private IEnumerator StartJoinLastRoom(){
		PhotonConnectManager.ConnectResultType resultType = PhotonConnectManager.ConnectResultType.ERROR_COMMON;
		PhotonConnectManager pcm = RPCManager.instance.pcm;
		// The game mode is set before joining so the Game scene starts in the mode of the saved
		// battle.
		GlobalData.instance.gameMode = GameBattleSaveData.instance.lastGameMode;

		yield return StartCoroutine( pcm.JoinRoom( GameBattleSaveData.instance.lastInRoomName, (PhotonConnectManager.ConnectResultType obj)=>{
			resultType = obj;
		}));

		switch( resultType ){
			case PhotonConnectManager.ConnectResultType.SUCCESS:
				// Waits every 0.1 s until the manager reports IN_ROOM before loading the Game
				// scene.
				while( pcm.state != PhotonConnectManager.State.IN_ROOM ){
					yield return new WaitForSeconds( 0.1f );
				}

				ChangeState( State.TO_GAME );
				break;
			case PhotonConnectManager.ConnectResultType.ERROR_MAX_CCU_REACHED:
				// Both failure results disconnect and then report the room as left, as if no room
				// existed.
				yield return StartCoroutine( RPCManager.instance.pcm.DisconnectCoroutine( (PhotonConnectManager.ConnectResultType obj)=>{
				} ));
				ChangeState( State.CONNECT_LEAVE_ROOM );
				break;
			case PhotonConnectManager.ConnectResultType.ERROR_COMMON:
				yield return StartCoroutine( RPCManager.instance.pcm.DisconnectCoroutine( (PhotonConnectManager.ConnectResultType obj)=>{
				} ));
				ChangeState( State.CONNECT_LEAVE_ROOM );
				break;
		}
	}

	private IEnumerator StartConnectCreateUser(){
		if( !this.connectDialog.gameObject.activeSelf ){
			yield return StartCoroutine( this.connectDialog.Show( 0.5f ) );
		}
		connector.Init( ConnectObject.ConnectType.CREATE_USER );
		connector.SetTypeFormData( "appid", NativeUtilLib.GetUniqueId() );
		connector.SetTypeFormData( "appver", 3 );
		connector.SetTypeFormData( "os", 1 );
		connector.SetTypeFormData( "osver", SystemInfo.operatingSystem );
		connector.SetTypeFormData( "device", SystemInfo.deviceModel );
		// The name sent is the locally stored user name; name errors in the reply lead back to
		// this state.
		connector.SetTypeFormData( "name", UserData.instance.userInfo.userName );
		
		connector.Connect(3);
		while (!connector.isDone) {
			yield return new WaitForSeconds (0.1f);
		}
		
		// A reply with any of the name errors, or while the stored id is still "-1", routes back
		// to CONNECT_CREATE_USER.
		var nextState = CheckConnectResponseError( State.CONNECT_CHECK_PURCHASE );
		ChangeState( nextState );
	}

	//リスト取得＆完了コール処理
	private IEnumerator StartConnectCheckPurchase(){
		if( !this.connectDialog.gameObject.activeSelf ){
			yield return StartCoroutine( this.connectDialog.Show( 0.5f ) );
		}
		
		List<PurchaseRecordManager.PurchaseRecord> records = PurchaseRecordManager.instance.GetPurchaseRecordList();
		if( Debug.isDebugBuild ){
			DebugProgressInfo.instance.AppendLine( "[BOOT] records cnt:" + records.Count, true );
		}
		foreach( PurchaseRecordManager.PurchaseRecord record in records ){
			if( Debug.isDebugBuild ){
				DebugProgressInfo.instance.AppendLine( "[BOOT] PurchaseRecord articleId:" + record.articleId + " receipt:" + record.receipt, true );
			}
			// Records without a receipt are kept and never sent.
			if( String.IsNullOrEmpty( record.receipt ) ){
				//処理なし
			}else{
				connector.Init( ConnectObject.ConnectType.FINISH_PURCHASE );
				connector.SetTypeFormData( "recipt",  record.receipt );
				connector.SetTypeFormData( "articleid", record.articleId );
				connector.SetTypeFormData( "trid", record.transactionId );

				connector.Connect (3);
				while (!connector.isDone) {
					yield return null;
				}
				// A record is consumed in the store and deleted only after the server confirms it,
				// so failed records are sent again at the next boot.
				if( connector.responseCode == ConnectObject.ResponseCode.SUCCESS ){
					ServerShopData shopData = GlobalData.instance.GetServerShopData( record.articleId );
					if( shopData != null ){
						// Consume is skipped when the article has no shop entry, but the record is
						// still removed.
						InAppPurchase.instance.Consume( shopData.productCode );
						while( InAppPurchase.instance.isConsume ){
							yield return null;
						}
					}
					PurchaseRecordManager.instance.Remove( record.transactionId );
					PurchaseRecordManager.instance.Save();
				}
			}
		}
		
		// Reads the most recent response: the last purchase request, or the earlier boot or user
		// creation reply when nothing was sent.
		var nextState = CheckConnectResponseError( State.CONNECT_VIEW_GIFT );
		ChangeState( nextState );
	}

	//ギフト受け取りフロー
	private IEnumerator StartConnectViewGift(){
		// Gifts are handled one per pass: each success re-enters this state until no head gift
		// remains.
		GiftData giftData = GiftDataManager.instance.GetHeadGiftData();
		if( giftData != null ){
			if( this.connectDialog.gameObject.activeSelf ){
				yield return StartCoroutine( this.connectDialog.Hide( 0.5f ) );
			}
			// The gift is removed locally before the server request, so a failed request does not
			// show it again in this session.
			GiftDataManager.instance.RemoveGiftData( giftData.id );
			StartCoroutine(
				this.messageDialog.ShowCoroutine(0.3f,
				                                              giftData.message,
				                                              () => {
					this.messageDialog.Hide( 0.3f );
				}	)
			);
			// ShowCoroutine runs on its own, so this waits on showFlg until the player closes the
			// message.
			while( this.messageDialog.showFlg ){
				yield return null;
			}
			
			if( !this.connectDialog.gameObject.activeSelf ){
				yield return StartCoroutine( this.connectDialog.Show( 0.5f ) );
			}
			connector.Init( ConnectObject.ConnectType.GET_GIFT );
			connector.SetTypeFormData( "giftid", giftData.id );
			connector.Connect (3);
			while (!connector.isDone) {
				yield return null;
			}
			var nextState = CheckConnectResponseError( State.CONNECT_VIEW_GIFT );
			ChangeState( nextState );
		}else{
			ChangeState( State.CONEECT_GET_INHERIT_CODE );
		}
	}

	//お客様コードチェック
	private IEnumerator StartConnectGetInheritCode(){
		if( !this.connectDialog.gameObject.activeSelf ){
			yield return StartCoroutine( this.connectDialog.Show( 0.5f ) );
		}
		connector.Init( ConnectObject.ConnectType.CREATE_INHERIT_CODE );
		connector.Connect (3);
		while (!connector.isDone) {
			yield return null;
		}
		var nextState = CheckConnectResponseError( State.CONNECT_GET_FRIEND );
		ChangeState( nextState );
	}

	//フレンド情報取得
	private IEnumerator StartConnectGetFriendData(){
		if( !this.connectDialog.gameObject.activeSelf ){
			yield return StartCoroutine( this.connectDialog.Show( 0.5f ) );
		}
		connector.Init( ConnectObject.ConnectType.GET_FLIEND_LIST );
		connector.Connect (3);
		while (!connector.isDone) {
			yield return null;
		}
		// When the stored room data says the player was in a room, the room check runs before
		// news.
		var nextState = CheckConnectResponseError( GlobalData.instance.inRoomData.state == InRoomData.State.NONE ? State.VIEW_INFOMATION : State.CHECK_IN_ROOM );
		ChangeState( nextState );
	}
	
	//お知らせ／メンテ情報表示
	private IEnumerator StartShowViewInfoMessage(){
		// Shows one unread item per pass; the dialog's close callback decides whether to come back
		// here.
		var infoData = ServerInfomationManager.instance.GetInfoData();
		if( infoData != null ){
			if( this.connectDialog.gameObject.activeSelf ){
				yield return StartCoroutine( this.connectDialog.Hide( 0.5f ) );
			}

			this.infoDialog.SetData( infoData );
			yield return StartCoroutine(this.infoDialog.Show( 0.3f ));
		}else{
			//既読
			var publicReadList = ServerInfomationManager.instance.GetPublicReadList();
			var privateReadList = ServerInfomationManager.instance.GetPrivateReadList();
			// Items read earlier are reported here, so this branch runs only when the state is
			// entered with nothing unread.
			if( publicReadList.Count + privateReadList.Count > 0 ){
				if( !this.connectDialog.gameObject.activeSelf ){
					yield return StartCoroutine( this.connectDialog.Show( 0.5f ) );
				}
				
				if( publicReadList.Count > 0 ){
					string ids = string.Empty;
					foreach( ServerInfomationData readInfoData in publicReadList ){
						ids += readInfoData.infoId + ",";
					}
					// Drops the trailing comma: ids 3 and 7 build "3,7," and are sent as "3,7".
					// The Count check keeps the string from being empty here.
					ids = ids.Substring( 0, ids.Length-1 );
					connector.Init( ConnectObject.ConnectType.READ_NEWS );
					connector.SetTypeFormData( "newsid", ids );
					connector.Connect( 3 );
					while (!connector.isDone) {
						yield return null;
					}
				}
				if( privateReadList.Count > 0 ){
					string ids = string.Empty;
					foreach( ServerInfomationData readInfoData in privateReadList ){
						ids += readInfoData.infoId + ",";
					}
					ids = ids.Substring( 0, ids.Length-1 );
					connector.Init( ConnectObject.ConnectType.READ_NOTICE );
					connector.SetTypeFormData( "noticeid", ids );
					connector.Connect( 3 );
					while (!connector.isDone) {
						yield return null;
					}
				}
				// The read lists are cleared whatever the two requests returned.
				ServerInfomationManager.instance.ClearReadList();
				yield return StartCoroutine( this.connectDialog.Hide( 0.5f ) );
			}
			ChangeState( State.END_BOOT );
		}
	}
	private IEnumerator StartHideViewInfoMessage( State nextState ){
		yield return StartCoroutine(this.infoDialog.Hide( 0.3f ));
		ChangeState( nextState );
	}

	private IEnumerator StartConnectLeaveRoom(){
		InRoomData inRoomData = GlobalData.instance.inRoomData;
		if( !this.connectDialog.gameObject.activeSelf ){
			yield return StartCoroutine( this.connectDialog.Show( 0.5f ) );
		}
		int prevLifeNum = UserData.instance.userTicketData.hasTicketNum;
		// The game type is read before inRoomData.Init below resets the room data.
		Constants.RoundType prevRoundType = Constants.GetRoundTypeFromSendGameType( inRoomData.gameType );
		connector.Init( ConnectObject.ConnectType.LEAVE_ROOM );
		connector.SetTypeFormData( "gt", inRoomData.gameType );
		if( inRoomData.state == InRoomData.State.IN_ROOM ){
			// A win that was kept in the room sends result 5; anything else in the room sends 4,
			// plus the opponent id when one is stored.
			if( inRoomData.resultType == Constants.GameResultType.WIN ){//正常に勝利してルームに入っていた場合
				connector.SetTypeFormData( "result", 5 );
			}else{
				connector.SetTypeFormData( "result", 4 );
				string enemyUserId = GameBattleSaveData.instance.lastBattleUserId;
				// An empty id or "-2" means no opponent id is sent.
				if( !string.IsNullOrEmpty( enemyUserId ) && !"-2".Equals( enemyUserId ) ){
					connector.SetTypeFormData( "oppid", enemyUserId );
				}
			}
		}else if( inRoomData.state == InRoomData.State.IN_ROOM_BATTLE ){
			connector.SetTypeFormData( "result", 4 );
		}else{
			if( Debug.isDebugBuild ){
				Debug.Log( "inRoomData.state:" + inRoomData.state );
			}
		}
		// The room data and result list are reset before the request is sent, so they are cleared
		// even if it fails.
		inRoomData.Init();
		GameBattleSaveData.instance.ClearResultViewUserIdList();
		connector.Connect( 3 );
		while (!connector.isDone) {
			yield return new WaitForSeconds (0.1f);
		}
		// After leaving the room, startup continues with news and notices.
		var nextState = CheckConnectResponseError( State.VIEW_INFOMATION );
		ChangeState( nextState );
	}
	
	//お客様コード確認ダイアログ
	private IEnumerator StartViewInheritDialog(){
		// Cleared first so that the END_BOOT from the close callback runs EndBoot and does not
		// show this dialog again.
		this.initUserFlg = false;
		var dialog = NGUIInheritCodeDialog.CreateObject( this.uiPanel.gameObject );
		dialog.Init( ()=>{
			// The hide animation starts and the state changes in the same frame, without waiting
			// for the animation to finish.
			StartCoroutine( dialog.Hide( 0.3f ) );
			ChangeState( State.END_BOOT );
		},()=>{
			Util.MailTo( string.Empty, "花札Online お客様コード", "お客様コードは「" + UserData.instance.inheritCode + "」です。\n大切に保管し、第三者へ教えたり\n公開したりしないでください。");
			// Sending the code by mail puts the dialog back into a clickable state.
			dialog.SetHitEnable( true );
		});
		dialog.SetCode( UserData.instance.inheritCode );
		dialog.SetDepth( 100 );
		yield return StartCoroutine(dialog.Show( 0.3f ));
	}

	private IEnumerator StartConnectErrorCommon(){
		if( this.connectDialog.gameObject.activeSelf ){
			yield return StartCoroutine( this.connectDialog.Hide( 0.5f ) );
		}
		// The support button appears only on this error screen.
		supportButton.gameObject.SetActive( true );

		string viewMessage = "通信エラーが発生しました。\n通信環境をご確認いただき、\nアプリを再起動してください。";
		if( Debug.isDebugBuild ){
			// Debug builds add the response code to the message.
			viewMessage += "\n\nERROR [" + connector.responseCode + "]";
		}
		
		yield return StartCoroutine(this.messageDialog.ShowCoroutine(0.3f,
		                                              viewMessage, 
		                                              () => {
			// Closing the error message quits the app once the hide animation ends; this screen
			// has no retry.
			StartCoroutine( this.messageDialog.HideCoroutine( 0.3f, ()=>{
				Application.Quit();
			}));
		}	)
		);
	}
	private IEnumerator StartViewMessage(){
		if( this.connectDialog.gameObject.activeSelf ){
			yield return StartCoroutine( this.connectDialog.Hide( 0.5f ) );
		}
		this.messageDialog.Show( 0.3f );
		this.messageDialog.SetClickAction( () => {
		} );
		yield return null;
	}
	private IEnumerator EndBoot(){
		if( this.connectDialog.gameObject.activeSelf ){
			yield return StartCoroutine( this.connectDialog.Hide( 0.5f ) );
		}
		// The connect dialog is hidden, then the Title scene loads after a 0.1 s pause;
		// StartToGame does the same for the Game scene.
		yield return new WaitForSeconds(0.1f);
		TransitonController.LoadLevel( "Title", false, 0f );
	}
	private IEnumerator StartToGame(){
		if( this.connectDialog.gameObject.activeSelf ){
			yield return StartCoroutine( this.connectDialog.Hide( 0.5f ) );
		}
		yield return new WaitForSeconds(0.1f);
		TransitonController.LoadLevel( "Game", false, 0f );
	}

	/// <summary>
	/// Checks in priority order: force update, maintenance, ban, missing user or name errors, then
	/// any other failure. For example, with the stored id still "-1" and a reply with errorFlg set
	/// but none of those codes, the result is CONNECT_CREATE_USER, not CONNECT_ERROR_COMMON.
	/// </summary>
	private State CheckConnectResponseError( State sucsessState ){
		if( connector.responseCode == ConnectObject.ResponseCode.ERROR_FORCE_UPDATE ){
			//バージョンアップ
			return State.CONNECT_ERROR_VERSION_UP;
		}else if( connector.responseCode == ConnectObject.ResponseCode.ERROR_MAINTENANCE ){
			//メンテナンス中
			return State.CONNECT_ERROR_MAINTENANCE;
		}else if( connector.responseCode == ConnectObject.ResponseCode.ERROR_BAN_ACCOUNT_COMMON
		    || connector.responseCode == ConnectObject.ResponseCode.ERROR_BAN_ACCOUNT_ICON
		    || connector.responseCode == ConnectObject.ResponseCode.ERROR_BAN_ACCOUNT_NAME ){
			//BAN
			return State.CONNECT_ERROR_BAN;
		}else if( UserData.instance.userInfo.userId == "-1" ||
		   connector.responseCode == ConnectObject.ResponseCode.ERROR_NONE_MY_USER ){//ユーザー作成画面へ
			// The "-1" id test comes before the errorFlg test, so a device without a user keeps
			// returning to user creation until it has an id.
			return State.CONNECT_CREATE_USER;
		}else if( connector.responseCode == ConnectObject.ResponseCode.ERROR_NAME_EMPTY
		    || connector.responseCode == ConnectObject.ResponseCode.ERROR_NAME_NG
		    || connector.responseCode == ConnectObject.ResponseCode.ERROR_NAME_OVER ){//ユーザー作成画面へ
			return State.CONNECT_CREATE_USER;
		}else if( connector.errorFlg ){
			return State.CONNECT_ERROR_COMMON;
		}
		
		// The caller's success state is returned only when none of the checks above match.
		return sucsessState;
	}
}
