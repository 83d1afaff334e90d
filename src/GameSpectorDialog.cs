/*
 * Builds a small spectator dialog with a leave button and a blinking "watching" text sprite, and
 * slides it on and off the right edge of the screen. Init must run first, because every other
 * method uses the dialog, sprite and timer it creates. Init leaves the object inactive at OUT_POS.
 * Show activates it, slides it in and starts the blink, which Update drives by switching the
 * text's fade each time the shared TimeChecker expires. Hide slides it out and deactivates it, and
 * the player can drag it in between.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameSpectorDialog : MonoBehaviour {

    const float TIMECHECK_ON_WAIT = 1f;
    const float TIMECHECK_OFF_WAIT = 0.5f;
    const float DIALOG_SCALE = 0.8f;

    const int DIALOG_WIDTH = 260;
    const int DIALOG_HEIGHT = 180;
    /// <summary>
    /// The scaled width is 260 * 0.8 = 208, so half is 104. IN_POS sits 104 left of the right edge
    /// and OUT_POS sits 104 right of it, both 156 above the bottom edge.
    /// </summary>
    static Vector3 IN_POS {
        get { return new Vector3(UIRoot.Width / 2 - (DIALOG_WIDTH * DIALOG_SCALE / 2), -(UIRoot.Height / 2) + 156, 0); }
    }
    static Vector3 OUT_POS {
        get { return new Vector3(UIRoot.Width / 2 + (DIALOG_WIDTH * DIALOG_SCALE / 2), -(UIRoot.Height / 2) + 156, 0); }
    }

    CommonNGUIDialog dialog;
    CommonNGUIButton button;
    CommonNGUISprite sp;
    bool viewAlphaOnFlg = false;
    TimeChecker timeChecker;

    // Update is called once per frame
    void Update () {
        if (timeChecker != null && timeChecker.isTimeOver(true)) {
            // Each expiry flips the text. It fades out over 2 seconds and waits 0.5 seconds, then
            // fades in over 2 seconds and waits 1 second, so one full blink takes 5.5 seconds.
            if (viewAlphaOnFlg) {
                float time = 2f;
                sp.Fade(0, time);
                timeChecker.Set(time + TIMECHECK_OFF_WAIT);
                viewAlphaOnFlg = false;
            } else {
                float time = 2f;
                sp.Fade(1, time);
                timeChecker.Set(time + TIMECHECK_ON_WAIT);
                viewAlphaOnFlg = true;
            }
        }
    }

    public void Init(Action onLeave) {
        //----------------------
        // ダイアログ
        //----------------------
        dialog = CommonNGUIDialog.CreateObject(this.gameObject);
        dialog.SetSize(DIALOG_WIDTH, DIALOG_HEIGHT);
        // The clickable area is 360 by 300, larger than the 260 by 180 frame that is drawn.
        dialog.SetHitSize(360, 300);
        dialog.SetAlpha(DIALOG_SCALE);

        //----------------------
        // ボタン
        //----------------------
        button = CommonNGUIButton.CreateObject(this.gameObject);
        button.SetLabel(CommonNGUIButton.ImageIndex.TAISITU);
        button.transform.localScale = Vector3.one * DIALOG_SCALE;
        button.transform.localPosition = Vector3.down * 40;
        // The button runs the caller's onLeave action and is registered with the dialog under the
        // key "leave".
        button.SetClickAction(onLeave);
        dialog.AddButton("leave", button);

        //--------------------
        // 観戦中テキスト
        //--------------------
        sp = CommonNGUISprite.CreateObject(dialog.gameObject);
        sp.Init("Game", "txt_kansentyu");
        sp.transform.localPosition = Vector3.up * 40;

        //--------------------
        // タイマー
        //--------------------
        timeChecker = TimeChecker.CreateChecker(0);

        UIEventListener listener = UIEventListener.Get(dialog.gameObject);
        // Dragging the dialog body moves the whole dialog through OnDrag.
        listener.onDrag = OnDrag;

        dialog.SetClickAction(null);
        dialog.SetClickActionEnable(true);

        SetDepth(0);

        transform.localScale = Vector3.one * DIALOG_SCALE;
        transform.localPosition = OUT_POS;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Each part takes depths from the value it is given and returns the next free one, so the text
    /// receives depths after the dialog's.
    /// </summary>
    public int SetDepth(int depth = 0) {
        depth = dialog.SetDepth(depth);
        depth = sp.SetDepth(depth);
        return depth;
    }

    //--------------------------------
    // 表示
    //--------------------------------
    public IEnumerator Show() {
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);
        // Clicks stay disabled until 0.1 seconds after the 0.3 second slide, so the leave button
        // cannot fire mid-slide.
        dialog.SetClickActionEnableAll(false);

        transform.localPosition = OUT_POS;

        float waitTime = 0.3f;
        MyTween tween = MyTween.Add(this.gameObject, waitTime, 0, MyTween.Loop.ONCE);
        tween.Move(IN_POS);

        yield return new WaitForSeconds(waitTime + 0.1f);

        // Because the flag starts on with a 2 second timer, the first expiry in Update fades the
        // text out.
        viewAlphaOnFlg = true;
        timeChecker.Set(2f);
        
        dialog.SetClickActionEnableAll(true);
    }

    //--------------------------------
    // 隠す
    //--------------------------------
    public IEnumerator Hide() {
        if (!gameObject.activeSelf)
            yield break;

        dialog.SetClickActionEnableAll(false);
        timeChecker.Set(0);

        float waitTime = 0.3f;
        MyTween tween = MyTween.Add(this.gameObject, waitTime, 0, MyTween.Loop.ONCE);
        tween.Move(OUT_POS);

        yield return new WaitForSeconds(waitTime + 0.1f);

        // Deactivating the object also stops Update, and with it the blink.
        this.gameObject.SetActive(false);
    }

    //--------------------------------
    // ドラッグで移動
    //--------------------------------
    public void OnDrag(GameObject go, Vector2 delta) {
        // Any MyTween on the object is cleared first, so a slide still running from Show or Hide
        // does not keep moving the dialog against the drag.
        MyTween myTween = gameObject.GetComponent<MyTween>();
        if (myTween != null)
            myTween.Clear();

        Vector3 pos = this.gameObject.transform.localPosition;
        // The drag delta is added straight to the local position with no bounds check.
        pos.x += delta.x;
        pos.y += delta.y;
        this.gameObject.transform.localPosition = pos;
    }

    //---------------------------
    // オブジェクト生成
    //---------------------------
    public static GameSpectorDialog CreateObject(GameObject parentObj) {
        // Creates an empty child with an identity local transform; Init still has to be called on
        // the returned component.
        GameObject obj = new GameObject("GameSpectorDialog");
        obj.transform.parent = parentObj.transform;
        obj.transform.localEulerAngles = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        GameSpectorDialog script = obj.AddComponent<GameSpectorDialog>();
        return script;
    }
}
