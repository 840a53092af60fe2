using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Fb2Library.Dialogs
{
	/// <summary>
	/// A dialog with an icon, a header, its content, optional details, a verification box,
	/// command links and buttons. Show opens it in a window of its own, modally, and returns when
	/// it closes; Result then tells which button closed it. A button click goes through
	/// OnButtonClick first, which may keep the dialog open.
	/// </summary>
	public class TaskDialog : HeaderedContentControl
	{
		private readonly ObservableCollection<TaskDialogButtonData> buttons = new ObservableCollection<TaskDialogButtonData>();
		private readonly ObservableCollection<TaskDialogButtonData> commandLinks = new ObservableCollection<TaskDialogButtonData>();
		private Window window;
		private bool closedByCode;
		private CheckBox verificationBox;

		public TaskDialog()
		{
			// Only the content is drawn by the control; Show lays out the rest around it.
			Template = new ControlTemplate(typeof(TaskDialog)) { VisualTree = new FrameworkElementFactory(typeof(ContentPresenter)) };
			Result = new TaskDialogResult(null, false);
			WindowWidth = double.NaN;
			WindowHeight = double.NaN;
		}

		public string Title { get; set; }

		/// <summary>
		/// The window (or an element in it) the dialog belongs to.
		/// </summary>
		public DependencyObject Owner { get; set; }

		public ImageSource MainIcon { get; set; }

		public object ExpansionContent { get; set; }

		/// <summary>
		/// Header of the expander that shows <see cref="ExpansionContent"/>; "Details" when unset.
		/// </summary>
		public object ExpansionButtonContent { get; set; }

		public bool ShowVerification { get; set; }

		public object Verification { get; set; }

		/// <summary>
		/// When set, the user's closing the window without a button counts as Cancel; Close does not.
		/// </summary>
		public bool AllowDialogCancellation { get; set; }

		public ObservableCollection<TaskDialogButtonData> Buttons
		{
			get { return buttons; }
		}

		public ObservableCollection<TaskDialogButtonData> CommandLinks
		{
			get { return commandLinks; }
		}

		/// <summary>
		/// Buttons to show instead of <see cref="Buttons"/>.
		/// </summary>
		public IEnumerable<TaskDialogButtonData> ButtonsSource { get; set; }

		public TaskDialogResult Result { get; private set; }

		/// <summary>
		/// The size of the dialog's window: NaN sizes it to its content; after the dialog has
		/// closed it holds the window's last size.
		/// </summary>
		public double WindowWidth { get; set; }

		public double WindowHeight { get; set; }

		public static TaskDialogResult Show(DependencyObject owner, object header, object content, object verification, TaskDialogButtons buttons, TaskDialogIcon icon)
		{
			Window ownerWindow = owner != null ? Window.GetWindow(owner) : null;
			TaskDialog dialog = new TaskDialog
			{
				Title = ownerWindow != null ? ownerWindow.Title : null,
				Owner = owner,
				Header = header,
				Content = content,
				Verification = verification,
				ShowVerification = verification != null,
				MainIcon = TaskDialogIconConverter.ConvertFrom(icon)
			};
			dialog.ButtonsSource = TaskDialogButtonData.FromStandardButtons(buttons);
			dialog.Show();
			return dialog.Result;
		}

		public void Show()
		{
			Window ownerWindow = Owner != null ? Window.GetWindow(Owner) : null;
			window = new Window
			{
				Title = Title,
				SizeToContent = SizeToContent.WidthAndHeight,
				ResizeMode = ResizeMode.NoResize,
				ShowInTaskbar = false,
				WindowStartupLocation = ownerWindow != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
				Owner = ownerWindow != null && ownerWindow.IsVisible ? ownerWindow : null,
				Width = WindowWidth,
				Height = WindowHeight,
				Content = CreateLayout()
			};
			if (!double.IsNaN(WindowWidth) && !double.IsNaN(WindowHeight))
			{
				window.SizeToContent = SizeToContent.Manual;
				window.ResizeMode = ResizeMode.CanResizeWithGrip;
			}
			window.ContentRendered += (sender, e) => OnShown();
			window.Closed += (sender, e) =>
			{
				WindowWidth = window.ActualWidth;
				WindowHeight = window.ActualHeight;
				((Panel)window.Content).Children.Clear();
				window = null;
				if (Result.ButtonData == null && AllowDialogCancellation && !closedByCode)
					Result = new TaskDialogResult(new TaskDialogButtonData(TaskDialogButtons.Cancel), false);
				closedByCode = false;
				OnClosed();
			};
			window.ShowDialog();
		}

		public TaskDialogResult ShowDialog()
		{
			Show();
			return Result;
		}

		/// <summary>
		/// Closes the dialog; Result keeps what it holds.
		/// </summary>
		public void Close()
		{
			if (window != null)
			{
				closedByCode = true;
				window.Close();
			}
		}

		/// <summary>
		/// Called for a click on a button or command link before the dialog closes; setting
		/// args.Cancel keeps it open. For OK on a dialog with a BindingGroup, the rules are checked
		/// without updating the source, then bindings with rules or data-error checks are pushed to
		/// the source so that source-side checks run too; any error keeps the dialog open.
		/// </summary>
		protected virtual void OnButtonClick(object selectedItem, CancelEventArgs args)
		{
			var btn = selectedItem as TaskDialogButtonData;
			if (btn != null && btn.Button == TaskDialogButtons.OK && BindingGroup != null)
			{
				bool isValid = BindingGroup.ValidateWithoutUpdate();
				foreach (BindingExpression bindingExpression in BindingGroup.BindingExpressions)
				{
					var binding = bindingExpression.ParentBinding;
					if (binding.ValidationRules.Count > 0 || binding.ValidatesOnDataErrors)
					{
						bindingExpression.UpdateSource();
					}
					if (bindingExpression.HasError) isValid = false;
				}

				args.Cancel = !isValid;
			}
		}

		protected virtual void OnShown()
		{
		}

		protected virtual void OnClosed()
		{
		}

		private StackPanel CreateLayout()
		{
			StackPanel layout = new StackPanel { Margin = new Thickness(12), MaxWidth = MaxWidth };

			DockPanel headerPanel = new DockPanel { Margin = new Thickness(0, 0, 0, 8) };
			if (MainIcon != null)
			{
				Image icon = new Image { Source = MainIcon, Width = 32, Height = 32, Margin = new Thickness(0, 0, 8, 0), VerticalAlignment = VerticalAlignment.Top };
				DockPanel.SetDock(icon, Dock.Left);
				headerPanel.Children.Add(icon);
			}
			headerPanel.Children.Add(new ContentPresenter { Content = Header, VerticalAlignment = VerticalAlignment.Center });
			layout.Children.Add(headerPanel);

			layout.Children.Add(this);

			foreach (TaskDialogButtonData commandLink in commandLinks)
			{
				StackPanel linkContent = new StackPanel();
				linkContent.Children.Add(new ContentPresenter { Content = commandLink.Header });
				if (commandLink.Description != null)
					linkContent.Children.Add(new ContentPresenter { Content = commandLink.Description, Margin = new Thickness(8, 2, 0, 0) });
				layout.Children.Add(CreateButton(commandLink, linkContent, new Thickness(0, 8, 0, 0)));
			}

			if (ExpansionContent != null)
			{
				layout.Children.Add(new Expander { Header = ExpansionButtonContent ?? "Details", Content = ExpansionContent, Margin = new Thickness(0, 8, 0, 0) });
			}

			if (ShowVerification)
			{
				verificationBox = new CheckBox { Content = Verification, Margin = new Thickness(0, 8, 0, 0) };
				layout.Children.Add(verificationBox);
			}

			WrapPanel buttonPanel = new WrapPanel { HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0) };
			foreach (TaskDialogButtonData buttonData in ButtonsSource ?? buttons)
			{
				Button button = CreateButton(buttonData, buttonData.Header ?? buttonData.Button.ToString(), new Thickness(8, 0, 0, 0));
				button.MinWidth = 75;
				button.IsCancel = buttonData.Button == TaskDialogButtons.Cancel;
				buttonPanel.Children.Add(button);
			}
			layout.Children.Add(buttonPanel);

			return layout;
		}

		private Button CreateButton(TaskDialogButtonData buttonData, object content, Thickness margin)
		{
			Button button = new Button { Content = content, IsDefault = buttonData.IsDefault, Margin = margin, Padding = new Thickness(8, 2, 8, 2) };
			button.Click += (sender, e) =>
			{
				CancelEventArgs args = new CancelEventArgs();
				OnButtonClick(buttonData, args);
				if (!args.Cancel)
				{
					Result = new TaskDialogResult(buttonData, verificationBox != null && verificationBox.IsChecked == true);
					Close();
				}
			};
			return button;
		}
	}
}
