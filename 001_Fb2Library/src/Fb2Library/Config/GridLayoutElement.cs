/*
 * Describes one named grid layout as a configuration element. The element holds a required key
 * name, an AutoFit flag that defaults to true, and an unnamed default collection of field layouts
 * placed directly inside the element. The static constructor builds the schema once, and the
 * Properties override supplies it to the framework. ElementName and ElementKey expose the element
 * to the LayoutElement base through a string-table name and the layout name. When the name
 * attribute is missing, OnRequiredPropertyNotFound supplies a fallback name instead of failing.
 */
using System.ComponentModel;
using System.Configuration;

namespace Fb2Library.Config
{
    /// <summary>
    ///     Элемент конфигурации, описывающий расположение умолчанию столбцов грида
    /// </summary>
    [LayoutElementExport("GridLayout", typeof(GridLayoutElement))]
    public class GridLayoutElement : LayoutElement
    {
        private static readonly System.Configuration.ConfigurationProperty gridLayoutNameProperty;

        private static readonly System.Configuration.ConfigurationProperty autoFitProperty;

        private static readonly System.Configuration.ConfigurationProperty fieldLayoutsProperty;

        private static readonly System.Configuration.ConfigurationPropertyCollection properties;

        static GridLayoutElement()
        {
            // IsRequired sends a missing name to OnRequiredPropertyNotFound below, and IsKey marks
            // this property as the element's key.
            gridLayoutNameProperty = new System.Configuration.ConfigurationProperty(StringTable.ejy (2004208440), typeof(string), null,
                System.Configuration.ConfigurationPropertyOptions.IsRequired |
                System.Configuration.ConfigurationPropertyOptions.IsKey);

            autoFitProperty = new System.Configuration.ConfigurationProperty(StringTable.ejy (2004208405), typeof(bool), true,
                System.Configuration.ConfigurationPropertyOptions.None);

            // Giving this property an empty name together with IsDefaultCollection lets field
            // layout entries appear as direct children of this element, with no wrapping tag.
            fieldLayoutsProperty = new System.Configuration.ConfigurationProperty(string.Empty, typeof(FieldLayoutElementCollection), null,
                System.Configuration.ConfigurationPropertyOptions.IsDefaultCollection);
            var configurationPropertyCollection = new System.Configuration.ConfigurationPropertyCollection();

            configurationPropertyCollection.Add(gridLayoutNameProperty);
            configurationPropertyCollection.Add(autoFitProperty);
            configurationPropertyCollection.Add(fieldLayoutsProperty);
            properties = configurationPropertyCollection;
        }

        protected override System.Configuration.ConfigurationPropertyCollection Properties => properties;

        public override string ElementName => StringTable.ejy (2004206496);

        /// <summary>
        /// This reads and writes the same stored value as GridLayoutName, so setting the key
        /// renames the layout.
        /// </summary>
        public override string ElementKey
        {
            get { return GridLayoutName; }
            set { GridLayoutName = value; }
        }

        /// <summary>
        ///     Раскладки полей грида
        /// </summary>
        [System.Configuration.ConfigurationProperty("", DefaultValue = null)]
        public FieldLayoutElementCollection FieldLayouts
        {
            // This property has no setter. Callers change the entries inside the collection that
            // the framework builds during load, rather than replacing the collection itself.
            get { return (FieldLayoutElementCollection)this[fieldLayoutsProperty]; }
        }

        /// <summary>
        ///     Признак автоматического подбора ширины колонок по содержимому
        /// </summary>
        [System.Configuration.ConfigurationProperty("AutoFit", DefaultValue = true)]
        public bool AutoFit
        {
            get { return (bool)this[autoFitProperty]; }
            set { this[autoFitProperty] = value; }
        }

        /// <summary>
        ///     Имя раскладки
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        [System.Configuration.ConfigurationProperty("GridLayoutName", DefaultValue = null)]
        public string GridLayoutName
        {
            get { return (string)this[gridLayoutNameProperty]; }
            set { this[gridLayoutNameProperty] = value; }
        }

        /// <summary>
        /// The name is compared ordinally against the same string-table key used for the layout
        /// name property, so only that property gets the fallback string. Any other missing
        /// required property goes to the base class, which raises a configuration error.
        /// </summary>
        protected override object OnRequiredPropertyNotFound(string name)
        {
            if (string.Compare(name, StringTable.ejy (2004208440), System.StringComparison.Ordinal) == 0)
            {
                return StringTable.ejy (2004196605);
            }
            return base.OnRequiredPropertyNotFound (name);
        }
    }
}
