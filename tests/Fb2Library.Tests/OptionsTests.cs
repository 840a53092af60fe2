using System;
using System.Configuration;
using System.IO;
using Fb2Library.Config;
using Xunit;

namespace Fb2Library.Tests
{
    public class OptionsTests
    {
        private static Configuration Open(string path)
        {
            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
        }

        // As ConfigManager.GetConfigSection: the stored section, or a new one added under the name.
        private static T Section<T>(Configuration config, string name) where T : ConfigurationSection, new()
        {
            T section = config.Sections[name] as T;
            if (section == null)
            {
                section = new T();
                config.Sections.Add(name, section);
            }
            return section;
        }

        // Each page edits its section through a ConfigSectionWrapper; its AcceptChanges writes the
        // edits into the section, and the options dialog's SaveChanges saves the file.
        private static void Edit(ConfigurationSection section, string name, object value)
        {
            var wrapper = new ConfigSectionWrapper(section);
            wrapper.SetValue(name, value);
            wrapper.AcceptChanges();
        }

        [Fact]
        public void OptionPagesSettingsKeepTheirValuesInTheSavedConfigurationFile()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".config");
            File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration />");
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
                config.Save(ConfigurationSaveMode.Modified);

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
    }
}
