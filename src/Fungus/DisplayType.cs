namespace Fungus
{


/// Type of portrait display on stage.

public enum DisplayType
{
    /// <summary>
    /// None is 0, so an unset DisplayType reads as None.
    /// </summary>
    None,
    Show,
    Hide,
    Replace,
    MoveToFront
}
}
