/*
 * Keeps the notices received from the server in four lists: unread and read, each split into
 * public and personal. ReadResponce parses two size-prefixed blocks, each holding a count followed
 * by size-prefixed records parsed by ServerInfomationData. It refills the unread lists from them
 * and then empties both read lists. Callers take notices one at a time through GetInfoData, public
 * before personal, and must pass each back to ReadInfoData to move it to a read list; otherwise
 * the same notice keeps being returned. One shared instance is created lazily through the instance
 * property.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// サーバからのお知らせ管理クラス
/// </summary>
public class ServerInfomationManager
{
    /// <summary>
    /// instance
    /// </summary>
    private static ServerInfomationManager _instance;

    //=========================================================================
    // プライベートメンバー
    //=========================================================================

    /// <summary>
    /// 未読パブリックお知らせリスト
    /// </summary>
    private List<ServerInfomationData> publicInfoList = new List<ServerInfomationData>();

    /// <summary>
    /// 未読個別お知らせリスト
    /// </summary>
    private List<ServerInfomationData> privateInfoList = new List<ServerInfomationData>();

    /// <summary>
    /// 既読パブリックお知らせリスト
    /// </summary>
    private List<ServerInfomationData> publicReadInfoList = new List<ServerInfomationData>();

    /// <summary>
    /// 既読個別お知らせリスト
    /// </summary>
    private List<ServerInfomationData> privateReadInfoList = new List<ServerInfomationData>();

    //=========================================================================
    // パブリック関数
    //=========================================================================

    /// <summary>
    /// コンストラクタ
    /// </summary>
    private ServerInfomationManager()
    {
    }

    /// <summary>
    /// プロパティ
    /// </summary>
    public static ServerInfomationManager instance
    {
        // Creates the instance on first access. The private constructor leaves this getter as the
        // only way to obtain one.
        get
        {
            if( _instance == null )
            {
                _instance = new ServerInfomationManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// サーバからのレスポンスを解析
    /// </summary>
    /// <param name="responseData">レスポンスデータ</param>
    /// <param name="size">データシリアライズサイズ</param>
    /// <param name="readSize">読み取ったサイズ</param>
    /// <param name="readIndex">読み取り位置</param>
    public void ReadResponce(List<byte> responseData, int size, ref int readSize, ref int readIndex)
    {
        //デバッグ用
        StringBuilder log = null;
        if( Debug.isDebugBuild )
        {
            log = new StringBuilder();
            log.AppendLine( "=== ServerInfomationManager ReadResponce ===" );
        }

        //他の解析と違い、内包されるデータ毎に自身で解析したサイズを確保しておかないといけないのでローカル変数を用意
        int prevReadIndex = 0;      //直前のreadIndex
        // These block counters are kept apart from readSize so each block's bounds can be checked
        // on their own. They are added to readSize only when the block has been walked.
        int publicSize = 0;         //パブリック情報の格納されているデータサイズ
        int publicReadSize = 0;     //パブリック情報リードサイズ
        int privateSize = 0;        //プライベート情報の格納されているデータサイズ
        int privateReadSize = 0;    //プライベート情報リードサイズ

        //パブリック情報のデータサイズを取得
        if( readSize < size )
        {
            prevReadIndex = readIndex;
            publicSize = Util.ReadByteToInt( responseData, ref readIndex );
            readSize += ( readIndex - prevReadIndex );
            if( Debug.isDebugBuild )
            {
                log.AppendLine( "publicSize:" + publicSize + " readSize:" + ( readIndex - prevReadIndex ) );
            }
        }

        //パブリック情報を取得
        if( readSize < size && publicReadSize < publicSize )
        {
            // The block is entered only when its declared size is positive. With a size of 0,
            // nothing is read and publicInfoList keeps its earlier contents instead of being
            // cleared.
            prevReadIndex = readIndex;
            int publicNum = Util.ReadByteToByte( responseData, ref readIndex );
            publicReadSize += ( readIndex - prevReadIndex );
            if( Debug.isDebugBuild )
            {
                log.AppendLine( "publicNum:" + publicNum + " readSize:" + ( readIndex - prevReadIndex ) );
            }

            // Clearing happens after the count is read, so a new block replaces all unread public
            // notices, including ones never shown.
            publicInfoList.Clear();
            // The loop runs publicNum times, but a record is read only while publicReadSize is
            // below publicSize. If the count claims 3 records but the size covers two, the third
            // pass reads nothing and adds no object.
            for( int i = 0; i < publicNum; ++i )
            {
                int infoSize = 0;       //お知らせのデータサイズ
                if( publicReadSize < publicSize )
                {
                    prevReadIndex = readIndex;
                    infoSize = Util.ReadByteToInt( responseData, ref readIndex );
                    publicReadSize += ( readIndex - prevReadIndex );
                    if( Debug.isDebugBuild )
                    {
                        log.AppendLine( "infoSize:" + infoSize + " readSize:" + ( readIndex - prevReadIndex ) );
                    }
                }
                if( publicReadSize < publicSize )
                {
                    int readSizeOut = 0;
                    ServerInfomationData infoData = new ServerInfomationData( ServerInfomationData.InfoType.PUBLIC );
                    // Each record gets its own counter starting at 0 and infoSize as its bound. On
                    // return, readSizeOut holds the bytes that record consumed, including any
                    // trailing bytes passed over by its final adjustment.
                    infoData.ReadResponce( responseData, infoSize, ref readSizeOut, ref readIndex );
                    publicReadSize += readSizeOut;
                    if( Debug.isDebugBuild )
                    {
                        log.AppendLine( "infoData readSize:" + readSizeOut );
                    }

                    //知らせ情報を一時リストに突っ込む
                    publicInfoList.Add( infoData );
                }
            }
            //リード完了
            readSize += publicReadSize;
        }

        //個別情報のデータサイズを取得
        if( readSize < size )
        {
            prevReadIndex = readIndex;
            // The personal block repeats the public layout of size, count and size-prefixed
            // records, tracked by privateSize and privateReadSize under the same rules.
            privateSize = Util.ReadByteToInt( responseData, ref readIndex );
            readSize += ( readIndex - prevReadIndex );
            if( Debug.isDebugBuild )
            {
                log.AppendLine( "privateSize:" + privateSize + " readSize:" + ( readIndex - prevReadIndex ) );
            }
        }

        //個別情報を取得
        if( readSize < size && privateReadSize < privateSize )
        {
            prevReadIndex = readIndex;
            int privateNum = Util.ReadByteToByte( responseData, ref readIndex );
            privateReadSize += ( readIndex - prevReadIndex );
            if( Debug.isDebugBuild )
            {
                log.AppendLine( "privateNum:" + privateNum + " readSize:" + ( readIndex - prevReadIndex ) );
            }

            // As with the public list, this is cleared only when a personal block with a positive
            // size is present.
            privateInfoList.Clear();
            for( int i = 0; i < privateNum; ++i )
            {
                int infoSize = 0;       //お知らせのデータサイズ
                if( privateReadSize < privateSize )
                {
                    prevReadIndex = readIndex;
                    infoSize = Util.ReadByteToInt( responseData, ref readIndex );
                    privateReadSize += ( readIndex - prevReadIndex );
                    if( Debug.isDebugBuild )
                    {
                        log.AppendLine( "infoSize:" + infoSize + " readSize:" + ( readIndex - prevReadIndex ) );
                    }
                }
                if( privateReadSize < privateSize )
                {
                    int readSizeOut = 0;
                    ServerInfomationData infoData = new ServerInfomationData( ServerInfomationData.InfoType.PRIVATE );
                    infoData.ReadResponce( responseData, infoSize, ref readSizeOut, ref readIndex );
                    privateReadSize += readSizeOut;
                    if( Debug.isDebugBuild )
                    {
                        log.AppendLine( "infoData readSize:" + readSizeOut );
                    }

                    //知らせ情報を一時リストに突っ込む
                    privateInfoList.Add( infoData );
                }
            }
            //リード完了
            readSize += privateReadSize;
        }

        //既読リストをクリア
        ClearReadList();

        if( Debug.isDebugBuild )
        {
            log.AppendLine( "Parse ServerInfomationManager size:" + size + " readSize:" + readSize );
            Debug.Log( log.ToString() );
        }

        // 予約領域を含めて size と readSize が一致さるように readSize を調整
        prevReadIndex = readIndex;
        // Same trailing adjustment as in each record. The move of readIndex is added to readSize
        // so the caller's counters reach the end of this section.
        ConnectObject.ReadExtraSize( size, readSize, ref readIndex );
        readSize += ( readIndex - prevReadIndex );
    }

    /// <summary>
    /// 格納されている未読のお知らせを取得
    /// </summary>
    /// <returns></returns>
    public ServerInfomationData GetInfoData()
    {
        //優先順位で返す値を替えていく
        //パブリック優先
        if( publicInfoList.Count > 0 )
        {
            // The notice stays in its list; returning it does not mark it read.
            return publicInfoList[0];
        }
        //次に個別
        if( privateInfoList.Count > 0 )
        {
            return privateInfoList[0];
        }
        // null means both unread lists are empty.
        return null;
    }

    /// <summary>
    /// お知らせデータを読み込み済みリストへ移動させる
    /// </summary>
    /// <param name="infoData"></param>
    public void ReadInfoData( ServerInfomationData infoData )
    {
        //該当のお知らせデータを未読リストから取り出して、既読リストに移動
        if( publicInfoList.Contains( infoData ) )
        {
            // Membership is checked by reference, since ServerInfomationData defines no equality
            // of its own. Only the exact object handed out from an unread list moves; any other
            // object is ignored.
            publicInfoList.Remove( infoData );
            // The guard keeps a notice from appearing twice in the read list if it is somehow
            // removed and passed in again.
            if( !publicReadInfoList.Contains( infoData ) )
            {
                publicReadInfoList.Add( infoData );
            }
        }
        if( privateInfoList.Contains( infoData ) )
        {
            privateInfoList.Remove( infoData );
            if( !privateReadInfoList.Contains( infoData ) )
            {
                privateReadInfoList.Add( infoData );
            }
        }
    }

    /// <summary>
    /// 読み込み済みパブリックお知らせリストを取得
    /// </summary>
    /// <returns></returns>
    public List<ServerInfomationData> GetPublicReadList()
    {
        // Returns the manager's own list rather than a copy, so caller changes show up here. Its
        // contents are emptied on the next ReadResponce.
        return publicReadInfoList;
    }

    /// <summary>
    /// 読み込み済み個別お知らせリストを取得
    /// </summary>
    /// <returns></returns>
    public List<ServerInfomationData> GetPrivateReadList()
    {
        return privateReadInfoList;
    }

    /// <summary>
    /// 格納されている読み込み済みお知らせをクリア
    /// </summary>
    public void ClearReadList()
    {
        // ReadResponce calls this at the end of every parse, so the read lists hold only notices
        // read since the last response.
        publicReadInfoList.Clear();
        privateReadInfoList.Clear();
    }
}
