/*
 * Builds a modal picker that shows one image from a list at a time, with arrows, swipe dragging, a
 * row of page pointers, a message label, an optional caption and effect overlay, and decide/back
 * buttons. CreateObject instantiates it, Init builds the arrows, buttons and label and collapses
 * the panel, SetSelectList loads the entries and callbacks, and SetEffect may then set an overlay
 * atlas. Show and Hide run the coroutines that fade and expand or collapse the panel, with input
 * switched off while they play. The shared selectIndex is moved by the arrows and by drag release,
 * and read back through GetIndex.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CommonNGUISelectDialog : MonoBehaviour
{
    /// <summary>
    /// One entry in the list: the sprite name looked up in the atlas given to SetSelectList, the
    /// message text shown under it, and an effect sprite name that replaces the default from
    /// SetEffect when not empty.
    /// </summary>
    public class SelectData
    {
        public string spName = string.Empty;
        public string msg = string.Empty;
        public string effectSpName = string.Empty;

        public SelectData (string spName, string msg = "", string effectSpName = "")
        {
            this.spName = spName;
            this.msg = msg;
            this.effectSpName = effectSpName;
        }
    };

    /// <summary>
    /// Alpha the dimming sprite reaches when the dialog is open.
    /// </summary>
    const float FADE_MAX_ALPHA = 0.75f;

    /// <summary>
    /// Open and collapsed positions: when closed, the top and bottom bars both sit at y = -20 and
    /// the background shrinks to 40 high, so the panel reads as one thin strip that OpenCoroutine
    /// stretches to 500.
    /// </summary>
    const int TOP_OPEN_POS_Y = 206;
    const int TOP_CLOSE_POS_Y = -20;
    const int BOT_OPEN_POS_Y = -244;
    const int BOT_CLOSE_POS_Y = -20;

    const int BG_OPEN_HEIGHT = 500;
    const int BG_CLOSE_HEIGHT = 40;

    /// <summary>
    /// Horizontal distance the selected image slides out to when paging; POINTER_OFFSET_POS is the
    /// gap between adjacent page pointers.
    /// </summary>
    const float SELECT_SP_OUT_X = 500.0f;
    const float POINTER_OFFSET_POS = 40.0f;

    const float BUTTON_SCALE = 0.8f;

    /// <summary>
    /// Local positions of the two arrows, either side of the selected image at SELECT_SP_POS.
    /// </summary>
    static readonly Dictionary<CommonNGUIArrowObject.ArrowType, Vector3> ARROW_POS =
        new Dictionary<CommonNGUIArrowObject.ArrowType, Vector3>
    {
        {CommonNGUIArrowObject.ArrowType.LEFT,  new Vector3(-240.0f, 20.0f, 0.0f)},
        {CommonNGUIArrowObject.ArrowType.RIGHT, new Vector3( 240.0f, 20.0f, 0.0f)}
    };

    static readonly Vector3 POINTER_BASE_POS = new Vector3(0.0f, 220.0f, 0.0f);
    static readonly Vector3 BUTTON_LEFT_POS = new Vector3(-246.0f, -282.0f, 0.0f);
    static readonly Vector3 BUTTON_RIGHT_POS = new Vector3(246.0f, -282.0f, 0.0f);
    static readonly Vector3 SELECT_SP_POS = new Vector3(0.0f, 20.0f, 0.0f);

    /// <summary>
    /// Settings applied once in Init to the message label, which sits below the image.
    /// </summary>
    static readonly Dictionary<CommonNGUILabel.ParamType, object> MSG_LABEL_PARAM =
         new Dictionary<CommonNGUILabel.ParamType, object>
         {
             { CommonNGUILabel.ParamType.PIVOT,                  UIWidget.Pivot.Center },
             { CommonNGUILabel.ParamType.POS,                    new Vector3(0.0f, -200.0f, 0.0f)},
             { CommonNGUILabel.ParamType.COLOR,                  Color.black},
             { CommonNGUILabel.ParamType.EFFECT_OUT_LINE_COLOR,  Color.white},
             { CommonNGUILabel.ParamType.SIZE,                   32},
             { CommonNGUILabel.ParamType.WIDTH,                  600},
             { CommonNGUILabel.ParamType.HEIGHT,                 70},
         };

    [SerializeField]
    UISprite fadeSp = null;
    [SerializeField]
    UI2DSprite bgSp = null;
    [SerializeField]
    UISprite selectSp = null;
    [SerializeField]
    UISprite effectSp = null;
    [SerializeField]
    UISprite botSp = null;
    [SerializeField]
    UISprite topSp = null;
    [SerializeField]
    UISprite captionSp = null;


    /// <summary>
    /// Index into selectDataList of the entry on screen; kept between SetSelectList calls unless a
    /// startIndex is given.
    /// </summary>
    int selectIndex = 0;
    /// <summary>
    /// Depth last passed to SetDepth, reused by SetSelectList when it rebuilds the pointers.
    /// </summary>
    int baseDepth = 0;

    /// <summary>
    /// Effect sprite used when an entry has no effectSpName; set by SetEffect.
    /// </summary>
    string defaultEffectSpName = string.Empty;

    /// <summary>
    /// Stored so tapping the image runs the same callback as the decide button.
    /// </summary>
    System.Action onSelect = null;
    
    CommonNGUIButton selectButton = null;
    CommonNGUIButton cancelButton = null;
    CommonNGUILabel msgLabel = null;

    /// <summary>
    /// One arrow per ArrowType value, filled by Init.
    /// </summary>
    Dictionary<CommonNGUIArrowObject.ArrowType, CommonNGUIArrowObject> dicArrow = new Dictionary<CommonNGUIArrowObject.ArrowType, CommonNGUIArrowObject>();
    /// <summary>
    /// One pointer per entry, rebuilt by each SetSelectList call; the one at selectIndex is lit.
    /// </summary>
    List<NGUIPointerObject> pointers = new List<NGUIPointerObject>();
    List<SelectData> selectDataList = new List<SelectData>();


    /// <summary>
    /// Turns off the current pointer, steps selectIndex with wrap-around and slides the image. LEFT
    /// adds Count - 1 instead of subtracting 1 so the result never goes negative: with 3 entries,
    /// index 0 becomes (0 + 2) % 3 = 2. RIGHT with 3 entries takes 2 to 0. The new pointer is lit
    /// by MoveSelectSp once the image is off screen.
    /// </summary>
    void OnClickArrow(CommonNGUIArrowObject.ArrowType arrowType)
    {
        //消す
        pointers[selectIndex].SetActive(false, true);

        if (arrowType == CommonNGUIArrowObject.ArrowType.LEFT)
        {
            selectIndex = (selectIndex + (selectDataList.Count - 1)) % selectDataList.Count;
            // LEFT pushes the old image out to the right (direction 1) so the previous entry
            // arrives from the left.
            StartCoroutine(MoveSelectSp(1));
        }
        else
        {
            selectIndex = (selectIndex + 1) % selectDataList.Count;
            StartCoroutine(MoveSelectSp(-1));
        }
    }

    /// <summary>
    /// Slides the image out to x = 500 * direction while fading it and the label, then jumps it to
    /// the opposite side, swaps in the entry at selectIndex and slides it back to x = 0 while
    /// fading in. Input stays off for the two 0.15 s steps so a second click cannot start an
    /// overlapping slide.
    /// </summary>
    IEnumerator MoveSelectSp(int direction)
    {
        SetHitEnable(false);

        float tweenTime = 0.15f;

        // Starting from the current position keeps y and lets a slide continue from wherever a
        // drag left the image.
        Vector3 pos = selectSp.transform.localPosition;
        pos.x = SELECT_SP_OUT_X * direction;

        MyTween tween = MyTween.Add(selectSp.gameObject, tweenTime, 0, MyTween.Loop.ONCE);
        tween.Move(pos);
        tween.FadeUIWidget(0);
        msgLabel.Fade(0, tweenTime);
        yield return new WaitForSeconds(tweenTime);

        pos.x = SELECT_SP_OUT_X * direction * -1;
        // The swap happens while the image is off screen and transparent, so the new sprite never
        // appears at the old place.
        selectSp.transform.localPosition = pos;

        SetSelectSp();
        pointers[selectIndex].SetActive(true, true);

        pos.x = 0;

        tween = MyTween.Add(selectSp.gameObject, tweenTime, 0, MyTween.Loop.ONCE);
        tween.Move(pos);
        tween.FadeUIWidget(1);
        msgLabel.Fade(1, tweenTime);
        yield return new WaitForSeconds(tweenTime);

        SetHitEnable(true);
    }

    /// <summary>
    /// Falls back to the default effect when the entry gives none, and stretches the overlay to the
    /// selected image's current size, so it must run after the image's MakePixelPerfect.
    /// </summary>
    void SetEffectSp(string spName = "")
    {
        if (string.IsNullOrEmpty(spName))
            spName = defaultEffectSpName;

        effectSp.spriteName = spName;
        effectSp.width = selectSp.width;
        effectSp.height = selectSp.height;
    }

    /// <summary>
    /// Eases the image back to x = 0 after a drag released too close to center to change page.
    /// </summary>
    IEnumerator MoveResetSelectSp()
    {
        SetHitEnable(false);

        float tweenTime = 0.15f;

        Vector3 pos = selectSp.transform.localPosition;
        pos.x = 0;

        MyTween tween = MyTween.Add(selectSp.gameObject, tweenTime, 0, MyTween.Loop.ONCE);
        tween.Move(pos);
        yield return new WaitForSeconds(tweenTime);

        SetHitEnable(true);
    }

    /// <summary>
    /// Shows the entry at selectIndex: sprite at its native size, message text and effect overlay,
    /// in that order because SetEffectSp copies the size set here.
    /// </summary>
    void SetSelectSp()
    {
        selectSp.spriteName = selectDataList[selectIndex].spName;
        selectSp.MakePixelPerfect();

        msgLabel.SetParam(CommonNGUILabel.ParamType.TEXT, selectDataList[selectIndex].msg);

        SetEffectSp(selectDataList[selectIndex].effectSpName);
    }

    /// <summary>
    /// Sets the starting alpha at once, then tweens to finishAlpha, so a fade always starts from
    /// the given value regardless of the current one.
    /// </summary>
    void Fade(UIWidget widget, float startAlpha, float finishAlpha, float fadeTime)
    {
        widget.alpha = startAlpha;
        MyTween tween = MyTween.Add(widget.gameObject, fadeTime, 0, MyTween.Loop.ONCE);
        tween.FadeUIWidget(finishAlpha);
    }

    /// <summary>
    /// Must run before SetSelectList, SetDepth or Show, since they use the arrows, buttons and
    /// label created here. Ends collapsed and with depths laid out from 0.
    /// </summary>
    public void Init()
    {
        // One arrow per enum value; each click handler receives its own type and routes to
        // OnClickArrow.
        foreach(var arrowType in System.Enum.GetValues(typeof(CommonNGUIArrowObject.ArrowType)))
        {
            CommonNGUIArrowObject arrow =  CommonNGUIArrowObject.CreateObject(gameObject, false);
            arrow.Init(
                (CommonNGUIArrowObject.ArrowType)arrowType,
                (CommonNGUIArrowObject.ArrowType tmpArrowType) =>
                {
                    OnClickArrow(tmpArrowType);
                },
                true);
            arrow.SetSeType(SoundManager.SeType.SCROLL);
            arrow.transform.localPosition = ARROW_POS[(CommonNGUIArrowObject.ArrowType)arrowType];
                
            dicArrow.Add((CommonNGUIArrowObject.ArrowType)arrowType, arrow);
        }

        selectSp.transform.localPosition = SELECT_SP_POS;


        selectButton = CommonNGUIButton.CreateObject(gameObject, true);
        selectButton.SetLabel(CommonNGUIButton.ImageIndex.KETTEI);
        selectButton.SetSeType(SoundManager.SeType.SELECT);
        selectButton.transform.localPosition = BUTTON_RIGHT_POS;
        selectButton.transform.localScale = Vector3.one * BUTTON_SCALE;

        cancelButton = CommonNGUIButton.CreateObject(gameObject, true);
        cancelButton.SetLabel(CommonNGUIButton.ImageIndex.MODORU);
        cancelButton.SetSeType(SoundManager.SeType.CANCEL);
        cancelButton.transform.localPosition = BUTTON_LEFT_POS;
        cancelButton.transform.localScale = Vector3.one * BUTTON_SCALE;

        msgLabel = CommonNGUILabel.CreateObject(gameObject, true);
        msgLabel.SetParam(MSG_LABEL_PARAM);

        // Tapping the image confirms, dragging moves it, and releasing decides whether to page.
        UIEventListener listener = UIEventListener.Get(selectSp.gameObject);
        listener.onClick = OnClickSelectSp;
        listener.onPress = OnPressSelectSp;
        listener.onDrag = OnDragSelectSp;

        Close();
        SetDepth();
    }

    /// <summary>
    /// Gives each widget the next depth in drawing order, from the dimming sprite at the back to
    /// the effect overlay in front; pointers, arrows and buttons report the next free depth after
    /// their own widgets. Returns the first depth not used, so a caller can stack more widgets
    /// above. For example, called with 10, the dimming sprite gets 10, background 11, image 12,
    /// bottom bar 13, top bar 14 and caption 15.
    /// </summary>
    public int SetDepth(int depth = 0)
    {
        baseDepth = depth;

        fadeSp.depth = depth++;
        bgSp.depth = depth++;
        selectSp.depth = depth++;
        
        botSp.depth = depth++;
        topSp.depth = depth++;

        captionSp.depth = depth++;

        foreach (var pointer in pointers)
            depth = pointer.SetDepth(depth);

        foreach (var arrow in dicArrow.Values)
            depth = arrow.SetDepth(depth);

        msgLabel.SetParam(CommonNGUILabel.ParamType.DEPTH, depth++);

        depth = selectButton.SetDepth(depth);
        depth = cancelButton.SetDepth(depth);

        effectSp.depth = depth++;

        return depth;
    }

    /// <summary>
    /// Switches all tap targets at once: the image collider, both arrows and both buttons. The
    /// coroutines turn it off while tweens run.
    /// </summary>
    public void SetHitEnable(bool enabled)
    {
        selectSp.GetComponent<Collider>().enabled = enabled;

        foreach(var arrow in dicArrow.Values)
            arrow.SetClickHitEnable(enabled);

        selectButton.SetClickActionEnable(enabled);
        cancelButton.SetClickActionEnable(enabled);
    }

    /// <summary>
    /// Convenience overload wrapping each sprite name in a SelectData with no message or effect.
    /// </summary>
    public void SetSelectList(UIAtlas selectAtlas, List<string> selectNameList, string captionSpName, System.Action onSelect, System.Action onCancel, int startIndex = -1)
    {
        List<SelectData> tmpList = new List<SelectData>();
        foreach (string selectName in selectNameList)
        {
            tmpList.Add(new SelectData(selectName));
        }
        SetSelectList(selectAtlas, tmpList, captionSpName, onSelect, onCancel, startIndex);
    }

    /// <summary>
    /// Replaces the entries, shows the current one, sets or clears the caption, rebuilds the
    /// pointers and wires the callbacks. A startIndex of -1 keeps the previous selectIndex; an
    /// index past the end of a non-empty list resets to 0. The list is held by reference, not
    /// copied.
    /// </summary>
    public void SetSelectList(UIAtlas selectAtlas, List<SelectData> selectDataList, string captionSpName, System.Action onSelect, System.Action onCancel, int startIndex = -1) 
    {
        this.selectDataList = selectDataList;

        selectSp.atlas = selectAtlas;
            
        if (startIndex > -1)
            this.selectIndex = startIndex;
        
        if (selectDataList.Count > 0 && this.selectIndex >= selectDataList.Count)
            this.selectIndex = 0;

        SetSelectSp();
        
        // An empty caption name clears both atlas and sprite so nothing is drawn.
        if (string.IsNullOrEmpty(captionSpName))
        {
            captionSp.atlas = null;
            captionSp.spriteName = string.Empty;
        }
        else
        {
            captionSp.atlas = selectAtlas;
            captionSp.spriteName = captionSpName;
            captionSp.MakePixelPerfect();
        }

        // Old pointers are destroyed before new ones are made, so their count matches the new
        // list.
        foreach (NGUIPointerObject destroyPointer in this.pointers)
            DestroyObject(destroyPointer.gameObject);
        this.pointers.Clear();

        Vector3 pointerPos = POINTER_BASE_POS;
        // Centres the row: with 3 entries the first x is -40 * 2 / 2 = -40, giving -40, 0, 40;
        // with 4 it is -60, giving -60, -20, 20, 60.
        pointerPos.x = -POINTER_OFFSET_POS * (selectDataList.Count - 1) / 2;

        for (int i = 0; i < selectDataList.Count; i++)
        {
            NGUIPointerObject pointer = NGUIPointerObject.CreateObject(gameObject);
            pointer.Init(i);
            pointer.transform.localPosition = pointerPos;
            pointers.Add(pointer);

            pointerPos.x += POINTER_OFFSET_POS;
        }
            
        pointers[this.selectIndex].SetActive(true);

        if (selectButton != null)
        {
            selectButton.SetClickAction(onSelect);
            this.onSelect = onSelect;
        }

        if (cancelButton != null)
            cancelButton.SetClickAction(onCancel);

        // New pointers have no depth yet, so the whole stack is laid out again from the saved
        // base.
        SetDepth(baseDepth);
    }

    /// <summary>
    /// Loads the overlay atlas by name and stores spName as the default; it reads the entry at
    /// selectIndex, so it comes after SetSelectList.
    /// </summary>
    public void SetEffect(string effectAtlasName, string spName)
    {
        defaultEffectSpName = spName;

        UIAtlas effectAtlas = HanafudaUtil.LoadResourceAtlas(effectAtlasName);

        effectSp.atlas = effectAtlas;

        SetEffectSp(selectDataList[selectIndex].effectSpName);
    }

    /// <summary>
    /// Coroutine: activates the object, snaps to the collapsed state, fades in the dimmer (unless
    /// fadeFlg is false), background and bars over 0.2 s, waits a further 0.1 s, then runs
    /// OpenCoroutine and only then re-enables input.
    /// </summary>
    public IEnumerator Show(bool fadeFlg = true)
    {
        if (!gameObject.activeSelf) 
            gameObject.SetActive(true);

        SetHitEnable(false);

        Close();

        float tweenTime = 0.2f;

        if (fadeFlg)
        {
            Fade(fadeSp, 0, FADE_MAX_ALPHA, tweenTime);
        }

        Fade(bgSp, 0, 1, tweenTime);
        Fade(botSp, 0, 1, tweenTime);
        Fade(topSp, 0, 1, tweenTime);
        yield return new WaitForSeconds(tweenTime + 0.1f);

        yield return StartCoroutine(OpenCoroutine(0.2f, 0.3f));

        SetHitEnable(true);
    }

    /// <summary>
    /// Coroutine: fades every part from its current alpha to 0 over 0.3 s, then deactivates the
    /// object; returns at once if it is already inactive. Input is not turned back on here; Show
    /// does that.
    /// </summary>
    public IEnumerator Hide()
    {
        if (!gameObject.activeSelf) 
            yield break;

        SetHitEnable(false);

        float tweenTime = 0.3f;

        // Starting from current alphas lets Hide run from a partly opened state without a jump.
        Fade(fadeSp, fadeSp.alpha, 0, tweenTime);

        Fade(bgSp, bgSp.alpha, 0, tweenTime);
        Fade(botSp, botSp.alpha, 0, tweenTime);
        Fade(topSp, topSp.alpha, 0, tweenTime);

        Fade(captionSp, captionSp.alpha, 0, tweenTime);
        Fade(selectSp, selectSp.alpha, 0, tweenTime);

        msgLabel.Fade(0, 0.15f);

        foreach (var pointer in pointers)
            StartCoroutine(pointer.Hide(tweenTime));

        foreach (var arrow in dicArrow.Values)
            StartCoroutine(arrow.HideCoroutine(tweenTime));

        selectButton.Fade(0, tweenTime);
        cancelButton.Fade(0, tweenTime);

        yield return new WaitForSeconds(tweenTime);

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Puts every part into the open state at once, without tweens.
    /// </summary>
    public void Open(float tweenTime = 0.1f, float otherTweenTime = 0.1f)
    {
        fadeSp.alpha = FADE_MAX_ALPHA;

        bgSp.height = BG_OPEN_HEIGHT;

        topSp.transform.localPosition = Vector3.up * TOP_OPEN_POS_Y;
        botSp.transform.localPosition = Vector3.up * BOT_OPEN_POS_Y;

        selectButton.SetAlpha(1);
        cancelButton.SetAlpha(1);

        captionSp.alpha = 1;
        selectSp.alpha = 1;

        foreach(var pointer in pointers)
            pointer.gameObject.SetActive(true);

        foreach(var arrow in dicArrow.Values)
            arrow.gameObject.SetActive(true);

        msgLabel.SetAlpha(1);
    }

    /// <summary>
    /// Grows the background and spreads the bars first, then fades in buttons, caption, image,
    /// pointers, arrows and label; returns after both phases.
    /// </summary>
    public IEnumerator OpenCoroutine(float tweenTime = 0.1f, float otherTweenTime = 0.1f)
    {
        MyTween tween = MyTween.Add(bgSp.gameObject, tweenTime);
        tween.Tween(bgSp, "height", BG_OPEN_HEIGHT, MyTween.EaseExpoOut);
            
        tween = MyTween.Add(topSp.gameObject, tweenTime);
        tween.Move(Vector3.up * TOP_OPEN_POS_Y);

        tween = MyTween.Add(botSp.gameObject, tweenTime);
        tween.Move(Vector3.up * BOT_OPEN_POS_Y);

        yield return new WaitForSeconds(tweenTime);

        selectButton.Fade(1, otherTweenTime);
        cancelButton.Fade(1, otherTweenTime);

        Fade(captionSp, 0 , 1, otherTweenTime);
        Fade(selectSp, 0 , 1, otherTweenTime);

        foreach(var pointer in pointers)
            StartCoroutine(pointer.Show(otherTweenTime));

        foreach(var arrow in dicArrow.Values)
            StartCoroutine(arrow.ShowCoroutine(otherTweenTime));

        msgLabel.Fade(1, otherTweenTime);

        yield return new WaitForSeconds(otherTweenTime);
    }

    /// <summary>
    /// Puts every part into the collapsed, invisible state at once: contents hidden, dimmer
    /// transparent, bars at -20, background 40 high.
    /// </summary>
    public void Close()
    {
        selectButton.SetAlpha(0);
        cancelButton.SetAlpha(0);

        captionSp.alpha = 0;
        selectSp.alpha = 0;

        foreach(var pointer in pointers)
            pointer.gameObject.SetActive(false);

        foreach(var arrow in dicArrow.Values)
            arrow.gameObject.SetActive(false);

        msgLabel.SetAlpha(0);

        fadeSp.alpha = 0;

        bgSp.height = BG_CLOSE_HEIGHT;

        topSp.transform.localPosition = Vector3.up * TOP_CLOSE_POS_Y;
        botSp.transform.localPosition = Vector3.up * BOT_CLOSE_POS_Y;
    }

    /// <summary>
    /// Reverse of OpenCoroutine: contents fade out first, then the panel shrinks.
    /// </summary>
    public IEnumerator CloseCoroutine(float tweenTime = 0.1f, float otherTweenTime = 0.1f)
    {
        selectButton.Fade(0, otherTweenTime);
        cancelButton.Fade(0, otherTweenTime);

        Fade(captionSp, captionSp.alpha, 0, otherTweenTime);
        Fade(selectSp, selectSp.alpha, 0, otherTweenTime);

        foreach(var pointer in pointers)
            StartCoroutine(pointer.Hide(otherTweenTime));

        foreach(var arrow in dicArrow.Values)
            StartCoroutine(arrow.HideCoroutine(otherTweenTime));

        msgLabel.Fade(0, otherTweenTime);

        yield return new WaitForSeconds(otherTweenTime);

        MyTween tween = MyTween.Add(bgSp.gameObject, tweenTime);
        tween.Tween(bgSp, "height", BG_CLOSE_HEIGHT, MyTween.EaseExpoOut);
            
        tween = MyTween.Add(topSp.gameObject, tweenTime);
        tween.Move(Vector3.up * TOP_CLOSE_POS_Y);

        tween = MyTween.Add(botSp.gameObject, tweenTime);
        tween.Move(Vector3.up * BOT_CLOSE_POS_Y);

        yield return new WaitForSeconds(tweenTime);
    }

    public CommonNGUIButton GetSelectButton()
    {
        return selectButton;
    }

    public CommonNGUIButton GetCancelButton()
    {
        return cancelButton;
    }

    /// <summary>
    /// Index of the entry currently shown, valid once SetSelectList has run.
    /// </summary>
    public int GetIndex()
    {
        return selectIndex;
    }

    /// <summary>
    /// Only acts, and only plays the select sound, when a select callback was registered.
    /// </summary>
    public void OnClickSelectSp(GameObject go)
    {
        if (onSelect != null)
        {
            SoundManager.instance.PlaySe (SoundManager.SeType.SELECT);
            onSelect();
        }
    }

    /// <summary>
    /// On release, a drag of more than 100 units to the right pages to the previous entry (LEFT)
    /// and more than 100 to the left pages to the next; anything closer slides back. For example,
    /// released at x = 130 with 3 entries moves index 2 to (2 + 2) % 3 = 1.
    /// </summary>
    public void OnPressSelectSp(GameObject go, bool pressFlg)
    {
        if (!pressFlg)
        {
            Vector3 pos = selectSp.transform.localPosition;
            if (pos.x > 100.0f)
            {
                SoundManager.instance.PlaySe (SoundManager.SeType.SCROLL);
                OnClickArrow(CommonNGUIArrowObject.ArrowType.LEFT);
            }
            else if (pos.x < -100.0f)
            {
                SoundManager.instance.PlaySe (SoundManager.SeType.SCROLL);
                OnClickArrow(CommonNGUIArrowObject.ArrowType.RIGHT);
            }
            else
                StartCoroutine(MoveResetSelectSp());
        }
    }

    /// <summary>
    /// Follows the finger horizontally only; y is untouched.
    /// </summary>
    public void OnDragSelectSp(GameObject go, Vector2 delta)
    {
        Vector3 pos = selectSp.transform.localPosition;
        pos.x += delta.x; 
        selectSp.transform.localPosition = pos;
    }

    /// <summary>
    /// Loads the prefab, parents it and sets its active state. Unity keeps the world transform when
    /// the parent changes, so the prefab's local position, rotation and scale are saved and
    /// restored to stay relative to the new parent.
    /// </summary>
    public static CommonNGUISelectDialog CreateObject(GameObject parentObj, bool activeFlg = false)
    {   
        string resourcePath = "Prefabs/Common/CommonNGUISelectDialog";
        GameObject commonDialogObject = (GameObject)Instantiate(Resources.Load(resourcePath), Vector3.zero, parentObj.transform.localRotation);

        Vector3 pos = commonDialogObject.transform.localPosition;
        Quaternion rot = commonDialogObject.transform.localRotation;
        Vector3 scale = commonDialogObject.transform.localScale;

        commonDialogObject.transform.parent = parentObj.transform;

        commonDialogObject.transform.localPosition = pos;
        commonDialogObject.transform.localRotation = rot;
        commonDialogObject.transform.localScale = scale;

        commonDialogObject.SetActive(activeFlg);

        return commonDialogObject.GetComponent<CommonNGUISelectDialog>();
    }

}
