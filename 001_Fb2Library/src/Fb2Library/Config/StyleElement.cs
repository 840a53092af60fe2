/*
 * Describes a text style read from configuration: a Flags bit set saying which fields are
 * specified, plus optional WPF font, alignment, spacing and brush values. The static constructor
 * builds one shared set of property descriptors, and each typed accessor reads or writes its value
 * through them. ApplyTo then turns the flagged values into WPF setters on a Style, starting from a
 * base style's setters and overriding those this element specifies. A value whose bits are clear
 * in Flags is ignored by ApplyTo even when it is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Fb2Library.Config
{
    using Block = System.Windows.Documents.Block;

    public class StyleElement : ConfigurationElement
    {
        /// <summary>
        /// Descriptors are shared by every instance; their names come from nameof on the matching
        /// accessors, and ApplyTo parses those names as StyleFields members, so each property name
        /// and its enum member must stay spelled alike.
        /// </summary>
        private static readonly ConfigurationProperty flags;
        private static readonly ConfigurationProperty fontFaimlyProperty;
        private static readonly ConfigurationProperty fontSizeProperty;
        private static readonly ConfigurationProperty fontWeightProperty;
        private static readonly ConfigurationProperty fontStyleProperty;
        private static readonly ConfigurationProperty textAlignmentProperty;
        private static readonly ConfigurationProperty marginProperty;
        private static readonly ConfigurationProperty backgroundProperty;
        private static readonly ConfigurationProperty foregroundProperty;
        private static readonly ConfigurationProperty lineHeightProperty;
        private static readonly ConfigurationProperty textIndentProperty;
        private static readonly ConfigurationPropertyCollection properties;

        static StyleElement()
        {
            flags = new ConfigurationProperty(nameof(Flags), typeof(StyleFields), StyleFields.None);
            fontFaimlyProperty = new ConfigurationProperty(nameof(FontFamily), typeof(FontFamily));
            fontSizeProperty = new ConfigurationProperty(nameof(FontSize), typeof(double?));
            fontWeightProperty = new ConfigurationProperty(nameof(FontWeight), typeof(FontWeight), null);
            fontStyleProperty = new ConfigurationProperty(nameof(FontStyle), typeof(FontStyle), null);
            textAlignmentProperty = new ConfigurationProperty(nameof(TextAlignment), typeof(TextAlignment?));
            marginProperty = new ConfigurationProperty(nameof(Margin), typeof(Thickness?));
            backgroundProperty = new ConfigurationProperty(nameof(Background), typeof(Brush));
            foregroundProperty = new ConfigurationProperty(nameof(Foreground), typeof(Brush));
            lineHeightProperty = new ConfigurationProperty(nameof(LineHeight), typeof(double?));
            textIndentProperty = new ConfigurationProperty(nameof(TextIndent), typeof(double?));

            var properties = new ConfigurationPropertyCollection();
            properties.Add(flags);
            properties.Add(fontFaimlyProperty);
            properties.Add(fontSizeProperty);
            properties.Add(fontWeightProperty);
            properties.Add(fontStyleProperty);
            properties.Add(textAlignmentProperty);
            properties.Add(marginProperty);
            properties.Add(backgroundProperty);
            properties.Add(foregroundProperty);
            properties.Add(lineHeightProperty);
            properties.Add(textIndentProperty);

            StyleElement.properties = properties;
        }

        protected override ConfigurationPropertyCollection Properties => properties;
        
        /// <summary>
        /// Bit set of StyleFields saying which of the values below ApplyTo uses; a field counts
        /// only when all of its bits are set here.
        /// </summary>
        [ConfigurationProperty(nameof(Flags), DefaultValue = StyleFields.None)]
        [DefaultValue(StyleFields.None)]
        public StyleFields Flags
        {
            get { return (StyleFields)this[flags]; }
            set { this[flags] = value; }
        }

        [ConfigurationProperty(nameof(FontFamily), DefaultValue = null)]
        [TypeConverter(typeof(FontFamilyConverter))]
        public FontFamily FontFamily
        {
            get { return (FontFamily)this[fontFaimlyProperty]; }
            set { this[fontFaimlyProperty] = value; }
        }

        [ConfigurationProperty(nameof(FontSize), DefaultValue = null)]
        public double? FontSize
        {
            get { return (double?)this[fontSizeProperty]; }
            set { this[fontSizeProperty] = value; }
        }

        [ConfigurationProperty(nameof(FontWeight), DefaultValue = null)]
        [TypeConverter(typeof(FontWeightConverter))]
        public FontWeight FontWeight
        {
            get { return (FontWeight)this[fontWeightProperty]; }
            set { this[fontWeightProperty] = value; }
        }

        [ConfigurationProperty(nameof(FontStyle), DefaultValue = null)]
        [TypeConverter(typeof(FontStyleConverter))]
        public FontStyle FontStyle
        {
            get { return (FontStyle)this[fontStyleProperty]; }
            set { this[fontStyleProperty] = value; }
        }

        [ConfigurationProperty(nameof(TextAlignment), DefaultValue = null)]
        public TextAlignment? TextAlignment
        {
            get { return (TextAlignment?)this[textAlignmentProperty]; }
            set { this[textAlignmentProperty] = value; }
        }

        [ConfigurationProperty(nameof(Margin), DefaultValue = null)]
        [TypeConverter(typeof(ThicknessConverter))]
        public Thickness? Margin
        {
            get { return (Thickness?)this[marginProperty]; }
            set { this[marginProperty] = value; }
        }

        [ConfigurationProperty(nameof(Background), DefaultValue = null)]
        [TypeConverter(typeof(BrushConverter))]
        public Brush Background
        {
            get { return (Brush)this[backgroundProperty]; }
            set { this[backgroundProperty] = value; }
        }

        [ConfigurationProperty(nameof(Foreground), DefaultValue = null)]
        [TypeConverter(typeof(BrushConverter))]
        public Brush Foreground
        {
            get { return (Brush)this[foregroundProperty]; }
            set { this[foregroundProperty] = value; }
        }

        [ConfigurationProperty(nameof(LineHeight), DefaultValue = null)]
        public double? LineHeight
        {
            get { return (double?)this[lineHeightProperty]; }
            set { this[lineHeightProperty] = value; }
        }

        [ConfigurationProperty(nameof(TextIndent), DefaultValue = null)]
        public double? TextIndent
        {
            get { return (double?)this[textIndentProperty]; }
            set { this[textIndentProperty] = value; }
        }

        /// <summary>
        /// Fills style with setters taken from baseStyle, with this element's values replacing
        /// those for the same property and its other specified values appended after them. Both
        /// arguments must be non-null, and style must still accept new setters. Example: the base
        /// sets FontSize 12 and Foreground, and Flags holds FontSize and Margin with FontSize 16;
        /// style then gets FontSize 16 and the base Foreground in base order, followed by Margin.
        /// </summary>
        public void ApplyTo<T>(Style style, Style baseStyle)
        {
            // Maps each style field to the WPF dependency property it sets; a parsed field with no
            // entry here is skipped.
            var dependencyPropertiesDictionary = new Dictionary<StyleFields, DependencyProperty>
                {
                    { StyleFields.FontFamily, TextElement.FontFamilyProperty },
                    { StyleFields.FontSize, TextElement.FontSizeProperty },
                    { StyleFields.FontWeight, TextElement.FontWeightProperty },
                    { StyleFields.FontStyle, TextElement.FontStyleProperty },
                    { StyleFields.TextAlignment, Block.TextAlignmentProperty },
                    { StyleFields.Margin, Block.MarginProperty },
                    { StyleFields.Background, TextElement.BackgroundProperty },
                    { StyleFields.Foreground, TextElement.ForegroundProperty },
                    { StyleFields.LineHeight, Block.LineHeightProperty },
                    { StyleFields.TextIndent, Paragraph.TextIndentProperty }
                };

            // Collects this element's chosen values keyed by dependency property; the merge below
            // removes entries as it uses them, so what is left at the end has no counterpart in
            // the base style.
            var dependencyProperties = new System.Collections.Generic.Dictionary<DependencyProperty, object>(dependencyPropertiesDictionary.Count);

            if (style == null)
            {
                throw new ArgumentNullException(paramName: nameof(style));
            }

            if (baseStyle == null)
            {
                throw new ArgumentNullException(paramName: nameof(baseStyle));
            }

            StyleFields specifiedFields = this.Flags;
            // Walks the descriptors in the order they were added, keeping a value only when its
            // name parses to a StyleFields member, every bit of that member is set in Flags, and
            // the map above knows its dependency property. The Flags descriptor itself is always
            // left out, since the map has no entry for it.
            foreach (ConfigurationProperty configProperty in properties)
            {
                StyleFields styleField;
                if (Enum.TryParse(configProperty.Name, out styleField)
                    && (specifiedFields & styleField) == styleField
                    && dependencyPropertiesDictionary.ContainsKey(styleField))
                {
                    dependencyProperties.Add(dependencyPropertiesDictionary[styleField], this[configProperty.Name]);
                }
            }

            // Copies every base setter in base order; where this element has a value for the same
            // property, that value is used instead and the entry is removed, so the last loop does
            // not add the property a second time.
            foreach (Setter baseStyleSetter in baseStyle.Setters)
            {
                object thisValue;
                if (dependencyProperties.TryGetValue(baseStyleSetter.Property, out thisValue))
                {
                    dependencyProperties.Remove(baseStyleSetter.Property);
                }
                else
                {
                    thisValue = baseStyleSetter.Value;
                }
                style.Setters.Add(new Setter(baseStyleSetter.Property, thisValue));
            }

            // Appends the remaining values, those for properties the base style does not set.
            foreach (var remainingValue in dependencyProperties)
            {
                style.Setters.Add(new Setter(remainingValue.Key, remainingValue.Value));
            }
        }
    }
}
