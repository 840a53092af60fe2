/*
 * Marks classes for export through MEF as WPF Page parts that carry option page metadata, and
 * turns that metadata back into typed values. MEF gathers the public properties of the attribute
 * into a dictionary keyed by property name. OptionPageMetadataView reads those same keys back, so
 * renaming a property breaks the lookup. The category name is resolved through a resource type
 * when one is given; otherwise it is used as written.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Fb2Library.Localization;

namespace Fb2Library
    {
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ExportOptionPageAttribute : ExportAttribute
        {
        readonly string pageUri;
        readonly string categoryName;
        /// <summary>
        /// Exports under the Page contract type. OptionsGroup starts as GeneralOptionsGroup and can
        /// be overridden as a named argument.
        /// </summary>
        public ExportOptionPageAttribute([Localizable(false)] string pageUri, string categoryName) : base(typeof(Page))
            {
            this.pageUri = pageUri;
            this.categoryName = categoryName;
            this.OptionsGroup = typeof(GeneralOptionsGroup);
            }
        public string PageUri { get { return pageUri; } }
        public string CategoryName { get { return categoryName; } }
        public Type ResourceType { get; set; }
        public int Position { get; set; }
        public Type OptionsGroup { get; set; }
        }


    [Localizable(false)]
    public class OptionPageMetadataView : IOptionPageMetadata
        {
        readonly string pageUri;
        readonly LocalizableString categoryName = new LocalizableString("CategoryName");
        readonly int position;
        readonly Type optionsGroup;
        public OptionPageMetadataView(System.Collections.Generic.IDictionary<string, object> metadata)
            {
            if(metadata == null)
                {
                throw new ArgumentNullException("metadata");
                }
            // Each key must exist and hold the matching type, or the indexer or the cast throws.
            // ResourceType may be null.
            this.pageUri = (string)metadata["PageUri"];
            this.categoryName.Value = (string)metadata["CategoryName"];
            this.categoryName.ResourceType = (Type)metadata["ResourceType"];
            this.position = (int)metadata["Position"];
            this.optionsGroup = (Type)metadata["OptionsGroup"];
            }
        public string PageUri { get { return pageUri; } }
        public string CategoryName
            {
            get
                {
                // Without a resource type, the stored string is returned unlocalized.
                if(this.categoryName.ResourceType != null)
                    {
                    return this.categoryName.GetLocalizableValue();
                    }
                return this.categoryName.Value;
                }
            }
        public int Position { get { return this.position; } }
        public Type OptionsGroup { get { return optionsGroup; } }
        }

    /// <summary>
    /// Lets MEF build this class from the metadata dictionary for imports that ask for
    /// IOptionPageMetadata.
    /// </summary>
    [MetadataViewImplementation(typeof(OptionPageMetadataView))]
    public interface IOptionPageMetadata
        {
        string PageUri { get; }
        string CategoryName { get; }
        int Position { get; }
        Type OptionsGroup { get; }
        }
    }
