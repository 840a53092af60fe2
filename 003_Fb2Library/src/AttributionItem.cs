namespace Fb2Library
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Reflection;
    using System.Text;

    /// <summary>
    /// Represents a license
    /// </summary>
    public abstract class AttributionItem : IAttributionItem
    {
        /// <summary>
        /// Retrieves the <see cref="Assembly"/> to load resources from.
        /// </summary>
        protected virtual Assembly ResourceAssembly
        {
            // Defaults to the concrete subclass's assembly, so resources must be embedded beside
            // the derived type.
            get { return this.GetType().Assembly; }
        }

        /// <summary>
        /// Gets the name of the resource for the license.
        /// </summary>
        protected abstract string ResourceName { get; }

        /// <summary>
        /// Loads the license text.
        /// </summary>
        /// <returns>The license's text.</returns>
        public string GetLicenseText()
        {
            var name = this.ResourceName;
            // A null or empty name returns an empty string without touching resources.
            if (!string.IsNullOrEmpty(name))
            {
                // The resource must be gzip-compressed UTF-8. An unknown name gives a null stream,
                // which GZipStream rejects with an exception.
                using (var resourceStream = this.ResourceAssembly.GetManifestResourceStream(name))
                using (var gzipStream = new GZipStream(resourceStream, CompressionMode.Decompress, true))
                using (var reader = new StreamReader(gzipStream, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }

            return String.Empty;
        }
    }
}
