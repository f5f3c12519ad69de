using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Validates if the Text field has the specified value, invokes the OnValidationOk event
/// if so, othwerwise the OnValidationFail event.
/// </summary>
[RequireComponent(typeof(InputField))]
public class ValidateInputField : MonoBehaviour
{
    public string ValidationString;
    public bool CaseSensitive;

    public Button ValidationButton;

    public UnityEvent OnValidationOk;
    public UnityEvent OnValidationFail;

    //Caches the text Component
    private InputField input;

	
	void Start()
	{
        // Lowered once at Start, so later changes to ValidationString or CaseSensitive are not
        // picked up.
        string validation = CaseSensitive ? ValidationString : ValidationString.ToLower();
        
        input = GetComponent<InputField>();
        input.onValueChange.AddListener(s =>
        {
            // Ok or Fail fires on every edit, not only when the match result changes.
            if ((CaseSensitive && input.text.Equals(validation)) || (!CaseSensitive && input.text.ToLower().Equals(validation)))
            {
                OnValidationOk.Invoke();
            }
            else
            {
                OnValidationFail.Invoke();
            }
        });
	}

}
