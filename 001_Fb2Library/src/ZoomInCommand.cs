/*
 * Command that zooms a view in: it calls IncreaseZoom, is enabled only while CanIncreaseZoom
 * holds, and re-raises CanExecuteChanged whenever that flag changes.
 */
using Fb2Library;

internal sealed class ZoomInCommand : ZoomableViewCommand
{
	public ZoomInCommand(IZoomableView view)
		: base(view)
	{
		view.CanIncreaseZoomChanged += OnCanIncreaseZoomChanged;
	}

	private void OnCanIncreaseZoomChanged(object sender, System.EventArgs e)
	{
		RaiseCanExecuteChanged();
	}

	public override void Execute(object parameter)
	{
		View.IncreaseZoom();
	}

	public override bool CanExecute(object parameter)
	{
		return View.CanIncreaseZoom;
	}
}
