/*
 * Describes one book collection offered for browsing: its kind, a title that may be localized, and
 * location details such as Uri, size and media type. Two shared static instances cover the local
 * collection and import from a local catalog file.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using Fb2Library.Entities;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Localization;
using VirtualFileSystem;
using Fb2Library.Services;
using Fb2Library.ObjectModel;

namespace Fb2Library.ViewModels
{
    /// <summary>
    /// Represents a collection of books presented to a user for browsing.
    /// </summary>
    [Obfuscation(Exclude = false, Feature = "-rename", ApplyToMembers = false)]
    public class BookCollection
    {
        /// <summary>
        /// Backs both Title and ResourceType, so the two properties share one LocalizableString.
        /// </summary>
        private readonly LocalizableString title = new LocalizableString("Title");

        /// <summary>
        /// The local book collection.
        /// </summary>
        public static BookCollection LocalCollection = new BookCollection
        {
            CollectionType = CollectionType.Local,
            Title = "Local book collection"
        };

        /// <summary>
        /// Like LocalCollection, this is a public static field that is not read-only, so the shared
        /// instance can be replaced or changed.
        /// </summary>
        public static BookCollection CreateFromFileCollection = new BookCollection
        {
            CollectionType = CollectionType.FromFile,
            Title = "Import from a local catalog file"
        };

        [Obfuscation(Exclude = false, Feature = "-rename")]
        public CollectionType CollectionType { get; set; }

        [Obfuscation(Exclude = false, Feature = "-rename")]
        public string Title
        {
            get
            {
                // Without a ResourceType the stored text is returned as it is; with one, the value
                // is resolved through GetLocalizableValue.
                if (title.ResourceType == null)
                {
                    return title.Value;
                }
                else
                {
                    return title.GetLocalizableValue();
                };
            }
            // Setting Title always writes the same Value, whatever ResourceType is set.
            set { title.Value = value; }
        }

        public Type ResourceType
        {
            get { return title.ResourceType; }
            set { title.ResourceType = value;}
        }

        [Obfuscation(Exclude = false, Feature = "-rename")]
        public string CollectionId { get; set; }

        [Obfuscation(Exclude = false, Feature = "-rename")]
        public Uri Uri { get; set; }

        [Obfuscation(Exclude = false, Feature = "-rename")]
        public long Length { get; set; }

        [Obfuscation(Exclude = false, Feature = "-rename")]
        public string MediaType { get; set; }

        [Obfuscation(Exclude = false, Feature = "-rename")]
        public Uri UpdateUri { get; set; }

        [Obfuscation(Exclude = false, Feature = "-rename")]
        public bool ShowWarning { get; set; }
    }

}
