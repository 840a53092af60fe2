/*
 * Yields a catalog's modules in the order produced by OrderModules, resolving each ordered entry
 * back to a ModuleInfo from the source collection. One ModuleFilter is reused: its module field is
 * set to the current entry before every lookup, and the delegate bound to its Matches method is
 * created once and kept. source.First with that predicate supplies each result, so an entry with
 * no match throws InvalidOperationException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Markup;
using Fb2Library.Modularity;

#pragma warning disable 1591

[ContentProperty("Items")]
public partial class ModuleCatalog : IModuleCatalog
{
   private sealed partial class ModuleEnumerator : IEnumerable<ModuleInfo>, IEnumerator<ModuleInfo>, IEnumerable, IEnumerator, System.IDisposable
   {
      [DebuggerHidden]
      public ModuleEnumerator(int state)
      {
         this.state = state;
         this.threadId = Thread.CurrentThread.ManagedThreadId;
      }

      bool IEnumerator.MoveNext()
      {
         bool handled = false;
         try
         {
            switch (this.state)
            {
               // The order is computed only on the first MoveNext; each later call resumes from
               // state 2 and moves index forward.
               case 0:
                  this.state = -1;
                  this.state = 1;
                  this.predicate = null;
                  this.filter = new ModuleFilter();
                  this.items = ModuleCatalog.OrderModules(this.source);
                  this.index = 0;
                  break;
               case 2:
                  this.state = 1;
                  this.index++;
                  break;
               default:
                  handled = true;
                  return false;
            }

            if (this.index < this.items.Length)
            {
               this.filter.module = this.items[this.index];
               if (this.predicate == null)
               {
                  this.predicate = this.filter.Matches;
               }
               this.current = this.source.First(this.predicate);
               this.state = 2;
               handled = true;
               return true;
            }
            // Finish runs after the last ordered entry has been yielded.
            this.Finish();
            handled = true;
            return false;
         }
         finally
         {
            if (!handled)
            {
               ((System.IDisposable)this).Dispose();
            }
         }
      }

      ModuleInfo IEnumerator<ModuleInfo>.Current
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
#pragma warning restore 1591
