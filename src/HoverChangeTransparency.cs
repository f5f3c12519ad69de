/*
 * Makes a UI Image fully opaque while the pointer is over it and restores a translucent color when
 * the pointer leaves. Start takes the image's initial color as the translucent state and builds an
 * opaque copy of it; the Transparency setter can later replace the translucent alpha.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;

public class HoverChangeTransparency : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private Image refImg;
    private Color opaqueColor;
    private Color transparentColor;

    public Image publicRefImage;

    #region Setters & Getters for Private Variables
    public float Transparency
    {
        get
        {
            return transparentColor.a;
        }
        set
        {
            // Resolved locally so the setter works even before Start has assigned the field.
            Image refImg;
            if (publicRefImage != null){
                refImg = publicRefImage;
            }
            else{
                refImg = GetComponent<Image>();
            }

            Color initialColor = refImg.color;
            
            initialColor.a = value;

            // Only the alpha changes here; hovering still shows the RGB captured in Start.
            transparentColor = initialColor;
            refImg.color = transparentColor;
        }
    }

    #endregion

    public void Start()
    {
        if (publicRefImage != null)
        {
            refImg = publicRefImage;
        }
        else
        {
            refImg = GetComponent<Image>();
        }

        Color startColor = refImg.color;
        opaqueColor = new Color(startColor.r, startColor.g, startColor.b, 1.0f);

        transparentColor = startColor;
    }

    public void OnPointerEnter(PointerEventData eventData) // When mouse moves over the card
    {
        refImg.color = opaqueColor;
    }

    public void OnPointerExit(PointerEventData eventData)  // When mouse moves out of card
    {
        refImg.color = transparentColor;
    }

}
