using UnityEngine;
using UnityEngine.UI;

namespace Fungus
{


/// Each state is a snapshot of the desired state of the stage.

public struct PortraitState
{
    /// <summary>
    /// Value type: changing a copy leaves the stored state unchanged.
    /// </summary>
    public bool onScreen;
    public bool dimmed;
    public DisplayType display;
    public Sprite portrait;
    public RectTransform position;
    public FacingDirection facing;
    public Image portraitImage;
}
}
