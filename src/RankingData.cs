/*
 * Holds one ranking entry parsed from a server response. ReadResponce reads the user ID, name,
 * rank, score, friend state and block state in that fixed order. Each field is read only while the
 * bytes consumed are still below the entry's declared size, so a shorter entry leaves the later
 * properties at their defaults. Progress is reported through the ref counters, and the caller uses
 * them to step over any remainder.
 */
using System.Text;
using System.Collections.Generic;
using static Constants;

public class RankingData
{
	//=============================================================================
	// メンバ変数
	//=============================================================================
	public string userId			{ get; private set; }
	public string userName			{ get; private set; }
	public int rank					{ get; private set; }
	public int score				{ get; private set; }
	public FriendState friendState	{ get; private set; }
	public BlockState blockState	{ get; private set; }
	
	//=============================================================================
	// コンストラクタ
	//=============================================================================
	public RankingData()
	{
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
			sb.AppendLine("=== RankingData ReadResponce ===");
		}
		
		//=============================================================
		int startReadIndex = 0;
		
		// The size check runs before each field, not after it. The last field read may therefore
		// push readSize past size: with size 5 and readSize 4, one more field is still read in
		// full.
		if (readSize < size)
		{
			startReadIndex = readIndex;
			
			// The user ID arrives as an integer and is kept as its decimal string, so an ID of 42
			// is stored as "42".
			userId = Util.ReadByteToInt(responseData, ref readIndex).ToString();

			readSize += readIndex - startReadIndex;
			if (UnityEngine.Debug.isDebugBuild)
			{
				sb.AppendLine("userId:" + userId + " readSize:" + (readIndex - startReadIndex));
			}
		}
		
		if (readSize < size)
		{
			startReadIndex = readIndex;
			
			userName = Util.ReadByteToString(responseData, ref readIndex);
			
			readSize += readIndex - startReadIndex;
			if (UnityEngine.Debug.isDebugBuild)
			{
				sb.AppendLine("userName:" + userName + " readSize:" + (readIndex - startReadIndex));
			}
		}
		
		if (readSize < size)
		{
			startReadIndex = readIndex;
			
			// rank is read with ReadByteToByte, while score below uses ReadByteToInt. These
			// readers must match what the server sends, or every later field in the entry shifts.
			rank = Util.ReadByteToByte(responseData, ref readIndex);
			
			readSize += readIndex - startReadIndex;
			if (UnityEngine.Debug.isDebugBuild)
			{
				sb.AppendLine("rank:" + rank + " readSize:" + (readIndex - startReadIndex));
			}
		}
		
		if (readSize < size)
		{
			startReadIndex = readIndex;
			
			score = Util.ReadByteToInt(responseData, ref readIndex);
			
			readSize += readIndex - startReadIndex;
			if (UnityEngine.Debug.isDebugBuild)
			{
				sb.AppendLine("score:" + score + " readSize:" + (readIndex - startReadIndex));
			}
		}
		
		if (readSize < size)
		{
			startReadIndex = readIndex;

			// The byte is cast straight to FriendState. A value the enum does not name is still
			// stored and prints as its number.
			friendState = (FriendState)Util.ReadByteToByte(responseData, ref readIndex);
			
			readSize += readIndex - startReadIndex;
			if (UnityEngine.Debug.isDebugBuild)
			{
				sb.AppendLine("friendState:" + friendState + " readSize:" + (readIndex - startReadIndex));
			}
		}
		
		if (readSize < size)
		{
			startReadIndex = readIndex;
			
			blockState = (BlockState)Util.ReadByteToByte(responseData, ref readIndex);
			
			readSize += readIndex - startReadIndex;
			if (UnityEngine.Debug.isDebugBuild)
			{
				sb.AppendLine("blockState:" + blockState + " readSize:" + (readIndex - startReadIndex));
			}
		}
	}
}
