/*
 * Selects no axis, or one of the X, Y and Z axes.
 */
namespace Fungus
{

public enum iTweenAxis
{
    None,
    X,
    Y,
    Z
}
}
