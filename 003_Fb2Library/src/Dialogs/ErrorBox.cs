namespace Fb2Library.Dialogs
{
	/// <summary>
	/// A task dialog for errors: the error icon, the error's text as expansion content.
	/// </summary>
	public class ErrorBox : TaskDialog
	{
		public ErrorBox()
		{
			MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Error);
		}
	}
}
