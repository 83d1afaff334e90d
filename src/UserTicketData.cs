/*
 * Holds the user's ticket count and the time the next ticket recovers. ReadResponceData reads the
 * count and the server's timing fields from a binary response. It then turns the server's last
 * recovery time into a local DateTime. UpdateRecoveryTime later adds one ticket for each recovery
 * interval that has passed, up to the server's maximum.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

// 
// ユーザーチケット情報
// 
public class UserTicketData {
    // 最低１枚
    private const int MAX_TICKET_NUM_MIN = 1;

    public UserTicketData() {
        hasTicketNum    = 0;
        chageFlg        = false;
        chageLimit      = string.Empty;
        prevRecoverTime = 0;
        serverTime      = 0;
        // Defaults to now, so the first UpdateRecoveryTime call already counts as due.
        nextRecoveryTime= DateTime.Now;
    }

    // チケット枚数
    public int hasTicketNum { get; private set; }
    // 値段が上がる
    public bool chageFlg { get; private set; }
    // 上がる期限
    public string chageLimit { get; private set; }
    // 直前の回復時間
    public int prevRecoverTime { get; private set; }
    // サーバー時間
    public int serverTime { get; private set; }
    // 次の回復時間
    public DateTime nextRecoveryTime { get; private set; }

    // 受信処理
    public void ReadResponceData( List<byte> responseData, int size, ref int readSize, ref int readIndex ) {
        StringBuilder _sb = null;
        if ( Debug.isDebugBuild ) {
            _sb = new StringBuilder();
            _sb.AppendLine("=== UserTicketData ReadResponceUserData ===");
        }

        // Fields come in order: ticket count as a short, a raise flag byte, a limit string, the
        // previous recovery time as an int and the server time as an int. Each is read only while
        // readSize < size.
        int tmpReadIndex = 0;

        // 手持ち花札
        if ( readSize < size ) {
            tmpReadIndex = readIndex;
            hasTicketNum = Util.ReadByteToShort(responseData, ref readIndex );
            readSize += (readIndex - tmpReadIndex);
            if ( Debug.isDebugBuild ) {
                _sb.AppendLine("hasTicketNum:" + hasTicketNum + " readSize:" + (readIndex - tmpReadIndex));
            }
        }
        // 今後枚数が上がる
        if ( readSize < size ) {
            tmpReadIndex = readIndex;
            chageFlg = (Util.ReadByteToByte(responseData, ref readIndex) > 0) ? true : false;
            readSize += (readIndex - tmpReadIndex);
            if ( Debug.isDebugBuild ) {
                _sb.AppendLine("chageFlg:" + chageFlg + " readSize:" + (readIndex - tmpReadIndex));
            }
        }
        // 値上がり期限
        if ( readSize < size ) {
            tmpReadIndex = readIndex;
            chageLimit = Util.ReadByteToString(responseData, ref readIndex );
            readSize += (readIndex - tmpReadIndex);
            if ( Debug.isDebugBuild ) {
                _sb.AppendLine("chageLimit:" + chageLimit + " readSize:" + (readIndex - tmpReadIndex));
            }
        }
        // 直前の回復時間
        if ( readSize < size ) {
            tmpReadIndex = readIndex;
            prevRecoverTime = Util.ReadByteToInt(responseData, ref readIndex );
            readSize += (readIndex - tmpReadIndex);
            if ( Debug.isDebugBuild ) {
                _sb.AppendLine("prevRecoverTime:" + prevRecoverTime + " readSize:" + (readIndex - tmpReadIndex));
            }
        }
        // サーバー現在時間
        if ( readSize < size ) {
            tmpReadIndex = readIndex;
            serverTime = Util.ReadByteToInt(responseData, ref readIndex );
            readSize += (readIndex - tmpReadIndex);
            if ( Debug.isDebugBuild ) {
                _sb.AppendLine("serverTime:" + serverTime + " readSize:" + (readIndex - tmpReadIndex));
            }
        }

        // 次の回復時間(秒指定)
        {
            // Remaining seconds are the interval minus the time since the last recovery. For
            // example, interval 600, serverTime 1000 and prevRecoverTime 800 give 400 seconds from
            // now. With no previous time the value stays 0, so the next recovery is due at once,
            // and a negative result puts it in the past.
            int recoveryTime = 0;
            // クライアント処理でTickTackしているため、必ずしもサーバーからのレスポンスのときとマッチしていない場合も存在する
            // 上記の場合は回復しないものとする
            if ( prevRecoverTime > 0 ) {
                recoveryTime = GlobalData.instance.serverConstantsData.ticketRecoveryTime - (serverTime - prevRecoverTime);
            }

            long tmpTicks = DateTime.Now.Ticks;
            TimeSpan tmpTime = new TimeSpan(0, 0, recoveryTime);
            nextRecoveryTime = new DateTime( tmpTicks + tmpTime.Ticks );

            if ( Debug.isDebugBuild ) {
                _sb.AppendLine( "size:" + size + " readSize:" + readSize );
                Debug.Log( _sb.ToString() );
            }
        }
    }

    public void UpdateRecoveryTime() {
        DateTime now = DateTime.Now;

        // Each pass adds one ticket and moves the due time one interval further, so several
        // overdue intervals are caught up in one call. For example, a due time 30 s ago with a 600
        // s interval adds one ticket and sets the next due time 570 s ahead.
        while ( true ) {
            // まだ回復ならなにもしない
            if ( now.Ticks < nextRecoveryTime.Ticks ) {
                break;
            }

            // 最大値なら何もしない
            if ( hasTicketNum >= GlobalData.instance.serverConstantsData.ticketRecoveryMax  ) {
                // At the maximum the loop stops without moving nextRecoveryTime, so it can stay in
                // the past; the next call after the count drops below the maximum then adds a
                // ticket at once.
                break;
            }
            
            ++ hasTicketNum;

            // さらに回復時間を算出
            long tmpTicks = nextRecoveryTime.Ticks;
            TimeSpan tmpTime = new TimeSpan(0, 0, GlobalData.instance.serverConstantsData.ticketRecoveryTime);
            nextRecoveryTime = new DateTime( tmpTicks + tmpTime.Ticks );

            if ( Debug.isDebugBuild ) {
                Debug.Log( "hasTicketNum:" + hasTicketNum + " nextRecoveryTime:" + nextRecoveryTime );
            }
        }
    }
}
