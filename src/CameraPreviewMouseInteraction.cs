/*
 * Lets a mouse drag inside the active preview camera's viewport step the preview animation frame
 * by frame. Playback resumes once the button has been released for about two seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CameraPreviewMouseInteraction : MonoBehaviour
{
    private Camera targetCamera;
    private bool rotateAround = false;

    public AnimClipController PreviewController;

    private float resumeTime;

    void Start()
    {
        this.targetCamera = this.GetComponent<Camera>();
    }

    void Update()
    {
        if (targetCamera.gameObject.activeSelf)
        {
            if (targetCamera.pixelRect.Contains(Input.mousePosition))
            {
                if (Input.GetMouseButtonDown(0) && !rotateAround)
                {
                    // Resume after 2 seconds
                    StopCoroutine("Resume");
                    // Restarting by name cancels a countdown left over from an earlier drag.
                    StartCoroutine("Resume");
                    this.rotateAround = true;
                }
            }
        }

        // resumeTime is reset every frame while dragging, so the countdown only advances after
        // release. Past a 0.15 dead zone, dragging right steps back and dragging left steps
        // forward.
        if (rotateAround)
        {
            resumeTime = 0f;

            if (Input.GetAxis("Mouse X") > 0.15)// Dragging to the right
            {
                PreviewController.PreviousFrame();
            }
            else if (Input.GetAxis("Mouse X") < -0.15) // Dragging to the left
            {
                PreviewController.NextFrame();
            }
        }

        if (rotateAround && !Input.GetMouseButton(0))
        {
            this.rotateAround = false;
        }
    }

    IEnumerator Resume()
    {
        float startTime = Time.timeSinceLevelLoad;

        resumeTime = 0f;

        // Adds each frame's elapsed time. For example, at 60 fps about 120 frames pass after
        // release before Play.
        while (resumeTime < 2f)
        {
            resumeTime += Time.timeSinceLevelLoad - startTime;
            
            startTime = Time.timeSinceLevelLoad;

            yield return new WaitForEndOfFrame();
        }

        PreviewController.Play();

        yield break;
    }
}
