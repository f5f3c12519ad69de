/*
 * Sets this camera's viewport y and height from the reference camera's aspect ratio each time it
 * is enabled. About 1.78 (16:9) restores the values read in Awake, 1.6 (16:10) uses the inspector
 * values, and any other ratio leaves the viewport unchanged.
 */
using UnityEngine;

public class ChangeCamWithRatio : MonoBehaviour
{
    private float Y_16_9 = 0f;
    private float H_16_9 = 0f;

    [Header("UI Camera")]
    public Camera ReferenceCamera;
    private float lastAspect = 0f;

    private Camera cam;

    [Header("16:10")]
    public float Y_16_10 = 1f;
    public float H_16_10 = 1f;

    void Awake()
    {
        cam = GetComponent<Camera>();
        Y_16_9 = cam.rect.y;
        H_16_9 = cam.rect.height;
    }

    void OnEnable()
    {
        // Skipped when the aspect equals the last one seen, so an unchanged ratio costs nothing.
        if (ReferenceCamera.aspect != lastAspect)
        {
            lastAspect = ReferenceCamera.aspect;

            Rect r = new Rect(cam.rect);

            // 16:9
            if (lastAspect > 1.7f && lastAspect < 1.8f)
            {
                r.y = Y_16_9;
                r.height = H_16_9;
            }
            else if (lastAspect > 1.59f && lastAspect < 1.61f)// 16:10
            {
                r.y = Y_16_10;
                r.height = H_16_10;
            }

            cam.rect = r;

        }
    }
}
