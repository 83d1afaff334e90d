/*
 * Describes one chat stamp: its type, where its image comes from, its atlas and sprite names, the
 * sound it plays, its caption and its place in the display order. All values are set once in the
 * constructor and exposed through read-only properties.
 */
using UnityEngine;

public class StampData
{
    public enum StampType
    {
        NONE = -1,      // スタンプなし

        ON_OFF = 0,
        CONFIG,

        /// <summary>
        /// HI is pinned at 100 and the members after it count up implicitly, so GET is 101 and BIRD
        /// is 129. Inserting a member in the middle renumbers everything after it.
        /// </summary>
        HI = 100,

        //ここから2013.04.02追加

        GET,
        GOOD,
        SURPRISE,
        CHICKEN,
        UEN,
        SHOBON,
        GEGE,
        EHHEN,
        PUNPUN,
        NIYARI,
        CHU,
        DOKIDOKI,
        GANBARE,
        AHAHA,
        YABAI,
        MISSTTA,
        BYEBYE,
        ARIGATOUGOZAIMASHITA,
        ARIGATOU,
        YOROSIKU,
        ITADAKI,
        GOMENNE,
        AWAWA,
        KOIKOI,
        AGARI,
        CAT,
        DOG,
        COW,
        BIRD,
    }

    public enum ResType
    {
        LOCAL,
        ASSET,
    }
    
    public StampData( StampData.StampType type, StampData.ResType resType, string atlasName, string spName, SoundManager.SeType seType, string text, int viewIndex )
    {
        this.type = type;
        this.resType = resType;
        this.atlasName = atlasName;
        this.spName = spName;
        this.seType = seType;
        this.text = text;
        this.viewIndex = viewIndex;
    }

    public StampData.StampType type{ get; private set; }
    public StampData.ResType resType{ get; private set; }
    public string atlasName{ get; private set; }
    public string spName{ get; private set; }
    public SoundManager.SeType seType{ get; private set; }
    public string text{ get; private set; }
    public int viewIndex{ get; private set; }
}
