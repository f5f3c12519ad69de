/*
 * Names common shader texture properties such as _MainTex and _BumpMap, plus an Other value for
 * the rest.
 */
namespace GARRITIX
{
    [System.Serializable]
    public enum CommonShaderProperties
    #region ENUM
    {
        _MainTex,
        _BumpMap,
        _Cube,
        _DecalTex,
        _Detail,
        _ParallaxMap,
        Other
    }
    #endregion
}
