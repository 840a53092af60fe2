using System;
using System.ComponentModel;
using System.ComponentModel.Composition;

namespace Fb2Library
{
    /// <summary>
    /// Export tool window attribute for exporting the tool window definition as a metadata.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ExportToolWindowAttribute : ExportAttribute
    {
        private readonly string id;

        /// <summary>
        /// Exported under typeof(Object), so importers find tool windows by this attribute's
        /// metadata rather than by contract type.
        /// </summary>
        public ExportToolWindowAttribute(string id)
            : base(typeof(Object))
        {
            // An empty id is rejected too, though the exception type says null.
            if (String.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException("id");
            }
            this.id = id;
        }

        /// <summary>
        /// Gets identifier of the tool window.
        /// </summary>
        public string Id
        {
            get { return id; }
        }

        /// <summary>
        /// Anchoring of the tool window.
        /// </summary>
        public ToolWindowAnchor Anchor { get; set; }

        /// <summary>
        /// Shows whether the tool window is primary or secondary.
        /// </summary>
        public bool IsSecondary { get; set; }

        /// <summary>
        /// Gets or sets the URI of image of the tool window
        /// </summary>
        [Localizable(false)]
        public string SmallImageSource { get; set; }
    }
}
