/*
 * Hides its own GameObject as soon as the pointer enters it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HidableTooltip : MonoBehaviour, IPointerEnterHandler{
	public void OnPointerEnter(PointerEventData eventData){	
		this.gameObject.SetActive(false);
	}
}
