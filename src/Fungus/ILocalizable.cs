namespace Fungus
{


/// Implemented by all components that can participate in the localization system.

public interface ILocalizable
{

    string GetStandardText();
    
    void SetStandardText(string standardText);

    string GetDescription();

    string GetStringId();
}
}
