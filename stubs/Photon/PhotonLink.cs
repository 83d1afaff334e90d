// Stands in for PUN classic's connection to the Photon cloud: a TCP link to the loopback relay (stubs/GameServer/Relay*.cs).
// Frames are a 4-byte length then a BinaryWriter message starting with its code; property keys and values,
// and RPC arguments, travel as tagged values (Encode/Decode), which the relay keeps as opaque bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

internal class PhotonLink
{
	// Requests (the relay's Relay.cs uses the same codes).
	internal const byte JOIN_LOBBY = 1, CREATE_ROOM = 2, JOIN_ROOM = 3, JOIN_RANDOM = 4, LEAVE_ROOM = 5,
		SET_PLAYER_PROPS = 6, SET_ROOM_PROPS = 7, SET_ROOM_INFO = 8, RPC = 9;
	// Answers and events.
	internal const byte ROOM_LIST = 101, JOINED_LOBBY = 102, JOINED_ROOM = 103, OP_FAILED = 104, PLAYER_JOINED = 105,
		PLAYER_LEFT = 106, PLAYER_PROPS = 107, ROOM_PROPS = 108, ROOM_INFO = 109, LEFT_ROOM = 111;

	TcpClient tcp;
	NetworkStream stream;
	readonly object writeLock = new object();
	volatile bool closing;

	internal void Start()
	{
		new Thread(Run) { IsBackground = true, Name = "PhotonLink" }.Start();
	}

	void Run()
	{
		bool connected = false;
		try {
			string address = Environment.GetEnvironmentVariable("PHOTON_RELAY");
			if (string.IsNullOrEmpty(address)) address = "127.0.0.1:5055";
			int colon = address.LastIndexOf(':');
			tcp = new TcpClient { NoDelay = true };
			tcp.Connect(address.Substring(0, colon), int.Parse(address.Substring(colon + 1)));
			stream = tcp.GetStream();
			connected = true;
			Host.Post(() => PhotonNetwork.OnLinkUp(this));
			BinaryReader r = new BinaryReader(stream);
			while (!closing) {
				int n = r.ReadInt32();
				byte[] frame = r.ReadBytes(n);
				if (frame.Length < n) break;
				Host.Post(() => PhotonNetwork.OnFrame(this, new BinaryReader(new MemoryStream(frame))));
			}
		} catch (Exception) {
		}
		try { if (tcp != null) tcp.Close(); } catch (Exception) { }
		Host.Post(() => PhotonNetwork.OnLinkDown(this, connected, closing));
	}

	internal void Send(Action<BinaryWriter> body)
	{
		MemoryStream ms = new MemoryStream();
		BinaryWriter w = new BinaryWriter(ms);
		w.Write(0);
		body(w);
		w.Flush();
		byte[] frame = ms.ToArray();
		BitConverter.GetBytes(frame.Length - 4).CopyTo(frame, 0);
		lock (writeLock) {
			try { stream.Write(frame, 0, frame.Length); } catch (Exception) { }
		}
	}

	internal void Close()
	{
		closing = true;
		try { tcp.Client.Shutdown(SocketShutdown.Both); tcp.Close(); } catch (Exception) { }
	}

	#region values

	internal static void WriteBlob(BinaryWriter w, byte[] b) { w.Write(b.Length); w.Write(b); }
	internal static byte[] ReadBlob(BinaryReader r) { return r.ReadBytes(r.ReadInt32()); }

	internal static void WriteProps(BinaryWriter w, Hashtable h)
	{
		w.Write(h == null ? 0 : h.Count);
		if (h == null) return;
		foreach (KeyValuePair<object, object> kv in h) { WriteBlob(w, Encode(kv.Key)); WriteBlob(w, Encode(kv.Value)); }
	}

	internal static Hashtable ReadProps(BinaryReader r)
	{
		Hashtable h = new Hashtable();
		for (int n = r.ReadInt32(); n > 0; n--) { object k = Decode(ReadBlob(r)); h[k] = Decode(ReadBlob(r)); }
		return h;
	}

	// Lobby keys go as encoded strings, so that the relay matches them against the encoded property keys.
	internal static void WriteKeys(BinaryWriter w, string[] keys)
	{
		w.Write(keys.Length);
		foreach (string k in keys) WriteBlob(w, Encode(k));
	}

	internal static string[] ReadKeys(BinaryReader r)
	{
		string[] keys = new string[r.ReadInt32()];
		for (int i = 0; i < keys.Length; i++) keys[i] = (string)Decode(ReadBlob(r));
		return keys;
	}

	internal static byte[] Encode(object o)
	{
		MemoryStream ms = new MemoryStream();
		BinaryWriter w = new BinaryWriter(ms);
		Write(w, o);
		w.Flush();
		return ms.ToArray();
	}

	internal static object Decode(byte[] b)
	{
		return Read(new BinaryReader(new MemoryStream(b)));
	}

	// Tags: 0 null, 1 bool, 2 byte, 3 short, 4 int (enums go as their int), 5 long, 6 float, 7 double, 8 string,
	// 9 byte[], 10 int[], 11 string[], 12 object[], 13 Hashtable.
	static void Write(BinaryWriter w, object o)
	{
		if (o == null) { w.Write((byte)0); return; }
		if (o is Enum) o = Convert.ToInt32(o);
		switch (o) {
		case bool v: w.Write((byte)1); w.Write(v); break;
		case byte v: w.Write((byte)2); w.Write(v); break;
		case short v: w.Write((byte)3); w.Write(v); break;
		case int v: w.Write((byte)4); w.Write(v); break;
		case long v: w.Write((byte)5); w.Write(v); break;
		case float v: w.Write((byte)6); w.Write(v); break;
		case double v: w.Write((byte)7); w.Write(v); break;
		case string v: w.Write((byte)8); w.Write(v); break;
		case byte[] v: w.Write((byte)9); WriteBlob(w, v); break;
		case int[] v: w.Write((byte)10); w.Write(v.Length); foreach (int x in v) w.Write(x); break;
		case string[] v: w.Write((byte)11); w.Write(v.Length); foreach (string x in v) w.Write(x); break;
		case object[] v: w.Write((byte)12); w.Write(v.Length); foreach (object x in v) Write(w, x); break;
		case Hashtable v: w.Write((byte)13); WriteProps(w, v); break;
		// Types beyond these tags throw here, including Dictionary and PUN's registered Vector3,
		// Quaternion and PhotonPlayer, which Photon itself serializes.
		default: throw new ArgumentException("Photon cannot serialize a " + o.GetType());
		}
	}

	static object Read(BinaryReader r)
	{
		switch (r.ReadByte()) {
		case 1: return r.ReadBoolean();
		case 2: return r.ReadByte();
		case 3: return r.ReadInt16();
		case 4: return r.ReadInt32();
		case 5: return r.ReadInt64();
		case 6: return r.ReadSingle();
		case 7: return r.ReadDouble();
		case 8: return r.ReadString();
		case 9: return ReadBlob(r);
		case 10: { int[] a = new int[r.ReadInt32()]; for (int i = 0; i < a.Length; i++) a[i] = r.ReadInt32(); return a; }
		case 11: { string[] a = new string[r.ReadInt32()]; for (int i = 0; i < a.Length; i++) a[i] = r.ReadString(); return a; }
		case 12: { object[] a = new object[r.ReadInt32()]; for (int i = 0; i < a.Length; i++) a[i] = Read(r); return a; }
		case 13: return ReadProps(r);
		default: return null;
		}
	}

	#endregion
}
