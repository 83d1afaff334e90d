/*
 * Holds one shop article described by the server, parsed from a binary response. ReadResponce
 * reads the id, name, product code, price, quantity and the sale start and end dates in a fixed
 * order. Each field is read only while readSize is below size, and each read advances the shared
 * readIndex and adds the bytes consumed to readSize. The dates arrive as strings and are converted
 * to DateTime; a string that fails to convert leaves the property as it was.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// サーバ上のショップ記事
/// </summary>
public class ServerShopData
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ServerShopData() {}

    /// <summary>
    /// 記事ID
    /// </summary>
    public int articleId { get; private set; }

    /// <summary>
    /// 商品名
    /// </summary>
    public string itemName { get; private set; }

    /// <summary>
    /// 商品コード
    /// </summary>
    public string productCode { get; private set; }

    /// <summary>
    /// 商品価格
    /// </summary>
    public int price { get; private set; }

    /// <summary>
    /// プレゼント数量
    /// </summary>
    public int num { get; private set; }

    /// <summary>
    /// 販売開始日
    /// </summary>
    public System.DateTime startDate { get; private set; }

    /// <summary>
    /// 販売終了日
    /// </summary>
    public System.DateTime endDate { get; private set; }

    /// <summary>
    /// プロパティ初期化
    /// </summary>
    private void Init()
    {
        articleId = -1;
        itemName = string.Empty;
        productCode = string.Empty;
        price = 0;
        num = 0;
        startDate = new System.DateTime(0);
        endDate = new System.DateTime(0);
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
        if ( Debug.isDebugBuild )
        {
            log = new StringBuilder();
            log.AppendLine( "=== ServerShopData ReadResponce ===" );
        }

        // Position saved before each read. The difference from readIndex afterwards is what gets
        // added to readSize.
        int prevReadIndex = 0;

        //記事ID
        if( readSize < size )
        {
            prevReadIndex = readIndex;
            // The id is read with the short reader although the property is an int, so the number
            // of bytes taken is set by the reader, not by the property type.
            articleId = Util.ReadByteToShort( responseData, ref readIndex );
            readSize += ( readIndex - prevReadIndex );
            if ( Debug.isDebugBuild )
            {
                log.AppendLine( "articleId:" + articleId + " readSize:" + ( readIndex - prevReadIndex ) );
            }
        }

        //商品名
        if( readSize < size )
        {
            prevReadIndex = readIndex;
            itemName = Util.ReadByteToString( responseData, ref readIndex );
            readSize += ( readIndex - prevReadIndex );
            if ( Debug.isDebugBuild )
            {
                log.AppendLine( "itemName:" + itemName + " readSize:" + ( readIndex - prevReadIndex ) );
            }
        }

        //商品コード
        if( readSize < size )
        {
            prevReadIndex = readIndex;
            productCode = Util.ReadByteToString( responseData, ref readIndex );
            readSize += ( readIndex - prevReadIndex );
            if ( Debug.isDebugBuild )
            {
                log.AppendLine( "productCode:" + productCode + " readSize:" + ( readIndex - prevReadIndex ) );
            }
        }

        //商品価格
        if( readSize < size )
        {
            prevReadIndex = readIndex;
            // price and num use the same reader as the id. Changing the reader for any field
            // shifts every field after it.
            price = Util.ReadByteToShort( responseData, ref readIndex );
            readSize += ( readIndex - prevReadIndex );
            if ( Debug.isDebugBuild )
            {
                log.AppendLine( "price:" + price + " readSize:" + ( readIndex - prevReadIndex ) );
            }
        }

        //プレゼント数量
        if( readSize < size )
        {
            prevReadIndex = readIndex;
            num = Util.ReadByteToShort( responseData, ref readIndex );
            readSize += ( readIndex - prevReadIndex );
            if ( Debug.isDebugBuild )
            {
                log.AppendLine( "num:" + num + " readSize:" + ( readIndex - prevReadIndex ) );
            }
        }

        //販売開始日
        if( readSize < size )
        {
            prevReadIndex = readIndex;
            // DateTime.TryParse follows the current culture's format rules, so the same text can
            // parse differently on devices with different regional settings.
            string startDateStr = Util.ReadByteToString( responseData, ref readIndex );
            System.DateTime startDateValue;
            // On a failed parse startDate is left unchanged, but the bytes still count toward
            // readSize so the end date stays aligned.
            if( System.DateTime.TryParse( startDateStr, out startDateValue ) ) startDate = startDateValue;
            readSize += ( readIndex - prevReadIndex );
            if ( Debug.isDebugBuild )
            {
                log.AppendLine( "startDate:" + startDateStr + " readSize:" + ( readIndex - prevReadIndex ) );
            }
        }

        //販売終了日
        if( readSize < size )
        {
            prevReadIndex = readIndex;
            string endDateStr = Util.ReadByteToString( responseData, ref readIndex );
            System.DateTime endDateValue;
            // Same rule for the end date. For example, an empty string fails to parse and endDate
            // keeps its earlier value.
            if( System.DateTime.TryParse( endDateStr, out endDateValue ) ) endDate = endDateValue;
            readSize += ( readIndex - prevReadIndex );
            if ( Debug.isDebugBuild )
            {
                log.AppendLine( "endDate:" + endDateStr + " readSize:" + ( readIndex - prevReadIndex ) );
            }
        }
    }
}
