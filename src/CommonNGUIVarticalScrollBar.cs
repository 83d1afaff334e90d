/*
 * Wraps a vertical scroll-bar prefab whose background and bar sprites are set on the prefab
 * itself. CreateObject loads the prefab from Resources, parents it under a given object and
 * returns this component. Awake caches the UIScrollBar that sits on the same object.
 * SetVarticalSize keeps each sprite and its BoxCollider at the same height, and SetDepth stacks
 * the two sprites on consecutive depths.
 */
using UnityEngine;

public class CommonNGUIVarticalScrollBar : MonoBehaviour {

    /// <summary>
    /// Public and never assigned in this class, so these references must come from the prefab.
    /// </summary>
    public UISprite bgSp;
    public UISprite barSp;

    private UIScrollBar scrollBar;

    void Awake() {

        // Cached once when the object first becomes active; GetUIScrollBar returns this cached
        // value.
        this.scrollBar = this.gameObject.GetComponent<UIScrollBar>();
    }


    public UIScrollBar GetUIScrollBar() {

        return this.scrollBar;
    }

    /// <summary>
    /// バーの垂直幅設定
    /// </summary>
    public void SetVarticalSize(int varticalSize) {

        // Both sprites get the same pixel height, so the bar always matches the track's full
        // length.
        this.bgSp.height = varticalSize;
        this.barSp.height = varticalSize;

        // Each collider's size is copied, and only its y is changed before it is assigned back, so
        // x and z stay as they were. Each sprite's object must carry a BoxCollider.
        var bgCol = this.bgSp.gameObject.GetComponent<BoxCollider>();
        var bgSiz = bgCol.size;
        bgSiz.y = varticalSize;
        bgCol.size = bgSiz;

        var barCol = this.barSp.gameObject.GetComponent<BoxCollider>();
        var barSiz = barCol.size;
        barSiz.y = varticalSize;
        barCol.size = barSiz;
    }


    /// <summary>
    /// 深度を設定
    /// </summary>
    public int SetDepth(int depth) {
        
        // The postfix increments give the background the given depth and the bar the next one. For
        // example, 10 gives background 10 and bar 11, and 12 is returned for the next layer.
        this.bgSp.depth = depth++;
        this.barSp.depth = depth++;

        return depth;
    }



    /// <summary>
    /// オブジェクト生成
    /// </summary>
    /// <param name="parentObj">親オブジェクト</param>
    /// <returns>生成オブジェクト</returns>
    public static CommonNGUIVarticalScrollBar CreateObject(GameObject parentObj) {

        // リソースからゲームオブジェクト生成
        string PREFAB_PATH = "Prefabs/Common/CommonNGUIVarticalScrollBar";
        // The prefab is created at world origin with the parent's local rotation, and the steps
        // below then restore its own local pose under the parent.
        GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load(PREFAB_PATH), Vector3.zero, parentObj.transform.localRotation);

        // 位置調整
        Vector3 pos = obj.transform.localPosition;
        Quaternion q = obj.transform.localRotation;
        Vector3 scl = obj.transform.localScale;
        obj.transform.parent = parentObj.transform;
        obj.transform.localPosition = pos;
        obj.transform.localRotation = q;
        obj.transform.localScale = scl;

        // Returns the component from the prefab instance; this is null if the prefab does not
        // carry it.
        return obj.GetComponent<CommonNGUIVarticalScrollBar>();
    }
}
