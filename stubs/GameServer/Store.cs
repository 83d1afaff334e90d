// Stand-in for the game's web server: the in-memory store that the requests read and change
// (users, names, icons, friend codes, friends and blocks, records, tickets, inheritance codes).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	/// <summary>The server constants sent in section 1 (ServerConstantsData).</summary>
	public static class Rules
	{
		public const int CONST_VER = 1, TICKET_EXCHANGE_NUM = 1, TICKET_HAS_MAX = 99;
		public static readonly int[] TICKET_USED = { 1, 2, 3 };		// 3, 6 and 12 month games
		public const int TICKET_RECOVERY_MAX = 5, TICKET_RECOVERY_TIME = 600, FRIEND_MAX = 50;
		public const int REVIEW_TICKET = 3, AD_MOVIE_GIFT_NUM = 1, AD_MOVIE_LIMIT = 5, AD_MOVIE_VIEW_RATE = 100;
		public const int REVIEW_OFF = 0, REVIEW_VIEW_TIMING = 2;
		/// <summary>The help text allows names of 1 to 8 characters.</summary>
		public const int NAME_MAX = 8;
		/// <summary>The gt codes of online and friend games (Constants.CONNECT_SEND_ROUND_TYPE).</summary>
		public static readonly int[] GAME_TYPES = { 11, 12, 13, 21, 22, 23 };

		/// <summary>Lives a lost game of type gt costs: the ones digit is the round type.</summary>
		public static int TicketUsed(int gt) { int r = gt % 10; return r >= 1 && r <= 3 ? TICKET_USED[r - 1] : 0; }

		public static int Now() { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
	}

	/// <summary>A shop item: Constants.SHOP_PRODUCT_CODE_* and the lives it gives.</summary>
	public class ShopItem
	{
		public int articleId, price, num;
		public string name, productCode;
		public static readonly ShopItem[] ALL = {
			new ShopItem { articleId = 1, name = "ライフ3個", productCode = "jp.zensatra.hfvs.life03", price = 120, num = 3 },
			new ShopItem { articleId = 2, name = "ライフ15個", productCode = "jp.zensatra.hfvs.life15", price = 480, num = 15 },
			new ShopItem { articleId = 3, name = "ライフ30個", productCode = "jp.zensatra.hfvs.life30", price = 840, num = 30 },
			new ShopItem { articleId = 4, name = "リトライ", productCode = "jp.zensatra.hfvs.retry", price = 120, num = 0 },
		};
	}

	/// <summary>A user's results in one game type (UserRecordBaseData and UserRecordChainWinData).</summary>
	public class Record
	{
		public int win, lose, draw, koikoiMax, koikoiNum, monMax, monNum, chainWin, chainWinMax;
	}

	public class User
	{
		public int id;
		public string appid, name, friendCode, inheritCode, gameData = "";
		public int mon;
		public byte[] icon;
		public int iconVer;
		public int tickets = Rules.TICKET_RECOVERY_MAX, prevRecover;
		public readonly Dictionary<int, Record> records = new Dictionary<int, Record>();
		public int roomGameType, roomState, roomResult;		// InRoomData: state 0 NONE, 1 IN_ROOM, 2 IN_ROOM_BATTLE
		public bool reviewDone;
		public int adViewDay, adViews, adPrevView;
		public bool moved;		// taken to another device by EXEC_INHERIT

		public Record Rec(int gt)
		{
			if (!records.TryGetValue(gt, out var r)) records[gt] = r = new Record();
			return r;
		}

		/// <summary>Recovers one life per TICKET_RECOVERY_TIME up to TICKET_RECOVERY_MAX; prevRecover is 0 when not counting.</summary>
		public void Recover(int now)
		{
			if (tickets >= Rules.TICKET_RECOVERY_MAX) { prevRecover = 0; return; }
			if (prevRecover == 0) prevRecover = now;
			while (tickets < Rules.TICKET_RECOVERY_MAX && now - prevRecover >= Rules.TICKET_RECOVERY_TIME)
			{
				tickets++;
				prevRecover += Rules.TICKET_RECOVERY_TIME;
			}
			if (tickets >= Rules.TICKET_RECOVERY_MAX) prevRecover = 0;
		}

		public int AdViewsToday(int now) { return adViewDay == now / 86400 ? adViews : 0; }
	}

	public class Store
	{
		// Constants.FriendState and Constants.BlockState
		public const int NONE = 0, CANCEL = 1, CANCELLED = 2, REQUEST = 5, REQUESTED = 6, OK = 10;
		public const int BLOCK_OWN = 1, BLOCK_OTHER = 2;

		public readonly Dictionary<int, User> users = new Dictionary<int, User>();
		/// <summary>friend[(a, b)]: the friend state of b as a sees it.</summary>
		public readonly Dictionary<(int, int), int> friend = new Dictionary<(int, int), int>();
		/// <summary>(a, b): a blocks b.</summary>
		public readonly HashSet<(int, int)> blocks = new HashSet<(int, int)>();
		/// <summary>vs[(a, b, gt)]: a's win, lose and draw against b.</summary>
		public readonly Dictionary<(int, int, int), int[]> vs = new Dictionary<(int, int, int), int[]>();
		public readonly Dictionary<string, int> inheritCodes = new Dictionary<string, int>();
		public readonly HashSet<string> usedInheritCodes = new HashSet<string>();
		/// <summary>Transaction id of PREPARE_PURCHASE: its user and article, and whether FINISH_PURCHASE used it.</summary>
		public readonly Dictionary<string, (int user, int article, bool used)> transactions = new Dictionary<string, (int, int, bool)>();
		readonly Random rnd = new Random();
		int nextId = 1001;

		public User Get(string id) { return int.TryParse(id, out int i) && users.TryGetValue(i, out var u) ? u : null; }

		public User Create(string appid, string name)
		{
			var u = new User { id = nextId++, appid = appid, name = name };
			do u.friendCode = rnd.Next(100000000, 1000000000).ToString();
			while (users.Values.Any(o => o.friendCode == u.friendCode));
			users[u.id] = u;
			return u;
		}

		public string RandomCode(int length)
		{
			const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
			return new string(Enumerable.Range(0, length).Select(_ => chars[rnd.Next(chars.Length)]).ToArray());
		}

		public int FriendState(int a, int b) { return friend.TryGetValue((a, b), out int s) ? s : NONE; }

		public int BlockState(int a, int b) { return (blocks.Contains((a, b)) ? BLOCK_OWN : 0) | (blocks.Contains((b, a)) ? BLOCK_OTHER : 0); }

		public int FriendCount(int a) { return friend.Count(p => p.Key.Item1 == a && p.Value == OK); }

		/// <summary>The users a's friend list shows: any friend state, or blocked by a.</summary>
		public IEnumerable<User> Listed(int a)
		{
			return users.Values.Where(u => u.id != a && (friend.ContainsKey((a, u.id)) || blocks.Contains((a, u.id))));
		}

		public void SetFriend(int a, int b, int stateOfA, int stateOfB)
		{
			friend[(a, b)] = stateOfA;
			friend[(b, a)] = stateOfB;
		}

		public int[] Vs(int a, int b, int gt)
		{
			if (!vs.TryGetValue((a, b, gt), out var r)) vs[(a, b, gt)] = r = new int[3];
			return r;
		}
	}
}
