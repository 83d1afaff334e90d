// Stand-in for the game's web server: the reply sections, each in the layout of the client's reader
// (ConnectObject.ParseResponse and the ReadResponce methods named beside each builder).
using System;
using System.Linq;

namespace GameServer
{
	public static class Sections
	{
		/// <summary>1: ServerConstantsData (22 bytes), then the shop (ServerShopData per item).</summary>
		public static Buf Constants()
		{
			var c = new Buf().I16(Rules.CONST_VER).I16(Rules.TICKET_EXCHANGE_NUM).I16(Rules.TICKET_HAS_MAX)
				.U8(Rules.TICKET_USED[0]).U8(Rules.TICKET_USED[1]).U8(Rules.TICKET_USED[2])
				.I16(Rules.TICKET_RECOVERY_MAX).I16(Rules.TICKET_RECOVERY_TIME).I16(Rules.FRIEND_MAX)
				.U8(Rules.REVIEW_TICKET).U8(Rules.AD_MOVIE_GIFT_NUM).U8(Rules.AD_MOVIE_LIMIT).I16(Rules.AD_MOVIE_VIEW_RATE)
				.U8(Rules.REVIEW_OFF).U8(Rules.REVIEW_VIEW_TIMING);
			var shop = new Buf().U8(ShopItem.ALL.Length);
			foreach (var s in ShopItem.ALL)
				shop.Sized(2, new Buf().I16(s.articleId).Str(s.name).Str(s.productCode).I16(s.price).I16(s.num)
					.Str("2015-01-01 00:00:00").Str("2099-12-31 23:59:59"));
			return new Buf().Sized(4, c).Sized(4, shop);
		}

		/// <summary>The icon block of UserInfoData.ReadResponceIcon; left out when the client already holds that version.</summary>
		static Buf Icon(Buf b, User u, int clientIconVer)
		{
			if (u.icon == null || u.iconVer == clientIconVer) return b.U8(0);
			// Constants.USER_ICON_STATE_OK
			return b.U8(1).U8(10).U8(u.iconVer).I32(u.icon.Length).Bytes(u.icon);
		}

		/// <summary>2: UserData.ReadResponceUserData: the sized base block, then the icon block.</summary>
		public static Buf User(User u, int clientIconVer)
		{
			var b = new Buf().Sized(4, new Buf().I32(u.id).Str(u.name).Str(u.friendCode).I32(u.mon));
			return Icon(b, u, clientIconVer);
		}

		/// <summary>3: the records of every game type (UserRecordBaseData), then the win streaks (UserRecordChainWinData).</summary>
		public static Buf Record(User u)
		{
			var b = new Buf().I32(u.id).U8(Rules.GAME_TYPES.Length);
			foreach (int gt in Rules.GAME_TYPES)
			{
				var r = u.Rec(gt);
				b.Sized(1, new Buf().U8(gt).I32(r.win).I32(r.lose).I32(r.draw).U8(Math.Min(r.koikoiMax, 255))
					.I32(r.koikoiNum).I16(Math.Min(r.monMax, short.MaxValue)).I32(r.monNum));
			}
			b.U8(Rules.GAME_TYPES.Length);
			foreach (int gt in Rules.GAME_TYPES)
				b.Sized(1, ChainWin(u, gt));
			return b;
		}

		static Buf ChainWin(User u, int gt)
		{
			var r = u.Rec(gt);
			return new Buf().U8(gt).I16(r.chainWin).I16(r.chainWinMax);
		}

		/// <summary>4: UserTicketData: lives, price-rise flag and date (none), last recovery time, server time.</summary>
		public static Buf Ticket(User u)
		{
			int now = Rules.Now();
			u.Recover(now);
			return new Buf().I16(u.tickets).U8(0).Str("").I32(u.prevRecover).I32(now);
		}

		/// <summary>5: InRoomData.</summary>
		public static Buf InRoom(User u)
		{
			return new Buf().U8(u.roomGameType).U8(u.roomState).U8(u.roomResult);
		}

		/// <summary>6: UserInfoData.ReadResponce: target t as the viewer sees it, with its win streaks.</summary>
		public static Buf OtherUser(Store s, int viewer, User t, int clientIconVer)
		{
			var b = new Buf().I32(t.id).Str(t.name).U8(s.FriendState(viewer, t.id)).U8(s.BlockState(viewer, t.id)).Str(t.friendCode);
			Icon(b, t, clientIconVer).U8(Rules.GAME_TYPES.Length);
			foreach (int gt in Rules.GAME_TYPES)
				b.Sized(1, ChainWin(t, gt));
			return b;
		}

		/// <summary>11: RankingDataManager.ReadResponce: own rank and score, then the rows (RankingData) by mon.</summary>
		public static Buf Ranking(Store s, User me, bool friendsOnly, int num)
		{
			var order = s.users.Values
				.Where(u => !u.moved && (!friendsOnly || u.id == me.id || s.FriendState(me.id, u.id) == Store.OK))
				.OrderByDescending(u => u.mon).ThenBy(u => u.id).ToList();
			var rows = order.Take(Math.Clamp(num, 0, 255)).ToList();
			var list = new Buf().U8(rows.Count);
			for (int i = 0; i < rows.Count; i++)
			{
				var u = rows[i];
				list.Sized(1, new Buf().I32(u.id).Str(u.name).U8(Math.Min(i + 1, 255)).I32(u.mon)
					.U8(s.FriendState(me.id, u.id)).U8(s.BlockState(me.id, u.id)));
			}
			return new Buf().Sized(1, new Buf().I32(order.IndexOf(me) + 1).I32(me.mon)).Sized(4, list);
		}

		/// <summary>12: FriendDataManager.ReadResponce: each listed user (FriendData) with the results against them per game type.</summary>
		public static Buf Friends(Store s, User me)
		{
			var listed = s.Listed(me.id).Take(255).ToList();
			var b = new Buf().U8(listed.Count);
			foreach (var f in listed)
			{
				var types = Rules.GAME_TYPES.Where(gt => s.vs.ContainsKey((me.id, f.id, gt))).ToList();
				var fb = new Buf().I32(f.id).Str(f.name).U8(s.FriendState(me.id, f.id)).U8(s.BlockState(me.id, f.id))
					.Str(f.friendCode).U8(types.Count);
				foreach (int gt in types)
				{
					int[] r = s.Vs(me.id, f.id, gt);
					fb.Sized(1, new Buf().U8(gt).I16(r[0]).I16(r[1]).I16(r[2]));
				}
				b.Sized(2, fb);
			}
			return b;
		}

		/// <summary>14: FlagData: the REVIEW flag (trgId 1) stays ON until a review is answered.</summary>
		public static Buf Flags(User u)
		{
			return new Buf().U8(1).Sized(1, new Buf().U8(1).U8(u.reviewDone ? 0 : 1));
		}

		/// <summary>15: ServerAdMovieData: canFlg 1 with the last view and server time while under the day's limit.</summary>
		public static Buf AdMovie(User u)
		{
			int now = Rules.Now();
			if (u.AdViewsToday(now) >= Rules.AD_MOVIE_LIMIT) return new Buf().U8(0);
			return new Buf().U8(1).I32(u.adPrevView).I32(now);
		}

		/// <summary>18: GameCommonData.ReadConnectResponce: user id and the stored gamedata string.</summary>
		public static Buf GameData(User u)
		{
			return new Buf().I32(u.id).Str(u.gameData);
		}
	}
}
