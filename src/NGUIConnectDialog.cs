/*
 * Runs a connecting indicator: a prefab with a ring sprite on a rotating object and two text
 * sprites, shown inside a code-built CommonNGUIDialog frame. Init creates a 300 by 200 frame,
 * numbers its depths, moves the three sprite objects under the frame and hides the whole thing.
 * Show fades the sprites in slightly after the frame, starts an endless ring spin and waits the
 * full time. Hide fades the sprites out ahead of the frame and deactivates the object after the
 * wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NGUIConnectDialog : MonoBehaviour {

    public GameObject ringRotObj;
    public UISprite ringSp;
    public UISprite textSp1;
    public UISprite textSp2;

    private CommonNGUIDialog dialog;


    /// <summary>
    /// 初期化
    /// </summary>
    public void Init() {

        // ダイアログ作成
        this.dialog = CommonNGUIDialog.CreateObject(this.gameObject);
        // The frame's second Init argument is 1.0 here, compared with 0.8 in the other dialogs.
        this.dialog.Init(false, 1.0f);
        this.dialog.SetSize(300, 200, false);

        // Depths are set before the sprites are reparented; this works because SetDepth sets each
        // sprite's depth directly.
        this.SetDepth(0);

        // Moving these objects under the frame's transform makes them follow the frame's
        // transform.
        this.ringRotObj.transform.parent = this.dialog.transform;
        this.textSp2.transform.parent = this.dialog.transform;
        this.textSp1.transform.parent = this.dialog.transform;

        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// 深度設定
    /// </summary>
    /// <param name="depth">深度</param>
    public int SetDepth(int depth) {

        // The frame is numbered first, and the sprites continue from its result. For example, if
        // it returns 5, the ring gets 5, text2 gets 6 and text1 gets 7, and 8 is returned; text1
        // is drawn on top.
        depth = this.dialog.SetDepth(depth);

        this.ringSp.depth = depth++;
        this.textSp2.depth = depth++;
        this.textSp1.depth = depth++;

        return depth;
    }





    /// <summary>
    /// 表示
    /// </summary>
    public IEnumerator Show(float time = 0.5f) {

        // With the default of 0.5, delay is 0.05 and each fade lasts 0.45, so the fades end at 0.5
        // s together with the frame's show.
        float delay = time / 10.0f;

        this.gameObject.SetActive(true);

        // Ring
        this.ringSp.color = Constants.COLOR_CLEAR;
        MyTween tween = MyTween.Add(this.ringSp.gameObject, time - delay, delay, MyTween.Loop.ONCE);
        tween.FadeUIWidget(1.0f);

        // Text1
        this.textSp1.color = Constants.COLOR_CLEAR;
        tween = MyTween.Add(this.textSp1.gameObject, time - delay, delay, MyTween.Loop.ONCE);
        tween.FadeUIWidget(1.0f);

        // Text2
        this.textSp2.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        tween = MyTween.Add(this.textSp2.gameObject, time - delay, delay, MyTween.Loop.ONCE);
        tween.FadeUIWidget(1.0f);


        this.dialog.Show(time);

        // 回転
        tween = MyTween.Add(this.ringRotObj, 1.0f, 0.0f, MyTween.Loop.LOOP);
        tween.Rotate(Vector3.back * 359.0f, MyTween.EaseLiner);
        tween.OnStart += () => {this.ringRotObj.transform.localEulerAngles = Vector3.zero;};

        yield return new WaitForSeconds(time);
    }

    /// <summary>
    /// 非表示
    /// </summary>
    public IEnumerator Hide(float time = 0.5f) {

        // With the default of 0.5, delay is 0.1, and the undelayed fades take 0.4 s, so the
        // sprites are gone 0.1 s before the frame's hide ends.
        float delay = time / 5.0f;

        // Ring
        MyTween tween = MyTween.Add(this.ringSp.gameObject, time - delay, 0.0f, MyTween.Loop.ONCE);
        tween.FadeUIWidget(0.0f);

        // Text1
        tween = MyTween.Add(this.textSp1.gameObject, time - delay, 0.0f, MyTween.Loop.ONCE);
        tween.FadeUIWidget(0.0f);

        // Text2
        tween = MyTween.Add(this.textSp2.gameObject, time - delay, 0.0f, MyTween.Loop.ONCE);
        tween.FadeUIWidget(0.0f);


        this.dialog.Hide(time);

        yield return new WaitForSeconds(time);


        // Deactivation waits for the full hide time, so no fade is cut short.
        this.gameObject.SetActive(false);
    }



    /// <summary>
    /// オブジェクト生成
    /// </summary>
    /// <param name="parentObj">親オブジェクト</param>
    /// <returns>生成オブジェクト</returns>
    public static NGUIConnectDialog CreateObject(GameObject parentObj) {

        // リソースからゲームオブジェクト生成
        string PREFAB_PATH = "Prefabs/Common/NGUIConnectDialog";
        GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load(PREFAB_PATH), Vector3.zero, parentObj.transform.localRotation);

        // 位置調整
        Vector3 pos = obj.transform.localPosition;
        Quaternion q = obj.transform.localRotation;
        Vector3 scl = obj.transform.localScale;
        obj.transform.parent = parentObj.transform;
        obj.transform.localPosition = pos;
        obj.transform.localRotation = q;
        obj.transform.localScale = scl;

        // This is null if the prefab lacks the component, and Init has not been called on it yet.
        NGUIConnectDialog component = obj.GetComponent<NGUIConnectDialog>();

        return component;
    }
}
