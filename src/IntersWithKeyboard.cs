/*
 * Lets the arrow keys move the EventSystem's selection through a fixed list of UI objects,
 * skipping inactive ones and wrapping at both ends. currSelected keeps the position between
 * frames, and BlurUI clears both the selection and that position.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class IntersWithKeyboard : MonoBehaviour {

    [SerializeField]
	private GameObject[] Interactions;
    [SerializeField]
    private EventSystem EvSys;
    
    private int currSelected = -1;

    public void BlurUI()
    {
        EvSys.SetSelectedGameObject(null);
        currSelected = -1;
    }
    void Update () {
        if (Input.GetKeyDown(KeyCode.DownArrow) && System.Array.Exists(Interactions, i => i.activeSelf))
        {
            // Wraps to index 0 after the last entry; starting from -1 the first press selects
            // entry 0. Nothing happens if no entry is active.
            do { currSelected = (currSelected+1) % Interactions.Length; }
            while (!Interactions[currSelected].activeSelf);
            EvSys.SetSelectedGameObject(Interactions[currSelected]);
        }
        if (Input.GetKeyDown(KeyCode.UpArrow) && System.Array.Exists(Interactions, i => i.activeSelf))
        {
            // Decrements first, then wraps. From -1 the first Up press lands on the last entry;
            // with three entries, a press from 0 goes to -1 and wraps to 2.
            do { currSelected = (currSelected -= 1) < 0 ? Interactions.Length-1 : currSelected; }
            while (!Interactions[currSelected].activeSelf);
            EvSys.SetSelectedGameObject(Interactions[currSelected]);
        }
    }
}
