// Stands in for the Photon cloud: a loopback TCP relay for the PUN client stand-in (stubs/Photon/PhotonLink.cs, same frame
// format and message codes). Lobbies with their room lists (only the properties listed for the lobby), rooms with actor IDs,
// open flag, max players and custom properties, player properties, the master client (the lowest actor, passed on when it
// leaves), RPCs to the others or the master client, join and leave events, and the join failures that PUN reports.
// Property keys and values are kept as the client's encoded bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
	/// <summary>
	/// Accepts loopback TCP connections and gives each client a Peer and its own background thread,
	/// which reads length-prefixed frames and passes each one to Handle under the single gate lock;
	/// Handle dispatches on the frame's first byte. Rooms and peers are only changed inside that
	/// lock, so the replies and broadcasts that Send writes go out in the order the handlers run.
	/// Property keys are kept as base64 strings of their encoded bytes so they can key a
	/// dictionary, and they are decoded back when written. A zero-length frame or a read error ends
	/// the loop and removes the peer as a leave that tells only the rest of the room. Unlike the
	/// Photon cloud, there is no application ID, region or authentication: any local connection is
	/// served.
	/// </summary>
	public static class Relay
	{
		const byte JOIN_LOBBY = 1, CREATE_ROOM = 2, JOIN_ROOM = 3, JOIN_RANDOM = 4, LEAVE_ROOM = 5,
			SET_PLAYER_PROPS = 6, SET_ROOM_PROPS = 7, SET_ROOM_INFO = 8, RPC = 9;
		const byte ROOM_LIST = 101, JOINED_LOBBY = 102, JOINED_ROOM = 103, OP_FAILED = 104, PLAYER_JOINED = 105,
			PLAYER_LEFT = 106, PLAYER_PROPS = 107, ROOM_PROPS = 108, ROOM_INFO = 109, LEFT_ROOM = 111;
		const byte TARGET_MASTER = 2;

		class Props : Dictionary<string, byte[]> { }

		class Peer
		{
			public TcpClient tcp;
			public string lobby;
			public Game room;
			public int actor;
			public Props props = new Props();
		}

		class Game
		{
			public string name, lobby;
			public int max, nextActor = 1, master;
			public bool open = true;
			public Props props = new Props();
			public List<string> keys = new List<string>();
			public List<Peer> players = new List<Peer>();
			public bool Full { get { return max > 0 && players.Count >= max; } }
		}

		static readonly object gate = new object();
		static readonly List<Game> rooms = new List<Game>();
		static readonly List<Peer> peers = new List<Peer>();

		/// <summary>Listens on 127.0.0.1:port; each client is served by a background thread.</summary>
		public static void Start(int port)
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			new Thread(() => {
				while (true) {
					Peer p = new Peer { tcp = listener.AcceptTcpClient() };
					p.tcp.NoDelay = true;
					new Thread(() => Serve(p)) { IsBackground = true }.Start();
				}
			}) { IsBackground = true, Name = "Relay" }.Start();
		}

		static void Serve(Peer p)
		{
			lock (gate) peers.Add(p);
			try {
				BinaryReader r = new BinaryReader(p.tcp.GetStream());
				while (true) {
					byte[] frame = r.ReadBytes(r.ReadInt32());
					if (frame.Length == 0) break;
					lock (gate) Handle(p, new BinaryReader(new MemoryStream(frame)));
				}
			} catch (Exception) {
			}
			lock (gate) { Leave(p, false); peers.Remove(p); }
			try { p.tcp.Close(); } catch (Exception) { }
		}

		static void Handle(Peer p, BinaryReader r)
		{
			byte op = r.ReadByte();
			Game g = p.room;
			switch (op) {
			case JOIN_LOBBY: {
				string lobby = r.ReadString();
				if (g != null) break;
				p.lobby = lobby;
				SendList(p);
				Send(p, w => w.Write(JOINED_LOBBY));
				break;
			}
			case CREATE_ROOM: {
				string name = r.ReadString(), lobby = r.ReadString();
				int max = r.ReadInt32();
				Props props = ReadProps(r);
				List<string> keys = ReadKeys(r);
				Props playerProps = ReadProps(r);
				if (g != null) break;
				if (name.Length == 0) name = Guid.NewGuid().ToString();
				if (Find(name) != null) { Fail(p, op, 32766, "A game with the specified id already exist."); break; }
				g = new Game { name = name, lobby = lobby, max = max, props = props, keys = keys };
				rooms.Add(g);
				Join(p, g, playerProps, true);
				break;
			}
			case JOIN_ROOM: {
				string name = r.ReadString();
				Props playerProps = ReadProps(r);
				if (g != null) break;
				g = Find(name);
				if (g == null) Fail(p, op, 32758, "Game does not exist");
				else if (!g.open) Fail(p, op, 32764, "Game closed");
				else if (g.Full) Fail(p, op, 32765, "Game full");
				else Join(p, g, playerProps, false);
				break;
			}
			case JOIN_RANDOM: {
				string lobby = r.ReadString();
				Props expected = ReadProps(r);
				int max = r.ReadInt32();
				Props playerProps = ReadProps(r);
				if (g != null) break;
				// FillRoom: the fullest matching room first, the oldest among equals.
				g = rooms.Where(x => x.lobby == lobby && x.open && !x.Full && (max == 0 || x.max == max)
						&& expected.All(e => x.props.TryGetValue(e.Key, out byte[] v) && v.SequenceEqual(e.Value)))
					.OrderByDescending(x => x.players.Count).FirstOrDefault();
				if (g == null) Fail(p, op, 32760, "No match found");
				else Join(p, g, playerProps, false);
				break;
			}
			case LEAVE_ROOM:
				Leave(p, true);
				break;
			case SET_PLAYER_PROPS: {
				int actor = r.ReadInt32();
				Props delta = ReadProps(r);
				Peer target = g == null ? null : g.players.FirstOrDefault(x => x.actor == actor);
				if (target == null) break;
				Merge(target.props, delta);
				Others(p, x => { x.Write(PLAYER_PROPS); x.Write(actor); WriteProps(x, delta); });
				break;
			}
			case SET_ROOM_PROPS: {
				Props delta = ReadProps(r);
				if (g == null) break;
				Merge(g.props, delta);
				Others(p, x => { x.Write(ROOM_PROPS); WriteProps(x, delta); });
				UpdateLobby(g);
				break;
			}
			case SET_ROOM_INFO: {
				int max = r.ReadInt32();
				bool open = r.ReadBoolean();
				List<string> keys = ReadKeys(r);
				if (g == null) break;
				g.max = max; g.open = open; g.keys = keys;
				Others(p, x => { x.Write(ROOM_INFO); x.Write(max); x.Write(open); WriteKeys(x, keys); });
				UpdateLobby(g);
				break;
			}
			case RPC: {
				byte target = r.ReadByte();
				int viewId = r.ReadInt32();
				string method = r.ReadString();
				byte[] args = r.ReadBytes(r.ReadInt32());
				if (g == null) break;
				Action<BinaryWriter> msg = x => { x.Write(RPC); x.Write(p.actor); x.Write(viewId); x.Write(method); x.Write(args.Length); x.Write(args); };
				foreach (Peer q in g.players)
					if (q != p && (target != TARGET_MASTER || q.actor == g.master)) Send(q, msg);
				break;
			}
			}
		}

		static Game Find(string name) { return rooms.FirstOrDefault(x => x.name == name); }

		static void Fail(Peer p, byte op, short code, string msg)
		{
			Send(p, w => { w.Write(OP_FAILED); w.Write(op); w.Write(code); w.Write(msg); });
		}

		static void Join(Peer p, Game g, Props playerProps, bool created)
		{
			p.lobby = null;
			p.room = g;
			p.actor = g.nextActor++;
			p.props = playerProps;
			if (g.players.Count == 0) g.master = p.actor;
			g.players.Add(p);
			Send(p, w => {
				w.Write(JOINED_ROOM); w.Write(created); w.Write(p.actor);
				w.Write(g.name); w.Write(g.max); w.Write(g.open); WriteProps(w, g.props); WriteKeys(w, g.keys);
				w.Write(g.master); w.Write(g.players.Count);
				foreach (Peer q in g.players) { w.Write(q.actor); WriteProps(w, q.props); }
			});
			Others(p, w => { w.Write(PLAYER_JOINED); w.Write(p.actor); WriteProps(w, p.props); });
			UpdateLobby(g);
		}

		static void Leave(Peer p, bool reply)
		{
			Game g = p.room;
			if (g == null) return;
			g.players.Remove(p);
			p.room = null;
			if (g.players.Count == 0) rooms.Remove(g);
			else if (g.master == p.actor) g.master = g.players.Min(x => x.actor);
			foreach (Peer q in g.players) Send(q, w => { w.Write(PLAYER_LEFT); w.Write(p.actor); w.Write(g.master); });
			if (reply) Send(p, w => w.Write(LEFT_ROOM));
			UpdateLobby(g);
		}

		static void UpdateLobby(Game g)
		{
			foreach (Peer q in peers)
				if (q.room == null && q.lobby == g.lobby) SendList(q);
		}

		static void SendList(Peer p)
		{
			List<Game> list = rooms.Where(x => x.lobby == p.lobby).ToList();
			Send(p, w => {
				w.Write(ROOM_LIST); w.Write(list.Count);
				foreach (Game g in list) {
					w.Write(g.name); w.Write(g.players.Count); w.Write(g.max); w.Write(g.open);
					Props listed = new Props();
					foreach (string k in g.keys) if (g.props.ContainsKey(k)) listed[k] = g.props[k];
					WriteProps(w, listed);
				}
			});
		}

		static void Others(Peer p, Action<BinaryWriter> msg)
		{
			foreach (Peer q in p.room.players) if (q != p) Send(q, msg);
		}

		static void Send(Peer p, Action<BinaryWriter> body)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write(0);
			body(w);
			w.Flush();
			byte[] frame = ms.ToArray();
			BitConverter.GetBytes(frame.Length - 4).CopyTo(frame, 0);
			try { p.tcp.GetStream().Write(frame, 0, frame.Length); } catch (Exception) { }
		}

		// A value encoded as the single byte 0 is the client's null: it removes the key.
		static void Merge(Props target, Props delta)
		{
			foreach (KeyValuePair<string, byte[]> kv in delta) {
				if (kv.Value.Length == 1 && kv.Value[0] == 0) target.Remove(kv.Key); else target[kv.Key] = kv.Value;
			}
		}

		static Props ReadProps(BinaryReader r)
		{
			Props props = new Props();
			for (int n = r.ReadInt32(); n > 0; n--) {
				string k = Convert.ToBase64String(r.ReadBytes(r.ReadInt32()));
				props[k] = r.ReadBytes(r.ReadInt32());
			}
			return props;
		}

		static void WriteProps(BinaryWriter w, Props props)
		{
			w.Write(props.Count);
			foreach (KeyValuePair<string, byte[]> kv in props) {
				byte[] k = Convert.FromBase64String(kv.Key);
				w.Write(k.Length); w.Write(k); w.Write(kv.Value.Length); w.Write(kv.Value);
			}
		}

		static List<string> ReadKeys(BinaryReader r)
		{
			List<string> keys = new List<string>();
			for (int n = r.ReadInt32(); n > 0; n--) keys.Add(Convert.ToBase64String(r.ReadBytes(r.ReadInt32())));
			return keys;
		}

		static void WriteKeys(BinaryWriter w, List<string> keys)
		{
			w.Write(keys.Count);
			foreach (string k in keys) { byte[] b = Convert.FromBase64String(k); w.Write(b.Length); w.Write(b); }
		}
	}
}
