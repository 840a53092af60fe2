// ReSharper disable once CheckNamespace
namespace Fb2Library.Behaviors {
  /// <summary>
  /// State of a data grid as IncrementalSearchBehavior keeps it: Normal, or typing a search.
  /// </summary>
  public enum DataPresenterState {
    Normal,
    Idle,
    IncrementalSearch
  }
}
