using Fb2Library.Dialogs;

namespace Fb2Library.DatabaseTools.Dialogs {
	/// <summary>
	/// Interaction logic for ChangeWorkingModeDialog.xaml
	/// </summary>
	public partial class ChangeWorkingModeDialog: TaskDialog {
		/// <summary>
		/// All content and buttons are defined in the XAML. Nothing is set in code.
		/// </summary>
		public ChangeWorkingModeDialog() {
			this.InitializeComponent();
		}
	}
}
