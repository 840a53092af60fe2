/*
 * Sets the view's zoom from a double parameter and exposes the current zoom as a bindable value.
 * The constructor forwards the view's ZoomChanged as BindableValueChanged and its CanZoomChanged
 * as CanExecuteChanged, so bound controls follow the view.
 */
using System;
using Fb2Library;
using Fb2Library.Commands;

internal sealed class ZoomCommand : ZoomableViewCommand, IBindable
{
    public ZoomCommand(IZoomableView view)
        : base(view)
    {
        view.ZoomChanged += delegate { RaiseValueChanged(); };
        view.CanZoomChanged += delegate { RaiseCanExecuteChanged(); };
    }

    public event EventHandler BindableValueChanged;

    public object BindableValue
    {
        get
        {
            return View.Zoom;
        }
    }

    protected void RaiseValueChanged()
    {
        // The handler is copied to a local first, so an unsubscribe between the null check and the
        // call cannot leave a null delegate.
        EventHandler handler = BindableValueChanged;
        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }

    public override void Execute(object parameter)
    {
        // Any parameter that is not a boxed double, including a boxed int, is ignored.
        if (parameter is double)
        {
            IZoomableView view = View;
            view.Zoom = (double)parameter;
        }
    }

    public override bool CanExecute(object parameter)
    {
        return View.CanZoom;
    }
}
