using System;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.ComponentModel;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using Fb2Library.Properties;

namespace Fb2Library.FilterControl
{
	/// <summary>
	/// Group node of the filter tree: joins its subnodes with And, Or, NotAnd or NotOr and
	/// rebroadcasts their display text changes so the group's text stays current.
	/// </summary>
	internal sealed class GroupNode : FilterNodeBase, IGroupNode
    {
        public GroupNode(FilterContext owner)
            : base(owner) 
        {
            // The handler is attached here, before any subnode can be added, so every added
            // subnode gets its property changed handler.
            this.subNodes = new ObservableCollection<INode>();
            this.subNodes.CollectionChanged += SubNodesCollectionChanged;
        }

        /// <summary>
        /// The field of the NodeType dependency property.
        /// </summary>
        public static readonly DependencyProperty NodeTypeProperty =
            DependencyProperty.Register("NodeType", typeof(GroupType), typeof(GroupNode), new UIPropertyMetadata(GroupType.And, OnNodeTypeChanged));
        /// <summary>
        /// Gets or sets the boolean operand of the node.
        /// </summary>
        public GroupType NodeType
        {
            get { return (GroupType)GetValue(NodeTypeProperty); }
            set { SetValue(NodeTypeProperty, value); }
        }
        /// <summary>
        /// The order here is the order of the display names returned by GroupTypes.
        /// </summary>
        private static readonly List<GroupType> AvailableGroupTypes =
            new List<GroupType>(new GroupType[] { GroupType.And, GroupType.Or, GroupType.NotAnd, GroupType.NotOr });

        private static string GetGroupTypeDisplayName(GroupType groupType)
        {
            switch (groupType)
            {
                case GroupType.And:
                    return FilterControlResources.And;
                case GroupType.Or:
                    return FilterControlResources.Or;
                case GroupType.NotAnd:
                    return FilterControlResources.NotAnd;
                case GroupType.NotOr:
                    return FilterControlResources.NotOr;
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Gets a collection of the available group types, intended for being used 
        /// as an ItemsSource for the NodeType-operand selection user interface.
        /// </summary>
        public System.Collections.IEnumerable GroupTypes
        {
            get
            {
                // Returns display names, not enum values, so a selector bound to this gets
                // strings; a type outside this list maps to an empty string.
                return AvailableGroupTypes.Select(r => GetGroupTypeDisplayName(r)).ToArray();
            }
        }
        /// <summary>
        /// Gets the subnode displayed at the first position.
        /// </summary>
        public INode FirstChild
        {
            get { return subNodes.FirstOrDefault(); }
        }
        /// <summary>
        /// Gets child nodes compared to 'FirstChild'.
        /// </summary>
        public IEnumerable<INode> Children
        {
            // Together with FirstChild this splits SubNodes so the first subnode can be shown
            // apart; both are empty when there are no subnodes.
            get { return subNodes.Skip(1); }
        }
        
        /// <summary>
        /// A private property changed event handler.
        /// </summary>
        private static void OnNodeTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GroupNode me = d as GroupNode;
            if (me != null)
            {
                // GroupTypes is raised too so a bound selector refreshes along with the text.
                me.RaisePropertyChanged("DisplayText");
                me.RaisePropertyChanged("GroupTypes");
            }
        }

        /// <summary>
        /// The private collection field. 
        /// </summary>
        private readonly ObservableCollection<INode> subNodes;
        /// <summary>
        /// This is where subnodes are retrieved from.
        /// </summary>
        public IList<INode> SubNodes
        {
            get { return subNodes; }
        }

        /// <summary>
        /// Gets the text displayed on the UI displaying this node.
        /// </summary>
        public string DisplayText
        {
            get { return GetGroupTypeDisplayName(NodeType); }
        }
        
        /// <summary>
        /// SubNodes collection change handler.
        /// </summary>
        private void SubNodesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Each item is cast to FilterNodeBase, so adding an INode of any other type
                    // throws here.
                    foreach (FilterNodeBase subNode in e.NewItems)
                        subNode.PropertyChanged += SubNodePropertyChanged;
                    break;
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Reset:
                    // OldItems is checked for null because a Reset from Clear reports no old
                    // items, and those subnodes keep their handler.
                    if (e.OldItems != null)
                        foreach (FilterNodeBase subNode in e.OldItems)
                            subNode.PropertyChanged -= SubNodePropertyChanged;
                    break;
                case NotifyCollectionChangedAction.Replace:
                    foreach (FilterNodeBase item in e.NewItems)
                        item.PropertyChanged += SubNodePropertyChanged;
                    foreach (FilterNodeBase item in e.OldItems)
                        item.PropertyChanged -= SubNodePropertyChanged;
                    break;
            }
            // Raised for every action, since a change of the first subnode alters both FirstChild
            // and Children.
            RaisePropertyChanged("DisplayText");
            RaisePropertyChanged("FirstChild");
            RaisePropertyChanged("Children");
        }
        /// <summary>
        /// SubNode change handler.
        /// </summary>
        private void SubNodePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // DisplayText, and a condition's "RootNode.RawValue", are passed up as DisplayText, so a
            // change deep in the tree reaches every ancestor group one level at a time.
            if (e.PropertyName == "DisplayText" || e.PropertyName == "RootNode.RawValue")
                RaisePropertyChanged("DisplayText");
        }

        #region INode Members
        /// <summary>
        /// See <see cref="INode">INode.Accept</see> documentation.
        /// </summary>
        public override object Accept(INodeVisitor visitor)
        {
            return visitor.Visit(this);
        }
        #endregion
    }
}
