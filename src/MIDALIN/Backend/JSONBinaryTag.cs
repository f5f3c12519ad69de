/*
 * Assigns explicit codes one to seven to the array, class and value tags.
 */
namespace MIDALIN.Backend
{
    public enum JSONBinaryTag
    {
        Array = 1,
        Class = 2,
        Value = 3,
        IntValue = 4,
        DoubleValue = 5,
        BoolValue = 6,
        FloatValue = 7,
    }
}
