using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Fb2Library.Modularity;

#pragma warning disable 1591

/// <summary>
/// The modules known to the program. Modules lists them in dependency order: every module comes
/// after the modules it depends on, otherwise in the order they were added.
/// </summary>
public partial class ModuleCatalog
{
   private readonly Collection<ModuleInfo> items = new Collection<ModuleInfo>();

   public Collection<ModuleInfo> Items
   {
      get
      {
         return this.items;
      }
   }

   public IEnumerable<ModuleInfo> Modules
   {
      get
      {
         return ModuleCatalog.Sort(this.items);
      }
   }

   public void AddModule(ModuleInfo moduleInfo)
   {
      this.items.Add(moduleInfo);
   }

   public static IEnumerable<ModuleInfo> Sort(IEnumerable<ModuleInfo> modules)
   {
      ModuleEnumerator enumerator = new ModuleEnumerator(-2);
      enumerator.source = modules;
      return enumerator;
   }

   /// <summary>
   /// Returns the module names so that each follows the modules it depends on. Modules whose
   /// dependencies are not in the list (yet), or form a cycle, come last in the order they were
   /// added; the module manager never starts them.
   /// </summary>
   private static string[] OrderModules(IEnumerable<ModuleInfo> modules)
   {
      List<ModuleInfo> pending = modules.ToList();
      List<string> ordered = new List<string>(pending.Count);
      ModuleInfo next;
      while ((next = pending.FirstOrDefault(m => m.DependsOn.All(ordered.Contains))) != null)
      {
         ordered.Add(next.ModuleName);
         pending.Remove(next);
      }
      ordered.AddRange(pending.Select(m => m.ModuleName));
      return ordered.ToArray();
   }

   private sealed class ModuleFilter
   {
      public string module;

      public bool Matches(ModuleInfo moduleInfo)
      {
         return moduleInfo.ModuleName == this.module;
      }
   }

   private sealed partial class ModuleEnumerator
   {
      private int state;
      private ModuleInfo current;
      private readonly int threadId;
      public IEnumerable<ModuleInfo> source;
      private string[] items;
      private int index;
      private ModuleFilter filter;
      private Func<ModuleInfo, bool> predicate;

      IEnumerator<ModuleInfo> IEnumerable<ModuleInfo>.GetEnumerator()
      {
         // The first enumeration on the creating thread reuses this object; any other gets a
         // fresh one over the same source.
         if (this.state == -2 && this.threadId == Thread.CurrentThread.ManagedThreadId)
         {
            this.state = 0;
            return this;
         }
         ModuleEnumerator enumerator = new ModuleEnumerator(0);
         enumerator.source = this.source;
         return enumerator;
      }

      IEnumerator IEnumerable.GetEnumerator()
      {
         return ((IEnumerable<ModuleInfo>)this).GetEnumerator();
      }

      void IEnumerator.Reset()
      {
         throw new NotSupportedException();
      }

      void System.IDisposable.Dispose()
      {
         if (this.state == 1 || this.state == 2)
         {
            this.Finish();
         }
      }

      private void Finish()
      {
         this.state = -1;
      }
   }
}
#pragma warning restore 1591
