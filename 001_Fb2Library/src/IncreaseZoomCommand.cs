internal sealed class IncreaseZoomCommand : ZoomableViewCommand
{
	public override void Execute(object parameter)
	{
		View.IncreaseZoom();
	}

	/// <summary>
	/// The command is enabled only while View reports that zoom can still be increased.
	/// </summary>
	public override bool CanExecute(object parameter)
	{
		return View.CanIncreaseZoom;
	}
}
