/*
 * A WPF templated search box that mirrors its SearchText into a templated AutoCompleteBox and
 * raises a bubbling StartSearch event. In Instant mode each SearchText change restarts a
 * DispatcherTimer, so StartSearch fires once typing pauses for SearchEventTimeDelay. In Delayed
 * mode it fires when Return is pressed. Each SearchText change also recomputes IsSearchAreaActive
 * and IsSearchTextEmpty through their coerce callbacks. OnApplyTemplate must find
 * PART_AutoCompleteBox before the selection properties, the clear command or focus handling use
 * it.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Fb2Library.Controls;

namespace Fb2Library
{
	public class SearchControl : Control
	{
		public static readonly RoutedUICommand ClearSearchTextCommand = new RoutedUICommand("Clear search text", "Clear search text", typeof (SearchControl));

		public static DependencyProperty SearchModeProperty = DependencyProperty.Register("SearchMode", typeof (SearchMode), typeof (SearchControl), new PropertyMetadata(SearchMode.Instant));
		/// <summary>
		/// Defaults to 500 ms; a change is pushed into the timer's interval by
		/// OnSearchEventTimeDelayPropertyChanged.
		/// </summary>
		public static DependencyProperty SearchEventTimeDelayProperty = DependencyProperty.Register("SearchEventTimeDelay", typeof (Duration), typeof (SearchControl), new FrameworkPropertyMetadata(new Duration(new System.TimeSpan(0, 0, 0, 0, 500)), OnSearchEventTimeDelayPropertyChanged));
		/// <summary>
		/// Every change, whether typed into the box through the two-way binding or set in code,
		/// goes through OnAnyPropertyChanged.
		/// </summary>
		public static DependencyProperty SearchTextProperty = DependencyProperty.Register("SearchText", typeof (string), typeof (SearchControl), new FrameworkPropertyMetadata(string.Empty,OnAnyPropertyChanged));
		public static DependencyProperty IsSearchAreaActiveProperty = DependencyProperty.Register("IsSearchAreaActive", typeof (bool), typeof (SearchControl), new UIPropertyMetadata(false,null, OnIsSearchAreaActiveProperty));
		public static readonly DependencyProperty IsSearchTextEmptyProperty = DependencyProperty.Register("IsSearchTextEmpty", typeof (bool), typeof (SearchControl), new UIPropertyMetadata(true,null, OnIsSearchTextEmputyProperty));

		public static readonly DependencyProperty EmptyTextProperty = DependencyProperty.Register("EmptyText", typeof(string), typeof(SearchControl), new UIPropertyMetadata(null, OnEmptyTextPropertyChanged));

		public static readonly RoutedEvent StartSearchEvent = EventManager.RegisterRoutedEvent("StartSearch", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SearchControl));

		static SearchControl()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof (SearchControl),
				new FrameworkPropertyMetadata(typeof (SearchControl)));
		}

		/// <summary>
		/// Acts as a one-shot timer: SearchText changes in Instant mode start it, and its first
		/// tick stops it, so one pause yields one StartSearch.
		/// </summary>
		private readonly DispatcherTimer _dispatchTimer;

		public SearchControl()
		{
			// The interval comes from SearchEventTimeDelay at construction, and later changes
			// arrive through the property callback.
			_dispatchTimer = new DispatcherTimer
			                 	{
			                 		Interval = SearchEventTimeDelay.TimeSpan
			                 	};

			_dispatchTimer.Tick += OnDispatchTimerTick;

			CommandBindings.Add(new CommandBinding(ClearSearchTextCommand, OnCommandExecuted));
		}

		public SearchMode SearchMode
		{
			get { return (SearchMode) GetValue(SearchModeProperty); }
			set { SetValue(SearchModeProperty, value); }
		}

		public Duration SearchEventTimeDelay
		{
			get { return (Duration) GetValue(SearchEventTimeDelayProperty); }
			set { SetValue(SearchEventTimeDelayProperty, value); }
		}

		public string SearchText
		{
			get { return (string) GetValue(SearchTextProperty); }
			set { SetValue(SearchTextProperty, value); }
		}

		public bool IsSearchAreaActive
		{
			get { return (bool) GetValue(IsSearchAreaActiveProperty); }
			set { SetValue(IsSearchAreaActiveProperty, value); }
		}
		public bool IsSearchTextEmpty
		{
			get { return (bool) GetValue(IsSearchTextEmptyProperty); }
			set { SetValue(IsSearchTextEmptyProperty, value); }
		}

		public string EmptyText
		{
			get { return (string)GetValue(EmptyTextProperty); }
			set
			{
				SetValue(EmptyTextProperty, value);
			}
		}

		public event RoutedEventHandler StartSearch
		{
			add { AddHandler(StartSearchEvent, value); }
			remove { RemoveHandler(StartSearchEvent, value); }
		}

		AutoCompleteBox _autoCompleteBox;
		TextBlock _emptyTextBlock;

		/// <summary>
		/// These forward to the templated AutoCompleteBox, so they work only after OnApplyTemplate
		/// has found PART_AutoCompleteBox.
		/// </summary>
		public string SelectedText
		{
			get { return _autoCompleteBox.SelectedText; }
			set { _autoCompleteBox.SelectedText = value; }
		}
		public int SelectionStart
		{
			get { return _autoCompleteBox.SelectionStart; }
			set { _autoCompleteBox.SelectionStart = value; }
		}
		public int SelectionLength
		{
			get { return _autoCompleteBox.SelectionLength; }
			set { _autoCompleteBox.SelectionLength = value; }
		}

		[Localizable(false)]
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			_autoCompleteBox = (AutoCompleteBox) GetTemplateChild("PART_AutoCompleteBox");
			if (_autoCompleteBox != null)
			{
				// UpdateSourceTrigger.PropertyChanged pushes every keystroke into SearchText, so
				// the timer restarts per character rather than when focus is lost.
				_autoCompleteBox.SetBinding(AutoCompleteBox.TextProperty, new Binding("SearchText")
				                                                                   {
				                                                                   	Source = this,
				                                                                   	Mode = BindingMode.TwoWay,
				                                                                   	UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
				                                                                   });
			}
			_emptyTextBlock = (TextBlock)GetTemplateChild("PART_EmptyTextBlock");
			if(_emptyTextBlock!=null)
			{
				// EmptyText may have been set before the template existed, so it is copied here;
				// later changes reach the block through OnEmptyTextPropertyChanged.
				_emptyTextBlock.Text = EmptyText;
			}
		}

		void OnDispatchTimerTick(object sender, System.EventArgs e)
		{
			// Stopping first makes the timer fire once; otherwise StartSearch would repeat every
			// interval.
			_dispatchTimer.Stop();
			OnStartSearch();
		}

		static void OnSearchEventTimeDelayPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SearchControl searchControl = d as SearchControl;
			if (searchControl == null)
				return;
			searchControl._dispatchTimer.Interval = ((Duration) e.NewValue).TimeSpan;
			// Discards any search already waiting; the next SearchText change starts the countdown
			// with the new interval.
			searchControl._dispatchTimer.Stop();
		}

		static void OnAnyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SearchControl searchControl = d as SearchControl;
			if (searchControl == null) return;
			if(searchControl.SearchMode == SearchMode.Instant)
			{
				// Stop then Start restarts the countdown from zero: with a 500 ms delay, keys
				// typed at 0, 300 and 600 ms give a single StartSearch at 1100 ms.
				searchControl._dispatchTimer.Stop();
				searchControl._dispatchTimer.Start();
			}
			// The coerce callbacks ignore the stored value and recompute both flags from
			// SearchText, so the flags follow the text in either mode.
			searchControl.CoerceValue(IsSearchAreaActiveProperty);
			searchControl.CoerceValue(IsSearchTextEmptyProperty);
		}

		static object OnIsSearchAreaActiveProperty(DependencyObject d, object baseValue)
		{
			SearchControl searchControl = d as SearchControl;
			if (searchControl == null) return false;
			// Active while there is text or while keyboard focus is anywhere inside the control,
			// so an empty box with focus still counts as active.
			return !string.IsNullOrEmpty(searchControl.SearchText) || searchControl.IsKeyboardFocusWithin;
		}
		static object OnIsSearchTextEmputyProperty(DependencyObject d, object baseValue)
		{
			SearchControl searchControl = d as SearchControl;
			if (searchControl == null) return true;
			return string.IsNullOrEmpty(searchControl.SearchText);
		}

		static void OnEmptyTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SearchControl searchControl = d as SearchControl;
			if(searchControl !=null && searchControl._emptyTextBlock!=null)
			{
				searchControl._emptyTextBlock.Text = e.NewValue as string;
			}
		}

		protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnIsKeyboardFocusedChanged(e);
			// Focus entering or leaving changes the second half of the IsSearchAreaActive rule, so
			// the flag is recomputed here.
			this.CoerceValue(IsSearchAreaActiveProperty);
		}

		void OnStartSearch()
		{
			RoutedEventArgs newEvenrArgs = new RoutedEventArgs(StartSearchEvent);
			RaiseEvent(newEvenrArgs);
		}

		void OnCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// Clearing SearchText runs OnAnyPropertyChanged, so in Instant mode this also
			// schedules a search for the empty text.
			SearchText = string.Empty;
			bool result =_autoCompleteBox.Focus();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Escape clears the text only in Instant mode, and Return starts a search only in
			// Delayed mode; both handled cases skip base.OnKeyDown.
			if(e.Key == Key.Escape && SearchMode == SearchMode.Instant)
			{
				SearchText = string.Empty;
				return;
			}
			if((e.Key == Key.Return || e.Key ==Key.Return) && SearchMode == SearchMode.Delayed)
			{
				OnStartSearch();
				return;
			}
			base.OnKeyDown(e);
		}

		protected override void OnGotFocus(RoutedEventArgs e)
		{
			base.OnGotFocus(e);
			// Passes focus from the control to the inner box so that typing lands in its text
			// field.
			_autoCompleteBox.Focus();
		}
	}
}
