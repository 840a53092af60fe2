using System;
using System.ComponentModel;
using System.Configuration;
using System.Windows;
using System.Windows.Controls;
using Fb2Library.Config;
using Fb2Library.Providers;
using Fb2Library.Services;

namespace Fb2Library.Dialogs
{
	/// <summary>
	/// Asks for the name and password of a library's user; MainWindow shows it again until
	/// AuthenticateUser accepts them or the user cancels. A user who asks to be remembered is
	/// remembered for the library (DatabaseId), and next time logs on without it.
	/// </summary>
	public class LoginDialog : Window
	{
		private readonly TextBox userNameBox = new TextBox();
		private readonly PasswordBox passwordBox = new PasswordBox();
		private readonly CheckBox rememberBox = new CheckBox { Content = "Remember me" };
		private readonly LoginDialogToolkit toolkit = new LoginDialogToolkit();
		private readonly StackPanel panel = new StackPanel { Margin = new Thickness(8), MinWidth = 240 };

		public LoginDialog()
		{
			Button okButton = new Button { Content = "OK", IsDefault = true, MinWidth = 75 };
			okButton.Click += (sender, e) => GetWindow(okButton).DialogResult = true;
			Button cancelButton = new Button { Content = "Cancel", IsCancel = true, MinWidth = 75 };
			StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
			buttons.Children.Add(okButton);
			buttons.Children.Add(cancelButton);

			panel.Children.Add(userNameBox);
			panel.Children.Add(passwordBox);
			panel.Children.Add(rememberBox);
			panel.Children.Add(buttons);
		}

		public string DatabaseId { get; set; }

		public bool IsRussian { get; set; }

		public bool AutoLoginSuccessful { get; set; }

		public string Username
		{
			get { return userNameBox.Text; }
			set { userNameBox.Text = value; }
		}

		public LoginDialogToolkit Toolkit
		{
			get { return toolkit; }
		}

		/// <summary>
		/// Shows the dialog's fields in a fresh window each time, as TaskDialog.Show does, since WPF shows a closed
		/// window no more; the dialog itself is never shown and keeps its owner and fields from one showing to the next.
		/// </summary>
		public new bool? ShowDialog()
		{
			Window window = new Window
			{
				Title = Title,
				Owner = Owner,
				ShowInTaskbar = ShowInTaskbar,
				SizeToContent = SizeToContent.WidthAndHeight,
				ResizeMode = ResizeMode.NoResize,
				WindowStartupLocation = WindowStartupLocation.CenterOwner,
				Content = panel
			};
			bool? result = window.ShowDialog();
			window.Content = null;
			return result;
		}

		/// <summary>
		/// Logs the user on through the main window that owns the dialog, as its automatic log-on
		/// does (the name and password checked against the library's users; the user made current).
		/// False leaves the current user as it was.
		/// </summary>
		public bool AuthenticateUser(IConnectionProvider connectionProvider)
		{
			if (!((MainWindow)Owner).AuthenticateUser(connectionProvider, Username, passwordBox.Password))
				return false;

			if (rememberBox.IsChecked == true)
			{
				IConfigManager configManager = ((IServiceLocator)Application.Current).GetInstance<IConfigManager>();
				RecentUserCredentialsElementCollection items = configManager.GetConfigSection<RecentUserCredentialsConfigSection>("recentUserCredentials").Items;
				items.Remove(DatabaseId);
				items.Add(new RecentUserCredentialsElement { DatabaseId = DatabaseId, UserName = Username, RememberPassword = true, PlainTextPassword = passwordBox.Password });
				configManager.SaveChanges();
			}
			return true;
		}
	}

	/// <summary>
	/// The login dialog's settings that outlive it: whether the user chose to register with Vatea.
	/// </summary>
	public class LoginDialogToolkit : INotifyPropertyChanged
	{
		private bool vateaRegister;

		public event PropertyChangedEventHandler PropertyChanged;

		public string DisplayName
		{
			get { return "Vatea"; }
		}

		public bool VateaRegister
		{
			get { return vateaRegister; }
			set
			{
				if (vateaRegister != value)
				{
					vateaRegister = value;
					PropertyChangedEventHandler handler = PropertyChanged;
					if (handler != null)
						handler(this, new PropertyChangedEventArgs("VateaRegister"));
				}
			}
		}
	}

	/// <summary>
	/// The "registration" section of the program's configuration (opened writable): the login dialog's Vatea choice.
	/// </summary>
	public sealed class RegistrationConfigSection : ConfigurationSection
	{
		private static RegistrationConfigSection config;

		public static RegistrationConfigSection Config
		{
			get
			{
				if (config == null)
					config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).GetSection("registration") as RegistrationConfigSection ?? new RegistrationConfigSection();
				return config;
			}
		}

		[ConfigurationProperty("vateaRegister", DefaultValue = false)]
		public bool VateaRegister
		{
			get { return (bool)this["vateaRegister"]; }
			set { this["vateaRegister"] = value; }
		}
	}
}
