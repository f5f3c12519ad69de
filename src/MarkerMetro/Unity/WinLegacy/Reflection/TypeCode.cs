/*
 * Lists type codes for numeric primitives, Char, Boolean, String, DateTime, Decimal, Empty, DBNull
 * and Object; the values follow declaration order, so Byte is zero.
 */
namespace MarkerMetro.Unity.WinLegacy.Reflection
{
    public enum TypeCode
    {
        Byte,
        Int16,
        Int32,
        Int64,

        SByte,
        UInt16,
        UInt32,
        UInt64,

        Single,
        Double,

        Char,

        Boolean,
        String,

        DateTime,

        Decimal,

        Empty,

        DBNull,

        Object,
    }
}
