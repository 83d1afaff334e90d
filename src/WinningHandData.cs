/*
 * Finds scoring hands in a set of captured cards grouped by card category, either complete or one
 * card short (a reach). WINNINGHAND_INFO holds each hand type's completing card count, points and
 * label data, and every instance takes its entry from it. GetWinningHandDataList walks the
 * category lists section by section and returns complete hands plus, when asked, reach hands.
 * CheckHasWinningNeedCards then asks whether a reach hand's missing card is present in another
 * card dictionary. IsTakeOutCardWinning judges whether a pair of cards, added to the captured
 * cards, completes a hand or leaves it one short. All category lookups use the dictionary indexer,
 * so a missing category key throws KeyNotFoundException.
 */
using System.Collections.Generic;
using System;

/// <summary>
/// One detected hand: its type, that type's table entry, the cards making it up and whether it is
/// complete or one short. Only GetWinningHandDataList creates instances, because the constructor is
/// private.
/// </summary>
public class WinningHandData
{
	/// <summary>
	/// Every member has an entry in WINNINGHAND_INFO, so the constructor's lookup always finds one.
	/// GetWinningHandDataList never produces KUTTUKI or TE_SHI, and CheckHasWinningNeedCards
	/// returns false for both.
	/// </summary>
	public enum WinningHandType
	{
		GO_KOU,
		SHI_KOU,
		AME_SHI_KOU,
		SAN_KOU,
		INO_SHIKA_CHOU,
		AKA_AO_TAN,
		AKA_TAN,
		AO_TAN,
		TANE,
		TAN,
		KASU,
		HANA_MI,	 
		TUKI_MI,
		KUTTUKI,
		TE_SHI,
	}

	/// <summary>
	/// Fixed per-type data. successNum is the card count that completes the hand; most thresholds
	/// below use successNum - 1 as the reach level.
	/// </summary>
	public class WinningHandInfo
	{
		public WinningHandInfo( string name, int successNum, int point, bool canAddPoint, int labelPosIndex )
		{
			this.name = name;
			this.successNum = successNum;
			this.point = point;
			this.canAddPoint = canAddPoint;
			this.labelPosIndex = labelPosIndex;
		}

		public string name { get; private set; }
		public int successNum { get; private set; }
		public int point { get; private set; }
		public bool canAddPoint { get; private set; }
		public int labelPosIndex { get; private set; }
	}

	/// <summary>
	/// Static table shared by all methods. Changing a successNum moves the thresholds in
	/// GetWinningHandDataList and IsCardWinning, but CheckHasWinningNeedCards compares against
	/// literal counts and does not follow.
	/// </summary>
	public static readonly Dictionary<WinningHandType, WinningHandInfo> WINNINGHAND_INFO = new Dictionary<WinningHandType, WinningHandInfo>()
	{
		{ WinningHandType.GO_KOU,			new WinningHandInfo("五光",		5, 10, false, 0) },
		{ WinningHandType.SHI_KOU,			new WinningHandInfo("四光",		4, 8, false, 0) },
		{ WinningHandType.AME_SHI_KOU,		new WinningHandInfo("雨四光",	4, 7, false, 0) },
		{ WinningHandType.SAN_KOU,			new WinningHandInfo("三光",		3, 5, false, 0) },
		{ WinningHandType.INO_SHIKA_CHOU,	new WinningHandInfo("猪鹿蝶",	3, 5, false, 1) },
		{ WinningHandType.AKA_AO_TAN,		new WinningHandInfo("赤短青短",	6, 10, true, 2) },
		{ WinningHandType.AKA_TAN,			new WinningHandInfo("赤短",		3, 5, true, 2) },
		{ WinningHandType.AO_TAN,			new WinningHandInfo("青短",		3, 5, true, 2) },
		{ WinningHandType.TANE,				new WinningHandInfo("たね",		5, 1, true, 1) },
		{ WinningHandType.TAN,				new WinningHandInfo("たん",		5, 1, true, 2) },
		{ WinningHandType.KASU,				new WinningHandInfo("かす",		10, 1, true, 3) },
		{ WinningHandType.HANA_MI,			new WinningHandInfo("花見",		2, 5, false, 1) },
		{ WinningHandType.TUKI_MI,			new WinningHandInfo("月見",		2, 5, false, 1) },
		{ WinningHandType.KUTTUKI,			new WinningHandInfo("くっつき",	4, 6, false, 0) },
		{ WinningHandType.TE_SHI,			new WinningHandInfo("手四",		4, 6, false, 0) },
	};

	/// <summary>
	/// True means the hand is one card short of successNum; false means it is complete.
	/// </summary>
	public WinningHandType type { get; private set; }
	public WinningHandInfo info { get; private set; }
	/// <summary>
	/// Stored as passed. For several hands this is the caller's own category list, so later changes
	/// to that list show here.
	/// </summary>
	public List<CardObject> cards { get; private set; }
	public bool reachFlg { get; private set; }

	/// <summary>
	/// Looks up info by type and keeps the list reference as given.
	/// </summary>
	WinningHandData( WinningHandType type, List<CardObject> cards, bool reachFlg )
	{
		this.type = type;
		this.info = WINNINGHAND_INFO[type];
		this.cards = cards;
		this.reachFlg = reachFlg;
	}
			
	/// <summary>
	/// Only for a reach hand, checks whether dicGetCards holds a card that would complete it; a
	/// complete hand or a null dictionary gives false. Each branch reads only the categories its
	/// hand needs. For example, TANE is true once dicGetCards has 5 or more tane cards.
	/// </summary>
	public bool CheckHasWinningNeedCards( Dictionary<CardObject.CardType, List<CardObject>> dicGetCards )
	{
		if( !this.reachFlg ) { return false; }
		if( dicGetCards == null ) { return false; }
		if( this.type == WinningHandType.GO_KOU )
		{
			// A GO_KOU reach means four kou are held, so any one kou card completes it.
			List<CardObject> kouCardList = dicGetCards[ CardObject.CardType.CARD_TYPE_KOU ];
			if( 1 <= kouCardList.Count ) { return true; }
		}
		else if( this.type == WinningHandType.SHI_KOU )
		{
			List<CardObject> kouCardList = dicGetCards[ CardObject.CardType.CARD_TYPE_KOU ];
			if( 2 <= kouCardList.Count ) { return true; }
			// Two or more kou always count; a single kou counts only when GetOnoMichikaze finds
			// nothing in that one-card list.
			if( kouCardList.Count == 1 && CardObject.GetOnoMichikaze( dicGetCards[ CardObject.CardType.CARD_TYPE_KOU ] ) == null ) { return true; }
		}
		else if( this.type == WinningHandType.AME_SHI_KOU )
		{
			List<CardObject> kouCardList = dicGetCards[ CardObject.CardType.CARD_TYPE_KOU ];
			if( 2 <= kouCardList.Count ) { return true; }
			// Mirror of SHI_KOU: a single kou counts only when GetOnoMichikaze returns a card from
			// it.
			if( kouCardList.Count == 1 && CardObject.GetOnoMichikaze( dicGetCards[ CardObject.CardType.CARD_TYPE_KOU ] ) != null ) { return true; }
		}
		else if( this.type == WinningHandType.SAN_KOU )
		{
			List<CardObject> kouCardList = dicGetCards[ CardObject.CardType.CARD_TYPE_KOU ];
			if( 3 <= kouCardList.Count ) { return true; }
			// Three or more kou count, or exactly two when GetOnoMichikaze finds none among them.
			if( kouCardList.Count == 2 && CardObject.GetOnoMichikaze( dicGetCards[ CardObject.CardType.CARD_TYPE_KOU ] ) == null ) { return true; }
		}
		else if( this.type == WinningHandType.INO_SHIKA_CHOU )
		{
			// Any one card passing IsInoshishi, IsShika or IsChou among the tane is enough.
			foreach( var c in dicGetCards[ CardObject.CardType.CARD_TYPE_TANE ] )
			{
				if( CardObject.IsInoshishi( c ) || CardObject.IsShika( c ) || CardObject.IsChou( c ) ) { return true; }
			}
		}
		else if( this.type == WinningHandType.AKA_AO_TAN )
		{
			foreach( var c in dicGetCards[ CardObject.CardType.CARD_TYPE_TAN ] )
			{
				if( CardObject.IsAkaTan( c ) || CardObject.IsAoTan( c ) ) { return true; }
			}
		}
		else if( this.type == WinningHandType.AKA_TAN )
		{
			foreach( var c in dicGetCards[ CardObject.CardType.CARD_TYPE_TAN ] )
			{
				if( CardObject.IsAkaTan( c ) ) { return true; }
			}
		}
		else if( this.type == WinningHandType.AO_TAN )
		{
			foreach( var c in dicGetCards[ CardObject.CardType.CARD_TYPE_TAN ] )
			{
				if( CardObject.IsAoTan( c ) ) { return true; }
			}
		}
		else if( this.type == WinningHandType.TANE )
		{
			List<CardObject> taneCardList = dicGetCards[ CardObject.CardType.CARD_TYPE_TANE ];
			if( 5 <= taneCardList.Count ) { return true; }
		}
		else if( this.type == WinningHandType.TAN )
		{
			List<CardObject> tanCardList = dicGetCards[ CardObject.CardType.CARD_TYPE_TAN ];
			if( 6 <= tanCardList.Count ) { return true; }
		}
		else if( this.type == WinningHandType.KASU )
		{
			// Met by 16 or more kasu cards, or by exactly 15 plus a sakazuki card among the tane.
			List<CardObject> kassuCardList = dicGetCards[ CardObject.CardType.CARD_TYPE_KASU ];
			if( 16 <= kassuCardList.Count ) { return true; }
			if( kassuCardList.Count == 15 )
			{
				foreach( var c in dicGetCards[ CardObject.CardType.CARD_TYPE_TANE ] )
				{
					if( CardObject.IsSakazuki( c ) ) { return true; }
				}
			}
		}
		else if( this.type == WinningHandType.HANA_MI )
		{
			// HANA_MI and TUKI_MI both accept the sakazuki card from the tane, or their own kou
			// card (IsMaku or IsTuki respectively).
			foreach( var c in dicGetCards[ CardObject.CardType.CARD_TYPE_TANE ] )
			{
				if( CardObject.IsSakazuki( c ) ) { return true; }
			}
			foreach( var c in dicGetCards[ CardObject.CardType.CARD_TYPE_KOU ] )
			{
				if( CardObject.IsMaku( c ) ) { return true; }
			}
		}
		else if( this.type == WinningHandType.TUKI_MI )
		{
			foreach( var c in dicGetCards[ CardObject.CardType.CARD_TYPE_TANE ] )
			{
				if( CardObject.IsSakazuki( c ) ) { return true; }
			}
			foreach( var c in dicGetCards[ CardObject.CardType.CARD_TYPE_KOU ] )
			{
				if( CardObject.IsTuki( c ) ) { return true; }
			}
		}
		return false;
	}

	/// <summary>
	/// Complete hands are always added; one-short hands are added only when reach is true. A null
	/// dictionary yields an empty list. Sections run independently, so one card can appear in
	/// several hands. The kou and tan sections each take one branch chosen by count. Example: four
	/// kou with no GetOnoMichikaze match and reach true gives a complete SHI_KOU plus a GO_KOU
	/// reach.
	/// </summary>
	public static List<WinningHandData> GetWinningHandDataList( Dictionary<CardObject.CardType, List<CardObject>> dicCardList, bool reach = true )
	{		
		List<WinningHandData> resultWinningHandDataList = new List<WinningHandData>();

		if( dicCardList == null ) { return resultWinningHandDataList; }

		// 光カード
		if( dicCardList[ CardObject.CardType.CARD_TYPE_KOU ].Count == WINNINGHAND_INFO[ WinningHandType.GO_KOU ].successNum )
		{
			// Five kou completes GO_KOU, and no smaller kou hand is added alongside it.
			resultWinningHandDataList.Add( new WinningHandData( WinningHandType.GO_KOU, dicCardList[ CardObject.CardType.CARD_TYPE_KOU ], false ) );
		}
		else if( dicCardList[ CardObject.CardType.CARD_TYPE_KOU ].Count == WINNINGHAND_INFO[ WinningHandType.SHI_KOU ].successNum )
		{
			WinningHandType type;
			// With four kou, whether GetOnoMichikaze finds a card decides between AME_SHI_KOU and
			// SHI_KOU; only one of them is added.
			var onomichikazeCard = CardObject.GetOnoMichikaze( dicCardList[ CardObject.CardType.CARD_TYPE_KOU ] );
			if( onomichikazeCard == null ) { type = WinningHandType.SHI_KOU; }
			else					  { type = WinningHandType.AME_SHI_KOU; }

			resultWinningHandDataList.Add( new WinningHandData( type, dicCardList[ CardObject.CardType.CARD_TYPE_KOU ], false ) );

			// 五光リーチ
			if( reach )
			{
				// Four kou is one short of GO_KOU's 5, so a GO_KOU reach is added on the same
				// list.
				resultWinningHandDataList.Add( new WinningHandData( WinningHandType.GO_KOU, dicCardList[ CardObject.CardType.CARD_TYPE_KOU ], true ) );
			}
		}
		else if( WINNINGHAND_INFO[ WinningHandType.SAN_KOU ].successNum - 1 <= dicCardList[  CardObject.CardType.CARD_TYPE_KOU ].Count )
		{
			// 雨かそうじゃないか
			List<CardObject> removeOnomichikazeCardList = CardObject.GetRemoveOnoMichikazelist( dicCardList[ CardObject.CardType.CARD_TYPE_KOU ] );
			// This branch runs for 2 or 3 kou, or any count above 5. The flag is true when
			// GetRemoveOnoMichikazelist dropped a card, which makes its list shorter than the kou
			// list.
			bool isOnomichikase = ( dicCardList[ CardObject.CardType.CARD_TYPE_KOU ].Count == removeOnomichikazeCardList.Count ) ? false : true;
			// When a card was dropped, no SAN_KOU is added at all. For example, three kou
			// including that card give only an AME_SHI_KOU reach, and only when reach is true.
			if( !isOnomichikase )
			{
				// リーチ状態かどうか
				var type = WinningHandType.SAN_KOU;
				// A reach here means exactly 2 kou; three or more make SAN_KOU complete.
				bool isReach = ( removeOnomichikazeCardList.Count == WINNINGHAND_INFO[ WinningHandType.SAN_KOU ].successNum -1 );
				if( isReach )
				{
					// 三光リーチはreach指定時のみ追加
					if( reach ) { resultWinningHandDataList.Add( new WinningHandData( type, removeOnomichikazeCardList, isReach ) ); }
				}
				else
				{
					// 三光リーチじゃなかったら通常の三光
					resultWinningHandDataList.Add( new WinningHandData( type, removeOnomichikazeCardList, isReach ) );
				}

				// リーチ状態の時は四光、雨四光リーチ追加 
				if( reach && dicCardList[ CardObject.CardType.CARD_TYPE_KOU ].Count == WINNINGHAND_INFO[ WinningHandType.SHI_KOU ].successNum -1 )
				{
					// Three kou with no GetOnoMichikaze match could become either SHI_KOU or
					// AME_SHI_KOU with a fourth, so both reaches are added on the full kou list.
					var addType = WinningHandType.SHI_KOU;
					resultWinningHandDataList.Add( new WinningHandData( addType, dicCardList[ CardObject.CardType.CARD_TYPE_KOU ], true ) );
					addType = WinningHandType.AME_SHI_KOU;
					resultWinningHandDataList.Add( new WinningHandData( addType, dicCardList[ CardObject.CardType.CARD_TYPE_KOU ], true ) );
				}
			}
			else if( reach && dicCardList[ CardObject.CardType.CARD_TYPE_KOU ].Count == WINNINGHAND_INFO[ WinningHandType.AME_SHI_KOU ].successNum - 1 )
			{
				// 雨なら雨四光リーチ
				resultWinningHandDataList.Add( new WinningHandData( WinningHandType.AME_SHI_KOU, dicCardList[ CardObject.CardType.CARD_TYPE_KOU ], true ) );
			}
		}
		
		
		// 花札、柳札
		List<CardObject> sakazuki_MakuCardList = new List<CardObject>();
		List<CardObject> sakazuki_TukiCardList = new List<CardObject>();
		// The sakazuki card goes into both lists, so it counts toward HANA_MI and TUKI_MI at the
		// same time.
		var sakazukiCard = CardObject.GetSakazuki( dicCardList[ CardObject.CardType.CARD_TYPE_TANE ] );
		if( sakazukiCard != null )
		{
			sakazuki_MakuCardList.Add( sakazukiCard );
			sakazuki_TukiCardList.Add( sakazukiCard );
		}
		// IsMaku is tested first, so a card passing both tests goes only into the maku list.
		foreach( var c in dicCardList[ CardObject.CardType.CARD_TYPE_KOU ] )
		{
			if( CardObject.IsMaku( c ) )
			{
				sakazuki_MakuCardList.Add( c );
			}
			else if( CardObject.IsTuki( c ) )
			{
				sakazuki_TukiCardList.Add( c );
			}
		}
		
		// はな見
		if( WINNINGHAND_INFO[ WinningHandType.HANA_MI ].successNum - 1 <= sakazuki_MakuCardList.Count )
		{
			// successNum is 2, so one card gives a reach and two or more complete the hand.
			// Holding only the sakazuki with reach true gives both a HANA_MI and a TUKI_MI reach.
			var winningData = new WinningHandData( WinningHandType.HANA_MI, sakazuki_MakuCardList, sakazuki_MakuCardList.Count == WINNINGHAND_INFO[ WinningHandType.HANA_MI ].successNum -1 );
			if( winningData.reachFlg ) { if( reach ) { resultWinningHandDataList.Add( winningData ); } }
			else					   { resultWinningHandDataList.Add( winningData ); }
		}
		// 月見
		if( WINNINGHAND_INFO[ WinningHandType.TUKI_MI ].successNum - 1 <= sakazuki_TukiCardList.Count )
		{
			// Same rule as HANA_MI, applied to the tuki list.
			var winningData = new WinningHandData( WinningHandType.TUKI_MI, sakazuki_TukiCardList, sakazuki_TukiCardList.Count == WINNINGHAND_INFO[ WinningHandType.TUKI_MI ].successNum -1 );
			if( winningData.reachFlg ) { if( reach ) { resultWinningHandDataList.Add( winningData ); } }
			else					   { resultWinningHandDataList.Add( winningData ); }
		}


		// たね札
		List<CardObject> inoshikachouCardList = CardObject.GetInoShikaChou( dicCardList[ CardObject.CardType.CARD_TYPE_TANE ] );
		if( WINNINGHAND_INFO[ WinningHandType.INO_SHIKA_CHOU ].successNum - 1 <= inoshikachouCardList.Count )
		{
			// Two of the three cards give a reach; three or more complete the hand.
			WinningHandData winningData = new WinningHandData( WinningHandType.INO_SHIKA_CHOU, inoshikachouCardList, inoshikachouCardList.Count == WINNINGHAND_INFO[ WinningHandType.INO_SHIKA_CHOU ].successNum -1 );
			if( winningData.reachFlg ) { if( reach ) { resultWinningHandDataList.Add( winningData ); } }
			else					   { resultWinningHandDataList.Add( winningData ); }
		}

		// 短冊札
		List<CardObject> akaTanList = new List<CardObject>();
		List<CardObject> aoTanList = new List<CardObject>();
		List<CardObject> nutralTanList = new List<CardObject>();
		// GetAkaAoTan fills the three new lists through ref as red, blue and other tan. The
		// branches below test these counts in order, and only the first match runs.
		CardObject.GetAkaAoTan( dicCardList[ CardObject.CardType.CARD_TYPE_TAN ], ref akaTanList, ref aoTanList, ref nutralTanList );

		// 赤短青短
		if( ( akaTanList.Count + aoTanList.Count ) == WINNINGHAND_INFO[ WinningHandType.AKA_AO_TAN ].successNum )
		{
			// Six red plus blue completes AKA_AO_TAN on the whole tan list; no AKA_TAN, AO_TAN or
			// TAN is added in this case.
			WinningHandData winningData = new WinningHandData( WinningHandType.AKA_AO_TAN, dicCardList[ CardObject.CardType.CARD_TYPE_TAN ], false );
			resultWinningHandDataList.Add( winningData );
		}
		// 赤短
		else if( akaTanList.Count == WINNINGHAND_INFO[ WinningHandType.AKA_TAN ].successNum )
		{
			// The card order is red, then blue, then other tan. TAN is not checked in this branch:
			// 3 red plus 2 other tan yields AKA_TAN only.
			List<CardObject> cardList = new List<CardObject>( akaTanList );
			cardList.AddRange( aoTanList );
			cardList.AddRange( nutralTanList );
			WinningHandData winningData = new WinningHandData( WinningHandType.AKA_TAN, cardList, false );
			resultWinningHandDataList.Add( winningData );

			// 赤短青短リーチ
			if( reach && aoTanList.Count == WINNINGHAND_INFO[ WinningHandType.AO_TAN ].successNum - 1 )
			{
				// Three red plus two blue is one short of AKA_AO_TAN's 6.
				WinningHandData aka_aoTanReachWinningData = new WinningHandData( WinningHandType.AKA_AO_TAN, dicCardList[ CardObject.CardType.CARD_TYPE_TAN ], true );
				resultWinningHandDataList.Add( aka_aoTanReachWinningData );
			}
		}
		// 青短
		else if( aoTanList.Count == WINNINGHAND_INFO[ WinningHandType.AO_TAN ].successNum )
		{
			// Mirror of the red branch, with blue cards first.
			List<CardObject> cardList = new List<CardObject>( aoTanList );
			cardList.AddRange( akaTanList );
			cardList.AddRange( nutralTanList );
			WinningHandData winningData = new WinningHandData( WinningHandType.AO_TAN, cardList, false );
			resultWinningHandDataList.Add( winningData );

			// 赤短青短リーチ
			if( reach && akaTanList.Count == WINNINGHAND_INFO[ WinningHandType.AKA_TAN ].successNum - 1 )
			{
				WinningHandData aka_aoTanReachWinningData = new WinningHandData( WinningHandType.AKA_AO_TAN, dicCardList[ CardObject.CardType.CARD_TYPE_TAN ], true );
				resultWinningHandDataList.Add( aka_aoTanReachWinningData );
			}
		}
		// 赤か青が赤短青短のin条件になっている場合
		else if( WINNINGHAND_INFO[ WinningHandType.TAN ].successNum - 1 <= dicCardList[ CardObject.CardType.CARD_TYPE_TAN ].Count )
		{
			// 短冊
			WinningHandData tanWinningData = new WinningHandData( WinningHandType.TAN, dicCardList[ CardObject.CardType.CARD_TYPE_TAN ], dicCardList[ CardObject.CardType.CARD_TYPE_TAN ].Count == WINNINGHAND_INFO[ WinningHandType.TAN ].successNum - 1 );
			// TAN is a reach at 4 tan and complete at 5 or more, and uses the caller's own tan
			// list.
			if( tanWinningData.reachFlg ) { if( reach ) { resultWinningHandDataList.Add( tanWinningData ); } }
			else						  { resultWinningHandDataList.Add( tanWinningData ); }

			// 赤短 青短
			if( reach )
			{
				// 赤短の確率
				if( akaTanList.Count == WINNINGHAND_INFO[ WinningHandType.AKA_TAN ].successNum - 1 )
				{
					// A colour reach needs exactly 2 cards of that colour. Its list holds those
					// cards plus the other tan, but not the opposite colour.
					List<CardObject> reachAkaTanwinningCardList = new List<CardObject>( akaTanList );
					reachAkaTanwinningCardList.AddRange( nutralTanList );
					WinningHandData reachAkaTanWinningData = new WinningHandData( WinningHandType.AKA_TAN, reachAkaTanwinningCardList, true );
					resultWinningHandDataList.Add( reachAkaTanWinningData );
				}
				// 青短の確率
				if( aoTanList.Count == WINNINGHAND_INFO[ WinningHandType.AO_TAN ].successNum - 1 )
				{
					List<CardObject> reachAoTanwinningCardList = new List<CardObject>( aoTanList );
					reachAoTanwinningCardList.AddRange( nutralTanList );
					WinningHandData reachAoTanWinningData = new WinningHandData( WinningHandType.AO_TAN, reachAoTanwinningCardList, true );
					resultWinningHandDataList.Add( reachAoTanWinningData );
				}
			}
		}
		// 短冊リーチ
		else if( reach )
		{
			// 赤短の確率
			if( akaTanList.Count == WINNINGHAND_INFO[ WinningHandType.AKA_TAN ].successNum - 1 )
			{
				// With fewer than 4 tan, only the red or blue reaches remain possible, and only
				// when reach is true.
				List<CardObject> reachAkaTanwinningCardList = new List<CardObject>( akaTanList );
				reachAkaTanwinningCardList.AddRange( nutralTanList );
				WinningHandData reachAkaTanWinningData = new WinningHandData( WinningHandType.AKA_TAN, reachAkaTanwinningCardList, true );
				resultWinningHandDataList.Add( reachAkaTanWinningData );
			}
			// 青短の確率
			if( aoTanList.Count == WINNINGHAND_INFO[ WinningHandType.AO_TAN ].successNum - 1 )
			{
				List<CardObject> reachAoTanwinningCardList = new List<CardObject>( aoTanList );
				reachAoTanwinningCardList.AddRange( nutralTanList );
				WinningHandData reachAoTanWinningData = new WinningHandData( WinningHandType.AO_TAN, reachAoTanwinningCardList, true );
				resultWinningHandDataList.Add( reachAoTanWinningData );
			}
		}


		// たね札
		if( WINNINGHAND_INFO[ WinningHandType.TANE ].successNum - 1 <= dicCardList[ CardObject.CardType.CARD_TYPE_TANE ].Count )
		{
			// A reach at 4 tane; complete at 5 or more.
			WinningHandData tanewinningData = new WinningHandData( WinningHandType.TANE, dicCardList[ CardObject.CardType.CARD_TYPE_TANE ], dicCardList[ CardObject.CardType.CARD_TYPE_TANE ].Count == WINNINGHAND_INFO[ WinningHandType.TANE ].successNum - 1 );
			if( tanewinningData.reachFlg ) { if( reach ) { resultWinningHandDataList.Add( tanewinningData ); } }
			else						   { resultWinningHandDataList.Add( tanewinningData ); }
		}


		// かす札
		var kassuList = new List<CardObject>( dicCardList[ CardObject.CardType.CARD_TYPE_KASU ] );
		// kassuList is a copy, so adding the sakazuki leaves the caller's kasu list unchanged.
		// That sakazuki can also count in TANE, HANA_MI and TUKI_MI. Nine kasu plus the sakazuki
		// gives 10 and completes KASU.
		var sakazukiCard2 = CardObject.GetSakazuki( dicCardList[ CardObject.CardType.CARD_TYPE_TANE ] );
		if( sakazukiCard2 != null ) { kassuList.Add( sakazukiCard2 ); }
		if( WINNINGHAND_INFO[ WinningHandType.KASU ].successNum - 1 <= kassuList.Count )
		{
			// A reach at 9 cards; complete at 10 or more.
			WinningHandData kassuWinningData = new WinningHandData( WinningHandType.KASU, kassuList, kassuList.Count == WINNINGHAND_INFO[ WinningHandType.KASU ].successNum -1 );
			if( kassuWinningData.reachFlg ) { if( reach ) { resultWinningHandDataList.Add( kassuWinningData ); } }
			else							{ resultWinningHandDataList.Add( kassuWinningData ); }
		}
		
		// Results follow section order: kou, HANA_MI, TUKI_MI, INO_SHIKA_CHOU, tan hands, TANE,
		// KASU.
		return resultWinningHandDataList;
	}

	/// <summary>
	/// True if either card, judged with the other one taken, reaches a complete or one-short hand.
	/// Trying both orders makes the result independent of argument order. Both cards must be
	/// non-null, since IsCardWinning reads cardInfo from each.
	/// </summary>
	public static bool IsTakeOutCardWinning( CardObject cardObj, CardObject targetCard, Dictionary<CardObject.CardType, List<CardObject>> dicGetCardList, List<CardObject> addCards=null )
	{
		bool ret = false;
		ret = IsCardWinning( cardObj, targetCard, dicGetCardList, addCards );
		if( ret ) { return ret; }
		// Reached only when the first order found nothing.
		ret = IsCardWinning( targetCard, cardObj, dicGetCardList, addCards );
		return ret;
	}

	/// <summary>
	/// Rules are chosen by cardObj's category. targetCard and addCards are added to copies of the
	/// captured lists, but cardObj is not, so each threshold allows one slot for cardObj. Returns
	/// true at the first rule met.
	/// </summary>
	private static bool IsCardWinning( CardObject cardObj, CardObject targetCard, Dictionary<CardObject.CardType, List<CardObject>> dicGetCardList, List<CardObject> addCards=null )
	{
		// Working on copies keeps the caller's dictionary lists unchanged by the additions below.
		List<CardObject> kouCards = new List<CardObject>( dicGetCardList[ CardObject.CardType.CARD_TYPE_KOU ] );
		List<CardObject> taneCards = new List<CardObject>( dicGetCardList[ CardObject.CardType.CARD_TYPE_TANE ] );
		List<CardObject> tanCards = new List<CardObject>( dicGetCardList[ CardObject.CardType.CARD_TYPE_TAN ] );
		List<CardObject> kassuCards = new List<CardObject>( dicGetCardList[ CardObject.CardType.CARD_TYPE_KASU ] );

		// A card whose type matches none of the four cases is added nowhere.
		switch( targetCard.cardInfo.cardType )
		{
			case CardObject.CardType.CARD_TYPE_KOU: kouCards.Add( targetCard ); break;
			case CardObject.CardType.CARD_TYPE_TANE: taneCards.Add( targetCard ); break;
			case CardObject.CardType.CARD_TYPE_TAN: tanCards.Add( targetCard ); break;
			case CardObject.CardType.CARD_TYPE_KASU: kassuCards.Add( targetCard ); break;
		}

		if( addCards != null )
		{
			foreach( var c in addCards )
			{
				switch( c.cardInfo.cardType )
				{
					case CardObject.CardType.CARD_TYPE_KOU: kouCards.Add( c ); break;
					case CardObject.CardType.CARD_TYPE_TANE: taneCards.Add( c ); break;
					case CardObject.CardType.CARD_TYPE_TAN: tanCards.Add( c ); break;
					case CardObject.CardType.CARD_TYPE_KASU: kassuCards.Add( c ); break;
				}
			}
		}


		// A cardObj of any other type leaves the switch and returns false.
		CardObject.CardType cardType = cardObj.cardInfo.cardType;
		switch( cardType )
		{
			// True when the counted kou reach 3 or more. Also true at exactly 2 when
			// GetOnoMichikaze finds none among them and cardObj is not IsOnomichikaze, since
			// cardObj would be the third. Also true when cardObj is a maku or tuki card and a
			// sakazuki is among the tane.
			case CardObject.CardType.CARD_TYPE_KOU:
			{
				// 三光
				if( kouCards.Count >= WINNINGHAND_INFO[ WinningHandType.SAN_KOU ].successNum ) { return true; }
				// 三光リーチ
				if( kouCards.Count == WINNINGHAND_INFO[ WinningHandType.SAN_KOU ].successNum - 1 && CardObject.GetOnoMichikaze( kouCards ) == null && !CardObject.IsOnomichikaze( cardObj ) ) { return true; }

				// 花見月見
				if( CardObject.IsMaku( cardObj ) || CardObject.IsTuki( cardObj ) )
				{
					if( CardObject.GetSakazuki( taneCards ) != null )
					{
						return true;
					}
				}
			}
			break;

			// Four counted tane plus cardObj reach TANE's 5.
			case CardObject.CardType.CARD_TYPE_TANE:
			{
				// タネ
				if( taneCards.Count >= WINNINGHAND_INFO[ WinningHandType.TANE ].successNum - 1 ) { return true; }
				// 花見月見
				if( CardObject.IsSakazuki( cardObj ) )
				{
					// かす
					if( kassuCards.Count >= WINNINGHAND_INFO[ WinningHandType.KASU ].successNum - 1 ) { return true; }
					// A sakazuki cardObj completes HANA_MI or TUKI_MI with any maku or tuki card
					// found among the kou.
					List<CardObject> makuTukiCard= CardObject.GetMakuTuki( kouCards );
					if( makuTukiCard.Count >= 1 ) { return true; }
				}
				// 猪鹿蝶
				if( CardObject.IsInoshishi( cardObj ) || CardObject.IsShika( cardObj ) || CardObject.IsChou( cardObj ) )
				{
					// Two of the three counted, plus cardObj, make three.
					if( CardObject.GetInoShikaChou( taneCards ).Count >= WINNINGHAND_INFO[ WinningHandType.INO_SHIKA_CHOU ].successNum - 1 ) { return true; }

				}
			}
			break;

			// Four counted tan plus cardObj reach TAN's 5.
			case CardObject.CardType.CARD_TYPE_TAN:
			{
				// 短冊
				if( tanCards.Count >= WINNINGHAND_INFO[ WinningHandType.TAN ].successNum - 1 ) { return true; }
				// 赤短 青短
				{
					List<CardObject> akaCard = new List<CardObject>();
					List<CardObject> aoCard = new List<CardObject>();
					List<CardObject> nuturalCard = new List<CardObject>();
					// This split covers target and addCards but not cardObj.
					CardObject.GetAkaAoTan( tanCards, ref akaCard, ref aoCard, ref nuturalCard );

					// Three of one colour already completes a hand, whatever cardObj is.
					if( akaCard.Count >= WINNINGHAND_INFO[ WinningHandType.AKA_TAN ].successNum || aoCard.Count >= WINNINGHAND_INFO[ WinningHandType.AO_TAN ].successNum ) { return true; }
					// 赤短 青短 リーチ
					if( CardObject.IsAkaTan( cardObj ) && akaCard.Count >= WINNINGHAND_INFO[ WinningHandType.AKA_TAN ].successNum - 1 ) { return true; }
					// When cardObj is the same colour, two counted cards plus cardObj make three.
					if( CardObject.IsAoTan( cardObj ) && aoCard.Count >= WINNINGHAND_INFO[ WinningHandType.AO_TAN ].successNum - 1 ) { return true; }
				}
			}
			break;

			// At least 8 counted kasu are needed before either test below.
			case CardObject.CardType.CARD_TYPE_KASU:
			{
				// かす
				if( kassuCards.Count >= WINNINGHAND_INFO[ WinningHandType.KASU ].successNum - 2 )
				{
					// Nine counted kasu plus cardObj reach KASU's 10.
					if( kassuCards.Count >= WINNINGHAND_INFO[ WinningHandType.KASU ].successNum - 1 ) { return true; }
					// With 8 kasu plus cardObj, a sakazuki makes 10. This reads the caller's
					// original tane list, so a sakazuki passed as targetCard or in addCards is not
					// seen here.
					if( CardObject.GetSakazuki( dicGetCardList[ CardObject.CardType.CARD_TYPE_TANE ] ) != null ) { return true; }
				}
			}
			break;
		}

		// No rule for cardObj's category was met.
		return false;
	}
}
