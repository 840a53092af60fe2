/*
 * A registered temporary file that reports changes and can be refreshed, released or removed.
 */
using System;

namespace Fb2Library.Services
{
	public interface ITempFile
	{
		void Remove();

		bool IsChanged { get; }
		string Filename { get; }

		event EventHandler<FileChangedEventArgs> Changed;

		void Refresh();
		void Release();
	}
}
