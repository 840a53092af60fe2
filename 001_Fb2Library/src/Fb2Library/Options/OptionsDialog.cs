/*
 * Builds the options window from pages found through MEF. Once imports are satisfied,
 * OnImportsSatisfied creates every page and wraps each one, with its page and group metadata, in
 * an OptionGroupViewModel. These are bound to OptionsList through a grouped, sorted collection
 * view, and SelectedGroup swaps the chosen group's page into PageFrame. The same pass reads the
 * accessibility flag, the user menu section and the window geometry, and gives one shared
 * UserMenuConfigSectionWrapper to the external tools and content types pages. The OK handler
 * commits each page and that wrapper before saving, and closing the window stores its size.
 */
namespace Fb2Library.Options
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Resources;
    using Fb2Library.Config;
    using Fb2Library.EventBroker;
    using Fb2Library.Events;

    /// <summary>
    /// Interaction logic for OptionsDialog.xaml
    /// </summary>
    public partial class OptionsDialog : Window, IPartImportsSatisfiedNotification
    {
        #region Import/Export properties
        /// <summary>
        /// Pages exported with single-valued metadata; each factory yields one page, and pages are
        /// only created inside OnImportsSatisfied.
        /// </summary>
        [ImportMany(AllowRecomposition = true)]
        protected IEnumerable<ExportFactory<Page, IOptionPageMetadata>> Pages { get; set; }

        /// <summary>
        /// The pages declared with [OptionPageMetadata] (the modules' pages): the attribute may be
        /// used more than once, so MEF hands its values over as arrays, one entry per use.
        /// </summary>
        [ImportMany(AllowRecomposition = true)]
        protected IEnumerable<ExportFactory<Page, IOptionsPageMetadata>> ModulePages { get; set; }

        /// <summary>
        /// Source of the general, user menu and window geometry sections, and saved when OK is
        /// pressed.
        /// </summary>
        [Import(typeof(IConfigManager))]
        protected IConfigManager ConfigManager { get; set; }

        /// <summary>
        /// Used only by the OK handler to announce a changed user menu section.
        /// </summary>
        [Import(typeof(IEventAggregator))]
        protected IEventAggregator EventAggregator { get; set; }

        /// <summary>
        /// Queried by ResolveGroupMetadataByType to find the group exports named in page metadata.
        /// </summary>
        [Import(typeof(CompositionContainer))]
        protected CompositionContainer Container { get; set; }
        #endregion

        /// <summary>
        /// Initializes a new instance of the OptionsDialog class
        /// </summary>
        public OptionsDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Defaults to null; OnIsSelectedGroupChanged runs on every change and puts the new group's
        /// page into PageFrame, or clears PageFrame when the value is null.
        /// </summary>
        public static readonly DependencyProperty SelectedGroupProperty = DependencyProperty.Register(
                    "SelectedGroup", typeof(OptionGroupViewModel), typeof(OptionsDialog), new UIPropertyMetadata(null, OnIsSelectedGroupChanged));
        public OptionGroupViewModel SelectedGroup
        {
            get
            {
                return (OptionGroupViewModel)this.GetValue(SelectedGroupProperty);
            }

            set
            {
                this.SetValue(SelectedGroupProperty, value);
            }
        }

        /// <summary>
        /// False until OnImportsSatisfied reads GeneralConfigSection.EnableAccessibility; while
        /// false, the standard window peer is returned.
        /// </summary>
        private bool _enableAccessibility;
        /// <summary>
        /// Creates <see cref="AutomationPeer"/> for automation client.
        /// </summary>
        /// <returns>
        /// An instance of <see cref="OptionsDialogAutomationPeer"/> class.
        /// </returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if (!this._enableAccessibility)
            {
                return base.OnCreateAutomationPeer();
            }

            // The custom peer returns null from GetChildrenCore, so it reports no child elements
            // to automation clients.
            return new OptionsDialogAutomationPeer(this);
        }

        private IOptionsGroupMetadata ResolveGroupMetadataByType(Type optionsGroupType)
        {
            // Looks up exports whose contract is the group type, with no contract name, and takes
            // the first; when there are none the method returns null, and the page loop then falls
            // back to the general group.
            var meta = this.Container.GetExports(optionsGroupType, typeof(IOptionsGroupMetadata), null).FirstOrDefault();
            if (meta != null)
            {
                return meta.Metadata as IOptionsGroupMetadata;
            }

            return null;
        }

        /// <summary>
        /// Every page created in OnImportsSatisfied, kept in Position order so the OK handler can
        /// call AcceptChanges on those implementing IOptionsPage.
        /// </summary>
        private List<Page> _optionPages;

        /// <summary>
        /// One instance, shared: the external tools page edits the wrapper itself and the content
        /// types page gets its MenuEntries, so both work on the same entries.
        /// </summary>
        private UserMenuConfigSectionWrapper externalTools;

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public void OnImportsSatisfied()
        {
            ExternalToolsOptionsPage externalToolsOptionsPage = null;
            ContentTypesOptionsPage contentTypesOptionsPage = null;

            // Recreated on each call, so a repeated call replaces the page list instead of
            // appending to it.
            this._optionPages = new List<Page>();

            var optionGroups = new List<OptionGroupViewModel>(this.Pages.Count());
            // Fallback group for pages whose OptionsGroup is missing or has no matching export.
            var generalGroupMetadata = this.ResolveGroupMetadataByType(typeof(GeneralOptionsGroup));

            // Each entry of a module page's metadata lists that page once, as the others are listed.
            var pages = this.Pages.Concat(this.ModulePages.SelectMany(f => f.Metadata.PageUri.Select((uri, i) => new ExportFactory<Page, IOptionPageMetadata>(
                () => { var export = f.CreateExport(); return Tuple.Create<Page, Action>(export.Value, export.Dispose); },
                new OptionPageMetadataView(new Dictionary<string, object> { { "PageUri", uri }, { "CategoryName", f.Metadata.CategoryName[i] }, { "ResourceType", null }, { "Position", f.Metadata.Position[i] }, { "OptionsGroup", f.Metadata.OptionsGroup[i] } })))));

            // The concatenation above turns each module factory into one factory per PageUri
            // entry. Entry i is paired with CategoryName[i], Position[i] and OptionsGroup[i], so
            // those arrays need at least as many entries as PageUri. Each resulting factory calls
            // the module's CreateExport, giving a separate page instance. For example, PageUri {a,
            // b} with Position {3, 5} adds two pages at positions 3 and 5.
            foreach (ExportFactory<Page, IOptionPageMetadata> item in pages.OrderBy(f => f.Metadata.Position))
            {
                // trying to create Option page instance with all nessessary imports
                Page page = item.CreateExport().Value;
                // The two pages that edit the user menu are remembered so they can be given the
                // shared wrapper after the loop.
                if (page is ExternalToolsOptionsPage)
                {
                    externalToolsOptionsPage = (ExternalToolsOptionsPage)page;
                }
                else if (page is ContentTypesOptionsPage)
                {
                    contentTypesOptionsPage = (ContentTypesOptionsPage)page;
                }

                // trying to resolve GroupMetadata instance for this Page
                IOptionsGroupMetadata groupMetadata = null;
                // Pages without an OptionsGroup skip the lookup and join the general group.
                if (item.Metadata.OptionsGroup != null)
                {
                    groupMetadata = this.ResolveGroupMetadataByType(item.Metadata.OptionsGroup);
                }
                
                optionGroups.Add(new OptionGroupViewModel(item.Metadata, groupMetadata ?? generalGroupMetadata, page));
                this._optionPages.Add(page);
            }

            // Rows are grouped by GroupName and sorted by Position, then GroupPosition. These
            // descriptions name OptionGroupViewModel properties by string, so renaming those
            // properties breaks grouping and sorting without a compile error.
            var cv = new ListCollectionView(optionGroups);
            cv.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
            cv.SortDescriptions.Add(new SortDescription("Position", ListSortDirection.Ascending));
            cv.SortDescriptions.Add(new SortDescription("GroupPosition", ListSortDirection.Ascending));

            OptionsList.ItemsSource = cv;
            // Selects the first row after sorting and makes the list the focused element of the
            // window's focus scope.
            OptionsList.SelectedIndex = 0;

            FocusManager.SetFocusedElement(this, OptionsList);

            // A missing general section leaves accessibility off.
            var section = this.ConfigManager.GetConfigSection<GeneralConfigSection>(GeneralConfigSection.SectionName);

            if (section != null)
            {
                this._enableAccessibility = section.EnableAccessibility;
            }

            var uc = this.ConfigManager.GetConfigSection<UserMenuConfigSection>(UserMenuConfigSection.SectionName);

            this.externalTools = new UserMenuConfigSectionWrapper(uc);

            // Either page may be absent from the exports, so each is handed the wrapper only when
            // found.
            if (externalToolsOptionsPage != null)
            {
                externalToolsOptionsPage.ExternalTools = this.externalTools;
            }

            if (contentTypesOptionsPage != null)
            {
                contentTypesOptionsPage.ExternalTools = this.externalTools.MenuEntries;
            }
            
            // Saved geometry is applied only when the section already exists; otherwise the window
            // keeps its current size.
            if (this.ConfigManager.IsSectionExists<WindowGeometryConfigSection>(WindowGeometryConfigSection.SectionName))
            {
                var optionsDialogSection = this.ConfigManager.GetConfigSection<WindowGeometryConfigSection>(WindowGeometryConfigSection.SectionName);
                if (optionsDialogSection != null)
                {
                    optionsDialogSection.LoadWindowSize(this);
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="Window.Closed"/> event.
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // Size is saved on every close, whether or not OK was pressed; the check covers a
            // dialog whose imports were never set.
            if (this.ConfigManager != null)
            {
                var section = this.ConfigManager.GetConfigSection<WindowGeometryConfigSection>(WindowGeometryConfigSection.SectionName);
                section.SaveWindowSize(this);
            }
        }

        /// <summary>
        /// Handles <see cref="Button.Click"/> event for "OK" button.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event data.</param>
        private void OkButtonClickHandler(object sender, RoutedEventArgs e)
        {
            // Pages commit first, in the Position order of _optionPages; pages not implementing
            // IOptionsPage are skipped.
            this.DialogResult = true;
            foreach (Page p in this._optionPages)
            {
                IOptionsPage optPage = p as IOptionsPage;
                if (optPage != null)
                {
                    optPage.AcceptChanges();
                }
            }

            if (this.externalTools != null)
            {
                // The wrapper commits after the pages, and the change event for the user menu
                // section is published only when the wrapper reports a modification.
                this.externalTools.AcceptChanges();
                if (this.externalTools.IsModified)
                {
                    this.EventAggregator.GetEvent<ConfigurationChangedEvent>().Publish(
                        new ConfigurationChangedEventArgs(UserMenuConfigSection.SectionName));
                }
            }

            // Persists the sections after every page and the wrapper have committed.
            this.ConfigManager.SaveChanges();
        }

        private static void OnIsSelectedGroupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OptionsDialog window = d as OptionsDialog;
            if (window == null)
            {
                return;
            }

            OptionGroupViewModel group = e.NewValue as OptionGroupViewModel;

            window.PageFrame.Content = group == null ? null : group.Page;
        }

        #region OptionGroupViewModel class
        /// <summary>
        /// View Model for Option Page
        /// </summary>
        public class OptionGroupViewModel
        {
            /// <summary>
            /// CategoryName and Position read from the page metadata, while GroupName and
            /// GroupPosition read from the group metadata; the dialog's collection view groups and
            /// sorts on these.
            /// </summary>
            private readonly IOptionPageMetadata _metadata;
            private readonly IOptionsGroupMetadata _groupMetadata;
            private readonly Page _page;

            /// <summary>
            /// Initializes a new instance of the OptionGroupViewModel class
            /// </summary>
            public OptionGroupViewModel(IOptionPageMetadata metadata, IOptionsGroupMetadata groupMetadata, Page page)
            {
                this._metadata = metadata;
                this._groupMetadata = groupMetadata;
                this._page = page;
            }

            /// <summary>
            /// Gets the category name of this IOptionPage
            /// </summary>
            public string CategoryName
            {
                get
                {
                    return this._metadata.CategoryName;
                }
            }

            /// <summary>
            /// Gets a displayable <see cref="Page"/>
            /// </summary>
            public Page Page
            {
                get
                {
                    return this._page;
                }
            }

            /// <summary>
            /// Gets the position of this IOptionGroup
            /// </summary>
            public int Position
            {
                get
                {
                    return this._metadata.Position;
                }
            }

            /// <summary>
            /// Gets Group name of this IOptionGroup
            /// </summary>
            public string GroupName
            {
                get
                {
                    return this._groupMetadata.GroupName;
                }
            }

            /// <summary>
            /// Gets the group position of this IOptionGroup
            /// </summary>
            public int GroupPosition
            {
                get
                {
                    return this._groupMetadata.GroupPosition;
                }
            }
        }
        #endregion

        #region OptionsDialogAutomationPeer class
        private sealed class OptionsDialogAutomationPeer : WindowAutomationPeer
        {
            public OptionsDialogAutomationPeer(Window owner)
                : base(owner)
            {
            }

            protected override List<AutomationPeer> GetChildrenCore()
            {
                return null;
            }
        }
        #endregion
    }
}
