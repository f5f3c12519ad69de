/*
 * Plays a hover clip when the pointer enters this UI element and a click clip when it is clicked.
 * Both go through one AudioSource found by name at Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonAudio : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler
{
    public AudioClip mouseEnterClip;
    public AudioClip mouseClickClip;

    /// <summary>
    /// Static, so every instance shares it. Assigning a new clip and calling Play cuts off whatever
    /// the source was playing.
    /// </summary>
    private static AudioSource source;

    private void Start()
    {
        source = GameObject.Find("AudioSFX").GetComponent<AudioSource>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        source.clip = mouseEnterClip;
        source.Play();

    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Do stuff when clicked
        source.clip = mouseClickClip;
        source.Play();
    }
}
