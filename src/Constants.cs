/*
 * Holds shared settings as constants, read-only tables and enums: scene and layer names, time
 * limits, card layout positions, help texts, and store and mail strings. Several tables are keyed
 * by the GameMode, RoundType and HelpIndex enums declared here. CONNECT_SEND_ROUND_TYPE maps each
 * mode and round count to an integer code, which the two lookup methods at the end translate back.
 * Two properties build their values on each read from device and user data: the support mail body
 * and the default user name. Two helpers turn property-key enums into numeric strings.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using ExitGames.Client.Photon;

/// <summary>
/// 定数
/// </summary>
public class Constants
{
	#region アプリ定数
	/// <summary>
	/// アプリバージョン
	/// </summary>
	public const int APP_VERSION = 3;

	/// <summary>
	/// アプリのフレームレートを上げる
	/// MonitorのRefreshRateが60の場合のみ、60が4つ集まる1秒間のカウント
	/// それ以外のRefreshRateの場合、実機では17なら関係ないのか・・・仕様がわからず
	/// unity側のデフォルトのQualitySettings.vSyncCount＝1で関係ないかと思っている流れなので
	/// 試してみる
	/// モニターのリフレッシュレートが他のフレームレートになる場合もあるようだが、サポートされている最大のフレームレートにするのがデフォルトのようなので
	/// -1でいいと思う。
	/// </summary>
	public const int APP_FRAME_RATE = -1;

	/// <summary>
	/// 本番用接続URL
	/// </summary>
	public const string CONNECT_URL_BASE = "http://app.game-server.example/";


	public const string CONNECT_VIEW_STR = "リリース環境";

	/// <summary>
	/// The lobby prefixes in PHOTON_LOBBY_NAME begin with this same text but spell it out
	/// literally, so changing this constant alone does not change them.
	/// </summary>
	public const string CONNECT_LOBBY_PREFIX = "RES_";

	/// <summary>
	/// HPへのリンク
	/// </summary>
	public const string CONNECT_ZENSATRA_HP_URL = "http://www.studio.example/sp/products.html";

	/// <summary>
	/// モバイルPFコード
	/// </summary>
	public const int MOBILE_PF_CODE = 1;


	/// <summary>
	/// サーバー定数バージョン（サーバーと整合性を取る必要あり）
	/// </summary>
	public const int SERVER_CONSTANTS_VERSION = 0;





	/// <summary>
	/// イベントショップIDのなし
	/// </summary>
	public const int NONE_SHOP_ID = -1;





	#region Publish時は必ず本番用をコメント解除

	/// <summary>
	/// レビューのURL（adrではMarketのURLにしないとpopup出ないので、IOSの場合はipnのURLにすること）
	/// </summary>
	public const string REVIEW_URL = "market://details?id=net.jp.zensatra.hanafudavs";

	/// <summary>
	/// アップデートURL（adrではMarketのURLにしないとpopup出ないので、IOSの場合はipnのURLにすること）
	/// </summary>
	public const string UPDATE_URL = "market://details?id=net.jp.zensatra.hanafudavs";

	#endregion

	#endregion




	#region 認証用定数

	/// <summary>
	/// AD認証アプリコード（アプリによって変更）
	/// </summary>
	public const string AD_CONFIG_APP_CODE = "hanafudavs";

	#endregion

	#region Photonサーバー接続用定数
	/// <summary>
	/// Punサーバー接続用バージョン
	/// </summary>
	public const string PUN_CONNECT_VERISON = "v_0.1";

	/// <summary>
	/// Pun送信定数
	/// </summary>
	public const int PUN_SEND_RATE = 20;


	/// <summary>
	/// 指定ルーム突入最大トライ
	/// </summary>
	public const int RETRY_CNT_TARGET_JOIN = 3;


	/// <summary>
	/// ランダムルーム突入最大トライ
	/// </summary>
	public const int RETRY_CNT_RANDOM_JOIN = 3;

	/// <summary>
	/// The embedded newline splits the message into two lines wherever it is displayed.
	/// </summary>
	public const string ERROR_MAX_CCU_REACHED_MESSAGE = "現在サーバーが混み合っています\n時間をおいて接続してください。";
	#endregion

	/// <summary>
	/// カメラの高さ
	/// </summary>
	public const int CAMERA_HEIGHT = 960;

	/// <summary>
	/// カメラの幅
	/// </summary>
	public const int CAMERA_WIDTH = 640;

	/// <summary>
	/// ポーズからのアプリ再開継続
	/// </summary>
	public const float PAUSE_DELAY_EXIT_TIME = 60.0f;

	/// <summary>
	/// シーン：通常起動シーン
	/// </summary>
	public const string SCENE_NAME_BOOT = "Boot";

	/// <summary>
	/// シーン：タイトルシーン
	/// </summary>
	public const string SCENE_NAME_TITLE = "Title";

	/// <summary>
	/// シーン：ロビーシーン
	/// </summary>
	public const string SCENE_NAME_LOBBY = "Lobby";
	/// <summary>
	/// シーン：フレンドロビーシーン
	/// </summary>
	public const string SCENE_NAME_FRIEND_LOBBY = "FriendLobby";
	/// <summary>
	/// シーン：ゲームシーン
	/// </summary>
	public const string SCENE_NAME_GAME = "Game";
	/// <summary>
	/// シーン：フレンドシーン
	/// </summary>
	public const string SCENE_NAME_FRIEND = "Friend";
	/// <summary>
	/// シーン：オプションシーン
	/// </summary>
	public const string SCENE_NAME_OPTION = "Option";
	/// <summary>
	/// シーン：ランキング
	/// </summary>
	public const string SCENE_NAME_RANKING = "Ranking";
	/// <summary>
	/// シーン：成績
	/// </summary>
	public const string SCENE_NAME_RECORD = "Record";
	/// <summary>
	/// シーン：リザルトシーン
	/// </summary>
	public const string SCENE_NAME_RESULT = "Result";
	/// <summary>
	/// シーン：遷移シーン
	/// </summary>
	public const string SCENE_NAME_TRANSITION = "Transition";

	
	/// <summary>
	/// デフォルトシーン遷移時間
	/// </summary>
	public const float DEFAULT_TRANSITION_FADE_TIME = 0.5f;

	/// <summary>
	/// レイヤー名：デフォルト
	/// </summary>
	public const string LAYER_NAME_DEFAULT = "Default";

	/// <summary>
	/// レイヤー名：NGUI
	/// </summary>
	public const string LAYER_NAME_NGUI = "NGUI";

	/// <summary>
	/// レイヤー名：NGUIメイン（カメラ更新する用）
	/// </summary>
	public const string LAYER_NAME_ON_NGUI_MAIN = "OnNGUIMain";

	/// <summary>
	/// レイヤー名：OnNGUI
	/// </summary>
	public const string LAYER_NAME_ON_NGUI = "OnNGUI";

	/// <summary>
	/// アイコン用サイズ
	/// </summary>
	public const int USER_ICON_SIZE = 128;

	#region ユーザーアイコン確認状態

	/// <summary>
	/// 未チェック
	/// </summary>
	public const int USER_ICON_STATE_NONE_CHECK = 1;

	/// <summary>
	/// 利用OK
	/// </summary>
	public const int USER_ICON_STATE_OK = 10;

	/// <summary>
	/// 利用NG
	/// </summary>
	public const int USER_ICON_STATE_NG = 11;

	/// <summary>
	/// 一部が利用NG
	/// </summary>
	public const int USER_ICON_STATE_SOME_NG = 12;

	#endregion

	/// <summary>
	/// UserID未設定状態
	/// </summary>
	public const string NONE_SET_USER_ID = "-1";

	/// <summary>
	/// photon上のNPCとして設定されている値
	/// </summary>
	public const int NPC_PHOTON_ID = -1;

	/// <summary>
	/// NPCのユーザーID
	/// </summary>
	public const string NPC_USER_ID = "-2";

	/// <summary>
	/// 背景スプライトベース
	/// </summary>
	public const string BG_SPRITE_BASE = "Sprites/Common/";

	public const int CAN_RETRY_BORDER_LINE = 2;

	/// <summary>
	/// photonルーム名プレフィックス：通常ロビー（オンライン）
	/// </summary>
	public static readonly Dictionary<GameMode, string> PHOTON_LOBBY_NAME = new Dictionary<GameMode, string>
	{
		 {GameMode.OFFLINE, string.Empty}
		,{GameMode.ONLINE, "RES_DefaultLobby_"}
		,{GameMode.PASSWORD, "RES_PasswordLobby_"}
		,{GameMode.FRIEND, "RES_FriendLobby_"}
	};

	/// <summary>
	/// 画面表示用ゲームモード名
	/// </summary>
	public static readonly Dictionary<GameMode, string> GAME_MODE_NAME = new Dictionary<GameMode, string>
	{
		 {GameMode.OFFLINE, "１人"}
		,{GameMode.ONLINE, "全国"}
		,{GameMode.PASSWORD, "合言葉"}
		,{GameMode.FRIEND, "友達"}
	};

	/// <summary>
	/// クリアカラー
	/// </summary>
	public static readonly Color COLOR_CLEAR = new Color(1f, 1f, 1f, 0f);

	/// <summary>
	/// 設定：X反転
	/// </summary>
	public static Vector3 VECTOR_ONE_X_REVERSE = new Vector3(-1f, 1f, 1f);

	/// <summary>
	/// 設定：Y反転
	/// </summary>
	public static Vector3 VECTOR_ONE_Y_REVERSE = new Vector3(1f, -1f, 1f);

	/// <summary>
	/// 設定：Z反転
	/// </summary>
	public static Vector3 VECTOR_ONE_Z_REVERSE = new Vector3(1f, 1f, -1f);

	/// <summary>
	/// 背景スプライト名リスト
	/// </summary>
	public static readonly List<string> BG_SPRITE_NAMES = new List<string>(){
		 "bg_01"
		,"bg_02"
		,"bg_03"
		,"bg_04"
		,"bg_05"
		,"bg_06"
		,"bg_07"
		,"bg_08"
		,"bg_09"
		,"bg_10"
		,"bg_11"	
		,"bg_12"
	};

	/// <summary>
	/// ラウンド回数定義
	/// </summary>
	public static readonly Dictionary<RoundType, int> ROUND_MAX = new Dictionary<RoundType, int>
	{
		 {RoundType.ROUND_3, 3}
		,{RoundType.ROUND_6, 6}
		,{RoundType.ROUND_12, 12}
	};

	/// <summary>
	/// ラウンド名
	/// </summary>
	public static readonly Dictionary<RoundType, string> ROUND_NAME = new Dictionary<RoundType, string>
	{
		 {RoundType.ROUND_3, "3ヶ月戦"}
		,{RoundType.ROUND_6, "6ヶ月戦"}
		,{RoundType.ROUND_12, "12ヶ月戦"}
	};

	/// <summary>
	/// 送信用ラウンド種別：オフライン
	/// </summary>
	public const int CONNECT_SEND_ROUND_TYPE_OFFLINE_ROUND_3 = 1;
	/// <summary>
	/// Offline codes run 1, 2, 3 in ROUND_3, ROUND_6, ROUND_12 order, and the online and friend
	/// groups below repeat that order from 11 and 21. The tens digit therefore marks the group and
	/// the units digit the round count.
	/// </summary>
	public const int CONNECT_SEND_ROUND_TYPE_OFFLINE_ROUND_6 = 2;
	public const int CONNECT_SEND_ROUND_TYPE_OFFLINE_ROUND_12 = 3;

	/// <summary>
	/// 送信用ラウンド種別：オンライン
	/// </summary>
	public const int CONNECT_SEND_ROUND_TYPE_ONLINE_ROUND_3 = 11;
	/// <summary>
	/// Codes 11 to 13 appear only under GameMode.ONLINE, so GetGameModeFromSendGameType(12) returns
	/// ONLINE and GetRoundTypeFromSendGameType(12) returns ROUND_6.
	/// </summary>
	public const int CONNECT_SEND_ROUND_TYPE_ONLINE_ROUND_6 = 12;
	public const int CONNECT_SEND_ROUND_TYPE_ONLINE_ROUND_12 = 13;

	/// <summary>
	/// 送信用ラウンド種別：フレンド
	/// </summary>
	public const int CONNECT_SEND_ROUND_TYPE_FRIEND_ROUND_3 = 21;
	/// <summary>
	/// CONNECT_SEND_ROUND_TYPE gives these same three codes to both FRIEND and PASSWORD, so a code
	/// from 21 to 23 does not by itself tell those two modes apart.
	/// </summary>
	public const int CONNECT_SEND_ROUND_TYPE_FRIEND_ROUND_6 = 22;
	public const int CONNECT_SEND_ROUND_TYPE_FRIEND_ROUND_12 = 23;

	/// <summary>
	/// 1ゲーム毎ラウンド回数
	/// </summary>
	public static readonly Dictionary<GameMode, Dictionary<RoundType, int>> CONNECT_SEND_ROUND_TYPE = new Dictionary<GameMode, Dictionary<RoundType, int>>
	{
		 {GameMode.OFFLINE, new Dictionary<RoundType, int>{
			 {RoundType.ROUND_3, CONNECT_SEND_ROUND_TYPE_OFFLINE_ROUND_3}
			,{RoundType.ROUND_6, CONNECT_SEND_ROUND_TYPE_OFFLINE_ROUND_6}
			,{RoundType.ROUND_12, CONNECT_SEND_ROUND_TYPE_OFFLINE_ROUND_12}
		}}
		,{GameMode.ONLINE, new Dictionary<RoundType, int>{
			 {RoundType.ROUND_3, CONNECT_SEND_ROUND_TYPE_ONLINE_ROUND_3}
			,{RoundType.ROUND_6, CONNECT_SEND_ROUND_TYPE_ONLINE_ROUND_6}
			,{RoundType.ROUND_12, CONNECT_SEND_ROUND_TYPE_ONLINE_ROUND_12}
		}}
		,{GameMode.FRIEND, new Dictionary<RoundType, int>{
			 {RoundType.ROUND_3, CONNECT_SEND_ROUND_TYPE_FRIEND_ROUND_3}
			,{RoundType.ROUND_6, CONNECT_SEND_ROUND_TYPE_FRIEND_ROUND_6}
			,{RoundType.ROUND_12, CONNECT_SEND_ROUND_TYPE_FRIEND_ROUND_12}
		}}
		,{GameMode.PASSWORD, new Dictionary<RoundType, int>{
			 {RoundType.ROUND_3, CONNECT_SEND_ROUND_TYPE_FRIEND_ROUND_3}
			,{RoundType.ROUND_6, CONNECT_SEND_ROUND_TYPE_FRIEND_ROUND_6}
			,{RoundType.ROUND_12, CONNECT_SEND_ROUND_TYPE_FRIEND_ROUND_12}
		}}
	};

	/// <summary>
	/// NPC最大数（グローバルにする必要があるかはあるかもだが・・・）
	/// </summary>
	public const int ROUND_MAX_NPC = 1;

	/// <summary>
	/// 花札の庭への導線
	/// </summary>
	public const string HELP_URL = "help/index.html";
	/// <summary>
	/// Like HELP_URL these are relative paths, not full addresses; this one also carries a fragment
	/// after the '#'.
	/// </summary>
	public const string HELP_ICON_URL = "help/99.html#99";
	public const string HELP_INHERIT_URL = "help/98.html";

	/// <summary>
	/// 開始待ち制限時間（超過でサーバー切断）
	/// </summary>
	public const float GAME_READY_TIME_LIMIT = 10.0f;

	/// <summary>
	/// ターン待ち制限時間（超過でサーバー切断）
	/// </summary>
	public const float GAME_TURN_TIME_LIMIT = 20.0f;

	/// <summary>
	/// こいこい待ち制限時間（超過で手札0の状態でサーバー切断したことにする）
	/// </summary>
	public const float GAME_KOIKOI_TIME_LIMIT = 15.0f;
	/// <summary>
	/// ホールドしていないのにターンが返ってこない場合の時間（条件：ターン開始かつホールドなし）
	/// エラーログを見る限り60秒はかかっている模様
	/// </summary>
	public const float GAME_STATE_HOLD_ERROR_TURN_LIMIT = 100.0f;
	/// <summary>
	/// ホールドしていないのにゲーム終了が返ってこない場合の時間（条件：YakuOKからのゲーム終了かつホールドなし（引いて遷移するタイプ除く））
	/// エラーログを見る限り60秒はかかっている模様
	/// </summary>
	public const float GAME_STATE_HOLD_ERROR_GAME_END_LIMIT = 180.0f;
	/// <summary>
	/// デフォルト花札カードサイズ（横）
	/// </summary>
	public const float DEFAULT_CARD_WIDTH = 106.0f;

	/// <summary>
	/// デフォルト花札カードサイズ（縦）
	/// </summary>
	public const float DEFAULT_CARD_HEIGHT = 170.0f;

	/// <summary>
	/// 表示ビューワ位置：山
	/// </summary>
	public static readonly Vector3 DECK_VIEWER_POS = new Vector3(-240f, 35f, 0f);

	/// <summary>
	/// 表示ビューワ位置：場
	/// </summary>
	public static readonly Vector3 FIELD_VIEWER_POS = new Vector3(50f, 35f, 0f);

	/// <summary>
	/// 表示ビューワ位置：自分手札
	/// </summary>
	public static readonly Vector3 MY_HAND_VIEWER_POS = new Vector3(0f, -310f, 0f);

	/// <summary>
	/// 表示ビューワ位置：観戦自分手札
	/// </summary>
	public static readonly Vector3 MY_HAND_VIEWER_POS_SPECTOR = new Vector3(0f, -290f, 0f);

	/// <summary>
	/// 表示ビューワ位置：相手手札
	/// </summary>
	public static readonly Vector3 ENEMY_HAND_VIEWER_POS = new Vector3(0f, 380f, 0f);

	/// <summary>
	/// 表示ビューワ位置：自分取得
	/// </summary>
	public static readonly Vector3 MY_GET_VIEWER_POS = new Vector3(-200f, DEFAULT_CARD_HEIGHT * -1f, 0f);

	/// <summary>
	/// 表示ビューワ位置：相手取得
	/// </summary>
	public static readonly Vector3 ENEMY_GET_VIEWER_POS = new Vector3(200f, 240f, 0f);

	/// <summary>
	/// 花札カードスケール値
	/// </summary>
	public static readonly Vector2 DEFAULT_CARD_SCALE = new Vector2(DEFAULT_CARD_WIDTH, DEFAULT_CARD_HEIGHT);

	/// <summary>
	/// 自分手札カードのヒット判定発生範囲（自分が触りやすいようにちょっと大きめにしておく）
	/// </summary>
	public static readonly Vector2 HAND_EDGE_CARD_HIT_SCALE = new Vector2(DEFAULT_CARD_WIDTH * 1.5f, DEFAULT_CARD_HEIGHT);

	/// <summary>
	/// 自分手札カードのヒット判定中心値
	/// </summary>
	public static readonly Vector2 HAND_EDGE_CARD_HIT_CENTER = new Vector2(26f, 0f);

	/// <summary>
	/// スタンプ上限
	/// </summary>
	public const int STAMP_CAP_NUM = 4;

	/// <summary>
	/// スタンプデフォルト値
	/// </summary>
	public static readonly List<StampData.StampType> DEFAULT_STAMP_SET = new List<StampData.StampType>{
		 StampData.StampType.HI
		,StampData.StampType.GET
		,StampData.StampType.GOOD
		,StampData.StampType.CHICKEN
	};


	/// <summary>
	/// ヘルプ：インデックス
	/// </summary>
	public enum HelpIndex : int
	{
		 /// <summary>
		 /// HELP_DATA_TITLE and HELP_DATA_MESSAGE have entries for every member except NONE, so
		 /// indexing either table with NONE throws KeyNotFoundException.
		 /// </summary>
		 NONE
		,OPTION_USER_INFO
		,OPTION_WEB_HELP
		,OPTION_SUPPORT
		,OPTION_INHERIT
		,OPTION_SOUND
		,OPTION_SOUND_BGM
		,OPTION_SOUND_BGM_VOLUME
		,OPTION_SOUND_SE
		,OPTION_SOUND_SE_VOLUME
		,OPTION_VIBRATION
		,OPTION_CARD_OPEN
		,OPTION_VIEW_STAMP
	}

	/// <summary>
	/// ヘルプデータ：タイトル
	/// </summary>
	public static readonly Dictionary<HelpIndex, string> HELP_DATA_TITLE = new Dictionary<HelpIndex, string>
	{
		 {HelpIndex.OPTION_USER_INFO, "ユーザー情報"}
		,{HelpIndex.OPTION_WEB_HELP, "ヘルプ"}
		,{HelpIndex.OPTION_SUPPORT, "お問い合わせ"}
		,{HelpIndex.OPTION_INHERIT, "引き継ぎ"}
		,{HelpIndex.OPTION_SOUND, "サウンド"}
		,{HelpIndex.OPTION_SOUND_BGM, "BGM"}
		,{HelpIndex.OPTION_SOUND_BGM_VOLUME, "BGM 音量"}
		,{HelpIndex.OPTION_SOUND_SE, "SE"}
		,{HelpIndex.OPTION_SOUND_SE_VOLUME, "SE 音量"}
		,{HelpIndex.OPTION_VIBRATION, "振動"}
		,{HelpIndex.OPTION_CARD_OPEN, "手札の公開"}
		,{HelpIndex.OPTION_VIEW_STAMP, "スタンプの表示"}
	};

	/// <summary>
	/// ヘルプデータ：内容
	/// </summary>
	public static readonly Dictionary<HelpIndex, string> HELP_DATA_MESSAGE = new Dictionary<HelpIndex, string>
	{
		 {HelpIndex.OPTION_USER_INFO, "アイコンと名前は不特定多数の\nユーザーから閲覧されますので\n個人情報等を用いないで下さい。\nまた、公序良俗に反した画像、\n不快な画像を使用しないで下さい。\n\n■アイコン画像の設定\nアイコン画像を設定出来ます。\n詳細はアイコン画像をクリック後に\n表示されるヘルプからご確認下さい。\n\n■お名前の設定\n1～8文字で設定出来ます。\n禁止文字を使用している場合は\n設定出来ません。"}
		,{HelpIndex.OPTION_WEB_HELP, "ブラウザを起動しヘルプページを\n表示します。\n\n本アプリの利用規約も、\nヘルプからご確認いただけます。"}
		,{HelpIndex.OPTION_SUPPORT, "メーラーを起動しお問い合わせ用の\nメールを作成します。\n\n作成されたメールの各種情報は\nサポートに必要な情報ですので、\n削除せずに送信してください。\n\n迷惑メールを設定などで返信メールを\n受け取れないことがございます。\n「mail.example」からのメールを\n受け取れるように設定してください。"}
		,{HelpIndex.OPTION_INHERIT, "引き継ぎについて\n\n■お客様コードの確認方法■\n「コード確認」ボタンを押すと\nお客様コードが表示されます。\n\n■引き継ぎ方法■\n「コード入力」ボタンを押すと\n表示されるダイアログに\nお客様コードを入力し、\n実行ボタンを押して下さい。\n\n■注意点■\n一度引き継ぎを行ったお客様コードは\n再度使用することは出来ません。"}
		,{HelpIndex.OPTION_SOUND, "サウンド全体を鳴らすかどうかを\n設定します。"}
		,{HelpIndex.OPTION_SOUND_BGM, "BGMを鳴らすかどうかを\n設定します。"}
		,{HelpIndex.OPTION_SOUND_BGM_VOLUME, "BGMの音量を5段階で\n設定します。"}
		,{HelpIndex.OPTION_SOUND_SE, "SEを鳴らすかどうかを\n設定します。"}
		,{HelpIndex.OPTION_SOUND_SE_VOLUME, "SEの音量を\n5段階で\n設定します。"}
		,{HelpIndex.OPTION_VIBRATION, "振動をさせるかどうかを\n設定します。"}
		,{HelpIndex.OPTION_CARD_OPEN, "ONLINE対戦時に観戦している\nプレイヤーに手札を表示するか\n非表示にするかの設定です。"}
		,{HelpIndex.OPTION_VIEW_STAMP, "OFFにすると対戦中に送信される\nスタンプを表示しなくなります。\n\nブロックしているプレイヤーと\nNGプレイヤーのスタンプは\nこの設定にかかわらず\n表示されません。"}};

	/// <summary>
	/// サポートメールアドレス
	/// </summary>
	public const string SUPPORT_MAIL_ADDRESS = "support@mail.example";

	/// <summary>
	/// サポートメールタイトル
	/// </summary>
	public const string SUPPORT_MAIL_SUBJECT = "お問い合わせ（花札Online）";

	/// <summary>
	/// サポートメール本文
	/// </summary>
	public static string SUPPORT_MAIL_BODY
	{
		// A new string is built on every read, so it reflects the current user name and codes at
		// that moment, and each read allocates again.
		get
		{
			StringBuilder content = new StringBuilder();
			// Fixed greeting and instruction lines come first, then blank lines around the fields
			// the user fills in, then the generated details.
			content.AppendLine("この度は「花札Online」をご遊戯いただき、ありがとうございます。");
			// AppendLine with an empty string writes only a line terminator, which produces the
			// blank lines between sections.
			content.AppendLine(string.Empty);
			content.AppendLine("OnlineIDは変更せずに、以下をご記入ください。");
			content.AppendLine(string.Empty);
			content.AppendLine("あなたのお名前：");
			content.AppendLine(string.Empty);
			content.AppendLine("お問い合わせ内容：");
			content.AppendLine(string.Empty);
			content.AppendLine("※携帯電話の迷惑メール受信設定などを行っておりますと");
			content.AppendLine("返信メールが受け取れないことがございます。");
			content.AppendLine("「mail.example」からのメールを受け取れるように設定してください。");
			content.AppendLine(string.Empty);
			// This line and the ones after it dereference UserData.instance, GlobalData.instance
			// and their members, so reading the property before those are populated throws
			// NullReferenceException.
			content.AppendLine("ゲーム内のお名前:" + UserData.instance.userInfo.userName);
			content.AppendLine("お客様コード：" + UserData.instance.inheritCode);
			content.AppendLine("OnlineID:" + NativeUtilLib.GetUniqueId());
			// Joins the native bundle version with APP_VERSION, giving text of the form
			// "AppVer:<bundle version>/3".
			content.AppendLine("AppVer:" + NativeUtilLib.BundleVersion + "/" + APP_VERSION);
			content.AppendLine("ConstVer:" + GlobalData.instance.serverConstantsData.constVer);
			// Device model and OS text come straight from Unity's SystemInfo, as reported by the
			// running device.
			content.AppendLine("Device:" + SystemInfo.deviceModel + " OS:" + SystemInfo.operatingSystem);

			// AppendLine uses Environment.NewLine, so the line terminators follow the running
			// platform.
			return content.ToString();
		}
	}

	/// <summary>
	/// 送信コード件名
	/// </summary>
	public const string SEND_CODE_SUBJECT = "花札Online お客様コード";

	/// <summary>
	/// 送信コード本文・前
	/// </summary>
	public const string SEND_CODE_FRONT = "お客様コードは「";

	/// <summary>
	/// 送信コード本文・後
	/// </summary>
	public const string SEND_CODE_BACK = "」です。\n大切に保管し、第三者へ教えたり\n公開したりしないでください。";

	/// <summary>
	/// 招待メール件名
	/// </summary>
	public const string INVITE_MAIL_SUBJECT = "花札で対戦しよう！";

	/// <summary>
	/// 招待メール本文
	/// </summary>
	public const string INVITE_MAIL_BODY_FORMAT = "ユーザー名は「{0}」です。\nID「{1}」で検索してね。";

	/// <summary>
	/// 招待ラインメッセージ
	/// </summary>
	public const string INVITE_LINE_MESSAGE_FORMAT = "花札で対戦しよう！ID「{0}」で友達検索してね。";

	/// <summary>
	/// 招待Twitterメッセージ
	/// </summary>
	public const string INVITE_TW_MESSAGE_FORMAT = "花札で対戦しよう！ID「{0}」で友達検索してね。";

	/// <summary>
	/// 商品コード：コイ（3時間）
	/// </summary>
	public const string SHOP_PRODUCT_CODE_LIFE_03 = "jp.zensatra.hfvs.life03";

	/// <summary>
	/// 商品コード：コイ（15時間）
	/// </summary>
	public const string SHOP_PRODUCT_CODE_LIFE_15 = "jp.zensatra.hfvs.life15";

	/// <summary>
	/// 商品コード：コイ（30時間）
	/// </summary>
	public const string SHOP_PRODUCT_CODE_LIFE_30 = "jp.zensatra.hfvs.life30";

	/// <summary>
	/// 商品コード：リトライチケット
	/// </summary>
	public const string SHOP_PRODUCT_CODE_RETRY = "jp.zensatra.hfvs.retry";

	/// <summary>
	/// 他アプリバナー広告ID：花札MIYABI
	/// </summary>
	public const string OTHER_APP_ID_MIYABI = "net.jp.zensatra.hanafuda";
	/// <summary>
	/// Holds the same identifier string as the constant on the line before it.
	/// </summary>
	public const string OTHER_APP_STORE_URL_MIYABI = "net.jp.zensatra.hanafuda";

	/// <summary>
	/// 他アプリバナー広告タイトル：花札MIYABI
	/// </summary>
	public const string OTHER_APP_TITLE_MIYABI = "花札MIYABI";

	/// <summary>
	/// 他アプリバナー広告メッセージ：花札MIYABI
	/// </summary>
	public const string OTHER_APP_MESSAGE_MIYABI = "花札の練習に「花札ＭＩＹＡＢＩ」は\nいかがでしょうか？\n\n「花札ＯＮＬＩＮＥ」と同じ極上の操作感、\n溢れる臨場感、圧倒的なクオリティ。\n日常の喧騒を忘れ、”MIYABI”な\n心地良さを存分に味わってください。";

	/// <summary>
	/// フレンド検索状態
	/// </summary>
	public enum FriendState : int
	{
		/// <summary>
		/// Values are explicit, so reordering or inserting members does not change the existing
		/// numbers; the gaps between 2 and 5 and between 6 and 10 are kept as written.
		/// </summary>
		NONE = 0,
		CANCEL = 1,							//キャンセル
		CANCELLED = 2,						//キャンセルされた
		REQUEST = 5,						//フレンド申請
		REQUESTED = 6,						//フレンド承認待ち
		OK = 10
	}

	/// <summary>
	/// ブロック状態
	/// </summary>
	public enum BlockState : int
	{
		/// <summary>
		/// Values come from position, 0 to 3, so inserting a member anywhere but the end renumbers
		/// the ones after it.
		/// </summary>
		NONE,				// なし
		OWN,				// 自分ブロック
		OTHER,				// 相手ブロック
		EACH_OTHER			// お互いブロック
	}

	/// <summary>
	/// ゲーム終了種別
	/// </summary>
	public enum GameResultType : int
	{
		/// <summary>
		/// NONE is pinned to 0 and the rest count up from it, so WIN is 1 and BOOT_IN_ROOM is 5.
		/// </summary>
		NONE = 0,							//なし
		WIN,								//勝ち
		LOSE,								//負け
		DRAW,								//引き分け
		BOOT_LOSE,							//強制退室による負け
		BOOT_IN_ROOM						//部屋内で強制退室された
	}

	/// <summary>
	/// カスタムプロパティキー
	/// </summary>
	public enum CustomPropertyKey : int
	{
		/// <summary>
		/// GetCustomPropertyKey turns these positions into key strings, ROUND_TYPE becoming "0" and
		/// PASSWORD "5", so moving a member changes the key its value is stored under.
		/// </summary>
		ROUND_TYPE,						//ラウンドタイプ
		USER_ID,							//ユーザーID
		USER_NAME,							//ユーザー名
		CHAIN_WIN_NUM,						//連勝数
		PERMISSION_USER_ID,					//部屋入り許可ユーザーID
		PASSWORD,							//パスワード
	}

	/// <summary>
	/// プレイヤーカスタムプロパティーキー
	/// </summary>
	public enum PlayerCustomPropertyKey : int
	{
		/// <summary>
		/// GetPlayerCustomPropertyKey maps these members to "0" through "4", the same strings as
		/// the first five CustomPropertyKey members, so a key string alone does not show which enum
		/// it came from.
		/// </summary>
		PLAYER_ID,						//プレイヤーID
		PLAYER_NAME,						//プレイヤー名	
		PLAYER_STATE,						//プレイヤーステータス
		GAME_STATE,
		OPEN_HAND_FLG
	}

	/// <summary>
	/// フラグ状態
	/// </summary>
	public enum FlagState : int
	{
		/// <summary>
		/// OFF is 0 and ON is 1, so casting to int gives a 0/1 flag value.
		/// </summary>
		OFF,
		ON
	}

	/// <summary>
	/// Uses the enum's integer value rather than its name, so CustomPropertyKey.USER_NAME becomes
	/// "2".
	/// </summary>
	public static string GetCustomPropertyKey(CustomPropertyKey key)
	{
		return ((int)key).ToString();
	}

	/// <summary>
	/// Same conversion for player keys, e.g. PlayerCustomPropertyKey.GAME_STATE becomes "3".
	/// </summary>
	public static string GetPlayerCustomPropertyKey(PlayerCustomPropertyKey key)
	{
		return ((int)key).ToString();
	}



	/// <summary>
	/// gameModeEnum
	/// </summary>
	public enum GameMode : int
	{
		/// <summary>
		/// Key type of PHOTON_LOBBY_NAME, GAME_MODE_NAME and CONNECT_SEND_ROUND_TYPE, and each of
		/// those tables has an entry for all four members.
		/// </summary>
		OFFLINE,
		ONLINE,
		PASSWORD,
		FRIEND
	}

	/// <summary>
	/// ラウンド種別
	/// </summary>
	public enum RoundType : int
	{
		/// <summary>
		/// ROUND_MAX turns these members into 3, 6 and 12 rounds and ROUND_NAME into display
		/// labels; both tables cover all three members.
		/// </summary>
		ROUND_3,
		ROUND_6,
		ROUND_12
	}



	#region 継続必須系

	/// <summary>
	/// ユーザーデフォルトネーム
	/// </summary>
	public static string DEFAULT_USER_NAME {
		// Computed from SystemInfo.deviceModel on every read, not cached.
		get {
			string name = SystemInfo.deviceModel;

			// Only the space character is removed; tabs and other whitespace stay.
			name = name.Replace(" ", string.Empty);

			// Keeps at most 8 characters, e.g. "AB CD EFG HI" becomes "ABCDEFGHI" and then
			// "ABCDEFGH"; a name of 8 or fewer characters after removing spaces is returned whole.
			if (name.Length > 8) {
				name = name.Substring(0, 8);
			}

			return name;
		}
	}

	/// <summary>
	/// サーバー情報取得用ID
	/// </summary>
	public enum ServerFlgTrgID : int
	{
		/// <summary>
		/// By position NONE is 0 and REVIEW is 1.
		/// </summary>
		NONE,		// なし
		REVIEW,		// レビュー
	}

	/// <summary>
	/// SendGameTypeからゲームモードを取得
	/// </summary>
	/// <param name="targetSendGameType"></param>
	public static GameMode GetGameModeFromSendGameType(int targetSendGameType)
	{
		// Scans every mode's code table and returns the first mode that contains the code. For 21
		// to 23, which FRIEND and PASSWORD share, the result depends on the dictionary's
		// enumeration order.
		foreach (var dic in CONNECT_SEND_ROUND_TYPE)
		{
			foreach (var roundType in dic.Value.Values)
			{
				// Only the code values are compared here; the RoundType keys of the inner table
				// play no part.
				if (targetSendGameType == roundType)
					return dic.Key;
			}
		}

		// Any code found in no table, such as 0, falls back to OFFLINE, and the caller cannot
		// distinguish this from a real offline code.
		return Constants.GameMode.OFFLINE;
	}

	/// <summary>
	/// SendGameTypeからRoundTypeを取得
	/// </summary>
	/// <param name="targetSendGameType"></param>
	public static RoundType GetRoundTypeFromSendGameType(int targetSendGameType)
	{
		// Searches every mode's table for the code. Each mode uses the same RoundType for matching
		// units digits, e.g. 3, 13 and 23 all give ROUND_12, so the codes shared by FRIEND and
		// PASSWORD cause no ambiguity here.
		foreach (var dic in CONNECT_SEND_ROUND_TYPE.Values)
		{
			foreach (var data in dic)
			{
				if (targetSendGameType == data.Value)
					return data.Key;
			}
		}

		// Unknown codes fall back to ROUND_3, the same result as a real ROUND_3 code.
		return Constants.RoundType.ROUND_3;
	}
	#endregion
}
