/*
 * Debug text label component built around a UILabel on the same GameObject. Awake caches the label
 * and applies a default set of values. SetParam changes one property, or a batch of properties, by
 * key. CreateObject loads the DebugLabel prefab from Resources, parents it under a given object
 * while keeping the prefab's local position, rotation and scale, and returns the component.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// デバックラベル
/// </summary>
public class DebugLabel : MonoBehaviour
{
    #region Member
    UILabel label;
    #endregion Member

    public enum ParamType
    {
        TEXT,
        POS,
        PIVOT,
        DEPTH,
        SIZE,
        WIDTH,
        HEIGHT
    }

    /// <summary>
    /// Defaults applied in Awake. Each boxed value must match the cast SetParam uses for its key,
    /// for example an int 100 for DEPTH and a Vector3 for POS, or the unboxing throws
    /// InvalidCastException.
    /// </summary>
    private static readonly Dictionary<ParamType, object> DEFAULT_PARAM = new Dictionary<ParamType, object>()
    {
        {ParamType.TEXT,        string.Empty },
        {ParamType.POS,         Vector3.zero },
        {ParamType.PIVOT,       UIWidget.Pivot.Center },
        {ParamType.DEPTH,       100 },
        {ParamType.SIZE,        32 },
        {ParamType.WIDTH,       200 },
        {ParamType.HEIGHT,      35 },
    };

    #region Function
    /// <summary>
    /// Awake
    /// </summary>
    void Awake()
    {
        // Must run before SetParam, since every case except POS writes through the cached label.
        label = this.gameObject.GetComponent<UILabel>();
        this.SetParam(DEFAULT_PARAM);
    }

    /// <summary>
    /// パラメータセット
    /// </summary>
    /// <param name="type">パラ名</param>
    /// <param name="val">パラ値</param>
    public void SetParam(ParamType type, object val)
    {
        // A key without a case is ignored. Passing the dictionary overload applies the keys in its
        // enumeration order.
        switch (type)
        {
            case ParamType.TEXT:    label.text = (string)val;           break;
            case ParamType.POS:     this.transform.localPosition = (Vector3)val; break;
            // The value is unboxed as int and then converted, so val must be a boxed int or an
            // enum the runtime can unbox as int, such as the Pivot value in DEFAULT_PARAM.
            case ParamType.PIVOT:   label.pivot = (UIWidget.Pivot)(int)val;   break;
            case ParamType.DEPTH:   label.depth = (int)val;             break;
            case ParamType.SIZE:    label.fontSize = (int)val;          break;
            case ParamType.WIDTH:   label.width = (int)val;             break;
            case ParamType.HEIGHT:  label.height = (int)val;            break;
        }
    }

    /// <summary>
    /// パラメータセット
    /// </summary>
    /// <param name="dicParam">パラメータ群</param>
    public void SetParam(Dictionary<ParamType, object> dicParam)
    {
        foreach (var param in dicParam)
        {
            this.SetParam(param.Key, param.Value);
        }
    }
    #endregion

    #region Static
    /// <summary>
    /// オブジェクト作成
    /// </summary>
    /// <param name="parentObj">親オブジェクト</param>
    /// <returns></returns>
    public static DebugLabel CreateObject(GameObject parentObj, bool activeFlg = true)
    {
        //生成
        string path = "Prefabs/" + "Common/Debug/" + ("DebugLabel");
        // The prefab is spawned at the world origin with the parent's local rotation. The pose is
        // read here, while the object has no parent, and reapplied as local values after
        // parenting, because assigning transform.parent keeps the world pose and would otherwise
        // shift the local values.
        GameObject obj = (GameObject)Object.Instantiate(Resources.Load(path), Vector3.zero, parentObj.transform.localRotation);

        //位置調整
        Vector3 pos = obj.transform.localPosition;
        Quaternion rot = obj.transform.localRotation;
        Vector3 scale = obj.transform.localScale;
        obj.transform.parent = parentObj.transform;
        obj.transform.localPosition = pos;
        obj.transform.localRotation = rot;
        obj.transform.localScale = scale;
        // Passing false hands back an inactive label that the caller can show later.
        obj.gameObject.SetActive(activeFlg);

        return obj.GetComponent<DebugLabel>();
    }
    #endregion
}
