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
        Public = 16,
        Instance = 4,
        InvokeMethod = 256,
        NonPublic = 32,
        Static = 8,
        FlattenHierarchy = 64,
        DeclaredOnly = 2, // Only member which declared on this type (not include inherited member).
        IgnoreCase = 1, // ignore SearchName's Case.
    }
}
