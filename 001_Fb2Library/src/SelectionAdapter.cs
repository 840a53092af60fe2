/*
 * Two iterators walk a WPF visual tree through VisualTreeHelper. VisualChildEnumerator yields the
 * direct visual children of a parent by index. VisualTreeEnumerator yields each FrameworkElement
 * below a root in breadth-first order, using GetVisualChildren and a queue. Neither yields the
 * starting element itself.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Fb2Library.Controls;

public sealed partial class SelectionAdapter : ISelectionAdapter
{
   /// <summary>
   /// Visual children enumerator
   /// </summary>
   private sealed partial class VisualChildEnumerator : IEnumerable<DependencyObject>, IEnumerator<DependencyObject>, IEnumerable, IEnumerator, System.IDisposable
   {
      [DebuggerHidden]
      public VisualChildEnumerator(int state)
      {
         this.state = state;
         this.threadId = Thread.CurrentThread.ManagedThreadId;
      }

      bool IEnumerator.MoveNext()
      {
         switch (this.state)
         {
            case 0:
               this.state = -1;
               // The child count is read once, on the first call, so a parent with no children
               // ends the sequence immediately; later calls move to the next index.
               this.childCount = VisualTreeHelper.GetChildrenCount(this.parent);
               this.index = 0;
               break;
            case 1:
               this.state = -1;
               this.index++;
               break;
            default:
               return false;
         }
         if (this.index >= this.childCount)
         {
            return false;
         }
         this.current = VisualTreeHelper.GetChild(this.parent, this.index);
         this.state = 1;
         return true;
      }

      DependencyObject IEnumerator<DependencyObject>.Current
      {
         [DebuggerHidden]
         get
         {
            return this.current;
         }
      }

      object IEnumerator.Current
      {
         [DebuggerHidden]
         get
         {
            return this.current;
         }
      }
   }

   /// <summary>
   /// Visual tree enumerator
   /// </summary>
   private sealed partial class VisualTreeEnumerator : IEnumerable<FrameworkElement>, IEnumerator<FrameworkElement>, IEnumerable, IEnumerator, System.IDisposable
   {
      [DebuggerHidden]
      public VisualTreeEnumerator(int state)
      {
         this.state = state;
         this.threadId = Thread.CurrentThread.ManagedThreadId;
      }

      bool IEnumerator.MoveNext()
      {
         int num = this.state;
         switch (num)
         {
            case 0:
               this.state = -1;
               // The queue starts with the root's FrameworkElement children. Children of any other
               // type are dropped, together with everything beneath them.
               this.pending = new Queue<FrameworkElement>(SelectionAdapter.GetVisualChildren(this.root).OfType<FrameworkElement>());
               break;
            case 1:
               this.state = -1;
               // Children of the last yielded element are queued only when the next item is
               // requested, which keeps the walk breadth-first: if the root holds A and B, and A
               // holds C, the order is A, B, C.
               foreach (var child in SelectionAdapter.GetVisualChildren(this.dequeued).OfType<FrameworkElement>())
               {
                  this.pending.Enqueue(child);
               }
               break;
            default:
               return false;
         }
         if (this.pending.Count <= 0)
         {
            return false;
         }
         this.dequeued = this.pending.Dequeue();
         this.current = this.dequeued;
         this.state = 1;
         return true;
      }

      FrameworkElement IEnumerator<FrameworkElement>.Current
      {
         [DebuggerHidden]
         get
         {
            return this.current;
         }
      }

      object IEnumerator.Current
      {
         [DebuggerHidden]
         get
         {
            return this.current;
         }
      }
   }
}
