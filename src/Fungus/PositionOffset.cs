namespace Fungus
{



public enum PositionOffset
/// Stage position offset from the current character position.

{
    /// <summary>
    /// None is 0 and is the default value.
    /// </summary>
    None,
    OffsetLeft,
    OffsetRight
}
}
