/*
 * Colours this object's Image by the sign of its local scale on one chosen axis: Positive above
 * zero, Negative otherwise. A bar flipped by a negative scale therefore changes colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class BalanceColorBar : MonoBehaviour
{

    public enum Axis { X = 0, Y = 1, Z = 2 }

    public Color Positive;
    public Color Negative;
    public Axis axis;

    /// <summary>
    /// Must be called again whenever the scale changes. A scale of exactly 0 gets Negative, e.g. x
    /// = -0.3 or 0 gives Negative.
    /// </summary>
    public void BalanceColor()
    {
        switch (axis)
        {
            case Axis.X:
                if (gameObject.transform.localScale.x > 0f)
                    GetComponent<Image>().color = Positive;
                else
                    GetComponent<Image>().color = Negative;
                break;
            case Axis.Y:
                if (gameObject.transform.localScale.y > 0f)
                    GetComponent<Image>().color = Positive;
                else
                    GetComponent<Image>().color = Negative;
                break;
            case Axis.Z:
                if (gameObject.transform.localScale.z > 0f)
                    GetComponent<Image>().color = Positive;
                else
                    GetComponent<Image>().color = Negative;
                break;
        }

    }

}
