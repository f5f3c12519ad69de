/*
 * Moves this input field's caret child by right and up the first time the field is selected. For
 * example, up 2 and right -1 moves (0,0) to (-1,2).
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CaretStick : MonoBehaviour, ISelectHandler
{
    private bool alreadyFixed = false;
    public float up;
    public float right;

    public void OnSelect(BaseEventData eventData)
    {
        if (alreadyFixed)
            return;

        alreadyFixed = true;

        string inputCaretName = gameObject.name + " Input Caret";

        // Expects a child named after this object plus " Input Caret" to exist by then.
        RectTransform caret = (RectTransform)transform.Find(inputCaretName);
        Vector2 size = caret.anchoredPosition;
        size.y += up;
        size.x += right;
        caret.anchoredPosition = size;
    }


}
