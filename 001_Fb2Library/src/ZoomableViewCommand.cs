/*
 * Base for commands that act on a zoomable view. It holds a required view, leaves Execute and
 * CanExecute to subclasses, and lets them tell bound controls to re-query through
 * RaiseCanExecuteChanged.
 */
using System;
using System.Threading;
using System.Windows.Input;
using Fb2Library;

internal abstract class ZoomableViewCommand : ICommand
{
	private EventHandler canExecuteChanged;

	private readonly IZoomableView view;

	public IZoomableView View
	{
		get
		{
			return this.view;
		}
	}

	/// <summary>
	/// A null view throws, so View is never null afterwards.
	/// </summary>
	protected ZoomableViewCommand(IZoomableView view)
	{
		if (view == null)
		{
			throw new ArgumentNullException(StringTable.ejy(2004206429));
		}
		this.view = view;
	}

	protected void RaiseCanExecuteChanged()
	{
		// Reading the field into a local once means a concurrent remove cannot null it between the
		// check and the call.
		EventHandler handler = this.canExecuteChanged;
		if (handler != null)
		{
			handler(this, EventArgs.Empty);
		}
	}

	public event EventHandler CanExecuteChanged
	{
		add
		{
			EventHandler eventHandler = this.canExecuteChanged;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
				// Publishes the combined delegate only if the field still holds the snapshot;
				// otherwise it retries with the newer value, so concurrent subscriptions are not
				// lost.
				eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.canExecuteChanged, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler eventHandler = this.canExecuteChanged;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				// Same retry loop as add; removing the last handler leaves the field null.
				EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.canExecuteChanged, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	public abstract void Execute(object parameter);

	public abstract bool CanExecute(object parameter);
}
