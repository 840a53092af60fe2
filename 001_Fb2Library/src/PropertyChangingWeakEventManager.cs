/*
 * Delivers PropertyChanging events to listeners through WPF's WeakEventManager, which holds
 * listeners weakly so a subscription alone does not keep them alive. Both static methods go
 * through the lazily created manager. The base class calls StartListening and StopListening to
 * hook and unhook a source, and OnPropertyChanging passes each event to DeliverEvent.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Windows;

internal sealed class PropertyChangingWeakEventManager : WeakEventManager
{
    public static void AddListener(INotifyPropertyChanging source, IWeakEventListener listener)
    {
        if (source == null) throw new ArgumentNullException(StringTable.GetString(2004129405));
        if (listener == null) throw new ArgumentNullException(StringTable.GetString(2004300327));

        CurrentManager.ProtectedAddListener(source, listener);
    }

    public static void RemoveListener(INotifyPropertyChanging source, IWeakEventListener listener)
    {
        if (listener == null) throw new ArgumentNullException(StringTable.GetString(2004300327));

        CurrentManager.ProtectedRemoveListener(source, listener);
    }

    /// <summary>
    /// The base class calls this, not user code. The cast relies on the source having been added
    /// through AddListener.
    /// </summary>
    protected override void StartListening(object source)
    {
        var source1 = (INotifyPropertyChanging)source;
        source1.PropertyChanging += OnPropertyChanging;
    }

    protected override void StopListening(object source)
    {
        var source1 = (INotifyPropertyChanging)source;
        source1.PropertyChanging -= OnPropertyChanging;
    }

    void OnPropertyChanging(object sender, PropertyChangingEventArgs e)
    {
        DeliverEvent(sender, e);
    }

    /// <summary>
    /// Creates and registers the manager on first use, so later calls get the same instance back
    /// from GetCurrentManager.
    /// </summary>
    static PropertyChangingWeakEventManager CurrentManager
    {
        get
        {
            var managerType = typeof(PropertyChangingWeakEventManager);
            var manager = (PropertyChangingWeakEventManager)GetCurrentManager(managerType);

            if (manager == null)
            {
                manager = new PropertyChangingWeakEventManager();
                SetCurrentManager(managerType, manager);
            }

            return manager;
        }
    }
}
