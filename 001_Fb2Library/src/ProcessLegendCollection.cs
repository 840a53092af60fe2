/*
 * Keeps one legend item per import status, keyed by the item's Status, and forwards counter
 * changes to the item for a given status; statuses with no item are silently ignored. Adding two
 * items with the same status throws, as KeyedCollection requires unique keys.
 */
using System.Collections.ObjectModel;
using Fb2Library.Import;

sealed class ProcessLegendCollection: KeyedCollection<ImportStatus, ProcessLegendItem>
{
  protected override ImportStatus GetKeyForItem(ProcessLegendItem item)
  {
    return item.Status;
  }

  /// <summary>
  /// Raises a description change on every item without touching counters, whereas CompleteEachItem
  /// resets every counter.
  /// </summary>
  public void ResetEachItem()
  {
    foreach (var item in this)
    {
      item.NotifyDescriptionChanged();
    }
  }

  public void CompleteEachItem()
  {
    foreach (var item in this)
    {
      item.ResetCounter();
    }
  }
  
  public void ResetItem(ImportStatus importStatus)
  {
    if (Contains(importStatus))
      this[importStatus].IncrementCounter();
  }

  public void ResetItemBy(ImportStatus importStatus, int value)
  {
    if (Contains(importStatus))
      this[importStatus].AddToCounter(value);
  }

  public void CompleteItem(ImportStatus importStatus)
  {
    if (Contains(importStatus))
      this[importStatus].DecrementCounter();
  }
  
  public void CompleteItemBy(ImportStatus importStatus, int value)
  {
    if (Contains(importStatus))
      this[importStatus].SubtractFromCounter(value);
  }

  public void AdvanceItem(ImportStatus importStatus, int value)
  {
    if (Contains(importStatus))
      this[importStatus].SetCounter(value);
  }
}
