using System;
using System.Windows;

namespace Fb2Library.Dialogs
{
	/// <summary>
	/// Tells of a newer version of the program; the caller adds the command links to answer with.
	/// </summary>
	public partial class UpdateAvailableDialog
	{
		public static readonly DependencyProperty UpdateVersionProperty = DependencyProperty.Register(
			"UpdateVersion", typeof(Version), typeof(UpdateAvailableDialog), new UIPropertyMetadata(null));

		public UpdateAvailableDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The version the update brings.
		/// </summary>
		public Version UpdateVersion
		{
			get { return (Version)GetValue(UpdateVersionProperty); }
			set { SetValue(UpdateVersionProperty, value); }
		}
	}
}
