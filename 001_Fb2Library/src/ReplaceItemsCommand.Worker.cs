using System.ComponentModel;

internal sealed partial class ReplaceItemsCommand
{
	private sealed partial class ReplaceEntriesClosure
	{
		/// <summary>
		/// Writes the selected duplicates over the library books they duplicate.
		/// </summary>
		public void DoWork(object sender, DoWorkEventArgs e)
		{
			ViewCapture.View.ViewModel.ReplaceItems(Entries, new NullTaskToken());
		}
	}

	private sealed partial class ReplaceWorkerClosure
	{
		public void WorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			Progress.Stop();
		}
	}
}
