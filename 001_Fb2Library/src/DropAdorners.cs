/*
 * Gives drop handlers an adorner type to show: Highlight or Insert, which DragOver uses.
 */
using Fb2Library.Controls.DragDrop;
using System;
using System.Windows;

public sealed class DropAdorners
{
	public static Type Highlight
	{
		get
		{
			return typeof(DropTargetHighlightAdorner);
		}
	}

	public static Type Insert
	{
		get
		{
			return typeof(DropTargetInsertionAdorner);
		}
	}
}
