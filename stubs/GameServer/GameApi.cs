// Stand-in for the game's web server: each endpoint of ConnectObject (index.php/...) answered from
// the store, with the sections its caller reads and the error codes its caller handles.
using System;
using System.Linq;

namespace GameServer
{
	public class GameApi
	{
		// ConnectObject.ResponseCode
		const int NONE_MY_USER = 201, NAME_EMPTY = 202, NAME_OVER = 203, USED_RECEIPT = 206, USED_INHERIT_CODE = 207,
			NONE_INHERIT_DATA = 208, LOSE_PURCHASE = 211, OVER_FRIEND_NUM = 212, OVER_TARGET_FRIEND_NUM = 213,
			CANT_AD_MOVIE = 216, URL_QUERY = 400, PURCHASE = 420, ICON = 430, NONE_TARGET_USER = 510, NONE_SHOP_ITEM = 514;
		// Constants.GameResultType
		const int WIN = 1, LOSE = 2, DRAW = 3, BOOT_LOSE = 4;

		readonly Store s = new Store();

		/// <summary>The reply body for a path after "index.php/", or null when the path is not the game's.</summary>
		public byte[] Handle(string endpoint, Request r)
		{
			Reply reply;
			lock (s) reply = Dispatch(endpoint, r);
			Console.WriteLine("game " + endpoint + " userid=" + r.Str("userid") + " -> " + reply.status);
			return reply.ToBytes();
		}

		Reply Dispatch(string ep, Request r)
		{
			switch (ep)
			{
			case "boot/top": return Boot(r);
			case "create/top": return CreateUser(r);
			case "user/get": return GetUserInfo(r);
			}
			User u = s.Get(r.Str("userid"));
			if (u == null) return new Reply(NONE_MY_USER);
			User t = s.Get(r.Str("friendid") ?? r.Str("targetid"));
			switch (ep)
			{
			case "user/cicon": return ChangeIcon(u, r.Bytes("icon"));
			case "user/cname": return ChangeName(u, r.Str("username"));
			case "user/record": return t == null ? new Reply(NONE_TARGET_USER) : new Reply().Set(Reply.RECORD, Sections.Record(t));
			case "er/top": return Room(u, r.Int("gt"), 1, 0);
			case "gms/top": return Room(u, r.Int("gt"), 2, 0);
			case "gme/top": return EndGame(u, r);
			case "lr/top": return LeaveRoom(u, r);
			case "pp/top": return PreparePurchase(u, r.Int("articleid"));
			case "pc/top": return FinishPurchase(u, r.Int("articleid"), r.Str("trid") ?? "");
			case "trcode/top": return InheritCode(u);
			case "trans/top": return ExecInherit(r.Str("code") ?? "", r.Str("appid"));
			case "friend/apply": return t == null || t == u ? new Reply(NONE_TARGET_USER) : RequestFriend(u, t);
			case "friend/cancel": case "friend/remove": case "friend/block": case "friend/unblock":
				if (t == null || t == u) return new Reply(NONE_TARGET_USER);
				ChangeFriend(ep, u, t);
				return FriendList(u);
			case "friend/get": return FriendList(u).Set(Reply.IN_ROOM, Sections.InRoom(u));
			case "friend/search": return Search(u, r.Str("fcode") ?? "");
			case "ranking/get": return new Reply().Set(Reply.RANKING, Sections.Ranking(s, u, r.Int("vtype") == 2, r.Int("rnum", 100)));
			case "trigger/extr": return Review(u, r.Int("result"));
			case "user/init": return InitUser(u);
			case "system/savedata":
				// No section 18 here: the client adds its pending data to the confirmed data itself on success.
				u.gameData = r.Str("gamedata") ?? "";
				return new Reply();
			case "system/loaddata": return t == null ? new Reply(NONE_TARGET_USER) : new Reply().Set(Reply.GAME_DATA, Sections.GameData(t));
			case "ad/start": return u.AdViewsToday(Rules.Now()) >= Rules.AD_MOVIE_LIMIT ? new Reply(CANT_AD_MOVIE) : new Reply().Set(Reply.AD_MOVIE, Sections.AdMovie(u));
			case "ad/end": return AdMovieViewed(u);
			case "log/error":
				Console.Error.WriteLine("error log of user " + u.id + ":\n" + r.Str("error"));
				return new Reply();
			case "debug/at": u.tickets++; return TicketReply(u);
			case "debug/dt": u.tickets = Math.Max(0, u.tickets - 1); return TicketReply(u);
			case "gift/receive": case "trigger/rnews": case "trigger/rnotice": case "system/room":
				return new Reply();
			}
			return new Reply(URL_QUERY);
		}

		/// <summary>What BOOT and CREATE_USER send: constants and shop, the user, records, lives, room state, flags, ad movie, game data.</summary>
		Reply UserReply(User u, int clientIconVer)
		{
			return new Reply().Set(Reply.CONSTANTS, Sections.Constants()).Set(Reply.USER, Sections.User(u, clientIconVer))
				.Set(Reply.RECORD, Sections.Record(u)).Set(Reply.TICKET, Sections.Ticket(u)).Set(Reply.IN_ROOM, Sections.InRoom(u))
				.Set(Reply.FLAG, Sections.Flags(u)).Set(Reply.AD_MOVIE, Sections.AdMovie(u)).Set(Reply.GAME_DATA, Sections.GameData(u));
		}

		Reply TicketReply(User u) { return new Reply().Set(Reply.TICKET, Sections.Ticket(u)); }

		Reply FriendList(User u) { return new Reply().Set(Reply.FRIEND, Sections.Friends(s, u)); }

		/// <summary>A new device (no userid) gets the constants; an unknown user, or one moved to another device, 201.</summary>
		Reply Boot(Request r)
		{
			if (!r.Has("userid")) return new Reply().Set(Reply.CONSTANTS, Sections.Constants());
			User u = s.Get(r.Str("userid"));
			if (u == null || (u.moved && u.appid != r.Str("appid"))) return new Reply(NONE_MY_USER);
			return UserReply(u, r.Int("iconver", -1));
		}

		/// <summary>The client sends its default name; an empty or long one is mended here, or Boot would loop on the name error.</summary>
		Reply CreateUser(Request r)
		{
			string name = (r.Str("name") ?? "").Trim();
			if (name.Length == 0) name = "名無し";
			if (name.Length > Rules.NAME_MAX) name = name.Substring(0, Rules.NAME_MAX);
			User u = s.Create(r.Str("appid"), name);
			return UserReply(u, -1);
		}

		Reply GetUserInfo(Request r)
		{
			User t = s.Get(r.Str("targetid"));
			if (t == null) return new Reply(NONE_TARGET_USER);
			User viewer = s.Get(r.Str("userid"));
			var reply = new Reply().Set(Reply.OTHER_USER, Sections.OtherUser(s, viewer?.id ?? 0, t, r.Int("iconver", -1)));
			// gamedata_flag 1 (PhotonGameManager): the opponent's game data as well
			return r.Int("gamedata_flag") == 1 ? reply.Set(Reply.GAME_DATA, Sections.GameData(t)) : reply;
		}

		Reply ChangeIcon(User u, byte[] icon)
		{
			if (icon == null || icon.Length == 0) return new Reply(ICON);
			u.icon = icon;
			u.iconVer = u.iconVer % 255 + 1;
			return new Reply().Set(Reply.USER, Sections.User(u, -1));
		}

		Reply ChangeName(User u, string name)
		{
			name = (name ?? "").Trim();
			if (name.Length == 0) return new Reply(NAME_EMPTY);
			if (name.Length > Rules.NAME_MAX) return new Reply(NAME_OVER);
			u.name = name;
			return new Reply().Set(Reply.USER, Sections.User(u, u.iconVer));
		}

		/// <summary>IN_ROOM and START_GAME: the room state that BOOT reports (1 in a room, 2 in a game).</summary>
		Reply Room(User u, int gt, int state, int result)
		{
			u.roomGameType = gt;
			u.roomState = state;
			u.roomResult = result;
			return new Reply().Set(Reply.IN_ROOM, Sections.InRoom(u));
		}

		/// <summary>END_GAME: result, mon and koi-koi count into the records, the win streak and the results against the opponent.</summary>
		Reply EndGame(User u, Request r)
		{
			int gt = r.Int("gt"), result = r.Int("result"), mon = r.Int("mon"), kk = r.Int("kk");
			if (!Rules.GAME_TYPES.Contains(gt)) return new Reply(URL_QUERY);
			Record rec = u.Rec(gt);
			if (result == WIN) { rec.win++; rec.chainWin++; rec.chainWinMax = Math.Max(rec.chainWinMax, rec.chainWin); }
			else if (result == LOSE) rec.lose++;
			else if (result == DRAW) rec.draw++;
			rec.koikoiNum += kk;
			rec.koikoiMax = Math.Max(rec.koikoiMax, kk);
			rec.monNum += mon;
			rec.monMax = Math.Max(rec.monMax, mon);
			u.mon += Math.Max(0, mon);
			User opp = s.Get(r.Str("oppid"));
			if (opp != null && result >= WIN && result <= DRAW) s.Vs(u.id, opp.id, gt)[result - 1]++;
			Room(u, gt, 1, result);
			return new Reply().Set(Reply.USER, Sections.User(u, u.iconVer)).Set(Reply.RECORD, Sections.Record(u))
				.Set(Reply.TICKET, Sections.Ticket(u)).Set(Reply.IN_ROOM, Sections.InRoom(u));
		}

		/// <summary>LEAVE_ROOM: a lost, drawn or abandoned game costs its lives and ends the win streak, unless a paid retry continues it.</summary>
		Reply LeaveRoom(User u, Request r)
		{
			int gt = r.Int("gt"), result = r.Int("result");
			if (result == LOSE || result == DRAW || result == BOOT_LOSE)
			{
				u.Recover(Rules.Now());
				u.tickets = Math.Max(0, u.tickets - Rules.TicketUsed(gt));
				if (r.Int("continue") != 1 && u.records.TryGetValue(gt, out var rec)) rec.chainWin = 0;
			}
			Room(u, 0, 0, 0);
			return TicketReply(u).Set(Reply.IN_ROOM, Sections.InRoom(u));
		}

		Reply PreparePurchase(User u, int articleId)
		{
			if (!ShopItem.ALL.Any(i => i.articleId == articleId)) return new Reply(NONE_SHOP_ITEM);
			string trid = "TR" + s.RandomCode(12);
			s.transactions[trid] = (u.id, articleId, false);
			return new Reply().Set(Reply.PURCHASE, new Buf().Str(trid));
		}

		/// <summary>FINISH_PURCHASE: a transaction of PREPARE_PURCHASE, used once, adds the item's lives up to TICKET_HAS_MAX.</summary>
		Reply FinishPurchase(User u, int articleId, string trid)
		{
			ShopItem item = ShopItem.ALL.FirstOrDefault(i => i.articleId == articleId);
			if (item == null) return new Reply(NONE_SHOP_ITEM);
			if (!s.transactions.TryGetValue(trid, out var tr) || tr.user != u.id || tr.article != articleId) return new Reply(PURCHASE);
			if (tr.used) return new Reply(USED_RECEIPT);
			if (u.tickets + item.num > Rules.TICKET_HAS_MAX) return new Reply(LOSE_PURCHASE);
			s.transactions[trid] = (tr.user, tr.article, true);
			u.tickets += item.num;
			return TicketReply(u);
		}

		/// <summary>One code per user, made on the first call and kept until it is used.</summary>
		Reply InheritCode(User u)
		{
			if (u.inheritCode == null)
			{
				do u.inheritCode = s.RandomCode(10);
				while (s.inheritCodes.ContainsKey(u.inheritCode));
				s.inheritCodes[u.inheritCode] = u.id;
			}
			return new Reply().Set(Reply.INHERIT_CODE, new Buf().Str(u.inheritCode));
		}

		/// <summary>EXEC_INHERIT: the code's user moves to the caller's device and becomes the caller's user.</summary>
		Reply ExecInherit(string code, string appid)
		{
			code = code.Trim().ToUpperInvariant();
			if (s.usedInheritCodes.Contains(code)) return new Reply(USED_INHERIT_CODE);
			if (!s.inheritCodes.TryGetValue(code, out int id) || !s.users.TryGetValue(id, out var t)) return new Reply(NONE_INHERIT_DATA);
			s.usedInheritCodes.Add(code);
			t.inheritCode = null;
			t.appid = appid;
			t.moved = true;
			return new Reply().Set(Reply.USER, Sections.User(t, -1));
		}

		/// <summary>A request to one who had asked first makes both friends; otherwise it waits for the other (REQUEST / REQUESTED).</summary>
		Reply RequestFriend(User u, User t)
		{
			int state = s.FriendState(u.id, t.id);
			if (state != Store.OK)
			{
				if (s.FriendCount(u.id) >= Rules.FRIEND_MAX) return new Reply(OVER_FRIEND_NUM);
				if (s.FriendCount(t.id) >= Rules.FRIEND_MAX) return new Reply(OVER_TARGET_FRIEND_NUM);
				if (state == Store.REQUESTED) s.SetFriend(u.id, t.id, Store.OK, Store.OK);
				else s.SetFriend(u.id, t.id, Store.REQUEST, Store.REQUESTED);
			}
			return FriendList(u);
		}

		void ChangeFriend(string ep, User u, User t)
		{
			int state = s.FriendState(u.id, t.id);
			switch (ep)
			{
			case "friend/cancel":
				if (state == Store.REQUEST) s.SetFriend(u.id, t.id, Store.CANCEL, Store.CANCELLED);
				break;
			case "friend/remove":
				if (state == Store.OK || state == Store.REQUESTED) s.SetFriend(u.id, t.id, Store.CANCEL, Store.CANCELLED);
				break;
			case "friend/block": s.blocks.Add((u.id, t.id)); break;
			case "friend/unblock": s.blocks.Remove((u.id, t.id)); break;
			}
		}

		Reply Search(User u, string code)
		{
			code = code.Replace(".", "").Trim();
			User t = s.users.Values.FirstOrDefault(o => o.friendCode == code);
			if (t == null) return new Reply(NONE_TARGET_USER);
			return new Reply().Set(Reply.OTHER_USER, Sections.OtherUser(s, u.id, t, -1));
		}

		/// <summary>WRITE_REVIEW: result 1 (wrote) gives REVIEW_TICKET lives once; either answer turns the REVIEW flag off.</summary>
		Reply Review(User u, int result)
		{
			if (result == 1 && !u.reviewDone) u.tickets += Rules.REVIEW_TICKET;
			if (result == 1 || result == 2) u.reviewDone = true;
			return TicketReply(u).Set(Reply.FLAG, Sections.Flags(u));
		}

		Reply AdMovieViewed(User u)
		{
			int now = Rules.Now();
			int views = u.AdViewsToday(now);
			if (views >= Rules.AD_MOVIE_LIMIT) return new Reply(CANT_AD_MOVIE);
			u.adViewDay = now / 86400;
			u.adViews = views + 1;
			u.adPrevView = now;
			u.tickets += Rules.AD_MOVIE_GIFT_NUM;
			return TicketReply(u).Set(Reply.AD_MOVIE, Sections.AdMovie(u));
		}

		/// <summary>INIT_USER (debug): the user and every tie to it are gone; the client then clears its data.</summary>
		Reply InitUser(User u)
		{
			s.users.Remove(u.id);
			foreach (var k in s.friend.Keys.Where(k => k.Item1 == u.id || k.Item2 == u.id).ToList()) s.friend.Remove(k);
			s.blocks.RemoveWhere(k => k.Item1 == u.id || k.Item2 == u.id);
			if (u.inheritCode != null) s.inheritCodes.Remove(u.inheritCode);
			return new Reply();
		}
	}
}
