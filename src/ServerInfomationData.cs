/*
 * Represents one notice record, public or personal, parsed from the binary response. The type is
 * fixed at construction, and the other fields start as -1 and empty strings. ReadResponce then
 * fills the id, date, title and message in that order while readSize stays below the record's
 * size. ServerInfomationManager creates one object per record and uses the byte count this method
 * reports to walk through its block.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// サーバからのお知らせデータクラス
/// </summary>
public class ServerInfomationData
{
    //=========================================================================
    // 定義
    //=========================================================================

    public enum InfoType
    {
        /// <summary>
        /// PUBLIC and PRIVATE decide which of the manager's unread and read lists a record goes
        /// into.
        /// </summary>
        PUBLIC,     //パブリックのお知らせ情報
        PRIVATE     //個人のお知らせ情報
    }

    //=========================================================================
    // メンバー
    //=========================================================================

    /// <summary>
    /// お知らせのタイプ
    /// </summary>
    public InfoType infoType { get; private set; }

    /// <summary>
    /// お知らせID
    /// </summary>
    public int infoId { get; private set; }

    /// <summary>
    /// お知らせの日付
    /// </summary>
    public string date { get; private set; }

    /// <summary>
    /// お知らせのタイトル
    /// </summary>
    public string title { get; private set; }

    /// <summary>
    /// お知らせのテキスト
    /// </summary>
    public string msg { get; private set; }

    //=========================================================================
    // パブリック関数
    //=========================================================================

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ServerInfomationData(InfoType infoType)
    {
        this.infoType = infoType;

        // -1 marks a record whose id was never read; a payload too short for the first field
        // leaves it untouched.
        infoId = -1;
        date = string.Empty;
        title = string.Empty;
        msg = string.Empty;
    }

    /// <summary>
    /// サーバからのレスポンスを解析
    /// </summary>
    /// <param name="responseData">レスポンスデータ</param>
    /// <param name="size">データシリアライズサイズ</param>
    /// <param name="readSize">読み取ったサイズ</param>
    /// <param name="readIndex">読み取り位置</param>
    /// <remarks>
    /// 渡されるリストは覚えて置かない様注意！
    /// 引数のreadIndexの値は書き換える可能性有り。
    /// </remarks>
    public void ReadResponce(List<byte> responseData, int size, ref int readSize, ref int readIndex)
    {
        StringBuilder log = null;
        if( Debug.isDebugBuild )
        {
            log = new StringBuilder();
            log.AppendLine( "=== ServerInfomationData ReadResponce ===" );
        }

        int prevReadIndex = 0;

        //お知らせID
        if( readSize < size )
        {
            prevReadIndex = readIndex;
            // Fields are optional from the tail. Once readSize reaches size, later fields keep the
            // empty-string defaults set by the constructor.
            infoId = Util.ReadByteToInt( responseData, ref readIndex );
            readSize += ( readIndex - prevReadIndex );
            if( Debug.isDebugBuild )
            {
                log.AppendLine( "infoId:" + infoId + " readSize:" + ( readIndex - prevReadIndex ) );
            }
        }

        //日付
        if( readSize < size )
        {
            prevReadIndex = readIndex;
            // The date is kept as the raw string received; nothing in this class parses it.
            date = Util.ReadByteToString( responseData, ref readIndex );
            readSize += ( readIndex - prevReadIndex );
            if( Debug.isDebugBuild )
            {
                log.AppendLine( "date:" + date + " readSize:" + ( readIndex - prevReadIndex ) );
            }
        }

        //タイトル
        if( readSize < size )
        {
            prevReadIndex = readIndex;
            title = Util.ReadByteToString( responseData, ref readIndex );
            readSize += ( readIndex - prevReadIndex );
            if( Debug.isDebugBuild )
            {
                log.AppendLine( "title:" + title + " readSize:" + ( readIndex - prevReadIndex ) );
            }
        }

        //お知らせ内容
        if( readSize < size )
        {
            prevReadIndex = readIndex;
            msg = Util.ReadByteToString( responseData, ref readIndex );
            readSize += ( readIndex - prevReadIndex );
            if( Debug.isDebugBuild )
            {
                log.AppendLine( "msg:" + msg + " readSize:" + ( readIndex - prevReadIndex ) );
            }

        }

        // The log reports the record's declared size against the bytes consumed before the
        // trailing adjustment below.
        if( Debug.isDebugBuild )
        {
            log.AppendLine( "Parse ServerInfomationData size:" + size + " readSize:" + readSize );
            Debug.Log( log.ToString() );
        }

        // 予約領域を含めて size と readSize が一致さるように readSize を調整
        prevReadIndex = readIndex;
        // Whatever distance ReadExtraSize moves readIndex is also added to readSize. This keeps
        // the caller's per-record count equal to the bytes actually passed over, so the next
        // record starts at the right position.
        ConnectObject.ReadExtraSize( size, readSize, ref readIndex );
        readSize += ( readIndex - prevReadIndex );
    }
}
