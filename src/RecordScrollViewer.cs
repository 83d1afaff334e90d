/*
 * Builds a scrolling record screen for one user. Init reads that user's per-game-type win, loss,
 * draw, mon and chain records plus shared view values, then creates one row object for each
 * caption or statistic under this grid object. The national total rows are created first with zero
 * and filled in only after the online loop has summed or maxed the figures for each round length,
 * so those rows must exist before the loop's results are written to them. Every row is stored in
 * containers under its caption text joined to its row label, and SetClickActionEnable later walks
 * that collection. CreateObject instantiates and attaches the prefab; Init then lays out the grid
 * through SetReposition.
 */
using UnityEngine;
using System.Collections.Generic;

public class RecordScrollViewer : MonoBehaviour {

	const string TOTAL_CAPTION = "全国 総合";
	const string TOTAL_MON_NUM = "総合獲得文";

	const string TOTAL_NOW_RANK = "今の順位";
	const string TOTAL_MAX_RANK = "最高順位";

	const string TOTAL_NOW_CHAIN_NUM = "現在連勝数";
	const string TOTAL_MAX_CHAIN_NUM = "最大連勝数";

	const string TOTAL_GRADE = "総合段位";

	const string TOTAL_KOIKOI = "総合こいこい数";
	const string TOTAL_ROUND_KOIKOI = "月の最大こいこい数";

	const string TOTAL_KOIKOI_RATE = "こいこい率";

	const string TOTAL_MOST_ROUND_MODE = "最多 月戦";

	const string TOTAL_BATTLE_NUM = "対戦 回数";
	const string TOTAL_WIN_RATE = "対戦 勝率";
	const string TOTAL_WIN_NUM = "対戦 勝利回数";
	const string TOTAL_LOSE_NUM = "対戦 敗北回数";
	const string TOTAL_DRAW_NUM = "対戦 引分回数";

	const string TOTAL_ROUND_WIN_RATE = "月 勝率";
	const string TOTAL_ROUND_WIN_NUM = "月 勝利回数";
	const string TOTAL_ROUND_LOSE_NUM = "月 敗北回数";
	const string TOTAL_ROUND_DRAW_NUM = "月 引分回数";

	const string ONLINE_MON_NUM_TITLE = "総合獲得文";

	const string ONLINE_NOW_CHAIN_WIN_NUM_TITLE = "現在連勝数";
	const string ONLINE_MAX_CHAIN_WIN_NUM_TITLE = "最大連勝数";
	const string ONLINE_GREAD_TITLE = "段位";

	const string ONLINE_BATTLE_NUM_TITLE = "対戦 回数";

	const string ONLINE_WIN_RATE_TITLE = "対戦 勝率";
	const string ONLINE_WIN_NUM_TITLE = "対戦 勝利回数";
	const string ONLINE_LOSE_NUM_TITLE = "対戦 敗北回数";
	const string ONLINE_DRAW_NUM_TITLE = "対戦 引分回数";

	const string FRIEND_CAPTION = "合言葉＆友達と対戦";

	const string FRIEND_BATTLE_NUM = "対戦 回数";

	const string FRIEND_WIN_RATE_TITLE = "対戦 勝率";
	const string FRIEND_WIN_NUM_TITLE = "対戦 勝利回数";
	const string FRIEND_LOSE_NUM_TITLE = "対戦 敗北回数";
	const string FRIEND_DRAW_NUM_TITLE = "対戦 引分回数";

	const string FRIEND_REQUEST_NUM = "友達申請数";
	const string FRIEND_OK_NUM = "友達承認数";
	const string FRIEND_BLOCK_NUM = "ブロック数";

	/// <summary>
	/// Only the y component is read, by SetReposition, which shifts the grid down by half of it: 70
	/// / 2 = 35 units.
	/// </summary>
	private static readonly Vector3 CELL_SIZE = new Vector3( 640, 70, 1 );

	/// <summary>
	/// Chooses the caption style for each online round length. Init indexes it with every round
	/// type that VIEW_DATA lists for ONLINE, so a round type added there needs an entry here or the
	/// lookup throws KeyNotFoundException.
	/// </summary>
	private Dictionary<Constants.RoundType,RecordScrollContainer.CaptionType> ONLINE_ROUND_CAPTION = new Dictionary<Constants.RoundType,RecordScrollContainer.CaptionType>{
		{ Constants.RoundType.ROUND_3, RecordScrollContainer.CaptionType.ONLINE_ROND_3 },
		{ Constants.RoundType.ROUND_6, RecordScrollContainer.CaptionType.ONLINE_ROND_6 },
		{ Constants.RoundType.ROUND_12, RecordScrollContainer.CaptionType.ONLINE_ROND_12 }
	};

	/// <summary>
	/// Round types iterated per mode. Each is turned into an integer game-type key through
	/// Constants.CONNECT_SEND_ROUND_TYPE before userRecordData is looked up.
	/// </summary>
	private static readonly Dictionary<Constants.GameMode,List<Constants.RoundType>> VIEW_DATA = new Dictionary<Constants.GameMode, List<Constants.RoundType>>{
		{ Constants.GameMode.ONLINE, new List<Constants.RoundType>{ Constants.RoundType.ROUND_3, Constants.RoundType.ROUND_6, Constants.RoundType.ROUND_12 } },
		{ Constants.GameMode.PASSWORD, new List<Constants.RoundType>{ Constants.RoundType.ROUND_3, Constants.RoundType.ROUND_6, Constants.RoundType.ROUND_12 } },
		{ Constants.GameMode.FRIEND, new List<Constants.RoundType>{ Constants.RoundType.ROUND_3, Constants.RoundType.ROUND_6, Constants.RoundType.ROUND_12 } }
	};

	/// <summary>
	/// User whose records Init shows; holds "-1" until Init stores the id it is given.
	/// </summary>
	private string targetUserId = "-1";

	/// <summary>
	/// Every row created by Init, keyed by caption text plus row label, with a caption row keyed by
	/// its caption alone. Dictionary.Add throws on a repeated key, so rows within one section need
	/// distinct labels. The total rows are looked up again by these same keys when their values are
	/// set later.
	/// </summary>
	private Dictionary<string,RecordScrollContainer> containers = new Dictionary<string,RecordScrollContainer>();

	/// <summary>
	/// Pairs a stamp type with how often it was sent, so the types can be sorted by count and the
	/// top three shown.
	/// </summary>
	private class StampSortData
	{
		public StampData.StampType stampType;
		public int num;

		public StampSortData( StampData.StampType stampType, int num )
		{
			this.stampType = stampType;
			this.num = num;
		}
	}

	/// <summary>
	/// Asks the UIGrid on this same object to lay out its children again and moves the grid down by
	/// half a cell height. It needs a UIGrid component on this object, and Init calls it once after
	/// all rows exist.
	/// </summary>
	private void SetReposition()
	{
		UIGrid grid = gameObject.GetComponent<UIGrid>();
		grid.repositionNow = true;
		transform.localPosition = transform.localPosition + ( Vector3.down * CELL_SIZE.y / 2 );
	}

	/// <summary>
	/// Reads the target user's record dictionaries and the common view data, then creates rows in
	/// this order: national totals, the top online stamps, one block per online round length, the
	/// combined friend and password section with its top stamps, and friend counts. Each row goes
	/// into containers through Add, so a second call to Init on the same object throws on the first
	/// repeated key.
	/// </summary>
	public void Init( UIScrollView uiScrollView, string targetUserId )
	{
		this.targetUserId = targetUserId;
		UserInfoData userInfoData = UserInfoData.GetUserInfo(targetUserId);

		// Both dictionaries are keyed by the integer game type from
		// Constants.CONNECT_SEND_ROUND_TYPE. A missing key means there is no record for that game
		// type, and its figures stay at zero.
		Dictionary<int,UserRecordChainWinData> userRecordChainWinData = userInfoData.dicUserRecordChainWinData;
		Dictionary<int,UserRecordBaseData> userRecordData = userInfoData.dicUserRecordData;

		// Supplies every value read through GetViewData below. A null result counts as zero, or
		// for stamps it skips the stamp rows.
		GameCommonData data = GameCommonDataManager.instance.GetGameCommonData( targetUserId );

		// 全国総合

		string captionName = string.Empty;
		// captionName keeps the national total caption until the friend section reassigns it.
		// Every total row key, including the keys used by SetValue later, is built from it.
		string recordName = string.Empty;
		RecordScrollContainer container = null;

		captionName = TOTAL_CAPTION;
		container = RecordScrollContainer.CreateObject( gameObject );
		container.InitCaption( uiScrollView, RecordScrollContainer.CaptionType.ONLINE_TOTAL );
		containers.Add( captionName, container );

		// 総合獲得文
		recordName = TOTAL_MON_NUM;
		container = RecordScrollContainer.CreateObject( gameObject );
		// Total rows start at zero; their real values are set near the end of Init, once the
		// online loop has accumulated them.
		container.InitRecord( uiScrollView, recordName, RecordScrollContainer.RecordUnitType.MON, 0 );
		containers.Add( captionName + recordName, container );

		// 現在連勝数
		recordName = TOTAL_NOW_CHAIN_NUM;
		container = RecordScrollContainer.CreateObject( gameObject );
		container.InitRecord( uiScrollView, recordName, RecordScrollContainer.RecordUnitType.CHAIN, 0 );
		containers.Add( captionName + recordName, container );

		// 最大連勝
		recordName = TOTAL_MAX_CHAIN_NUM;
		container = RecordScrollContainer.CreateObject( gameObject );
		container.InitRecord( uiScrollView, recordName, RecordScrollContainer.RecordUnitType.CHAIN, 0 );
		containers.Add( captionName + recordName, container );

		// 総合段位
		recordName = TOTAL_GRADE;
		container = RecordScrollContainer.CreateObject( gameObject );
		container.InitRecord( uiScrollView, recordName, RecordScrollContainer.RecordUnitType.GREAD, 0 );
		containers.Add( captionName + recordName, container );

		// 総合こいこい
		recordName = TOTAL_KOIKOI;
		container = RecordScrollContainer.CreateObject( gameObject );
		container.InitRecord( uiScrollView, recordName, RecordScrollContainer.RecordUnitType.NUM, 0 );
		containers.Add( captionName + recordName, container );


		recordName = TOTAL_ROUND_KOIKOI;
		container = RecordScrollContainer.CreateObject( gameObject );
		container.InitRecord( uiScrollView, recordName, RecordScrollContainer.RecordUnitType.NUM, 0 );
		containers.Add( captionName + recordName, container );

		// 最多　月戦
		recordName = TOTAL_MOST_ROUND_MODE;
		container = RecordScrollContainer.CreateObject( gameObject );
		container.InitRecord( uiScrollView, recordName, RecordScrollContainer.RecordUnitType.ROUND, 0 );
		containers.Add( captionName + recordName, container );

		// 対戦　回数
		recordName = TOTAL_BATTLE_NUM;
		container = RecordScrollContainer.CreateObject( gameObject );
		container.InitRecord( uiScrollView, recordName, RecordScrollContainer.RecordUnitType.NUM, 0 );
		containers.Add( captionName + recordName, container );

		// 対戦　勝率
		recordName = TOTAL_WIN_RATE;
		container = RecordScrollContainer.CreateObject( gameObject );
		container.InitRecord( uiScrollView, recordName, RecordScrollContainer.RecordUnitType.PERCENT, 0 );
		containers.Add( captionName + recordName, container );

		// 対戦　勝利回数
		recordName = TOTAL_WIN_NUM;
		container = RecordScrollContainer.CreateObject( gameObject );
		container.InitRecord( uiScrollView, recordName, RecordScrollContainer.RecordUnitType.NUM, 0 );
		containers.Add( captionName + recordName, container );

		// 対戦　敗北回数
		recordName = TOTAL_LOSE_NUM;
		container = RecordScrollContainer.CreateObject( gameObject );
		container.InitRecord( uiScrollView, recordName, RecordScrollContainer.RecordUnitType.NUM, 0 );
		containers.Add( captionName + recordName, container );

		// 対戦　引分回数
		recordName = TOTAL_DRAW_NUM;
		container = RecordScrollContainer.CreateObject( gameObject );
		container.InitRecord( uiScrollView, recordName, RecordScrollContainer.RecordUnitType.NUM, 0 );
		containers.Add( captionName + recordName, container );



		// 月　勝率
		recordName = TOTAL_ROUND_WIN_RATE;
		container = RecordScrollContainer.CreateObject( gameObject );
		container.InitRecord( uiScrollView, recordName, RecordScrollContainer.RecordUnitType.PERCENT, 0 );
		containers.Add( captionName + recordName, container );

		// 月　勝利回数
		recordName = TOTAL_ROUND_WIN_NUM;
		container = RecordScrollContainer.CreateObject( gameObject );
		container.InitRecord( uiScrollView, recordName, RecordScrollContainer.RecordUnitType.NUM, 0 );
		containers.Add( captionName + recordName, container );

		// 月　敗北回数
		recordName = TOTAL_ROUND_LOSE_NUM;
		container = RecordScrollContainer.CreateObject( gameObject );
		container.InitRecord( uiScrollView, recordName, RecordScrollContainer.RecordUnitType.NUM, 0 );
		containers.Add( captionName + recordName, container );

		// 月　引分回数
		recordName = TOTAL_ROUND_DRAW_NUM;
		container = RecordScrollContainer.CreateObject( gameObject );
		container.InitRecord( uiScrollView, recordName, RecordScrollContainer.RecordUnitType.NUM, 0 );
		containers.Add( captionName + recordName, container );

		// スタンプ回数
		List<StampSortData> sortList = new List<StampSortData>();
		// The cast throws if the stored value is some other type. A null value skips the online
		// stamp rows entirely.
		GameCommonData.StampRecordData stampData = (GameCommonData.StampRecordData)data.GetViewData( GameCommonData.Type.ONLINE_PUSH_STAMP_NUM );
		if( stampData != null )
		{
			foreach( StampData.StampType stampType in System.Enum.GetValues( typeof( StampData.StampType ) ) )
			{
				// Only stamp types that StampDataManager reports as pushable are counted, and
				// types sent zero times are left out, so fewer than three stamp rows may appear.
				if( !StampDataManager.isPushStamp( stampType ) ) continue;

				int num = stampData.GetPushNum( stampType );
				if( num == 0 ) continue;

				StampSortData sortData = new StampSortData( stampType, num );
				sortList.Add( sortData );

			}

			// Sorts by count, highest first: counts 4, 9, 2 become 9, 4, 2. List.Sort is not
			// stable, so the order of equal counts is not fixed.
			sortList.Sort( ( a, b ) => { return b.num - a.num; } ); // 降順

			for( int i = 0; i < 3 && i < sortList.Count; i++ )
			{
				StampSortData sortData = sortList[i];

				// Labels run from "No.1 スタンプ" to "No.3 スタンプ". Because they carry the total caption
				// as prefix, they cannot clash with the friend section's stamp rows, which use the
				// friend caption.
				recordName = "No." + ( i + 1 ) + " スタンプ";
				container = RecordScrollContainer.CreateObject( gameObject );
				container.InitStamp( uiScrollView, recordName, sortData.num, sortData.stampType );
				containers.Add( captionName + recordName, container );

			}

		}


		// Reused holder for GetViewData results. Each value is unboxed with (int), which requires
		// it to be a boxed int.
		object lDataValue = null;

		int maxRoundPlayNum = 0;

		int monNum = 0;
		// Current and best chain totals are maxima over the round lengths, not sums, while the
		// mon, koikoi and battle counts below are summed.
		int MAX_nowChainWinNum = 0;
		int MAX_chainWinNum = 0;
		int allKoikoiNum = 0;
		int MAX_roundKoikoiNum = 0;

		lDataValue = data.GetViewData( GameCommonData.Type.ONLINE_ROUND_KOIKOI_NUM );
		if( lDataValue != null ) MAX_roundKoikoiNum = (int) lDataValue;

		int battleAllNum = 0;
		int winAllNum = 0;
		int loseAllNum = 0;
		int drawAllNum = 0;

		lDataValue = data.GetViewData( GameCommonData.Type.ONLINE_ROUND_WIN_NUM );
		// Round (月) win, loss and draw totals come straight from the view data, not from
		// userRecordData. Their sum is the divisor for the round win rate.
		int winRoundAllNum = lDataValue == null ? 0 : (int) lDataValue;

		lDataValue = data.GetViewData( GameCommonData.Type.ONLINE_ROUND_LOSE_NUM );
		int loseRoundAllNum = lDataValue == null ? 0 : (int) lDataValue;

		lDataValue = data.GetViewData( GameCommonData.Type.ONLINE_ROUND_DRAW_NUM );
		int drawRoundAllNum = lDataValue == null ? 0 : (int) lDataValue;

		int roundAllNum = winRoundAllNum + loseRoundAllNum + drawRoundAllNum;

		// 最多月戦
		Constants.RoundType MAX_PlayRoundMode = Constants.RoundType.ROUND_3;;
		int numRound = 0;

		// 月戦数の取得
		lDataValue = data.GetViewData( GameCommonData.Type.ONLINE_PLAY_ROUND_MODE_3 );
		// Picks the round length with the most plays. The strict > keeps the earlier, shorter
		// length on ties and leaves ROUND_3 when all counts are zero or missing. Counts of 5, 5, 2
		// for lengths 3, 6 and 12 give ROUND_3; counts of 1, 4, 4 give ROUND_6.
		numRound = lDataValue == null ? 0 : (int) lDataValue;

		if( numRound > maxRoundPlayNum )
		{
			MAX_PlayRoundMode = Constants.RoundType.ROUND_3;
			maxRoundPlayNum = numRound;
		}

		lDataValue = data.GetViewData( GameCommonData.Type.ONLINE_PLAY_ROUND_MODE_6 );
		numRound = lDataValue == null ? 0 : (int) lDataValue;

		if( numRound > maxRoundPlayNum )
		{
			MAX_PlayRoundMode = Constants.RoundType.ROUND_6;
			maxRoundPlayNum = numRound;
		}

		lDataValue = data.GetViewData( GameCommonData.Type.ONLINE_PLAY_ROUND_MODE_12 );
		numRound = lDataValue == null ? 0 : (int) lDataValue;

		if( numRound > maxRoundPlayNum )
		{
			MAX_PlayRoundMode = Constants.RoundType.ROUND_12;
			maxRoundPlayNum = numRound;
		}

		// オンライン対戦 (個別 回数、段位、勝率)

		foreach( Constants.RoundType roundType in VIEW_DATA[ Constants.GameMode.ONLINE ] )
		{

			// Converts the round length into the integer game type that keys both record
			// dictionaries. A round type absent from this mapping throws KeyNotFoundException.
			int connectRoundType = Constants.CONNECT_SEND_ROUND_TYPE[ Constants.GameMode.ONLINE ][ roundType ];

			string captionName2 = string.Empty;

			string recordName2 = string.Empty;

			RecordScrollContainer container2 = null;

			// The per-round figures reset to zero on each pass, so a round length with no record
			// still gets a full block of zero rows.
			int getMonNum = 0;
			int chainWinNum = 0;
			int chainWinMax = 0;
			int battleNum = 0;
			int winNum = 0;
			int loseNum = 0;
			int drawNum = 0;

			if( userRecordChainWinData.ContainsKey( connectRoundType ) )
			{
				chainWinNum = userRecordChainWinData[ connectRoundType ].chainWinNum;
				chainWinMax = userRecordChainWinData[ connectRoundType ].chainWinMax;

				// Example: current chains of 2, 5 and 1 across the three lengths give a total
				// current chain of 5.
				if( MAX_nowChainWinNum < chainWinNum ) MAX_nowChainWinNum = chainWinNum;
				if( MAX_chainWinNum < chainWinMax ) MAX_chainWinNum = chainWinMax;

			}

			if( userRecordData.ContainsKey( connectRoundType ) )
			{

				getMonNum = userRecordData[ connectRoundType ].getMonNum;

				winNum = userRecordData[ connectRoundType ].winNum;
				loseNum = userRecordData[ connectRoundType ].loseNum;
				drawNum = userRecordData[ connectRoundType ].drawNum;

				// Battles are derived as win + lose + draw rather than read, e.g. 6 + 3 + 1 = 10,
				// and each part is also added into the national totals.
				battleNum = winNum + loseNum + drawNum;
				battleAllNum += battleNum;
				winAllNum += winNum;
				loseAllNum += loseNum;
				drawAllNum += drawNum;

				monNum += getMonNum;

				allKoikoiNum += userRecordData[ connectRoundType ].koikoiNum;

			}

			// The caption key is the mode name, a space and the round name. These keys differ for
			// each round length, so the same row labels can repeat across blocks without clashing
			// in containers.
			captionName2 = Constants.GAME_MODE_NAME[ Constants.GameMode.ONLINE ] + " " + Constants.ROUND_NAME[ roundType ];

			container2 = RecordScrollContainer.CreateObject( gameObject );
			container2.InitCaption( uiScrollView, ONLINE_ROUND_CAPTION[ roundType ] );
			containers.Add( captionName2, container2 );

			// 総合獲得文
			recordName2 = ONLINE_MON_NUM_TITLE;
			container2 = RecordScrollContainer.CreateObject( gameObject );
			container2.InitRecord( uiScrollView, recordName2, RecordScrollContainer.RecordUnitType.MON, getMonNum );
			containers.Add( captionName2 + recordName2, container2 );


			// 現在連勝数
			recordName2 = ONLINE_NOW_CHAIN_WIN_NUM_TITLE;
			container2 = RecordScrollContainer.CreateObject( gameObject );
			container2.InitRecord( uiScrollView, recordName2, RecordScrollContainer.RecordUnitType.CHAIN, chainWinNum );
			containers.Add( captionName2 + recordName2, container2 );

			// 最大連勝数
			recordName2 = ONLINE_MAX_CHAIN_WIN_NUM_TITLE;
			container2 = RecordScrollContainer.CreateObject( gameObject );
			container2.InitRecord( uiScrollView, recordName2, RecordScrollContainer.RecordUnitType.CHAIN, chainWinMax );
			containers.Add( captionName2 + recordName2, container2 );

			// 段位
			recordName2 = Constants.ROUND_NAME[ roundType ] + ONLINE_GREAD_TITLE;
			// The label has the round name prepended, and the grade row is fed chainWinMax, the
			// same value as the best-chain row above it.
			container2 = RecordScrollContainer.CreateObject( gameObject );
			container2.InitRecord( uiScrollView, recordName2, RecordScrollContainer.RecordUnitType.GREAD, chainWinMax );
			containers.Add( captionName2 + recordName2, container2 );



			// 対戦　回数
			recordName2 = ONLINE_BATTLE_NUM_TITLE;
			container2 = RecordScrollContainer.CreateObject( gameObject );
			container2.InitRecord( uiScrollView, recordName2, RecordScrollContainer.RecordUnitType.NUM, battleNum );
			containers.Add( captionName2 + recordName2, container2 );

			// 対戦　勝率
			recordName2 = ONLINE_WIN_RATE_TITLE;
			container2 = RecordScrollContainer.CreateObject( gameObject );
			// Win rate is floored to a whole percent: 2 wins in 3 battles gives 66.67, shown as
			// 66. Zero battles shows 0 instead of dividing by zero.
			container2.InitRecord( uiScrollView, recordName2, RecordScrollContainer.RecordUnitType.PERCENT, battleNum <= 0 ? 0 : Mathf.FloorToInt( (float) ( winNum ) / (float) ( battleNum ) * 100f ) );
			containers.Add( captionName2 + recordName2, container2 );

			// 対戦　勝利回数
			recordName2 = ONLINE_WIN_NUM_TITLE;
			container2 = RecordScrollContainer.CreateObject( gameObject );
			container2.InitRecord( uiScrollView, recordName2, RecordScrollContainer.RecordUnitType.NUM, winNum );
			containers.Add( captionName2 + recordName2, container2 );

			// 対戦　敗北回数
			recordName2 = ONLINE_LOSE_NUM_TITLE;
			container2 = RecordScrollContainer.CreateObject( gameObject );
			container2.InitRecord( uiScrollView, recordName2, RecordScrollContainer.RecordUnitType.NUM, loseNum );
			containers.Add( captionName2 + recordName2, container2 );

			// 対戦　引分回数
			recordName2 = ONLINE_DRAW_NUM_TITLE;
			container2 = RecordScrollContainer.CreateObject( gameObject );
			container2.InitRecord( uiScrollView, recordName2, RecordScrollContainer.RecordUnitType.NUM, drawNum );
			containers.Add( captionName2 + recordName2, container2 );

		}

		// 月戦　集計
		recordName = TOTAL_ROUND_WIN_RATE;
		// Fills the total rows that were created at zero. The keys must match the caption and
		// labels used at creation, or the indexer throws KeyNotFoundException. Example: 7 round
		// wins out of 10 rounds gives 70.
		containers[captionName + recordName].SetValue( roundAllNum <= 0 ? 0 : Mathf.FloorToInt( (float) ( winRoundAllNum ) / (float) ( roundAllNum ) * 100f ) );

		recordName = TOTAL_ROUND_WIN_NUM;
		containers[captionName + recordName].SetValue( winRoundAllNum );

		recordName = TOTAL_ROUND_LOSE_NUM;
		containers[captionName + recordName].SetValue( loseRoundAllNum );

		recordName = TOTAL_ROUND_DRAW_NUM;
		containers[captionName + recordName].SetValue( drawRoundAllNum );

		recordName = TOTAL_KOIKOI;
		containers[captionName + recordName].SetValue( allKoikoiNum );

		recordName = TOTAL_ROUND_KOIKOI;
		containers[ captionName + recordName ].SetValue( MAX_roundKoikoiNum );

		recordName = TOTAL_MON_NUM;
		containers[ captionName + recordName ].SetValue( monNum );

		// 総合 現在　最大連勝数
		recordName = TOTAL_NOW_CHAIN_NUM;
		containers[ captionName + recordName ].SetValue( MAX_nowChainWinNum );

		recordName = TOTAL_MAX_CHAIN_NUM;
		containers[ captionName + recordName ].SetValue( MAX_chainWinNum );

		recordName = TOTAL_GRADE;
		// The total grade row receives the largest best chain across the online round lengths,
		// matching how each round block feeds its own grade row.
		containers[ captionName + recordName ].SetValue( MAX_chainWinNum );

		// 総合最多 月戦
		recordName = TOTAL_MOST_ROUND_MODE;
		// Passed as the enum's integer value; the row's ROUND unit type decides how it is
		// displayed.
		containers[captionName + recordName].SetValue( (int)MAX_PlayRoundMode );

		// 総合 対戦　集計
		recordName = TOTAL_BATTLE_NUM;
		containers[ captionName + recordName ].SetValue( battleAllNum );

		recordName = TOTAL_WIN_RATE;
		// Uses the summed online counts, so each round length is weighted by its battles. Records
		// of 3/4 and 1/6 give 4/10, shown as 40, not the mean of 75 and 16.
		containers[ captionName + recordName ].SetValue( battleAllNum <= 0 ? 0 : Mathf.FloorToInt( (float) ( winAllNum ) / (float) ( battleAllNum ) * 100f ) );

		recordName = TOTAL_WIN_NUM;
		containers[ captionName + recordName ].SetValue( winAllNum );

		recordName = TOTAL_LOSE_NUM;
		containers[ captionName + recordName ].SetValue( loseAllNum );

		recordName = TOTAL_DRAW_NUM;
		containers[ captionName + recordName ].SetValue( drawAllNum );


		// パスワード、友達

		int friendBattleNum = 0;
		int friendWinNum = 0;
		int friendLoseNum = 0;
		int friendDrawNum = 0;

		// Friend and password results are summed together into a single section with no split by
		// round length. Both modes send the same game types, and each type is counted once.
		foreach( Constants.RoundType roundType in VIEW_DATA[ Constants.GameMode.FRIEND ] )
		{
			// Each friend game type present in userRecordData adds its win, loss and draw counts.
			// A missing key adds nothing, and battles are again win + lose + draw.
			int connectRoundType = Constants.CONNECT_SEND_ROUND_TYPE[ Constants.GameMode.FRIEND ][ roundType ];

			if( userRecordData.ContainsKey( connectRoundType ) )
			{
				friendWinNum += userRecordData[ connectRoundType ].winNum;
				friendLoseNum += userRecordData[ connectRoundType ].loseNum;
				friendDrawNum += userRecordData[ connectRoundType ].drawNum;
				friendBattleNum += userRecordData[ connectRoundType ].winNum + userRecordData[ connectRoundType ].loseNum + userRecordData[ connectRoundType ].drawNum;
			}

		}

		foreach( Constants.RoundType roundType in VIEW_DATA[ Constants.GameMode.PASSWORD ] )
		{
			int connectRoundType = Constants.CONNECT_SEND_ROUND_TYPE[ Constants.GameMode.PASSWORD ][ roundType ];

			// A password game type that also appears among the friend mapping's values is skipped,
			// so its record is not added twice. Only password types with a key of their own add to
			// the counters.
			if( userRecordData.ContainsKey( connectRoundType ) && !Constants.CONNECT_SEND_ROUND_TYPE[ Constants.GameMode.FRIEND ].ContainsValue( connectRoundType ) )
			{
				friendWinNum += userRecordData[ connectRoundType ].winNum;
				friendLoseNum += userRecordData[ connectRoundType ].loseNum;
				friendDrawNum += userRecordData[ connectRoundType ].drawNum;
				friendBattleNum += userRecordData[ connectRoundType ].winNum + userRecordData[ connectRoundType ].loseNum + userRecordData[ connectRoundType ].drawNum;
			}

		}

		// 合言葉＆友達と対戦
		captionName = FRIEND_CAPTION;
		// From here captionName is the friend caption, so every following key, including the
		// friend stamp rows, uses it as its prefix.
		container = RecordScrollContainer.CreateObject( gameObject );
		container.InitCaption( uiScrollView, RecordScrollContainer.CaptionType.FRIEND );
		containers.Add( captionName, container );

		// 対戦　回数
		recordName = FRIEND_BATTLE_NUM;
		container = RecordScrollContainer.CreateObject( gameObject );
		container.InitRecord( uiScrollView, recordName, RecordScrollContainer.RecordUnitType.NUM, friendBattleNum );
		containers.Add( captionName + recordName, container );

		// 対戦　勝率
		recordName = FRIEND_WIN_RATE_TITLE;
		container = RecordScrollContainer.CreateObject( gameObject );
		// The same floored percentage as the online rows, taken over friend and password battles
		// combined; zero battles gives 0.
		container.InitRecord( uiScrollView, recordName, RecordScrollContainer.RecordUnitType.PERCENT, friendBattleNum <= 0 ? 0 : Mathf.FloorToInt( (float) ( friendWinNum ) / (float) ( friendBattleNum ) * 100f ) );
		containers.Add( captionName + recordName, container );

		// 対戦　勝利回数
		recordName = FRIEND_WIN_NUM_TITLE;
		container = RecordScrollContainer.CreateObject( gameObject );
		container.InitRecord( uiScrollView, recordName, RecordScrollContainer.RecordUnitType.NUM, friendWinNum );
		containers.Add( captionName + recordName, container );

		// 対戦　敗北回数
		recordName = FRIEND_LOSE_NUM_TITLE;
		container = RecordScrollContainer.CreateObject( gameObject );
		container.InitRecord( uiScrollView, recordName, RecordScrollContainer.RecordUnitType.NUM, friendLoseNum );
		containers.Add( captionName + recordName, container );

		// 対戦　引分回数
		recordName = FRIEND_DRAW_NUM_TITLE;
		container = RecordScrollContainer.CreateObject( gameObject );
		container.InitRecord( uiScrollView, recordName, RecordScrollContainer.RecordUnitType.NUM, friendDrawNum );
		containers.Add( captionName + recordName, container );

		// スタンプ回数
		sortList.Clear();
		// sortList was cleared first so the online stamp entries do not carry over into this
		// ranking, which otherwise repeats the online stamp steps.
		stampData = (GameCommonData.StampRecordData)data.GetViewData( GameCommonData.Type.FRIEND_PUSH_STAMP_NUM );
		if( stampData != null )
		{
			foreach( StampData.StampType stampType in System.Enum.GetValues( typeof( StampData.StampType ) ) )
			{
				if( !StampDataManager.isPushStamp( stampType ) ) continue;

				int num2 = stampData.GetPushNum( stampType );
				if( num2 == 0 ) continue;

				StampSortData sortData = new StampSortData( stampType, num2 );
				sortList.Add( sortData );

			}

			sortList.Sort( ( a, b ) => { return b.num - a.num; } ); // 降順

			for( int i = 0; i < 3 && i < sortList.Count; i++ )
			{
				StampSortData sortData = sortList[i];

				recordName = "No." + ( i + 1 ) + " スタンプ";
				container = RecordScrollContainer.CreateObject( gameObject );
				container.InitStamp( uiScrollView, recordName, sortData.num, sortData.stampType );
				containers.Add( captionName + recordName, container );

			}

		}



		// 友達数
		lDataValue = data.GetViewData( GameCommonData.Type.FRIEND_REQUEST_NUM );
		// Friend request, accepted and blocked counts come from the view data, and a missing value
		// is shown as 0.
		int friendReq = lDataValue == null ? 0 : (int) lDataValue;

		recordName = FRIEND_REQUEST_NUM;
		container = RecordScrollContainer.CreateObject( gameObject );
		container.InitRecord( uiScrollView, recordName, RecordScrollContainer.RecordUnitType.NUM, friendReq );
		containers.Add( captionName + recordName, container );

		lDataValue = data.GetViewData( GameCommonData.Type.FRIEND_OK_NUM );
		int friendOk = lDataValue == null ? 0 : (int) lDataValue;

		recordName = FRIEND_OK_NUM;
		container = RecordScrollContainer.CreateObject( gameObject );
		container.InitRecord( uiScrollView, recordName, RecordScrollContainer.RecordUnitType.NUM, friendOk );
		containers.Add( captionName + recordName, container );

		lDataValue = data.GetViewData( GameCommonData.Type.FRIEND_BLOCK_NUM );
		int friendBlock = lDataValue == null ? 0 : (int) lDataValue;

		recordName = FRIEND_BLOCK_NUM;
		container = RecordScrollContainer.CreateObject( gameObject );
		container.InitRecord( uiScrollView, recordName, RecordScrollContainer.RecordUnitType.NUM, friendBlock );
		containers.Add( captionName + recordName, container );

		// Runs after every row exists, so the grid lays them all out at once.
		SetReposition();
	}

	/// <summary>
	/// Turns hit detection on or off for every row, caption rows included, through each container's
	/// SetHitEnable.
	/// </summary>
	public void SetClickActionEnable( bool enabled )
	{
		foreach( RecordScrollContainer container in containers.Values )
		{
			container.SetHitEnable( enabled );
		}
	}

	public static RecordScrollViewer CreateObject( GameObject parentObj )
	{
		string prefabPath = "Prefabs/Record/RecordScrollViewer";
		// Loads the prefab from Resources and creates it at the origin with the parent's local
		// rotation.
		GameObject newObj = Instantiate( Resources.Load( prefabPath ), Vector3.zero, parentObj.transform.localRotation ) as GameObject;

		// Local values are saved before reparenting because assigning transform.parent keeps the
		// world transform and would otherwise change them. They are reapplied under the new
		// parent.
		Vector3 localPosition = newObj.transform.localPosition;
		Quaternion rotation = newObj.transform.localRotation;
		Vector3 localScale = newObj.transform.localScale;

		newObj.transform.parent = parentObj.transform;
		newObj.transform.localPosition = localPosition;
		newObj.transform.localRotation = rotation;
		newObj.transform.localScale = localScale;

		// Returns the RecordScrollViewer component on the prefab root; the caller must still call
		// Init to build the rows.
		return newObj.GetComponent<RecordScrollViewer>();
	}
}
