/*
 * Scrolls Content upward at CrawlingSpeed units per second, snapping it back to the position
 * captured in Awake whenever it rises past ResetYPosition or the component is re-enabled.
 */
using UnityEngine;

public class CreditsCrawling : MonoBehaviour
{
    public GameObject Content;
    public float CrawlingSpeed = 50.0f;
    public float ResetYPosition;

    private Vector3 startPos;

    private void Awake()
    {
        startPos = Content.transform.localPosition;
    }

    private void OnEnable()
    {
        Content.transform.localPosition = startPos;
    }

    void Update()
    {
        Content.transform.localPosition += Vector3.up * Time.deltaTime * CrawlingSpeed;

        if (Content.transform.localPosition.y > ResetYPosition)
        {
            Content.transform.localPosition = startPos;
        }
    }
}
