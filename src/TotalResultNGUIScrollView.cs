/*
 * Shows the per-round result rows in a vertically scrolling NGUI grid with its own scrollbar. Init
 * creates and places the scrollbar, and must run after Awake has found the UIScrollView. SetData
 * supplies the rounds, and ShowCoroutine then builds one container per round. All rounds except
 * the last appear together, then the last appears alone, scrolled into view, and plays its
 * content. Hide and HideCoroutine remove every container so the view can be shown again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TotalResultNGUIScrollView : MonoBehaviour {
    const int CONTAINER_DEPTH = 10;

    UIScrollView uiScrollView;
    CommonNGUIVarticalScrollBar scrollbar;

    List<GameRoundDataManager.RoundData> roundDataList;

    /// <summary>
    /// Containers created by ShowCoroutine, kept so the hide methods can destroy them.
    /// </summary>
    List<TotalResultNGUIScrollContainer> containers = new List<TotalResultNGUIScrollContainer>();

    void Awake() {
        uiScrollView = gameObject.GetComponent<UIScrollView>();
    }

    void DestoryContainer() {
        foreach (var container in containers) {
            container.gameObject.SetActive(true);
            Destroy(container.gameObject);
        }
        containers.Clear();
    }

    public void Init() {
        scrollbar = CommonNGUIVarticalScrollBar.CreateObject(transform.parent.gameObject);
        uiScrollView.verticalScrollBar = scrollbar.GetUIScrollBar();
        // The scrollbar is 20 units shorter than the panel's view height and sits at x 306,
        // lowered by half that height; a 600-high view gives a 580 scrollbar moved down by 300.
        var vsize = Mathf.RoundToInt(uiScrollView.panel.GetViewSize().y);
        scrollbar.SetVarticalSize(vsize - 20);
        var pos = transform.localPosition;
        pos.y -= vsize / 2;
        pos.x = 306;
        scrollbar.transform.localPosition = pos;
    }

    public void SetData(List<GameRoundDataManager.RoundData> roundDataList) {
        this.roundDataList = roundDataList;
    }

    public IEnumerator ShowCoroutine() {
        scrollbar.gameObject.SetActive(true);

        var grid = gameObject.GetComponent<UIGrid>();

        grid.repositionNow = true;
        uiScrollView.ResetPosition();

        int i;
        // Stops one short of the end because the last round is shown separately below, so the list
        // must hold at least one entry.
        for (i = 0; i < roundDataList.Count - 1; i++) {
            var container = TotalResultNGUIScrollContainer.CreateObject(this.gameObject);
            container.Init(uiScrollView, roundDataList[i], CONTAINER_DEPTH);
            containers.Add(container);
        }

        if (containers.Count > 0) {
            grid.repositionNow = true;
            // Waits one frame so the grid can apply repositionNow before its layout is measured.
            yield return null;

            // Jumps to the bottom only when the rows overflow; with 100-high cells and a 500-high
            // view, six rows scroll and five do not.
            if (containers.Count * grid.cellHeight > uiScrollView.panel.GetViewSize().y) {
                uiScrollView.SetDragAmount(0, 1, false);
            }

            // All earlier rounds appear at once with a single DEAL sound.
            foreach (var container in containers) {
                container.Show(0.1f, true);
            }
            SoundManager.instance.PlaySe(SoundManager.SeType.DEAL);
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.1f);

        {
            var container = TotalResultNGUIScrollContainer.CreateObject(this.gameObject);
            container.Init(uiScrollView, roundDataList[roundDataList.Count - 1], CONTAINER_DEPTH);
            containers.Add(container);

            grid.repositionNow = true;
            yield return null;

            // Rechecks overflow now that the last row has been added, so the newest round is in
            // view before it appears.
            if (containers.Count * grid.cellHeight > uiScrollView.panel.GetViewSize().y) {
                uiScrollView.SetDragAmount(0, 1, false);

                SoundManager.instance.PlaySe(SoundManager.SeType.SCROLL);
                yield return new WaitForSeconds(0.1f);
            }

            container.Show(0.1f, false);
            SoundManager.instance.PlaySe(SoundManager.SeType.DEAL);
            yield return new WaitForSeconds(0.3f);

            // Waits for the last container's content animation, so callers resume only after it
            // ends.
            yield return StartCoroutine(container.ShowContent());
        }
    }

    public void Hide() {
        scrollbar.gameObject.SetActive(false);
        foreach (var container in containers) {
            container.gameObject.SetActive(false);
        }
        // Containers are deactivated at once, then destroyed and the list emptied.
        DestoryContainer();
    }

    public IEnumerator HideCoroutine() {
        scrollbar.gameObject.SetActive(false);
        foreach (var container in containers) {
            container.Hide(0.1f);
        }
        // The 0.2 s wait gives the 0.1 s container hide animations time to run before destruction.
        yield return new WaitForSeconds(0.2f);
        DestoryContainer();
    }

    public static TotalResultNGUIScrollView CreateObject(GameObject parentObj) {
        var path = "Prefabs/Game/Result/TotalResultNGUIScrollView";
        var obj = (GameObject)Instantiate(Resources.Load(path), Vector3.zero, parentObj.transform.localRotation);

        var q = obj.transform.localRotation;
        var s = obj.transform.localScale;

        obj.transform.parent = parentObj.transform;

        // Placed 350 units above the parent's origin, below the header area.
        obj.transform.localPosition = new Vector3(0, 350, 0);

        obj.transform.localRotation = q;
        obj.transform.localScale = s;

        return obj.GetComponent<TotalResultNGUIScrollView>();
    }
}
