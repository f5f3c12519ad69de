/*
 * Makes this GameObject the EventSystem's selected object when SetFocus is called.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AutoFocuser : MonoBehaviour
{

    public void SetFocus()
    {
        EventSystem.current.SetSelectedGameObject(this.gameObject, null);
    }

}
