/*
 * Shows a countdown icon made of a spinning circle sprite and a number sprite. Show fades both in,
 * shows the limit rounded up, and starts or restarts a TimeChecker only after the fade ends.
 * Update redraws the number whenever the rounded-up remaining time changes. Once that number
 * reaches actTime, Update pulses it and vibrates once per Show. isTimeOver reports expiry until
 * SetTimeOutExecFlg marks it handled, and Hide fades the icon out but leaves the object active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameTimeLimitIconViewer : MonoBehaviour {

    public const int NONE_ACTION_TIME = -1;

    CommonNGUISprite circleSp;
    CommonNGUINumberSprite timeSp;
    float limitTime;
    TimeChecker checker;
    bool execFlg;
    bool vibrationFlg;

    /// <summary>
    /// With the default of -1, the pulse branch needs the displayed number to fall to -1 or below.
    /// </summary>
    int actTime = NONE_ACTION_TIME;

    // Update is called once per frame
    void Update () {

        if (checker != null && limitTime > 0 && timeSp != null) {
            int number = timeSp.number;
            // With actTime 3 and a 10 second limit, the number steps down 10, 9 and so on. It
            // pulses on changing to 3, 2, 1 and 0, but vibrates only at 3.
            int newNumber = Mathf.CeilToInt(checker.GetLeftTime());
            if (number != newNumber) {
                timeSp.SetNumber(newNumber);
                if (newNumber <= actTime) {
                    // Resetting the scale first makes each pulse start from normal size, even if
                    // the previous pulse was cut short.
                    timeSp.transform.localScale = Vector3.one;
                    MyTween tween = MyTween.Add(timeSp.gameObject, 0.4f, 0, MyTween.Loop.PING_PONG_ONCE);
                    tween.Scale(Vector3.one * 1.25f);
                    if (vibrationFlg == false) {
                        VibrationManager.Vibration();
                        vibrationFlg = true;
                    }
                }
            }
        }
    }

    public void Init(int actTime = NONE_ACTION_TIME) {

        this.actTime = actTime;

        UIAtlas atlas = HanafudaUtil.LoadResourceAtlas("UI");

        circleSp = CommonNGUISprite.CreateObject(gameObject);
        circleSp.Init(atlas, "loading");
        circleSp.transform.localScale = Vector3.one * 0.8f;
        circleSp.SetColor(Constants.COLOR_CLEAR);
        // The circle turns 359 degrees per second in a loop, and its angle is reset to zero at the
        // start of each loop.
        MyTween tween = MyTween.Add(circleSp.gameObject, 1, 0, MyTween.Loop.LOOP);
        tween.Rotate(Vector3.back * 359, MyTween.EaseLiner);
        tween.OnStart += () => circleSp.transform.localEulerAngles = Vector3.zero;

        timeSp = CommonNGUINumberSprite.CreateObject(gameObject);
        timeSp.Init(99, UIWidget.Pivot.Center, atlas);
        timeSp.SetColor(Constants.COLOR_CLEAR);

        SetDepth();
    }

    public int SetDepth(int depth = 0) {
        depth = circleSp.SetDepth(depth);
        depth = timeSp.SetDepth(depth);
        return depth;
    }

    public IEnumerator Show(float limitTime, float time = 0.15f) {

        this.limitTime = limitTime;

        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        execFlg = false;
        // The checker is held back during the fade, so Update does not count and isTimeOver stays
        // false. After the fade the previous checker is reused rather than replaced.
        TimeChecker prevChecker = checker;
        checker = null;
        vibrationFlg = false;
        circleSp.SetColor(Constants.COLOR_CLEAR);
        circleSp.Fade(1, time);

        timeSp.SetColor(Constants.COLOR_CLEAR);
        timeSp.SetNumber(Mathf.CeilToInt(limitTime));
        timeSp.Fade(1, time);

        yield return new WaitForSeconds(time + 0.1f);

        if (prevChecker == null) {
            checker = TimeChecker.CreateChecker(limitTime);
        } else {
            prevChecker.Set(limitTime);
            checker = prevChecker;
        }
    }

    public IEnumerator Hide(float time = 0.15f) {
        if (!gameObject.activeSelf)
            yield break;

        vibrationFlg = true;
        // Clearing the checker stops the count in Update and makes isTimeOver false until the next
        // Show.
        checker = null;

        circleSp.Fade(0, time);
        timeSp.Fade(0, time);

        yield return new WaitForSeconds(time + 0.1f);        
    }

    public bool isTimeOver() {
        // After SetTimeOutExecFlg, expiry is reported as false until Show clears the flag.
        if (execFlg == true)
            return false;

        return (checker != null && checker.isTimeOver()) ? true : false;
    }

    public void SetTimeOutExecFlg() {
        execFlg = true;
    }

    //---------------------
    // オブジェクト生成
    //---------------------
    public static GameTimeLimitIconViewer CreateObject(GameObject parentObj) {
        GameObject obj = new GameObject("GameTimeLimitIconViewer");
        obj.transform.parent = parentObj.transform;
        obj.transform.localEulerAngles = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        GameTimeLimitIconViewer script = obj.AddComponent<GameTimeLimitIconViewer>();
        return script;
    }
}
