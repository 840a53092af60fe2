/*
 * A concrete filter editor whose content is loaded from XAML by InitializeComponent; its behaviour
 * comes from FilterEditorBase.
 */
using System.Windows;
using System.Windows.Controls;

using Fb2Library.FilterControl;

using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;

namespace Fb2Library
{
	public sealed partial class FilterEditor : FilterEditorBase
	{
		public FilterEditor()
		{
			this.InitializeComponent();
		}
	}
}
