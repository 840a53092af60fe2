/*
 * Provides the view-settings page of the options dialog, exported through MEF as a non-shared part
 * at position 1 in its category. Once MEF has set the config manager and event aggregator,
 * OnImportsSatisfied loads the general section, wraps it, and publishes the wrapper through the
 * GeneralConfig dependency property for binding. Edits raise ConfigurationChanged on the wrapper,
 * and the page relays selected ones to the event aggregator, renaming some. AcceptChanges commits
 * the wrapper's edits, and the combo box sources are built in the constructor or computed on each
 * read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Fb2Library.Config;
using Fb2Library.Converters;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Properties;

namespace Fb2Library.Options
{
    /// <summary>
    ///   Interaction logic for ViewOptionsPage.xaml
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportOptionPage(
        @"/Options/ViewOptionsPage.xaml",
        "ViewOptionsPage_CategoryName",
        ResourceType = typeof(Strings),
        Position = 1)]
    public partial class ViewOptionsPage : IOptionsPage, IPartImportsSatisfiedNotification
    {
        /// <summary>
        ///   The <see cref="DependencyProperty" /> for the <see cref="GeneralConfig" /> property.
        /// </summary>
        public static readonly DependencyProperty GeneralConfigProperty;

        /// <summary>
        /// Pairs each stored double-click value with its display text; DblClickActions hands this
        /// collection out unchanged.
        /// </summary>
        private readonly PairKeyIndex dblClickMap;

        /// <summary>
        /// Display text per anchor; only PageLeft and PageRight are offered to the user.
        /// </summary>
        private readonly Dictionary<ImageHorizonalAnchor, string> anchorMap;

        private IConfigManager manager;

        private IEventAggregator eventAggregator;

        static ViewOptionsPage()
        {
            // Default is null, so GeneralConfig reads null until OnImportsSatisfied assigns the
            // wrapper.
            GeneralConfigProperty =
                DependencyProperty.Register("GeneralConfig", typeof(GeneralConfigSectionWrapper), typeof(ViewOptionsPage), new UIPropertyMetadata(null));
        }

        public ViewOptionsPage()
        {
            InitializeComponent();
            // The keys are the values the section stores: no action, or the reader command's id
            // (the section's default).
            dblClickMap = new PairKeyIndex
            {
                new KeyValuePair<string, string>(string.Empty, Strings.ViewOptionsPage_None),
                new KeyValuePair<string, string>(StringTable.ejy(2004195428), Strings.ViewOptionsPage_OpenBookInReader)
            };
            anchorMap = new Dictionary<ImageHorizonalAnchor, string>
            {
                { ImageHorizonalAnchor.PageLeft, Strings.GeneralOptionsPage_ImageHorizonalAnchorLeft },
                { ImageHorizonalAnchor.PageRight, Strings.GeneralOptionsPage_ImageHorizonalAnchorRight }
            };
        }

        /// <summary>
        /// Write-only; the manager is read only in OnImportsSatisfied to fetch the general section.
        /// </summary>
        [Import(typeof(IConfigManager))]
        protected IConfigManager Manager
        {
            set
            {
                manager = value;
            }
        }

        /// <summary>
        /// Write-only; used by HandleConfigurationChanged to broadcast changes to the rest of the
        /// application.
        /// </summary>
        [Import(typeof(IEventAggregator))]
        protected IEventAggregator EventAggregator
        {
            set
            {
                eventAggregator = value;
            }
        }

        /// <summary>
        ///   Gets the source for the double click combo box.
        /// </summary>
        public IEnumerable DblClickActions
        {
            get
            {
                return dblClickMap;
            }
        }

        /// <summary>
        ///   Gets a collection of anchors for <see cref="ImageHorizonalAnchor" /> for the combo box.
        /// </summary>
        public IEnumerable Anchors
        {
            get
            {
                // Sorted by the enum's numeric value, not by display text; each read builds a new
                // lazy sequence.
                return anchorMap.AsEnumerable().OrderBy(i => i.Key);
            }
        }

        /// <summary>
        ///   Gets a collection of all the possible file size scale units for the combo box.
        /// </summary>
        public IEnumerable ScaleUnits
        {
            get
            {
                // One pair per enum value, using the value's declared name as display text,
                // ordered by numeric value.
                return Enum.GetValues(typeof(FileSizeScaleType)).OfType<FileSizeScaleType>().Select(
                    a => new KeyValuePair<FileSizeScaleType, string>(
                        a,
                        Enum.GetName(typeof (FileSizeScaleType), a))).OrderBy(i => i.Key);
            }
        }

        /// <summary>
        ///   The configuration being edited.
        /// </summary>
        public GeneralConfigSectionWrapper GeneralConfig
        {
            get
            {
                return (GeneralConfigSectionWrapper)GetValue(GeneralConfigProperty);
            }

            set
            {
                SetValue(GeneralConfigProperty, value);
            }
        }

        public void OnImportsSatisfied()
        {
            // MEF calls this only after every import is set, so manager and eventAggregator are
            // non-null here. The wrapper is built over the stored section.
            GeneralConfigSection section = manager.GetConfigSection<GeneralConfigSection>(GeneralConfigSection.SectionName);
            // A new wrapper is built on every call, and edits go through it until AcceptChanges
            // commits them.
            GeneralConfig = new GeneralConfigSectionWrapper(section);
            // The page relays the wrapper's change events; without this subscription other views
            // would not react until reloaded.
            GeneralConfig.ConfigurationChanged += HandleConfigurationChanged;
        }

        public void AcceptChanges()
        {
            // Iterates an array holding only GeneralConfig, and the null check skips it when
            // AcceptChanges runs before OnImportsSatisfied.
            foreach (ConfigSectionWrapper sectionWrapper in new ConfigSectionWrapper[] { GeneralConfig })
            {
                if (sectionWrapper != null)
                {
                    sectionWrapper.AcceptChanges();
                }
            }
        }

        public void RejectChanges()
        {
        }

        /// <summary>
        /// Maps a changed wrapper property to the event name listeners use and publishes it; some
        /// names are renamed. For example, a change to ImageTextFloat publishes "ImageTextFlow" and
        /// ImageAnchor publishes "ImageProperties". Property names not listed publish nothing.
        /// </summary>
        private void HandleConfigurationChanged(object sender, ConfigurationChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // TabWrapping affects the tab strip as a whole, so the broadcast name is
                // "TabStrip".
                case "TabWrapping":
                    eventAggregator.GetEvent<ConfigurationChangedEvent>().Publish(
                        new ConfigurationChangedEventArgs("TabStrip"));
                    break;
                case "ImageAnchor":
                    eventAggregator.GetEvent<ConfigurationChangedEvent>().Publish(
                        new ConfigurationChangedEventArgs("ImageProperties"));
                    break;
                // The image margin and size cases below publish under the same name they arrive
                // with.
                case "ImageHeadMargin":
                    eventAggregator.GetEvent<ConfigurationChangedEvent>().Publish(
                        new ConfigurationChangedEventArgs("ImageHeadMargin"));
                    break;
                case "ImageHeadMaxHeight":
                    eventAggregator.GetEvent<ConfigurationChangedEvent>().Publish(
                        new ConfigurationChangedEventArgs("ImageHeadMaxHeight"));
                    break;
                case "ImageHeadMaxWidth":
                    eventAggregator.GetEvent<ConfigurationChangedEvent>().Publish(
                        new ConfigurationChangedEventArgs("ImageHeadMaxWidth"));
                    break;
                case "ImageTextFloat":
                    eventAggregator.GetEvent<ConfigurationChangedEvent>().Publish(
                        new ConfigurationChangedEventArgs("ImageTextFlow"));
                    break;
                case "ImageTextMargin":
                    eventAggregator.GetEvent<ConfigurationChangedEvent>().Publish(
                        new ConfigurationChangedEventArgs("ImageTextMargin"));
                    break;
                case "ImageTextMaxHeight":
                    eventAggregator.GetEvent<ConfigurationChangedEvent>().Publish(
                        new ConfigurationChangedEventArgs("ImageTextMaxHeight"));
                    break;
                case "ImageTextMaxWidth":
                    eventAggregator.GetEvent<ConfigurationChangedEvent>().Publish(
                        new ConfigurationChangedEventArgs("ImageTextMaxWidth"));
                    break;
            }
        }

        /// <summary>
        /// Each item is keyed by its pair's Key, the value the section stores, so an entry can be
        /// found by that stored value.
        /// </summary>
        private sealed class PairKeyIndex : KeyedItemCollection<string, KeyValuePair<string, string>>
        {
            protected override string GetKeyForItem(KeyValuePair<string, string> item)
            {
                return item.Key;
            }
        }
    }
}
