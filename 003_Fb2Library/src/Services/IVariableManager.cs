/*
 * Substitutes variables in a string, with an option to ignore errors.
 */
namespace Fb2Library.Services
{
	public interface IVariableManager
	{
		string Substitute(string value);
		string Substitute(string value, bool ignoreErrors);
	}
}
