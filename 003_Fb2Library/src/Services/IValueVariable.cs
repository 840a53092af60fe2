/*
 * A variable whose Value redeclares the IVariable getter with a setter, and which reports whether
 * it is read-only.
 */
namespace Fb2Library.Services
{
	public interface IValueVariable : IVariable
	{
		new string Value { get; set; }
		bool IsReadOnly { get; }
	}
}
