/*
 * Builds a review-request dialog with three buttons under its own GameObject and drives what
 * happens after each button is pressed. Init creates every part (main dialog, message label,
 * buttons, message dialog, connector and waiting dialog) and then deactivates the object, so it
 * must run before Show, Hide or SetDepth. The write and cancel buttons each start a coroutine that
 * hides the dialog, shows the waiting dialog while a WRITE_REVIEW request is sent, reports the
 * outcome in the message dialog and then calls onFinish. The later button sends no request and
 * only records a flag before calling onFinish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TitleReviewDialog : MonoBehaviour
{
    /// <summary>
    /// Holds the label and all three buttons; this and the other part fields stay null until Init
    /// creates them.
    /// </summary>
    private CommonNGUIDialog dialog = null;
    private CommonNGUILabel msgLabel = null;
    private CommonNGUIButton confirmButton = null;
    private CommonNGUIButton reservButton = null;
    private CommonNGUIButton cancelButton = null;

    private ConnectObject connector = null;
    private NGUIConnectDialog connectDialog = null;
    private CommonNGUIDialog msgDialog = null;

    /// <summary>
    /// Called at the end of every button path, including error outcomes, and is given no result.
    /// </summary>
    private System.Action onFinish = null;

    private const int DIALOG_WIDTH = 600;
    private const int DIALOG_HEIGHT = 400;

    /// <summary>
    /// Applied in one SetParam call; the label hangs from its top edge at y=170 inside the 600x400
    /// dialog.
    /// </summary>
    private static readonly Dictionary<CommonNGUILabel.ParamType, object> MSG_LABEL = new Dictionary<CommonNGUILabel.ParamType, object>()
    {
        { CommonNGUILabel.ParamType.PIVOT,UIWidget.Pivot.Top },
        { CommonNGUILabel.ParamType.POS,new Vector3(0,170,0) },
        { CommonNGUILabel.ParamType.COLOR,Color.white },
        { CommonNGUILabel.ParamType.SIZE,32 },
        { CommonNGUILabel.ParamType.WIDTH,580 },
        { CommonNGUILabel.ParamType.HEIGHT,250},
    };
    /// <summary>
    /// {0} is filled with reviewTicket from the server constants in Init; the bracketed hex values
    /// are NGUI color tags that highlight the life count and then switch back.
    /// </summary>
    private const string MSG_TEXT_FORMAT = "★レビューのお願い★\n\nこの度はご遊戯ありがとうございます。\n只今、まだプレイしていない人々に向けて\n本アプリのレビューをしていただけると、\n[FFFF00]ライフを{0}個[FFFFFF]\nプレゼントしています。";

    private const float BUTTON_SCALE = 0.6f;
    private const int BUTTON_BG_WIDTH = 304;
    private const int BUTTON_BG_HEIGHT = 110;
    /// <summary>
    /// Cancel and confirm sit symmetrically at x = -195 and +195 with the later button centred
    /// between them, all on y = -150.
    /// </summary>
    private static readonly Vector3 CANCEL_BUTTON_POS = new Vector3(-195,-150,0);
    private static readonly Vector3 CONFIRM_BUTTON_POS = new Vector3(195,-150,0);
    private static readonly Vector3 RESERV_BUTTON_POS = new Vector3(0,-150,0);

    /**
    * @brief あとでボタンを押した際の処理
    */
    private void OnClickReserv()
    {
        // No server request and no Hide here, so whatever onFinish does must close or replace this
        // dialog.
        FlagData.instance.SetReservReview();

        if (onFinish != null) onFinish();
    }

    /**
    * @brief 書くボタンを押した際の処理
    */
    private IEnumerator StartConnectReviewWrite()
    {
        // The store page is opened first; the yield lets one frame pass before the dialog starts
        // hiding.
        Application.OpenURL("market://details?id=com.example.app");
        yield return null;

        string errorMsg = string.Empty;
        // Hide waits 0.3 + 0.1 = 0.4 s; the waiting dialog's Show is not awaited, so the request
        // starts while it is still animating in.
        yield return StartCoroutine(Hide(0.3f));
        StartCoroutine(connectDialog.Show(0.5f));

        // Init resets the connector before form data is set; result is 1 here and 2 in the cancel
        // path, which is the only difference between the two requests.
        connector.Init(ConnectObject.ConnectType.WRITE_REVIEW);
        connector.SetTypeFormData("trgid", 1);
        connector.SetTypeFormData("result", 1);
        connector.Connect(3);

        // Polls once per frame with no time limit, so the flow waits for as long as isDone stays
        // false.
        while (!connector.isDone)
        {
            yield return null;
        }

        yield return StartCoroutine(connectDialog.Hide(0.5f));

        // Any response code other than SUCCESS gives the same generic message; otherwise errorMsg
        // stays empty and the success branch runs.
        if (connector.responseCode != ConnectObject.ResponseCode.SUCCESS)
        {
            errorMsg = "エラーが発生しました。";
        }
        if (!string.IsNullOrEmpty(errorMsg))
        {
            // The message dialog's callback hides it, and the loop below keeps onFinish from
            // running until showFlg turns false.
            yield return StartCoroutine(msgDialog.ShowCoroutine(
                0.3f,
                errorMsg,
                (() => {
                    msgDialog.Hide(0.3f);
                })
            ));

            while (msgDialog.showFlg)
            {
                yield return null;
            }
        }
        else
        {
            // The count shown is read from the server constants at this moment, the same value
            // used in the request text.
            yield return StartCoroutine(msgDialog.ShowCoroutine(
                0.3f,
                "ライフを" + GlobalData.instance.serverConstantsData.reviewTicket + "個付与しました。",
                (() => {
                    msgDialog.Hide(0.3f);
                })
            ));

            while (msgDialog.showFlg)
            {
                yield return null;
            }
        }

        if (onFinish != null) onFinish();
    }

    /**
    * @brief キャンセルボタンを押した際の処理
    */
    private IEnumerator StartConnectReviewNoneWrite()
    {
        // Same request flow as the write path, but no store page is opened and a successful reply
        // shows no message before onFinish.
        string errorMsg = string.Empty;
        yield return StartCoroutine(Hide(0.3f));
        StartCoroutine(connectDialog.Show(0.5f));

        connector.Init(ConnectObject.ConnectType.WRITE_REVIEW);
        connector.SetTypeFormData("trgid", 1);
        connector.SetTypeFormData("result", 2);
        connector.Connect(3);

        while (!connector.isDone)
        {
            yield return null;
        }

        yield return StartCoroutine(connectDialog.Hide(0.5f));

        if (connector.responseCode != ConnectObject.ResponseCode.SUCCESS)
        {
            errorMsg = "エラーが発生しました。";
        }
        if (!string.IsNullOrEmpty(errorMsg))
        {
            yield return StartCoroutine(msgDialog.ShowCoroutine(
                0.3f,
                errorMsg,
                (() => {
                    msgDialog.Hide(0.3f);
                })
            ));

            while (msgDialog.showFlg)
            {
                yield return null;
            }
        }

        if (onFinish != null) onFinish();
    }

    /// <summary>
    /// Must be called once before any other member, since they all use the parts created here.
    /// </summary>
    public void Init(System.Action onFinish)
    {
        this.onFinish = onFinish;

        dialog = CommonNGUIDialog.CreateObject(this.gameObject);
        dialog.Init(false,0.8f);
        dialog.SetSize(DIALOG_WIDTH,DIALOG_HEIGHT,false);

        msgLabel = CommonNGUILabel.CreateObject(this.gameObject);
        msgLabel.SetParam(MSG_LABEL);
        msgLabel.SetParam(CommonNGUILabel.ParamType.TEXT,string.Format(MSG_TEXT_FORMAT,GlobalData.instance.serverConstantsData.reviewTicket));
        dialog.AddLabel("msg",msgLabel);

        confirmButton = CommonNGUIButton.CreateObject(this.gameObject);
        confirmButton.SetSeType(SoundManager.SeType.SELECT);
        confirmButton.SetLabel(CommonNGUIButton.ImageIndex.KAKU);
        confirmButton.SetBgSize(BUTTON_BG_WIDTH,BUTTON_BG_HEIGHT,false);
        confirmButton.transform.localScale = Vector3.one * BUTTON_SCALE;
        confirmButton.transform.localPosition = CONFIRM_BUTTON_POS;
        // The coroutine runs on this component, so deactivating this GameObject would stop it
        // part-way.
        confirmButton.SetClickAction(() => {
            StartCoroutine(StartConnectReviewWrite());
        });
        dialog.AddButton("confirm",confirmButton);

        reservButton = CommonNGUIButton.CreateObject(this.gameObject);
        reservButton.SetSeType(SoundManager.SeType.SELECT);
        reservButton.SetLabel(CommonNGUIButton.ImageIndex.ATODE);
        reservButton.SetBgSize(BUTTON_BG_WIDTH,BUTTON_BG_HEIGHT,false);
        reservButton.transform.localScale = Vector3.one * BUTTON_SCALE;
        reservButton.transform.localPosition = RESERV_BUTTON_POS;
        reservButton.SetClickAction(() => {
            OnClickReserv();
        });
        dialog.AddButton("reserv",reservButton);

        cancelButton = CommonNGUIButton.CreateObject(this.gameObject);
        cancelButton.SetSeType(SoundManager.SeType.CANCEL);
        cancelButton.SetLabel(CommonNGUIButton.ImageIndex.KAKANAI);
        cancelButton.SetBgSize(BUTTON_BG_WIDTH,BUTTON_BG_HEIGHT,false);
        cancelButton.transform.localScale = Vector3.one * BUTTON_SCALE;
        cancelButton.transform.localPosition = CANCEL_BUTTON_POS;
        cancelButton.SetClickAction(() => {
            // Hide, started at the coroutine's first step, disables clicks on all of the dialog's
            // buttons at once.
            StartCoroutine(StartConnectReviewNoneWrite());
        });
        dialog.AddButton("cancel",cancelButton);

        // メッセージ
        msgDialog = CommonNGUIDialog.CreateObject(this.gameObject,false);
        msgDialog.Init(true, 0.8f);

        connector = ConnectObject.CreateObject();

        // 通信中ダイアログ
        connectDialog = NGUIConnectDialog.CreateObject(this.gameObject);
        connectDialog.Init();
        // Kept inactive until the request flow shows it.
        connectDialog.gameObject.SetActive(false);

        SetDepth();

        // Left inactive until Show reactivates it.
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each part's SetDepth returns the next free depth, so message and waiting dialogs get higher
    /// depths than the main dialog; the returned value lets callers stack more widgets above.
    /// </summary>
    public int SetDepth(int depth=0)
    {
        depth = dialog.SetDepth(depth);
        depth = msgDialog.SetDepth(depth);
        depth = connectDialog.SetDepth(depth);
        return depth;
    }

    /// <summary>
    /// With the default 0.3 s, clicks stay disabled for 0.4 s so the opening animation cannot be
    /// interrupted.
    /// </summary>
    public IEnumerator Show(float time = 0.3f)
    {
        if(!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
        }

        SetHitEnable(false);
        dialog.Show(time);
        yield return new WaitForSeconds(time + 0.1f);
        SetHitEnable(true);
    }
    /// <summary>
    /// Clicks stay disabled afterwards and the object stays active; only Show turns clicks back on.
    /// </summary>
    public IEnumerator Hide(float time = 0.3f)
    {
        SetHitEnable(false);
        dialog.Hide(time);
        yield return new WaitForSeconds(time + 0.1f);
    }
    public void SetHitEnable(bool enabled)
    {
        dialog.SetClickActionEnableAll(enabled);
    }

    /// <summary>
    /// The local transform is saved before parenting and restored afterwards, so assigning parent
    /// (which keeps the world pose) leaves the new object at the parent's origin with unit scale
    /// and the parent's layer; Init is still required.
    /// </summary>
    public static TitleReviewDialog CreateObject(GameObject parentObj)
    {
        GameObject resultObj = new GameObject("TitleReviewDialog");

        Vector3 objLocalPosition = resultObj.transform.localPosition;
        Quaternion objLocalRotation = resultObj.transform.localRotation;
        Vector3 objLocalScale = resultObj.transform.localScale;
        resultObj.transform.parent = parentObj.transform;
        resultObj.transform.localPosition = objLocalPosition;
        resultObj.transform.localRotation = objLocalRotation;
        resultObj.transform.localScale = objLocalScale;
        resultObj.layer = parentObj.layer;

        return resultObj.AddComponent<TitleReviewDialog>();
    }
}
