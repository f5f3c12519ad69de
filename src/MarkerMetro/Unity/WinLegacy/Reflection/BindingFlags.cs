using System;

namespace MarkerMetro.Unity.WinLegacy.Reflection
{
    [Flags]
    public enum BindingFlags
    {
        /// <summary>
        /// Default is 0, so an unset value reads as Default.
        /// </summary>
        Default = 0,
        Public = 1,
        Instance = 2,
        InvokeMethod = 3,
        NonPublic = 4,
        Static = 5,
        FlattenHierarchy = 6,
        DeclaredOnly = 7, // Only member which declared on this type (not include inherited member).
        IgnoreCase = 8, // ignore SearchName's Case.
    }
}
