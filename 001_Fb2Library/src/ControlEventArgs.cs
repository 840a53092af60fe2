/*
 * Routed event data with a read-only string parameter and a cancel flag.
 */
using System;
using System.Windows;

public sealed class ControlEventArgs:RoutedEventArgs{public String Parameter { get; private set; } public Boolean Cancel { get; set; }}
