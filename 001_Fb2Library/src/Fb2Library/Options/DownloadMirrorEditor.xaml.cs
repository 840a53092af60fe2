/*
 * Edits a download mirror in a task dialog. When OK is clicked, it validates the bound fields and
 * keeps the dialog open if any field fails.
 */
#region Using directives

using System.ComponentModel;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

using Fb2Library.Dialogs;
using Fb2Library.Properties;

#endregion

namespace Fb2Library.Options
{
	#region DownloadMirrorEditor

	/// <summary>
	/// Interaction logic for DownloadMirrorEditor.xaml
	/// </summary>
	public sealed partial class DownloadMirrorEditor : TaskDialog
	{
		protected override void OnButtonClick(object sender, CancelEventArgs e)
		{
			var item = sender as TaskDialogButtonData;
			if (item != null)
			{
				if (item.Button == TaskDialogButtons.Ok)
				{
					// Push validated values to the bound properties
					var group = this.BindingGroup;
					if (group != null)
					{
						// ValidateWithoutUpdate checks rules without writing values. Only bindings
						// with rules or data-error validation are then written. Any binding error
						// sets e.Cancel, so OK is refused.
						var isValid = group.ValidateWithoutUpdate();
						foreach (BindingExpression expr in group.BindingExpressions)
						{
							var binding = expr.ParentBinding;
							if ((binding.ValidationRules.Count > 0) || (binding.ValidatesOnDataErrors))
							{
								expr.UpdateSource();
							}
							if (expr.HasError)
							{
								isValid = false;
							}
						}
						e.Cancel = !isValid;
					}
				}
			}
		}
	}

	#endregion
}
