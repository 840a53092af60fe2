using System.ComponentModel;

internal sealed partial class ReprocessItemsCommand
{
	private sealed partial class ReprocessEntriesClosure
	{
		/// <summary>
		/// Runs the selected entries through the import again, as if they were new.
		/// </summary>
		public void DoWork(object sender, DoWorkEventArgs e)
		{
			ViewCapture.View.ViewModel.Reprocess(Entries, new NullTaskToken());
		}
	}

	private sealed partial class ReprocessWorkerClosure
	{
		public void WorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			Progress.Stop();
		}
	}
}
