// Stands in for NGUI (lists): UIScrollView, UIScrollBar, UIDragScrollView, UIGrid.
// Only what src/ uses, written from its callers.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIScrollBar : MonoBehaviour { }

public class UIScrollView : MonoBehaviour
{
	UIPanel mPanel;
	Vector2 mDragAmount;

	public UIScrollBar verticalScrollBar;

	/// The clipping panel: the UIPanel on the same object unless one is set.
	public UIPanel panel
	{
		get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; }
		set { mPanel = value; }
	}

	/// Keeps the scroll position as a fraction of the scrollable range (0,0 = top left).
	public void SetDragAmount(float x, float y, bool updateScrollbars) { mDragAmount = new Vector2(x, y); }

	/// Back to the start of the content.
	public void ResetPosition() { SetDragAmount(0f, 0f, false); }
}

/// Passes drags on its object to a scroll view.
public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

/// Lays its active children out in cells, in child order, by name when sorted, or by customSort.
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f, cellHeight = 200f;
	public bool sorted;
	public Comparison<Transform> customSort;
	/// Set to lay the children out again on the next frame.
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	public void Reposition()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
			if (transform.GetChild(i).gameObject.activeSelf) list.Add(transform.GetChild(i));
		if (customSort != null) list.Sort(customSort);
		else if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));

		for (int i = 0; i < list.Count; i++)
		{
			Vector3 pos = list[i].localPosition;
			pos.x = arrangement == Arrangement.Horizontal ? cellWidth * i : 0f;
			pos.y = arrangement == Arrangement.Vertical ? -cellHeight * i : 0f;
			list[i].localPosition = pos;
		}
	}
}
