using UnityEngine;
using UnityEngine.UI;
using Fungus;

public class UpdateDoneButton : MonoBehaviour
{

    //en: From input field to Fungus variable
    //it: Da campo di input a variabile Fungus
    public Flowchart MainFC;
    public InputField t;

    public void FungusValidation()
    {
        // Set before broadcasting so the variable already holds the text when ValidateName goes
        // out.
        MainFC.SetStringVariable("name", t.text);
        Flowchart.BroadcastFungusMessage("ValidateName");
    }
}
