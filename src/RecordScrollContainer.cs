/*
 * Builds one row of a scrolling record list. CreateObject instantiates the row prefab under a
 * parent, and one of InitCaption, InitRecord or InitStamp then creates the child sprites and label
 * for a caption, a value with a unit, or a value with a clickable stamp. Each Init links the row
 * to the scroll view through UIDragScrollView, makes sure the row has a WIDTH×HEIGHT BoxCollider,
 * sizes the background and calls SetDepth to stack the parts' draw order. The type and
 * recordUnitType saved by the Init decide how SetValue later redraws the number, and each number
 * is passed through Util.CapValue with a cap picked by its unit. Clicking the stamp locks and
 * greys it, plays its sound and unlocks it two seconds later.
 */
using UnityEngine;
using System.Collections.Generic;

public class RecordScrollContainer : MonoBehaviour
{
    /// <summary>
    /// Size of the background and of the row collider; HEIGHT is also the side of the stamp's
    /// square collider.
    /// </summary>
    public const int WIDTH = 640;
    public const int HEIGHT = 70;

    /// <summary>
    /// Used for both the unit and number sprites, not for the title label.
    /// </summary>
    private const float RECORD_VALUE_SCALE = 0.6f;                      // 獲得レコードの文字のスケール
    private const float STAMP_SCALE = 0.4f;                             // スタンプのスケール

    // 上限
    private const int CAP_DEF = 999999999;                              // デフォルトの上限
    /// <summary>
    /// These caps are passed to Util.CapValue before a number is shown: CAP_DEF for counts, points
    /// and stamp rows, CAP_CHAIN for win streaks, CAP_PERCENT for rates.
    /// </summary>
    private const int CAP_CHAIN = 9999999;                              // 連勝記録の上限
    private const int CAP_PERCENT = 100;                                // 確率記録の上限

    /// <summary>
    /// Applied to the title label in one SetParam call before its text is set. The record and stamp
    /// tables hold the same entries at present.
    /// </summary>
    protected static readonly Dictionary<CommonNGUILabel.ParamType, object> RECORD_TITLE_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>()
    {
        {CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Left},
        {CommonNGUILabel.ParamType.POS, new Vector3(-240, 0, 0)},
        {CommonNGUILabel.ParamType.SIZE, 32},
        {CommonNGUILabel.ParamType.COLOR, Color.white},
        {CommonNGUILabel.ParamType.WIDTH, 290},
        {CommonNGUILabel.ParamType.HEIGHT, 35},
    };
    protected static readonly Dictionary<CommonNGUILabel.ParamType, object> STAMP_TITLE_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>()
    {
        {CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Left},
        {CommonNGUILabel.ParamType.POS, new Vector3(-240, 0, 0)},
        {CommonNGUILabel.ParamType.SIZE, 32},
        {CommonNGUILabel.ParamType.COLOR, Color.white},
        {CommonNGUILabel.ParamType.WIDTH, 290},
        {CommonNGUILabel.ParamType.HEIGHT, 35},
    };

    /// <summary>
    /// Local offsets from the row's centre. Number sprites use a right pivot, so their x is where
    /// the digits end: 224 by default, 190 for streaks, 238 for percent and 168 for rounds. Unit
    /// sprites end at 260, or at 276 for grades.
    /// </summary>
    private static readonly Vector3 CAPTION_SP_POS = new Vector3(0, 0, 0);          // キャプションスプライトの座標
    private static readonly Vector3 NUM_SP_POS = new Vector3(224, 0, 0);            // 数字スプライトの座標
    private static readonly Vector3 NUM_SP_CHAIN_POS = new Vector3(190, 0, 0);      // 連勝記録用の数字スプライトの座標
    private static readonly Vector3 NUM_SP_PERCENT_POS = new Vector3(238, 0, 0);    // 確率用の数字スプライトの座標
    private static readonly Vector3 NUM_SP_ROUND_POS = new Vector3(168, 0, 0);      // 巡目用の数字スプライトの座標
    private static readonly Vector3 UNIT_SP_POS = new Vector3(260, 0, 0);           // 単位スプライトの座標
    private static readonly Vector3 UNIT_SP_DANI_POS = new Vector3(276, 0, 0);      // 段位単位スプライトの座標
    private static readonly Vector3 STAMP_SP_POS = new Vector3(-10, 0, 0);          // スタンプスプライトの座標

    /// <summary>
    /// InitCaption looks up every caption here by key, so a new CaptionType value needs an entry or
    /// that lookup throws.
    /// </summary>
    private static readonly Dictionary<CaptionType, string> CAPTION_SP_NAME = new Dictionary<CaptionType, string>     // キャプションスプライトの名前
    {
        {CaptionType.ONLINE_TOTAL,      "senseki_midasi_0"},
        {CaptionType.ONLINE_ROND_3,     "senseki_midasi_1"},
        {CaptionType.ONLINE_ROND_6,     "senseki_midasi_2"},
        {CaptionType.ONLINE_ROND_12,    "senseki_midasi_3"},
        {CaptionType.FRIEND,            "senseki_midasi_7"},
    };

    /// <summary>
    /// Set from the inspector. Every Init sizes it, SetDepth gives it the lowest depth, and
    /// SetHitEnable switches its collider.
    /// </summary>
    [SerializeField]
    private UISprite bgSp;

    public enum CaptionType
    {
        ONLINE_TOTAL,
        ONLINE_ROND_3,
        ONLINE_ROND_6,
        ONLINE_ROND_12,
        FRIEND,
    }

    /// <summary>
    /// Decides which unit sprite, number position and cap InitRecord and SetRecordVal use. GREAD
    /// shows only a grade sprite and no number.
    /// </summary>
    public enum RecordUnitType
    {
        NUM,            // 回
        MON,            // 点
        CHAIN,          // 人連勝
        PERCENT,        // ％
        GREAD,          // 段位
        ROUND,          // 巡目
    }

    /// <summary>
    /// Set by the Init that was called. SetValue uses it to choose how the new value is drawn.
    /// </summary>
    public enum Type
    {
        CAPTION,
        RECORD,         // レコード（スタンプだけは除く）
        RECORD_STAMP,   // スタンプ付きレコード
    }

    /// <summary>
    /// Left as CAPTION until a record Init runs, so SetValue does nothing on a row that has not
    /// been set up.
    /// </summary>
    private Type type = Type.CAPTION;

    // パーツ
    private CommonNGUILabel     titleLabel  = null; // 左側のテキスト
    /// <summary>
    /// These parts stay null until an Init creates them; SetDepth skips the null ones, so only
    /// parts that exist take depth slots.
    /// </summary>
    private CommonNGUINumberSprite  numSp       = null; // 数字
    private CommonNGUISprite        unitSp      = null; // 単位
    private CommonNGUISprite        captionSp   = null; // キャプションスプライト

    /// <summary>
    /// Saved by InitRecord so SetValue can send later values through the same unit branch.
    /// </summary>
    private RecordUnitType recordUnitType = RecordUnitType.NUM; // 設定されているレコードの単位タイプ

    /// <summary>
    /// Saved by InitStamp so OnStampClick can look up the stamp's sound.
    /// </summary>
    private StampData.StampType stampType;         // スタンプタイプ
    private CommonNGUISprite stampSp    = null;     // スタンプ
    private CommonNGUISprite stampBgSp  = null;     // スタンプの背景

    //--------------------------------------------------------------
    // レコードを設定
    // unitType : 単位のタイプ
    // val : 数値
    //--------------------------------------------------------------
    private void SetRecordVal(RecordUnitType unitType, int val)
    {
        // Updates only the sprite the matching InitRecord branch created, so it relies on the unit
        // type passed in being the same one the row was built with. SetValue makes sure of this by
        // passing recordUnitType.
        switch (unitType)
        {
            case RecordUnitType.NUM:    // 回
                numSp.SetNumber(Util.CapValue(val, CAP_DEF));
                break;
            case RecordUnitType.MON:    // 点
                numSp.SetNumber(Util.CapValue(val, CAP_DEF));
                break;
            case RecordUnitType.CHAIN:  // 連勝
                numSp.SetNumber(Util.CapValue(val, CAP_CHAIN));
                break;
            case RecordUnitType.PERCENT:    // ％
                numSp.SetNumber(Util.CapValue(val, CAP_PERCENT));
                break;
            case RecordUnitType.GREAD:  // 段位
                // For grades, val is a grade id: the unit sprite's image is swapped for that
                // grade's sprite, and no number sprite is involved.
                unitSp.SetImage(GreadDataManager.instance.GetGreadData(val).spName);
                break;
            case RecordUnitType.ROUND:  // 巡目
                // For rounds, val is cast to a round type and the number shown is that type's
                // entry in Constants.ROUND_MAX, not val itself.
                numSp.SetNumber(Constants.ROUND_MAX[(Constants.RoundType)val]);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Registered as the stamp's click handler in InitStamp. The stamp's collider is switched off
    /// first, so further clicks are ignored until StampRefresh runs.
    /// </summary>
    private void OnStampClick(GameObject go)
    {
        // クリックできないように
        stampSp.gameObject.GetComponent<BoxCollider>().enabled = false;
        stampSp.SetColor(Color.gray);

        // 音
        StampData stampData = StampDataManager.instance.GetStampData(stampType);
        // When no stamp data is found, no sound plays, but the stamp is still locked and then
        // restored.
        if (stampData != null)
        {
            SoundManager.instance.PlaySe(stampData.seType, 1.0f, 0, true);
        }

        // 戻す
        Invoke("StampRefresh", 2.0f);
    }

    /// <summary>
    /// Invoked by name from OnStampClick, so renaming this method would stop the stamp from ever
    /// becoming clickable again.
    /// </summary>
    private void StampRefresh()
    {
        // クリックできるように
        stampSp.gameObject.GetComponent<BoxCollider>().enabled = true;
        stampSp.SetColor(Color.white);
    }

    //--------------------------------------------------------------
    // キャプションを初期化
    //--------------------------------------------------------------
    public void InitCaption(UIScrollView uiScrollView, CaptionType captionType)
    {
        // A caption row has no title, unit or number, only a centred caption sprite.
        type = Type.CAPTION;

        // アトラス
        UIAtlas atlas;
        atlas = HanafudaUtil.LoadResourceAtlas("UI");

        captionSp = CommonNGUISprite.CreateObject(gameObject, true);
        captionSp.Init(atlas, CAPTION_SP_NAME[captionType]);
        captionSp.SetPivot(UIWidget.Pivot.Center);
        captionSp.transform.localPosition = CAPTION_SP_POS;

        // An existing UIDragScrollView is reused instead of adding a second one. Pointing it at
        // the list's scroll view lets a drag that starts on this row scroll the list.
        UIDragScrollView dragScrollView = gameObject.GetComponent<UIDragScrollView>();
        if (dragScrollView == null)
        {
            dragScrollView = gameObject.AddComponent<UIDragScrollView>();
        }
        dragScrollView.scrollView = uiScrollView;

        // The collider gets the row size only when it is added here; a collider already on the
        // prefab keeps its own size.
        BoxCollider bc = gameObject.GetComponent<BoxCollider>();
        if (bc == null)
        {
            bc = gameObject.AddComponent<BoxCollider>();
            bc.size = new Vector2(WIDTH, HEIGHT);
        }

        bgSp.width = WIDTH;
        bgSp.height = HEIGHT;
        // Only caption rows tint the background; record and stamp rows keep the prefab's colour.
        bgSp.color = new Color(0.7f, 0, 1, 1);

        // Rebuilds the draw order from depth 0 now that the parts exist.
        SetDepth();
    }
    
    //--------------------------------------------------------------
    // 記録付きのコンテナを初期化
    //--------------------------------------------------------------
    public void InitRecord(UIScrollView uiScrollView, string titleStr, RecordUnitType unitType, int val)
    {
        type = Type.RECORD;
        recordUnitType = unitType;

        titleLabel = CommonNGUILabel.CreateObject(gameObject, true);
        titleLabel.SetParam(RECORD_TITLE_LABEL_PARAM);
        titleLabel.SetParam(CommonNGUILabel.ParamType.TEXT, titleStr);

        // アトラス
        UIAtlas atlas;
        atlas = HanafudaUtil.LoadResourceAtlas("UI");

        // Every unit except GREAD creates a unit sprite at UNIT_SP_POS and a number sprite. GREAD
        // creates only a grade sprite at UNIT_SP_DANI_POS, so numSp stays null for grade rows.
        switch (unitType)
        {
            case RecordUnitType.NUM:    // 回
                unitSp = CommonNGUISprite.CreateObject(gameObject, true);
                unitSp.Init(atlas, "num_kai");
                unitSp.SetPivot(UIWidget.Pivot.Right);
                unitSp.transform.localPosition = UNIT_SP_POS;
                unitSp.transform.localScale = Vector3.one * RECORD_VALUE_SCALE;

                numSp = CommonNGUINumberSprite.CreateObject(gameObject, true);
                // Capped the same way as SetRecordVal does, so the first value and later ones are
                // limited alike.
                numSp.Init(Util.CapValue(val, CAP_DEF), UIWidget.Pivot.Right, atlas);
                numSp.transform.localPosition = NUM_SP_POS;
                numSp.transform.localScale = Vector3.one * RECORD_VALUE_SCALE;
                break;
            case RecordUnitType.MON:    // 点
                unitSp = CommonNGUISprite.CreateObject(gameObject, true);
                unitSp.Init(atlas, "num_mon");
                unitSp.SetPivot(UIWidget.Pivot.Right);
                unitSp.transform.localPosition = UNIT_SP_POS;
                unitSp.transform.localScale = Vector3.one * RECORD_VALUE_SCALE;

                numSp = CommonNGUINumberSprite.CreateObject(gameObject, true);
                numSp.Init(Util.CapValue(val, CAP_DEF), UIWidget.Pivot.Right, atlas);
                numSp.transform.localPosition = NUM_SP_POS;
                numSp.transform.localScale = Vector3.one * RECORD_VALUE_SCALE;
                break;
            case RecordUnitType.CHAIN:  // 人連勝
                unitSp = CommonNGUISprite.CreateObject(gameObject, true);
                unitSp.Init(atlas, "num_rensyou");
                unitSp.SetPivot(UIWidget.Pivot.Right);
                unitSp.transform.localPosition = UNIT_SP_POS;
                unitSp.transform.localScale = Vector3.one * RECORD_VALUE_SCALE;

                numSp = CommonNGUINumberSprite.CreateObject(gameObject, true);
                numSp.Init(Util.CapValue(val, CAP_CHAIN), UIWidget.Pivot.Right, atlas);
                numSp.transform.localPosition = NUM_SP_CHAIN_POS;
                numSp.transform.localScale = Vector3.one * RECORD_VALUE_SCALE;
                break;
            case RecordUnitType.PERCENT:    // ％
                unitSp = CommonNGUISprite.CreateObject(gameObject, true);
                unitSp.Init(atlas, "num_percent");
                unitSp.SetPivot(UIWidget.Pivot.Right);
                unitSp.transform.localPosition = UNIT_SP_POS;
                unitSp.transform.localScale = Vector3.one * RECORD_VALUE_SCALE;

                numSp = CommonNGUINumberSprite.CreateObject(gameObject, true);
                numSp.Init(Util.CapValue(val, CAP_PERCENT), UIWidget.Pivot.Right, atlas);
                numSp.transform.localPosition = NUM_SP_PERCENT_POS;
                numSp.transform.localScale = Vector3.one * RECORD_VALUE_SCALE;
                break;
            case RecordUnitType.GREAD:  // 段位
                unitSp = CommonNGUISprite.CreateObject(gameObject, true);
                // The sprite name comes from the grade data for id val, the same lookup
                // SetRecordVal uses on updates.
                unitSp.Init(atlas, GreadDataManager.instance.GetGreadData(val).spName);
                unitSp.SetPivot(UIWidget.Pivot.Right);
                unitSp.transform.localPosition = UNIT_SP_DANI_POS;
                unitSp.transform.localScale = Vector3.one * RECORD_VALUE_SCALE;
                break;
            case RecordUnitType.ROUND:  // 巡目
                unitSp = CommonNGUISprite.CreateObject(gameObject, true);
                unitSp.Init(atlas, "num_kagetu");
                unitSp.SetPivot(UIWidget.Pivot.Right);
                unitSp.transform.localPosition = UNIT_SP_POS;
                unitSp.transform.localScale = Vector3.one * RECORD_VALUE_SCALE;

                numSp = CommonNGUINumberSprite.CreateObject(gameObject, true);
                // Shows the round type's maximum, the same as later updates through SetRecordVal.
                numSp.Init(Constants.ROUND_MAX[(Constants.RoundType)val], UIWidget.Pivot.Right, atlas);
                numSp.transform.localPosition = NUM_SP_ROUND_POS;
                numSp.transform.localScale = Vector3.one * RECORD_VALUE_SCALE;
                break;
            default:
                break;
        }

        UIDragScrollView dragScrollView = gameObject.GetComponent<UIDragScrollView>();
        if (dragScrollView == null)
        {
            dragScrollView = gameObject.AddComponent<UIDragScrollView>();
        }
        dragScrollView.scrollView = uiScrollView;

        BoxCollider bc = gameObject.GetComponent<BoxCollider>();
        if (bc == null)
        {
            bc = gameObject.AddComponent<BoxCollider>();
            bc.size = new Vector2(WIDTH, HEIGHT);
        }

        bgSp.width = WIDTH;
        bgSp.height = HEIGHT;

        SetDepth();
    }
    
    //--------------------------------------------------------------
    // スタンプ付きのレコードのコンテナを初期化
    //--------------------------------------------------------------
    public void InitStamp(UIScrollView uiScrollView, string titleStr, int val, StampData.StampType stampType)
    {
        // A stamp row always shows a count with the "num_kai" unit and CAP_DEF, plus a stamp icon
        // on its own background.
        type = Type.RECORD_STAMP;
        this.stampType = stampType;

        titleLabel = CommonNGUILabel.CreateObject(gameObject, true);
        titleLabel.SetParam(STAMP_TITLE_LABEL_PARAM);
        titleLabel.SetParam(CommonNGUILabel.ParamType.TEXT, titleStr);

        UIAtlas atlas = null;

        // アトラス
        atlas = HanafudaUtil.LoadResourceAtlas("UI");

        unitSp = CommonNGUISprite.CreateObject(gameObject, true);
        unitSp.Init(atlas, "num_kai");
        unitSp.SetPivot(UIWidget.Pivot.Right);
        unitSp.transform.localPosition = UNIT_SP_POS;
        unitSp.transform.localScale = Vector3.one * RECORD_VALUE_SCALE;

        numSp = CommonNGUINumberSprite.CreateObject(gameObject, true);
        numSp.Init(Util.CapValue(val, CAP_DEF), UIWidget.Pivot.Right, atlas);
        numSp.transform.localPosition = NUM_SP_POS;
        numSp.transform.localScale = Vector3.one * RECORD_VALUE_SCALE;

        // アトラス
        atlas = HanafudaUtil.LoadResourceAtlas("Stamp");

        // Loaded from the "Stamp" atlas that was loaded just before; it sits at the same position
        // and scale as the stamp, beneath it in draw order.
        stampBgSp = CommonNGUISprite.CreateObject(gameObject, true);
        stampBgSp.Init(atlas, "icon_audience_base");
        stampBgSp.transform.localPosition = STAMP_SP_POS;
        stampBgSp.transform.localScale = Vector3.one * STAMP_SCALE;
        // Gives the child the row's layer, so it is drawn and hit-tested by the same camera as the
        // rest of the row.
        stampBgSp.gameObject.layer = gameObject.layer;

        StampData stampData = StampDataManager.instance.GetStampData(stampType);
        string spName = string.Empty;
        // If the stamp data is missing, the stamp sprite is set up with an empty sprite name from
        // the "Stamp" atlas.
        if (stampData != null)
        {
            // アトラス
            if (!stampData.atlasName.Equals("Stamp"))
            {
                atlas = HanafudaUtil.LoadResourceAtlas(stampData.atlasName);
            }
            spName = stampData.spName;
        }

        stampSp = CommonNGUISprite.CreateObject(gameObject, true);
        stampSp.Init(atlas, spName);
        stampSp.transform.localPosition = STAMP_SP_POS;
        stampSp.transform.localScale = Vector3.one * STAMP_SCALE;
        stampSp.gameObject.layer = gameObject.layer;

        UIDragScrollView dragScrollView = gameObject.GetComponent<UIDragScrollView>();
        if (dragScrollView == null)
        {
            dragScrollView = gameObject.AddComponent<UIDragScrollView>();
        }
        dragScrollView.scrollView = uiScrollView;

        BoxCollider bc = gameObject.GetComponent<BoxCollider>();
        if (bc == null)
        {
            bc = gameObject.AddComponent<BoxCollider>();
            bc.size = new Vector2(WIDTH, HEIGHT);
        }

        // Added to the stamp sprite every time, separately from the row collider. Its local size
        // of 70×70×70 is scaled by STAMP_SCALE 0.4, so it covers about 28×28 units of the row.
        // OnStampClick and StampRefresh switch this collider.
        bc = stampSp.gameObject.AddComponent<BoxCollider>();
        bc.size = Vector3.one * HEIGHT;
        // Assigning onClick replaces any handler that was set on the stamp before.
        UIEventListener.Get(stampSp.gameObject).onClick = OnStampClick;

        bgSp.width = WIDTH;
        bgSp.height = HEIGHT;

        SetDepth();
    }

    //--------------------------------------------------------------
    // Depthをセットする
    //--------------------------------------------------------------
    public int SetDepth(int depth = 0)
    {
        // Parts are stacked from the given depth: the background first, then title, caption, unit,
        // number, stamp background and stamp. Each sprite's SetDepth takes the running depth and
        // returns the depth the next part starts from; the final value is returned so a caller can
        // place further widgets above this row.
        bgSp.depth = depth++;

        if (titleLabel != null)
        {
            // The label takes exactly one depth slot.
            titleLabel.SetParam(CommonNGUILabel.ParamType.DEPTH, depth++);
        }
        if (captionSp != null)
        {
            depth = captionSp.SetDepth(depth);
        }
        if (unitSp != null)
        {
            depth = unitSp.SetDepth(depth);
        }
        if (numSp != null)
        {
            depth = numSp.SetDepth(depth);
        }
        if (stampBgSp != null)
        {
            depth = stampBgSp.SetDepth(depth);
        }
        if (stampSp != null)
        {
            depth = stampSp.SetDepth(depth);
        }

        return depth;
    }

    //--------------------------------------------------------------
    // 当たり判定の有効を設定する
    //--------------------------------------------------------------
    public void SetHitEnable(bool enabled)
    {
        // Affects only the collider on the background sprite's object, not the stamp's collider.
        bgSp.GetComponent<Collider>().enabled = enabled;
    }

    //--------------------------------------------------------------
    // 記録値を設定
    //--------------------------------------------------------------
    public void SetValue(int val)
    {
        // Caption rows ignore new values. Stamp rows always use CAP_DEF, while record rows go
        // through their saved unit type.
        switch (type)
        {
            case Type.RECORD:
                SetRecordVal(recordUnitType, val);
                break;
            case Type.RECORD_STAMP:
                numSp.SetNumber(Util.CapValue(val, CAP_DEF));
                break;
            default:
                break;
        }
    }

    //--------------------------------------------------------------
    // オブジェクト生成
    //--------------------------------------------------------------
    public static RecordScrollContainer CreateObject(GameObject parentObj)
    {
        // Loads the row prefab from Resources; the caller must then call one of the Init methods
        // on the returned component.
        string prefabName = "Prefabs/Record/RecordScrollContainer";

        // ゲームオブジェクトの作成
        var loadObj = (GameObject)Instantiate(Resources.Load(prefabName), Vector3.zero, parentObj.transform.localRotation);
        // Setting transform.parent keeps the world transform, so the prefab's local position,
        // rotation and scale are saved first and restored after reparenting to keep its own layout
        // under the new parent.
        var loadPos = loadObj.transform.localPosition;
        var loadRot = loadObj.transform.localRotation;
        var loadSca = loadObj.transform.localScale;
        loadObj.transform.parent = parentObj.transform;
        loadObj.transform.localPosition = loadPos;
        loadObj.transform.localRotation = loadRot;
        loadObj.transform.localScale = loadSca;

        // コンポーネントアタッチ
        return loadObj.GetComponent<RecordScrollContainer> ();
    }
}
