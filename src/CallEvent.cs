/*
 * Raises the inspector-assigned UnityEvent whenever its private parameterless Invoke method is
 * called.
 */
using UnityEngine;
using UnityEngine.Events;

public class CallEvent : MonoBehaviour {
    public UnityEvent ev;

    void Invoke()
    {
        ev.Invoke();
    }
	
}
