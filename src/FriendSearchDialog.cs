/*
 * Builds the friend search dialog: two message labels, a search button, a back button and a code
 * input field that is moved into the dialog. The search button passes the typed text to the
 * onInput callback. SetBattleUserIcon rebuilds a grid of icons and name labels for recent
 * opponents, keyed by user id. Depths are given out in order, and the starting depth is kept so it
 * can be applied again after a rebuild. Show and Hide are coroutines that turn clicks off while
 * fading; Hide also deactivates the object. Call CreateObject, then Init, before the others.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// フレンド申請描画
/// </summary>
public class FriendSearchDialog : MonoBehaviour {

    //---------------------
    // 定数
    //---------------------
    private const int DIALOG_WIDTH = 600;
    private const int DIALOG_HEIGHT = 800;
    private const float SEARCH_BUTTON_SCALE = 0.6f;
    private const float BACK_BUTTON_SCALE = 1f;

    /// <summary>
    /// Icons sit 110 units apart along a row, and each row is 160 units below the one above.
    /// </summary>
    private const int BATTLE_USER_ICON_OFFSET_X = 110;
    private const int BATTLE_USER_ICON_OFFSET_Y = 160;

    //色々位置
    private static readonly Vector3 INPUT_POS = new Vector3(-200f, 200f, 0f);

    /// <summary>
    /// These shared parameter sets are passed whole to SetParam for the two message labels.
    /// </summary>
    private static readonly Dictionary<CommonNGUILabel.ParamType,object> INPUT_MSG_LABEL_PARAM = 
        new Dictionary<CommonNGUILabel.ParamType, object>() {
            { CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Top},
            { CommonNGUILabel.ParamType.POS, new Vector3(0, 340, 0)},
            { CommonNGUILabel.ParamType.COLOR, Color.white},
            { CommonNGUILabel.ParamType.SIZE, 32},
            { CommonNGUILabel.ParamType.WIDTH, 560},
            { CommonNGUILabel.ParamType.HEIGHT, 100},
            {CommonNGUILabel.ParamType.TEXT, "友達申請するプレイヤーを\n検索します。"},
        };

    private static readonly Dictionary<CommonNGUILabel.ParamType,object> BATTLE_MSG_LABEL_PARAM = 
        new Dictionary<CommonNGUILabel.ParamType, object>() {
            { CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Top},
            { CommonNGUILabel.ParamType.POS, new Vector3(0, 120, 0)},
            { CommonNGUILabel.ParamType.COLOR, Color.white},
            { CommonNGUILabel.ParamType.SIZE, 32},
            { CommonNGUILabel.ParamType.WIDTH, 560},
            { CommonNGUILabel.ParamType.HEIGHT, 100},
            {CommonNGUILabel.ParamType.TEXT, "最近対戦したプレイヤーに\n友達申請します。"},
        };

    private static readonly Vector3 SEARCH_BUTTON_POS = new Vector3(150f, 200f, 0f);
    private static readonly Vector3 BACK_BUTTON_POS = new Vector3(0f, -340f, 0f);

    //対戦相手ユーザーアイコン
    private static readonly Vector3 BATTLE_USER_ICON_BASE_POS = new Vector3(-220f, -20f, 0f);
    /// <summary>
    /// Each name label is placed 52 units below its icon's position.
    /// </summary>
    private static readonly  Vector3 BATTLE_USER_ICON_NAME_OFFSET = Vector3.down * 52f;

    //---------------------

    //コード入力欄
    [SerializeField] private UIInput uiCodeInput;
                

    //---------------------------------
    // 外部設定項目
    //---------------------------------
    private System.Action<string> onInput;

    //---------------------------------
    // 生成オブジェクト
    //---------------------------------
    private CommonNGUIDialog dialog;
    /// <summary>
    /// Keyed by user id; Dictionary.Add throws if the same id is added twice.
    /// </summary>
    private Dictionary<string, NGUIUserIcon> dicUserIcon = new Dictionary<string, NGUIUserIcon>();
    private Dictionary<string, CommonNGUILabel> dicNameLabel = new Dictionary<string, CommonNGUILabel>();
    private System.Action<string> onClickUserIcon;

    /// <summary>
    /// The depth last passed to SetDepth; SetBattleUserIcon uses it again so new icons get depths.
    /// </summary>
    private int baseDepth;

    /// <summary>
    /// 入力深度設定
    /// </summary>
    /// <param name="uiInput"></param>
    /// <param name="depth"></param>
    /// <returns></returns>
    private int SetInpuDepth(UIInput uiInput, int depth) {
        // The background sprite is optional. Starting at depth 10 with a background gives
        // background 10, label 11 and returns 12; without one, the label gets 10 and 11 is
        // returned.
        Transform bgTrans = uiInput.transform.FindChild("Background");
        if(bgTrans != null) {
            UISprite sBg = bgTrans.GetComponent<UISprite>();
            sBg.depth = depth++;
        }
        uiInput.label.depth = depth++;

        return depth;
    }

    /// <summary>
    /// 入力透明度設定
    /// </summary>
    /// <param name="uiInput"></param>
    /// <param name="alpha"></param>
    private void SetInputAlpha(UIInput uiInput, float alpha) {
        // Same optional background lookup as SetInpuDepth; the label is always changed.
        Transform bgTrans = uiInput.transform.FindChild("Background");
        if(bgTrans != null) {
            UISprite sBg = bgTrans.GetComponent<UISprite>();
            sBg.alpha = alpha;
        }
        uiInput.label.alpha = alpha;
    }

    /// <summary>
    /// 入力フェードイン
    /// </summary>
    /// <param name="uiInput"></param>
    /// <param name="alpha"></param>
    /// <param name="duration"></param>
    private void FadeInput(UIInput uiInput, float alpha, float duration) {
        Transform bgTrans = uiInput.transform.FindChild("Background");
        if(bgTrans != null) {
            // Attaches a MyTween of the given duration to the background and the label, each
            // aiming at the same target alpha.
            MyTween tween = MyTween.Add(bgTrans.gameObject, duration);
            tween.FadeUIWidget(alpha);
        }

        MyTween tweenLabel = MyTween.Add(uiInput.label.gameObject, duration);
        tweenLabel.FadeUIWidget(alpha);
    }

    /// <summary>
    /// インプットデリゲート
    /// </summary>
    private void OnInputAction() {
        // Reads the input text at the moment of the click; without a callback nothing happens.
        if(onInput != null) { onInput(uiCodeInput.value); }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="onInput"></param>
    /// <param name="onClickUserIcon"></param>
    /// <param name="onBack"></param>
    public void Init(System.Action<string> onInput, System.Action<string> onClickUserIcon, System.Action onBack) {

        // onClickUserIcon is only used later, when SetBattleUserIcon builds icons.
        this.onInput = onInput;
        this.onClickUserIcon = onClickUserIcon;

        //ラベル作成
        CommonNGUILabel inputMsgLabel = CommonNGUILabel.CreateObject(gameObject, true);
        inputMsgLabel.SetParam(INPUT_MSG_LABEL_PARAM);

        CommonNGUILabel battleMsgLabel = CommonNGUILabel.CreateObject(gameObject, true);
        battleMsgLabel.SetParam(BATTLE_MSG_LABEL_PARAM);

        //ボタン作成
        CommonNGUIButton searchButton = CommonNGUIButton.CreateObject(gameObject, true);
        searchButton.SetLabel(CommonNGUIButton.ImageIndex.KENSAKU);
        searchButton.transform.localPosition = SEARCH_BUTTON_POS;
        searchButton.transform.localScale = Vector3.one * SEARCH_BUTTON_SCALE;
        // The lambda defers OnInputAction, so it reads the field's value when the button is
        // clicked.
        searchButton.SetClickAction(() => {OnInputAction();});

        searchButton.SetSeType(SoundManager.SeType.SELECT);

        CommonNGUIButton backButton = CommonNGUIButton.CreateObject(gameObject, true);
        backButton.SetLabel(CommonNGUIButton.ImageIndex.MODORU);
        backButton.transform.localPosition = BACK_BUTTON_POS;
        backButton.transform.localScale = Vector3.one * BACK_BUTTON_SCALE;
        backButton.SetClickAction(onBack);

        backButton.SetSeType(SoundManager.SeType.CANCEL);

        dialog = CommonNGUIDialog.CreateObject(gameObject, true);
        dialog.Init(false, 0.8f);

        dialog.SetSize(DIALOG_WIDTH, DIALOG_HEIGHT, false);
        dialog.AddLabel("input", inputMsgLabel);
        dialog.AddLabel("btl", battleMsgLabel);
        dialog.AddButton("search", searchButton);
        dialog.AddButton("back", backButton);

        //入力バー
        uiCodeInput.transform.localPosition = INPUT_POS;
        // SetParent with one argument keeps the world position, so INPUT_POS takes effect under
        // the original parent and that world placement is kept under the dialog.
        uiCodeInput.transform.SetParent(dialog.transform);//バインド

        // First depth pass starts at 0; no opponent icons exist yet.
        SetDepth();
    }

    /// <summary>
    /// 深度設定(返り値で次に必要な深度を教えてくれる)
    /// </summary>
    /// <param name="depth"></param>
    public int SetDepth(int depth = 0) {

        baseDepth = depth;

        // Order is dialog, input field, icons, then name labels, so each later group gets higher
        // depths.
        depth = dialog.SetDepth(depth);
        depth = SetInpuDepth(uiCodeInput, depth);
        foreach(NGUIUserIcon ngui in dicUserIcon.Values) {
            depth = ngui.SetDepth(depth);
        }

        foreach(CommonNGUILabel ngui in dicNameLabel.Values) {
            // Each name label takes one depth.
            ngui.SetParam(CommonNGUILabel.ParamType.DEPTH, depth++);
        }

        return depth;
    }

    /// <summary>
    /// クリック判定を変更
    /// </summary>
    /// <param name="ebabled"></param>
    public void SetHitEnable(bool ebabled) {
        // Turns off the dialog's button actions and the input field's collider together.
        dialog.SetClickActionEnableAll(ebabled);
        uiCodeInput.GetComponent<Collider>().enabled = ebabled;
    }

    /// <summary>
    /// 対戦相手ユーザーを表示
    /// </summary>
    public void SetBattleUserIcon() {

        //古いデータ消去
        foreach(NGUIUserIcon ngui in dicUserIcon.Values) { Destroy(ngui.gameObject); }
        foreach(CommonNGUILabel ngui in dicNameLabel.Values) { Destroy(ngui.gameObject); }

        // Cleared after destroying, so the rebuilt entries can reuse the same user ids as keys.
        dicUserIcon.Clear();
        dicNameLabel.Clear();

        //対戦相手アイコンを生成
        int iconNum = 0;
        Vector3 basePos = BATTLE_USER_ICON_BASE_POS;
        // Ids without user info are skipped before the position moves on, so skipped users leave
        // no gap in the grid.
        List<string> userIdArr = GameBattleSaveData.instance.GetBattleUserIdList();

        foreach(string userId in userIdArr) {

            UserInfoData userInfo = GlobalData.instance.GetUserInfo(userId);
            if(userInfo == null) {
                if(Debug.isDebugBuild) { Debug.Log("FriendSearch Init battle userInfo null userId:"+userId); }
                continue;
            }

            NGUIUserIcon userIcon = NGUIUserIcon.CreateObject(dialog.gameObject);
            userIcon.Init(userId, NGUIUserIcon.FrameType.WITH_NAME_BOT);
            
            userIcon.transform.localPosition = basePos;
            userIcon.transform.localScale = Vector3.one * 0.7f;
            userIcon.SetClickAction(onClickUserIcon);
            dicUserIcon.Add(userId, userIcon);

            //プレイヤーネーム
            CommonNGUILabel nameLabel = CommonNGUILabel.CreateObject(dialog.gameObject, true);
            nameLabel.SetParam(CommonNGUILabel.ParamType.COLOR          , Color.white);
            nameLabel.SetParam(CommonNGUILabel.ParamType.SIZE           , 20);
            nameLabel.SetParam(CommonNGUILabel.ParamType.WIDTH          , 80);
            nameLabel.SetParam(CommonNGUILabel.ParamType.HEIGHT         , 25);
            nameLabel.SetParam(CommonNGUILabel.ParamType.TEXT           , userInfo.userName);
            nameLabel.SetParam(CommonNGUILabel.ParamType.POS            , basePos + BATTLE_USER_ICON_NAME_OFFSET);

            dicNameLabel.Add(userId, nameLabel);

            //表示場所決定
            iconNum = (iconNum + 1) % FriendScrollViewer.CONTAINER_ICON_NUM;
            basePos.x += BATTLE_USER_ICON_OFFSET_X;
            
            //カウントが5飯ならばいったん位置を下げる
            if(iconNum % FriendScrollViewer.CONTAINER_ICON_NUM == 0) {
                basePos.y -= BATTLE_USER_ICON_OFFSET_Y;
                basePos.x = BATTLE_USER_ICON_BASE_POS.x;
            }
        }

        // Depths are applied again from the saved base so the new icons and labels get depths
        // after the input field.
        SetDepth(baseDepth);
    }

    //---------------------
    // 表示まわりのリクエスト
    //---------------------
    public IEnumerator Show(float time) {
        // Activates the object first, since a coroutine or fade on an inactive object would not
        // run.
        if(!gameObject.activeSelf) { gameObject.SetActive(true); }

        //borad表示
        SetHitEnable(false);
        //input表示
        dialog.Show(time);        

        // Icons and labels always fade over 0.3 s, whatever time is passed in.
        foreach(NGUIUserIcon userIcon in dicUserIcon.Values) {
            userIcon.SetAlpha(0f);
            userIcon.Fade(1f, 0.3f);
        }

        foreach(CommonNGUILabel nameLabel in dicNameLabel.Values) {
            nameLabel.SetAlpha(0f);
            nameLabel.Fade(1f, 0.3f);
        }

        //コードラベルフェードイン
        SetInputAlpha(uiCodeInput, 0f);
        FadeInput(uiCodeInput, 1f, time);

        // Clicks stay off until the dialog and input fade, plus 0.1 s, are done.
        yield return new WaitForSeconds(time + 0.1f);
        SetHitEnable(true);
    }

    /// <summary>
    /// 収納演出
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public IEnumerator Hide(float time) {
        
        //入力を戻しておく
        SetHitEnable(false);

        //boradをフェードアウト
        dialog.Hide(time);

        // Clicks are already off here, so nothing can be tapped while fading out.
        foreach(NGUIUserIcon userIcon in dicUserIcon.Values) {
            userIcon.Fade(0f, 0.3f);
        }

        foreach(CommonNGUILabel nameLabel in dicNameLabel.Values) {
            nameLabel.Fade(0f, 0.3f);
        }

        //入力部分フェード
        FadeInput(uiCodeInput, 0f, time);

        // Deactivates only after the fade; Show activates the object again.
        yield return new WaitForSeconds(time + 0.1f);
        gameObject.SetActive(false);
    }

    //-------------------------
    // オブジェクト生成
    //-------------------------
    public static FriendSearchDialog CreateObject(GameObject parentObj, bool activeFlg = false) {
        string path = "Prefabs/Friend/FriendSearchDialog";
        // Same reparenting as FriendScrollViewer.CreateObject: local transform values are saved
        // and restored around the parent change.
        GameObject obj = (GameObject)Instantiate(Resources.Load(path), Vector3.zero, parentObj.transform.localRotation);

        Vector3 pos = obj.transform.localPosition;
        Quaternion quaternion = obj.transform.localRotation;
        Vector3 scale = obj.transform.localScale;
            
        obj.transform.parent = parentObj.transform;
        obj.transform.localPosition  = pos;
        obj.transform.localRotation = quaternion;
        obj.transform.localScale = scale;
        // Starts inactive by default; Show activates it.
        obj.SetActive(activeFlg);

        return obj.GetComponent<FriendSearchDialog>();
    }
}
