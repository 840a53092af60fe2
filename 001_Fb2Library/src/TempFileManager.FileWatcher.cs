using Fb2Library.Services;

/// <summary>
/// The directory watcher's reference counting (it watches while any registered file of its directory
/// is referenced) and the temp file's Changed raisers.
/// </summary>
internal sealed partial class TempFileManager
{
  private sealed partial class FileWatcher
  {
    private int references;

    public void IncrementReferences()
    {
      lock (this.tempLinksLock)
      {
        if (++this.references == 1)
        {
          this.EnableRaisingEvents = true;
        }
      }
    }

    public void DecrementReferences()
    {
      lock (this.tempLinksLock)
      {
        if (this.references > 0 && --this.references == 0)
        {
          this.EnableRaisingEvents = false;
        }
      }
    }
  }

  private sealed partial class TempFile
  {
    private void OnChanged()
    {
      this.OnChanged(new FileChangedEventArgs());
    }

    private void OnChanged(FileChangedEventArgs e)
    {
      var handler = this.changed;
      if (handler != null)
      {
        handler(this, e);
      }
    }
  }
}
