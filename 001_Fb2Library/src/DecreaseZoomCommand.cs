/*
 * Exposes an IZoomableView's zoom-out action as a command whose availability follows the view's
 * CanDecreaseZoom flag.
 */
using System;
using Fb2Library;

internal sealed class DecreaseZoomCommand : ZoomableViewCommand
{
    public DecreaseZoomCommand(IZoomableView view)
        : base(view)
    {
        // Subscribing here forwards each change in the view's zoom-out availability through
        // RaiseCanExecuteChanged.
        view.CanDecreaseZoomChanged += OnZoomChanged;
    }

    private void OnZoomChanged(object sender, EventArgs e)
    {
        RaiseCanExecuteChanged();
    }

    #region Public methods

    public override void Execute(object parameter)
    {
        View.DecreaseZoom();
    }

    public override bool CanExecute(object parameter)
    {
        return View.CanDecreaseZoom;
    }

    #endregion
}
