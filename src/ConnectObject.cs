/*
 * Sends requests to the game server and unpacks the binary reply into shared singletons. A caller
 * gets an instance from CreateObject, calls Init with a ConnectType, adds fields with
 * SetTypeFormData, then calls Connect and polls isDone and errorFlg. Connect runs the StartConnect
 * coroutine. It posts the fields built by CreateForm to Constants.CONNECT_URL_BASE plus the path
 * mapped in CONNECT_TYPE_DATA, sends network failures to ConnectError, which retries after a
 * delay, and sends replies to ParseResponse. ParseResponse reads a status code and then a fixed
 * sequence of optional sections, hands each to the object that owns it, and uses ReadExtraSize to
 * realign its read cursor to each section's declared size.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;

/// <summary>
/// 通信処理を行うためのクラス
/// </summary>
public class ConnectObject : MonoBehaviour {

	// ------------------------------------------------------------
	//				内部クラス用定義
	// ------------------------------------------------------------
	/// <summary>通信タイプ</summary>
	public enum ConnectType
	{
		/// <summary>
		/// NONE is what connectType holds on a component before Init has been called.
		/// </summary>
		NONE						= 0,		//!< なし.
		BOOT						= 1,		//!< 起動エンドポイント
		CREATE_USER					= 2,		//!< ユーザー生成
		RESUME						= 3,		//!< ユーザー引き継ぎ
		CHNAGE_ICON					= 4,		//!< アイコン更新
		CHANGE_NAME					= 5,		//!< ニックネーム更新
		GET_USER_INFO				= 6,		//!< ユーザー情報取得
		GET_USER_RECORD				= 7,		//!< ユーザー詳細情報取得
		GET_ICON					= 8,		//!< アイコン取得
		IN_ROOM						= 9,		//!< 入室
		START_GAME					= 10,		//!< ゲーム開始
		END_GAME					= 11,		//!< ゲーム終了
		LEAVE_ROOM					= 12,		//!< 退室
		PREPARE_PURCHASE			= 13,		//!< 課金準備
		FINISH_PURCHASE				= 14,		//!< 課金終了
		CREATE_INHERIT_CODE			= 15,		//!< 引継ぎコード生成
		EXEC_INHERIT				= 16,		//!< 引継ぎ実行
		GET_GIFT					= 17,		//!< プレゼント取得
		REQUEST_FRIEND				= 18,		//!< フレンド申請
		CANCEL_FRIEND				= 19,		//!< フレンド申請キャンセル
		REMOVE_FRIEND				= 20,		//!< フレンド解除
		BLOCK_USER					= 21,		//!< ブロック
		UNBLOCK_USER				= 22,		//!< ブロック解除
		GET_FLIEND_LIST				= 23,		//!< フレンド一覧取得
		SEARCH_USER					= 24,		//!< ユーザー検索
		GET_RANKING					= 25,		//!< ランキング取得
		READ_NEWS					= 26,		//!< 新着情報既得施行
		READ_NOTICE					= 27,		//!< お知らせ情報既得施行
		WRITE_REVIEW				= 28,		//!< レビュー投稿施行
		INIT_USER					= 29,		//!< ユーザー初期化
		IN_ROOM_TIME_CHECK			= 30,		//!< 入室時刻チェック
		SAVE_GAME_DATA				= 31,		//!< ゲームデータ保存
		LOAD_GAME_DATA				= 32,		//!< ゲームデータロード
		START_VIEW_AD_MOVIE			= 33,		//!< 動画視聴準備
		END_VIEW_AD_MOVIE			= 34,		//!< 動画視聴終了
		SEND_ERROR_LOG				= 35,		//!< エラーログ送信
		DEBUG_ADD_TICKET			= 36,		//!< デバッグチケット増やす
		DEBUG_DELETE_TICKET			= 37,		//!< デバッグチケット減らす 途中から処理が飛ぶので切り分け用
	};

	/// <summary>レスポンスコード</summary>
	public enum ResponseCode
	{
		/// 処理に問題がない場合はこれになる!
		SUCCESS						= 200,		//!

		/// 自分のデータが取得できない
		ERROR_NONE_MY_USER			= 201,		//!< 指定する自分のユーザーデータが無い
		/// <summary>
		/// Codes 201 to 216, 401 to 404, 430 and the members from 502 to 514 have no case of their
		/// own in ParseResponse, so they fall to its default branch, which sets errorFlg and stops
		/// parsing.
		/// </summary>
		ERROR_NAME_EMPTY			= 202,		//!< 名前が空
		ERROR_NAME_OVER				= 203,		//!< 名前が長すぎ
		ERROR_NAME_NG				= 204,		//!< 名前がおかしい
		ERROR_SHORTAGE_TICKET		= 205,		//!< チケット不足
		ERROR_USED_RECEIPT			= 206,		//!< 課金IDは既に使われている
		ERROR_USED_INHERIT_CODE		= 207,		//!< 引継ぎコードが使われた後
		ERROR_NONE_INHERIT_DATA		= 208,		//!< 引継ぎデータない
		ERROR_NONE_INHERIT_USER		= 209,		//!< 引継ぎ処理対象のユーザーがいない
		ERROR_INHERID_USER			= 210,		//!< 引継ぎ済みのユーザー
		ERROR_LOSE_PURCHASE			= 211,		//!< 課金検証に失敗
		ERROR_OVER_FRIEND_NUM		= 212,		//!< フレンド数が規定より多い
		ERROR_OVER_TARGET_FRIEND_NUM= 213,		//!< フレンド先のフレンド数が規定より多い
		ERROR_EXEC_TRG				= 214,		//!< 新着情報などの触発処理に失敗
		ERROR_RANKING_CALC			= 215,		//!< ランキング集計中
		ERROR_CANT_AD_MOVIE			= 216,		//!< 動画を見ることができない
		/// URLパラメーター不足系
		ERROR_URL_QUERY				= 400,		//!< URLクエリ(引数)が取得できない
		ERROR_NONE_GAME_TYPE		= 401,		//!< ゲームの種別指定がない
		ERROR_NONE_RESULT_TYPE		= 402,		//!< ゲームの終了理由指定がない
		ERROR_NONE_RANKING_TYPE		= 403,		//!< ランキング種別指定がない
		ERROR_NONE_SCORE_TYPE		= 404,		//!< ランキングスコア種別指定がない

		// DB系エラー
		ERROR_DB					= 410,		//!< データベース処理中にエラーが発生

		// 課金系エラー
		ERROR_PURCHASE				= 420,		//!< 課金系のエラー

		// アイコン系エラー
		ERROR_ICON					= 430,		//!< アイコン取得にエラー

		// アカウント主に起因するエラー
		ERROR_COMMON				= 500,		//!< ユーザーBAN
		/// <summary>
		/// Shares one ParseResponse branch with ERROR_COMMON. ConnectError also writes ERROR_COMMON
		/// after its last retry fails, so that code alone doesn't show whether the server answered.
		/// </summary>
		ERROR_BAN_ACCOUNT_COMMON	= 501,		//!< アカウントが一時的にBANされている
		ERROR_BAN_ACCOUNT_ICON		= 502,		//!< アイコンで一時的にBANされている
		ERROR_BAN_ACCOUNT_NAME		= 503,		//!< 名前で一時的にBANされている
		ERROR_NONE_TARGET_USER		= 510,		//!< ユーザーが存在しない
		ERROR_NONE_ICON				= 511,		//!< アイコンが存在しない
		ERROR_NONE_BATTLE_USER		= 512,		//!< 対戦相手がいなくなった
		ERROR_BAN_BATTLE_USER		= 513,		//!< 相手の方が先に問題起こして退室とかして終わった
		ERROR_NONE_SHOP_ITEM		= 514,		//!< 課金データのIDが存在しない

		//サーバー関連エラー
		ERROR_MAINTENANCE			= 900,		//!< メンテナンス告知
		ERROR_FORCE_UPDATE			= 901,		//!< アプリの更新を促す

		/// <summary>
		/// Init sets this before each request, and ParseResponse sets it when the status it reads
		/// is not a member of this enum. Since it isn't SUCCESS, a reply with an unknown status
		/// takes the error branch.
		/// </summary>
		ERROR_NONE_DEFINED			= -1,		//!< 未設定状態
	};

	// ------------------------------------------------------------
	//				パブリックメンバ変数定義
	// ------------------------------------------------------------
	/// <summary>通信処理のタイプ</summary>
	public ConnectType connectType { get; private set; }
	/// <summary>取得したレスポンスコード</summary>
	public ResponseCode responseCode { get; private set; }
	/// <summary>通信が完了したらtrue</summary>
	public bool isDone { get; private set; }
	/// <summary>エラーフラグ</summary>
	public bool errorFlg { get; private set; }


	// ------------------------------------------------------------
	//				プライベートメンバ変数定義
	// ------------------------------------------------------------
	private const int DEFAULT_RETRY_CNT = 3;			//!< リトライの回数

	/// 本文定義
	public const string CSK_USER_ID				= "userid";			//!< ユーザーID
	/// <summary>
	/// These keys name the POST fields. CreateForm sends each value under its key, and
	/// ParseResponse reads some of them back from dicTypeFormData to decide where parts of the
	/// reply are filed.
	/// </summary>
	public const string CSK_APP_ID				= "appid";			//!< アプリケーションID
	public const string CSK_APP_VER				= "appver";			//!< アプリケーションバージョン
	public const string CSK_SERVER_CONST_VER	= "cver";			//!< サーバー定数データバージョン
	public const string CSK_OS					= "os";				//!< OS
	public const string CSK_OS_VER				= "osver";			//!< OSバージョン
	public const string CSK_DEVICE				= "device";			//!< デバイス
	public const string CSK_NAME				= "name";			//!< ユーザー名
	public const string CSK_USER_NAME			= "username";		//!< 引継ぎ生成時の名前指定
	public const string CSK_ICON				= "icon";			//!< アイコンデータ
	public const string CSK_ICON_VER			= "iconver";		//!< アイコンバージョン
	public const string CSK_TARGET_USER_ID		= "targetid";		//!< 対象とするユーザーID
	public const string CSK_GAMEDATA_FLG		= "gamedata_flag";	//!< ゲームデータにあわせた処理
	public const string CSK_GAME_TYPE			= "gt";
	public const string CSK_OPP_ID				= "oppid";
	/// <summary>
	/// CSK_GAME_RESULT and CSK_REVIEW_RESULT map to the same field name. Within one request, a
	/// later SetTypeFormData call with either key replaces the value stored under the other.
	/// </summary>
	public const string CSK_GAME_RESULT			= "result";
	public const string CSK_CONTINUE			= "continue";
	public const string CSK_GET_MON				= "mon";			//!< 獲得数
	public const string CSK_KOIKOI_NUM			= "kk";				//!< こいこいをした回数
	/// <summary>
	/// ParseResponse unboxes the value under this key with an int cast when the reply has a
	/// purchase section. It must therefore be stored as an int; any other type makes the cast
	/// throw, and the request ends with errorFlg set.
	/// </summary>
	public const string CSK_PURCHASE_ID			= "articleid";		//!< 課金ID
	public const string CSK_PURCHASE_RECIPT		= "recipt";			//!< 課金レシート
	public const string CSK_PURCHASE_TRAN_ID	= "trid";			//!< トランザクションID
	public const string CSK_PURCHASE_DEBUG		= "d";				//!< 疑似検証用
	public const string CSK_INHERIT_CODE		= "code";			//!< 引継ぎコード
	public const string CSK_GIFT_ID				= "giftid";			//!< プレゼントID
	public const string CSK_FRIEND_ID			= "friendid";		//!< フレンドID
	public const string CSK_FRIEND_CODE			= "fcode";			//!< フレンドコード
	/// <summary>
	/// All three ranking keys must be present and hold ints for a ranking section of the reply to
	/// be filed. Their values are cast to RankingDataManager's category, type and view-type enums.
	/// </summary>
	public const string CSK_RANKING_TYPE		= "rtype";			//!< ランキング種別
	public const string CSK_RANKING_CATEGORY	= "stype";			//!< ランキングカテゴリー(種別、スコア指定部分)
	public const string CSK_RANKING_VIEW_TYPE	= "vtype";			//!< ランキング表示種別
	public const string CSK_RANKING_NUM			= "rnum";			//!< 取得するランキング数
	public const string CSK_NEWS_ID				= "newsid";			//!< 新着情報ID
	public const string CSK_NOTICE_ID			= "noticeid";		//!< お知らせ情報ID
	public const string CSK_REVIEW_TRG_ID		= "trgid";			//!< 新着情報かお知らせ情報で変わる触発処理のトリガーID
	public const string CSK_REVIEW_RESULT		= "result";			//!< レビュー投稿に直接関わる部分
	public const string CSK_SAVE_GAME_DATA		= "gamedata";		//!< データ保存時
	public const string CSK_ERROR				= "error";			//!< エラーログ送信部分

	/// 各値の設定はUSとJPで異なる可能性はの話
	private readonly static Dictionary<ConnectType, ConnectTypeData> CONNECT_TYPE_DATA = new Dictionary<ConnectType, ConnectTypeData>
	{ 
		{ ConnectType.BOOT,					new ConnectTypeData( ConnectType.BOOT				, "index.php/boot/top" ) },
		{ ConnectType.CREATE_USER,			new ConnectTypeData( ConnectType.CREATE_USER		, "index.php/create/top" ) },
		{ ConnectType.RESUME,				new ConnectTypeData( ConnectType.RESUME				, "index.php/resume/top" ) },
		{ ConnectType.CHNAGE_ICON,			new ConnectTypeData( ConnectType.CHNAGE_ICON		, "index.php/user/cicon" ) },
		{ ConnectType.CHANGE_NAME,			new ConnectTypeData( ConnectType.CHANGE_NAME		, "index.php/user/cname" ) },
		{ ConnectType.GET_USER_INFO,		new ConnectTypeData( ConnectType.GET_USER_INFO		, "index.php/user/get" ) },
		{ ConnectType.GET_USER_RECORD,		new ConnectTypeData( ConnectType.GET_USER_RECORD	, "index.php/user/record" ) },
		{ ConnectType.GET_ICON,				new ConnectTypeData( ConnectType.GET_ICON			, "index.php/user/gicon" ) },
		{ ConnectType.IN_ROOM,				new ConnectTypeData( ConnectType.IN_ROOM			, "index.php/er/top" ) },
		{ ConnectType.START_GAME,			new ConnectTypeData( ConnectType.START_GAME			, "index.php/gms/top" ) },
		{ ConnectType.END_GAME,				new ConnectTypeData( ConnectType.END_GAME			, "index.php/gme/top" ) },
		{ ConnectType.LEAVE_ROOM,			new ConnectTypeData( ConnectType.LEAVE_ROOM			, "index.php/lr/top" ) },
		{ ConnectType.PREPARE_PURCHASE,		new ConnectTypeData( ConnectType.PREPARE_PURCHASE	, "index.php/pp/top" ) },
		{ ConnectType.FINISH_PURCHASE,		new ConnectTypeData( ConnectType.FINISH_PURCHASE	, "index.php/pc/top" ) },
		{ ConnectType.CREATE_INHERIT_CODE,	new ConnectTypeData( ConnectType.CREATE_INHERIT_CODE, "index.php/trcode/top" ) },
		{ ConnectType.EXEC_INHERIT,			new ConnectTypeData( ConnectType.EXEC_INHERIT		, "index.php/trans/top" ) },
		{ ConnectType.GET_GIFT,				new ConnectTypeData( ConnectType.GET_GIFT			, "index.php/gift/receive" ) },
		{ ConnectType.REQUEST_FRIEND,		new ConnectTypeData( ConnectType.REQUEST_FRIEND		, "index.php/friend/apply" ) },
		{ ConnectType.CANCEL_FRIEND,		new ConnectTypeData( ConnectType.CANCEL_FRIEND		, "index.php/friend/cancel" ) },
		{ ConnectType.REMOVE_FRIEND,		new ConnectTypeData( ConnectType.REMOVE_FRIEND		, "index.php/friend/remove" ) },
		{ ConnectType.BLOCK_USER,			new ConnectTypeData( ConnectType.BLOCK_USER			, "index.php/friend/block" ) },
		{ ConnectType.UNBLOCK_USER,			new ConnectTypeData( ConnectType.UNBLOCK_USER		, "index.php/friend/unblock" ) },
		{ ConnectType.GET_FLIEND_LIST,		new ConnectTypeData( ConnectType.GET_FLIEND_LIST	, "index.php/friend/get" ) },
		{ ConnectType.SEARCH_USER,			new ConnectTypeData( ConnectType.SEARCH_USER		, "index.php/friend/search" ) },
		{ ConnectType.GET_RANKING,			new ConnectTypeData( ConnectType.GET_RANKING		, "index.php/ranking/get" ) },
		{ ConnectType.READ_NEWS,			new ConnectTypeData( ConnectType.READ_NEWS			, "index.php/trigger/rnews" ) },
		{ ConnectType.READ_NOTICE,			new ConnectTypeData( ConnectType.READ_NOTICE		, "index.php/trigger/rnotice" ) },
		{ ConnectType.WRITE_REVIEW,			new ConnectTypeData( ConnectType.WRITE_REVIEW		, "index.php/trigger/extr" ) },
		{ ConnectType.INIT_USER,			new ConnectTypeData( ConnectType.INIT_USER			, "index.php/user/init" ) },
		{ ConnectType.IN_ROOM_TIME_CHECK,	new ConnectTypeData( ConnectType.IN_ROOM_TIME_CHECK	, "index.php/system/room" ) },
		{ ConnectType.SAVE_GAME_DATA,		new ConnectTypeData( ConnectType.SAVE_GAME_DATA		, "index.php/system/savedata" ) },
		{ ConnectType.LOAD_GAME_DATA,		new ConnectTypeData( ConnectType.LOAD_GAME_DATA		, "index.php/system/loaddata" ) },
		{ ConnectType.START_VIEW_AD_MOVIE,	new ConnectTypeData( ConnectType.START_VIEW_AD_MOVIE, "index.php/ad/start" ) },
		{ ConnectType.END_VIEW_AD_MOVIE,	new ConnectTypeData( ConnectType.END_VIEW_AD_MOVIE	, "index.php/ad/end" ) },
		{ ConnectType.SEND_ERROR_LOG,		new ConnectTypeData( ConnectType.SEND_ERROR_LOG		, "index.php/log/error" ) },
		{ ConnectType.DEBUG_ADD_TICKET,		new ConnectTypeData( ConnectType.DEBUG_ADD_TICKET	, "index.php/debug/at" ) },
		{ ConnectType.DEBUG_DELETE_TICKET,	new ConnectTypeData( ConnectType.DEBUG_DELETE_TICKET, "index.php/debug/dt" ) },
	};

	/// <summary>フォームデータ定義</summary>
	Dictionary<string, object> dicTypeFormData = new Dictionary<string, object>();
	/// <summary>リトライの回数</summary>
	private int retryCnt = DEFAULT_RETRY_CNT;

	// ------------------------------------------------------------
	//				内部クラス定義
	// ------------------------------------------------------------
	private class ConnectTypeData
	{
		/// <summary>
		/// Repeats the dictionary key; StartConnect reads only typeAction.
		/// </summary>
		public ConnectType type;						//!< 通信タイプ
		/// <summary>
		/// Path appended to Constants.CONNECT_URL_BASE to form the request URL.
		/// </summary>
		public string typeAction;						//!< アクション名

		public ConnectTypeData(ConnectType type, string typeAction)
		{
			this.type = type;
			this.typeAction = typeAction;
		}
	}


	//===========================================================
	// * Unity function
	//===========================================================
	void Awake()
	{
		// Starts idle, so a caller polling a new component sees isDone true until Connect runs
		// StartConnect.
		this.isDone = true;
	}


	//===========================================================
	// * Private function
	//===========================================================

	/// <summary>
	/// ポスト送信用のフォームを作る
	/// </summary>
	WWWForm CreateForm()
	{
		// Builds the POST body from dicTypeFormData at send time. StartConnect rebuilds it on
		// every attempt, so a field changed between retries goes out with the next attempt.
		WWWForm form = new WWWForm();

		foreach (KeyValuePair<string, object> data in dicTypeFormData)
		{				
			//　フォームの作成
			if (data.Value is byte[])
			{
				//byte配列の場合
				byte[] binary = (byte[])data.Value;
				// AddBinaryData adds the bytes as a file part, which makes the whole form
				// multipart.
				form.AddBinaryData(data.Key, binary);
			}
			else if (data.Value is string)
			{
				//文字列データ
				string sValue = (string)data.Value;
				form.AddField(data.Key, sValue);
			}
			else if (data.Value is int)
			{
				//Int型データ
				int iValue = (int)data.Value;
				// The int overload of AddField sends the number as its decimal text.
				form.AddField(data.Key, iValue);
			}	
			else
			{
				// Values of any other type are left out of the request, and only debug builds log
				// their key. This includes null, because the is checks above fail on null.
				if (Debug.isDebugBuild)
				{
					Debug.Log("CreateForm error set form data not support type key:" + data.Key);
				}
			}	
		}

		return form;
	}


	//===========================================================
	// * Connect function
	//===========================================================
	IEnumerator StartConnect(float delay = 0.0f)
	{
		// 初期化処理
		this.isDone = false;

		// Connect passes no delay. ConnectError passes 1.0, so each retry waits one second before
		// sending.
		if (delay > 0.0f)
		{
			//通信アクション間の調整用の待機
			yield return new WaitForSeconds(delay);
		}

		// The address is Constants.CONNECT_URL_BASE and the endpoint path comes from
		// CONNECT_TYPE_DATA. NONE has no entry, so a connect with type NONE throws
		// KeyNotFoundException.
		string url = Constants.CONNECT_URL_BASE + CONNECT_TYPE_DATA[connectType].typeAction;

		WWWForm form = CreateForm();

		// Passing a form makes WWW send a POST rather than a GET.
		WWW www = new WWW(url, form);

		//	サーバーから反応があるまで待機
		yield return www ;

		//	エラーがあった場合
		if(!string.IsNullOrEmpty(www.error))
		{
			// isDone stays false on this path. ConnectError either starts a new StartConnect,
			// which keeps it false, or sets it true itself once retries run out.
			ConnectError(www);			
		}
		else 
		{
			try
			{
				ParseResponse(www);
			}
			catch (Exception)
			{
				// Any exception from ParseResponse becomes errorFlg. responseCode keeps whatever
				// value ParseResponse had set before the throw.
				this.errorFlg = true;
			}

			// On a reply, isDone turns true whether parsing finished or threw.
			this.isDone = true;
		}
	}

	/// <summary>
	/// サーバーから返ってきたデータからレスポンスとかを解析する
	/// </summary>
	private void ParseResponse(WWW www)
	{
		// log stays null outside debug builds, so every use of it below sits behind
		// Debug.isDebugBuild. A use without that guard would throw NullReferenceException in
		// release builds.
		StringBuilder log = null;
		if (Debug.isDebugBuild)
		{
			log = new StringBuilder();
			log.AppendLine("=== Coonect ParseResponse ConnectType:" + connectType + " ===");
			log.AppendLine("url:" + www.url);
			log.AppendLine("Send Param");
			foreach (KeyValuePair<string, object> data in dicTypeFormData)
			{	
				log.AppendLine("key:" + data.Key + " value:" + data.Value);
			}
		}

		// readIndex is the one cursor passed by ref to every reader below. Each section moves it
		// forward, and ReadExtraSize corrects it to the size the section declared.
		int readIndex = 0;
		List<byte> responseData = new List<byte>(www.bytes);

		if (Debug.isDebugBuild)
		{
			log.AppendLine("ParseResponse responseData Size:" + responseData.Count);
		}

		// The status is read first with Util.ReadByteToShort, before any section.
		int tmpResponseCode = Util.ReadByteToShort(responseData, ref readIndex);
		// Enum.IsDefined checks the int value. A status such as 299, which no member holds,
		// becomes ERROR_NONE_DEFINED and then takes the default error branch.
		if (Enum.IsDefined(typeof(ResponseCode), tmpResponseCode))
		{
			this.responseCode = (ResponseCode)tmpResponseCode;
		}
		else
		{
			this.responseCode = ResponseCode.ERROR_NONE_DEFINED;
		}

		if (Debug.isDebugBuild)
		{
			log.AppendLine("ParseResponse responseCode:" + responseCode + " tmpResponseCode:" + tmpResponseCode);
		}

		// Two kinds of reply leave the switch and go on to the section parsing after it: SUCCESS,
		// and a maintenance reply that has no maintenance block or whose data type is NONE. Every
		// other code sets errorFlg and returns with the rest of the reply unread.
		switch(responseCode)
		{
		case ResponseCode.SUCCESS:
			break;
		// Case order doesn't matter in a C# switch. This default catches every code without its
		// own case, ERROR_NONE_DEFINED included.
		default:
			// その他のエラー
			if (Debug.isDebugBuild)
			{
				Debug.Log(log.ToString());
				DebugProgressInfo.instance.AppendLine("[ParseResponse] error responseCode:" + responseCode + " ConnectType:" + connectType, true);
			}
			this.errorFlg = true;
			return;
		case ResponseCode.ERROR_URL_QUERY:
			// URLデータ不足
			if (Debug.isDebugBuild)
			{
				Debug.Log(log.ToString());
				DebugProgressInfo.instance.AppendLine("[ParseResponse] error responseCode:" + responseCode + " ConnectType:" + connectType, true);
			}
			this.errorFlg = true;
			return;
		case ResponseCode.ERROR_DB:
			if (Debug.isDebugBuild)
			{
				Debug.Log(log.ToString());
				DebugProgressInfo.instance.AppendLine("[ParseResponse] error responseCode:" + responseCode + " ConnectType:" + connectType, true);
			}
			this.errorFlg = true;
			return;
		case ResponseCode.ERROR_PURCHASE:
			if (Debug.isDebugBuild)
			{
				Debug.Log(log.ToString());
				DebugProgressInfo.instance.AppendLine("[ParseResponse] error responseCode:" + responseCode + " ConnectType:" + connectType, true);
			}
			this.errorFlg = true;
			return;

		case ResponseCode.ERROR_MAINTENANCE:
			//メンテナンス告知部分
			int size = Util.ReadByteToByte(responseData, ref readIndex);
			// size is the byte count of the maintenance block. Zero means there is no block; the
			// switch then breaks and the reply is parsed like a success, with errorFlg left as
			// Init set it.
			if (size > 0)
			{
				//    1byte  メンテナンスデータバージョン
				//    xbyte  メンテ情報

				int readSize = 0;
				// MaintenanceData reports in readSize how many bytes it consumed. ReadExtraSize
				// then puts readIndex exactly size bytes past the block start; for example, size
				// 12 with readSize 9 skips the remaining 3 bytes.
				MaintenanceData.instance.ReadResponceData(responseData, size, ref readSize, ref readIndex);

				if (Debug.isDebugBuild)
				{
					log.AppendLine("Parse Maintnance size:" + size + " readSize:" + readSize);
				}
				ReadExtraSize(size, readSize, ref readIndex);
				
				// The parsed data decides the outcome. A type of NONE clears errorFlg and parsing
				// continues; any other type sets it and the method returns.
				this.errorFlg = !(MaintenanceData.instance.type == MaintenanceData.Type.NONE);

				if (this.errorFlg)
				{
					if (Debug.isDebugBuild)
					{
						Debug.Log(log.ToString());
						DebugProgressInfo.instance.AppendLine("[ParseResponse] error responseCode:" + responseCode + " ConnectType:" + connectType, true);
					}
					return;
				}
			}
			break;
		case ResponseCode.ERROR_FORCE_UPDATE:
			//強制バージョンアップ情報
			if (Debug.isDebugBuild)
			{
				Debug.Log(log.ToString());
				DebugProgressInfo.instance.AppendLine("[ParseResponse] error responseCode:" + responseCode + " ConnectType:" + connectType, true);
			}
			// The version string is read only when its block size is positive. errorFlg is set
			// either way, so a forced-update reply never reaches the sections below.
			int forceUpSize = Util.ReadByteToByte(responseData, ref readIndex);
			if (forceUpSize > 0)
			{
				int readSize = 0;
				int tmpReadIndex = readIndex;
				// The helper doesn't return a count, so readSize is measured as how far
				// ReadByteToString moved the cursor.
				GlobalData.instance.forceVerUpVersion = Util.ReadByteToString(responseData, ref readIndex);
				readSize = readIndex - tmpReadIndex;

				if (Debug.isDebugBuild)
				{
					log.AppendLine("Parse ForceUpdate size:" + forceUpSize + " readSize:" + readSize);
				}
				ReadExtraSize(forceUpSize, readSize, ref readIndex);
			}
			this.errorFlg = true;
			return;

		case ResponseCode.ERROR_COMMON:
		case ResponseCode.ERROR_BAN_ACCOUNT_COMMON:
			//:( エラー
			if (Debug.isDebugBuild)
			{
				Debug.Log(log.ToString());
				DebugProgressInfo.instance.AppendLine("[ParseResponse] error responseCode:" + responseCode + " ConnectType:" + connectType, true);
			}
			this.errorFlg = true;
			return;
		}

		//----------------------------------------

		try {

			// サーバー定数データ
			if (Util.ReadByteToByte(responseData, ref readIndex) > 0)
			{				
				// 7 serverConstantSize
				int serverConstantSize = Util.ReadByteToInt(responseData, ref readIndex);
				// Marks the cursor just after serverConstantSize. At the end of this block, the
				// bytes consumed by the constants and the shop data are measured from here.
				int tmpReadIndex = readIndex;
				if (serverConstantSize > 0)
				{
					// 1 constantSize
					int constantSize = Util.ReadByteToInt(responseData, ref readIndex);
					// The constants block and the shop block each carry their own size inside
					// serverConstantSize. Each is realigned separately before the outer realign.
					if (constantSize > 0)
					{
						int readSize = 0;
						//    ? サーバー定数データ部分
						GlobalData.instance.serverConstantsData.ReadResponce(responseData, constantSize, ref readSize, ref readIndex);

						if (Debug.isDebugBuild)
						{
							log.AppendLine("Parse ConstantsData constSize:" + constantSize + " readSize:" + readSize);
						}
						ReadExtraSize(constantSize, readSize, ref readIndex);
					}

					// 1 shopInfoSize
					int shopInfoSize = Util.ReadByteToInt(responseData, ref readIndex);
					int tmpShopReadIndex = readIndex;
					// The shop table is cleared only when a shop block with data arrives. A reply
					// with shopInfoSize 0 leaves the previous entries in place.
					if (shopInfoSize > 0)
					{
						//    1 shopItemNum
						int shopItemNum = Util.ReadByteToByte(responseData, ref readIndex);

						// ゲーム内課金アイテムの定義リセット
						GlobalData.instance.dicServerShopData.Clear();

						// Items with shopItemSize 0 are skipped without moving the cursor. For
						// example, a count of 3 with one empty item stores 2 entries.
						for (int shopIndex = 0;shopIndex < shopItemNum;shopIndex ++)
						{
							//    2 shopItemSize
							int shopItemSize = Util.ReadByteToShort(responseData, ref readIndex);
							if (shopItemSize > 0)
							{
								int readSize = 0;

								ServerShopData data = new ServerShopData();
								//    ? サーバー課金データ部分
								data.ReadResponce(responseData, shopItemSize, ref readSize, ref readIndex);

								// Entries are keyed by productCode. A duplicate code later in the
								// same list replaces the earlier entry instead of making
								// Dictionary.Add throw.
								if (GlobalData.instance.dicServerShopData.ContainsKey(data.productCode))
								{
									GlobalData.instance.dicServerShopData[data.productCode] = data;
								}
								else
								{
									GlobalData.instance.dicServerShopData.Add(data.productCode, data);
								}

								if (Debug.isDebugBuild)
								{
									log.AppendLine("Parse ConstantsData itemSize:" + shopItemSize + " readSize:" + readSize);
								}
								ReadExtraSize(shopItemSize, readSize, ref readIndex);
							}
						}
					}
					// Counts the bytes taken by the item count and all items. The difference from
					// shopInfoSize is then skipped or rewound.
					int readShopInfoSize = readIndex - tmpShopReadIndex;

					if (Debug.isDebugBuild)
					{
						log.AppendLine("Parse ConstantsData shopInfoSize:" + shopInfoSize + " readSize:" + readShopInfoSize);
					}
					ReadExtraSize(shopInfoSize, readShopInfoSize, ref readIndex);
				}

				// After the inner realigns, this total covers both size fields and both declared
				// blocks. Any difference from serverConstantSize is corrected by the ReadExtraSize
				// below.
				int readTotalSize = readIndex - tmpReadIndex;
				if (Debug.isDebugBuild)
				{
					log.AppendLine("Parse ConstantsData size:" + serverConstantSize + " readSize:" + readTotalSize);
				}
				ReadExtraSize(serverConstantSize, readTotalSize, ref readIndex);
			}
			else
			{
				if (Debug.isDebugBuild)
				{
					log.AppendLine("Parse None ConstantsData");
				}
			}

			// ユーザーデータ
			if (Util.ReadByteToByte(responseData, ref readIndex) > 0)
			{
				//    2 userDataSize
				int userDataSize = Util.ReadByteToInt(responseData, ref readIndex);
				// UserData parses this block, and it is realigned to userDataSize. When the flag
				// is set but the size is 0, nothing more is read.
				if (userDataSize > 0)
				{
					int readSize = 0;
					//    ? ユーザーデータ部分
					UserData.instance.ReadResponceUserData(responseData, userDataSize, ref readSize, ref readIndex);

					if (Debug.isDebugBuild)
					{
						log.AppendLine("Parse UserData size:" + userDataSize + " readSize:" + readSize);
					}
					ReadExtraSize(userDataSize, readSize, ref readIndex);
				}
			}
			else
			{
				if (Debug.isDebugBuild)
				{
					log.AppendLine("Parse None UserData");
				}
			}

			// ユーザーの戦歴
			if (Util.ReadByteToByte(responseData, ref readIndex) > 0)
			{
				//    2 recordSize
				int recordSize = Util.ReadByteToShort(responseData, ref readIndex);
				if (recordSize > 0)
				{
					// The record block keeps its own readSize count, and each read below is
					// guarded by readSize < recordSize. Once the declared size is used up, later
					// fields keep their defaults.
					int readSize = 0;
					int tmpReadSize = 0;
					int tmpReadIndex = 0;

					string userId = string.Empty;
					// The owner id is read as an int and turned into a string for the
					// UserInfoData.GetUserInfo lookup below.
					if (readSize < recordSize)
					{
						tmpReadIndex = readIndex;

						userId = Util.ReadByteToInt(responseData, ref readIndex).ToString();

						readSize += readIndex - tmpReadIndex;

						if (Debug.isDebugBuild)
						{
							log.AppendLine("RecordData userId:" + userId + " readSize:" + readSize);
						}
					}

					// cnt defaults to 0, so if the size runs out before the count, the loops below
					// run zero times.
					int cnt = 0;
					if (readSize < recordSize)
					{
						tmpReadIndex = readIndex;

						cnt = Util.ReadByteToByte(responseData, ref readIndex);

						readSize += readIndex - tmpReadIndex;

						if (Debug.isDebugBuild)
						{
							log.AppendLine("RecordData recordNum:" + cnt + " readSize:" + readSize);
						}
					}

					// Records are filed only for a user that GetUserInfo returns. For any other
					// id, both loops are skipped and the final ReadExtraSize jumps past all
					// entries; for example, recordSize 40 with 6 bytes used by the id and the
					// count skips 34.
					UserInfoData info = UserInfoData.GetUserInfo(userId);
					if (info != null)
					{
						for (int recordCnt = 0;recordCnt < cnt;recordCnt ++)
						{
							// If the size read below is guarded off, recordBinarySize stays 0 and
							// the ReadExtraSize after it doesn't move the cursor.
							int recordBinarySize = 0;
							int tmpReadTargetSize = 0;
							if (readSize < recordSize)
							{
								tmpReadIndex = readIndex;

								recordBinarySize = Util.ReadByteToByte(responseData, ref readIndex);

								readSize += readIndex - tmpReadIndex;
							}

							if (readSize < recordSize)
							{
								// Each entry carries its own 1-byte size. The ReadExtraSize after
								// it realigns to that size even when the entry read was skipped,
								// and readSize then adds that declared size.
								info.ReadResponceRecordData(responseData, recordBinarySize, ref tmpReadTargetSize, ref readIndex);
							}

							ReadExtraSize(recordBinarySize, tmpReadTargetSize, ref readIndex);
							
							// readSize grows by recordBinarySize, matching the bytes the
							// cursor has moved past after ReadExtraSize.
							readSize += recordBinarySize;
						}
					
						// A second count, for the chain-win entries, follows the regular records
						// and reuses cnt.
						if (readSize < recordSize)
						{
							tmpReadIndex = readIndex;

							cnt = Util.ReadByteToByte(responseData, ref readIndex);

							readSize += readIndex - tmpReadIndex;
						}

						// Same steps as the loop above: read the entry size, parse it, realign,
						// then add the size to readSize. Here the parser is
						// ReadResponceChainWinRecordData.
						if (readSize < recordSize)
						{
							for (int winRecordCnt = 0;winRecordCnt < cnt;winRecordCnt ++)
							{
								int recordBinarySize = 0;
								int tmpReadTargetSize = 0;
								if (readSize < recordSize)
								{
									tmpReadIndex = readIndex;
									
									recordBinarySize = Util.ReadByteToByte(responseData, ref readIndex);
									
									readSize += readIndex - tmpReadIndex;
								}
								
								if (readSize < recordSize)
								{
									info.ReadResponceChainWinRecordData(responseData, recordBinarySize, ref tmpReadTargetSize, ref readIndex);
								}
								
								ReadExtraSize(recordBinarySize, tmpReadTargetSize, ref readIndex);
								
								readSize += recordBinarySize;
							}
						}

					}
					else
					{
						if (Debug.isDebugBuild)
						{
							log.AppendLine("Parse RecordData none userInfo userId:" + userId);
						}
					}

					if (Debug.isDebugBuild)
					{
						log.AppendLine("Parse RecordData size:" + recordSize + " readSize:" + readSize);
					}
					// The final realign to recordSize covers an unknown user and any bytes after
					// the last entry.
					ReadExtraSize(recordSize, readSize, ref readIndex);
				}
			}
			else
			{
				if (Debug.isDebugBuild)
				{
					log.AppendLine("Parse None RecordData");
				}
			}

			// ユーザーチケット
			int ticketUserState = Util.ReadByteToByte(responseData, ref readIndex);
			// The ticket block has no separate flag byte. This one byte is both the presence flag
			// and the block size.
			if (ticketUserState > 0)
			{
				int readSize = 0;
				UserData.instance.userTicketData.ReadResponceData(responseData, ticketUserState, ref readSize, ref readIndex);

				if (Debug.isDebugBuild)
				{
					log.AppendLine("Parse TicketData size:" + ticketUserState + " readSize:" + readSize);
				}
				ReadExtraSize(ticketUserState, readSize, ref readIndex);
			}
			else
			{
				if (Debug.isDebugBuild)
				{
					log.AppendLine("Parse None TicketData");
				}
			}

			// 対戦ユーザー情報
			int inRoomUserState = Util.ReadByteToByte(responseData, ref readIndex);
			// Uses the same one-byte flag-and-size layout as the ticket block;
			// GlobalData.instance.inRoomData does the parsing.
			if (inRoomUserState > 0)
			{
				// 1 dataSize 
				//     1 入室情報あるなしフラグ
				//         0 :なし？
				//         1 :あり
				//   byte 入室情報
				//         ある場合の処理
				int readSize = 0;
				GlobalData.instance.inRoomData.ReadResponceData(responseData, inRoomUserState, ref readSize, ref readIndex);

				if (Debug.isDebugBuild)
				{
					log.AppendLine("Parse InRoomData size:" + inRoomUserState + " readSize:" + readSize);
				}
				ReadExtraSize(inRoomUserState, readSize, ref readIndex);
			}
			else
			{
				if (Debug.isDebugBuild)
				{
					log.AppendLine("Parse None InRoomData");
				}
			}

			// 他人のユーザー情報
			if (Util.ReadByteToByte(responseData, ref readIndex) > 0)
			{
				//    2 dataSize
				int dataSize = Util.ReadByteToInt(responseData, ref readIndex);
				if (dataSize > 0)
				{
					int readSize = 0;

					// A new UserInfoData is built for each reply that has this block and is handed
					// to GlobalData.SetUserInfo.
					UserInfoData info = new UserInfoData();
					info.ReadResponce(responseData, dataSize, ref readSize, ref readIndex);

					// 他人のユーザー情報だけど、一時的にGlobalDataに保管
					GlobalData.instance.SetUserInfo(info);

					if (Debug.isDebugBuild)
					{
						log.AppendLine("Parse UserInfoData size:" + dataSize + " readSize:" + readSize);
					}
					ReadExtraSize(dataSize, readSize, ref readIndex);
				}
			}
			else
			{
				if (Debug.isDebugBuild)
				{
					log.AppendLine("Parse None OtherUserData");
				}
			}

			if (Util.ReadByteToByte(responseData, ref readIndex) > 0)
			{
				//    2 dataSize
				int dataSize = Util.ReadByteToShort(responseData, ref readIndex);
				if (dataSize > 0)
				{
					int readSize = 0;

					// The purchase block is filed under the purchase id this request sent. Without
					// CSK_PURCHASE_ID in the form, readSize stays 0 and ReadExtraSize skips the
					// whole block.
					if (dicTypeFormData.ContainsKey(CSK_PURCHASE_ID))
					{
						int purchaseId = (int)dicTypeFormData[CSK_PURCHASE_ID];
 						PurchaseRecordManager.instance.ReadResponce(purchaseId, responseData, dataSize, ref readSize, ref readIndex);
					}

					if (Debug.isDebugBuild)
					{
						log.AppendLine("Parse PreparePurcgaseData size:" + dataSize + " readSize:" + readSize);
					}
					ReadExtraSize(dataSize, readSize, ref readIndex);
				}
			}
			else
			{
				if (Debug.isDebugBuild)
				{
					log.AppendLine("Parse None PreparePurcgaseData");
				}
			}

			int inherifCodeState = Util.ReadByteToByte(responseData, ref readIndex);
			// Another one-byte flag-and-size block. The string read inside it becomes
			// UserData.instance.inheritCode, and readSize is measured from how far the cursor
			// moved.
			if (inherifCodeState > 0)
			{
				//    1 dataSize
				//	  ? 引継ぎコード変換したテキスト
				int readSize = 0;
				int tmpReadIndex = readIndex;

				UserData.instance.inheritCode = Util.ReadByteToString(responseData, ref readIndex);

				readSize += readIndex - tmpReadIndex;

				if (Debug.isDebugBuild)
				{
					log.AppendLine("Parse inheritCode:" + UserData.instance.inheritCode + " size:" + inherifCodeState + " readSize:" + readSize);
				}
				ReadExtraSize(inherifCodeState, readSize, ref readIndex);
			}
			else
			{
				if (Debug.isDebugBuild)
				{
					log.AppendLine("Parse None InheritData");
				}
			}

			// プレゼントデータ系
			if (Util.ReadByteToByte(responseData, ref readIndex) > 0)
			{
				//    2 dataSize
				int dataSize = Util.ReadByteToInt(responseData, ref readIndex);
				// ReadExtraSize runs here even when dataSize is 0. Both sizes are then 0 and the
				// cursor stays where it is.
				int readSize = 0;
				if (dataSize > 0)
				{
					GiftDataManager.instance.ReadResponce(responseData, dataSize, ref readSize, ref readIndex);
				}

				if (Debug.isDebugBuild)
				{
					log.AppendLine("Parse GiftData size:" + dataSize + " readSize:" + readSize);
				}
				ReadExtraSize(dataSize, readSize, ref readIndex);
			}
			else
			{
				if (Debug.isDebugBuild)
				{
					log.AppendLine("Parse None GiftData");
				}
			}

			// メッセージ受け取り状況
			if (Util.ReadByteToByte(responseData, ref readIndex) > 0)
			{
				//	 1 unionCode
				//   2 dataSize
				int dataSize = Util.ReadByteToInt(responseData, ref readIndex);
				// The message status block goes to ServerInfomationManager with the same zero-size
				// handling and realign as the gift block.
				int readSize = 0;
				if (dataSize > 0)
				{
					ServerInfomationManager.instance.ReadResponce(responseData, dataSize, ref readSize, ref readIndex);
				}

				if (Debug.isDebugBuild)
				{
					log.AppendLine("Parse MessageData size:" + dataSize + " readSize:" + readSize);
				}
				ReadExtraSize(dataSize, readSize, ref readIndex);
			}
			else
			{
				if (Debug.isDebugBuild)
				{
					log.AppendLine("Parse None MessageData");
				}
			}

			// ランキング系の処理
			if (Util.ReadByteToByte(responseData, ref readIndex) > 0)
			{
				//    4 dataSize
				int dataSize = Util.ReadByteToInt(responseData, ref readIndex);
				int readSize = 0;
				// Where a ranking is stored comes from the request, not the reply. All three
				// ranking keys must be in the form; otherwise readSize stays 0 and the whole block
				// is skipped.
				if (dicTypeFormData.ContainsKey(CSK_RANKING_TYPE) && dicTypeFormData.ContainsKey(CSK_RANKING_CATEGORY) && dicTypeFormData.ContainsKey(CSK_RANKING_VIEW_TYPE))
				{
					RankingDataManager.RankingCategory category = (RankingDataManager.RankingCategory)(int)dicTypeFormData[CSK_RANKING_CATEGORY];
					RankingDataManager.RankingType type = (RankingDataManager.RankingType)(int)dicTypeFormData[CSK_RANKING_TYPE];
					RankingDataManager.RankingViewType viewType = (RankingDataManager.RankingViewType)(int)dicTypeFormData[CSK_RANKING_VIEW_TYPE];
					// An empty ranking block clears both the player's own ranking data and the
					// ranking list for that category, type and view type.
					if (dataSize > 0)
					{
						RankingDataManager.instance.ReadResponce(category, type, viewType, responseData, dataSize, ref readSize, ref readIndex);
					}
					else
					{
						//指定してきたランキング分だけ削除する
						RankingDataManager.instance.ClearMyRankingData(category, type, viewType);
						RankingDataManager.instance.ClearRankingData(category, type, viewType);
					}
				}
				else
				{
					if (Debug.isDebugBuild)
					{
						log.AppendLine("Parse error RankingData sendParam");
					}
				}
				
				if (Debug.isDebugBuild)
				{
					log.AppendLine("Parse RankingData size:" + dataSize + " readSize:" + readSize);
				}
				ReadExtraSize(dataSize, readSize, ref readIndex);
			}
			else
			{
				if (Debug.isDebugBuild)
				{
					log.AppendLine("Parse None RankingData");
				}
			}

			//フレンド情報
			if (Util.ReadByteToByte(responseData, ref readIndex) > 0)
			{
				//    2 dataSize
				int dataSize = Util.ReadByteToInt(responseData, ref readIndex);
				int readSize = 0;

				// FriendDataManager is called even when dataSize is 0, with that 0 as its size
				// limit.
				FriendDataManager.instance.ReadResponce(responseData, dataSize, ref readSize, ref readIndex);

				if (Debug.isDebugBuild)
				{
					log.AppendLine("Parse FriendData size:" + dataSize + " readSize:" + readSize);
				}
				ReadExtraSize(dataSize, readSize, ref readIndex);
			}
			else
			{
				if (Debug.isDebugBuild)
				{
					log.AppendLine("Parse None FriendData");
				}
			}

			// アイコン情報
			if (Util.ReadByteToByte(responseData, ref readIndex) > 0)
			{
				//    2 dataSize
				int dataSize = Util.ReadByteToInt(responseData, ref readIndex);
				// The icon block is read field by field with the same readTargetSize < dataSize
				// guard as the record block. A short block leaves later fields at their defaults:
				// iconState 0, iconVer -1, iconTextSize 0 and iconData null.
				int readTargetSize = 0;

				int iconState = 0;
				int iconVer = -1;
				int iconTextSize = 0;
				byte[] iconData = null;

				if (readTargetSize < dataSize)
				{
					int tmpReadIndex = readIndex;

					//   1 iconState 0:ユーザー不正らしい、1:アイコンあり、2:アイコンなし
					iconState = Util.ReadByteToByte(responseData, ref readIndex);

					readTargetSize += readIndex - tmpReadIndex;

					if (Debug.isDebugBuild)
					{
						log.AppendLine("Parse icon iconState:" + iconState + " readSize:" + (readIndex - tmpReadIndex));
					}
				}

				if (readTargetSize < dataSize)
				{
					int tmpReadIndex = readIndex;

					//   1 icon_ver
					iconVer = Util.ReadByteToByte(responseData, ref readIndex);

					readTargetSize += readIndex - tmpReadIndex;

					if (Debug.isDebugBuild)
					{
						log.AppendLine("Parse icon iconVer:" + iconVer + " readSize:" + (readIndex - tmpReadIndex));
					}
				}

				if (readTargetSize < dataSize)
				{
					int tmpReadIndex = readIndex;

					//   4 icon_size
					iconTextSize = Util.ReadByteToInt(responseData, ref readIndex);
					
					readTargetSize += readIndex - tmpReadIndex;

					if (Debug.isDebugBuild)
					{
						log.AppendLine("Parse icon iconSize:" + iconTextSize + " readSize:" + (readIndex - tmpReadIndex));
					}
				}

				// iconTextSize, read just before, sets how many bytes ReadByteToBytes takes.
				if (readTargetSize < dataSize)
				{
					int tmpReadIndex = readIndex;

					//   ? icon text
					iconData = Util.ReadByteToBytes(responseData, iconTextSize, ref readIndex);

					readTargetSize += readIndex - tmpReadIndex;

					if (Debug.isDebugBuild)
					{
						log.AppendLine("Parse icon iconData:" + iconData + " readSize:" + (readIndex - tmpReadIndex));
					}
				}

				if (Debug.isDebugBuild)
				{
					log.AppendLine("Parse IconData size:" + dataSize + " readSize:" + readTargetSize);
				}
				ReadExtraSize(dataSize, readTargetSize, ref readIndex);
			}
			else
			{
				if (Debug.isDebugBuild)
				{
					log.AppendLine("Parse None IconData");
				}
			}

			
			
			//baseFlag情報
			int flagDataSize = Util.ReadByteToByte(responseData, ref readIndex);
			// One-byte flag-and-size block parsed by FlagData.
			if (flagDataSize > 0)
			{
				int readSize = 0;
				
				//baseFlagResponce
				FlagData.instance.ReadResponce(responseData, flagDataSize, ref readSize, ref readIndex);
				
				if (Debug.isDebugBuild) {
					log.AppendLine("Parse FlagData size:" + flagDataSize + " readSize:" + readSize);
				}
				ReadExtraSize(flagDataSize, readSize, ref readIndex);
			} else {
				if (Debug.isDebugBuild) {
					log.AppendLine("Parse None FlagData");
				}
			}
				
			
			
			// 広告動画系
			int adMovieDataSize = Util.ReadByteToByte(responseData, ref readIndex);
			// Same layout again, parsed by ServerAdMovieData.
			if (adMovieDataSize > 0)
			{
				int readSize = 0;
				
				ServerAdMovieData.instance.ReadResponce(responseData, adMovieDataSize, ref readSize, ref readIndex);
				
				if (Debug.isDebugBuild)
				{
					log.AppendLine("Parse AdMovie size:" + adMovieDataSize + " readSize:" + readSize);
				}
				ReadExtraSize(adMovieDataSize, readSize, ref readIndex);
			}
			else
			{
				if (Debug.isDebugBuild)
				{
					log.AppendLine("Parse None AdMovie");
				}
			}
			
			
			// アセットバンドル系
			if (Util.ReadByteToByte(responseData, ref readIndex) > 0)
			{
				//    2 dataSize
				int dataSize = Util.ReadByteToInt(responseData, ref readIndex);
				// Nothing is parsed here. readSize stays 0, so ReadExtraSize moves the cursor past
				// the whole asset bundle block.
				if (dataSize > 0)
				{
					int readSize = 0;
					
					if (Debug.isDebugBuild)
					{
						log.AppendLine("Parse AssetBundle size:" + dataSize + " readSize:" + readSize);
					}
					ReadExtraSize(dataSize, readSize, ref readIndex);
				}
			}
			else
			{
				if (Debug.isDebugBuild)
				{
					log.AppendLine("Parse None AssetBundle");
				}
			}
			
			// イベント系
			if (Util.ReadByteToByte(responseData, ref readIndex) > 0)
			{
				//    2 dataSize
				int dataSize = Util.ReadByteToInt(responseData, ref readIndex);
				// The event block is skipped the same way: the read size is 0, so the cursor jumps
				// dataSize bytes.
				if (dataSize > 0)
				{
					int readSize = 0;
					
					if (Debug.isDebugBuild)
					{
						log.AppendLine("Parse EventData size:" + dataSize + " readSize:" + readSize);
					}
					ReadExtraSize(dataSize, readSize, ref readIndex);
				}
			}
			else
			{
				if (Debug.isDebugBuild)
				{
					log.AppendLine("Parse None EventData");
				}
			}

			// ゲーム中共通データ系
			if (Util.ReadByteToByte(responseData, ref readIndex) > 0)
			{
				//    2 dataSize
				int dataSize = Util.ReadByteToInt(responseData, ref readIndex);
				// This is the last section. The cursor's final position is logged in the finally
				// block below.
				if (dataSize > 0)
				{
					int readSize = 0;
					
					GameCommonDataManager.instance.ReadResponce(responseData, dataSize, ref readSize, ref readIndex);

					if (Debug.isDebugBuild)
					{
						log.AppendLine("Parse GameData size:" + dataSize + " readSize:" + readSize);
					}
					ReadExtraSize(dataSize, readSize, ref readIndex);
				}
			}
			else
			{
				if (Debug.isDebugBuild)
				{
					log.AppendLine("Parse None GameData");
				}
			}

		} catch (Exception ex) {
			// throw ex resets the exception's stack trace to this line. StartConnect catches it
			// and sets errorFlg.
			throw ex;
		} finally {
			// Runs on both success and exception, so debug builds log the partial parse and the
			// cursor position where it stopped.
			if (Debug.isDebugBuild) {
				log.AppendLine("ParseResponse Finish readIndex:" + readIndex);
				Debug.Log(log.ToString());
			}
		}
	}


	/// <summary>
	/// 通信エラー時に呼ばれるメソッド
	/// </summary>
	private void ConnectError(WWW www)
	{
		if (Debug.isDebugBuild)
		{
			StringBuilder log = new StringBuilder();
			log.AppendLine("ConnectError error connectType:" + connectType + " retryCnt:" + retryCnt + " msg:" + www.error);
			log.AppendLine("url:" + www.url);
			log.AppendLine("Send Param");

			foreach (KeyValuePair<string, object> data in dicTypeFormData)
			{	
				log.AppendLine("key:" + data.Key + " value:" + data.Value);
			}
			DebugProgressInfo.instance.AppendLine(log.ToString(), true);
		}

		// retryCnt counts retries left, not attempts. Connect with the default 3 sends up to 4
		// requests, and Connect(0) gives up on the first network error.
		if(retryCnt > 0)
		{
			retryCnt--;
			
			// The current coroutine ends once this returns. The new one keeps isDone false and
			// waits one second before resending the same form data.
			StartCoroutine(StartConnect(1.0f));
		}
		else 
		{
			// With no retries left, the network failure is reported through the same fields a
			// server error uses, so callers handle both in one place.
			this.responseCode 	= ResponseCode.ERROR_COMMON;
			this.errorFlg		= true;
			this.isDone			= true;
		}
	}


	//===========================================================
	// * Public functions
	//===========================================================
	public void Init(ConnectType connectType)
	{
		// Call this before each request on a reused object. It resets errorFlg, which StartConnect
		// never clears, and it empties the form left from the previous request.
		this.connectType = connectType;
		this.responseCode = ResponseCode.ERROR_NONE_DEFINED;
		this.isDone = true;
		this.errorFlg = false;

		ClearTypeFormData();
		// Reset here, though Connect overwrites it with its own argument.
		this.retryCnt = DEFAULT_RETRY_CNT;

		// The four listed types are sent without the user id and constants-version prefix. Every
		// other type starts its form with those two fields.
		switch(connectType)
		{
		case ConnectType.BOOT:
		case ConnectType.CREATE_USER:
		case ConnectType.GET_USER_INFO:
		case ConnectType.DEBUG_ADD_TICKET:
			// 共通で送るデータ要素が1つ少ない
			break;
		default:
			//共通部分のデータ作成
			SetTypeFormPrefixData();
			break;
		}
	}

	public void Connect(int retryCnt = DEFAULT_RETRY_CNT)
	{
		// Sets the retry budget only; Init's reset is replaced by this value.
		this.retryCnt = retryCnt;

		// Starts StartConnect without checking isDone. Wait for isDone before calling again,
		// because two running coroutines would share one form and one set of result fields.
		StartCoroutine(StartConnect());
	}

	public void SetTypeFormPrefixData()
	{
		// Clears the form before adding the prefix, so calling this after SetTypeFormData drops
		// fields already set. Init calls it before any caller fields are added.
		dicTypeFormData.Clear();

		// ユーザーID
		SetTypeFormData(CSK_USER_ID, UserData.instance.userInfo.userId);

		// 定数データバージョン
		SetTypeFormData(CSK_SERVER_CONST_VER, GlobalData.instance.serverConstantsData.constVer);

	}


	/// <summary>
	/// Adds or overwrites one field. The value's runtime type decides how CreateForm sends it, and
	/// only byte[], string and int are sent at all.
	/// </summary>
	public void SetTypeFormData(string key, object value)
	{
		if (dicTypeFormData.ContainsKey(key))
		{
			dicTypeFormData[key] = value;
		}
		else
		{
			dicTypeFormData.Add(key, value);
		}
	}

	/// <summary>
	/// Merges a whole dictionary with the same add-or-overwrite rule. Keys absent from data keep
	/// their current values.
	/// </summary>
	public void SetTypeFormData(Dictionary<string, object> data)
	{
		foreach (KeyValuePair<string, object> pair in data)
		{
			if (dicTypeFormData.ContainsKey(pair.Key))
			{
				dicTypeFormData[pair.Key] = pair.Value;
			}
			else
			{
				dicTypeFormData.Add(pair.Key, pair.Value);
			}
		}
	}

	/// <summary>
	/// Empties the form, including the prefix fields that Init set.
	/// </summary>
	public void ClearTypeFormData()
	{
		dicTypeFormData.Clear();
	}

	public static ConnectObject CreateObject()
	{
		// Each call makes a new GameObject named ConnectObject carrying a new component. Awake has
		// already marked it idle when the component is returned.
		GameObject obj = new GameObject("ConnectObject");

		return obj.AddComponent<ConnectObject>();
	}
	
	/// <summary>
	/// 読み込みあまり処理
	/// </summary>
	public static void ReadExtraSize(int readTargetSize, int readSize, ref int readIndex)
	{
		// Moves readIndex by the declared size minus the consumed size. A target of 10 with 7 read
		// skips 3 bytes; a target of 10 with 12 read moves back 2 and logs an overrun in debug
		// builds.
		int extraSize = readTargetSize - readSize;

		readIndex += extraSize;

		if (extraSize < 0 && Debug.isDebugBuild)
		{
			Debug.Log("ReadExtraSize error read over overSize:" + extraSize * -1);
		}
	}

}
