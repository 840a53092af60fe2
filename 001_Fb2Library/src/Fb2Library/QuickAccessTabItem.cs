/*
 * Defines a clickable header item for a quick-access tab strip. It shares the selection flag with
 * WPF's Selector and takes its look from a default style keyed on its own type. A left click on an
 * unselected item selects it and brings it into view. A click on an already selected item goes to
 * the base handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Fb2Library {
    public class QuickAccessTabItem : HeaderedContentControl {
        /// <summary>
        /// The property is Selector's IsSelected reused, not a new one, so the same property
        /// identity applies to this control too. It starts false and binds two-way by default, so a
        /// binding without an explicit Mode still writes clicks back to its source.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            Selector.IsSelectedProperty.AddOwner(typeof(QuickAccessTabItem),
                new FrameworkPropertyMetadata(BoxedBooleans.falseValue, FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                                                       FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal,
                                              QuickAccessTabItemPanel_PropertyChanged));

        static QuickAccessTabItem() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (QuickAccessTabItem), new FrameworkPropertyMetadata(typeof (QuickAccessTabItem)));
        }

        public bool IsSelected {
            get { return (bool) GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, BoxedBooleans.Box(value)); }
        }

        private static void QuickAccessTabItemPanel_PropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
        }


        /// <summary>
        /// The first click only selects the item and marks the event handled, so nothing further
        /// receives it; later clicks on the selected item get normal base handling.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
            if (!IsSelected) {
                IsSelected = true;
                // Rereads the property after setting it, so the item is scrolled into view only if
                // the property actually holds true afterwards.
                if (IsSelected) BringIntoView();
                e.Handled = true;
            } else {
                base.OnMouseLeftButtonDown(e);
            }
        }
    }
}
