/*
 * Lets the player turn this object about the world up axis within ±40 degrees by dragging with the
 * left mouse button, and move it and the camera rig together along world forward with the scroll
 * wheel. Start records both transforms for Reset. A drag starts only while the pointer is inside
 * the target camera's viewport, but it continues until the button is released.
 */
using UnityEngine;

public class CharacterMouseInteraction : MonoBehaviour
{
    /// <summary>
    /// Yaw limit in degrees either side of zero. Because eulerAngles.y wraps, the allowed yaw is
    /// 0–40 plus 320–360.
    /// </summary>
    private const int MAX_ROT = 40;
    /// <summary>
    /// Width of the band just past each limit that counts as being at the stop.
    /// </summary>
    private const int ROT_EPS = 10;

    public Camera targetCamera;
    public GameObject cameraSet;

    private bool rotateAround;
    /// <summary>
    /// Number of one-unit steps backward from the start, kept within 0 to 7.
    /// </summary>
    private int zoom;

    private Vector3 initPos;
    private Quaternion initRot;
    
    private Vector3 camInitPos;
    private Quaternion camInitRot;
    
    private void Start()
    {
        this.initPos = this.transform.position;
        this.initRot = this.transform.rotation;
        
        this.camInitPos = cameraSet.transform.position;
        this.camInitRot = cameraSet.transform.rotation;
        
        zoom = 0;
    }

    /// <summary>
    /// Restores the transforms captured in Start; calling it before Start has run would apply
    /// default values. The editor's own Reset message, sent outside play mode, does nothing.
    /// </summary>
    public void Reset()
    {
        if (!Application.isPlaying) return;
        this.transform.position = initPos;
        this.transform.rotation = initRot;
        cameraSet.transform.rotation = camInitRot;
        cameraSet.transform.position = camInitPos;

        // Keeps the step count in line with the restored positions.
        zoom = 0;
    }

    void Update()
    {
        if (this.targetCamera.gameObject.activeSelf)
        {
            if (targetCamera.pixelRect.Contains(Input.mousePosition))
            {
                if (Input.GetMouseButtonDown(0))
                {
                    rotateAround = true;
                }

                // Both objects move by the same amount so the camera keeps its offset from this
                // object.
                if (Input.GetAxis("Mouse ScrollWheel") > 0 && zoom > 0)
                {
                    this.transform.position += Vector3.forward * 1;
                    cameraSet.transform.position += Vector3.forward * 1;
                    zoom--;
                }
                else if (Input.GetAxis("Mouse ScrollWheel") < 0 && zoom < 7)
                {
                    this.transform.position += Vector3.forward * -1;
                    cameraSet.transform.position += Vector3.forward * -1;
                    zoom++;
                }
            }
        }

        if (rotateAround)
        {
            // Negative Mouse X raises yaw, so it is blocked at 40–50. Positive Mouse X lowers yaw,
            // so it is blocked at 310–320.
            if (Input.GetAxis("Mouse X") < 0 && (this.transform.eulerAngles.y >= MAX_ROT && this.transform.eulerAngles.y <= (MAX_ROT + ROT_EPS))
                || Input.GetAxis("Mouse X") > 0 && this.transform.eulerAngles.y <= (360 - MAX_ROT) && this.transform.eulerAngles.y >= (360 - (MAX_ROT + ROT_EPS)))
            {
                // At the stop: no further turn that way.
            }
            else
            {
                transform.Rotate(Vector3.up, -(Input.GetAxis("Mouse X") * 8));

                // A yaw of 35 with Mouse X -1 turns by +8 to 43, lands in the band and is set to
                // 40. Snapping also zeroes the x and z angles.
                if (transform.eulerAngles.y < (360 - MAX_ROT) && transform.eulerAngles.y >= (360 - (MAX_ROT + ROT_EPS)))
                {
                    transform.eulerAngles = new Vector3(0, (360 - MAX_ROT), 0);
                }
                else if (transform.eulerAngles.y > MAX_ROT && transform.eulerAngles.y <= (MAX_ROT + ROT_EPS))
                {
                    transform.eulerAngles = new Vector3(0, MAX_ROT, 0);
                }
                else
                {
                    // A turn wider than the band, such as Mouse X -2 from 38 giving 54, is clamped
                    // by drag direction.
                    if (transform.eulerAngles.y > (MAX_ROT + ROT_EPS) && transform.eulerAngles.y < (360 - (MAX_ROT + ROT_EPS)))
                    {
                        if (Input.GetAxis("Mouse X") < 0)
                        {
                            transform.eulerAngles = new Vector3(0, MAX_ROT, 0);
                        }
                        else
                        {
                            transform.eulerAngles = new Vector3(0, (360 - MAX_ROT), 0);
                        }

                    }
                }
            }
        }

        // The drag ends on release, wherever the pointer is.
        if (rotateAround && !Input.GetMouseButton(0))
        {
            rotateAround = false;
        }
    }
}
