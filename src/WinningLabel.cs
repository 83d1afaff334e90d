/*
 * Shows one scoring-hand label for a player: a background sprite sized to the text and a caption
 * giving the hand name. SetData shows a reached or valid hand, SetCountData a progress count, and
 * SetPos places the label in one of four slots per player, stacked by index. labelType and
 * prevLabelType form a small state machine, so SetHide and SetShow can restore the type that was
 * shown before hiding.
 */
using System.Collections.Generic;
using UnityEngine;

public class WinningLabel : MonoBehaviour
{
    public enum LabelType
    {
        NONE,
        COUNT,
        REACH,
        VALID,
        NG,
        HIDE,
    }

    private const string                            LABEL_SPRITE_FX = "yakuicon_";
    /// <summary>
    /// Has no entries for NG or HIDE; only SetData and SetCountData look it up, and they set just
    /// COUNT, REACH or VALID.
    /// </summary>
    private static readonly Dictionary<LabelType, string> dicSpriteName = new Dictionary<LabelType, string>
    {
        { LabelType.NONE,   string.Empty },
        { LabelType.COUNT,  LABEL_SPRITE_FX+"0" },
        { LabelType.REACH,  LABEL_SPRITE_FX+"1" },
        { LabelType.VALID,  LABEL_SPRITE_FX+"2" },
    };

    /// <summary>
    /// Four slot positions per player; the opponent's row mirrors the player's horizontally and
    /// sits above it.
    /// </summary>
    private static readonly Dictionary<GameController.PlayerType, Dictionary<int, Vector3>> dicLabelPos = new Dictionary<GameController.PlayerType, Dictionary<int, Vector3>>
    {
        {
            GameController.PlayerType.MY,
            new Dictionary<int,Vector3>() {
                { 0, new Vector3(-180f, -135f)},
                { 1, new Vector3(-65f, -135f)},
                { 2, new Vector3(70f, -135f)},
                { 3, new Vector3(205f, -135f)},
            }
        },

        {
            GameController.PlayerType.ENEMY,
            new Dictionary<int,Vector3>() {
                { 0, new Vector3(180f, 205f)},
                { 1, new Vector3(65f, 205f)},
                { 2, new Vector3(-75f, 205f)},
                { 3, new Vector3(-210f, 205f)},
            }
        },
    };

    /// <summary>
    /// Per-index stacking step: the player's labels stack downward, the opponent's upward.
    /// </summary>
    private static readonly Dictionary<GameController.PlayerType, float> dicLabelPosOffsetValue = new Dictionary<GameController.PlayerType, float>
    {
        { GameController.PlayerType.MY,    -25f},
        { GameController.PlayerType.ENEMY,  25f},
    };

    public UISprite                                      uiSprite;
    public UILabel                                        uiLabel;

    private int                                        FONT_SIZE = 20;
    private int                              FONT_BG_SIDE_WIDTH  = 20;

    private LabelType                                labelType;
    private LabelType                            prevLabelType;

    public void SetInit()
    {
        prevLabelType       = LabelType.NONE;
        labelType           = LabelType.NONE;

        uiLabel.color       = Color.white;
        uiSprite.color      = Color.white;

        this.gameObject.SetActive(false);
    }

    public void SetData(WinningHandData winningHandData)
    {
        if (!this.gameObject.activeSelf) this.gameObject.SetActive(true);

        string spriteName   = string.Empty;
        string labelText    = winningHandData.info.name;
        // Width grows with character count: a 3-character name gives 20*3+20 = 80.
        int    spriteWidth  = FONT_SIZE * labelText.Length + FONT_BG_SIDE_WIDTH;

        // Saved before the type changes so SetHide/SetShow history stays consistent.
        prevLabelType   = labelType;

        if (winningHandData.reachFlg) labelType = LabelType.REACH;
        else                          labelType = LabelType.VALID;

        spriteName = dicSpriteName[labelType];

        // Extra cards beyond successNum add a "+N" suffix and one more FONT_SIZE of width: 7 cards
        // with successNum 5 on a 3-character name gives "+2" and width 100.
        if (winningHandData.info.canAddPoint && winningHandData.cards.Count > winningHandData.info.successNum)
        {
            spriteWidth = FONT_SIZE * labelText.Length + FONT_BG_SIDE_WIDTH + FONT_SIZE;
            labelText += @"+" + (winningHandData.cards.Count - winningHandData.info.successNum);
        }

        uiSprite.spriteName = spriteName;
        uiSprite.width      = spriteWidth;
        uiLabel.text        = labelText;
    }

    public void SetCountData(WinningHandData.WinningHandType winningType, int num)
    {
        // A reached or valid hand is never replaced by a count; a NONE, COUNT or HIDE label is,
        // and a hidden one becomes active again.
        if (labelType == LabelType.VALID || labelType == LabelType.REACH) return;

        if (!this.gameObject.activeSelf) this.gameObject.SetActive(true);

        string spriteName   = string.Empty;
        // A 3-character name gives 20*3+20+10 = 90.
        int    spriteWidth  = FONT_SIZE * WinningHandData.WINNINGHAND_INFO[winningType].name.Length + FONT_BG_SIDE_WIDTH + FONT_SIZE/2;
        string labelText    = WinningHandData.WINNINGHAND_INFO[winningType].name + num;

        prevLabelType   = labelType;
        labelType       = LabelType.COUNT;

        spriteName = dicSpriteName[labelType];

        uiSprite.spriteName = spriteName;
        uiSprite.width      = spriteWidth;
        uiLabel.text        = labelText;
    }

    /// <summary>
    /// Only greys the colours; labelType stays as it is, and SetInit restores white.
    /// </summary>
    public void SetNgData()
    {
        uiLabel.color       = Color.grey;
        uiSprite.color      = Color.grey;
    }

    /// <summary>
    /// Example: MY, slot 2, index 3 gives (70, -135 + -25*3) = (70, -210).
    /// </summary>
    public void SetPos(GameController.PlayerType player, int labelPosIndex, int index)
    {
        Vector3 pos = dicLabelPos[player][labelPosIndex];
        pos.y += dicLabelPosOffsetValue[player] * index;

        this.transform.localPosition = pos;
    }

    public void SetHide()
    {
        prevLabelType = labelType;
        labelType = LabelType.HIDE;

        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Acts only when hidden and something was shown before; a label hidden straight from NONE
    /// stays hidden.
    /// </summary>
    public void SetShow()
    {
        if (labelType != LabelType.HIDE || prevLabelType == LabelType.NONE) return;

        labelType = prevLabelType;
        prevLabelType = LabelType.HIDE;

        this.gameObject.SetActive(true);
    }

    public bool isStateHide()
    {
        return labelType == LabelType.HIDE;
    }

    public static WinningLabel CreateObject(GameObject parentObj, bool activeFlg = true)
    {
        string resPath = @"Prefabs/Game/WinningLabel";
        // Loads the prefab from Resources and places it at the origin using the parent's local
        // rotation before reparenting.
        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load(resPath), Vector3.zero, parentObj.transform.localRotation) as GameObject;

        Vector3 localPosition = obj.transform.localPosition;
        Quaternion localRotation = obj.transform.localRotation;
        Vector3 localScale = obj.transform.localScale;

        // Reassigning the local values after reparenting keeps the prefab's own local pose under
        // the parent.
        obj.transform.parent = parentObj.transform;
        obj.transform.localPosition = localPosition;
        obj.transform.localRotation = localRotation;
        obj.transform.localScale = localScale;

        obj.SetActive( activeFlg );

        return obj.GetComponent<WinningLabel>();
    }
}
