/*
 * Holds only serialized references and a private flag that starts true. RequireComponent makes
 * Unity add an AnimClipController to any object this is placed on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(AnimClipController))]
public class ChangeByKeyboard : MonoBehaviour
{

    AnimClipController controller;
    public AnimClipController controllerwindow;
    public GameObject[] toHide;
    public GameObject toHideExtra;
    public int StartHideIndex = 1;
    public Light Sun;

    private bool sunMainMenu = true;
}
