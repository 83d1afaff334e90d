/*
 * Shows a popup that plays out the loss of lives. Init builds the dialog, reuses its default label
 * for the message and adds a life gauge, then hides the object. Show sets the gauge to the
 * player's count, fades in, lights the gauge and turns off one light per deducted life with a
 * sound, then arms click-to-close and a timer. Hide fades out and deactivates the object, and the
 * next Show reactivates it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BootLifeViewer : MonoBehaviour
{
    private const int DIALOG_WIDTH = 440;
    private const int DIALOG_HEIGHT = 320;
    private static readonly Dictionary<CommonNGUILabel.ParamType, object> MSG_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object> ()
    {
        { CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Top },
        { CommonNGUILabel.ParamType.POS, new Vector3(0, 90) },
        { CommonNGUILabel.ParamType.COLOR, Color.white },
        { CommonNGUILabel.ParamType.SIZE, 32 },
        { CommonNGUILabel.ParamType.WIDTH, DIALOG_WIDTH - 40 },
        { CommonNGUILabel.ParamType.HEIGHT, 160 }
    };
    private const string SUB_VIEW_TEXT = "対戦途中の部屋が\n終了しているため、\nその対戦は敗北となります。";

    private static readonly Vector3 LIFE_VIEWER_POS = new Vector3(0, -60, 0);
    private const int LIFE_VIEWER_WIDTH = 360;

    private CommonNGUIDialog dialog;
    private CommonNGUILabel messageLabel;
    private CommonNGUILifeViewer lifeViewer;

    public void Init()
    {
        // ダイアログ
        dialog = CommonNGUIDialog.CreateObject(gameObject, true);
        dialog.Init(true, 0.8f);
        dialog.SetSize(DIALOG_WIDTH, DIALOG_HEIGHT, false);

        // ダイアログ領域制御
        dialog.SetHitSize(UIRoot.Width, UIRoot.Height);

        // メッセージウィジェット
        messageLabel = dialog.GetLabel("CND_DEFAULT");
        messageLabel.SetParam(MSG_LABEL_PARAM);

        // ライフ表示
        lifeViewer = CommonNGUILifeViewer.CreateObject(dialog.gameObject, true);
        // Starts empty with the server's recovery maximum as capacity; Show sets the real count.
        lifeViewer.Init(0, GlobalData.instance.serverConstantsData.ticketRecoveryMax);
        lifeViewer.updateFlg = false;
        lifeViewer.SetWidth(LIFE_VIEWER_WIDTH, 1.0f);
        lifeViewer.transform.localPosition = LIFE_VIEWER_POS;

        SetDepth();
        gameObject.SetActive(false);
    }

    public int SetDepth(int depth = 0)
    {
        depth = dialog.SetDepth(depth);
        depth = lifeViewer.SetDepth(depth);
        return depth;
    }


    public IEnumerator Show(int lifeNum, Constants.RoundType roundType)
    {
        if(!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        // Clicks are off during the animation; closing is only armed near the end of Show.
        dialog.SetClickActionEnable(false);

        // LIFEマイナス数
        var subNum = GlobalData.instance.serverConstantsData.GetUsedTicketNum(roundType);

        // メッセージ
        messageLabel.SetParam(CommonNGUILabel.ParamType.TEXT, String.Format(SUB_VIEW_TEXT,subNum));

        // 電池LIFE設定
        lifeViewer.SetLifeNum(lifeNum, GlobalData.instance.serverConstantsData.ticketRecoveryMax);

        // LIFE初期非表示
        lifeViewer.gameObject.SetActive(false);

        dialog.Show(0.3f);

        yield return new WaitForSeconds(0.3f);

        // LIFE表示
        lifeViewer.gameObject.SetActive(true);

        // LIFE点灯開始
        yield return StartCoroutine(lifeViewer.StartLightUp(0));

        // 1秒待機
        yield return new WaitForSeconds(1.0f);

        // Each step turns off one more light. For example, with lifeNum 5 and subNum 2 the count
        // goes to 4, then to 3, 0.1 s apart. When subNum is 0 or less, the loop is skipped.
        for(int i = 1;i <= subNum;i++)
        {
            // 消灯
            lifeViewer.UpdateLight(lifeNum - i);

            // サウンド
            SoundManager.instance.PlaySe(SoundManager.SeType.COUNT);

            // 0.1秒待機
            yield return new WaitForSeconds(0.1f);
        }

        // 0.5秒待機
        yield return new WaitForSeconds(0.5f);

        // クリックでダイアログ消去
        dialog.SetClickAction(() => StartCoroutine(Hide()));

        // 2秒で自動消去
        dialog.SetUpdateHideTimer(2.0f);
    }

    public IEnumerator Hide()
    {
        // クリック無効
        dialog.SetClickActionEnable(false);

        // LIFE非表示
        lifeViewer.gameObject.SetActive(false);

        dialog.Hide(0.3f);

        // The object is deactivated only after the fade, so the hide animation can play out.
        yield return new WaitForSeconds(0.3f);

        // このダイアログを非表示にする
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Uses the same parenting pattern as the information dialog, but keeps the new object's
    /// default layer.
    /// </summary>
    public static BootLifeViewer CreateObject(GameObject parentObj)
    {
        var obj = new GameObject();
        obj.name = typeof(BootLifeViewer).Name;
        var pos = obj.transform.localPosition;
        var rot = obj.transform.localRotation;
        var scl = obj.transform.localScale;
        obj.transform.parent = parentObj.transform;
        obj.transform.localPosition = pos;
        obj.transform.localRotation = rot;
        obj.transform.localScale = scl;
        return obj.AddComponent<BootLifeViewer>();
    }
}
