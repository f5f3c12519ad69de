namespace Fungus
{

/// Facing direction state.

public enum FacingDirection
{
    /// <summary>
    /// None is 0, so a fresh PortraitState faces None.
    /// </summary>
    None,
    Left,
    Right
}
}
