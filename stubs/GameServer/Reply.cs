// Stand-in for the game's web server: the binary reply that ConnectObject.ParseResponse reads.
// Integers are big-endian; a string is a 2-byte big-endian byte length, then UTF-8 (Util's readers).
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GameServer
{
	/// <summary>Big-endian writer in the form of Util.ReadByteTo*.</summary>
	public class Buf
	{
		readonly MemoryStream ms = new MemoryStream();

		public int Length => (int)ms.Length;
		public byte[] ToArray() => ms.ToArray();
		public Buf U8(int v) { ms.WriteByte((byte)v); return this; }
		public Buf I16(int v) { return U8(v >> 8).U8(v); }
		public Buf I32(int v) { return U8(v >> 24).U8(v >> 16).U8(v >> 8).U8(v); }
		public Buf Bytes(byte[] b) { ms.Write(b, 0, b.Length); return this; }
		public Buf Str(string s)
		{
			byte[] b = Encoding.UTF8.GetBytes(s ?? "");
			return I16(b.Length).Bytes(b);
		}
		/// <summary>Writes a block preceded by its byte length: size 1 (a u8), 2 or 4.</summary>
		public Buf Sized(int size, Buf block)
		{
			int n = block.Length;
			if (size == 1) U8(n); else if (size == 2) I16(n); else I32(n);
			return Bytes(block.ToArray());
		}
	}

	/// <summary>Status, then for 200 the 18 sections in order, each with its marker (0 when absent).</summary>
	public class Reply
	{
		public const int CONSTANTS = 1, USER = 2, RECORD = 3, TICKET = 4, IN_ROOM = 5, OTHER_USER = 6, PURCHASE = 7,
			INHERIT_CODE = 8, GIFT = 9, NEWS = 10, RANKING = 11, FRIEND = 12, ICON = 13, FLAG = 14, AD_MOVIE = 15,
			ASSET_BUNDLE = 16, EVENT = 17, GAME_DATA = 18;

		public int status;
		readonly Buf[] sections = new Buf[19];

		public Reply(int status = 200) { this.status = status; }

		public Reply Set(int section, Buf body) { sections[section] = body; return this; }

		public byte[] ToBytes()
		{
			var b = new Buf().I16(status);
			if (status != 200) return b.ToArray();
			for (int i = 1; i <= 18; i++)
			{
				Buf s = sections[i];
				if (s == null) { b.U8(0); continue; }
				switch (i)
				{
				// The marker is itself the section's size.
				case TICKET: case IN_ROOM: case INHERIT_CODE: case FLAG: case AD_MOVIE:
					b.Sized(1, s);
					break;
				// A presence flag, then a 2-byte size.
				case RECORD: case PURCHASE:
					b.U8(1).Sized(2, s);
					break;
				// A presence flag, then a 4-byte size.
				default:
					b.U8(1).Sized(4, s);
					break;
				}
			}
			return b.ToArray();
		}
	}
}
