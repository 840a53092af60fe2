/*
 * Copies a progress status object's ProgressValue and TotalWork into Received and Length.
 * Attaching subscribes weakly to every property change of the entity and reads its current values
 * at once. Each later notification re-reads both values and raises change notifications for both.
 */
namespace Fb2Library {
  using System;
  using System.ComponentModel;
  using System.Windows;

  /// <summary>
  /// Header of a download step: the bytes received so far out of the file's length, taken from
  /// the step's token.
  /// </summary>
  internal sealed class DownloadProgessTaskHeader : ProgressHeaderBase, IWeakEventListener {
    public Int32 Received {
      get { return m_received; }
    }


    public Int32 Length {
      get { return m_length; }
    }


    protected override void DetachSource() {
      INotifyPropertyChanged npc;

      if ((npc = Entity as INotifyPropertyChanged) != null)
        PropertyChangedEventManager.RemoveListener(npc, this, String.Empty);
    }

    protected override void AttachSource() {
      INotifyPropertyChanged npc;

      if ((npc = Entity as INotifyPropertyChanged) != null)
        PropertyChangedEventManager.AddListener(npc, this, String.Empty);

      Update(Entity as IProgessStatus);
    }

    /// <summary>
    /// Any property change, whatever its name, re-reads both values; true tells the weak event
    /// manager the event was handled.
    /// </summary>
    public Boolean ReceiveWeakEvent(Type managerType, Object sender, EventArgs e) {
      Update(sender as IProgessStatus);
      return true;
    }

    /// <summary>
    /// When the source is not a progress status, nothing changes, so both values keep their last
    /// ones (zero before any update).
    /// </summary>
    private void Update(IProgessStatus ps) {
      if (ps != null) {
        m_received = ps.ProgressValue;
        m_length = ps.TotalWork;
        RaisePropertyChanged("Received");
        RaisePropertyChanged("Length");
      }
    }


    Int32 m_received, m_length;
  }
}
