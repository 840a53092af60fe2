/*
 * Tracks registered files in a case-insensitive concurrent map keyed by full path. Each directory
 * that holds a tracked file shares a FileWatcher, and creating a TempFile adds a reference to it
 * while Remove or Release drops one. A watcher event for a tracked path sets that TempFile's
 * IsChanged flag, which raises its Changed event. If the handler completes the event args, the
 * stored write-time and length snapshot is refreshed. Without a forced flag, IsChanged compares
 * the file on disk with that snapshot.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading;
using Fb2Library.Services;

/// <summary>
/// Provides methods that control how the application manages temporary files
/// </summary>
[Export(typeof(ITempFileManager))]
internal sealed partial class TempFileManager : ITempFileManager
{
  /// <summary>
  /// Keys are paths after relative names without a directory have been joined to the current
  /// directory, and lookups ignore case.
  /// </summary>
  private readonly ConcurrentDictionary<string, TempFile> tempFileLinks = 
    new ConcurrentDictionary<string, TempFile>(StringComparer.InvariantCultureIgnoreCase);

  /// <summary>
  /// Keyed by directory path with the default, case-sensitive comparer.
  /// </summary>
  private readonly ConcurrentDictionary<string, FileWatcher> directoryWatchers =
   new ConcurrentDictionary<string, FileWatcher>();

  /// <summary>
  /// Initializes a new instance of the <see cref="TempFileManager"/> class.
  /// </summary>
  public TempFileManager()
  {
  }

  private FileWatcher CreateWatcher(string directory)
  {
    var fsw = new FileWatcher(directory);
    // Size and LastWrite are included so that rewriting a file's content raises Changed, not only
    // renames.
    fsw.NotifyFilter = NotifyFilters.FileName
                     | NotifyFilters.Size
                     | NotifyFilters.LastWrite
                     | NotifyFilters.CreationTime;
    fsw.Changed += this.OnWatcherChanged;

    return fsw;
  }

  private void OnWatcherChanged(object sender, FileSystemEventArgs e)
  {
    TempFile tempLink;
    // Events for files that were never registered, or were already removed, are ignored.
    if (this.tempFileLinks.TryGetValue(e.FullPath, out tempLink))
    {
      tempLink.IsChanged = true;
    }
  }

  public ITempFile RegisterFile(string path)
  {
    if (path == null)
    {
      throw new ArgumentNullException("path");
    }

    if (!File.Exists(path))
    {
      throw new FileNotFoundException();
    }

    var dir = Path.GetDirectoryName(path);
    // For example, "book.fb2" has an empty directory part, so it becomes a full path under the
    // current directory, which keeps keys in the same full-path form as the event paths.
    if (string.IsNullOrEmpty(dir))
    { // we were only given the filename - add the current directory
      dir = Environment.CurrentDirectory;
      path = Path.Combine(dir, path);
    }

    TempFile link;
    if (this.tempFileLinks.TryGetValue(path, out link))
    {
      return link;
    }

    // If another thread added the same path first, the update delegate keeps that existing entry.
    return this.tempFileLinks.AddOrUpdate(path, new TempFile(this, dir, path), (p, t) => t);
  }

  public ITempFile GetTempFile(string path)
  {
    if (path == null)
    {
      throw new ArgumentNullException("path");
    }

    // Uses the same normalisation as RegisterFile so lookups hit the same key, but skips the
    // existence check and returns null for unregistered paths.
    var dir = Path.GetDirectoryName(path);
    if (string.IsNullOrEmpty(dir))
    { // we were only given the filename - add the current directory
      dir = Environment.CurrentDirectory;
      path = Path.Combine(dir, path);
    }

    TempFile link;
    if (this.tempFileLinks.TryGetValue(path, out link))
    {
      return link;
    }

    return null;
  }

  private sealed partial class FileWatcher : FileSystemWatcher
  {
    private volatile int suspendChangeChecking;
    private readonly object tempLinksLock = new object();

    public FileWatcher(string path) : base(path) { }
  }

  private sealed partial class TempFile : IEquatable<TempFile>, ITempFile
  {
    private readonly TempFileManager manager;
    private readonly string watchedDirectoryPath;
    private readonly string filePath;
    private readonly FileInfo tempFile;

    private bool forceChanged;
    private DateTime lastWriteTime;
    private long length;
    private readonly object refreshLock = new object();

    private EventHandler<FileChangedEventArgs> changed;
    /// <summary>
    /// Lock-free subscription: builds the combined delegate and retries the compare-exchange until
    /// no other thread has swapped the field in between.
    /// </summary>
    public event EventHandler<FileChangedEventArgs> Changed
    {
      add
      {
        EventHandler<FileChangedEventArgs> original = this.changed;
        EventHandler<FileChangedEventArgs> comparand;
        do
        {
          comparand = original;
          var val = (EventHandler<FileChangedEventArgs>)Delegate.Combine(comparand, value);
          original = Interlocked.CompareExchange(ref this.changed, val, comparand);
        }
        while (!ReferenceEquals(original, comparand));
      }
      remove
      {
        EventHandler<FileChangedEventArgs> original = this.changed;
        EventHandler<FileChangedEventArgs> comparand;
        do
        {
          comparand = original;
          var val = (EventHandler<FileChangedEventArgs>)Delegate.Remove(comparand, value);
          original = Interlocked.CompareExchange(ref this.changed, val, comparand);
        }
        while (!ReferenceEquals(original, comparand));
      }
    }

    public TempFile(TempFileManager manager, string directoryPath, string filePath)
    {
      this.manager = manager;
      this.watchedDirectoryPath = directoryPath;

      this.filePath = filePath;
      this.tempFile = new FileInfo(filePath);
      // The snapshot that IsChanged compares against and Refresh renews.
      this.lastWriteTime = this.tempFile.LastWriteTimeUtc;
      this.length = this.tempFile.Length;

      // One watcher is shared per directory; IncrementReferences counts the TempFiles that use it.
      var dir = manager.directoryWatchers.GetOrAdd(directoryPath, manager.CreateWatcher(directoryPath));
      dir.IncrementReferences();
    }

    public bool IsChanged
    {
      get
      {
        // A forced flag, set from watcher events, answers without touching the disk.
        if (this.forceChanged) return true;

        lock (this.refreshLock)
        {
          this.tempFile.Refresh(); 
          // A deleted file reports as unchanged.
          if (!this.tempFile.Exists)
            return false;

          // Either difference counts, e.g. a snapshot length of 1000 and a current length of 1200
          // gives true even when the timestamps are equal.
          if ((this.tempFile.LastWriteTimeUtc != this.lastWriteTime) || (this.tempFile.Length != this.length))
          {
            return true;
          }
        }

        return false;
      }

      set
      {
        // Only transitions raise Changed, so setting true twice notifies once; setting it back to
        // false also notifies.
        if (this.forceChanged != value)
        {
          this.forceChanged = value;
          var args = new FileChangedEventArgs();
          this.OnChanged(args);
          // When a handler marks the args completed, the flag is cleared and the new state becomes
          // the baseline.
          if (args.IsCompleted)
          {
            this.Refresh();
          }
        }
      }
    }

    public void Refresh()
    {
      // If the file no longer exists, the old snapshot is kept while the flag is still cleared.
      this.forceChanged = false;
      this.tempFile.Refresh();
      if (this.tempFile.Exists)
      {
        this.lastWriteTime = this.tempFile.LastWriteTimeUtc;
        this.length = this.tempFile.Length;
      }
    }

    public string Filename
    {
      get { return this.filePath; }
    }

    public void Remove()
    {
      TempFile link;
      // Only the caller whose TryRemove succeeds calls OnChanged and drops the watcher reference,
      // so a second Remove does nothing.
      if (this.manager.tempFileLinks.TryRemove(this.filePath, out link))
      {
        link.OnChanged();
        FileWatcher refCount;
        if (this.manager.directoryWatchers.TryGetValue(this.watchedDirectoryPath, out refCount))
        {
          refCount.DecrementReferences();
        }
      }
    }

    public void Release()
    {
      TempFile link;
      // Same as Remove but without calling OnChanged.
      if (this.manager.tempFileLinks.TryRemove(this.filePath, out link))
      {
        FileWatcher refCount;
        if (this.manager.directoryWatchers.TryGetValue(this.watchedDirectoryPath, out refCount))
        {
          refCount.DecrementReferences();
        }
      }
    }

    public bool Equals(TempFile other)
    {
      if (ReferenceEquals(null, other)) return false;
      if (ReferenceEquals(this, other)) return true;
      // Compares paths with the current culture ignoring case, whereas the manager's map uses the
      // invariant culture.
      return string.Compare(other.filePath, this.filePath, StringComparison.CurrentCultureIgnoreCase) == 0;
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != typeof(TempFile)) return false;
      return Equals((TempFile)obj);
    }

    public override int GetHashCode()
    {
      // Uses the same comparison as Equals, so instances that are equal also hash equally.
      return StringComparer.CurrentCultureIgnoreCase.GetHashCode(this.filePath);
    }
  }
}
