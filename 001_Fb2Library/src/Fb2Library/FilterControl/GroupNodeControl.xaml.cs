/*
 * Shows a group node and lets the user change its logical type or add children through a context
 * menu opened by clicking the operation text, plus an add-condition button. The menu is built
 * once: four type items that pass a GroupType to OnOperationMenu, a separator, then items to add a
 * condition or a subgroup. A new condition is a BeginsWith clause on the owner's first filter
 * column with one empty value. A new subgroup is an And group that immediately receives one such
 * clause. Every new node has its parent set before it is added to SubNodes.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using Fb2Library.Commands;
using Fb2Library.Properties;

namespace Fb2Library.FilterControl
{
	public class GroupNodeControl : ContentControl
    {
        public GroupNodeControl()
        {
            this.addClauseCommand = new DelegateCommand(OnAddClause);
            this.addGroupCommand = new DelegateCommand(OnAddGroup);
            this.operationMenuCommand = new DelegateCommand(OnOperationMenu);
            this.operationMenu = new ContextMenu();

            operationMenu.Items.Add(new MenuItem
            {
                Header = FilterControlResources.GroupNodeControl_AndMenuText,
                Command = operationMenuCommand,
                CommandParameter = GroupType.And
            });
            operationMenu.Items.Add(new MenuItem
            {
                Header = FilterControlResources.GroupNodeControl_OrMenuText,
                Command = operationMenuCommand,
                CommandParameter = GroupType.Or
            });
            operationMenu.Items.Add(new MenuItem
            {
                Header = FilterControlResources.GroupNodeControl_NotAndMenuText,
                Command = operationMenuCommand,
                CommandParameter = GroupType.NotAnd
            });
            operationMenu.Items.Add(new MenuItem
            {
                Header = FilterControlResources.GroupNodeControl_NotOrMenuText,
                Command = operationMenuCommand,
                CommandParameter = GroupType.NotOr
            });

            operationMenu.Items.Add(new Separator());
            operationMenu.Items.Add(new MenuItem
            {
                Header = FilterControlResources.GroupNodeControl_AddConditionMenuText,
                Command = addClauseCommand
            });
            operationMenu.Items.Add(new MenuItem
            {
                Header = FilterControlResources.GroupNodeControl_AddGroupMenuText,
                Command = addGroupCommand
            });
        }
        
        public static readonly DependencyProperty NodeProperty =
            DependencyProperty.Register("Node", typeof(GroupNode), typeof(GroupNodeControl), new UIPropertyMetadata(null));
        internal GroupNode Node
        {
            get { return (GroupNode)GetValue(NodeProperty); }
            set { SetValue(NodeProperty, value); }
        }

        /// <summary>
        /// Static so it can fill either this control's node or a freshly created subgroup. When
        /// FilterColumns is null or empty, nothing is added.
        /// </summary>
        private static void AddClause(GroupNode node)
        {
            IEnumerable<FilterColumn> filterColumns = node.Owner.FilterColumns;
            if (filterColumns != null)
            {
                FilterColumn filterColumn = filterColumns.FirstOrDefault();
                if (filterColumn != null)
                {
                    IClauseNode clauseNode =
                        node.Owner.Create(ClauseType.BeginsWith, new OperandProperty(filterColumn.PropertyName), new OperandValue[] { new OperandValue() });
                    clauseNode.SetParentNode(node);
                    node.SubNodes.Add(clauseNode);
                }
            }
        }

        /// <summary>
        /// The group is attached to Node before its clause is added; if the owner has no columns,
        /// the new group stays empty.
        /// </summary>
        private void OnAddGroup(object _)
        {
            GroupNode subNode = (GroupNode)Node.Owner.Create(GroupType.And, new INode[0]);
            subNode.SetParentNode(Node);
            Node.SubNodes.Add(subNode);
            AddClause(subNode);
        }

        private void OnAddClause(object _)
        {
            AddClause(Node);
        }

        /// <summary>
        /// Setting NodeType makes GroupNode raise DisplayText and GroupTypes changes, which
        /// refreshes the shown operator text.
        /// </summary>
        private void OnOperationMenu(object _)
        {
            Node.NodeType = (GroupType)_;
        }

        private readonly ContextMenu operationMenu;
        private readonly ICommand addClauseCommand;
        private readonly ICommand operationMenuCommand;
        private readonly ICommand addGroupCommand;

        /// <summary>
        /// A click while the menu is open only closes it. Otherwise both logical and keyboard focus
        /// move to the clicked element before the menu opens beneath it.
        /// </summary>
        private void TextBlockMouseUp(object sender, MouseButtonEventArgs args)
        {
            if (operationMenu.IsOpen)
            {
                operationMenu.IsOpen = false;
                return;
            }

            UIElement control = sender as UIElement;
            if (control != null)
            {
                control.Focus();
                System.Windows.Input.Keyboard.Focus(control);
                operationMenu.PlacementTarget = sender as UIElement;
                operationMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Both named parts are used without a null check, so the template must supply
        /// PART_OperationDisplay_TextBlock and PART_AddCondition_Button.
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            FrameworkElement textBlock = (FrameworkElement)GetTemplateChild("PART_OperationDisplay_TextBlock");
            textBlock.MouseUp += TextBlockMouseUp;

            Button button = (Button)GetTemplateChild("PART_AddCondition_Button");
            button.Command = addClauseCommand;
        }
    }
}
