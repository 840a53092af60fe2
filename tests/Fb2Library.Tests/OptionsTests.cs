/*
 * These tests check that option settings survive a save and reopen of a temporary configuration
 * file, whether edited through section wrappers or directly on section properties. They also check
 * that wrapper edits stay staged until AcceptChanges and that RejectChanges restores them. Each
 * file-based test follows the same sequence: create a file, open it, get or add each section,
 * edit, save with Modified, reopen from disk, assert, and delete the file in a finally block. The
 * remaining tests exercise the mirror list numbering, content-type defaults, string-to-number
 * conversion through a dynamic wrapper member, and SettingGroup's argument checks and description.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using Fb2Library.Config;
using Xunit;

namespace Fb2Library.Tests
{
    public class OptionsTests
    {
        private static Configuration Open(string path)
        {
            // Maps the given file as the executable's configuration, so every read and Save goes
            // to that temporary file.
            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
        }

        // As ConfigManager.GetConfigSection: the stored section, or a new one added under the name.
        private static T Section<T>(Configuration config, string name) where T : ConfigurationSection, new()
        {
            // The as-cast yields null for a missing section, and a new section is created in that
            // case.
            T section = config.Sections[name] as T;
            if (section == null)
            {
                section = new T();
                // Adding the section to the configuration is what lets config.Save write it out.
                config.Sections.Add(name, section);
            }
            return section;
        }

        // Each page edits its section through a ConfigSectionWrapper; its AcceptChanges writes the
        // edits into the section, and the options dialog's SaveChanges saves the file.
        private static void Edit(ConfigurationSection section, string name, object value)
        {
            var wrapper = new ConfigSectionWrapper(section);
            // SetValue only stages the value on the wrapper. The section changes at AcceptChanges.
            wrapper.SetValue(name, value);
            wrapper.AcceptChanges();
        }

        [Fact]
        public void OptionPagesSettingsKeepTheirValuesInTheSavedConfigurationFile()
        {
            string path = NewConfigFile();
            try
            {
                Configuration config = Open(path);
                // Search page
                Edit(Section<SearchConfigSection>(config, SearchConfigSection.SectionName), "MaxSearchResults", 250);
                // Import page
                ImportsConfigSection imports = Section<ImportsConfigSection>(config, "ImportsConfig");
                imports.DontCheckForDuplicate = true;
                imports.PreserveSequenceOrder = true;
                // Export page
                ExportsConfigSection exports = Section<ExportsConfigSection>(config, "ExportsConfig");
                exports.NamingPattern = "*BN*";
                exports.AppendFilePath = true;
                // FB2 format page
                Fb2ConfigSection fb2 = Section<Fb2ConfigSection>(config, "Fb2Config");
                fb2.FixMarkupErrors = true;
                fb2.IncVersion = false;
                // Modified mode writes what changed, including the sections added above.
                config.Save(ConfigurationSaveMode.Modified);

                // A fresh Open reads the file back, so the asserts prove persistence rather than
                // in-memory state.
                Configuration saved = Open(path);
                Assert.Equal(250, ((SearchConfigSection)saved.Sections[SearchConfigSection.SectionName]).MaxSearchResults);
                var savedImports = (ImportsConfigSection)saved.Sections["ImportsConfig"];
                Assert.True(savedImports.DontCheckForDuplicate);
                Assert.True(savedImports.PreserveSequenceOrder);
                var savedExports = (ExportsConfigSection)saved.Sections["ExportsConfig"];
                Assert.Equal("*BN*", savedExports.NamingPattern);
                Assert.True(savedExports.AppendFilePath);
                var savedFb2 = (Fb2ConfigSection)saved.Sections["Fb2Config"];
                Assert.True(savedFb2.FixMarkupErrors);
                Assert.False(savedFb2.IncVersion);
            }
            finally
            {
                File.Delete(path);
            }
        }

        private static string NewConfigFile()
        {
            // A GUID name keeps concurrent or repeated runs from sharing a file.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".config");
            // A bare configuration root is enough for the mapped open to succeed with no sections
            // present.
            File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration />");
            return path;
        }

        [Fact]
        public void DialogsSettingsKeepTheirValuesInTheSavedConfigurationFile()
        {
            string path = NewConfigFile();
            try
            {
                Configuration config = Open(path);
                // Confirmations: the logout question suppressed, an author's "always no" remembered
                ConfirmationsConfigSection confirmations = Section<ConfirmationsConfigSection>(config, "Confirmations");
                confirmations.Logout = ShowConfirmationMode.Suppress;
                confirmations.AuthorUpdateSourceFiles = ShowConfirmationMode.AlwaysNo;
                // Connect to server: each connect adds its server, the same server twice among them
                RecentServerListConfigSection servers = Section<RecentServerListConfigSection>(config, "RecentServers");
                servers.Items.Add(new RecentServerElement { Server = "127.0.0.1" });
                servers.Items.Add(new RecentServerElement { Server = "localhost" });
                servers.Items.Add(new RecentServerElement { Server = "127.0.0.1" });
                // External tools: the options dialog accepts the shared user menu after the page added an entry
                var userMenu = new UserMenuConfigSectionWrapper(Section<UserMenuConfigSection>(config, UserMenuConfigSection.SectionName));
                userMenu.MenuEntries.Add(new UserMenuEntryElementWrapper(new ExportActionElement { Id = "tool-1", Description = "Viewer", Application = "viewer.exe" }));
                userMenu.AcceptChanges();
                // The test expects IsModified to remain true after AcceptChanges, since the page
                // added an entry.
                Assert.True(userMenu.IsModified);
                // Content types: the page writes each changed row as an element of its section
                MimeTypesConfigSection mimeTypes = Section<MimeTypesConfigSection>(config, FB2LibraryConfigSections.MimeTypes);
                // CommandId "tool-1" matches the Id of the external tool added above.
                mimeTypes.ContentTypes.Add(new MimeTypeElement { MimeType = "application/zip", Action = MimeTypeOpenAction.OpenUsingUserCommand, CommandId = "tool-1" });
                config.Save(ConfigurationSaveMode.Modified);

                Configuration saved = Open(path);
                var savedConfirmations = (ConfirmationsConfigSection)saved.Sections["Confirmations"];
                Assert.Equal(ShowConfirmationMode.Suppress, savedConfirmations.Logout);
                Assert.Equal(ShowConfirmationMode.AlwaysNo, savedConfirmations.AuthorUpdateSourceFiles);
                // OfflineMode was never set, so the saved section reports its default, Show.
                Assert.Equal(ShowConfirmationMode.Show, savedConfirmations.OfflineMode);
                var savedServers = (RecentServerListConfigSection)saved.Sections["RecentServers"];
                Assert.Equal(new[] { "127.0.0.1", "localhost" }, savedServers.Items.Cast<RecentServerElement>().Select(x => x.Server).ToArray());
                var savedMenu = (UserMenuConfigSection)saved.Sections[UserMenuConfigSection.SectionName];
                ExportActionElement tool = savedMenu.Items.Cast<ExportActionElement>().Single();
                Assert.Equal("Viewer", tool.Description);
                Assert.Equal("viewer.exe", tool.Application);
                // ContentTypes is indexed by the MIME type string.
                MimeTypeElement zip = ((MimeTypesConfigSection)saved.Sections[FB2LibraryConfigSections.MimeTypes]).ContentTypes["application/zip"];
                Assert.Equal(MimeTypeOpenAction.OpenUsingUserCommand, zip.Action);
                Assert.Equal("tool-1", zip.CommandId);
            }
            finally
            {
                File.Delete(path);
            }
        }

        // The import page's folder edits reach the section only when the options dialog accepts them.
        [Fact]
        public void ImportFolderEditsWaitForAcceptAndRejectRestoresThem()
        {
            string path = NewConfigFile();
            try
            {
                Configuration config = Open(path);
                ImportsConfigSection imports = Section<ImportsConfigSection>(config, "ImportsConfig");
                // Captures the section's current value so both staging and rejection can be
                // compared against it.
                string before = imports.SourcesPath.Path;
                var wrapper = new ImportsConfigSectionWrapper(imports);

                wrapper.SourcesPathValue = "$(LibraryPath)\\Incoming";
                // The wrapper's setter leaves the section untouched until AcceptChanges.
                Assert.Equal(before, imports.SourcesPath.Path);
                wrapper.RejectChanges();
                // After RejectChanges, the wrapper reports the section's value again.
                Assert.Equal(before, wrapper.SourcesPathValue);

                wrapper.SourcesPathValue = "$(LibraryPath)\\Incoming";
                wrapper.AcceptChanges();
                config.Save(ConfigurationSaveMode.Modified);

                Assert.Equal("$(LibraryPath)\\Incoming", ((ImportsConfigSection)Open(path).Sections["ImportsConfig"]).SourcesPath.Path);
            }
            finally
            {
                File.Delete(path);
            }
        }

        // The network page: mirrors are numbered in list order, an edit made in the editor's snapshot
        // reaches the listed mirror only when accepted, and the page's accept stores the list in order.
        [Fact]
        public void NetworkPageMirrorsKeepTheirOrderAndSnapshotEditsWaitForAccept()
        {
            string path = NewConfigFile();
            try
            {
                Configuration config = Open(path);
                // The section is registered under the name FlibustaDownloader.SectionName.
                var library = new OnlineLibraryConfigWrapper(Section<OnlineLibraryConfigSection>(config, Fb2Library.Logic.FlibustaDownloader.SectionName));
                var first = new DownloadMirrorElementWrapper(new MirrorConfigElement());
                first.Url = "http://127.0.0.1:8081/";
                var second = new DownloadMirrorElementWrapper(new MirrorConfigElement());
                second.Url = "http://127.0.0.1:8082/";
                library.Mirrors.Add(first);
                library.Mirrors.Add(second);
                // Index is 1-based and follows list order: the first mirror added is 1, the second
                // is 2.
                Assert.Equal(new int?[] { 1, 2 }, library.Mirrors.Select(x => x.Index).ToArray());

                // The snapshot is edited separately, so the listed mirror keeps IsEnabled true
                // until the snapshot accepts.
                var edited = (DownloadMirrorElementWrapper)second.CreateSnapshot();
                edited.IsEnabled = false;
                Assert.True(second.IsEnabled);
                edited.AcceptChanges();
                Assert.False(second.IsEnabled);

                library.Mirrors.Remove(first);
                // Removing the first mirror renumbers the remaining one from 2 to 1.
                Assert.Equal(1, second.Index);
                // The library wrapper's accept stores the current list, now only the second
                // mirror, into the section.
                library.AcceptChanges();
                config.Save(ConfigurationSaveMode.Modified);

                var saved = (OnlineLibraryConfigSection)Open(path).Sections[Fb2Library.Logic.FlibustaDownloader.SectionName];
                MirrorConfigElement mirror = saved.Mirrors.Cast<MirrorConfigElement>().Single();
                Assert.Equal("http://127.0.0.1:8082/", mirror.Url);
                Assert.False(mirror.IsEnabled);
            }
            finally
            {
                File.Delete(path);
            }
        }

        // A content type with no stored choice starts from its default: FB2 in the reader, folders not at all.
        [Fact]
        public void ContentTypeDefaultsOpenBooksInTheReaderAndFoldersNotAtAll()
        {
            Assert.Equal(MimeTypeOpenAction.OpenInInternalViewer, MimeTypeElement.CreateFromMimeType(Fb2Library.Services.DefaultMimeTypes.Fb2).Action);
            // Both folder types, one named "Folder" and one "inode/directory", default to no open
            // action.
            Assert.Equal(MimeTypeOpenAction.None, MimeTypeElement.CreateFromMimeType(new Fb2Library.Services.MimeType("Folder", null, null)).Action);
            Assert.Equal(MimeTypeOpenAction.None, MimeTypeElement.CreateFromMimeType(new Fb2Library.Services.MimeType("inode/directory", null, "Folder")).Action);
        }

        // A text box bound to a dynamic member of the Web Server page's wrapper sets the typed text.
        [Fact]
        public void WebServerPortTypedAsTextIsReadAsANumberAfterAccept()
        {
            var section = new Fb2Library.Httpd.Config.HttpdModuleConfigSection();
            // Through dynamic, the string is assigned the way a bound text box would assign it.
            // AcceptChanges is expected to store it in the section as the integer 8090.
            dynamic page = new ConfigSectionWrapper(section);
            page.ServerPort = "8090";
            page.AcceptChanges();
            Assert.Equal(8090, section.ServerPort);
        }

        [Fact]
        public void SettingGroupRejectsAnEmptyKeyOrNullValueAndDescribesItselfByTheFirstSetDescription()
        {
            var group = new SettingGroup("sf_history");
            // An empty key throws ArgumentException, while a null value throws
            // ArgumentNullException.
            Assert.Throws<ArgumentException>(() => group.SetValue("", "x"));
            Assert.Throws<ArgumentNullException>(() => group.SetValue("_summary", null));

            // Before any description key is set, Description falls back to the group's key.
            Assert.Equal("sf_history", group.Description);
            group.SetValue("_summary", "History");
            Assert.Equal("History", group.Description);
            group.SetValue("_Description", "Historical fiction");
            // After "_Description" is set following "_summary", Description returns the
            // "_Description" value.
            Assert.Equal("Historical fiction", group.Description);
        }
    }
}
