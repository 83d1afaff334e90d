/*
 * Drives one indicator made of a base sprite and a highlight sprite, and reports its index when
 * clicked. Init stores the index and the click callback and hooks the object's click event.
 * SetActive turns the highlight on or off, and while it is highlighted the collider stays off, so
 * the current item cannot be clicked again. Show and Hide fade the sprites, and Hide also
 * deactivates the object.
 */
using UnityEngine;
using System.Collections;

public class NGUIPointerObject : MonoBehaviour {
    [SerializeField]
    UISprite pointSp;
    [SerializeField]
    UISprite pointActiveSp;
    System.Action<int> onClick;
    bool activeFlg;//アクティブなら何もしない

    public int index { get; private set; }

    void OnClickAction(GameObject go) {
        if (onClick != null) onClick(index);
    }

    /// <summary>
    /// index defaults to -1 when the caller gives none. Assigning onClick replaces any handler
    /// already on the listener.
    /// </summary>
    public void Init(int index = -1, System.Action<int> onClick = null) {
        this.index = index;
        UIEventListener.Get(gameObject).onClick = OnClickAction;
        SetClickAction(onClick);
        SetDepth();
    }

    /// <summary>
    /// The highlight is drawn one step above the base: SetDepth(5) gives the base 5 and the
    /// highlight 6, and returns 6.
    /// </summary>
    public int SetDepth(int depth = 0) {
        pointSp.depth = depth++;
        pointActiveSp.depth = depth;
        return depth;
    }

    public void SetClickAction(System.Action<int> onClick) {
        this.onClick = onClick;
        SetClickActionEnable(onClick != null);
    }

    /// <summary>
    /// The collider is on only when clicks are wanted and the pointer is not highlighted; while
    /// activeFlg is true, passing true still leaves it off.
    /// </summary>
    public void SetClickActionEnable(bool enabeled) {
        gameObject.GetComponent<Collider>().enabled = enabeled && !activeFlg;
    }

    public void SetActive(bool activeFlg, bool tweenFlg = true) {
        // Repeating the current state does nothing, so no second tween starts.
        if (this.activeFlg == activeFlg) return;
        this.activeFlg = activeFlg;
        if (tweenFlg) {
            // Only the highlight sprite is faded, over 0.3 seconds, toward 1 or 0.
            MyTween tween = MyTween.Add(pointActiveSp.gameObject, 0.3f, 0);
            tween.FadeUIWidget(activeFlg ? 1f : 0f);
        } else {
            pointActiveSp.alpha = activeFlg ? 1 : 0;
        }
        // This ignores whether a click action exists, so turning the highlight off enables the
        // collider even when onClick is null.
        gameObject.GetComponent<Collider>().enabled = !activeFlg;
    }

    public IEnumerator Show(float time = 0.3f) {
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }
        MyTween tween = MyTween.Add(pointSp.gameObject, time, 0, MyTween.Loop.ONCE);
        tween.FadeUIWidget(0f, 1f);
        // The highlight fades in only when the pointer is active; otherwise its alpha is left as
        // it is.
        if (activeFlg) {
            tween = MyTween.Add(pointActiveSp.gameObject, time, 0, MyTween.Loop.ONCE);
            tween.FadeUIWidget(0f, 1f);
        }
        yield return new WaitForSeconds(time);
    }

    public IEnumerator Hide(float time = 0.3f) {
        MyTween tween = MyTween.Add(pointSp.gameObject, time, 0, MyTween.Loop.ONCE);
        tween.FadeUIWidget(0f);

        tween = MyTween.Add(pointActiveSp.gameObject, time, 0, MyTween.Loop.ONCE);
        tween.FadeUIWidget(0f);

        yield return new WaitForSeconds(time);
        // Deactivation waits until the fade has finished.
        gameObject.SetActive(false);
    }

	/// <summary>
	/// Sets the alpha.
	/// </summary>
	/// <param name="alpha">Alpha.</param>
	/// <param name="changeActiveFlg">アクティブのをどうするか　true 変更する false 変更しない</param>
	public void SetAlpha(float alpha, bool changeActiveFlg = false)
	{
		pointSp.alpha = alpha;
		if (changeActiveFlg) pointActiveSp.alpha = alpha;
	}

    /// <summary>
    /// Uses the same reparenting as the other factories: the local transform is saved, the parent
    /// is set, and the values are restored. The object is active by default.
    /// </summary>
    public static NGUIPointerObject CreateObject(GameObject parentObj, bool activeFlg = true) {
        string prePath = "Prefabs/Common/NGUIPointerObject";
        GameObject prefab = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(prePath), Vector3.zero, parentObj.transform.localRotation);
        Vector3 pos = prefab.transform.localPosition;
        Quaternion rot = prefab.transform.localRotation;
        Vector3 scale = prefab.transform.localScale;

        prefab.transform.parent = parentObj.transform;
        prefab.transform.localPosition = pos;
        prefab.transform.localRotation = rot;
        prefab.transform.localScale = scale;
        prefab.SetActive(activeFlg);
        return prefab.GetComponent<NGUIPointerObject>();
    }
}
