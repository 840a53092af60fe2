/*
 * An options page that either accepts or rejects its pending changes.
 */
using System.Windows;

namespace Fb2Library
{
	public interface IOptionsPage
	{
		void AcceptChanges();

		void RejectChanges();
	}
}
