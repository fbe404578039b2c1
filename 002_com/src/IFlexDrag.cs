/*
 * Declares drag callbacks; OnDragEnd is the only one without event data.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/***
 * Interface for FlexEvent drag tracking
 */
public interface IFlexDrag
{
	void OnBeginDrag(PointerEventData eventData);
	void OnDragEnd();
	void OnEndDrag(PointerEventData eventData);
	void OnDrag(PointerEventData eventData);
}
