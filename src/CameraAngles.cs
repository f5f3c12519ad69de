using UnityEngine;

public class CameraAngles : MonoBehaviour
{

    public Camera[] angles;
	public int onCam; // Angle currently showing
    
    void Update()
    {
        // "[V]iew"
        if (Input.GetKeyDown("v")) {
            // Deactivate current camera
            angles[onCam].enabled = false;
            // Increase index
            onCam++;
            // Not last camera in array
            if (onCam != angles.Length) {
                // Activate next camera
                angles[onCam].enabled = true;
            }
            // Last camera in array, reset index and return to first cam
            else {
                // Wraps back to the first camera, so with three cameras the order runs 0, 1, 2, 0.
                onCam = 0;
				angles[0].enabled = true;
            }
        }
    }
}
