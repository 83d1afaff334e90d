/*
 * Runs in-app purchases as a singleton that persists across scene loads. ConnectPurchase resets
 * the public status fields and starts a coroutine that waits for any resumed purchase to finish,
 * asks the server to prepare the article, saves a purchase record and calls the store's Buy. The
 * store reports back through InAppPurchaseResult, which finds the matching record, attaches the
 * receipt and starts a second coroutine. That coroutine consumes the product and sends the receipt
 * to the server to finish the purchase. Callers poll connecting, errorFlg, errorMsg, successMsg
 * and responseCode, which SetError and CheckError fill in on failure.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// アプリ内購入マネージャー
/// </summary>
public class InAppPurchaseManager : MonoBehaviour
{
    #region Instance
    private static InAppPurchaseManager _instance;
    #endregion Instance

    #region Member
    ConnectObject connector;
    /// <summary>
    /// Set in ConnectPurchasePrepare from PurchaseRecordManager. When it is empty,
    /// InAppPurchaseResult sets it from the prepared record that matches the delivered product's
    /// article.
    /// </summary>
    string purchaseTransactionId = string.Empty;
    #endregion

    #region Function
    /// <summary>
    /// 静的コンストラクタ
    /// </summary>
    static InAppPurchaseManager()
    {
    }

    /// <summary>
    /// 外部オブジェクト取得
    /// </summary>
    public static InAppPurchaseManager instance
    {
        get
        {
            if (_instance == null)
            {
                // On first access, creates a GameObject that survives scene loads, adds this
                // component and runs Init, so the connector exists before any purchase call.
                GameObject obj = new GameObject();
                obj.name = "InAppPurchaseManager";
                DontDestroyOnLoad(obj);
                _instance = obj.AddComponent<InAppPurchaseManager>();
                _instance.Init();
            }

            return _instance;
        }
    }

    /// <summary>
    /// 接続中か
    /// </summary>
    public bool connecting { get; private set; }

    /// <summary>
    /// 入力エラーの有無
    /// </summary>
    public bool errorFlg { get; private set; }

    /// <summary>
    /// 入力エラーメッセージ
    /// </summary>
    public string errorMsg { get; private set; }

    /// <summary>
    /// 入力Successメッセージ
    /// </summary>
    public string successMsg { get; private set; }

    /// <summary>
    /// レスポンスコード
    /// </summary>
    public ConnectObject.ResponseCode responseCode { get; private set; }

    /// <summary>
    /// 購入レジューム実行中か
    /// </summary>
    public bool purchaseStatusIsResume { get; private set; }

    /// <summary>
    /// 値初期化
    /// </summary>
    void Init()
    {
        this.connecting = false;
        this.errorFlg = false;
        this.errorMsg = string.Empty;
        this.successMsg = string.Empty;
        this.responseCode = ConnectObject.ResponseCode.ERROR_NONE_DEFINED;
        // Parenting the connector under the manager keeps it alive across scene loads along with
        // the manager.
        this.connector = ConnectObject.CreateObject();
        this.connector.transform.SetParent(this.transform);
        
    }

    /// <summary>
    /// ストアアイテムの購入処理
    /// </summary>
    /// <param name="shopData">購入するアイテム</param>
    /// <returns></returns>
    IEnumerator ConnectPurchasePrepare(ServerShopData shopData)
    {
        // SetError also clears connecting, so pollers stop waiting.
        if (!InAppPurchase.instance.IsAvailable())
        {
            SetError("エラーが発生しました。");
            yield break;
        }

        this.InitAppPurchase();

        // Initialising the store may deliver pending purchases. Both loops wait until resume
        // handling has finished, so a new purchase does not start alongside a resumed one.
        while (InAppPurchase.instance.isResume)
        {
            yield return null;
        }

        while (InAppPurchase.instance.cntResume > 0)
        {
            yield return null;
        }

        // レジュームを実施していた場合
        if (!string.IsNullOrEmpty(this.successMsg))
        {
            // A successMsg set during the waits means a resumed purchase has finished, and this
            // call ends without buying anything.
            yield break;
        }

        // ストアに購入をリクエストします。
        this.connector.Init(ConnectObject.ConnectType.PREPARE_PURCHASE);
        this.connector.SetTypeFormData("articleid", shopData.articleId);
        this.connector.Connect(3);
        // Polls every frame until the connector reports that it is done.
        while (!this.connector.isDone)
        {
            yield return null;
        }

        // エラー時は終了
        if (this.CheckError())
        {
            // CheckError counts SUCCESS and ERROR_USED_RECEIPT as success. For any other code it
            // has already set errorMsg.
            this.connecting = false;
            yield break;
        }

        // ここから課金の準備が完了しているはず
        this.purchaseTransactionId = PurchaseRecordManager.instance.lastTransactionId;
        PurchaseRecordManager.PurchaseRecord record = new PurchaseRecordManager.PurchaseRecord(shopData.articleId, this.purchaseTransactionId, string.Empty, string.Empty);
        PurchaseRecordManager.instance.Add(record);
        PurchaseRecordManager.instance.Save();

        // 課金を実施
        InAppPurchase.instance.Buy(shopData.productCode);
    }

    /// <summary>
    /// ストアアイテムの課金処理
    /// </summary>
    /// <param name="result">結果</param>
    /// <param name="code">プロダクトID</param>
    /// <param name="record">記録</param>
    /// <returns></returns>
    IEnumerator ConnectPurchaseConsum(InAppPurchase.Result result, string code, PurchaseRecordManager.PurchaseRecord record)
    {
        // レジューム
        if (result == InAppPurchase.Result.RESUME)
        {
            // Resumed deliveries run one at a time. Each waits until the previous one clears
            // purchaseStatusIsResume and then claims the flag. Coroutines run on the main thread,
            // so nothing else can run between the end of the loop and the flag being set.
            while (purchaseStatusIsResume)
            {
                yield return null;
            }
            purchaseStatusIsResume = true;
        }

        // 消費処理
        InAppPurchase.instance.Consume(code);
        // Waits for the store to finish consuming. If errConsume is set, the server is not
        // contacted and the saved record stays in place.
        while (InAppPurchase.instance.isConsume)
        {
            yield return null;
        }

        // エラーの場合
        if (InAppPurchase.instance.errConsume)
        {
            SetError("エラーが発生しました。");
        }
        else
        {
            // 通信処理
            this.connector.Init(ConnectObject.ConnectType.FINISH_PURCHASE);
            // Sends the store receipt, article id and transaction id. CheckError(true) also
            // removes the record when the code is ERROR_PURCHASE or ERROR_NONE_SHOP_ITEM.
            this.connector.SetTypeFormData("recipt", record.receipt);
            this.connector.SetTypeFormData("articleid", record.articleId);
            this.connector.SetTypeFormData("trid", record.transactionId);
            this.connector.Connect(3);
            while (!this.connector.isDone)
            {
                yield return null;
            }

            // エラー時は終了
            if (this.CheckError(true))
            {
                this.connecting = false;
                yield break;
            }

            // 購入記録は削除
            PurchaseRecordManager.instance.Remove(this.purchaseTransactionId);
            PurchaseRecordManager.instance.Save();

            this.successMsg = "購入に成功しました。";
        }

        // レジューム後の場合ここで最終処理を実施する
        if (this.purchaseStatusIsResume)
        {
            // For a resumed delivery, tells the store that the resume is handled and frees the
            // flag for the next waiting delivery. If no error was set, the success text is
            // replaced with one about the earlier purchase.
            InAppPurchase.instance.CompleteResume();
            this.purchaseStatusIsResume = false;

            // エラーになっていない場合
            if (!this.errorFlg)
            {
                this.successMsg = "前回の購入は成功しました。";
            }
        }
        this.connecting = false;
    }

    /// <summary>
    /// チェックエラー
    /// </summary>
    /// <param name="recordRemoveFlg">レコードの削除を行うフラグ</param>
    /// <returns></returns>
    bool CheckError(bool recordRemoveFlg = false)
    {
        // Returns true when the caller should stop. Every code other than SUCCESS and
        // ERROR_USED_RECEIPT sets the error state and copies responseCode; the generic message
        // ends with the numeric code in brackets. An already-used receipt counts as success, so
        // the caller still removes the local record.
        bool result = false;
        switch (this.connector.responseCode)
        {
            // 成功
            case ConnectObject.ResponseCode.SUCCESS:
                break;

            // レシートが既に使われている        
            case ConnectObject.ResponseCode.ERROR_USED_RECEIPT:
                break;

            // 購入によって最大値を超える場合
            case ConnectObject.ResponseCode.ERROR_LOSE_PURCHASE:
                SetError("最大値を超えてしまうため\n購入処理を行いませんでした。", true);
                result = true;
                break;

            // 購入エラー(Objectのレコードを削除する必要があるエラー)
            case ConnectObject.ResponseCode.ERROR_PURCHASE:
            case ConnectObject.ResponseCode.ERROR_NONE_SHOP_ITEM:
                // Only the finish step in ConnectPurchaseConsum passes true. The prepare step runs
                // this check before its record is added.
                if (recordRemoveFlg)
                {
                    PurchaseRecordManager.instance.Remove(this.purchaseTransactionId);
                }
                SetError("購入処理に失敗しました。\n運営にお問い合わせください\n[" + (int)this.connector.responseCode + "]", true);
                result = true;
                break;

            // その他エラー
            default:
                SetError("購入処理に失敗しました。\n運営にお問い合わせください\n[" + (int)this.connector.responseCode + "]", true);
                result = true;
                break;
        }

        return result;
    }

    /// <summary>
    /// エラー設定
    /// </summary>
    /// <param name="errorMsg"></param>
    void SetError(string errorMsg, bool withResponseCode = false)
    {
        // Writes to the debug text only in debug builds, and always clears connecting so pollers
        // stop waiting.
        if (Debug.isDebugBuild)
            DebugProgressInfo.instance.AppendLine(errorMsg);
        this.connecting = false;
        this.errorFlg = true;
        this.errorMsg = errorMsg;

        // エラー発生時かつ通信成功時
        if (withResponseCode && this.connector != null)
        {
            // The code is copied from the connector only for server-response errors. Store and
            // lookup errors reset it to ERROR_NONE_DEFINED, so an earlier code is not reported
            // with them.
            this.responseCode = this.connector.responseCode;
        }
        // 発生していない場合は通信のエラーコードをクリアする
        else
        {
            this.responseCode = ConnectObject.ResponseCode.ERROR_NONE_DEFINED;
        }
    }
    #endregion

    #region アプリ内課金システム

    /// <summary>
    /// InAppPurchaseManagerを初期化する関数
    /// </summary>
    public void InitAppPurchase()
    {
        // Registers each product-code key of dicServerShopData with the store and routes the
        // store's results to InAppPurchaseResult. It also clears purchaseStatusIsResume.
        List<string> storeItemIdList = new List<string>(GlobalData.instance.dicServerShopData.Keys);

        // InAppPurchaseを初期化
        InAppPurchase.instance.Init(this.InAppPurchaseResult, storeItemIdList.ToArray());
        this.purchaseStatusIsResume = false;
    }

    /// <summary>
    /// 購入レジューム処理
    /// </summary>
    public IEnumerator CheckResume()
    {
        // Performs the same store setup and resume waits as the start of ConnectPurchasePrepare,
        // for callers that only want pending purchases handled.
        this.InitAppPurchase();

        while (InAppPurchase.instance.isResume)
        {
            yield return null;
        }

        while (InAppPurchase.instance.cntResume > 0)
        {
            yield return null;
        }
    }

    /// <summary>
    /// 購入処理(外部呼出し用)
    /// </summary>
    /// <param name="shopData">購入するアイテム</param>
    public void ConnectPurchase(ServerShopData shopData)
    {
        // Null shop data fails at once through SetError, and no coroutine starts.
        if (shopData == null)
        {
            SetError("購入処理に失敗しました。\n運営にお問い合わせください");
            return;
        }

        // The status is reset before the coroutine starts, so pollers never see results from a
        // previous purchase. connecting stays true until SetError or the finish step clears it.
        this.connecting = true;
        this.errorFlg = false;
        this.errorMsg = string.Empty;
        this.successMsg = string.Empty;
        this.responseCode = ConnectObject.ResponseCode.ERROR_NONE_DEFINED;
        StartCoroutine(ConnectPurchasePrepare(shopData));
    }

    /// <summary>
    /// ストアイベントのコールバック
    /// </summary>
    /// <param name="result"></param>
    /// <param name="code"></param>
    /// <param name="receipt"></param>
    public void InAppPurchaseResult(InAppPurchase.Result result, string code, string receipt)
    {
        if (Debug.isDebugBuild)
            DebugProgressInfo.instance.AppendLine("InAppPurchaseResult RESULT=" + result + "," + code + "," + this.purchaseTransactionId + ", " + receipt);

        // Every result except FAIL, including RESUME, goes on to consumption.
        if (result != InAppPurchase.Result.FAIL)
        {
            // レジュームの場合
            if (string.IsNullOrEmpty(this.purchaseTransactionId))
            {
                // With no current transaction id, the product code is mapped through
                // dicServerShopData to its article id, and the prepared record for that article
                // supplies the id. A missing code or a missing record ends with an error.
                if (GlobalData.instance.dicServerShopData.ContainsKey(code))
                {
                    int articleId = GlobalData.instance.dicServerShopData[code].articleId;
                    var record = PurchaseRecordManager.instance.GetPrepareRecord(articleId);
                    if (record != null)
                    {
                        this.purchaseTransactionId = record.transactionId;
                    }
                    else
                    {
                        this.SetError("エラーが発生しました。");
                        return;
                    }
                }
                else
                {
                    this.SetError("エラーが発生しました。");
                    return;
                }
            }

            var record2 = PurchaseRecordManager.instance.Get(this.purchaseTransactionId);
            if (record2 != null)
            {
                // The receipt is set on the record object that ConnectPurchaseConsum then sends to
                // the server.
                record2.receipt = receipt;
                StartCoroutine(this.ConnectPurchaseConsum(result, code, record2));
            }
            else
            {
                this.SetError("エラーが発生しました。");
            }
        }
        else
        {
            // A failed store result only sets the error. Any saved prepare record is left as it
            // is.
            this.SetError("エラーが発生しました。\nアイテムが反映されていない場合は\nアプリの再起動をお試しください。");
        }
    }

    #endregion
}
