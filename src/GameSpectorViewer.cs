/*
 * Drives a spectator overlay loaded from a prefab with two GameSpectorBgObj panels. The top panel
 * is of type PLAYER_SPECTOR, and the bottom one is of type SPECTOR_SPECTOR and receives the leave
 * callback. Each panel slides vertically in 0.1 seconds between a position off the screen and the
 * screen edge, and showTopFlg and showBottomFlg record which panels are in. Init must run before
 * any other method, because they all use the two panels it creates. Hit enabling, depth and
 * spectator counts are passed on to both panels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameSpectorViewer : MonoBehaviour {

    private static readonly Dictionary<CommonNGUILabel.ParamType, object> BOTTOM_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object> {
        { CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Center },
        { CommonNGUILabel.ParamType.POS, new Vector3(0, 145) },
        { CommonNGUILabel.ParamType.SIZE, 16 },
        { CommonNGUILabel.ParamType.WIDTH, 200 },
        { CommonNGUILabel.ParamType.HEIGHT, 20 },
        { CommonNGUILabel.ParamType.COLOR, Color.white },
    };

    const int TOP_BG_HEIGHT = 125;
    const string BOTTOM_STR_FORMAT = "対戦{0}人待ち あなたは{1}番目";
    const int BOTTOM_BG_HEIGHT = 155;

    GameSpectorBgObj spectorBgTop;
    GameSpectorBgObj spectorBgBottom;
    
    /// <summary>
    /// For a screen height of 640, the top panel rests at y 320 and hides at 460, and the bottom
    /// panel rests at -320 and hides at -490.
    /// </summary>
    static Vector3 TOP_OUT_POS {
        get { return new Vector3(0, (UIRoot.Height / 2) + 140); }
    }
    static Vector3 TOP_IN_POS {
        get { return new Vector3(0, (UIRoot.Height / 2)); }
    }
    static Vector3 BOTTOM_OUT_POS {
        get { return new Vector3(0, -(UIRoot.Height / 2) - 170); }
    }
    static Vector3 BOTTOM_IN_POS {
        get { return new Vector3(0, -(UIRoot.Height / 2)); }
    }

    public bool showTopFlg { get; private set; }
    public bool showBottomFlg { get; private set; }

    public void Init(Action onLeave = null) {
        spectorBgTop = GameSpectorBgObj.CreateObject(gameObject);
        spectorBgTop.Init(GameSpectorBgObj.Type.PLAYER_SPECTOR, null);
        spectorBgTop.transform.localPosition = Vector3.up * (UIRoot.Height / 2);

        spectorBgBottom = GameSpectorBgObj.CreateObject(gameObject);
        spectorBgBottom.Init(GameSpectorBgObj.Type.SPECTOR_SPECTOR, onLeave);
        spectorBgBottom.transform.localPosition = Vector3.down * (UIRoot.Height / 2);
        
        // Both panels start off screen with their flags false, so the first ShowTop and ShowBottom
        // always animate.
        showTopFlg = false;
        showBottomFlg = false;
        spectorBgTop.transform.localPosition = TOP_OUT_POS;
        spectorBgBottom.transform.localPosition = BOTTOM_OUT_POS;

        SetDepth();
    }

    /// <summary>
    /// The top panel takes depths first, and the bottom panel continues from the value it returns.
    /// </summary>
    public int SetDepth(int depth = 0) {
        depth = spectorBgTop.SetDepth(depth);
        depth = spectorBgBottom.SetDepth(depth);
        return depth;
    }

    public IEnumerator ShowTop() {
        if (showTopFlg)
            yield break;

        // The flag is set before the slide starts, so a second ShowTop during the 0.1 second slide
        // returns at once.
        showTopFlg = true;
        MyTween tween = MyTween.Add(spectorBgTop.gameObject, 0.1f, 0, MyTween.Loop.ONCE);
        tween.Move(TOP_IN_POS);

        // The wait matches the tween length, so a caller that yields on this coroutine resumes
        // when the slide ends.
        yield return new WaitForSeconds(0.1f);
    }

    public IEnumerator HideTop() {
        // Unlike ShowTop, there is no guard here, so hiding a panel that is already hidden adds a
        // fresh tween to the same out position.
        showTopFlg = false;
        MyTween tween = MyTween.Add(spectorBgTop.gameObject, 0.1f, 0, MyTween.Loop.ONCE);
        tween.Move(TOP_OUT_POS);

        yield return new WaitForSeconds(0.1f);
    }

    public IEnumerator ShowBottom() {
        if (showBottomFlg)
            yield break;

        showBottomFlg = true;
        MyTween tween = MyTween.Add(spectorBgBottom.gameObject, 0.1f, 0, MyTween.Loop.ONCE);
        tween.Move(BOTTOM_IN_POS);

        yield return new WaitForSeconds(0.1f);
    }

    public IEnumerator HideBottom() {
        showBottomFlg = false;
        MyTween tween = MyTween.Add(spectorBgBottom.gameObject, 0.1f, 0, MyTween.Loop.ONCE);
        tween.Move(BOTTOM_OUT_POS);

        yield return new WaitForSeconds(0.1f);
    }

    public void SetHitEnable(bool enabled) {
        spectorBgTop.SetHitEnable(enabled);
        spectorBgBottom.SetHitEnable(enabled);
    }

    public void SetSpectorNum(int spectorMaxNum, int myIndex) {
        spectorBgTop.SetSpectorNum(spectorMaxNum, myIndex);
        spectorBgBottom.SetSpectorNum(spectorMaxNum, myIndex);
    }
    
    //-------------------------------
    // オブジェクト生成
    //-------------------------------
    public static GameSpectorViewer CreateObject(GameObject parentObj) {
        //--------------------------------------
        // プレハブからオブジェクト生成
        //--------------------------------------
        string loadPath = "Prefabs/Game/GameSpectorViewer";
        // The prefab is instantiated at the origin with the parent's local rotation, before it has
        // a parent.
        GameObject resultObj = (GameObject)Instantiate(Resources.Load(loadPath), Vector3.zero, parentObj.transform.localRotation);

        //--------------------------------------
        // 位置情報を取得して元のオブジェクトから情報引継
        //--------------------------------------
        Vector3 pos = resultObj.transform.localPosition;
        Quaternion rot = resultObj.transform.localRotation;
        Vector3 scale = resultObj.transform.localScale;

        //--------------------------------------
        // 親オブジェクトの子に設定してオブジェクト位置調整
        //--------------------------------------
        resultObj.transform.parent = parentObj.transform;
        // Assigning a parent keeps the world transform, which changes the local values. Writing
        // back the values read before reparenting makes the prefab's own position, rotation and
        // scale apply relative to the parent.
        resultObj.transform.localPosition = pos;
        resultObj.transform.localRotation = rot;
        resultObj.transform.localScale = scale;

        // Init is not called here, so the caller must call it on the returned component.
        return resultObj.GetComponent<GameSpectorViewer>();
    }
}
