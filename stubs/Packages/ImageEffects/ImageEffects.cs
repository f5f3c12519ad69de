// Stand-in for Unity's Standard Assets image effects: camera components that are only switched on
// and off here, as nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Antialiasing : MonoBehaviour { }
    public class ScreenSpaceAmbientObscurance : MonoBehaviour { }
    public class ScreenSpaceAmbientOcclusion : MonoBehaviour { }
    public class SunShafts : MonoBehaviour { }
    public class VignetteAndChromaticAberration : MonoBehaviour { }
}
