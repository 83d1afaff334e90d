/*
 * Plays one-shot visual effects for winning hands and game calls. It loads each effect prefab
 * under this object, keeps one instance per effect entry, and restarts that instance on request. A
 * static table maps each EffectType and integer key to an EffectData record. The record names a
 * prefab and, for some winning effects, a coroutine that moves and lights a lens flare. Awake
 * creates and hides every call effect up front, while winning effects are created on first play.
 * Instances should come from CreateObject, since it supplies the lens flare manager those
 * coroutines read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameEffectManager : MonoBehaviour
{

    /// <summary>
    /// Signature of the extra animation coroutines stored in EffectData. They receive the owning
    /// manager so a static method can reach its lens flare manager, and the hi-speed flag so they
    /// can shorten their timings.
    /// </summary>
    private delegate IEnumerator AddAnimetion(GameEffectManager gem, bool hiSpeed);

    /// <summary>
    /// Chooses which inner table of dicEffectData a key is looked up in.
    /// </summary>
    public enum EffectType
    {
        WINNING,
        CALL
    }

    /// <summary>
    /// Cast to int, these values are the keys of the CALL table: START is 0, KOIKOI 1, END 2, and
    /// END_ROUND_1 through END_ROUND_12 are 3 through 14. Awake relies on this to find each call
    /// effect.
    /// </summary>
    public enum CallType
    {
        START,
        KOIKOI,
        END,
        END_ROUND_1,
        END_ROUND_2,
        END_ROUND_3,
        END_ROUND_4,
        END_ROUND_5,
        END_ROUND_6,
        END_ROUND_7,
        END_ROUND_8,
        END_ROUND_9,
        END_ROUND_10,
        END_ROUND_11,
        END_ROUND_12,
    }

    /// <summary>
    /// Read-only description of one effect: a prefab name under Prefabs/Effects and an optional
    /// coroutine. It has no equality override, so dicEffectObj keys on the object reference. That
    /// works because each entry exists once in the static table.
    /// </summary>
    private class EffectData
    {
        public EffectData(EffectType effectType, int typeKey, string prefName, AddAnimetion addAnimeFunc )
        {
            this.effectType = effectType;
            this.typeKey = typeKey;
            this.prefName = prefName;
            this.addAnimeFunc = addAnimeFunc;
        }

        public EffectType effectType
        {
            get;
            private set;
        }

        public int typeKey
        {
            get;
            private set;
        }

        public string prefName
        {
            get;
            private set;
        }

        public AddAnimetion addAnimeFunc
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Per-manager cache from effect entry to its instantiated object. GetGameEffectObj fills it,
    /// so each prefab is instantiated at most once per manager.
    /// </summary>
    private Dictionary<EffectData, GameObject> dicEffectObj = new Dictionary<EffectData, GameObject>();

    /// <summary>
    /// Built once and shared by all managers. Entries with a null coroutine only show their prefab;
    /// the others also drive the lens flare with either the 5 or the 7 variant.
    /// </summary>
    private static readonly Dictionary<EffectType, Dictionary<int, EffectData>> dicEffectData = new Dictionary<EffectType, Dictionary<int, EffectData>>
    {
        {
            EffectType.WINNING,
            new Dictionary<int, EffectData>()
            {
                { 0, new EffectData(EffectType.WINNING, 0, "yaku_10_gokou 1", LendFlareAnimeiton7mon) }, //五光
                { 1, new EffectData(EffectType.WINNING, 1, "yaku8_sikou", LendFlareAnimeiton7mon) }, //四光
                { 2, new EffectData(EffectType.WINNING, 2, "yaku7_amesikou", LendFlareAnimeiton7mon) }, //雨四光
                { 3, new EffectData(EffectType.WINNING, 3, "yaku5_sankou", LensFlareAnimetion5mon) }, //三光
                { 4, new EffectData(EffectType.WINNING, 4, "yaku5_inosikatyo", LensFlareAnimetion5mon) }, // 猪鹿蝶
                { 5, new EffectData(EffectType.WINNING, 5, "yaku_10_akatanaotan", LendFlareAnimeiton7mon) }, //赤短青短
                { 6, new EffectData(EffectType.WINNING, 6, "yaku5_akatan", LensFlareAnimetion5mon) },
                { 7, new EffectData(EffectType.WINNING, 7, "yaku5_aotan", LensFlareAnimetion5mon) },
                { 8, new EffectData(EffectType.WINNING, 8, "yaku1_tane", null) },
                { 9, new EffectData(EffectType.WINNING, 9, "yaku1_tan", null) },
                { 10, new EffectData(EffectType.WINNING, 10, "yaku1_kasu", null) },
                { 11, new EffectData(EffectType.WINNING, 11, "yaku5_hanami", LensFlareAnimetion5mon) },
                { 12, new EffectData(EffectType.WINNING, 12, "yaku5_tukimi", LensFlareAnimetion5mon) },
                { 13, new EffectData(EffectType.WINNING, 13, "yaku6_kuttuki", null) },
                { 14, new EffectData(EffectType.WINNING, 14, "yaku6_tesi", null) },
            }
        },
        {
            EffectType.CALL,
            new Dictionary<int, EffectData>()
            {
                { 0, new EffectData(EffectType.CALL, 0, "start", null) },
                { 1, new EffectData(EffectType.CALL, 1, "koikoi", null) },
                { 2, new EffectData(EffectType.CALL, 2, "close", null) },
                { 3, new EffectData(EffectType.CALL, 3, "close_mutuki", null) },
                { 4, new EffectData(EffectType.CALL, 4, "close_kisaragi", null) },
                { 5, new EffectData(EffectType.CALL, 5, "close_yayoi", null) },
                { 6, new EffectData(EffectType.CALL, 6, "close_uduki", null) },
                { 7, new EffectData(EffectType.CALL, 7, "close_satuki", null) },
                { 8, new EffectData(EffectType.CALL, 8, "close_minaduki", null) },
                { 9, new EffectData(EffectType.CALL, 9, "close_fuduki", null) },
                { 10, new EffectData(EffectType.CALL, 10, "close_haduki", null) },
                { 11, new EffectData(EffectType.CALL, 11, "close_nagatuki", null) },
                { 12, new EffectData(EffectType.CALL, 12, "close_kannaduki", null) },
                { 13, new EffectData(EffectType.CALL, 13, "close_simotuki", null) },
                { 14, new EffectData(EffectType.CALL, 14, "close_siwasu", null) },
            }
        }

		
    };

    /// <summary>
    /// Set only by CreateObject and read by both lens flare coroutines; a manager added any other
    /// way leaves it null.
    /// </summary>
    private CommonLensFlareManager lensflareManager;
	

    #region MonoBehaviour

    /// <summary>
    /// Creates every call effect up front and deactivates it. Later plays then only find cached
    /// objects, and no call effect shows before it is played.
    /// </summary>
    void Awake()
    {
        foreach (CallType callType in System.Enum.GetValues(typeof(CallType)))
        {
            var effectData = GetEffectData(EffectType.CALL, (int)callType);
            var effectObj = GetGameEffectObj( effectData );
            if (effectObj != null)
            {
                effectObj.SetActive(false);
            }
        }
    }

    #endregion

    #region public

    /// <summary>
    /// Returns the shown effect object, or null when the type and key have no table entry, for
    /// example WINNING with key 15. Deactivating here and reactivating in PlayAnimetion means an
    /// effect already on screen is switched off and on again rather than left as it is.
    /// </summary>
    public GameObject PlayAnimetion(EffectType effectType, int typeKey = 0, bool hiSpeed = false)
    {
        var data = GetEffectData(effectType, typeKey);
        var effectObj = GetGameEffectObj(data);
        if (effectObj == null)
        {
            return null;
        }

        effectObj.SetActive(false);

        PlayAnimetion(data, effectObj, hiSpeed);

        return effectObj;
    }

    #endregion

    #region private

    /// <summary>
    /// Instantiates the prefab for an entry on first request and returns the cached object
    /// afterwards; a null entry yields null.
    /// </summary>
    private GameObject GetGameEffectObj( EffectData effectData )
    {
        if ( effectData == null )
        {
            return null;
        }

        GameObject effectObj = null;
        if ( !dicEffectObj.ContainsKey(effectData))
        {
            effectObj = CreateEffectObj(this.gameObject, effectData.prefName);
            dicEffectObj.Add(effectData, effectObj);
        }
        else
        {
            effectObj = dicEffectObj[effectData];
        }

        return effectObj;
    }

    /// <summary>
    /// Activates the object. Child Animation components are started explicitly here only in
    /// hi-speed mode. A non-null addAnimeFunc is run as a coroutine on this manager.
    /// </summary>
    private void PlayAnimetion(EffectData effectDate, GameObject efectObject, bool hiSpeed)
    {
        efectObject.SetActive(true);

        List<Animation> animeList = new List<Animation>(efectObject.GetComponentsInChildren<Animation>());
        foreach (var anime in animeList)
        {
            if (hiSpeed)
            {
                anime.Play();
            }
        }

        //アニメーションつけたしたい演出はここ
        if (effectDate.addAnimeFunc != null)
        {
            StartCoroutine(effectDate.addAnimeFunc(this, hiSpeed));
        }
    }

    #endregion

    #region public static

    /// <summary>
    /// Builds the manager as a child of the given panel at local origin with unit scale. It then
    /// creates and initialises the lens flare manager, which must exist before any flare coroutine
    /// runs.
    /// </summary>
    public static GameEffectManager CreateObject( UIPanel parent )
    {
        var obj = new GameObject();
        obj.name = "GameEffectManager";
        obj.transform.parent = parent.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;

        var gameEffectMgr = obj.AddComponent<GameEffectManager>();

        //ライトフレアを動かしているのでここで管理。
        gameEffectMgr.lensflareManager = CommonLensFlareManager.CreateObject(true);
        gameEffectMgr.lensflareManager.Init();
        
        return gameEffectMgr;
    }

    /// <summary>
    /// Returns null instead of throwing when either the type or the key is missing, and callers
    /// treat null as no effect.
    /// </summary>
    private static EffectData GetEffectData(EffectType effectType, int typeKey)
    {
        if (!dicEffectData.ContainsKey(effectType) || !dicEffectData[effectType].ContainsKey(typeKey))
        {
            return null;
        }

        return dicEffectData[effectType][typeKey];
    }

    /// <summary>
    /// Local position, rotation and scale are captured before parenting and reapplied after.
    /// Assigning transform.parent keeps the world transform, so without this the prefab's local
    /// values relative to the new parent would change.
    /// </summary>
    private static GameObject CreateEffectObj(GameObject parentObj, string prefName)
    {
        string prefabPath = "Prefabs/Effects/" + prefName;
        var resource = Resources.Load(prefabPath);
        var go = (GameObject)Instantiate(resource, Vector3.zero, parentObj.transform.localRotation);

        var pos = go.transform.localPosition;
        var rot = go.transform.localRotation;
        var scale = go.transform.localScale;

        go.transform.parent = parentObj.transform;
        go.transform.localPosition = pos;
        go.transform.localRotation = rot;
        go.transform.localScale = scale;

        return go;
    }

    #endregion
    #region アニメーションつける演出

    /// <summary>
    /// Flare sequence for the 5-variant entries. SetLightOn gets 0.5 and 0.8 with the on timings,
    /// and its onFinish handler calls SetLightOff with 0.8 and 0, so the off step follows the on
    /// step. Meanwhile the flare moves from (-2.65, -0.1) to (2.65, 0.65). Hi speed divides every
    /// duration by 1.5, so lightOnTime 0.6 becomes 0.4. All work happens before the single yield,
    /// so the coroutine ends after one frame and the tween runs on by itself.
    /// </summary>
    private static IEnumerator LensFlareAnimetion5mon(GameEffectManager gem, bool hiSpeed)
    {
        // rate scales both flare positions; at 1 they are used as written.
        float rate = 1f;
        float lightOnTime = 0.6f;
        float lightOnWaitTime = 0.2f;
        float lightOffTime = 0.2f;
        float lightOffWaitTime = 0f;
        float moveTime = 1.5f;
        float moveWaitTime = 0.2f;

        if ( hiSpeed )
        {
            lightOnTime /= 1.5f;
            lightOnWaitTime /= 1.5f;
            lightOffTime /= 1.5f;
            lightOffWaitTime /= 1.5f;
            moveTime /= 1.5f;
            moveWaitTime /= 1.5f;
        }

        var lensflare = gem.lensflareManager.GetLensFlare("default");
        lensflare.SetLightOn(0.5f, 0.8f, lightOnTime, lightOnWaitTime);
        lensflare.onFinish += () =>
        {
            lensflare.SetLightOff(0.8f, 0f, lightOffTime, lightOffWaitTime);
        };
        Vector3 flarePos = lensflare.transform.localPosition;
        flarePos.x = -2.65f * rate;
        flarePos.y = -0.1f * rate;
        // The start point is written to the transform before the tween is added, so the move
        // begins there; flarePos is then reused as the target.
        lensflare.transform.localPosition = flarePos;
        flarePos.x = 2.65f *  rate;
        flarePos.y = 0.65f * rate;

        var tween = MyTween.Add(lensflare.gameObject, moveTime, moveWaitTime, MyTween.Loop.ONCE);
        tween.Move(flarePos);
        tween.OnFinish += () =>
        {
        };

        yield return null;
    }

    /// <summary>
    /// Same sequence as the 5 variant with other values: light-on 0.3 with no wait, light-off 1.0,
    /// and a move from (-1.8, 2.2) to (-3, -0.4) over 1.6 with no start delay. At hi speed, 1.6
    /// becomes about 1.07.
    /// </summary>
    private static IEnumerator LendFlareAnimeiton7mon(GameEffectManager gem, bool hiSpeed)
    {
        float rate = 1f;
        float lightOnTime = 0.3f;
        float lightOnWaitTime = 0f;
        float lightOffTime = 1f;
        float lightOffWaitTime = 0.1f;
        float moveTime = 1.6f;
        float moveWaitTime = 0f;

        if (hiSpeed)
        {
            lightOnTime /= 1.5f;
            lightOnWaitTime /= 1.5f;
            lightOffTime /= 1.5f;
            lightOffWaitTime /= 1.5f;
            moveTime /= 1.5f;
            moveWaitTime /= 1.5f;
        }

        var lensflare = gem.lensflareManager.GetLensFlare("default");
        lensflare.SetLightOn(0.5f, 0.8f, lightOnTime, lightOnWaitTime);
        lensflare.onFinish += () =>
        {
            lensflare.SetLightOff(0.8f, 0f, lightOffTime, lightOffWaitTime);
        };
        Vector3 flarePos = lensflare.transform.localPosition;
        flarePos.x = -1.8f * rate;
        flarePos.y = 2.2f * rate;
        lensflare.transform.localPosition = flarePos;
        flarePos.x = -3f * rate;
        flarePos.y = -0.4f * rate;

        var tween = MyTween.Add(lensflare.gameObject, moveTime, moveWaitTime, MyTween.Loop.ONCE);
        tween.Move(flarePos);
        tween.OnFinish += () =>
        {
        };


        yield return null;
    }

    #endregion

}
