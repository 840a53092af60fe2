using System.ComponentModel;

/// <summary>
/// Base for objects that report edits through IsChanged; subclasses set the flag and decide in
/// AcceptChanges how it is cleared.
/// </summary>
internal abstract class ChangeTrackingBase : IChangeTracking
{
    #region Fields
    private bool isChanged;
    
    #endregion

    #region Methods
    /// <summary>
    /// Resets the changed state of the object.
    /// </summary>
    public abstract void AcceptChanges();

    /// <summary>
    /// Called when the IsChanged flag changes.
    /// </summary>
    protected virtual void OnChanged()
    {
    }
    #endregion

    #region Properties
    /// <summary>
    /// Flags whether the observable object has been changed.
    /// </summary>
    public bool IsChanged
    {
        get
        {
            return isChanged;
        }
        protected set
        {
            // OnChanged fires only on a real transition, so setting the same value twice raises no
            // second notification.
            if (isChanged != value)
            {
                isChanged = value;
                OnChanged();
            }
        }
    }
    #endregion
}
