/*
 * Layers one text style's editable settings over a configuration element, and falls back to
 * defaults taken from a WPF flow element when a setting is not configured. SetDefaultValues copies
 * values that a Block, Paragraph or Inline gets from a style, or by inheritance when that is
 * allowed, into private fields and raises change notifications. Each style property getter returns
 * the stored value when the member is dirty or its bit is set in the "Flags" configuration value,
 * and the captured default otherwise. Setters store through the base and set that bit.
 * AcceptChanges then commits dirty members and drops any that equal the captured default.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.ComponentModel;

namespace Fb2Library.Config {
	using Block = System.Windows.Documents.Block;

	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	class StyleElementWrapper : ConfigSectionWrapper {
		private readonly string name;
		private readonly string resourceName;
		/// <summary>
		/// Each default stays null, or default(FontWeight) and default(FontStyle) for the two
		/// structs, until a SetDefaultValues overload captures a style-supplied value. A getter
		/// returns the default only for a member that is neither dirty nor flagged.
		/// </summary>
		private FontFamily defaultFontFamily;
		private double? defaultFontSize;
		private FontWeight defaultFontWeight;
		private FontStyle defaultFontStyle;
		private TextAlignment? defaultTextAlignment;
		private Thickness? defaultMargin;
		private Brush defaultBackground;
		private Brush defaultForeground;
		private double? defaultLineHeight;
		private double? defaultTextIndent;

		/// <summary>
		/// Name and resourceName are only stored, and they are exposed unchanged.
		/// </summary>
		public StyleElementWrapper(ConfigurationElement configSection, string name, [Localizable(false)] string resourceName)
			: base(configSection) {
			this.name = name;
			this.resourceName = resourceName;
		}

		#region Properties

		public string Name {
			get { return name; }
		}

		public string ResourceName {
			get { return resourceName; }
		}

		#endregion

		/// <summary>
		/// Because &amp;&amp; binds tighter than ||, a value that comes from a style is always
		/// captured, while an inherited value is captured only when allowInheritedValues is true. A
		/// local or default-sourced value leaves the field untouched, so an earlier capture
		/// survives. FontWeight also notifies IsBold because that property is derived from it.
		/// </summary>
		private void SetDefaultValues(TextElement element, Boolean allowInheritedValues) {
			var fontFamilyValueSource = DependencyPropertyHelper.GetValueSource(element, TextElement.FontFamilyProperty);
			if (allowInheritedValues && fontFamilyValueSource.BaseValueSource == BaseValueSource.Inherited ||
			    fontFamilyValueSource.BaseValueSource == BaseValueSource.Style) {
				defaultFontFamily = element.FontFamily;
				NotifyPropertyChanged("FontFamily");
			}
			var fontSizeValueSource = DependencyPropertyHelper.GetValueSource(element, TextElement.FontSizeProperty);
			if (allowInheritedValues && fontSizeValueSource.BaseValueSource == BaseValueSource.Inherited ||
			    fontSizeValueSource.BaseValueSource == BaseValueSource.Style) {
				defaultFontSize = element.FontSize;
				NotifyPropertyChanged("FontSize");
			}
			var fontWeightValueSource = DependencyPropertyHelper.GetValueSource(element, TextElement.FontWeightProperty);
			if (allowInheritedValues && fontWeightValueSource.BaseValueSource == BaseValueSource.Inherited ||
			    fontWeightValueSource.BaseValueSource == BaseValueSource.Style) {
				defaultFontWeight = element.FontWeight;
				NotifyPropertyChanged("FontWeight");
				NotifyPropertyChanged("IsBold");
			}
			var fontStyleValueSource = DependencyPropertyHelper.GetValueSource(element, TextElement.FontStyleProperty);
			if (allowInheritedValues && fontStyleValueSource.BaseValueSource == BaseValueSource.Inherited ||
			    fontStyleValueSource.BaseValueSource == BaseValueSource.Style) {
				defaultFontStyle = element.FontStyle;
				NotifyPropertyChanged("FontStyle");
			}
			var backgroundValueSource = DependencyPropertyHelper.GetValueSource(element, TextElement.BackgroundProperty);
			if (allowInheritedValues && backgroundValueSource.BaseValueSource == BaseValueSource.Inherited ||
			    backgroundValueSource.BaseValueSource == BaseValueSource.Style) {
				defaultBackground = element.Background;
				NotifyPropertyChanged("Background");
			}
			var foregroundValueSource = DependencyPropertyHelper.GetValueSource(element, TextElement.ForegroundProperty);
			if (allowInheritedValues && foregroundValueSource.BaseValueSource == BaseValueSource.Inherited ||
			    foregroundValueSource.BaseValueSource == BaseValueSource.Style) {
				defaultForeground = element.Foreground;
				NotifyPropertyChanged("Foreground");
			}
		}

		/// <summary>
		/// Adds block alignment, margin and line height to the TextElement values and uses the same
		/// source test. Text indent is left to the Paragraph overload.
		/// </summary>
		public void SetDefaultValues(Block section, Boolean allowInheritedValues) {
			SetDefaultValues((TextElement)section, allowInheritedValues);
			var textAlignmentValueSource = DependencyPropertyHelper.GetValueSource(section, Block.TextAlignmentProperty);
			if (allowInheritedValues && textAlignmentValueSource.BaseValueSource == BaseValueSource.Inherited ||
			    textAlignmentValueSource.BaseValueSource == BaseValueSource.Style) {
				defaultTextAlignment = section.TextAlignment;
				NotifyPropertyChanged("TextAlignment");
			}
			var marginValueSource = DependencyPropertyHelper.GetValueSource(section, Block.MarginProperty);
			if (allowInheritedValues && marginValueSource.BaseValueSource == BaseValueSource.Inherited ||
			    marginValueSource.BaseValueSource == BaseValueSource.Style) {
				defaultMargin = section.Margin;
				NotifyPropertyChanged("Margin");
			}
			var lineHeightValueSource = DependencyPropertyHelper.GetValueSource(section, Block.LineHeightProperty);
			if (allowInheritedValues && lineHeightValueSource.BaseValueSource == BaseValueSource.Inherited ||
			    lineHeightValueSource.BaseValueSource == BaseValueSource.Style) {
				defaultLineHeight = section.LineHeight;
				NotifyPropertyChanged("LineHeight");
			}
		}

		/// <summary>
		/// The Block overload runs the TextElement reads again, so those values are captured and
		/// notified twice. Only TextIndent is specific to Paragraph.
		/// </summary>
		public void SetDefaultValues(Paragraph paragraph, Boolean allowInheritedValues) {
			SetDefaultValues((TextElement)paragraph, allowInheritedValues);
			SetDefaultValues((Block)paragraph, allowInheritedValues);
			var textIndentValueSource = DependencyPropertyHelper.GetValueSource(paragraph, Paragraph.TextIndentProperty);
			if (allowInheritedValues && textIndentValueSource.BaseValueSource == BaseValueSource.Inherited ||
			    textIndentValueSource.BaseValueSource == BaseValueSource.Style) {
				defaultTextIndent = paragraph.TextIndent;
				NotifyPropertyChanged("TextIndent");
			}
		}

		/// <summary>
		/// Inlines have only the TextElement properties, so nothing else is captured.
		/// </summary>
		public void SetDefaultValues(Inline inline, Boolean allowInheritedValues) {
			SetDefaultValues((TextElement)inline, allowInheritedValues);
		}

		/// <summary>
		/// Returns true only when every bit of flag is present in the current Flags value.
		/// </summary>
		private Boolean IsFlagSet(StyleFields flag) {
			var currentFlags = (StyleFields)GetValue("Flags");
			if ((currentFlags & flag) == flag)
				return true;
			return false;
		}

		/// <summary>
		/// Only adds bits. A bit is cleared only in AcceptChanges.
		/// </summary>
		private void SetFlag(StyleFields flag) {
			var currentFlags = (StyleFields)GetValue("Flags");
			currentFlags |= flag;
			SetValue("Flags", currentFlags);
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public override void AcceptChanges() {
			// A snapshot of the captured defaults, keyed by configuration property name. A member
			// missing from this dictionary is committed as it is, with no default comparison.
			var defaultValues = new Dictionary<string, Object> {
				{ "FontFamily", defaultFontFamily },
				{ "FontSize", defaultFontSize },
				{ "FontWeight", defaultFontWeight },
				{ "FontStyle", defaultFontStyle },
				{ "TextAlignment", defaultTextAlignment },
				{ "Margin", defaultMargin },
				{ "Background", defaultBackground },
				{ "Foreground", defaultForeground },
				{ "LineHeight",defaultLineHeight },
				{ "TextIndent", defaultTextIndent },
			};

			// Without a Flags property the element cannot record which members are configured, so
			// the commit is refused.
			PropertyInformation flagsProperty = ConfigSection.ElementInformation.Properties["Flags"];
			if (flagsProperty == null)
				throw new InvalidOperationException();

			// Starts from the Flags value held in the element's property information. It is
			// updated member by member in the loop and written back once at the end.
			var configuredFlags = (StyleFields)flagsProperty.Value;
			foreach (PropertyInformation element in ConfigSection.ElementInformation.Properties) {
				string elementName = element.Name;
				if (String.Compare(elementName, "Flags") == 0)
					continue;
				if (IsDirtyMember(elementName)) {
					// Every dirty configuration property other than Flags must be named after a
					// StyleFields member, otherwise Enum.Parse throws.
					var flag = (StyleFields)Enum.Parse(typeof(StyleFields), elementName);
					var currentValue = GetValue(elementName);
					if (defaultValues.ContainsKey(elementName)) {
						object defaultValue = defaultValues[elementName];
						object configuredValue = element.Value;
						// A value equal to the captured default is not stored. If the member was
						// configured, the element reverts to its declared default and loses its
						// flag, so the getter falls back to the default. Example: with a captured
						// FontSize of 12, setting 12 clears the flag and stores nothing, while
						// setting 14 is stored below with the flag set. Two nulls count as equal
						// through ReferenceEquals.
						if (Object.ReferenceEquals(currentValue, defaultValue) || (currentValue != null && currentValue.Equals(defaultValue))) {
							if ((configuredFlags & flag) == flag) {
								element.Value = element.DefaultValue;
								configuredFlags &= ~flag;
								NotifyConfigurationChanged(elementName);
							}
							continue;
						}
						else
							if (Object.ReferenceEquals(configuredValue, defaultValue) || (configuredValue != null && configuredValue.Equals(defaultValue))) {
								element.Value = element.DefaultValue;
								configuredFlags &= ~flag;
							}
					}
					element.Value = currentValue;
					configuredFlags |= flag;
					NotifyConfigurationChanged(elementName);
				}
			}
			// The flags are written after every per-member decision, so they match the values
			// assigned in the loop.
			flagsProperty.Value = configuredFlags;

			// The dirty markers are cleared only after the values and flags have been written to
			// the element.
			ResetDirty();
		}

		#region Default properties values

		public FontFamily DefaultFontFamily {
			get { return defaultFontFamily; }
		}

		public double? DefaultFontSize {
			get { return defaultFontSize; }
		}

		public FontWeight DefaultFontWeight {
			get { return defaultFontWeight; }
		}

		public FontStyle DefaultFontStyle {
			get { return defaultFontStyle; }
		}

		public TextAlignment? DefaultTextAlignment {
			get { return defaultTextAlignment; }
		}

		public Thickness? DefaultMargin {
			get { return defaultMargin; }
		}

		public Brush DefaultBackground {
			get { return defaultBackground; }
		}

		public Brush DefaultForeground {
			get { return defaultForeground; }
		}

		public double? DefaultLineHeight {
			get { return defaultLineHeight; }
		}

		public double? DefaultTextIndent {
			get { return defaultTextIndent; }
		}

		#endregion

		#region Properties

		public FontFamily FontFamily {
			get {
				// A dirty member or a set flag wins; otherwise the captured default is returned,
				// which is null until SetDefaultValues has captured a font family. The other style
				// properties follow the same pattern.
				if (IsDirtyMember("FontFamily") || IsFlagSet(StyleFields.FontFamily))
					return (FontFamily)GetValue("FontFamily");
				return defaultFontFamily;
			}
			// Any assignment flags the member, even one equal to the default. AcceptChanges later
			// decides whether it stays configured.
			set {
				SetValue("FontFamily", value);
				SetFlag(StyleFields.FontFamily);
			}
		}

		public double? FontSize {
			get {
				if (IsDirtyMember("FontSize") || IsFlagSet(StyleFields.FontSize))
					return (double?)GetValue("FontSize");
				return defaultFontSize;
			}
			set {
				SetValue("FontSize", value);
				SetFlag(StyleFields.FontSize);
			}
		}

		public FontWeight FontWeight {
			get {
				if (IsDirtyMember("FontWeight") || IsFlagSet(StyleFields.FontWeight))
					return (FontWeight)GetValue("FontWeight");
				return defaultFontWeight;
			}
			set {
				SetValue("FontWeight", value);
				SetFlag(StyleFields.FontWeight);
				// IsBold is derived from FontWeight, so its listeners are notified here.
				NotifyPropertyChanged("IsBold");
			}
		}

		public FontStyle FontStyle {
			get {
				if (IsDirtyMember("FontStyle") || IsFlagSet(StyleFields.FontStyle))
					return (FontStyle)GetValue("FontStyle");
				return defaultFontStyle;
			}
			set {
				SetValue("FontStyle", value);
				SetFlag(StyleFields.FontStyle);
				NotifyPropertyChanged("IsItalic");
			}
		}

		public TextAlignment? TextAlignment {
			get {
				if (IsDirtyMember("TextAlignment") || IsFlagSet(StyleFields.TextAlignment))
					return (TextAlignment?)GetValue("TextAlignment");
				return defaultTextAlignment;
			}
			set {
				SetValue("TextAlignment", value);
				SetFlag(StyleFields.TextAlignment);
			}
		}

		public Thickness? Margin {
			get {
				if (IsDirtyMember("Margin") || IsFlagSet(StyleFields.Margin))
					return (Thickness?)GetValue("Margin");
				return defaultMargin;
			}
			set {
				SetValue("Margin", value);
				SetFlag(StyleFields.Margin);
			}
		}

		public double? MarginLeft {
			get {
				// Null whenever neither a stored margin nor a default margin exists.
				Thickness? actualThickness = Margin;
				if (actualThickness.HasValue)
					return actualThickness.Value.Left;
				return null;
			}
			set {
				Thickness? actualThickness = Margin ?? new Thickness();
				if (value.HasValue)
					Margin = new Thickness((double)value.Value, actualThickness.Value.Top, actualThickness.Value.Right, actualThickness.Value.Bottom);
			}
		}

		public double? MarginTop {
			get {
				Thickness? actualThickness = Margin;
				if (actualThickness.HasValue)
					return actualThickness.Value.Top;
				return null;
			}
			// With no margin yet, an edit starts from a zero Thickness: with Margin null, setting
			// MarginTop to 5 gives Thickness(0, 5, 0, 0). A null value changes nothing. Every
			// change goes through Margin, so the Margin flag is set, and the other three sides
			// work the same way.
			set {
				Thickness? actualThickness = Margin ?? new Thickness();
				if (value.HasValue)
					Margin = new Thickness(actualThickness.Value.Left, (double)value.Value, actualThickness.Value.Right, actualThickness.Value.Bottom);
			}
		}

		public double? MarginRight {
			get {
				Thickness? actualThickness = Margin;
				if (actualThickness.HasValue)
					return actualThickness.Value.Right;
				return null;
			}
			set {
				Thickness? actualThickness = Margin ?? new Thickness();
				if (value.HasValue)
					Margin = new Thickness(actualThickness.Value.Left, actualThickness.Value.Top, (double)value.Value, actualThickness.Value.Bottom);
			}
		}

		public double? MarginBottom {
			get {
				Thickness? actualThickness = Margin;
				if (actualThickness.HasValue)
					return actualThickness.Value.Bottom;
				return null;
			}
			set {
				Thickness? actualThickness = Margin ?? new Thickness();
				if (value.HasValue)
					Margin = new Thickness(actualThickness.Value.Left, actualThickness.Value.Top, actualThickness.Value.Right, (double)value.Value);
			}
		}

		public Brush Background {
			get {
				if (IsDirtyMember("Background") || IsFlagSet(StyleFields.Background))
					return (Brush)GetValue("Background");
				return defaultBackground;
			}
			set {
				SetValue("Background", value);
				SetFlag(StyleFields.Background);
			}
		}

		public Brush Foreground {
			get {
				if (IsDirtyMember("Foreground") || IsFlagSet(StyleFields.Foreground))
					return (Brush)GetValue("Foreground");
				return defaultForeground;
			}
			set {
				SetValue("Foreground", value);
				SetFlag(StyleFields.Foreground);
			}
		}

		public double? LineHeight {
			get {
				if (IsDirtyMember("LineHeight") || IsFlagSet(StyleFields.LineHeight))
					return (double?)GetValue("LineHeight");
				return defaultLineHeight;
			}
			set {
				SetValue("LineHeight", value);
				SetFlag(StyleFields.LineHeight);
			}
		}

		public double? TextIndent {
			get {
				if (IsDirtyMember("TextIndent") || IsFlagSet(StyleFields.TextIndent))
					return (double?)GetValue("TextIndent");
				return defaultTextIndent;
			}
			set {
				SetValue("TextIndent", value);
				SetFlag(StyleFields.TextIndent);
			}
		}

		public Boolean IsBold {
			// Only exactly FontWeights.Bold counts as bold. Setting false writes Normal whatever
			// weight was there before, so SemiBold, for example, is replaced.
			get { return FontWeight == FontWeights.Bold; }
			set { FontWeight = value ? FontWeights.Bold : FontWeights.Normal; }
		}

		public Boolean IsItalic {
			get { return FontStyle == FontStyles.Italic; }
			set { FontStyle = value ? FontStyles.Italic : FontStyles.Normal; }
		}

		public LineIndentMode? LineIndent {
			get {
				// Maps the sign of TextIndent: 0 gives None, 25 gives Positive and -12.5 gives
				// Negative. A null indent gives null, and a NaN indent makes Math.Sign throw.
				double? textIndent = TextIndent;
				if (textIndent.HasValue)
					switch (Math.Sign(textIndent.Value)) {
						case 0:
							return global::LineIndentMode.None;
						case 1:
							return global::LineIndentMode.Positive;
						default:
							return global::LineIndentMode.Negative;
					}
				return null;
			}
			set {
				// Writes fixed indents, so choosing Positive and then reading TextIndent gives 50
				// whatever the earlier size was. Null stores a null indent and still flags the
				// member.
				if (value.HasValue)
					switch (value.Value) {
						case global::LineIndentMode.None:
							TextIndent = 0.0;
							break;
						case global::LineIndentMode.Positive:
							TextIndent = 50.0;
							break;
						case global::LineIndentMode.Negative:
							TextIndent = -50.0;
							break;
					}
				else
					TextIndent = null;
			}
		}

		#endregion
	}
}
