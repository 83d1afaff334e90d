/*
 * Holds the server's answer on whether an ad movie may be watched, as one shared instance created
 * on first access. ReadResponce reads a flag byte and, only when that byte equals 1, the previous
 * view time and the current server time. Each field is read only while readSize is still below the
 * declared size. Callers read the three properties after the response has been parsed.
 */
using System.Text;
using System.Collections.Generic;

using UnityEngine;

public class ServerAdMovieData
{
	private static ServerAdMovieData _instance;

	//=============================================================================
	// プロパティ
	//=============================================================================
	// 視聴可否フラグ
	public bool canFlg {
		get;
		private set;
	}

	// 前に見た時間（鯖比較用）
	public int prevViewTime {
		get;
		private set;
	}

	// 今の時間（鯖比較用）
	public int nowServerTime {
		get;
		private set;
	}

	/// <summary>
	/// Gets the instance.(singleton)
	/// </summary>
	/// <value>The instance.(singleton)</value>
	public static ServerAdMovieData instance {
		get {
			if (_instance == null) {
				_instance = new ServerAdMovieData ();
			}
			return _instance;
		}
	}

	//=============================================================================
	// コンストラクタ
	//=============================================================================
	// コンストラクタ
	private ServerAdMovieData ()
	{
		// The instance starts as not allowed, with both times at 0, until a response is read.
		this.canFlg = false;
		this.prevViewTime = 0;
		this.nowServerTime = 0;
	}

	//=============================================================================
	// メソッド
	//=============================================================================
	// 返答データの読み込み
	public void ReadResponce(List<byte> responseData, int size, ref int readSize, ref int readIndex)
	{
		StringBuilder sb = null;
		if (UnityEngine.Debug.isDebugBuild)
		{
			sb = new StringBuilder();
			sb.AppendLine("=== ServerAdMovieData ReadResponce ===");
		}

		//=============================================================
		int startReadIndex = 0;

		// 可否判定
		if (readSize < size)
		{
			startReadIndex = readIndex;
			
			// Only a byte of exactly 1 sets the flag. A 0 or any other value leaves it false.
			canFlg = (Util.ReadByteToByte(responseData, ref readIndex) == (byte)1);
			
			readSize += readIndex - startReadIndex;
			if (UnityEngine.Debug.isDebugBuild)
			{
				sb.AppendLine("canFlg:" + canFlg + " readSize:" + (readIndex - startReadIndex));
			}
		}

		// 可の場合は送られてくる
		if (this.canFlg) {
			// 前回見た時間
			if (readSize < size)
			{
				// The times are read only when the flag is set. On a later false response they
				// keep whatever an earlier response stored.
				startReadIndex = readIndex;
				
				prevViewTime = Util.ReadByteToInt(responseData, ref readIndex);
				
				readSize += readIndex - startReadIndex;
				if (UnityEngine.Debug.isDebugBuild)
				{
					sb.AppendLine("prevViewTime:" + prevViewTime + " readSize:" + (readIndex - startReadIndex));
				}
			}
			// 今の時間
			if (readSize < size)
			{
				startReadIndex = readIndex;
				
				nowServerTime = Util.ReadByteToInt(responseData, ref readIndex);
				
				readSize += readIndex - startReadIndex;
				if (UnityEngine.Debug.isDebugBuild)
				{
					sb.AppendLine("nowServerTime:" + nowServerTime + " readSize:" + (readIndex - startReadIndex));
				}
			}
		}

		//-------------------------------------------------------------
		if (UnityEngine.Debug.isDebugBuild)
		{
			// The log sets the declared size against readSize. This method does not step over
			// leftover bytes itself, so readIndex ends just after the last field read.
			sb.AppendLine("size:" + size + " readSize:" + readSize);
			Debug.Log(sb.ToString());
		}
	}
}
