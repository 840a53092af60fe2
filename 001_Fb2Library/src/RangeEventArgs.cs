/*
 * Routed event data exposing an untyped enumerable Data, settable only inside the class.
 */
using System.Windows;

public sealed class RangeEventArgs:RoutedEventArgs{public System.Collections.IEnumerable Data { get; private set; }}
