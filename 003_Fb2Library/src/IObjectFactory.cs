/*
 * Creates an instance of whatever type T the caller requests.
 */
using System.Windows;
using Fb2Library.Config;
using Fb2Library.Data;
using Fb2Library.Dialogs;
using Fb2Library.Import;

namespace Fb2Library
{
	public interface IObjectFactory
	{
		T Create<T>();
	}
}
