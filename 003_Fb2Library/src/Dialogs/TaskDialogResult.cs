namespace Fb2Library.Dialogs
{
	/// <summary>
	/// How a task dialog was closed: the button pressed (null when it was closed otherwise) and
	/// whether the verification box was checked.
	/// </summary>
	public class TaskDialogResult
	{
		private readonly TaskDialogButtonData buttonData;
		private readonly bool isVerified;

		public TaskDialogResult(TaskDialogButtonData buttonData, bool isVerified)
		{
			this.buttonData = buttonData;
			this.isVerified = isVerified;
		}

		public TaskDialogButtonData ButtonData
		{
			get { return buttonData; }
		}

		public TaskDialogButtons StandardButton
		{
			get { return buttonData != null ? buttonData.Button : TaskDialogButtons.None; }
		}

		public bool IsVerified
		{
			get { return isVerified; }
		}
	}
}
