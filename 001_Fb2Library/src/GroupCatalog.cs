/*
 * Holds a catalog of setting groups parsed from XML and reloads it when the connection string
 * changes. Once MEF has set the event aggregator and connection provider imports,
 * OnImportsSatisfied subscribes to ConnectionStringChangedEvent and calls LoadConfiguration.
 * LoadGroups rebuilds three stores under a lock: groupsList keeps top-level groups in document
 * order, groupsDictionary keeps nested groups by name, and mapGroups maps names from nested
 * groups' map entries to the group that lists them. The indexer and the IEnumerable members read
 * groupsDictionary, while the Groups property reads groupsList.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Xml;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Providers;

[Export(typeof(GroupCatalog)), PartCreationPolicy(CreationPolicy.Shared)]
internal sealed partial class GroupCatalog : IEnumerable<SettingGroup>, System.Collections.IEnumerable, IPartImportsSatisfiedNotification
{
    /// <summary>
    /// Static, so LoadGroups calls on any GroupCatalog instance all serialise on this one lock.
    /// </summary>
    private static readonly object syncRoot = new object();

    /// <summary>
    /// Holds the nested groups from TryParseXmlGroup, keyed by name; a later group with the same
    /// name replaces an earlier one.
    /// </summary>
    private readonly Dictionary<string, SettingGroup> groupsDictionary;

    /// <summary>
    /// A name listed by more than one nested group keeps the last group that lists it.
    /// </summary>
    private readonly Dictionary<string, string> mapGroups;

    /// <summary>
    /// Top-level groups are never added to groupsDictionary, so the indexer returns null for their
    /// names.
    /// </summary>
    private readonly List<SettingGroup> groupsList;

    private IConnectionProvider m_connProvider;

    /// <summary>
    /// OnImportsSatisfied dereferences this field, so it depends on the EventAggregator import
    /// having been set first; MEF sets imports before that callback.
    /// </summary>
    private IEventAggregator m_eventAggregator;

    [Import(typeof(IEventAggregator))]
    protected IEventAggregator EventAggregator
    {
        set
        {
            this.m_eventAggregator = value;
        }
    }

    [Import(typeof(IConnectionProvider))]
    public IConnectionProvider ConnectionProvider
    {
        set
        {
            this.m_connProvider = value;
        }
    }

    public ReadOnlyMapView<string, string> MapTable
    {
        get
        {
            return new ReadOnlyMapView<string, string>(this.mapGroups);
        }
    }

    public SettingGroup this[string name]
    {
        get
        {
            // A null name throws. An unknown name, or the name of a top-level group, yields null
            // rather than KeyNotFoundException.
            if (name == null)
            {
                throw new ArgumentNullException(StringTable.Get(2004194184));
            }
            if (this.groupsDictionary.ContainsKey(name))
            {
                return this.groupsDictionary[name];
            }
            return null;
        }
    }

    public IEnumerable<SettingGroup> Groups
    {
        get
        {
            foreach (var group in groupsList)
                yield return group;
            yield break;
        }
    }

    public GroupCatalog()
    {
        this.groupsDictionary = new Dictionary<string, SettingGroup>();
        this.mapGroups = new Dictionary<string, string>();
        this.groupsList = new List<SettingGroup>();
    }

    private SettingGroup TryParseXmlGroup(XmlNode node, SettingGroup parent)
    {
        // Returns null for a non-element node or for a missing or empty name attribute, and
        // LoadGroups skips null results.
        XmlElement element = node as XmlElement;
        if (element == null)
        {
            return null;
        }
        XmlAttribute item = element.Attributes[StringTable.Get(2004210170)];
        if (item == null || string.IsNullOrEmpty(item.Value))
        {
            return null;
        }
        // Group records the top-level group that LoadGroups passes in as this group's parent.
        SettingGroup settingGroup = new SettingGroup(item.Value)
        {
            Group = parent
        };
        foreach (XmlNode childNode in element.ChildNodes)
        {
            if (childNode.NodeType != XmlNodeType.Element)
            {
                continue;
            }
            XmlElement xmlElement = childNode as XmlElement;
            if (xmlElement == null)
            {
                continue;
            }
            string localName = xmlElement.LocalName;
            if (localName != null)
            {
                // Two kinds of child are recognised. Reference entries add a target and an
                // optional alias to the new group, and map entries register a name in mapGroups;
                // any other local name is ignored.
                if (!(localName == StringTable.Get(2004155029)))
                {
                    if (localName != StringTable.Get(2004155107))
                    {
                        continue;
                    }
                    XmlAttribute xmlAttribute = xmlElement.Attributes[StringTable.Get(2004210170)];
                    if (xmlAttribute != null && !string.IsNullOrEmpty(xmlAttribute.Value))
                    {
                        // Example: a nested group named G with a map entry named M sets
                        // mapGroups[M] = G and overwrites any earlier owner of M.
                        this.mapGroups[xmlAttribute.Value] = item.Value;
                    }
                    continue;
                }
                var groupRefNode = xmlElement.Attributes[StringTable.Get(2004102160)];
                var alias = xmlElement.Attributes[StringTable.Get(2004099404)];

                // A reference without a non-empty target is dropped, and a missing alias becomes
                // the empty string.
                if (groupRefNode == null || string.IsNullOrEmpty(groupRefNode.Value))
                {
                    continue;
                }
                settingGroup.SetValue(groupRefNode.Value, alias == null ? string.Empty : alias.Value);
            }
        }
        return settingGroup;
    }

    public void LoadGroups(XmlReader reader)
    {
        if (reader == null)
        {
            throw new ArgumentNullException(StringTable.Get(2004103256));
        }
        lock (GroupCatalog.syncRoot)
        {
            XmlDocument xmlDocument = new XmlDocument();
            // The document is fully loaded before anything is cleared. If the XML is malformed,
            // Load throws and the previous catalog stays intact.
            xmlDocument.Load(reader);
            // The three stores are cleared together, so nothing from an earlier load survives into
            // the new one.
            this.groupsDictionary.Clear();
            this.mapGroups.Clear();
            this.groupsList.Clear();
            var root = xmlDocument.SelectNodes(StringTable.Get(2004155123));

            if (root != null)
            {
                foreach (XmlNode xmlNode in root)
                {
                    XmlElement xmlElement = xmlNode as XmlElement;
                    if (xmlElement == null)
                    {
                        continue;
                    }
                    XmlAttribute xmlAttribute = xmlElement.Attributes[StringTable.Get(2004210170)];
                    // A top-level node without a non-empty name is skipped along with every nested
                    // group under it.
                    if (xmlAttribute == null || string.IsNullOrEmpty(xmlAttribute.Value))
                    {
                        continue;
                    }
                    SettingGroup settingGroup = new SettingGroup(xmlAttribute.Value);
                    var groupRefNodes = xmlElement.SelectNodes(StringTable.Get(2004155090));

                    if (groupRefNodes != null)
                    {
                        foreach (XmlNode xmlNode1 in groupRefNodes)
                        {
                            XmlElement xmlElement1 = xmlNode1 as XmlElement;
                            if (xmlElement1 == null)
                            {
                                continue;
                            }
                            XmlAttribute xmlAttribute1 = xmlElement1.Attributes[StringTable.Get(2004102160)];
                            XmlAttribute xmlAttribute2 = xmlElement1.Attributes[StringTable.Get(2004154657)];
                            if (xmlAttribute1 == null || string.IsNullOrEmpty(xmlAttribute1.Value))
                            {
                                continue;
                            }
                            settingGroup.SetValue(xmlAttribute1.Value, xmlAttribute2 == null ? string.Empty : xmlAttribute2.Value);
                        }
                    }
                    var nodeGroups = xmlElement.SelectNodes(StringTable.Get(2004154687));
                    if (nodeGroups != null)
                    {
                        foreach (XmlNode xmlNode2 in nodeGroups)
                        {
                            var group = TryParseXmlGroup(xmlNode2, settingGroup);
                            if (group != null)
                            {
                                // Keyed only by name across all top-level groups. For example, two
                                // nested groups both named B leave only the later B.
                                groupsDictionary[group.Name] = group;
                            }
                        }
                    }
                    // The group is added after its references and nested groups are read, even
                    // when it has none of either.
                    this.groupsList.Add(settingGroup);
                }
            }
        }
    }

    /// <summary>
    /// Subscribing before the first load means any connection-string change raised afterwards
    /// triggers another reload.
    /// </summary>
    public void OnImportsSatisfied()
    {
        m_eventAggregator.GetEvent<ConnectionStringChangedEvent>().Subscribe(new Action<EventArgs>(this.SubscriptionToken));
        LoadConfiguration();
    }

    /// <summary>
    /// The event arguments are ignored, and every notification reloads the whole configuration.
    /// </summary>
    private void SubscriptionToken(EventArgs e)
    {
        LoadConfiguration();
    }

    IEnumerator<SettingGroup> System.Collections.Generic.IEnumerable<SettingGroup>.GetEnumerator()
    {
        // Yields nested groups only, in no guaranteed order, not the top-level ones that Groups
        // returns.
        foreach (var group in groupsDictionary.Values)
            yield return group;
        yield break;
    }

    public System.Collections.IEnumerator GetEnumerator()
    {
        // Forwards to the explicit generic implementation, so both enumerators yield the same
        // sequence.
        return ((System.Collections.Generic.IEnumerable<SettingGroup>) this).GetEnumerator();
    }

    private sealed class GroupKeyedCollection : KeyedCollection<string, SettingGroup>
    {
        /// <summary>
        /// KeyedCollection throws ArgumentException when a group is added whose Name is already
        /// present.
        /// </summary>
        protected override string GetKeyForItem(SettingGroup item)
        {
            return item.Name;
        }
    }
}
