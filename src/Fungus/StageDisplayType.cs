namespace Fungus
{


/// Type of portrait display on stage.

public enum StageDisplayType
{
    /// <summary>
    /// Values 0 to 4 line up with DisplayType by number, with Swap where Replace is.
    /// </summary>
    None,
    Show,
    Hide,
    Swap,
    MoveToFront,
    UndimAllPortraits,
    DimNonSpeakingPortraits
}
}
