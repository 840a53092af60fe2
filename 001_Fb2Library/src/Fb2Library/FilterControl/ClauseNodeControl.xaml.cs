/*
 * Shows one filter condition node and lets the user edit it in place. Clicking the left operand
 * opens a menu of the owner's filter columns, clicking the operation opens a menu of every
 * ClauseType name, and template buttons either remove the node or append a new group. Menu choices
 * go through delegate commands that write back to the node's FirstOperand or Operation. While a
 * node is assigned, the control listens to that node's Operation property, so the operand area's
 * template is re-picked by SelectTemplate on every change. That path needs OnApplyTemplate to have
 * captured the operation container first.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using Fb2Library.Commands;

namespace Fb2Library.FilterControl
{
	public class ClauseNodeControl : ContentControl
    {
        /// <summary>
        /// The menus and commands are created once per control; the menus' items are rebuilt each
        /// time they open.
        /// </summary>
        public ClauseNodeControl()
        {
            this.propertyMenu = new ContextMenu();
            this.clauseMenu = new ContextMenu();
            this.propertyMenuCommand = new DelegateCommand(OnPropertyMenu);
            this.clauseMenuCommand = new DelegateCommand(OnOperationMenu);
            this.removeCommand = new DelegateCommand(OnRemove);
            this.fixProblemCommand = new DelegateCommand(OnClauseMenu);
        }

        public static readonly DependencyProperty NodeProperty =
            DependencyProperty.Register("Node", typeof(ClauseNode), typeof(ClauseNodeControl), new UIPropertyMetadata(null, new PropertyChangedCallback(OnNodeChanged)));

        /// <summary>
        /// The property descriptor lets this control watch Operation on a node it does not own.
        /// Unhooking the old node stops a replaced node from still resetting this control's
        /// template when its operation changes.
        /// </summary>
        private static void OnNodeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ClauseNodeControl _this = d as ClauseNodeControl;
            if (_this != null)
            {
                DependencyPropertyDescriptor prop =
                    DependencyPropertyDescriptor.FromProperty(ClauseNode.OperationProperty, typeof(ClauseNode));
                if (e.OldValue is ClauseNode)
                    prop.RemoveValueChanged(e.OldValue, _this.OnOperationChanged);

                if (e.NewValue is ClauseNode)
                    prop.AddValueChanged(e.NewValue, _this.OnOperationChanged);
            }
        }
        internal ClauseNode Node
        {
            get { return (ClauseNode)GetValue(NodeProperty); }
            set { SetValue(NodeProperty, value); }
        }

        /// <summary>
        /// Template used for operations that compare against a single value; SelectTemplate returns
        /// it for Equals through NotLike.
        /// </summary>
        public static readonly DependencyProperty OneOperandTemplateProperty =
            DependencyProperty.Register("OneOperandTemplate", typeof(System.Windows.DataTemplate), typeof(ClauseNodeControl), new UIPropertyMetadata(null));
        public System.Windows.DataTemplate OneOperandTemplate
        {
            get { return (System.Windows.DataTemplate)GetValue(OneOperandTemplateProperty); }
            set { SetValue(OneOperandTemplateProperty, value); }
        }

        public static readonly DependencyProperty TwoOperandsTemplateProperty =
            DependencyProperty.Register("TwoOperandsTemplate", typeof(System.Windows.DataTemplate), typeof(ClauseNodeControl), new UIPropertyMetadata(null));
        public System.Windows.DataTemplate TwoOperandsTemplate
        {
            get { return (System.Windows.DataTemplate)GetValue(TwoOperandsTemplateProperty); }
            set { SetValue(TwoOperandsTemplateProperty, value); }
        }

        public static readonly DependencyProperty ManyOperandsTemplateProperty =
            DependencyProperty.Register("ManyOperandsTemplate", typeof(System.Windows.DataTemplate), typeof(ClauseNodeControl), new UIPropertyMetadata(null));
        public System.Windows.DataTemplate ManyOperandsTemplate
        {
            get { return (System.Windows.DataTemplate)GetValue(ManyOperandsTemplateProperty); }
            set { SetValue(ManyOperandsTemplateProperty, value); }
        }

        /// <summary>
        /// The menus and commands are kept in fields so the same instances are reused across clicks
        /// and template applications.
        /// </summary>
        private readonly ContextMenu propertyMenu;
        private readonly ContextMenu clauseMenu;
        private readonly ICommand propertyMenuCommand;
        private readonly ICommand clauseMenuCommand;
        private readonly ICommand removeCommand;
        private readonly ICommand fixProblemCommand;

        /// <summary>
        /// A click while the menu is already open only closes it, so repeated clicks toggle the
        /// menu. Each item carries a column's PropertyName as its parameter, which OnPropertyMenu
        /// resolves back to a column.
        /// </summary>
        private void LeftOperandMouseUp(object sender, MouseButtonEventArgs args)
        {
            if (propertyMenu.IsOpen)
            {
                propertyMenu.IsOpen = false;
                return;
            }

            UIElement control = sender as UIElement;
            if (control != null)
            {
                control.Focus();
                propertyMenu.Items.Clear();
                foreach (FilterColumn filterColumn in Node.Owner.FilterColumns)
                {
                    propertyMenu.Items.Add(new MenuItem { Header = filterColumn.Caption, Command = propertyMenuCommand, CommandParameter = filterColumn.PropertyName });
                }

                // With no filter columns, one item showing the current operand's name is added
                // with no command, so the menu opens non-empty but choosing it changes nothing.
                if (propertyMenu.Items.Count == 0)
                {
                    propertyMenu.Items.Add(new MenuItem { Header = Node.FirstOperand.PropertyName });
                }

                propertyMenu.PlacementTarget = sender as UIElement;
                propertyMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Same toggle as the operand menu. Items are every ClauseType name with the parsed enum
        /// value as parameter; for example, "Between" becomes ClauseType.Between, which
        /// OnOperationMenu assigns to the node.
        /// </summary>
        private void OperationMouseUp(object sender, MouseButtonEventArgs args)
        {
            if (clauseMenu.IsOpen)
            {
                clauseMenu.IsOpen = false;
                return;
            }

            UIElement control = sender as UIElement;
            if (control != null)
            {
                control.Focus();
                clauseMenu.Items.Clear();
                foreach (string item in Enum.GetNames(typeof(ClauseType)))
                {
                    clauseMenu.Items.Add(new MenuItem
                    {
                        Header = item,
                        Command = clauseMenuCommand,
                        CommandParameter = Enum.Parse(typeof(ClauseType), item)
                    });
                }
                clauseMenu.PlacementTarget = sender as UIElement;
                clauseMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Each named part is checked for null, so a template without a part simply loses that
        /// interaction. The operation container gets its first template here; later changes arrive
        /// through OnOperationChanged.
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            FrameworkElement leftOperandDisplay = (FrameworkElement)GetTemplateChild("PART_LeftOperandDisplay_TextBlock");
            if (leftOperandDisplay != null)
                leftOperandDisplay.MouseUp += LeftOperandMouseUp;

            FrameworkElement operationDisplay = (FrameworkElement)GetTemplateChild("PART_OperationDisplay_TextBlock");
            if (operationDisplay != null)
                operationDisplay.MouseUp += OperationMouseUp;

            this.operationContainer = (ContentPresenter)GetTemplateChild("PART_Operation_Container");
            if (operationContainer != null)
                operationContainer.ContentTemplate = SelectTemplate(Node.Operation);

            Button button;
            button = (Button)GetTemplateChild("PART_Remove_Button");
            if (button != null)
                button.Command = removeCommand;

            button = (Button)GetTemplateChild("PART_FixProblem_Button");
            if (button != null)
                button.Command = fixProblemCommand;
        }
        

        /// <summary>
        /// Assigning Operation fires the value-changed hook added in OnNodeChanged, which swaps the
        /// operand template.
        /// </summary>
        private void OnOperationMenu(object _)
        {
            Node.Operation = (ClauseType)_;
        }

        private ContentPresenter operationContainer;
        /// <summary>
        /// Uses the container captured in OnApplyTemplate.
        /// </summary>
        private void OnOperationChanged(object sender, EventArgs e)
        {
            this.operationContainer.ContentTemplate = SelectTemplate(Node.Operation);
        }

        /// <summary>
        /// The name is looked up again, so a name that is no longer among the owner's columns
        /// leaves the operand unchanged.
        /// </summary>
        private void OnPropertyMenu(object _)
        {
            FilterColumn filterColumn = Node.Owner.FindColumnByPropertyName((string)_);
            if (filterColumn != null)
                Node.FirstOperand = new OperandProperty(filterColumn.PropertyName);
        }

        /// <summary>
        /// A node with no parent group is left in place.
        /// </summary>
        private void OnRemove(object _)
        {
            IGroupNode group = Node.ParentNode;
            if (group != null)
                group.SubNodes.Remove(Node);
        }

        /// <summary>
        /// Bound to the fix-problem button. It leaves this clause untouched and, when the parent is
        /// a GroupNode whose owner has at least one column, appends to that parent a new And group
        /// holding one BeginsWith clause on the first column with an empty value. Each new node
        /// gets its parent set before it is added to a SubNodes list.
        /// </summary>
        private void OnClauseMenu(object _)
        {
            GroupNode parent = Node.ParentNode as GroupNode;
            if (parent != null)
            {
                FilterContext filter = parent.Owner;
                FilterColumn filterColumn = filter.FilterColumns.FirstOrDefault();

                if (filterColumn != null)
                {
                    GroupNode groupNode = (GroupNode)Node.Owner.Create(GroupType.And, new INode[0]);
                    groupNode.SetParentNode(parent);
                    parent.SubNodes.Add(groupNode);

                    IClauseNode clauseNode = filter.Create(ClauseType.BeginsWith,
                                                                   new OperandProperty(filterColumn.PropertyName),
                                                                   new OperandValue[] { new OperandValue() });
                    clauseNode.SetParentNode(groupNode);
                    groupNode.SubNodes.Add(clauseNode);
                }
            }
        }

        /// <summary>
        /// Picks the operand template from the operation: IsNull and IsNotNull get null, so no
        /// value editor is shown. For example, Between or NotBetween gets TwoOperandsTemplate, and
        /// AnyOf or NoneOf gets ManyOperandsTemplate.
        /// </summary>
        private System.Windows.DataTemplate SelectTemplate(ClauseType clauseType)
        {
            switch (clauseType)
            {
                case ClauseType.IsNull:
                case ClauseType.IsNotNull:
                    return null;
                case ClauseType.Equals:
                case ClauseType.DoesNotEqual:
                case ClauseType.Greater:
                case ClauseType.GreaterOrEqual:
                case ClauseType.Less:
                case ClauseType.LessOrEqual:
                case ClauseType.Contains:
                case ClauseType.DoesNotContain:
                case ClauseType.BeginsWith:
                case ClauseType.EndsWith:
                case ClauseType.Like:
                case ClauseType.NotLike:
                    return OneOperandTemplate;
                case ClauseType.Between:
                case ClauseType.NotBetween:
                    return TwoOperandsTemplate;
                case ClauseType.AnyOf:
                case ClauseType.NoneOf:
                    return ManyOperandsTemplate;
            }
            // Any ClauseType not listed above also gets no operand template.
            return null;
        }
    }
}
