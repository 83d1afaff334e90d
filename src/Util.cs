/*
 * Stateless helpers. Big-endian readers walk a server response and advance a shared ref index.
 * Base64 wrappers sit around BinaryWriter and BinaryReader. The rest are an upper-bound cap,
 * random alphanumeric strings, numeric-name grid sorts, and builders of mail and share URLs opened
 * through Application.OpenURL.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// 汎用処理
/// </summary>
public static class Util
{
	// ランダム文字列に使う文字
	private const string RANDOM_CHARS = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

	/// <summary>
	/// One shared Random instance, so calls made in quick succession do not restart the same
	/// time-seeded sequence.
	/// </summary>
	private static System.Random random = new System.Random();

	//=========================================================================
	// サーバーレスポンスの読み込み（ビッグエンディアン）
	//=========================================================================

	// 1byte 符号なし
	public static byte ReadByteToByte(List<byte> data, ref int index)
	{
		// Each reader returns the value at index and moves index past it, so a chain of calls
		// reads fields in order.
		return data[index++];
	}

	// 2byte 符号あり
	public static short ReadByteToShort(List<byte> data, ref int index)
	{
		// Example: bytes 0xFF 0xFE give -2 after the short cast. An index past the end throws.
		short ret = (short)((data[index] << 8) | data[index + 1]);
		index += 2;
		return ret;
	}

	// 4byte 符号あり
	public static int ReadByteToInt(List<byte> data, ref int index)
	{
		int ret = (data[index] << 24) | (data[index + 1] << 16) | (data[index + 2] << 8) | data[index + 3];
		index += 4;
		return ret;
	}

	// 2byte 長さ(byte数) + UTF-8 文字列
	public static string ReadByteToString(List<byte> data, ref int index)
	{
		// The prefix is an unsigned 16-bit count of bytes, not characters, so a string is at most
		// 65535 bytes.
		int length = (data[index] << 8) | data[index + 1];
		index += 2;
		return Encoding.UTF8.GetString(ReadByteToBytes(data, length, ref index));
	}

	// 指定サイズのバイト列
	public static byte[] ReadByteToBytes(List<byte> data, int size, ref int index)
	{
		byte[] ret = data.GetRange(index, size).ToArray();
		index += size;
		return ret;
	}

	//=========================================================================
	// シリアライズ（BinaryWriter の出力を Base64 文字列にする）
	//=========================================================================

	public static string Serialize(Action<BinaryWriter> write)
	{
		using (MemoryStream ms = new MemoryStream())
		{
			using (BinaryWriter w = new BinaryWriter(ms))
			{
				// Disposing the writer flushes it before ToArray reads the stream.
				// MemoryStream.ToArray still works after the stream is closed.
				write(w);
			}
			return Convert.ToBase64String(ms.ToArray());
		}
	}

	public static void Desirialize(string data, Action<BinaryReader> read)
	{
		using (BinaryReader r = new BinaryReader(new MemoryStream(Convert.FromBase64String(data))))
		{
			read(r);
		}
	}

	//=========================================================================
	// その他
	//=========================================================================

	// 上限で切る
	public static int CapValue(int val, int cap)
	{
		// Applies only an upper bound; a val below cap is returned unchanged.
		return val > cap ? cap : val;
	}

	// 英数字のランダム文字列
	public static string GetRandomString(int length)
	{
		StringBuilder sb = new StringBuilder(length);
		for (int i = 0; i < length; i++)
		{
			sb.Append(RANDOM_CHARS[random.Next(RANDOM_CHARS.Length)]);
		}
		return sb.ToString();
	}

	// UIGrid.customSort 用：名前の数値で昇順
	public static int SortByNumericNameAsc(Transform a, Transform b)
	{
		// A name that is not an integer throws FormatException.
		return int.Parse(a.name).CompareTo(int.Parse(b.name));
	}

	// UIGrid.customSort 用：名前の数値で降順
	public static int SortByNumericNameDesc(Transform a, Transform b)
	{
		return int.Parse(b.name).CompareTo(int.Parse(a.name));
	}

	// メーラーを開く
	public static void MailTo(string to, string subject, string body)
	{
		// Subject and body are percent-encoded so that spaces, ampersands and non-ASCII text
		// survive in the URL.
		Application.OpenURL("mailto:" + to + "?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(body));
	}

	// LINE で送る
	public static void OpenLine(string text)
	{
		Application.OpenURL("line://msg/text/" + Uri.EscapeDataString(text));
	}

	// Twitter に投稿する
	public static void OpenTwitter(string text)
	{
		Application.OpenURL("https://twitter.com/intent/tweet?text=" + Uri.EscapeDataString(text));
	}
}
