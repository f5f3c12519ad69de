/*
 * Distinguishes two variable scopes, Private and Public.
 */
namespace Fungus
{
	public enum VariableScope
	{
		Private,
		Public,
	}
}
