using UnityEngine;
using UnityEngine.EventSystems;

/***
 * Interface for FlexEvent pointer interaction tracking
 */
public interface IFlexPointer
{
	/// <summary>
	/// Enter and exit take the same PointerEventData as Unity's EventSystems.
	/// </summary>
	void OnPointerEnter(PointerEventData eventData);
	void OnPointerExit(PointerEventData eventData);
}
