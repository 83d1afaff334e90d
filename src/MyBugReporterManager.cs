/*
 * Singleton that persists across scene loads and exposes the log of a BugReporter component on its
 * own GameObject. The first access to instance creates the object. Awake reuses or adds the
 * BugReporter. The methods check, read or clear its logBuffer.
 */
using UnityEngine;

/// <summary>
/// バグレポートマネージャ
/// </summary>
public class MyBugReporterManager : MonoBehaviour
{
    #region Instance
    private static MyBugReporterManager _instance;

    /// <summary>
    /// 外部オブジェクト作成
    /// </summary>
    public static MyBugReporterManager instance
    {
        get
        {
            if (_instance == null)
            {
                // AddComponent runs Awake immediately, so bugReporter is set before instance
                // returns.
                GameObject obj = new GameObject("MyBugReporterManager");
                _instance = obj.AddComponent<MyBugReporterManager>();
                DontDestroyOnLoad(obj);
            }

            return _instance;
        }
    }
    #endregion Instance

    #region Member
    private BugReporter bugReporter;
    #endregion Member

    #region Function
    void Awake()
    {
        // An existing BugReporter is reused, so the object holds only one.
        this.bugReporter = this.gameObject.GetComponent<BugReporter>();
        if (this.bugReporter == null)
        {
            this.bugReporter = this.gameObject.AddComponent<BugReporter>();
        }
    }

    /// <summary>
    /// エラーログが記録されているか
    /// </summary>
    /// <returns></returns>
    public bool ExistErrorLog()
    {
        // A null or empty buffer counts as having no log.
        return this.bugReporter != null && !string.IsNullOrEmpty(this.bugReporter.logBuffer);
    }

    /// <summary>
    /// ログ取得
    /// </summary>
    /// <returns></returns>
    public string GetLog()
    {
        // Returns an empty string rather than null when there is no BugReporter.
        return this.bugReporter != null ? this.bugReporter.logBuffer : string.Empty;
    }

    /// <summary>
    /// ログ削除
    /// </summary>
    /// <returns></returns>
    public void ClearLog()
    {
        if (this.bugReporter == null)
        {
            return;
        }
        this.bugReporter.ClearBugReport();
    }
    #endregion

    #region Static
    #endregion Static

}
