/*
 * Holds one game type's current and best win streak, parsed from a server response.
 * ReadResponceData reads gameType as a byte, then chainWinNum and chainWinMax as shorts, each only
 * while readSize is below size, advancing the caller's readIndex and readSize.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ユーザー戦績連勝データ
/// </summary>
public class UserRecordChainWinData
{
    public int gameType{ get; private set; }
    public int chainWinNum{ get; private set; }
    public int chainWinMax{ get; private set; }

    public UserRecordChainWinData(){
        this.chainWinNum = 0;
        this.chainWinMax = 0;
    }

    /// <summary>
    /// Fields skipped because size was reached keep their previous values; gameType stays 0 on a
    /// new object.
    /// </summary>
    public void ReadResponceData(List<byte> responseData, int size, ref int readSize, ref int readIndex)
    {
        System.Text.StringBuilder sb = null;
        if( Debug.isDebugBuild )
        {
            sb = new System.Text.StringBuilder();
            sb.AppendLine( "=== UserRecordBaseData ReadResponceUserData ===" );
        }

        int prevReadIndex = 0;
        //ゲームタイプ
        if (readSize < size) {
            prevReadIndex = readIndex;
            this.gameType = Util.ReadByteToByte (responseData, ref readIndex);
            readSize += (readIndex - prevReadIndex);

            if( Debug.isDebugBuild ) sb.AppendLine( "gameType:" + this.gameType + " readSize:" + ( readIndex - prevReadIndex ) );
        }
        //連勝数
        if (readSize < size) {
            prevReadIndex = readIndex;
            this.chainWinNum = Util.ReadByteToShort (responseData, ref readIndex);
            readSize += (readIndex - prevReadIndex);

            if( Debug.isDebugBuild ) sb.AppendLine( "chainWinNum:" + this.chainWinNum + " readSize:" + ( readIndex - prevReadIndex ) );
        }
        //最大連勝数
        if (readSize < size) {
            prevReadIndex = readIndex;
            this.chainWinMax = Util.ReadByteToShort (responseData, ref readIndex);
            readSize += (readIndex - prevReadIndex);

            if( Debug.isDebugBuild ) sb.AppendLine( "chainWinMax:" + this.chainWinMax + " readSize:" + ( readIndex - prevReadIndex ) );
        }
    }
}
