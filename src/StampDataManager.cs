/*
 * Provides a fixed table of chat stamps keyed by stamp type, through a single lazily created
 * instance. The private constructor builds each entry with its atlas, sprite, sound, caption and a
 * display index taken from a running counter in table order. GetStampData looks up an entry by
 * type. The static isPushStamp reports whether a type is one of the pressable stamps rather than
 * one of the two control entries.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// スタンプデータ管理クラス
/// </summary>
public class StampDataManager
{
    //=========================================================================
    // プライベートメンバー
    //=========================================================================

    private static StampDataManager _instance;

    /// <summary>
    /// スタンプ情報リスト
    /// </summary>
    private Dictionary<StampData.StampType, StampData> dicStampData = new Dictionary<StampData.StampType, StampData>();

    //=========================================================================
    // パブリック関数
    //=========================================================================

    /// <summary>
    /// コンストラクタ
    /// </summary>
    private StampDataManager()
    {
        // Each entry receives this counter with a post-increment, so table order sets display
        // order: ON_OFF gets 0, CONFIG 1, HI 2, GET 3, and so on up to COW at 31. Moving a line
        // changes the index of that entry and of every entry between its old and new place.
        int viewIndex = 0;
        // The table has one entry for each StampType except NONE, 32 in all, each keyed by the
        // type it stores. Display order differs from enum order: ARIGATOUGOZAIMASHITA gets index 4
        // although its enum value is 118. The collection initializer calls Add, so listing a type
        // twice throws ArgumentException when the instance is first built. ON_OFF, CONFIG,
        // CHICKEN, BIRD, CAT, DOG and COW pass an empty caption, and every entry uses LOCAL and
        // the "Stamp" atlas.
        this.dicStampData = new Dictionary<StampData.StampType, StampData>()
        {
            { StampData.StampType.ON_OFF,       new StampData( StampData.StampType.ON_OFF,      StampData.ResType.LOCAL,    "Stamp",     "icon_audience_3", SoundManager.SeType.SELECT,      string.Empty,  viewIndex++ )},
            { StampData.StampType.CONFIG,       new StampData( StampData.StampType.CONFIG,      StampData.ResType.LOCAL,    "Stamp",     "vo_folder_01",    SoundManager.SeType.SELECT,      string.Empty,  viewIndex++ )},
                        
            { StampData.StampType.HI,        new StampData( StampData.StampType.HI,        StampData.ResType.LOCAL,    "Stamp",     "icon_audience_5", SoundManager.SeType.HI,                   "挨拶 始",            viewIndex++ )},
            { StampData.StampType.GET,       new StampData( StampData.StampType.GET,       StampData.ResType.LOCAL,    "Stamp",     "icon_audience_4", SoundManager.SeType.GET,                  "頂きます",           viewIndex++ )},
            { StampData.StampType.ARIGATOUGOZAIMASHITA,       new StampData( StampData.StampType.ARIGATOUGOZAIMASHITA,       StampData.ResType.LOCAL,    "Stamp",     "vo_14_01",    SoundManager.SeType.ARIGATOUGOZAIMASHITA,        "挨拶 終",          viewIndex++ )},
            { StampData.StampType.KOIKOI,       new StampData( StampData.StampType.KOIKOI,       StampData.ResType.LOCAL,    "Stamp",     "vo_20_01",    SoundManager.SeType.KOIKOI,        "こいこい",          viewIndex++ )},
            { StampData.StampType.AGARI,       new StampData( StampData.StampType.AGARI,       StampData.ResType.LOCAL,    "Stamp",     "vo_21_01",    SoundManager.SeType.AGARI,               "あがり",           viewIndex++ )},
            { StampData.StampType.YOROSIKU,       new StampData( StampData.StampType.YOROSIKU,       StampData.ResType.LOCAL,    "Stamp",     "vo_16_01",    SoundManager.SeType.YOROSIKU,               "よろしく",           viewIndex++ )},
            { StampData.StampType.ITADAKI,       new StampData( StampData.StampType.ITADAKI,       StampData.ResType.LOCAL,    "Stamp",     "vo_17_01",    SoundManager.SeType.ITADAKI,              "いただき",           viewIndex++ )},
            { StampData.StampType.ARIGATOU,       new StampData( StampData.StampType.ARIGATOU,       StampData.ResType.LOCAL,    "Stamp",     "vo_15_01",    SoundManager.SeType.ARIGATOU,               "ありがと",           viewIndex++ )},
            { StampData.StampType.GOMENNE,      new StampData( StampData.StampType.GOMENNE,      StampData.ResType.LOCAL,    "Stamp",     "vo_18_01",    SoundManager.SeType.GOMENNE,             "ごめんね",           viewIndex++ )},
            { StampData.StampType.BYEBYE,        new StampData( StampData.StampType.BYEBYE,        StampData.ResType.LOCAL,    "Stamp",     "vo_13_01",     SoundManager.SeType.BYEBYE,                 "バイバイ",          viewIndex++ )},
            { StampData.StampType.GOOD,        new StampData( StampData.StampType.GOOD,        StampData.ResType.LOCAL,    "Stamp",     "icon_audience_0", SoundManager.SeType.GOOD,                 "いいね",            viewIndex++ )},
            { StampData.StampType.SURPRISE,        new StampData( StampData.StampType.SURPRISE,        StampData.ResType.LOCAL,    "Stamp",     "icon_audience_2", SoundManager.SeType.SURPRISE,                 "へえ",            viewIndex++ )},
            { StampData.StampType.EHHEN,      new StampData( StampData.StampType.EHHEN,     StampData.ResType.LOCAL,    "Stamp",     "vo_04_01",    SoundManager.SeType.EHHEN,               "エッヘン",           viewIndex++ )},
            { StampData.StampType.PUNPUN,      new StampData( StampData.StampType.PUNPUN,     StampData.ResType.LOCAL,    "Stamp",     "vo_05_01",    SoundManager.SeType.PUNPUN,               "プンプン",           viewIndex++ )},
            { StampData.StampType.NIYARI,     new StampData( StampData.StampType.NIYARI,    StampData.ResType.LOCAL,    "Stamp",     "vo_06_01",    SoundManager.SeType.NIYARI,              "ニヤリ",           viewIndex++ )},
            { StampData.StampType.CHU,         new StampData( StampData.StampType.CHU,        StampData.ResType.LOCAL,    "Stamp",     "vo_07_01",    SoundManager.SeType.CHU,                  "ちゅっ！",           viewIndex++ )},
            { StampData.StampType.DOKIDOKI,        new StampData( StampData.StampType.DOKIDOKI,        StampData.ResType.LOCAL,    "Stamp",     "vo_08_01",    SoundManager.SeType.DOKIDOKI,                  "ドキドキ",           viewIndex++ )},
            { StampData.StampType.GANBARE,      new StampData( StampData.StampType.GANBARE,      StampData.ResType.LOCAL,    "Stamp",     "vo_09_01",    SoundManager.SeType.GANBARE,             "がんばれ",           viewIndex++ )},
            { StampData.StampType.AHAHA,        new StampData( StampData.StampType.AHAHA,        StampData.ResType.LOCAL,    "Stamp",     "vo_10_01",    SoundManager.SeType.AHAHA,                 "あはは",          viewIndex++ )},
            { StampData.StampType.UEN,           new StampData( StampData.StampType.UEN,           StampData.ResType.LOCAL,    "Stamp",     "vo_01_01",    SoundManager.SeType.UEN,                     "うえ～ん",          viewIndex++ )},
            { StampData.StampType.SHOBON,      new StampData( StampData.StampType.SHOBON,      StampData.ResType.LOCAL,    "Stamp",     "vo_02_01",    SoundManager.SeType.SHOBON,               "ショボン",           viewIndex++ )},
            { StampData.StampType.GEGE,          new StampData( StampData.StampType.GEGE,          StampData.ResType.LOCAL,    "Stamp",     "vo_03_01",    SoundManager.SeType.GEGE,                   "ゲゲッ！",         viewIndex++ )},
            { StampData.StampType.YABAI,        new StampData( StampData.StampType.YABAI,        StampData.ResType.LOCAL,    "Stamp",     "vo_11_01",    SoundManager.SeType.YABAI,                 "ヤバイ",          viewIndex++ )},
            { StampData.StampType.MISSTTA,         new StampData( StampData.StampType.MISSTTA,         StampData.ResType.LOCAL,    "Stamp",     "vo_12_01",    SoundManager.SeType.MISSTTA,                  "ミスった",          viewIndex++ )},
            { StampData.StampType.AWAWA,      new StampData( StampData.StampType.AWAWA,     StampData.ResType.LOCAL,    "Stamp",     "vo_19_01",    SoundManager.SeType.AWAWA,               "あわわ…",           viewIndex++ )},
            { StampData.StampType.CHICKEN,     new StampData( StampData.StampType.CHICKEN,    StampData.ResType.LOCAL,    "Stamp",     "icon_audience_1", SoundManager.SeType.CHICKEN,             string.Empty,  viewIndex++ )},
            { StampData.StampType.BIRD,     new StampData( StampData.StampType.BIRD,    StampData.ResType.LOCAL,    "Stamp",     "vo_bird_01", SoundManager.SeType.BIRD,             string.Empty,  viewIndex++ )},
            { StampData.StampType.CAT,     new StampData( StampData.StampType.CAT,    StampData.ResType.LOCAL,    "Stamp",     "vo_cat_01", SoundManager.SeType.CAT,             string.Empty,  viewIndex++ )},
            { StampData.StampType.DOG,     new StampData( StampData.StampType.DOG,    StampData.ResType.LOCAL,    "Stamp",     "vo_dog_01", SoundManager.SeType.DOG,             string.Empty,  viewIndex++ )},
            { StampData.StampType.COW,     new StampData( StampData.StampType.COW,    StampData.ResType.LOCAL,    "Stamp",     "vo_cow_01", SoundManager.SeType.COW,             string.Empty,  viewIndex++ )},
        };
    }

    /// <summary>
    /// プロパティ
    /// </summary>
    public static StampDataManager instance
    {
        // The table is built on first access; until then no StampData objects exist.
        get
        {
            if( _instance == null )
            {
                _instance = new StampDataManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// スタンプデータを取得
    /// </summary>
    /// <param name="stampType">スタンプタイプ</param>
    /// <returns>スタンプデータクラス</returns>
    public StampData GetStampData( StampData.StampType stampType )
    {
        // Returns null for NONE, the only StampType value without an entry, so callers must check
        // the result before using it.
        if( this.dicStampData.ContainsKey( stampType ) )
        {
            return this.dicStampData[ stampType ];
        }
        return null;
    }

    /// <summary>
    /// スタンプ押下判定
    /// </summary>
    /// <param name="stampType">スタンプタイプ</param>
    /// <returns>スタンプ押下判定</returns>
    public static bool isPushStamp( StampData.StampType stampType )
    {
        // Reading instance here also builds the table if it does not exist yet, even though this
        // method is static. A type without an entry, which here means NONE, counts as not
        // pressable.
        if( !instance.dicStampData.ContainsKey( stampType ) )
        {
            return false;
        }

        // ON_OFF and CONFIG have table entries but are excluded. Every other listed type, such as
        // HI or COW, returns true.
        return stampType != StampData.StampType.ON_OFF
            && stampType != StampData.StampType.CONFIG;
    }
}
