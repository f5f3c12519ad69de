/*
 * Deactivates the GameObject it is attached to whenever Disable is called.
 */
using UnityEngine;

public class DisableSelf : MonoBehaviour
{
    public void Disable(){
        this.gameObject.SetActive(false);
    }
}
