/*
 * Builds and runs the end-of-game total result screen: a top frame, a bottom frame, two player
 * name labels, the per-round scroll view and the score viewer. Init creates every part once.
 * SetData gives both child viewers the same round-sorted copy of the data. Show orders the names
 * from the local player's side, then plays the frames, the round rows and the scores in sequence.
 * Hide fades everything out and starts the children's hide coroutines.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class TotalResultNGUIViewer : MonoBehaviour {
    /// <summary>
    /// The name labels sit 112 units left and 72 units right of centre at height 370, near the top
    /// frame at 381. Depth 15 keeps them above both frames (11 and 9) and the round rows (10).
    /// </summary>
    static readonly Dictionary<CommonNGUILabel.ParamType, object> PLAYER_1_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>() {
        {CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Center},
        {CommonNGUILabel.ParamType.POS, new Vector3(-112, 370, 0)},
        {CommonNGUILabel.ParamType.COLOR, Color.white},
        {CommonNGUILabel.ParamType.SIZE, 24},
        {CommonNGUILabel.ParamType.WIDTH, 200},
        {CommonNGUILabel.ParamType.HEIGHT, 30},
        {CommonNGUILabel.ParamType.DEPTH, 15},
    };

    static readonly Dictionary<CommonNGUILabel.ParamType, object> PLAYER_2_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>() {
        {CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Center},
        {CommonNGUILabel.ParamType.POS, new Vector3(72, 370, 0)},
        {CommonNGUILabel.ParamType.COLOR, Color.white},
        {CommonNGUILabel.ParamType.SIZE, 24},
        {CommonNGUILabel.ParamType.WIDTH, 200},
        {CommonNGUILabel.ParamType.HEIGHT, 30},
        {CommonNGUILabel.ParamType.DEPTH, 15}
    };

    CommonNGUISprite topFrameSp;
    CommonNGUISprite bottomFrameSp;

    TotalResultNGUIScrollView scrollViewer;
    TotalResultNGUIScoreViewer scoreViewer;

    CommonNGUILabel player1NameLabel;
    CommonNGUILabel player2NameLabel;

    /// <summary>
    /// Uses Constants.DEFAULT_USER_NAME when no user info exists for the id.
    /// </summary>
    string GetUserName(string userId) {
        var userInfoData = UserInfoData.GetUserInfo(userId);
        if (userInfoData != null) {
            return userInfoData.userName;
        } else {
            return Constants.DEFAULT_USER_NAME;
        }
    }

    public void Init() {
        var atlas = HanafudaUtil.LoadResourceAtlas("GameResult");

        topFrameSp = CommonNGUISprite.CreateObject(gameObject, false);
        topFrameSp.Init(atlas, "result_flam_a");
        topFrameSp.transform.localPosition = Vector3.up * 381;
        topFrameSp.SetDepth(11);

        bottomFrameSp = CommonNGUISprite.CreateObject(gameObject, false);
        bottomFrameSp.Init(atlas, "result_flam_b");
        bottomFrameSp.transform.localPosition = Vector3.zero;
        bottomFrameSp.SetDepth(9);

        player1NameLabel = CommonNGUILabel.CreateObject(gameObject, true);
        player1NameLabel.SetParam(PLAYER_1_LABEL_PARAM);
        player2NameLabel = CommonNGUILabel.CreateObject(gameObject, true);
        player2NameLabel.SetParam(PLAYER_2_LABEL_PARAM);

        scrollViewer = TotalResultNGUIScrollView.CreateObject(gameObject);
        scrollViewer.Init();

        scoreViewer = TotalResultNGUIScoreViewer.CreateObject(gameObject);
        scoreViewer.Init();
    }

    public void SetData(List<GameRoundDataManager.RoundData> roundDataList) {
        // Sorts a copy, so the caller's list keeps its order. Rounds are ascending, e.g. 3,1,2
        // becomes 1,2,3, which places the final round last where the scroll view shows it alone.
        var targetList = new List<GameRoundDataManager.RoundData>(roundDataList);
        targetList.Sort((a, b) => { return a.round - b.round; });

        scrollViewer.SetData(targetList);
        scoreViewer.SetData(targetList);
    }

    public IEnumerator Show() {
        var myPlayer = RPCManager.instance.pgm.myPlayerData;
        string player1UserId = RPCManager.instance.pgm.player1UserId;
        string player2UserId = RPCManager.instance.pgm.player2UserId;

        // The player-1 label shows the player-2 id when the local player is player 2 or player-2
        // data is absent. Spectators always get the swapped order.
        if (myPlayer.isPlayer()) {
            var player2 = RPCManager.instance.pgm.playerData2;
            if (player2 == null || myPlayer.userId == player2.userId) {
                var tmp = player1UserId;
                player1UserId = player2UserId;
                player2UserId = tmp;
            }
        } else if (myPlayer.isSpectator()) {
            var tmp = player1UserId;
            player1UserId = player2UserId;
            player2UserId = tmp;
        }

        topFrameSp.SetColor(Constants.COLOR_CLEAR);
        player1NameLabel.SetAlpha(0);
        player2NameLabel.SetAlpha(0);

        // Clears rows left from an earlier showing before anything becomes visible.
        scrollViewer.Hide();
        scoreViewer.Hide();

        topFrameSp.gameObject.SetActive(true);
        player1NameLabel.gameObject.SetActive(true);
        player2NameLabel.gameObject.SetActive(true);

        player1NameLabel.SetParam(CommonNGUILabel.ParamType.TEXT, GetUserName(player1UserId));
        player2NameLabel.SetParam(CommonNGUILabel.ParamType.TEXT, GetUserName(player2UserId));

        var waitTime = 0.05f;
        topFrameSp.Fade(1f, waitTime);
        player1NameLabel.Fade(1f, waitTime);
        player2NameLabel.Fade(1f, waitTime);

        yield return new WaitForSeconds(waitTime);

        waitTime = 0.1f;
        // The bottom frame starts at the top frame's position and slides down to the origin while
        // fading in over 0.1 s.
        bottomFrameSp.transform.localPosition = topFrameSp.transform.localPosition;
        bottomFrameSp.gameObject.SetActive(true);
        bottomFrameSp.Fade(1f, waitTime);

        var tween = MyTween.Add(bottomFrameSp.gameObject, waitTime, 0, MyTween.Loop.ONCE);
        tween.Move(Vector3.zero);

        SoundManager.instance.PlaySe(SoundManager.SeType.SCROLL);

        yield return new WaitForSeconds(waitTime);

        // Each yield on StartCoroutine waits for that child to finish, so the round rows complete
        // before the scores start.
        yield return StartCoroutine(scrollViewer.ShowCoroutine());

        yield return new WaitForSeconds(0.05f);

        yield return StartCoroutine(scoreViewer.ShowCoroutine());
    }

    public IEnumerator Hide() {
        topFrameSp.Fade(0f, 0.2f);
        bottomFrameSp.Fade(0f, 0.2f);
        player1NameLabel.Fade(0f, 0.2f);
        player2NameLabel.Fade(0f, 0.2f);

        // Both child hides run alongside the 0.4 s fade without being awaited; the scroll view's
        // 0.2 s destruction finishes within it.
        StartCoroutine(scrollViewer.HideCoroutine());
        StartCoroutine(scoreViewer.HideCoroutine());

        yield return new WaitForSeconds(0.4f);
    }

    /// <summary>
    /// Passes on the score viewer's viewLifeViewerFlg.
    /// </summary>
    public bool IsShowLifeViewer() {
        return scoreViewer.viewLifeViewerFlg;
    }

    public static TotalResultNGUIViewer CreateObject(GameObject parentObj) {
        var path = "Prefabs/Game/Result/TotalResultNGUIViewer";
        var obj = (GameObject)Instantiate(Resources.Load(path), Vector3.zero, parentObj.transform.localRotation);

        // Local values are saved because setting transform.parent keeps the world transform, and
        // they are restored after reparenting.
        var sLocalPosition = obj.transform.localPosition;
        var sLocalRotation = obj.transform.localRotation;
        var sScale = obj.transform.localScale;

        obj.transform.parent = parentObj.transform;

        obj.transform.localPosition = sLocalPosition;
        obj.transform.localRotation = sLocalRotation;
        obj.transform.localScale = sScale;

        return obj.GetComponent<TotalResultNGUIViewer>();
    }
}
