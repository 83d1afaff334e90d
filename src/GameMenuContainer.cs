/*
 * Base class for the rows that GameMenuDialog2 stacks: it supplies a height for layout and virtual
 * hooks that do nothing here. SetDepth hands back its input, so a row without widgets uses up no
 * depth.
 */
using UnityEngine;
using UnityEngine.UI;


public class GameMenuContainer : MonoBehaviour
{
	protected MenuType menuType;
	public int containerHeight { get; protected set; }

	//--------------------------------------------------------
	public virtual int SetDepth(int depth = 0) {
		return depth;
	}
	//--------------------------------------------------------
	public virtual void Show(float time) {}
	//--------------------------------------------------------
	public virtual void Hide(float time) {}
	//--------------------------------------------------------
	public virtual void SetClickActionEnable(bool enabled) {}

	public enum MenuType {
		BACK,
		BUTTON_ONE,
		BUTTON_ON_OFF,
		ARROW_LIST
	}
}
