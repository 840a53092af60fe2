/*
 * Mirrors a progress source's ProgressValue and TotalWork into its own Progress, Total and
 * ProgressText properties so a task header can bind to them. AttachSource subscribes weakly to the
 * entity's PropertyChanged and takes an initial snapshot, ReceiveWeakEvent refreshes the matching
 * cached value on each later change, and DetachSource removes the subscription.
 */
namespace Fb2Library {
  using System;
  using System.ComponentModel;
  using System.Windows;

  internal sealed class BatchImportProgressTaskHeader : ProgressHeaderBase, IWeakEventListener {
    public Int32 Progress {
      get { return m_progress; }
    }


    public Int32 Total {
      get { return m_total; }
    }


    public String ProgressText {
      get { return String.Format(StringTable.ejy(2004194546), m_progress, m_total); }
    }


    protected override void DetachSource() {
      INotifyPropertyChanged npc;

      // String.Empty matches the all-properties registration made in AttachSource, so the same
      // listener entry is removed.
      if ((npc = Entity as INotifyPropertyChanged) != null)
        PropertyChangedEventManager.RemoveListener(npc, this, String.Empty);
    }

    protected override void AttachSource() {
      INotifyPropertyChanged npc;

      if ((npc = Entity as INotifyPropertyChanged) != null)
        PropertyChangedEventManager.AddListener(npc, this, String.Empty);

      IProgessStatus ps;
      // The snapshot is needed because change events only report later updates, not the values
      // already present when the header attaches.
      if ((ps = Entity as IProgessStatus) != null) {
        m_progress = ps.ProgressValue;
        m_total = ps.TotalWork;
        RaisePropertyChanged("Progress");
        RaisePropertyChanged("Total");
        RaisePropertyChanged("ProgressText");
      }
    }

    public Boolean ReceiveWeakEvent(Type managerType, Object sender, EventArgs e) {
      IProgessStatus ps;

      if ((ps = sender as IProgessStatus) != null) {
        var eventArgs = (PropertyChangedEventArgs)e;

        // Any other property name is ignored, but the method still returns true so the event
        // counts as handled.
        switch (eventArgs.PropertyName) {
          case "ProgressValue":
            m_progress = ps.ProgressValue;

            RaisePropertyChanged("Progress");
            RaisePropertyChanged("ProgressText");
            break;
          case "TotalWork":
            m_total = ps.TotalWork;

            RaisePropertyChanged("Total");
            RaisePropertyChanged("ProgressText");
            break;
        }
      }

      return true;
    }


    /// <summary>
    /// Cached copies of the source's values, filled only by AttachSource and ReceiveWeakEvent.
    /// </summary>
    Int32 m_progress, m_total;
  }
}
