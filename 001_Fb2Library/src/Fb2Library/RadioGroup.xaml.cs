/*
 * Shows a list of items as mutually exclusive radio buttons bound to one shared Value. DisplayPath
 * names the item property shown as each button's text, and ValuePath names the item property a
 * button compares against Value. Each button binds two-way to the group's Value, so checking a
 * button writes its value back, and a changed Value updates which button looks checked. Changing
 * DisplayPath or ValuePath rebuilds the template selector, and changing Orientation rebuilds the
 * panel as a StackPanel. All buttons of one instance share a group name taken from that instance's
 * identity hash.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Fb2Library {
    /// <summary>
    /// Interaction logic for RadioGroup.xaml
    /// </summary>
    public partial class RadioGroup : ItemsControl {
        /// <summary>
        /// Defaults to null and binds two-way by default, so a plain binding on Value receives the
        /// user's choice.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(global::StringTable.ejy(2004213628),
            typeof(object), typeof(RadioGroup),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public object Value {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly DependencyProperty DisplayPathProperty = DependencyProperty.Register(global::StringTable.ejy(2004156167), typeof(string), typeof(RadioGroup),
            new UIPropertyMetadata(null, RadioGroup_PropertyChanged));

        public string DisplayPath {
            get { return (string)GetValue(DisplayPathProperty); }
            set { SetValue(DisplayPathProperty, value); }
        }

        public static readonly DependencyProperty ValuePathProperty = DependencyProperty.Register(global::StringTable.ejy(2004156181), typeof(string), typeof(RadioGroup),
            new UIPropertyMetadata(null, RadioGroup_PropertyChanged));

        /// <summary>
        /// The callback runs only when the value changes, so the default Vertical never builds a
        /// panel itself; ItemsPanel is replaced only after Orientation is set to a different value.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(global::StringTable.ejy(2004212047), typeof(Orientation), typeof(RadioGroup),
            new UIPropertyMetadata(Orientation.Vertical, RadioGroup_Orientation_Changed));

        public string ValuePath {
            get { return (string)GetValue(ValuePathProperty); }
            set { SetValue(ValuePathProperty, value); }
        }

        public Orientation Orientation {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        private static void RadioGroup_PropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            RadioGroup owner = obj as RadioGroup;
            if (owner != null) owner.RadioGroup_PropertyChanged();
        }

        /// <summary>
        /// A new selector is created each time rather than updated, because the old one caches a
        /// template built with the previous paths.
        /// </summary>
        private void RadioGroup_PropertyChanged() {
            ItemTemplateSelector = new ButtonTemplateSelector(this, DisplayPath, ValuePath);
        }

        private static void RadioGroup_Orientation_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            RadioGroup owner = d as RadioGroup;
            if (owner != null) {
                ItemsPanelTemplate template = new ItemsPanelTemplate();

                FrameworkElementFactory factory;
                // Both known orientations produce a StackPanel with the matching orientation. Any
                // other value, such as an out-of-range integer cast to Orientation, throws.
                switch ((Orientation)e.NewValue) {
                        
                    case Orientation.Horizontal:
                        factory = new FrameworkElementFactory(typeof(StackPanel));
                        factory.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
                        break;
                    case Orientation.Vertical:
                        factory = new FrameworkElementFactory(typeof (StackPanel));
                        factory.SetValue(StackPanel.OrientationProperty, Orientation.Vertical);
                        break;
                    default:
                        throw new ArgumentException(global::StringTable.ejy(2004212047));
                }
                template.VisualTree = factory;
                // The template is sealed before it is assigned, so it cannot be changed after it
                // is in use.
                template.Seal();
                owner.ItemsPanel = template;
            }

        }

        /// <summary>
        /// Items that are already RadioGroupButton are used as their own container. Every other
        /// item gets a fresh button from GetContainerForItemOverride.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item) {
            return item is RadioGroupButton;
        }

        protected override DependencyObject GetContainerForItemOverride() {
            return new RadioGroupButton();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item) {
            FrameworkElement container = element as FrameworkElement;
            if (container != null) {

                // The binding path is the same table entry used to register ValueProperty, with
                // this group as the source, so every button reads and writes the group's one
                // Value.
                container.SetBinding(RadioGroupButton.ValueProperty, new Binding(global::StringTable.ejy(2004213628)) { Source = this, Mode = BindingMode.TwoWay });
                // The content and checked value bind directly to the item with the current paths,
                // so each button shows one item property and compares another.
                container.SetBinding(ContentControl.ContentProperty, new Binding(DisplayPath) { Source = item });
                container.SetBinding(RadioGroupButton.CheckedValueProperty, new Binding(ValuePath) { Source = item });
                // The group name is the identity hash of this group instance as text, so all
                // buttons in this group exclude one another.
                container.SetValue(RadioButton.GroupNameProperty, RuntimeHelpers.GetHashCode(this).ToString());
            }


        }

        /// <summary>
        /// Builds one DataTemplate lazily on the first call and returns it for every item
        /// afterwards. The paths and owner are fixed at construction.
        /// </summary>
        private sealed class ButtonTemplateSelector : DataTemplateSelector {
            private readonly string displayPath;
            private readonly string valuePath;
            private readonly RadioGroup owner;
            private DataTemplate template;

            public ButtonTemplateSelector(RadioGroup owner, string displayPath, string valuePath) {
                this.owner = owner;
                this.displayPath = displayPath;
                this.valuePath = valuePath;
            }
            public override DataTemplate SelectTemplate(object item, DependencyObject container) {
                if (template == null) {
                    template = new DataTemplate();
                    FrameworkElementFactory factory = new FrameworkElementFactory(typeof(RadioGroupButton));
                    FrameworkElementFactory content = new FrameworkElementFactory(typeof(TextBlock));
                    // With no Source, this binding resolves displayPath against the item the
                    // template is applied to.
                    content.SetBinding(TextBlock.TextProperty, new Binding(displayPath));
                    factory.AppendChild(content);
                    // Value needs an explicit Source of owner, because inside the template the
                    // data context is the item, not the group.
                    factory.SetBinding(RadioGroupButton.ValueProperty, new Binding(global::StringTable.ejy(2004213628)) { Source = owner, Mode = BindingMode.TwoWay });
                    factory.SetBinding(RadioGroupButton.CheckedValueProperty, new Binding(valuePath));
                    factory.SetValue(RadioButton.GroupNameProperty, RuntimeHelpers.GetHashCode(owner).ToString());
                    template.VisualTree = factory;
                    template.Seal();
                }
                return template;
            }
        }
    }
}
