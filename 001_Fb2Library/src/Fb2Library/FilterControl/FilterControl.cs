/*
 * Provides three templated controls for editing the operands of a filter clause. InplaceEditor
 * gives keyboard focus to its PART_Editor part whenever EditMode becomes true.
 * OperandEditorControl switches between display and edit mode: a mouse click starts editing, and
 * Return, Escape or focus leaving its host presenter ends it. Starting edit mode moves focus into
 * the first focusable element of that presenter. OperandsEditorControl connects its template's add
 * button to a command that appends an empty operand to the bound clause node.
 */
#region Using directives

using Fb2Library.Commands;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fb2Library.FilterControl;
using DevExpress.Data.Filtering;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using DevExpress.Data.Filtering.Helpers;

#endregion

namespace Fb2Library.FilterControl
{
    public class InplaceEditor : ContentControl
    {

        /// <summary>
        /// The callback focuses the editor only when the new value is true and the template part
        /// has been found. Setting EditMode before OnApplyTemplate runs therefore moves no focus.
        /// </summary>
        public static readonly DependencyProperty EditModeProperty = DependencyProperty.Register("EditMode", typeof(bool), typeof(InplaceEditor), new UIPropertyMetadata(false, (x, x1) => { InplaceEditor inplaceEditor = x as InplaceEditor; if (inplaceEditor != null && (bool)(x1.NewValue ?? false)) { IInputElement editor = inplaceEditor.PART_Editor; if (editor != null) Keyboard.Focus(editor); } }));

        private FrameworkElement PART_Editor;

        [Localizable(false)]
        public override void OnApplyTemplate()
        {
            // This stays null when the template has no element named PART_Editor, and the EditMode
            // callback checks for that.
            PART_Editor = (FrameworkElement)this.GetTemplateChild("PART_Editor");
        }

    }

    public class OperandEditorControl : Control
    {

        private ContentPresenter PART_HostPresenter;

        public static readonly DependencyProperty OperandProperty = DependencyProperty.Register("Operand", typeof(CriteriaOperator), typeof(OperandEditorControl), new UIPropertyMetadata(null));
        /// <summary>
        /// On entering edit mode, focus moves to the first focusable element inside the host
        /// presenter, so the user can type at once.
        /// </summary>
        public static readonly DependencyProperty EditModeProperty = DependencyProperty.Register("EditMode", typeof(bool), typeof(OperandEditorControl), new UIPropertyMetadata(false, (x, x1) => { OperandEditorControl control = x as OperandEditorControl; if (control != null && (bool)x1.NewValue && control.PART_HostPresenter != null) control.PART_HostPresenter.MoveFocus(new System.Windows.Input.TraversalRequest(FocusNavigationDirection.First)); }));
        public static readonly DependencyProperty FirstOperandColumnProperty = DependencyProperty.Register("FirstOperandColumn", typeof(FilterColumn), typeof(OperandEditorControl), new UIPropertyMetadata(null));

        public CriteriaOperator Operand { get { return (CriteriaOperator)GetValue(OperandProperty); } set { SetValue(OperandProperty, value); } }
        public bool EditMode { get { return (bool)GetValue(EditModeProperty); } set { SetValue(EditModeProperty, value); } }
        public FilterColumn FirstOperandColumn { get { return (FilterColumn)GetValue(FirstOperandColumnProperty); } set { SetValue(FirstOperandColumnProperty, value); } }

        [Localizable(false)]
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.PART_HostPresenter = (ContentPresenter)this.GetTemplateChild("PART_HostPresenter");
            if (this.PART_HostPresenter != null)
            {
                // LostFocus is a bubbling routed event, so this handler also runs when any element
                // inside the presenter loses focus.
                this.PART_HostPresenter.LostFocus += (s, e) => EditMode = false;
            }
        }



        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Return and Escape both leave edit mode in the same way. Marking the event
                // handled stops the key from bubbling to ancestors.
                case Key.Return:
                case Key.Escape:
                    EditMode = false;
                    e.Handled = true;
                    break;

            }
            base.OnKeyDown(e);
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            // Only the click that starts editing is consumed; later clicks while editing pass
            // through to the editor.
            if (!EditMode)
            {
                EditMode = true;
                e.Handled = true;
            }
            base.OnMouseUp(e);
        }


    }

    public class OperandsEditorControl : ContentControl
    {

        public OperandsEditorControl()
        {
            // Node is read each time the command runs, not when the command is created.
            AddOperandCommand = new DelegateCommand(s => Node.AdditionalOperands.Add(new OperandValue()));
        }
        public static readonly DependencyProperty NodeProperty = DependencyProperty.Register("Node", typeof(ClauseNode), typeof(OperandsEditorControl), new UIPropertyMetadata(null));


        readonly ICommand AddOperandCommand;

        internal ClauseNode Node { get { return (ClauseNode)GetValue(NodeProperty); } set { SetValue(NodeProperty, value); } }

        [Localizable(false)]
        public override void OnApplyTemplate()
        {
            // The button is wired only if the template defines PART_AddOperandButton.
            var PART_AddOperandButton = (Button)this.GetTemplateChild("PART_AddOperandButton");
            if (PART_AddOperandButton != null)
            {
                PART_AddOperandButton.Command = AddOperandCommand;
            }
        }

    }

}
