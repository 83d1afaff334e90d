/*
 * Stretches the attached RectTransform to the screen's pixel size once at start, and does nothing
 * else.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ExpandTransform : MonoBehaviour
{
	private void Start()
	{
		var rectTransform = GetComponent<RectTransform>();
		if( rectTransform == null)
		{
			return;
		}
		rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
	}
}
