/*
 * Orbits the camera around target while the left button stays held after a press inside the
 * viewport, and moves it one unit along its forward axis per scroll step. zoom counts steps backed
 * out and stays within 0 to 7.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Camera))]
public class CameraInteraction : MonoBehaviour
{
    private Camera targetCamera;
    private Rect cameraRect;
    public Transform target; // select via inspector
    private bool rotateAround = false;
    private int zoom = 0;

    void Start()
    {
        this.targetCamera = this.GetComponent<Camera>();
        // Captured once, so later viewport or screen-size changes are not picked up by the hit
        // test.
        this.cameraRect = new Rect(this.targetCamera.pixelRect);
    }

    void Update()
    {
        if (this.cameraRect.Contains(Input.mousePosition))
        {
            if (Input.GetMouseButtonDown(0))
            {
                this.rotateAround = true;
            }

            // scroll up (forward)
            if (Input.GetAxis("Mouse ScrollWheel") > 0 && zoom > 0)
            {
                targetCamera.transform.localPosition += targetCamera.transform.forward * 1f;
                zoom--;
            }
            // scroll down (back)
            else if (Input.GetAxis("Mouse ScrollWheel") < 0 && zoom < 7)
            {
                targetCamera.transform.position += targetCamera.transform.forward * -1f;
                zoom++;
            }
        }


        if (rotateAround)
        {
            // Each unit of horizontal mouse movement turns 5 degrees about the world up axis
            // through target.
            targetCamera.transform.RotateAround(target.position, Vector3.up, 5f * Input.GetAxis("Mouse X"));
        }


        // Rotation continues even if the mouse leaves the viewport, until the button is released.
        if (rotateAround && !Input.GetMouseButton(0))
        {
            this.rotateAround = false;
        }

    }

}
