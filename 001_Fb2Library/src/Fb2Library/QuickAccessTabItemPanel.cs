/*
 * An items host for quick-access tab items that styles itself from a default style keyed on its
 * own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Fb2Library {
    public class QuickAccessTabItemPanel : ItemsControl {
        static QuickAccessTabItemPanel() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (QuickAccessTabItemPanel), new FrameworkPropertyMetadata(typeof (QuickAccessTabItemPanel)));
        }

        
        /// <summary>
        /// Returning false for every item means each item, even one that is already a control, is
        /// wrapped in a generated container.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item) {
            return false;
        }
    }
}
