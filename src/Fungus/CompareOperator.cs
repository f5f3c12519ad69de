/*
 * Lists six comparison operators, from Equals to GreaterThanOrEquals.
 */
namespace Fungus
{

    public enum CompareOperator
    {
        Equals,
        NotEquals,
        LessThan,
        GreaterThan,
        LessThanOrEquals,
        GreaterThanOrEquals
    }
}
