/*
 * Draws a time limit bar from a prefab with three serialized sprites, plus a label showing the
 * seconds left. Show resets the bar to full, slides the object up from GetOutPos to VIEW_POS, and
 * only then starts the TimeChecker. Update then shrinks the bar's vertical scale by the fraction
 * of time left and rewrites the label, switching to the time-up text when the checker expires.
 * Hide clears the checker and slides the object back down. isTimeOver reports expiry until
 * SetTimeOutExecFlg marks it handled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameTimeLimitViewer : MonoBehaviour {

    static readonly Vector3 VIEW_POS = new Vector3(0, 30, 0);

    static readonly Dictionary<CommonNGUILabel.ParamType, object> LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object> {
        { CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Center },
        { CommonNGUILabel.ParamType.POS, new Vector3(-255, -5f) },
        { CommonNGUILabel.ParamType.COLOR, Color.white },
        { CommonNGUILabel.ParamType.SIZE, 26 },
        { CommonNGUILabel.ParamType.WIDTH, 130 },
        { CommonNGUILabel.ParamType.HEIGHT, 60 },
    };

    const int BG_HEIGHT = 64;
    const string TIME_LABEL_FORMAT = "制限時間\n{0}秒";

    [SerializeField]
    UISprite bgSp;
    [SerializeField]
    UISprite barBgSp;
    [SerializeField]
    UISprite barSp;

    float limitTime;
    TimeChecker checker;

    CommonNGUILabel timeLabel;

    bool execFlg;

    // Update is called once per frame
    void Update () {
		
        // A limit above zero is required, which also keeps the division below from dividing by
        // zero.
        if (checker != null && limitTime > 0) {
            Vector3 scale = Vector3.one;
            string timeLabelStr = string.Empty;
            
            if (checker.isTimeOver()) {
                // Once time is over, the bar is flattened to zero height.
                scale.y = 0;
                timeLabelStr = "時間切れ";
            }
            else {
                // For a 30 second limit with 12.4 seconds left, the label shows 13 and the bar's y
                // scale is 12.4 / 30, about 0.41.
                float left = checker.GetLeftTime();
                timeLabelStr = string.Format(TIME_LABEL_FORMAT, Mathf.CeilToInt(left));
                scale.y = left / limitTime;
            }

            barSp.transform.localScale = scale;

            if (timeLabel != null)
                timeLabel.SetParam(CommonNGUILabel.ParamType.TEXT, timeLabelStr);
        }
    }

    /// <summary>
    /// The out position is one background height below VIEW_POS: (0, 30 - 64) = (0, -34).
    /// </summary>
    Vector3 GetOutPos() {
        Vector3 pos = VIEW_POS;
        pos.y -= BG_HEIGHT;
        return pos;
    }
    
    public void Init() {
        
        timeLabel = CommonNGUILabel.CreateObject(gameObject);
        timeLabel.SetParam(LABEL_PARAM);

        transform.localPosition = GetOutPos();

        SetDepth();
    }

    public int SetDepth(int depth = 0) {
        // Depths are handed out one each in order: background, bar background, bar, then label.
        // Starting from 0, the label gets 3 and the method returns 4.
        bgSp.depth = depth++;
        barBgSp.depth = depth++;
        barSp.depth = depth++;
        timeLabel.SetParam(CommonNGUILabel.ParamType.DEPTH, depth++);
        return depth;
    }

    public IEnumerator Show(float limitTime, float time = 0.15f) {

        this.limitTime = limitTime;

        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        execFlg = false;
        // With the checker cleared, Update leaves the bar and label alone during the slide, and
        // isTimeOver returns false.
        checker = null;
        timeLabel.SetParam(CommonNGUILabel.ParamType.TEXT, string.Format(TIME_LABEL_FORMAT, Mathf.CeilToInt(limitTime)));
        barSp.transform.localScale = Vector3.one;

        transform.localPosition = GetOutPos();
        Vector3 pos = VIEW_POS;

        MyTween tween = MyTween.Add(gameObject, time, 0, MyTween.Loop.ONCE);
        tween.Move(pos);

        yield return new WaitForSeconds(time);

        // If another Show finished during this wait, its checker is reset to the new limit instead
        // of being replaced.
        if (checker == null)
            checker = TimeChecker.CreateChecker(limitTime);
        else
            checker.Set(limitTime);
    }

    public IEnumerator Hide(float time = 0.15f) {
        // There is no active check here, and the object stays active after it slides out.
        checker = null;

        Vector3 pos = GetOutPos();

        MyTween tween = MyTween.Add(gameObject, time, 0, MyTween.Loop.ONCE);
        tween.Move(pos);

        yield return new WaitForSeconds(time);
    }

    public bool isTimeOver() {
        if (execFlg == true)
            return false;

        return (checker != null && checker.isTimeOver()) ? true : false;
    }

    /// <summary>
    /// Always returns true.
    /// </summary>
    public bool SetTimeOutExecFlg() {
        execFlg = true;
        return execFlg;
    }
    
    //---------------------------
    // オブジェクト生成
    //---------------------------
    public static GameTimeLimitViewer CreateObject(GameObject parentObj) {
        //------------------------------------
        // プレハブからオブジェクト生成
        //------------------------------------
        string loadPath = "Prefabs/Game/GameTimeLimitViewer";
        GameObject resultObj = (GameObject)Instantiate(Resources.Load(loadPath), Vector3.zero, parentObj.transform.localRotation);

        //---------------------------------------
        // 位置情報を取得して元のオブジェクトから情報引継
        //---------------------------------------
        Vector3 pos = resultObj.transform.transform.localPosition;
        Quaternion rot = resultObj.transform.localRotation;
        Vector3 scale = resultObj.transform.localScale;

        //---------------------------------------
        // 親オブジェクトの子に設定してオブジェクト位置調整
        //---------------------------------------
        resultObj.transform.parent = parentObj.transform;
        // Assigning the parent keeps the world transform. Writing back the values read before
        // reparenting keeps the prefab's local position, rotation and scale relative to the
        // parent.
        resultObj.transform.localPosition = pos;
        resultObj.transform.localRotation = rot;
        resultObj.transform.localScale = scale;

        // Init must still be called, because SetDepth and Show use the label it creates.
        return resultObj.GetComponent<GameTimeLimitViewer>();
    }
}
