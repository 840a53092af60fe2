/*
 * A named string value; its Name is marked as not to be localized.
 */
using System.ComponentModel;

namespace Fb2Library.Services
{
	public interface IVariable
	{
		[Localizable(false)]
		string Name { get; }

		string Value { get; }
	}
}
