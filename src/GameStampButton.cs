/*
 * Drives one stamp button: its icon, its background, its click collider and a tint that shows
 * whether it can be pressed. Init stores the click callback and sets the icon from
 * StampDataManager. For ON_OFF stamps it also adds an "off" overlay sprite and a UIButtonColor.
 * For other stamp types the collider and colour follow both onFlg and hitEnable. A click reports
 * the current stampType to the stored callback.
 */
using UnityEngine;
using System;

public class GameStampButton : MonoBehaviour {
    [SerializeField]
    UISprite iconSp;
    [SerializeField]
    UISprite bgSp;

    Action<StampData.StampType> onClick;
    CommonNGUISprite offSp;

    bool hitEnable = true;
    bool onFlg = true;

    public StampData.StampType stampType { get; private set; }

    /// <summary>
    /// Sends the stampType current at click time, so calling SetStampType after Init changes what
    /// the callback receives.
    /// </summary>
    void OnClickAction(GameObject go) {
        if (onClick != null) {
            onClick(stampType);
        }
    }

    void SetHitEnableOnFlg() {
        // The button is usable only when it is both on and hit-enabled; otherwise the collider is
        // off and every sprite is tinted gray.
        var flg = onFlg && hitEnable;
        var collider = gameObject.GetComponent<BoxCollider>();
        collider.enabled = flg;
        SetColor(flg? Color.white:Color.gray);
    }

    public void Init(StampData.StampType stampType, Action<StampData.StampType> onClick) {
        this.onClick = onClick;
        SetStampType(stampType);

        // The overlay exists only for ON_OFF stamps, and Init must run before SetOnOff for them
        // because SetOnOff uses offSp.
        if (stampType == StampData.StampType.ON_OFF) {
            offSp = CommonNGUISprite.CreateObject(gameObject, true);
            offSp.Init("Stamp", "off");
            offSp.transform.localPosition = Vector3.down * 32;

            SetOnOff(onFlg);
            var btn = gameObject.AddComponent<UIButtonColor>();
            btn.tweenTarget = iconSp.gameObject;
        }

        UIEventListener.Get(gameObject).onClick = OnClickAction;
    }

    /// <summary>
    /// Gives each sprite its own depth and returns the next free one. Starting at 5, bg gets 5 and
    /// icon gets 6; without an overlay it returns 7, otherwise offSp continues from 7.
    /// </summary>
    public int SetDepth(int depth = 0) {
        bgSp.depth = depth++;
        iconSp.depth = depth++;
        if (offSp != null) {
            depth = offSp.SetDepth(depth);
        }

        return depth;
    }

    public void SetColor(Color color) {
        iconSp.color = color;
        bgSp.color = color;
        if (offSp != null) {
            offSp.SetColor(color);
        }
    }

    public void SetOnOff(bool onFlg) {
        this.onFlg = onFlg;
        // ON_OFF stamps show the on/off state only through the overlay, which is active while
        // onFlg is true; their collider and colour are left alone.
        if (stampType == StampData.StampType.ON_OFF) {
            offSp.gameObject.SetActive(onFlg);
        } else {
            SetHitEnableOnFlg();
        }
    }

    public void SetHitScale(int width = 128, int height = 128) {
        var collider = gameObject.GetComponent<BoxCollider>();
        collider.size = new Vector2(width, height);
    }

    public void SetHitEnable(bool enabled) {
        // ON_OFF stamps take the flag as given, while other stamps stay disabled while off. The
        // colour is not updated here, unlike in SetHitEnableOnFlg.
        if (stampType == StampData.StampType.ON_OFF) {
            hitEnable = enabled;
            var collider = gameObject.GetComponent<BoxCollider>();
            collider.enabled = enabled;
        } else {
            this.hitEnable = enabled;
            var collider = gameObject.GetComponent<BoxCollider>();
            collider.enabled = onFlg? enabled : false;
        }
    }

    public void SetStampType(StampData.StampType stampType) {
        this.stampType = stampType;

        var stampData = StampDataManager.instance.GetStampData(stampType);
        if (stampData != null) {
            iconSp.spriteName = stampData.spName;
        } else {
            // An unknown stamp type falls back to string.Empty rather than keeping the old icon.
            iconSp.spriteName = string.Empty;
        }
    }

    public static GameStampButton CreateObject(GameObject parentObj) {
        var path = "Prefabs/Game/GameStampButton";
        var obj = (GameObject)Instantiate(Resources.Load(path), Vector3.zero, parentObj.transform.localRotation);

        var sLocalPosition = obj.transform.localPosition;
        var sLocalRotation = obj.transform.localRotation;
        var sScale = obj.transform.localScale;

        obj.transform.parent = parentObj.transform;

        obj.transform.localPosition = sLocalPosition;
        obj.transform.localRotation = sLocalRotation;
        obj.transform.localScale = sScale;

        return obj.GetComponent<GameStampButton>();
    }
}
