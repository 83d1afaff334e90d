/*
 * Debug viewer that keeps a hidden card object for every Month and MonthIndex pair. For player
 * one, it tracks which of those cards are taken, grouped by card type, and which remain.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugWinningCheckViewer : DebugViewer {
    // デバッグ用に作成したカードリスト
    List<CardObject> listCreateCard = null;

    // [プレイヤー1]取得したカード
    Dictionary<CardObject.CardType, List<CardObject>> dicGetCard = new Dictionary<CardObject.CardType, List<CardObject>>();

    // [プレイヤー1]残りのカード
    List<CardObject> listNoneGetCard = new List<CardObject>();

    /// <summary>
    /// Cards are created only on the first SetInit, while listCreateCard is still null; later calls
    /// reuse them and only reset the tracking collections.
    /// </summary>
    protected override void SetInit() {
        // 引いた直後の花札作成
        if ( listCreateCard == null ) {
            listCreateCard = new List<CardObject>();
            foreach ( CardObject.Month month in System.Enum.GetValues(typeof(CardObject.Month)) ) {
                foreach ( CardObject.MonthIndex monthIndex in System.Enum.GetValues(typeof(CardObject.MonthIndex)) ) {
                    // 花札作成
                    CardObject cardObject = CardObject.CreateObject(gameObject);
                    cardObject.Init( month, monthIndex, CardObject.CardState.CARD_STATE_NONE, "Default", 0, false, Vector3.zero, null, true );
                    listCreateCard.Add( cardObject );

                    cardObject.gameObject.SetActive( false );
                }
            }
        }

        // Every SetInit starts over with one empty list per CardType and puts every created card
        // back in the remaining list.
        dicGetCard.Clear();
        foreach( CardObject.CardType cardType in System.Enum.GetValues(typeof(CardObject.CardType)) ) {
            dicGetCard.Add( cardType, new List<CardObject>() );
        }

        listNoneGetCard.Clear();
        foreach( CardObject cardObj in listCreateCard ) {
            listNoneGetCard.Add( cardObj );
        }
    }

    /// <summary>
    /// Opening and closing only toggle this object's active state; the cards were deactivated one
    /// by one, so they stay hidden either way.
    /// </summary>
    protected override void SetOpen() {
        gameObject.SetActive( true );
    }

    protected override void SetClose() {
        gameObject.SetActive( false );
    }
}
