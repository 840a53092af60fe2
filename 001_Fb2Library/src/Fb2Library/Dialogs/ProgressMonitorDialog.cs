/*
 * Progress dialog that shows one active TaskToken as its content and mirrors that task's progress
 * on the owner window's taskbar button. Beginning a task replaces ActiveTask, and the change
 * callback moves a weak PropertyChanged listener from the old token to the new one and resets the
 * taskbar state. While the dialog is shown, the owner window's own TaskbarItemInfo is swapped for
 * the dialog's, and it is restored when the dialog closes. The Cancel button calls Cancel on the
 * active task.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Shell;
using System.Windows.Threading;

namespace Fb2Library.Dialogs
{
  public class ProgressMonitorDialog : TaskDialog, IProgressMonitor, IProgressMonitorDialog, IWeakEventListener
  {
    public static readonly DependencyProperty ActiveTaskProperty = DependencyProperty.Register(
      "ActiveTask", typeof(TaskToken), typeof(ProgressMonitorDialog), new UIPropertyMetadata(null, ActiveTaskChanged));

    /// <summary>
    /// The owner window's original taskbar info, held between OnShown and OnClosed so it can be put
    /// back.
    /// </summary>
    private TaskbarItemInfo _taskbarItemInfo;
    private readonly TaskbarItemInfo _progressBarTaskbarItemInfo;

    public ProgressMonitorDialog()
    {
      Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Cancel));
      
      AllowDialogCancellation = false;
      _progressBarTaskbarItemInfo = new TaskbarItemInfo();
    }

    public TaskToken ActiveTask
    {
      get
      {
        return (TaskToken)GetValue(ActiveTaskProperty);
      }
      set
      {
        SetValue(ActiveTaskProperty, value);
      }
    }

    /// <summary>
    /// Creates a token and makes it active; the previous task is no longer observed.
    /// </summary>
    public ITaskToken BeginTask(string name, int totalWork, bool cancelable)
    {
      var task = new TaskToken(name, totalWork, cancelable);

      ActiveTask = task;

      return task;
    }

    /// <summary>
    /// Behaves the same as BeginTask; this dialog does not treat modal tasks differently.
    /// </summary>
    public ITaskToken BeginModalTask(string name, int totalWork, bool cancelable)
    {
      var task = new TaskToken(name, totalWork, cancelable);

      ActiveTask = task;

      return task;
    }

    private static void ActiveTaskChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var dialog = d as ProgressMonitorDialog;

      if (dialog != null)
      {
        dialog.ActiveTaskChanged((TaskToken)e.OldValue, (TaskToken)e.NewValue);
        // The token itself becomes the dialog's content, so what appears depends on how a
        // TaskToken is presented.
        dialog.Content = e.NewValue;
      }
    }

    private void ActiveTaskChanged(TaskToken oldValue, TaskToken newValue)
    {
      if (oldValue != null)
      {
        // Listening weakly keeps an old token from holding the dialog alive, and detaching stops
        // stale progress updates.
        PropertyChangedEventManager.RemoveListener(oldValue, this, string.Empty);
      }

      if (newValue != null)
      {
        PropertyChangedEventManager.AddListener(newValue, this, string.Empty);

        int progressValue = newValue.ProgressValue;
        int totalWork = newValue.TotalWork;

        _progressBarTaskbarItemInfo.ProgressState = newValue.IsNotIndeterminate
          ? TaskbarItemProgressState.Normal
          : TaskbarItemProgressState.Indeterminate;
        // Fraction of work done: 25 of 100 gives 0.25, and a total of zero or less gives NaN
        // instead of dividing.
        _progressBarTaskbarItemInfo.ProgressValue = totalWork > 0 ? (double)progressValue/totalWork : Double.NaN;
      }
      else
      {
        _progressBarTaskbarItemInfo.ProgressState = TaskbarItemProgressState.None;
      }
    }

    public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
    {
      var task = sender as TaskToken;

      if (task != null)
      {
        var propertyChangedEventArgs = (PropertyChangedEventArgs)e;

        switch (propertyChangedEventArgs.PropertyName)
        {
          case "Message":
          case "ProgressValue":
            // Invoke runs the update on the dispatcher thread of the taskbar info and blocks the
            // sender until it finishes.
            _progressBarTaskbarItemInfo.Dispatcher.Invoke(DispatcherPriority.DataBind, new Action(
              delegate
              {
                // Only a task in the Normal (determinate) state updates the value; indeterminate
                // tasks leave the taskbar value untouched.
                if (_progressBarTaskbarItemInfo.ProgressState == TaskbarItemProgressState.Normal)
                {
                  _progressBarTaskbarItemInfo.ProgressValue = (double)task.ProgressValue / task.TotalWork;
                }
              }));
            break;
        }
      }

      return true;
    }

    protected override void OnButtonClick(object selectedItem, CancelEventArgs args)
    {
      var buttonData = selectedItem as TaskDialogButtonData;

      if (buttonData != null)
      {
        if (buttonData.Button == TaskDialogButtons.Cancel)
        {
          // Cancel is passed to the active task; nothing happens when no task is set.
          ITaskToken task = ActiveTask;

          if (task != null)
          {
            task.Cancel();
          }
        }
      }
    }

    protected override void OnShown()
    {
      Window window = null;

      if (Owner != null)
      {
        window = Window.GetWindow(Owner);
      }

      // Without an owner window the taskbar is left alone, and OnClosed has nothing to restore.
      if (window != null)
      {
        _taskbarItemInfo = window.TaskbarItemInfo;
        window.TaskbarItemInfo = _progressBarTaskbarItemInfo;
      }
    }

    protected override void OnClosed()
    {
      Window window = null;

      if (Owner != null)
      {
        window = Window.GetWindow(Owner);
      }

      if (window != null)
      {
        // With no saved info, the owner's taskbar info is cleared instead of staying on the
        // dialog's progress info.
        if (_taskbarItemInfo != null)
        {
          window.TaskbarItemInfo = _taskbarItemInfo;
          _taskbarItemInfo = null;
        }
        else
        {
          window.TaskbarItemInfo = null;
        }
      }
    }

    #region IProgressMonitorDialog Members

    void IProgressMonitorDialog.Show()
    {
      base.Show();
    }

    void IProgressMonitorDialog.Close()
    {
      base.Close();
    }

    #endregion

  }
}
