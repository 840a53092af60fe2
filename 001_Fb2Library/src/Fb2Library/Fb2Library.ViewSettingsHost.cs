/*
 * A templated zoom control that keeps its ZoomLevel in two-way step with the main window's zoom
 * command. Setting ZoomLevel executes the command with the new value, and a change of the
 * command's BindableValue is copied back into ZoomLevel. The template's PART_Slider is enabled or
 * disabled by the command's CanExecute. Minimum, Maximum, SmallChange and LargeChange carry no
 * logic in this class.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Fb2Library
{
	public class ViewSettingsItem : ContentControl
	{
		/// <summary>
		/// Defaults are ZoomLevel 100, range 0 to 100, steps 1 and 10; nothing in this class clamps
		/// ZoomLevel to the range.
		/// </summary>
		public static readonly 		DependencyProperty ZoomLevelProperty =
			DependencyProperty.Register("ZoomLevel", typeof(Double), typeof(ViewSettingsItem),
										new UIPropertyMetadata(100.0));
		public static readonly 		DependencyProperty MinimumProperty =
			DependencyProperty.Register("Minimum", typeof(Double), typeof(ViewSettingsItem),
										new UIPropertyMetadata(0.0));
		public static readonly 		DependencyProperty MaximumProperty =
			DependencyProperty.Register("Maximum", typeof(Double), typeof(ViewSettingsItem),
										new UIPropertyMetadata(100.0));
		public static readonly 		DependencyProperty SmallChangeProperty =
			DependencyProperty.Register("SmallChange", typeof(Double), typeof(ViewSettingsItem),
										new UIPropertyMetadata(1.0));
		public static readonly 		DependencyProperty LargeChangeProperty =
			DependencyProperty.Register("LargeChange", typeof(Double), typeof(ViewSettingsItem),
										new UIPropertyMetadata(10.0));

		static ViewSettingsItem()
		{
			// The default style is looked up under this type, so the control's look and its
			// PART_Slider come from a theme style keyed on ViewSettingsItem.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ViewSettingsItem),
															new FrameworkPropertyMetadata(typeof(ViewSettingsItem)));
		}

		/// <summary>
		/// Keeps a reference to the delegate given to CanExecuteChanged for as long as the control
		/// lives.
		/// </summary>
		private EventHandler canExecuteChangedHandler;

		public ViewSettingsItem()
		{
			canExecuteChangedHandler = CommandCanExecuteChanged;
			MainWindow.ZoomCommand.CanExecuteChanged += canExecuteChangedHandler;
			MainWindow.ZoomCommand.PropertyChanged += CommandPropertyChanged;
		}

		public Double ZoomLevel
		{
			get { return (Double)GetValue(ZoomLevelProperty); }
			set { SetValue(ZoomLevelProperty, value); }
		}

		public Double Minimum
		{
			get { return (Double)GetValue(MinimumProperty); }
			set { SetValue(MinimumProperty, value); }
		}

		public Double Maximum
		{
			get { return (Double)GetValue(MaximumProperty); }
			set { SetValue(MaximumProperty, value); }
		}

		public Double SmallChange
		{
			get { return (Double)GetValue(SmallChangeProperty); }
			set { SetValue(SmallChangeProperty, value); }
		}

		public Double LargeChange
		{
			get { return (Double)GetValue(LargeChangeProperty); }
			set { SetValue(LargeChangeProperty, value); }
		}

		private Slider zoomSlider;

		/// <summary>
		/// Copies the command's BindableValue into ZoomLevel, but only once the template is applied
		/// and only when the value is a Double. Setting ZoomLevel executes the command again (see
		/// OnPropertyChanged); WPF raises no change when the new value equals the current one, so
		/// the round trip stops there.
		/// </summary>
		private void CommandPropertyChanged(Object changedObject, System.ComponentModel.PropertyChangedEventArgs eventArgs)
		{
			if ((eventArgs.PropertyName == "BindableValue") && (zoomSlider != null))
			{
				Object bindableValue = MainWindow.ZoomCommand.BindableValue;
				if (bindableValue is Double)
				{
					ZoomLevel = (Double)bindableValue;
				}
			}
		}

		/// <summary>
		/// Mirrors the command's enabled state onto the slider. Before the template is applied
		/// there is no slider and the change is dropped; OnApplyTemplate reads the state afresh.
		/// </summary>
		private void CommandCanExecuteChanged(Object sender, EventArgs eventArgs)
		{
			if (zoomSlider != null)
			{
				zoomSlider.IsEnabled = MainWindow.ZoomCommand.CanExecute(null);
			}
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// Returns null if the template has no PART_Slider, and the handlers then ignore the
			// slider; the cast throws if the part exists but is not a Slider.
			zoomSlider = (Slider)GetTemplateChild("PART_Slider");
			if (zoomSlider != null)
			{
				zoomSlider.IsEnabled = MainWindow.ZoomCommand.CanExecute(null);
			}
		}

		/// <summary>
		/// Every ZoomLevel change, whether from a binding, the slider or CommandPropertyChanged, is
		/// passed to the command as its Execute parameter, with no CanExecute check.
		/// </summary>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			if (e.Property == ZoomLevelProperty)
			{
				MainWindow.ZoomCommand.Execute(ZoomLevel);
			}
		}
	}

}
