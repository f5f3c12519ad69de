/// <summary>
/// Lists three sound categories, SFX, AMBIENT and BGM, numbered zero to two.
/// </summary>
public enum SoundSource {
    SFX, AMBIENT, BGM
}
