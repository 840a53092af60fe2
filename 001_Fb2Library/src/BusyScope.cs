/*
 * Counts nested busy sections. Enter increments a counter and returns the same instance, whose
 * Dispose decrements it, and IsBusy holds while the count is positive.
 */
using System;

sealed class BusyScope : IDisposable
{
    #region Properties
    public bool IsBusy
    {
        get { return ready > 0; }
    }

    #endregion

    #region Fields
    int ready = 0;
    #endregion

    #region Dispose

    public void Dispose()
    {                                      
        ready--;
    }
    #endregion

    #region Methods
    public IDisposable Enter()
    {
        ready++;

        return this;
    }
    #endregion
}
