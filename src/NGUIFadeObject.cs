/*
 * Drives a backdrop sprite whose collider follows its opacity. Every frame, Update turns the
 * collider on when alpha is at least 0.05 and off below that. In HIT_ONLY the collider is forced
 * on regardless of alpha. Fade chooses the state from the target alpha and starts a tween that the
 * caller can hold. SetStateHitOnly fades the sprite to 0 but keeps it catching taps. CreateObject
 * loads the prefab from Resources.
 */
using UnityEngine;


/// <summary>
/// NGUI比較的に付加の少ない背景エフェクト
/// 現状フェード / ヒット可能化だけに対応
/// 現状、フェード終了後の自身の消去はしない
/// depth のユーティリティ関数は持ってない
/// </summary>
public class NGUIFadeObject : MonoBehaviour {

    /// <summary>
    /// Update only checks for HIT_ONLY; FADE_OFF and FADE_ON both follow the alpha rule.
    /// </summary>
    private enum State {
        FADE_OFF,
        FADE_ON,
        HIT_ONLY,
    }


    private const float DEFAULT_ALPHA = 0.4f;
    /// <summary>
    /// The alpha boundary for the collider: below 0.05 it is off, and at 0.05 or above it is on.
    /// </summary>
    private const float HIT_ENABLE_LINE = 0.05f;

    private UI2DSprite ui2dSprite;
    /// <summary>
    /// Starts as FADE_OFF, the enum's first member, so the collider follows alpha until a state is
    /// set.
    /// </summary>
    private State state;



    // Use this for initialization
    void Awake() {

        this.ui2dSprite = this.gameObject.GetComponent<UI2DSprite>();
    }


    /// <summary>
    /// ヒット判定の有効化更新
    /// </summary>
    void Update() {

        // HIT_ONLY keeps the collider on even when the sprite has faded to 0, until Fade changes
        // the state.
        if (this.state == State.HIT_ONLY) {

            if (!this.gameObject.GetComponent<Collider>().enabled) {
                this.gameObject.GetComponent<Collider>().enabled = true;
            }
        }
        else if (this.gameObject.GetComponent<Collider>().enabled && this.ui2dSprite.alpha < HIT_ENABLE_LINE) {
            this.gameObject.GetComponent<Collider>().enabled = false;
        }
        else if (!this.gameObject.GetComponent<Collider>().enabled && this.ui2dSprite.alpha >= HIT_ENABLE_LINE) {
            this.gameObject.GetComponent<Collider>().enabled = true;
        }
    }


    /// <summary>
    /// 大元の深度を再設定
    /// </summary>
    /// <param name="depth">深度</param>
    public int SetDepth(int depth = 0) {

        // The single sprite takes the given depth, and the next free depth is returned, for
        // example 3 in and 4 out.
        this.ui2dSprite.depth = depth++;

        return depth;

    }


    /// <summary>
    /// カラー設定
    /// </summary>
    /// <param name="color">カラー</param>
    public void SetColor(Color color) {

        // The whole colour is replaced, alpha included, so the next Update call applies the
        // collider rule to the new alpha.
        this.ui2dSprite.color = color;
    }


    /// <summary>
    /// アルファ設定（即時）
    /// </summary>
    /// <param name="alpha">アルファ</param>
    public void SetAlpha(float alpha) {

        // Applied at once with no tween, and the next Update call switches the collider to match.
        this.ui2dSprite.alpha = alpha;
    }


    /// <summary>
    /// フェード
    /// </summary>
    public MyTween Fade(float alpha = DEFAULT_ALPHA, float duration = 0.3f, float delay = 0.0f) {

        // The state is set by the target value: Fade(0) gives FADE_OFF and the default of 0.4
        // gives FADE_ON.
        this.state = (alpha < HIT_ENABLE_LINE)? State.FADE_OFF : State.FADE_ON;

        MyTween tween = MyTween.Add(this.gameObject, duration, delay, MyTween.Loop.ONCE);
        tween.FadeUIWidget(alpha);

        return tween;
    }


    /// <summary>
    /// フェードせずエフェクトを消し、ヒット処理フラグのON / OFF だけ実施
    /// </summary>
    public MyTween SetStateHitOnly(float duration = 0.3f, float delay = 0.0f) {

        this.state = State.HIT_ONLY;
        // The collider is turned on here right away, rather than waiting for the next Update call.
        this.gameObject.GetComponent<Collider>().enabled = true;


        MyTween tween = MyTween.Add(this.gameObject, duration, delay, MyTween.Loop.ONCE);
        tween.FadeUIWidget(0.0f);

        return tween;
    }




    /// <summary>
    /// オブジェクト生成
    /// </summary>
    /// <param name="parentObj">親オブジェクト</param>
    /// <returns>生成オブジェクト</returns>
    public static NGUIFadeObject CreateObject(GameObject parentObj, bool activeFlg = true) {

        // リソースからゲームオブジェクト生成
        string PREFAB_PATH = "Prefabs/Common/NGUIFadeObject";
        // The prefab is created at world origin with the parent's local rotation, and the steps
        // below restore its local pose under the parent.
        GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load(PREFAB_PATH), Vector3.zero, parentObj.transform.localRotation);

        // 位置調整
        Vector3 pos = obj.transform.localPosition;
        Quaternion q = obj.transform.localRotation;
        Vector3 scl = obj.transform.localScale;
        obj.transform.parent = parentObj.transform;
        obj.transform.localPosition = pos;
        obj.transform.localRotation = q;
        obj.transform.localScale = scl;

        // activeFlg defaults to true; while the object is inactive, Update does not run and the
        // collider is not adjusted.
        obj.gameObject.SetActive(activeFlg);

        return obj.GetComponent<NGUIFadeObject>();
    }
}
