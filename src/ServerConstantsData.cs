/*
 * Holds server-supplied settings for tickets, friends, reviews and ad rewards, starting from
 * built-in defaults and overwriting them from a binary response. The constructor runs Init, so
 * every property has a usable value before any parse. ReadResponce reads the fields in one fixed
 * order from a shared byte list. It advances the caller's readIndex and adds the bytes each field
 * used to readSize. It stops taking fields once readSize reaches size, so a shorter payload
 * updates only a leading run of fields. GetUsedTicketNum maps a round type onto the three
 * per-round ticket costs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// サーバ設定値データクラス
/// </summary>
public class ServerConstantsData
{
    /// <summary>
    /// チケット回復値の最低値
    /// </summary>
    private const int TICKET_RECOVERY_MAX_UNDER_LIMIT = 1;

    /// <summary>
    /// Runs Init so that properties read before any ReadResponce return the defaults rather than
    /// zero and false.
    /// </summary>
    public ServerConstantsData()
    {
        Init();
    }

    /// <summary>
    /// サーバ設定値バージョン
    /// </summary>
    public int constVer { get; private set; }

    /// <summary>
    /// チケット交換objectの1回分の交換数
    /// </summary>
    public int ticketExchangeNum { get; private set; }

    /// <summary>
    /// チケットの最大所持個数
    /// </summary>
    public int ticketHasMax { get; private set; }

    /// <summary>
    /// 3路戦利用の必要チケット数
    /// </summary>
    public int ticketUsedNumType1 { get; private set; }

    /// <summary>
    /// 6路戦利用の必要チケット数
    /// </summary>
    public int ticketUsedNumType2 { get; private set; }

    /// <summary>
    /// 12路戦利用の必要チケット数
    /// </summary>
    public int ticketUsedNumType3 { get; private set; }

    /// <summary>
    /// チケット回復最大値
    /// </summary>
    public int ticketRecoveryMax { get; private set; }

    /// <summary>
    /// チケット回復時間(分)
    /// </summary>
    public int ticketRecoveryTime { get; private set; }

    /// <summary>
    /// 友達登録数
    /// </summary>
    public int friendMax { get; private set; }

    /// <summary>
    /// レビュー承認時の報酬チケット数
    /// </summary>
    public int reviewTicket { get; private set; }

    /// <summary>
    /// 広告動画視聴による報酬チケット数
    /// </summary>
    public int adMovieGiftNum { get; private set; }

    /// <summary>
    /// 広告動画再生回数（１日当たり）
    /// </summary>
    public int adMovieLimit { get; private set; }

    /// <summary>
    /// 獲得へのESポイント獲得を表示する閾値
    /// </summary>
    public int adMovieViewRate { get; private set; }

    /// <summary>
    /// レビュースイッチ 0:有効 1:無効
    /// </summary>
    public bool reviewOffFlg { get; private set; }

    /// <summary>
    /// レビュー初回起動時の譜面画面に入った回数
    /// </summary>
    public int reviewViewTiming { get; private set; }

    /// <summary>
    /// Sets the fallback values that stay in effect for any field the response omits. reviewOffFlg
    /// starts true and only becomes false when a flag byte is actually received with a value other
    /// than 1.
    /// </summary>
    private void Init()
    {
        constVer = 0;
        // Example: a payload that ends after constVer leaves this at 200 and ticketHasMax at 99.
        ticketExchangeNum = 200;
        ticketHasMax = 99;
        ticketUsedNumType1 = 1;
        ticketUsedNumType2 = 2;
        ticketUsedNumType3 = 3;
        ticketRecoveryMax = TICKET_RECOVERY_MAX_UNDER_LIMIT;
        ticketRecoveryTime = 1;
        friendMax = 0;
        reviewTicket = 0;
        adMovieGiftNum = 1;
        adMovieLimit = 0;
        adMovieViewRate = 0;
        reviewOffFlg = true;
        reviewViewTiming = 0;
    }

    /// <summary>
    /// Each field is read only while readSize is below size. readSize then grows by the distance
    /// readIndex moved, so the caller's count and position stay in step. Nothing is reset at the
    /// start of the call, so a field missing from this payload keeps whatever it last held, either
    /// the Init default or a value from an earlier response. Example: if size covers exactly the
    /// first three fields, constVer, ticketExchangeNum and ticketHasMax change and the rest keep
    /// their previous values.
    /// </summary>
    public void ReadResponce(List<byte> responseData, int size, ref int readSize, ref int readIndex)
    {
        // The builder is created only in debug builds. Every use below sits behind the same
        // isDebugBuild check, so release builds never touch the null reference.
        StringBuilder log = null;
        if ( Debug.isDebugBuild )
        {
            log = new StringBuilder();
            log.AppendLine( "=== ServerConstantsData ReadResponce ===" );
        }
        // Position saved before each read. readIndex minus this value gives the bytes that field
        // consumed.
        int prevReadIndex = 0;
        //設定値のバージョン番号を取得
        if (readSize < size)
        {
            prevReadIndex = readIndex;
            // Fields must be read in exactly the server's order and with the same reader per
            // field. Reading one field with the wrong reader shifts every field after it.
            constVer = Util.ReadByteToShort(responseData, ref readIndex);
            readSize += (readIndex - prevReadIndex);
            if ( Debug.isDebugBuild )
            {
                log.AppendLine( "constVer:" + constVer + " readSize:" + (readIndex - prevReadIndex) );
            }
        }
        //チケット交換数を取得
        if (readSize < size)
        {
            prevReadIndex = readIndex;
            ticketExchangeNum = Util.ReadByteToShort(responseData, ref readIndex);
            readSize += (readIndex - prevReadIndex);
            if ( Debug.isDebugBuild )
            {
                log.AppendLine( "ticketExchangeNum:" + ticketExchangeNum + " readSize:" + (readIndex - prevReadIndex) );
            }
        }
        //チケットの最大所持数を取得
        if(readSize < size)
        {
            prevReadIndex = readIndex;
            ticketHasMax = Util.ReadByteToShort(responseData, ref readIndex);
            readSize += (readIndex - prevReadIndex);
            if ( Debug.isDebugBuild )
            {
                log.AppendLine( "ticketHasMax:" + ticketHasMax + " readSize:" + (readIndex - prevReadIndex) );
            }
        }
        //3路戦利用の必要チケット数を取得
        if(readSize < size)
        {
            prevReadIndex = readIndex;
            // The three per-round costs use the byte reader, while the counts around them use the
            // short reader. Keep each call paired with its field when reordering.
            ticketUsedNumType1 = Util.ReadByteToByte(responseData, ref readIndex);
            readSize += (readIndex - prevReadIndex);
            if ( Debug.isDebugBuild )
            {
                log.AppendLine( "ticketUsedNumType1:" + ticketUsedNumType1 + " readSize:" + (readIndex - prevReadIndex) );
            }
        }
        //6路戦利用の必要チケット数を取得
        if(readSize < size)
        {
            prevReadIndex = readIndex;
            ticketUsedNumType2 = Util.ReadByteToByte(responseData, ref readIndex);
            readSize += (readIndex - prevReadIndex);
            if ( Debug.isDebugBuild )
            {
                log.AppendLine( "ticketUsedNumType2:" + ticketUsedNumType2 + " readSize:" + (readIndex - prevReadIndex) );
            }
        }
        //12路戦利用の必要チケット数を取得
        if(readSize < size)
        {
            prevReadIndex = readIndex;
            ticketUsedNumType3 = Util.ReadByteToByte(responseData, ref readIndex);
            readSize += (readIndex - prevReadIndex);
            if ( Debug.isDebugBuild )
            {
                log.AppendLine( "ticketUsedNumType3:" + ticketUsedNumType3 + " readSize:" + (readIndex - prevReadIndex) );
            }
        }

        //チケット回復最大値を取得
        if(readSize < size)
        {
            prevReadIndex = readIndex;
            ticketRecoveryMax = Util.ReadByteToShort(responseData, ref readIndex);
            readSize += (readIndex - prevReadIndex);
            if ( Debug.isDebugBuild )
            {
                log.AppendLine( "ticketRecoveryMax:" + ticketRecoveryMax + " readSize:" + (readIndex - prevReadIndex) );
            }
            //変更を加えるのは、このタイミングのみにしています。
            if (ticketRecoveryMax < TICKET_RECOVERY_MAX_UNDER_LIMIT)
            {
                // A received 0 or negative value is raised to 1, e.g. 0 becomes 1 while 5 stays 5.
                ticketRecoveryMax = TICKET_RECOVERY_MAX_UNDER_LIMIT;
            }
        }
        //チケット回復時間(分)を取得
        if(readSize < size)
        {
            prevReadIndex = readIndex;
            ticketRecoveryTime = Util.ReadByteToShort(responseData, ref readIndex);
            readSize += (readIndex - prevReadIndex);
            if ( Debug.isDebugBuild )
            {
                log.AppendLine( "ticketRecoveryTime:" + ticketRecoveryTime + " readSize:" + (readIndex - prevReadIndex) );
            }
        }
        //友達登録数を取得
        if(readSize < size)
        {
            prevReadIndex = readIndex;
            friendMax = Util.ReadByteToShort(responseData, ref readIndex);
            readSize += (readIndex - prevReadIndex);
            if ( Debug.isDebugBuild )
            {
                log.AppendLine( "friendMax:" + friendMax + " readSize:" + (readIndex - prevReadIndex) );
            }
        }
        //レビュー承認時の報酬チケット数を取得
        if(readSize < size)
        {
            prevReadIndex = readIndex;
            reviewTicket = Util.ReadByteToByte(responseData, ref readIndex);
            readSize += (readIndex - prevReadIndex);
            if ( Debug.isDebugBuild )
            {
                log.AppendLine( "reviewTicket:" + reviewTicket + " readSize:" + (readIndex - prevReadIndex) );
            }
        }

        //広告動画視聴による報酬チケット数を取得
        if (readSize < size)
        {
            prevReadIndex = readIndex;
            // Like every field here, this is taken only if earlier fields left readSize below
            // size; otherwise it stays at its default of 1.
            adMovieGiftNum = Util.ReadByteToByte(responseData, ref readIndex);
            readSize += (readIndex - prevReadIndex);
            if (Debug.isDebugBuild)
            {
                log.AppendLine("adMovieGiftNum:" + adMovieGiftNum + " readSize:" + (readIndex - prevReadIndex));
            }
        }

        //広告動画再生回数(1日あたり)を取得
        if (readSize < size)
        {
            prevReadIndex = readIndex;
            adMovieLimit = Util.ReadByteToByte(responseData, ref readIndex);
            readSize += (readIndex - prevReadIndex);
            if (Debug.isDebugBuild)
            {
                log.AppendLine("adMovieLimit:" + adMovieLimit + " readSize:" + (readIndex - prevReadIndex));
            }
        }

        //得へのESポイント獲得を表示する閾値を取得
        if (readSize < size)
        {
            prevReadIndex = readIndex;
            adMovieViewRate = Util.ReadByteToShort(responseData, ref readIndex);
            readSize += (readIndex - prevReadIndex);
            if (Debug.isDebugBuild)
            {
                log.AppendLine("adMovieViewRate:" + adMovieViewRate + " readSize:" + (readIndex - prevReadIndex));
            }
        }

        //レビュースイッチを取得
        if (readSize < size)
        {
            prevReadIndex = readIndex;
            // The raw byte is kept in flg for the debug log. Only the value 1 sets reviewOffFlg to
            // true; 0 or any other value sets it false.
            int flg = Util.ReadByteToByte(responseData, ref readIndex);
            reviewOffFlg = (flg == 1);
            readSize += (readIndex - prevReadIndex);
            if (Debug.isDebugBuild)
            {
                log.AppendLine("reviewOffFlg:" + reviewOffFlg + " val:" + (flg) + " readSize:" + (readIndex - prevReadIndex));
            }
        }

        //レビュー初回起動時の譜面画面に入った回数
        if (readSize < size)
        {
            prevReadIndex = readIndex;
            reviewViewTiming = Util.ReadByteToByte(responseData, ref readIndex);
            readSize += (readIndex - prevReadIndex);
            if (Debug.isDebugBuild)
            {
                log.AppendLine("reviewViewTiming:" + reviewViewTiming + " readSize:" + (readIndex - prevReadIndex));
            }
        }

        // The final line compares the declared size with the bytes actually consumed, which shows
        // at a glance whether the reads ran short of or past the payload.
        if (Debug.isDebugBuild)
        {
            log.AppendLine("size:" + size + " readSize:" + readSize);
            Debug.Log(log.ToString());
        }
    }

    /// <summary>
    /// 利用チケット数を取得
    /// </summary>
    /// <returns>利用チケット数</returns>
    /// <param name="roundType">ラウンドタイプ</param>
    public int GetUsedTicketNum(Constants.RoundType roundType)
    {
        // Starts at 0, so any round type other than the three listed returns 0 tickets instead of
        // throwing.
        int usedTicketNum = 0;
        // Example: ROUND_6 yields ticketUsedNumType2, which is 2 unless the server sent another
        // value.
        switch (roundType)
        {
            case Constants.RoundType.ROUND_3:
                usedTicketNum = ticketUsedNumType1;
                break;
            case Constants.RoundType.ROUND_6:
                usedTicketNum = ticketUsedNumType2;
                break;
            case Constants.RoundType.ROUND_12:
                usedTicketNum = ticketUsedNumType3;
                break;
        }
        return usedTicketNum;
    }
}
