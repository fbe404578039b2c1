/*
 * Declares callbacks for left and right button press, release and click, each taking the event
 * system's PointerEventData.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/***
 * Interface for FlexEvent click tracking
 */
public interface IFlexClick
{
	void OnLeftDown(PointerEventData eventData);
	void OnLeftUp(PointerEventData eventData);
	
	void OnRightDown(PointerEventData eventData);
	void OnRightUp(PointerEventData eventData);
	
	void OnLeftClick(PointerEventData eventData);
	void OnRightClick(PointerEventData eventData);
}
