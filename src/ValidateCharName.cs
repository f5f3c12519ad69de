/*
 * Filters and checks a name typed into this object's InputField: each keystroke is limited to
 * letters, digits, hyphens and spaces under a length cap, and each change enables or disables the
 * submit control.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class ValidateCharName : MonoBehaviour
{

    public GameObject SubmitField;
    private Button SubmitFieldButton;
    /// <summary>
    /// If this is true and SubmitField has a Button, only that Button's interactable flag toggles;
    /// otherwise SubmitField itself is shown or hidden.
    /// </summary>
    public bool DeinteractIfButton = true;

    void OnEnable()
    {
        GetComponent<InputField>().text = "";
    }

    void Start()
    {
        if (DeinteractIfButton && SubmitField.GetComponent<Button>() == null)
            DeinteractIfButton = false;
        else if (DeinteractIfButton)
            SubmitFieldButton = SubmitField.GetComponent<Button>();

        var component = GetComponent<InputField>();
        component.onValidateInput += Validation;

        GetComponent<InputField>().onValueChange.AddListener(delegate (string s)
        {                                               //en: Input validation, min 2 chars
            // Needs runs of letters or digits joined by single characters from [-| ]: "Anne-Marie"
            // matches, but "Anne--Marie" does not.
            var regex = Regex.Match(s, "^(\\p{L}|[0-9])+([-| ](\\p{L}|[0-9])+)*$");
            if (!DeinteractIfButton)
                if (s.Length > 1 && regex.Success) {
                    SubmitField.SetActive(true);
                }
                else {
                    SubmitField.SetActive(false);
                }
            else
            if (s.Length > 1 && regex.Success)
                SubmitFieldButton.interactable = true;
            else
                SubmitFieldButton.interactable = false;
        });
    }

    private static char Validation(string input, int index, char added)  //en: Only letters, digits, hyphens and spaces
    {
        // Builds the text as it would be after the insertion; for example, input "Ana", index 3
        // and added 'x' give "Anax".
        string resulting = input.Substring(0, index) + added + (index >= input.Length ? "" : input.Substring(index));
        var regex = Regex.Match(resulting, @"^(\p{L}|-| |[0-9])*$");

        // Caps the result at 29 characters; returning '\0' drops the keystroke.
        if (resulting.Length + 1 <= 30 && regex.Success)
            return added;
        else
            return '\0';

    }
}
