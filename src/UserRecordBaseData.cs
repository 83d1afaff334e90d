/*
 * Holds one game type's record counters and parses them from a server response. ReadResponceData
 * reads winNum through getMonNum in a fixed order, each only while readSize is below size, with
 * the field width set by the Util reader used for it. GetDataClass picks the subclass for a round
 * type by finding which game mode in Constants.CONNECT_SEND_ROUND_TYPE lists it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ユーザー戦績基本データ
/// </summary>
public class UserRecordBaseData
{
    /// <summary>
    /// Each subclass constructor sets its own value; BASE is what remains on an instance of the
    /// base class, since type is never assigned there.
    /// </summary>
    public enum Type{
        BASE = 0 ,
        ONE_PLAY = 1 ,
        ONLINE_PLAY = 2 ,
        FRIEND_PLAY = 3 ,
    }
    public Type type{ get; protected set; }
    public int gameType{ get; protected set; }
    public int winNum{ get; protected set; }
    public int loseNum{ get; protected set; }
    public int drawNum{ get; protected set; }
    public int koikoiMax{ get; protected set; }
    public int koikoiNum{ get; protected set; }
    public int getMonMax{ get; protected set; }
    public int getMonNum{ get; protected set; }

    public UserRecordBaseData(){
        this.winNum = 0;
        this.loseNum = 0;
        this.drawNum = 0;
        this.koikoiMax = 0;
        this.koikoiNum = 0;
        this.getMonMax = 0;
        this.getMonNum = 0;
    }

    /// <summary>
    /// readSize and readIndex are counters owned by the caller: each read moves readIndex and adds
    /// the consumed bytes to readSize. readSize may already include earlier bytes, so size limits
    /// the whole sequence, and once it is reached the remaining counters keep their current values.
    /// </summary>
    public virtual void ReadResponceData(List<byte> responseData, int size, ref int readSize, ref int readIndex)
    {
        System.Text.StringBuilder sb = null;
        if( Debug.isDebugBuild )
        {
            sb = new System.Text.StringBuilder();
            sb.AppendLine( "=== UserRecordBaseData ReadResponceUserData ===" );
        }

        int prevReadIndex = 0;
        //勝数
        if (readSize < size) {
            prevReadIndex = readIndex;
            this.winNum = Util.ReadByteToInt (responseData, ref readIndex);
            readSize += (readIndex - prevReadIndex);

            if( Debug.isDebugBuild ) sb.AppendLine( "winNum:" + this.winNum + " readSize:" + ( readIndex - prevReadIndex ) );
        }
        //敗数
        if (readSize < size) {
            prevReadIndex = readIndex;
            this.loseNum = Util.ReadByteToInt (responseData, ref readIndex);
            readSize += (readIndex - prevReadIndex);

            if( Debug.isDebugBuild ) sb.AppendLine( "loseNum:" + this.loseNum + " readSize:" + ( readIndex - prevReadIndex ) );
        }
        //引分数
        if (readSize < size) {
            prevReadIndex = readIndex;
            this.drawNum = Util.ReadByteToInt (responseData, ref readIndex);
            readSize += (readIndex - prevReadIndex);

            if( Debug.isDebugBuild ) sb.AppendLine( "drawNum:" + this.drawNum + " readSize:" + ( readIndex - prevReadIndex ) );
        }
        //勝負ごいこい最大
        if (readSize < size) {
            prevReadIndex = readIndex;
            // koikoiMax is read as a byte and getMonMax below as a short; the other counters are
            // ints.
            this.koikoiMax = Util.ReadByteToByte (responseData, ref readIndex);
            readSize += (readIndex - prevReadIndex);

            if( Debug.isDebugBuild ) sb.AppendLine( "koikoiMax:" + this.koikoiMax + " readSize:" + ( readIndex - prevReadIndex ) );
        }
        //こいこい数
        if (readSize < size) {
            prevReadIndex = readIndex;
            this.koikoiNum = Util.ReadByteToInt (responseData, ref readIndex);
            readSize += (readIndex - prevReadIndex);

            if( Debug.isDebugBuild ) sb.AppendLine( "koikoiNum:" + this.koikoiNum + " readSize:" + ( readIndex - prevReadIndex ) );
        }
        //役満数
        if (readSize < size) {
            prevReadIndex = readIndex;
            this.getMonMax = Util.ReadByteToShort (responseData, ref readIndex);
            readSize += (readIndex - prevReadIndex);

            if( Debug.isDebugBuild ) sb.AppendLine( "getMonMax:" + this.getMonMax + " readSize:" + ( readIndex - prevReadIndex ) );
        }
        //役獲得数
        if (readSize < size) {
            prevReadIndex = readIndex;
            this.getMonNum = Util.ReadByteToInt (responseData, ref readIndex);
            readSize += (readIndex - prevReadIndex);

            if( Debug.isDebugBuild ) sb.AppendLine( "getMonNum:" + this.getMonNum + " readSize:" + ( readIndex - prevReadIndex ) );
        }
    }

    /// <summary>
    /// Builds the subclass for the first game mode whose table contains sendRoundType and sets its
    /// gameType; PASSWORD and FRIEND share the friend class. Returns null when no mode lists the
    /// value or the mode has no case.
    /// </summary>
    public static UserRecordBaseData GetDataClass(int sendRoundType)
    {
        UserRecordBaseData result = null;

        foreach( var pair in Constants.CONNECT_SEND_ROUND_TYPE )
        {
            if( pair.Value.ContainsValue( sendRoundType ) )
            {
                switch( pair.Key )
                {
                case Constants.GameMode.OFFLINE:
                    result = new UserRecordOnePlayData();
                    result.gameType = sendRoundType;
                    break;
                case Constants.GameMode.ONLINE:
                    result = new UserRecordOnlinePlayData();
                    result.gameType = sendRoundType;
                    break;
                case Constants.GameMode.PASSWORD:
                case Constants.GameMode.FRIEND:
                    result = new UserRecordFriendPlayData();
                    result.gameType = sendRoundType;
                    break;
                }
                // Stops at the first matching mode even when its key had no case.
                break;
            }
        }

        return result;
    }
}
