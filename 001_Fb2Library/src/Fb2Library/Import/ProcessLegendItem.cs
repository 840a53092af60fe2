/*
 * One row of an import progress legend. It holds a fixed ImportStatus, a description resolved
 * through LocalizableString against the Strings resources, a selection flag, and a count of items
 * in that status. Counter changes go through Interlocked, so several threads can update it without
 * losing increments, and each notifying change raises PropertyChanged on the calling thread.
 * Counter is read-only from outside, and only the internal methods change it.
 */
using System;
using System.ComponentModel;
using System.Threading;

using Fb2Library.Localization;
using Fb2Library.Properties;

namespace Fb2Library.Import
{
    public sealed class ProcessLegendItem : INotifyPropertyChanged
    {
        private readonly LocalizableString description = new LocalizableString("Description");
        private readonly ImportStatus status;
        private int counter;
        private bool isSelected;
        public Type resourceType;

        public ProcessLegendItem(ImportStatus status, string description)
        {
            this.status = status;
            this.description.Value = description;
            this.description.ResourceType = typeof(Strings);
            counter = 0;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            PropertyChangedEventHandler h = this.PropertyChanged;
            if (h != null)
                h(this, new PropertyChangedEventArgs(info));
        }

        public ImportStatus Status
        {
            get { return status; }
        }

        public string Description
        {
            get { return description.GetLocalizableValue(); }
        }

        public int Counter
        {
            get { return counter; }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    NotifyPropertyChanged("IsSelected"); //NOTRANSLATE
                }
            }
        }

        internal void ResetCounter()
        {
            // Exchange returns the old value, so the event fires only when something changed.
            // Resetting a counter of 7 notifies, but resetting one already at 0 does not.
            if (Interlocked.Exchange(ref counter, 0) != 0)
            {
                NotifyPropertyChanged("Counter"); //NOTRANSLATE
            }
        }
        internal void SetCounter(int i)
        {
            // The same rule applies here: SetCounter(5) on a counter of 3 notifies, but on a
            // counter of 5 it does not.
            if (Interlocked.Exchange(ref counter, i) != i)
            {
                NotifyPropertyChanged("Counter"); //NOTRANSLATE
            }
        }

        internal void IncrementCounter()
        {
            Interlocked.Increment(ref counter);
            NotifyPropertyChanged("Counter"); //NOTRANSLATE
        }

        internal void AddToCounter(int i)
        {
            // Unlike ResetCounter and SetCounter, this and the other adding methods always notify,
            // even when i is zero.
            Interlocked.Add(ref counter, i);
            NotifyPropertyChanged("Counter"); //NOTRANSLATE
        }

        internal void DecrementCounter()
        {
            Interlocked.Decrement(ref counter);
            NotifyPropertyChanged("Counter"); //NOTRANSLATE
        }

        internal void SubtractFromCounter(int i)
        {
            // Subtraction adds the negated amount, so SubtractFromCounter(2) on a counter of 10
            // leaves 8.
            Interlocked.Add(ref counter, i * -1);
            NotifyPropertyChanged("Counter"); //NOTRANSLATE
        }

        internal void NotifyDescriptionChanged()
        {
            NotifyPropertyChanged("Description"); //NOTRANSLATE
        }
    }
}
