namespace Fungus
{


/// Dialog input listener interface.

public interface IDialogInputListener
{

    void OnNextLineEvent();
}
}
