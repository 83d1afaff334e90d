/*
 * Creates a menu row holding a left and a right arrow whose clicks both go to one handler.
 * CreateObject makes an empty object under a parent and attaches the component. Init then builds
 * the two arrows as children of that object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class GameMenuArrowContainer : GameMenuContainer
{
	private List<String> viewList;
	private Action<int> onSelectIndex;
	private CommonNGUIArrowObject leftArrow;
	private CommonNGUIArrowObject rightArrow;
	//--------------------------------------------------------
	private void OnArrowClick(CommonNGUIArrowObject.ArrowType arrowType) {
	}
	//--------------------------------------------------------
	public void Init(List<String> viewList, Action<int> onSelectIndex, int startIndex = 0) {
		// Each arrow is created under this container and passes its own ArrowType to the shared
		// handler, so one method can tell left from right.
		leftArrow = CommonNGUIArrowObject.CreateObject(gameObject);
		leftArrow.Init(CommonNGUIArrowObject.ArrowType.LEFT, (arrowType) => OnArrowClick(arrowType));
		rightArrow = CommonNGUIArrowObject.CreateObject(gameObject);
		rightArrow.Init(CommonNGUIArrowObject.ArrowType.RIGHT, (arrowType) => OnArrowClick(arrowType));
	}
	//--------------------------------------------------------
	public static GameMenuArrowContainer CreateObject(GameObject parentObj) {
		GameObject obj = new GameObject("GameMenuArrowContainer");
		// Setting parent keeps world placement, so the local values are saved first and written
		// back after reparenting.
		Vector3 pos = obj.transform.localPosition;
		Quaternion rot = obj.transform.localRotation;
		Vector3 scl = obj.transform.localScale;
		obj.transform.parent = parentObj.transform;
		obj.transform.localPosition = pos;
		obj.transform.localRotation = rot;
		obj.transform.localScale = scl;
		
		return obj.AddComponent<GameMenuArrowContainer>();
	}
}
