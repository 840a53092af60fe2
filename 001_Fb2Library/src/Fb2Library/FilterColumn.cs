/*
 * Describes a column that a filter UI can offer, plus a collection that indexes such columns by
 * the name of the property they filter. The display settings (caption, group, data type, and the
 * display and editing templates with their selectors) are dependency properties, so styles and
 * bindings can set them. PropertyName is a plain field-backed property and supplies the collection
 * key. Nothing here reads the templates or chooses between a template and its selector; they are
 * only stored for consumers.
 */
namespace Fb2Library
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Derives from DependencyObject rather than FrameworkElement, so it has no DataContext and no
    /// inherited values of its own. Like any DependencyObject, it may only be accessed from the
    /// thread that created it.
    /// </summary>
    public class FilterColumn : DependencyObject
    {
        #region Static Fields

        /// <summary>
        /// Editing template, paired with ColumnEditingTemplateSelector below. Both default to null
        /// and are stored independently of each other.
        /// </summary>
        public static readonly DependencyProperty ColumnEditingTemplateProperty = DependencyProperty.Register(
                                                                                                               "ColumnEditingTemplate",
                                                                                                               typeof(
                                                                                                                      DataTemplate),
                                                                                                               typeof(
                                                                                                                      FilterColumn),
                                                                                                               new UIPropertyMetadata(
                                                                                                                                      null));

        public static readonly DependencyProperty ColumnEditingTemplateSelectorProperty = DependencyProperty.Register(
                                                                                                                      "ColumnEditingTemplateSelector",
                                                                                                                      typeof(
                                                                                                                             DataTemplateSelector),
                                                                                                                      typeof(
                                                                                                                             FilterColumn),
                                                                                                                      new UIPropertyMetadata(
                                                                                                                                             null));

        /// <summary>
        /// Display counterpart of the editing pair. ColumnTemplate and ColumnTemplateSelector also
        /// default to null, and neither overrides the other here.
        /// </summary>
        public static readonly DependencyProperty ColumnTemplateProperty = DependencyProperty.Register(
                                                                                                       "ColumnTemplate",
                                                                                                       typeof(
                                                                                                              DataTemplate),
                                                                                                       typeof(
                                                                                                              FilterColumn),
                                                                                                       new UIPropertyMetadata(
                                                                                                                              null));

        public static readonly DependencyProperty ColumnTemplateSelectorProperty = DependencyProperty.Register(
                                                                                                               "ColumnTemplateSelector",
                                                                                                               typeof(
                                                                                                                      DataTemplateSelector),
                                                                                                               typeof(
                                                                                                                      FilterColumn),
                                                                                                               new UIPropertyMetadata(
                                                                                                                                      null));

        /// <summary>
        /// Caption defaults to null, so a consumer that shows it must cope with a missing caption.
        /// GroupName is different: its default is the empty string.
        /// </summary>
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register(
                                                                                                "Caption",
                                                                                                typeof(string),
                                                                                                typeof(FilterColumn),
                                                                                                new UIPropertyMetadata(
                                                                                                                       null));

        /// <summary>
        /// DataType defaults to FilterColumnDataType.String, so any code that reads it treats a
        /// column declared without a DataType as string-typed.
        /// </summary>
        public static readonly DependencyProperty DataTypeProperty = DependencyProperty.Register(
                                                                                                 "DataType",
                                                                                                 typeof(
                                                                                                        FilterColumnDataType),
                                                                                                 typeof(FilterColumn),
                                                                                                 new UIPropertyMetadata(
                                                                                                                        FilterColumnDataType
                                                                                                                            .String));

        /// <summary>
        /// GroupName starts as string.Empty rather than null, so all columns that never set it
        /// share the same empty group name.
        /// </summary>
        public static readonly DependencyProperty GroupNameProperty = DependencyProperty.Register(
                                                                                                  "GroupName",
                                                                                                  typeof(string),
                                                                                                  typeof(FilterColumn),
                                                                                                  new UIPropertyMetadata(
                                                                                                                         string.Empty));

        #endregion

        #region Fields

        /// <summary>
        /// Backing store for PropertyName. Because it is an ordinary field, it cannot be bound or
        /// styled and raises no change notification.
        /// </summary>
        private string propertyName;

        #endregion

        #region Public Properties

        /// <summary>
        /// The CLR wrappers below only call GetValue and SetValue. XAML bindings and styles reach
        /// the dependency properties directly, so any logic added to these accessors would be
        /// skipped for such values.
        /// </summary>
        public DataTemplate ColumnTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(ColumnTemplateProperty);
            }

            set
            {
                this.SetValue(ColumnTemplateProperty, value);
            }
        }

        public DataTemplateSelector ColumnTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)this.GetValue(ColumnTemplateSelectorProperty);
            }

            set
            {
                this.SetValue(ColumnTemplateSelectorProperty, value);
            }
        }

        public DataTemplate ColumnEditingTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(ColumnEditingTemplateProperty);
            }

            set
            {
                this.SetValue(ColumnEditingTemplateProperty, value);
            }
        }

        public DataTemplateSelector ColumnEditingTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)this.GetValue(ColumnEditingTemplateSelectorProperty);
            }

            set
            {
                this.SetValue(ColumnEditingTemplateSelectorProperty, value);
            }
        }

        public string Caption
        {
            get
            {
                return (string)this.GetValue(CaptionProperty);
            }

            set
            {
                this.SetValue(CaptionProperty, value);
            }
        }

        /// <summary>
        /// The cast back to FilterColumnDataType always succeeds because the property is registered
        /// with that type.
        /// </summary>
        public FilterColumnDataType DataType
        {
            get
            {
                return (FilterColumnDataType)this.GetValue(DataTypeProperty);
            }

            set
            {
                this.SetValue(DataTypeProperty, value);
            }
        }

        public string GroupName
        {
            get
            {
                return (string)this.GetValue(GroupNameProperty);
            }

            set
            {
                this.SetValue(GroupNameProperty, value);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Supplies the key under which FilterColumnCollection stores the column. Set it before
        /// adding the column: the collection reads the key on insertion, so changing it afterwards
        /// leaves the item filed under the old key.
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        public string PropertyName
        {
            get
            {
                return this.propertyName;
            }

            // Plain assignment with no validation. Null and empty names are accepted here and only
            // matter once the column is added to a FilterColumnCollection.
            set
            {
                this.propertyName = value;
            }
        }

        #endregion
    }

    /// <summary>
    /// Keyed by PropertyName with the default string comparer, so keys are case-sensitive: "Title"
    /// and "title" are different columns. Adding a second column with an equal PropertyName throws
    /// ArgumentException.
    /// </summary>
    public class FilterColumnCollection : KeyedCollection<string, FilterColumn>
    {
        #region Methods

        /// <summary>
        /// A null PropertyName yields a null key. KeyedCollection then keeps the item in the list
        /// but leaves it out of the key lookup, so the item can only be reached by index.
        /// </summary>
        protected override string GetKeyForItem(FilterColumn item)
        {
            return item.PropertyName;
        }

        #endregion
    }
}
