/*
 * Lazily created singleton that collects debug text in a StringBuilder. Most methods return at
 * once outside debug builds. Append and AppendLine can echo text to the Unity console, and they
 * drop the oldest characters first when the new text would pass the builder's MaxCapacity. SetTag
 * writes marker lines, and the RemoveTag methods cut the text before or after a marker. updateFlg
 * becomes true on every change and false when GetString reads the text, so a display can redraw
 * only after updates.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Permissions;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プログレスダイアログ
/// </summary>
public class DebugProgressInfo
{
    #region Const
    // デバック文字列の上限値
    const int MAX_CAP = 500;
    #endregion

    #region Instance
    private static DebugProgressInfo _instance;
    #endregion Instance

    #region Member
    /// <summary>
    /// The RemoveTag methods replace this builder with a new one, so no caller should keep a
    /// reference to it.
    /// </summary>
    StringBuilder sb = new StringBuilder(MAX_CAP);
    #endregion Member

    #region Function
    /// <summary>
    /// コンストラクタ
    /// </summary>
    private DebugProgressInfo()
    {
        this.updateFlg = false;

    }

    /// <summary>
    /// 外部オブジェクト取得
    /// </summary>
    public static DebugProgressInfo instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DebugProgressInfo();
            }
            return _instance;
        }
    }

    /// <summary>
    /// アップデートフラグ
    /// </summary>
    public bool updateFlg { get; private set; }

    /// <summary>
    /// 文字列削除
    /// </summary>
    /// <param name="startIndex">削除開始位置</param>
    /// <param name="length">削除文字数</param>
    public void Remove(int startIndex = 0, int length = -1)
    {
        if (!UnityEngine.Debug.isDebugBuild)
        {
            return;
        }

        // A negative length means "to the end". For example, with 120 characters and startIndex
        // 20, length becomes 100.
        if (length < 0)
        {
            length = sb.Length - startIndex;
        }
        // StringBuilder.Remove throws ArgumentOutOfRangeException if startIndex plus length is
        // greater than the current length.
        sb.Remove(startIndex, length);
        this.updateFlg = true;
    }

    /// <summary>
    /// 文字列追加
    /// </summary>
    /// <param name="str">文字列</param>
    public void Append(string str, bool console = true)
    {
        if (!UnityEngine.Debug.isDebugBuild)
        {
            return;
        }

        if (console)
        {
            UnityEngine.Debug.Log(str);
        }

        //上限以上に場合
        if ((sb.Length + str.Length) > sb.MaxCapacity)
        {
            //空き容量を作る
            int deleteSize = (sb.Length + str.Length) - sb.MaxCapacity;
            // Removes the overflow from the front so the newest text survives. For example, Length
            // 10, a str of 5 and a maximum of 12 delete the first 3 characters.
            Remove(0, deleteSize);
        }

        sb.Append(str);
        this.updateFlg = true;
    }

    /// <summary>
    /// 行の追加(改行コードを追加する)
    /// </summary>
    /// <param name="str"></param>
    public void AppendLine(string str = "", bool console = true)
    {
        if (!UnityEngine.Debug.isDebugBuild)
        {
            return;
        }

        if (console)
        {
            UnityEngine.Debug.Log(str);
        }

        //上限以上の場合
        if ((sb.Length + str.Length) > sb.MaxCapacity)
        {
            //空き容量を作る        
            int deleteSize = (sb.Length + str.Length) - sb.MaxCapacity;
            Remove(0, deleteSize);
        }

        // AppendLine adds Environment.NewLine after str, which separates tag lines from the text
        // around them.
        sb.AppendLine(str);

        this.updateFlg = true;
    }

    /// <summary>
    /// タグ設定
    /// </summary>
    /// <param name="tag"></param>
    public void SetTag(string tag)
    {
        if (!UnityEngine.Debug.isDebugBuild)
        {
            return;
        }

        // The tag goes on a line of its own without a console echo, ready to be found by the
        // RemoveTag methods.
        this.AppendLine(tag, false);
        this.updateFlg = true;
    }

    /// <summary>
    /// 先頭にあるタグより前の文字列を削除
    /// </summary>
    /// <param name="tag"></param>
    public void RemoveTagFront(string tag)
    {
        if (!UnityEngine.Debug.isDebugBuild)
        {
            return;
        }

        // The lazy ^.*? with Singleline matches across newlines from the start up to the first
        // occurrence of tag, and the tag is removed too. For example, "a\n[T]\nb" becomes "\nb".
        // If the tag is absent the text stays the same.
        Regex r = new Regex("^.*?" + Regex.Escape(tag), RegexOptions.Singleline);
        sb = new StringBuilder(r.Replace(sb.ToString(), string.Empty, 1));
        this.updateFlg = true;
    }

    /// <summary>
    /// 後尾にあるタグまでの文字列を削除
    /// </summary>
    /// <param name="tag"></param>
    public void RemoveTagBack(string tag)
    {
        if (!UnityEngine.Debug.isDebugBuild)
        {
            return;
        }

        // The greedy (.*) captures everything before the last occurrence of tag, and replacing
        // with $1 keeps only that part. For example, "a[T]b[T]c" becomes "a[T]b".
        Regex r = new Regex("^(.*)" + Regex.Escape(tag) + ".*$", RegexOptions.Singleline);
        sb = new StringBuilder(r.Replace(sb.ToString(), "$1", 1));
        this.updateFlg = true;
    }

    /// <summary>
    /// 指定文字列まで削除
    /// </summary>
    /// <param name="tag"></param>
    public void RemoveTagIndexOf(string tag)
    {
        // Unlike RemoveTagFront, this keeps the first tag and everything after it, so "a[T]b"
        // becomes "[T]b". A missing tag leaves both the text and updateFlg unchanged. This method
        // has no debug-build check.
        string tmp = sb.ToString();
        int startIndex = tmp.IndexOf(tag);
        if (startIndex < 0)
        {
            return;
        }
        tmp = tmp.Substring(startIndex, tmp.Length - startIndex);
        sb = new StringBuilder(tmp);
        this.updateFlg = true;
    }

    /// <summary>
    /// 文字列取得
    /// </summary>
    /// <returns>文字列</returns>
    public string GetString()
    {
        if (!UnityEngine.Debug.isDebugBuild)
        {
            return string.Empty;
        }

        // Reading clears the flag, so a poller sees true again only after the next change.
        this.updateFlg = false;
        return sb.ToString();
    }
    #endregion
}
