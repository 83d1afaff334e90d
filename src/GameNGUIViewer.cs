/*
 * Plays the round-change effect and shows the round indicator during a game.
 * RoundEffectObject.StartRoundNextAnimetion is a coroutine that swaps the month sprites and
 * cross-fades two background renderers passed in by the caller. It leaves prevBgSp showing the new
 * background so the next call starts from the same state. RoundViewer shows the month sprite and a
 * "round/max" label, and slides on and off the left edge of the screen. Each class has a static
 * CreateObject that loads its prefab from Resources and attaches it under a parent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoundEffectObject : MonoBehaviour {
    const string SPRITE_NAME_BASE = "month_";

    public UISprite prevSp;
    public UISprite nextSp;
    public UISprite roundBgSp;

    /// <summary>
    /// True from the start of StartRoundNextAnimetion until its last step, so callers can poll it
    /// to wait for the effect to finish.
    /// </summary>
    public bool animeFlg { get; private set; }

    public IEnumerator StartRoundNextAnimetion(int round, SpriteRenderer prevBgSp, SpriteRenderer nextBgSP) {
        animeFlg = true;

        // Round values below 1 match neither branch and only toggle animeFlg.
        if (round > 1) {
            // The steps below take about 3.2 s in total: month swap at 0.8 s, new month in at 1.4
            // s, fade-out at 2.2 s, cleanup at 3.2 s.
            transform.localScale = Vector3.one * 0.95f;

            prevSp.alpha = 0f;
            prevSp.spriteName = SPRITE_NAME_BASE + (round - 1);
            prevSp.MakePixelPerfect();
            prevSp.gameObject.SetActive(true);

            nextSp.alpha = 0.5f;
            nextSp.spriteName = SPRITE_NAME_BASE + round;
            nextSp.MakePixelPerfect();
            // Zero X scale hides the new month until it is expanded back to full width at 1.4 s.
            nextSp.transform.localScale = new Vector3(0, 1, 1);
            nextSp.gameObject.SetActive(true);

            prevBgSp.color = Color.white;
            // BG_SPRITE_NAMES is indexed by round - 1, so round 3 loads entry 2; the new
            // background is loaded now but only activated at 0.8 s, behind the fading old one.
            nextBgSP.sprite = Resources.Load<Sprite>("Sprites/Common/" + Constants.BG_SPRITE_NAMES[round - 1]);

            var tween = MyTween.Add(prevSp.transform.parent.gameObject, 0.3f, 0, MyTween.Loop.PING_PONG_ONCE);
            tween.Scale(Vector3.one * 1.2f);
            tween = MyTween.Add(prevSp.gameObject, 0.6f, 0, MyTween.Loop.ONCE);
            tween.FadeUIWidget(1f, MyTween.EaseBackIn);

            // Zero Y scale and zero alpha let the round backdrop grow and fade in together.
            roundBgSp.transform.localScale = new Vector3(1, 0, 1);
            roundBgSp.alpha = 0f;
            roundBgSp.gameObject.SetActive(true);
            tween = MyTween.Add(roundBgSp.gameObject, 0.3f, 0.3f, MyTween.Loop.ONCE);
            tween.Scale(Vector3.one);
            tween.FadeUIWidget(1f);

            yield return new WaitForSeconds(0.8f);

            tween = MyTween.Add(prevBgSp.gameObject, 0.6f, 0.3f, MyTween.Loop.ONCE);
            tween.Fade(0f);
            nextBgSP.gameObject.SetActive(true);

            tween = MyTween.Add(prevSp.gameObject, 0.6f, 0, MyTween.Loop.ONCE);
            tween.Scale(new Vector3(0, 1, 1), MyTween.EaseExpoIn);
            tween.FadeUIWidget(0.5f);

            yield return new WaitForSeconds(0.6f);
            tween = MyTween.Add(nextSp.gameObject, 0.6f, 0, MyTween.Loop.ONCE);
            tween.Scale(Vector3.one);
            tween.FadeUIWidget(1f);

            SoundManager.instance.PlayJingle(SoundManager.JingleType.EFFECT);

            yield return new WaitForSeconds(0.8f);
            tween = MyTween.Add(nextSp.gameObject, 0.6f, 0, MyTween.Loop.ONCE);
            tween.Scale(Vector3.one * 2, MyTween.EaseExpoIn);
            tween.FadeUIWidget(0f);

            tween = MyTween.Add(roundBgSp.gameObject, 0.6f, 0, MyTween.Loop.ONCE);
            tween.FadeUIWidget(0f);

            yield return new WaitForSeconds(1);

            // Hands the new background to prevBgSp and restores its colour, which the fade
            // changed, so nextBgSP can be hidden and emptied for the next transition.
            prevBgSp.sprite = nextBgSP.sprite;
            prevBgSp.color = Color.white;
            nextBgSP.gameObject.SetActive(false);
            nextBgSP.sprite = null;

            roundBgSp.gameObject.SetActive(false);
        } else if (round == 1) {
            prevBgSp.color = Color.white;
            prevBgSp.sprite = Resources.Load<Sprite>("Sprites/Common/" + Constants.BG_SPRITE_NAMES[round - 1]);
        }

        animeFlg = false;
    }

    /// <summary>
    /// Sets the background directly with no animation; only prevBgSp is used.
    /// </summary>
    public void SetRound(int round, SpriteRenderer prevBgSp, SpriteRenderer nextBgSP) {
        prevBgSp.color = Color.white;
        prevBgSp.sprite = Resources.Load<Sprite>("Sprites/Common/" + Constants.BG_SPRITE_NAMES[round - 1]);
    }

    public static RoundEffectObject CreateObject(GameObject parentObj) {
        var path = "Prefabs/Game/RoundEffectObject";
        // Setting transform.parent keeps the world transform, so the prefab's local position,
        // rotation and scale are saved first and restored after reparenting.
        var obj = (GameObject)Instantiate(Resources.Load(path), Vector3.zero, parentObj.transform.localRotation);

        var sLocalPosition = obj.transform.localPosition;
        var sLocalRotation = obj.transform.localRotation;
        var sScale = obj.transform.localScale;

        obj.transform.parent = parentObj.transform;

        obj.transform.localPosition = sLocalPosition;
        obj.transform.localRotation = sLocalRotation;
        obj.transform.localScale = sScale;

        return obj.GetComponent<RoundEffectObject>();
    }
}

public class RoundViewer : MonoBehaviour {
    const string SPRITE_NAME_BASE = "month_";

    public UISprite monthSp;
    public UILabel progressLabel;

    public void SetRound(int round, int maxRound) {
        // The sprite name is the base plus the round number, e.g. round 3 gives "month_3";
        // MakePixelPerfect resets it to native size before the 0.4 scale is applied.
        monthSp.spriteName = SPRITE_NAME_BASE + round;
        monthSp.MakePixelPerfect();
        monthSp.transform.localScale = Vector3.one * 0.4f;
        // Shows progress as "3/12" for round 3 of 12.
        progressLabel.text = round + "/" + maxRound;
    }

    public IEnumerator SetShow(bool tweenFlg = true) {
        // The shown spot is 10 units past the left edge of the UI root; with a width of 640, x is
        // -330.
        var viewPos = new Vector3(-UIRoot.Width / 2 - 10, -210, 0);
        if (tweenFlg) {
            var tween = MyTween.Add(gameObject, 0.3f, 0, MyTween.Loop.ONCE);
            tween.Move(viewPos);
            yield return new WaitForSeconds(0.3f);
        } else {
            gameObject.transform.localPosition = viewPos;
            yield return null;
        }
    }

    public IEnumerator SetHide(bool tweenFlg = true) {
        var viewPos = new Vector3(-UIRoot.Width / 2 - 10, -210, 0);
        // The hidden spot is 200 units further left than the shown spot, e.g. -530 for a width of
        // 640.
        viewPos.x -= 200;

        if (tweenFlg) {
            var tween = MyTween.Add(gameObject, 0.3f, 0, MyTween.Loop.ONCE);
            tween.Move(viewPos);
            yield return new WaitForSeconds(0.3f);
        } else {
            gameObject.transform.localPosition = viewPos;
            yield return null;
        }
    }

    public static RoundViewer CreateObject(GameObject parentObj) {
        var path = "Prefabs/Game/RoundViewer";
        var obj = (GameObject)Instantiate(Resources.Load(path), Vector3.zero, parentObj.transform.localRotation);

        var sLocalRotation = obj.transform.localRotation;
        var sScale = obj.transform.localScale;

        obj.transform.parent = parentObj.transform;

        // Starts at the hidden position so that the first SetShow slides it in.
        obj.transform.localPosition = new Vector3(-UIRoot.Width / 2 - 10 - 200, -210, 0);
        obj.transform.localRotation = sLocalRotation;
        obj.transform.localScale = sScale;

        return obj.GetComponent<RoundViewer>();
    }
}
