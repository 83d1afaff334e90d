using UnityEngine;

/// <summary>
/// Sets the target object's active state when this button is clicked.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button Activate")]
public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;
	public bool state = true;

	/// <summary>
	/// Does nothing without a target. It sets state and does not toggle it.
	/// </summary>
	void OnClick () { if (target != null) NGUITools.SetActive(target, state); }
}
