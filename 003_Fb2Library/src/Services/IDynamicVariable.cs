/*
 * A variable that can only be read; its Value redeclares the IVariable getter with the same string
 * type.
 */
namespace Fb2Library.Services
{
	public interface IDynamicVariable : IVariable
	{
		new string Value { get; }
	}
}
