// Stand-in for the iTween package: a tween is done at once. ScaleTo leaves the object at its target
// scale; punches and shakes end where they began, so they leave the object as it was.
using UnityEngine;

public class iTween : MonoBehaviour
{
    public static void ScaleTo(GameObject target, Vector3 scale, float time) { target.transform.localScale = scale; }
    public static void PunchScale(GameObject target, Vector3 amount, float time) { }
    public static void PunchRotation(GameObject target, Vector3 amount, float time) { }
    public static void ShakePosition(GameObject target, Vector3 amount, float time) { }
}
