/*
 * Keeps a radio button's checked state tied to two bindable properties. The button checks itself
 * when Value matches CheckedValue, and once checked it writes CheckedValue back into Value.
 * Changes to either property re-run the match through UpdateState, and IsChecked changes reach
 * RadioGroupChecked through OnPropertyChanged. Matching goes through Compare, which first brings
 * the two operands to a common type.
 */
namespace Fb2Library
{
	using System;
	using System.Collections;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;

	/// <summary>
	/// Добавляет поддержку привязки данных в RadioButton. Значение автоматически
	/// присваивается свойству Value при срабатывании события Checked.
	/// </summary>
	sealed class RadioGroupButton: RadioButton
	{
		public static readonly DependencyProperty ValueProperty =
			DependencyProperty.Register(global::StringTable.GetString(2004213628), typeof(object), typeof(RadioGroupButton),
				new UIPropertyMetadata(null, ValueChanged));

		public static readonly DependencyProperty CheckedValueProperty =
			DependencyProperty.Register(global::StringTable.GetString(2004156233), typeof(object), typeof(RadioGroupButton),
				new UIPropertyMetadata(null, CheckedValueChanged));

		public object Value
		{
			get { return GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		public object CheckedValue
		{
			get { return GetValue(CheckedValueProperty); }
			set { SetValue(CheckedValueProperty, value); }
		}

		/// <summary>
		/// Null sorts below any non-null value, and two nulls are equal. If right is a string, left
		/// is turned into its string form; otherwise right is converted to left's type. For
		/// example, an int 3 compared with an enum value becomes that enum's member 3. Strings
		/// compare case-sensitively in the invariant culture.
		/// </summary>
		private static int Compare(object left, object right, bool ignoreCase)
		{
			if (left == null)
				return (right == null ? 0 : -1);
			else if (right == null)
				return 1;

			Type tr = right.GetType(), tl = left.GetType();

			if (tr == typeof(string))
				left = left.ToString();
			else
				right = ConvertParameter(right, tr, tl);

			if (tl == typeof(string))
				return string.Compare((string)left, (string)right, false, CultureInfo.InvariantCulture);
			else if (ignoreCase)
				return (!left.Equals(right) ? -1 : 0);
			else
				return Comparer.Default.Compare(left, right);
		}

		/// <summary>
		/// Converts parameter from type left to type right. Strings are parsed into enums by name,
		/// case-sensitively, so an unknown name makes Enum.Parse throw. Numbers are mapped to enums
		/// by value, other IConvertible values go through Convert.ChangeType with the invariant
		/// culture, and anything else is returned unchanged.
		/// </summary>
		private static object ConvertParameter(object parameter, Type left, Type right)
		{
			if (left == right)
				return parameter;
			else if (right.IsEnum)
			{
				if (left == typeof(string))
					return Enum.Parse(right, (string)parameter, false);
				else
					return Enum.ToObject(right, parameter);
			}
			else if (parameter is IConvertible)
				return Convert.ChangeType(parameter, right, CultureInfo.InvariantCulture);
			else
				return parameter;
		}

		private void UpdateState()
		{
			// A null CheckedValue always unchecks the button, even when Value is also null and
			// Compare would report a match.
			if (CheckedValue != null && Compare(Value, CheckedValue, false) == 0)
				IsChecked = true;
			else
				IsChecked = false;
		}

		private static void ValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			RadioGroupButton button = obj as RadioGroupButton;

			if (button != null && Compare(button.Value, e.NewValue, false) == 0)
				button.UpdateState();
		}

		private static void CheckedValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			RadioGroupButton button = obj as RadioGroupButton;

			if (button != null)
				button.UpdateState();
		}

		private static void RadioGroupChecked(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			RadioGroupButton button = obj as RadioGroupButton;

			// Only a true IsChecked, not false or null, with a non-null CheckedValue pushes into
			// Value, so unchecking never clears Value.
			if (button != null && (button.IsChecked ?? false) && button.CheckedValue != null)
				button.Value = button.CheckedValue;
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			// Changes to IsChecked are caught here and forwarded to RadioGroupChecked.
			if (e.Property == IsCheckedProperty)
				RadioGroupChecked(this, e);
		}
	}
}
