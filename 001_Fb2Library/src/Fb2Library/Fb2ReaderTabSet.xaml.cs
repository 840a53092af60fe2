/*
 * Code-behind for the ribbon contextual tab group exported for "/Fb2Reader.xaml"; its constructor
 * only loads the XAML-defined content through InitializeComponent.
 */
namespace Fb2Library
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.ComponentModel.Composition;
	using System.IO.Packaging;
	using DevExpress.Data.Filtering;
	using Fluent;
	using Fb2Library.Commands;

	[ExportContextualTabSet("/Fb2Reader.xaml")]
	public sealed partial class Fb2ReaderTabSet : RibbonContextualTabGroup
	{
		public Fb2ReaderTabSet()
		{
			InitializeComponent();
		}
	}
}
