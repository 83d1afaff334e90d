/*
 * Builds and drives one row of a scrolling game-record list: a caption image, a titled number with
 * a unit sprite, or a titled count next to a tappable stamp. A row is spawned from a Resources
 * prefab by CreateObject, then set up by one of InitCaption, InitRecord or InitStamp. Each of
 * these creates its child widgets fully transparent, links the row to the given UIScrollView and
 * assigns draw depths. The Init call stores the row type, which SetValue later reads to choose how
 * a new value is drawn. Show and Hide fade every created widget in or out, then yield until the
 * fade is over.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ゲーム成績表示用スクロール項目
/// </summary>
public class GameUserRecordContainer : MonoBehaviour
{
    /// <summary>成績項目タイプ</summary>
    public enum Type
    {
        /// <summary>
        /// Set by the Init method that built the row, and read by SetValue to choose a redraw path;
        /// CAPTION rows ignore SetValue.
        /// </summary>
        CAPTION = 0,
        RECORD,
        RECORD_STAMP,
    }

    /// <summary>見出しタイプ</summary>
    public enum CaptionType
    {
        /// <summary>
        /// Key into CAPTION_SP_NAME, which gives the atlas sprite that InitCaption shows.
        /// </summary>
        ONLINE_TOTAL = 0,
        ONLINE_ROND_3,
        ONLINE_ROND_6,
        ONLINE_ROND_12,
        FRIEND
    }
    /// <summary>単位タイプ</summary>
    public enum RecordUnitType
    {
        /// <summary>
        /// Selects the unit sprite, the number position and the value limit in InitRecord, and the
        /// redraw path in SetRecordVal.
        /// </summary>
        NUM = 0,
        MON,
        CHAIN,
        PERCENT,
        GREAD,
        ROUND,
    }
    /// <summary>表示</summary>
    protected static readonly Dictionary<CommonNGUILabel.ParamType, object> RECORD_TITLE_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>()
    {
        {CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Left},
        {CommonNGUILabel.ParamType.POS, new Vector3(-240f,0f,0f)},
        {CommonNGUILabel.ParamType.SIZE, 32},
        {CommonNGUILabel.ParamType.COLOR, Constants.COLOR_CLEAR},
        {CommonNGUILabel.ParamType.WIDTH, 290},
        {CommonNGUILabel.ParamType.HEIGHT, 35},
    };
    /// <summary>
    /// Holds the same entries as RECORD_TITLE_LABEL_PARAM, but InitStamp reads this one, so the two
    /// title styles can be changed independently.
    /// </summary>
    protected static readonly Dictionary<CommonNGUILabel.ParamType, object> STAMP_TITLE_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>()
    {
        {CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Left},
        {CommonNGUILabel.ParamType.POS, new Vector3(-240f,0f,0f)},
        {CommonNGUILabel.ParamType.SIZE, 32},
        {CommonNGUILabel.ParamType.COLOR, Constants.COLOR_CLEAR},
        {CommonNGUILabel.ParamType.WIDTH, 290},
        {CommonNGUILabel.ParamType.HEIGHT, 35},
    };
    /// <summary>見出し座標</summary>
    private static readonly Vector3 CAPTION_SP_POS = new Vector3(0f,0f,0f);
    /// <summary>数座標</summary>
    private static readonly Vector3 NUM_SP_POS = new Vector3(224f,0f,0f);
    /// <summary>
    /// The number sprite is right-pivoted and sits left of the unit sprite at x 260, so its right
    /// edge differs per unit type, e.g. 224 for NUM but 190 for CHAIN.
    /// </summary>
    private static readonly Vector3 NUM_SP_CHAIN_POS = new Vector3(190f,0f,0f);
    private static readonly Vector3 NUM_SP_PERCENT_POS = new Vector3(238f,0f,0f);
    private static readonly Vector3 NUM_SP_ROUND_POS = new Vector3(168f,0f,0f);
    /// <summary>単位座標</summary>
    private static readonly Vector3 UNIT_SP_POS = new Vector3(260f,0f,0f);
    /// <summary>段位単位座標</summary>
    private static readonly Vector3 UNIT_SP_DANI_POS = new Vector3(276f,0f,0f);
    /// <summary>
    /// Size of the row's background sprite and of the BoxCollider the Init methods add when the row
    /// has none.
    /// </summary>
    public const int WIDTH = 640;
    public const int HEIGHT = 70;
    /// <summary>文字のサイズ</summary>
    private const float RECORD_VALUE_SCALE = 0.6f;
    /// <summary>
    /// Shared by the stamp background and the stamp sprite so the two overlap exactly.
    /// </summary>
    private static readonly Vector3 STAMP_SP_POS = new Vector3(-10f,0f,0f);
    private const float STAMP_SCALE = 0.4f;
    /// <summary>
    /// Limits passed to Util.CapValue before a value reaches the number sprite; which one applies
    /// depends on the unit type, and stamp rows always use CAP_DEF.
    /// </summary>
    private const int CAP_DEF = 999999999;
    private const int CAP_CHAIN = 9999999;
    private const int CAP_PERCENT = 100;

    /// <summary>見出し名</summary>
    private static readonly Dictionary<CaptionType,string> CAPTION_SP_NAME = new Dictionary<CaptionType, string>()
    {
        {CaptionType.ONLINE_TOTAL, "senseki_midasi_0"},
        {CaptionType.ONLINE_ROND_3, "senseki_midasi_1"},
        {CaptionType.ONLINE_ROND_6, "senseki_midasi_2"},
        {CaptionType.ONLINE_ROND_12, "senseki_midasi_3"},
        {CaptionType.FRIEND, "senseki_midasi_7"},
    };
    /// <summary>
    /// Assigned in the prefab; every Init method resizes it to WIDTH x HEIGHT, and it always takes
    /// the lowest depth in SetDepth.
    /// </summary>
    [SerializeField] private UISprite bgSp = null;

    /// <summary>
    /// Remembered so SetValue knows which widgets exist and how to update them.
    /// </summary>
    private Type type = Type.CAPTION;
    /// <summary>
    /// Each widget field stays null unless the Init that was called creates it, so SetDepth, Show
    /// and Hide null-check every one. Caption rows have no title or number, and GREAD record rows
    /// have no number.
    /// </summary>
    private CommonNGUILabel titleLabel = null;
    private CommonNGUINumberSprite numSp = null;
    private CommonNGUISprite unitSp = null;
    private CommonNGUISprite captionSp = null;
    /// <summary>
    /// Kept from InitRecord so later SetValue calls redraw with the same unit rules.
    /// </summary>
    private RecordUnitType recordUnitType = RecordUnitType.NUM;
    /// <summary>
    /// Set by SetStampValue and read on click to look up the sound to play.
    /// </summary>
    private StampData.StampType stampType = StampData.StampType.NONE;
    private CommonNGUISprite stampSp = null;
    private CommonNGUISprite stampBgSp = null;

    /// <summary>成績を表示</summary>
    private void SetRecordVal(RecordUnitType unitType , int val)
    {
        // Applies the same per-unit rules as InitRecord but updates existing widgets. It needs the
        // widgets that InitRecord created for this unit type.
        switch(unitType)
        {
            case RecordUnitType.NUM:
                numSp.SetNumber(Util.CapValue(val,CAP_DEF));
            break;
            case RecordUnitType.MON:
                numSp.SetNumber(Util.CapValue(val,CAP_DEF));
                break;
            case RecordUnitType.CHAIN:
                numSp.SetNumber(Util.CapValue(val,CAP_CHAIN));
            break;
            case RecordUnitType.PERCENT:
                numSp.SetNumber(Util.CapValue(val,CAP_PERCENT));
            break;
            case RecordUnitType.GREAD:
                // A GREAD row shows its value only as a sprite, so the value picks a new image for
                // unitSp instead of a number.
                unitSp.SetImage(GreadDataManager.instance.GetGreadData(val).spName);
            break;
            case RecordUnitType.ROUND:
                // The value is cast to Constants.RoundType, and the number shown is that type's
                // entry in ROUND_MAX, not the value itself.
                numSp.SetNumber(Constants.ROUND_MAX[(Constants.RoundType)val]);
            break;
        }
    }

    /// <summary>スタンプ</summary>
    private void OnStampClick(GameObject go)
    {
        //クリック削除
        this.stampSp.gameObject.GetComponent<BoxCollider>().enabled = false;
        // Disabling the collider and graying the stamp blocks repeat taps until StampRefresh
        // restores both.
        this.stampSp.SetColor(Color.gray);

        var stampData = StampDataManager.instance.GetStampData(stampType);
        // If StampDataManager has no data for the current stampType, no sound plays, but the stamp
        // still stays locked for the full delay.
        if(null != stampData)
        {
            SoundManager.instance.PlaySe(stampData.seType, 1f, 0f, true);
        }

        //2秒後クリック有効
        this.Invoke("StampRefresh",2f);
    }
    /// <summary>
    /// Called by name from OnStampClick's Invoke, so renaming this method breaks the re-enable
    /// without any compile error.
    /// </summary>
    private void StampRefresh()
    {
        this.stampSp.gameObject.GetComponent<BoxCollider>().enabled = true;
        this.stampSp.SetColor(Color.white);
    }
    /// <summary>成績項目を見出しで初期化</summary>
    public void InitCaption(UIScrollView uiScrollView, CaptionType captionType)
    {
        // Caption rows create only captionSp. titleLabel, unitSp and numSp stay null, so SetValue
        // does nothing for them.
        type = Type.CAPTION;

        var atlas = HanafudaUtil.LoadResourceAtlas("UI");//Game/Atlas/UI.prefab
        captionSp = CommonNGUISprite.CreateObject(this.gameObject);
        // Throws KeyNotFoundException for any CaptionType missing from CAPTION_SP_NAME.
        captionSp.Init(atlas,CAPTION_SP_NAME[captionType]);
        captionSp.SetPivot(UIWidget.Pivot.Center);
        captionSp.transform.localPosition = CAPTION_SP_POS;
        captionSp.SetColor(Constants.COLOR_CLEAR);

        // Reuses an existing UIDragScrollView or adds one, so drags that start on this row still
        // scroll the list.
        UIDragScrollView drag = this.gameObject.GetComponent<UIDragScrollView>();
        if(drag == null){drag = this.gameObject.AddComponent<UIDragScrollView>();}
        drag.scrollView = uiScrollView;

        BoxCollider col = this.gameObject.GetComponent<BoxCollider>();
        // The size is set only when the collider is new, so a collider already on the prefab keeps
        // its own size.
        if(col == null)
        {
            col = this.gameObject.AddComponent<BoxCollider>();
            col.size = new Vector2(WIDTH,HEIGHT);
        }

        bgSp.width = WIDTH;
        bgSp.height = HEIGHT;
        // The alpha is 0, so the background starts invisible until Show fades it up to 1.
        bgSp.color = new Color(0.7f,0f,1f,0f);

        SetDepth();
    }

    /// <summary>成績項目を成績で初期化</summary>
    public void InitRecord(UIScrollView uiScrollView, string titleStr, RecordUnitType unitType , int val = 0)
    {
        // recordUnitType must be stored before the switch, because the switch reads the field and
        // not the parameter.
        type = Type.RECORD;
        this.recordUnitType = unitType;
        titleLabel = CommonNGUILabel.CreateObject(this.gameObject);
        titleLabel.SetParam(RECORD_TITLE_LABEL_PARAM);
        titleLabel.SetParam(CommonNGUILabel.ParamType.TEXT,titleStr);

        var atlas = HanafudaUtil.LoadResourceAtlas("UI");//Game/Atlas/UI.prefab
        switch(recordUnitType)
        {
            case RecordUnitType.NUM:
                unitSp = CommonNGUISprite.CreateObject(this.gameObject);
                unitSp.Init(atlas,"num_kai");
                unitSp.SetPivot(UIWidget.Pivot.Right);
                unitSp.transform.localPosition = UNIT_SP_POS;
                unitSp.transform.localScale = Vector3.one * RECORD_VALUE_SCALE;
                unitSp.SetColor(Constants.COLOR_CLEAR);

                numSp = CommonNGUINumberSprite.CreateObject(this.gameObject);
                // The value is capped before display, just as SetRecordVal does later, so first
                // draw and update agree.
                numSp.Init(Util.CapValue(val,CAP_DEF),UIWidget.Pivot.Right,atlas);
                numSp.transform.localPosition = NUM_SP_POS;
                numSp.transform.localScale = Vector3.one * RECORD_VALUE_SCALE;
                numSp.SetColor(Constants.COLOR_CLEAR);
                break;
            case RecordUnitType.MON:
                unitSp = CommonNGUISprite.CreateObject(this.gameObject);
                unitSp.Init(atlas,"num_mon");
                unitSp.SetPivot(UIWidget.Pivot.Right);
                unitSp.transform.localPosition = UNIT_SP_POS;
                unitSp.transform.localScale = Vector3.one * RECORD_VALUE_SCALE;
                unitSp.SetColor(Constants.COLOR_CLEAR);

                numSp = CommonNGUINumberSprite.CreateObject(this.gameObject);
                numSp.Init(Util.CapValue(val,CAP_DEF),UIWidget.Pivot.Right,atlas);
                numSp.transform.localPosition = NUM_SP_POS;
                numSp.transform.localScale = Vector3.one * RECORD_VALUE_SCALE;
                numSp.SetColor(Constants.COLOR_CLEAR);
            break;
            case RecordUnitType.CHAIN:
                unitSp = CommonNGUISprite.CreateObject(this.gameObject);
                unitSp.Init(atlas,"num_rensyou");
                unitSp.SetPivot(UIWidget.Pivot.Right);
                unitSp.transform.localPosition = UNIT_SP_POS;
                unitSp.transform.localScale = Vector3.one * RECORD_VALUE_SCALE;
                unitSp.SetColor(Constants.COLOR_CLEAR);

                numSp = CommonNGUINumberSprite.CreateObject(this.gameObject);
                numSp.Init(Util.CapValue(val,CAP_CHAIN),UIWidget.Pivot.Right,atlas);
                numSp.transform.localPosition = NUM_SP_CHAIN_POS;
                numSp.transform.localScale = Vector3.one * RECORD_VALUE_SCALE;
                numSp.SetColor(Constants.COLOR_CLEAR);
            break;
            case RecordUnitType.PERCENT:
                unitSp = CommonNGUISprite.CreateObject(this.gameObject);
                unitSp.Init(atlas,"num_percent");
                unitSp.SetPivot(UIWidget.Pivot.Right);
                unitSp.transform.localPosition = UNIT_SP_POS;
                unitSp.transform.localScale = Vector3.one * RECORD_VALUE_SCALE;
                unitSp.SetColor(Constants.COLOR_CLEAR);

                numSp = CommonNGUINumberSprite.CreateObject(this.gameObject);
                numSp.Init(Util.CapValue(val,CAP_PERCENT),UIWidget.Pivot.Right,atlas);
                numSp.transform.localPosition = NUM_SP_PERCENT_POS;
                numSp.transform.localScale = Vector3.one * RECORD_VALUE_SCALE;
                numSp.SetColor(Constants.COLOR_CLEAR);
            break;
            // GREAD creates no number sprite. The value only picks the unit image, placed at
            // UNIT_SP_DANI_POS instead of UNIT_SP_POS.
            case RecordUnitType.GREAD:
                unitSp = CommonNGUISprite.CreateObject(this.gameObject);
                unitSp.Init(atlas,GreadDataManager.instance.GetGreadData(val).spName);
                unitSp.SetPivot(UIWidget.Pivot.Right);
                unitSp.transform.localPosition = UNIT_SP_DANI_POS;
                unitSp.transform.localScale = Vector3.one * RECORD_VALUE_SCALE;
                unitSp.SetColor(Constants.COLOR_CLEAR);
            break;
            case RecordUnitType.ROUND:
                unitSp = CommonNGUISprite.CreateObject(this.gameObject);
                unitSp.Init(atlas,"num_kagetu");
                unitSp.SetPivot(UIWidget.Pivot.Right);
                unitSp.transform.localPosition = UNIT_SP_POS;
                unitSp.transform.localScale = Vector3.one * RECORD_VALUE_SCALE;
                unitSp.SetColor(Constants.COLOR_CLEAR);

                numSp = CommonNGUINumberSprite.CreateObject(this.gameObject);
                // As in SetRecordVal, the value is a RoundType index and the displayed number is
                // its ROUND_MAX entry.
                numSp.Init(Constants.ROUND_MAX[(Constants.RoundType)val],UIWidget.Pivot.Right,atlas);
                numSp.transform.localPosition = NUM_SP_ROUND_POS;
                numSp.transform.localScale = Vector3.one * RECORD_VALUE_SCALE;
                numSp.SetColor(Constants.COLOR_CLEAR);
            break;
        }

        UIDragScrollView drag = this.gameObject.GetComponent<UIDragScrollView>();
        if(drag == null){drag = this.gameObject.AddComponent<UIDragScrollView>();}
        drag.scrollView = uiScrollView;

        BoxCollider col = this.gameObject.GetComponent<BoxCollider>();
        if(col == null)
        {
            col = this.gameObject.AddComponent<BoxCollider>();
            col.size = new Vector2(WIDTH,HEIGHT);
        }

        bgSp.width = WIDTH;
        bgSp.height = HEIGHT;
        // Only the alpha is cleared here, while InitCaption replaces the whole color. In both
        // cases Show fades the background back in.
        bgSp.alpha = 0f;

        SetDepth();
    }

    /// <summary>スタンプを成績で初期化</summary>
    public void InitStamp(UIScrollView uiScrollView, string titleStr , int val)
    {
        // Stamp rows always use the same unit sprite as NUM records, plus a stamp background and a
        // stamp image loaded from a separate atlas.
        type = Type.RECORD_STAMP;
        titleLabel = CommonNGUILabel.CreateObject(this.gameObject);
        titleLabel.SetParam(STAMP_TITLE_LABEL_PARAM);
        titleLabel.SetParam(CommonNGUILabel.ParamType.TEXT,titleStr);

        UIAtlas atlas = null;

        // The UI atlas serves the unit and number sprites. The variable is then reassigned to the
        // Stamp atlas for the two stamp sprites.
        atlas = HanafudaUtil.LoadResourceAtlas("UI");//Game/Atlas/UI.prefab
        unitSp = CommonNGUISprite.CreateObject(this.gameObject);
        unitSp.Init(atlas,"num_kai");
        unitSp.SetPivot(UIWidget.Pivot.Right);
        unitSp.transform.localPosition = UNIT_SP_POS;
        unitSp.transform.localScale = Vector3.one * RECORD_VALUE_SCALE;
        unitSp.SetColor(Constants.COLOR_CLEAR);

        numSp = CommonNGUINumberSprite.CreateObject(this.gameObject);
        numSp.Init(Util.CapValue(val,CAP_DEF),UIWidget.Pivot.Right,atlas);
        numSp.transform.localPosition = NUM_SP_POS;
        numSp.transform.localScale = Vector3.one * RECORD_VALUE_SCALE;
        numSp.SetColor(Constants.COLOR_CLEAR);

        atlas = HanafudaUtil.LoadResourceAtlas("Stamp");//Game/Atlas/Stamp.prefab
        stampBgSp = CommonNGUISprite.CreateObject(this.gameObject);
        stampBgSp.Init(atlas,"icon_audience_base");
        stampBgSp.transform.localPosition = STAMP_SP_POS;
        stampBgSp.transform.localScale = Vector3.one * STAMP_SCALE;
        // Both stamp sprites take the container's layer, so they sit on the same layer as the rest
        // of the row.
        stampBgSp.gameObject.layer = this.gameObject.layer;
        stampBgSp.SetColor(Constants.COLOR_CLEAR);

        stampSp = CommonNGUISprite.CreateObject(this.gameObject);
        // Starts with no image. SetStampValue assigns the real sprite once a stamp type is known.
        stampSp.Init(atlas,string.Empty);
        stampSp.transform.localPosition = STAMP_SP_POS;
        stampSp.transform.localScale = Vector3.one * STAMP_SCALE;
        stampSp.gameObject.layer = this.gameObject.layer;
        stampSp.SetColor(Constants.COLOR_CLEAR);

        UIDragScrollView drag = this.gameObject.GetComponent<UIDragScrollView>();
        if(drag == null){drag = this.gameObject.AddComponent<UIDragScrollView>();}
        drag.scrollView = uiScrollView;

        BoxCollider col = this.gameObject.GetComponent<BoxCollider>();
        if(col == null)
        {
            col = this.gameObject.AddComponent<BoxCollider>();
            col.size = new Vector2(WIDTH,HEIGHT);
        }

        // A second collider, 70 x 70 and on the stamp child itself, catches taps for OnStampClick
        // apart from the row's own collider.
        col = stampSp.gameObject.AddComponent<BoxCollider>();
        col.size = Vector3.one * 70f;
        UIEventListener.Get(stampSp.gameObject).onClick = this.OnStampClick;

        bgSp.width = WIDTH;
        bgSp.height = HEIGHT;
        bgSp.alpha = 0f;

        SetDepth();
    }

    /// <summary>
    /// Gives draw depths from back to front: background, title, caption, unit, number, stamp
    /// background, stamp. It returns the next free depth so rows can be stacked. For example,
    /// SetDepth(0) on a NUM record gives the background 0 and the title 1, then unitSp starts at 2
    /// and numSp continues from whatever unitSp returns.
    /// </summary>
    public int SetDepth(int depth = 0)
    {
        // Post-increment gives the background the incoming depth and the next widget one higher.
        bgSp.depth = depth++;
        if(titleLabel != null)
        {
            titleLabel.SetParam(CommonNGUILabel.ParamType.DEPTH,depth++);
        }
        if(captionSp != null)
        {
            // Each child's SetDepth returns the depth after it, which the next widget continues
            // from.
            depth = captionSp.SetDepth(depth);
        }
        if(unitSp != null)
        {
            depth = unitSp.SetDepth(depth);
        }
        if(numSp != null)
        {
            depth = numSp.SetDepth(depth);
        }
        if(stampBgSp != null)
        {
            depth = stampBgSp.SetDepth(depth);
        }

        if(stampSp != null)
        {
            depth = stampSp.SetDepth(depth);
        }
        return depth;
    }
    /// <summary>
    /// ヒットさせるかどうか
    /// </summary>
    /// <param name="enabled">If set to <c>true</c> enabled.</param>
    public void SetHitEnable(bool enabled)
    {
        // Toggles the collider on the background sprite's object, not the colliders the Init
        // methods add to the row or the stamp.
        bgSp.GetComponent<Collider>().enabled = enabled;
    }


    /// <summary>成績を設定</summary>
    public void SetValue(int val)
    {
        // Dispatches by row type. Stamp rows update only the number, capped at CAP_DEF, and
        // caption rows change nothing.
        switch(type)
        {
            case Type.RECORD:
                SetRecordVal(recordUnitType,val);
            break;
            case Type.RECORD_STAMP:
                numSp.SetNumber(Util.CapValue(val,CAP_DEF));
            break;
        }
    }

    /// <summary>スタンプと成績を設定</summary>
    public void SetStampValue(StampData.StampType stampType , int val)
    {
        // Activates the row first, so a row created inactive by CreateObject shows up once stamp
        // data is given.
        if(this.gameObject.activeSelf == false){
            this.gameObject.SetActive(true);
        }
        this.stampType = stampType;
        var stampData = StampDataManager.instance.GetStampData(stampType);
        // An unknown stamp type keeps the previous image, but the type is still stored for click
        // sound lookup.
        if(null != stampData)
        {
            stampSp.SetImage(stampData.spName);
        }
        // Needs InitStamp to have run, because numSp and stampSp are only created there.
        numSp.SetNumber(Util.CapValue(val,CAP_DEF));
    }
    /// <summary>表示</summary>
    public IEnumerator Show(float time)
    {
        // Every widget is forced transparent first, so the fade always starts from 0 even if the
        // row was already visible.
        var bgSp = this.bgSp;
        bgSp.alpha = 0f;

        if(titleLabel != null)
        {
            titleLabel.SetAlpha(0f);
        }
        if(numSp != null)
        {
            numSp.SetColor(Constants.COLOR_CLEAR);
        }
        if(unitSp != null)
        {
            unitSp.SetColor(Constants.COLOR_CLEAR);
        }
        if(captionSp != null)
        {
            captionSp.SetColor(Constants.COLOR_CLEAR);
        }
        if(stampSp != null)
        {
            stampSp.SetColor(Constants.COLOR_CLEAR);
        }
        if(stampBgSp != null)
        {
            stampBgSp.SetColor(Constants.COLOR_CLEAR);
        }

        // The background fades through MyTween, while the other widgets use their own Fade methods
        // over the same duration.
        MyTween tween = MyTween.Add(bgSp.gameObject, time, 0f);
        tween.FadeUIWidget(1f);

        if(titleLabel != null)
        {
            titleLabel.Fade(1f,time);
        }
        if(numSp != null)
        {
            numSp.Fade(1f,time);
        }
        if(unitSp != null)
        {
            unitSp.Fade(1f,time);
        }
        if(captionSp != null)
        {
            captionSp.Fade(1f,time);
        }
        if(stampSp != null)
        {
            stampSp.Fade(1f,time);
        }
        if(stampBgSp != null)
        {
            stampBgSp.Fade(1f,time);
        }
        // Waits 0.1 s past the fade time so callers that yield on Show resume only after the fades
        // are done.
        yield return new WaitForSeconds(time+ 0.1f);
    }
    /// <summary>非表示</summary>
    public IEnumerator Hide(float time)
    {
        // Unlike Show, Hide does not reset alphas first, so each widget fades from its current
        // alpha down to 0.
        MyTween tween = MyTween.Add(bgSp.gameObject, time, 0f);
        tween.FadeUIWidget(0f);

        if(titleLabel != null)
        {
            titleLabel.Fade(0f,time);
        }
        if(numSp != null)
        {
            numSp.Fade(0f,time);
        }
        if(unitSp != null)
        {
            unitSp.Fade(0f,time);
        }
        if(captionSp != null)
        {
            captionSp.Fade(0f,time);
        }
        if(stampSp != null)
        {
            stampSp.Fade(0f,time);
        }
        if(stampBgSp != null)
        {
            stampBgSp.Fade(0f,time);
        }
        // Same 0.1 s margin as Show.
        yield return new WaitForSeconds(time+ 0.1f);
    }
    /// <summary>オブジェクトを作成</summary>
    public static GameUserRecordContainer CreateObject(GameObject parentObj , bool active = true)
    {
        string prefabPath = "Prefabs/Game/GameUserRecordContainer";
        // Spawned at the world origin with the parent's local rotation. The prefab's resulting
        // local transform is saved before reparenting.
        var obj = (GameObject)Instantiate(Resources.Load(prefabPath),Vector3.zero,parentObj.transform.localRotation);
        Vector3 pos = obj.transform.localPosition;
        Quaternion rotate = obj.transform.localRotation;
        Vector3 scale = obj.transform.localScale;

        // Setting transform.parent keeps the world pose and recomputes the local values, so the
        // saved local position, rotation and scale are written back afterward.
        obj.transform.parent = parentObj.transform;
        obj.transform.localPosition = pos;
        obj.transform.localRotation = rotate;
        obj.transform.localScale = scale;

        // With active false, the row stays hidden until SetStampValue or other code activates it.
        obj.SetActive(active);
        // Returns null if the prefab has no GameUserRecordContainer component.
        return obj.GetComponent<GameUserRecordContainer>();
    }

}
