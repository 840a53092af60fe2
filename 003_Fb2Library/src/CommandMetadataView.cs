namespace Fb2Library
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Input;
    using Fb2Library.Localization;

    /// <summary>
    /// Lazy metadata for <see cref="ICommand"/> export.
    /// </summary>
    [Localizable(false)]
    public class CommandMetadataView : ICommandMetadataView
    {
        /// <summary>
        /// ExportCommandAttribute allows multiple uses, so MEF hands every metadata value over as
        /// an array holding one entry per attribute on the export. These fields keep those arrays.
        /// </summary>
        private readonly string[] name;
        private readonly LocalizableString labelTitle = new LocalizableString("LabelTitle");
        private readonly LocalizableString labelDescription = new LocalizableString("LabelDescription");
        private readonly object[] labelTemplate;
        private readonly string[] smallImageSource;
        private readonly string[] largeImageSource;
        private readonly bool[] beginGroup;
        private readonly string[] afterCommand;
        private readonly string[] beforeCommand;
        private readonly string[] commandParameter;
        private readonly bool[] isCheckable;
        private readonly string[] keyTipKey;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandMetadataView"/> class.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        public CommandMetadataView(IDictionary<string, object> metadata)
        {
            if (metadata == null)
            {
                throw new System.ArgumentNullException("metadata");
            }

            // Every key below must be present, or the dictionary indexer throws
            // KeyNotFoundException. A value that is not an array of the expected type fails its
            // cast.
            this.name = (string[])metadata["Name"];

            var resourceTitles      = (string[])metadata["LabelTitle"];
            var resourceDescripions = (string[])metadata["LabelDescription"];
            var resourceTypes       = (System.Type[])metadata["ResourceType"];

            // Only the first title, description and resource type are used, so labels from further
            // attributes on the same export are dropped. An empty array leaves the value null.
            this.labelTitle.Value          = resourceTitles.FirstOrDefault();
            this.labelTitle.ResourceType   = resourceTypes.FirstOrDefault();
            this.labelDescription.Value    = resourceDescripions.FirstOrDefault();
            this.labelDescription.ResourceType = resourceTypes.FirstOrDefault();
            // These arrays are returned directly, so every caller shares and can alter the same
            // instances.
            this.labelTemplate      = (object[])metadata["LabelTemplate"];
            this.smallImageSource   = (string[])metadata["SmallImageSource"];
            this.largeImageSource   = (string[])metadata["LargeImageSource"];

            this.beginGroup     = (bool[])metadata["BeginGroup"];
            this.afterCommand   = (string[])metadata["AfterCommand"];
            this.beforeCommand  = (string[])metadata["BeforeCommand"];

            this.commandParameter = (string[])metadata["CommandParameter"];
            this.keyTipKey        = (string[])metadata["KeyTipKey"];
            this.isCheckable      = (bool[])metadata["IsCheckable"];
        }

        /// <summary>
        /// Gets the name of the command.
        /// </summary>
        public string[] Name
        {
            get { return this.name; }
        }

        /// <summary>
        /// Gets the the display text.
        /// </summary>
        public string[] LabelTitle
        {
            get
            {
                // Without a resource type the stored text is returned as is; otherwise
                // GetLocalizableValue supplies it. A fresh one-element array is built on every
                // read, whatever the number of attributes.
                return this.labelTitle.ResourceType == null
                           ? new string[] {this.labelTitle.Value}
                           : new string[] {this.labelTitle.GetLocalizableValue()};
            }
        }

        /// <summary>
        /// Gets the display text.
        /// </summary>
        public string[] LabelDescription
        {
            get
            {
                // Same rule as LabelTitle: raw text without a resource type, else the localized
                // value.
                return this.labelDescription.ResourceType == null
                           ? new string[] {this.labelDescription.Value}
                           : new string[] {this.labelDescription.GetLocalizableValue()};
            }
        }

        /// <summary>
        /// Gets the the data template for user interface command elements.
        /// </summary>
        public object[] LabelTemplate
        {
            get { return this.labelTemplate; }
        }

        /// <summary>
        /// Gets the the source URI for the small image.
        /// </summary>
        public string[] SmallImageSource
        {
            get { return this.smallImageSource; }
        }

        /// <summary>
        /// Gets the the source URI for the large image.
        /// </summary>
        public string[] LargeImageSource
        {
            get { return this.largeImageSource; }
        }

        /// <summary>
        /// Gets a value indicating whether the command begins a group.
        /// </summary>
        public bool[] BeginGroup
        {
            get { return this.beginGroup; }
        }

        /// <summary>
        /// Gets the command after which this command should be placed.
        /// </summary>
        public string[] AfterCommand
        {
            get { return this.afterCommand; }
        }

        /// <summary>
        /// Gets the command before which this command should be placed.
        /// </summary>
        public string[] BeforeCommand
        {
            get { return this.beforeCommand; }
        }

        /// <summary>
        /// Gets the default command parameter.
        /// </summary>
        public string[] CommandParameter
        {
            get { return this.commandParameter; }
        }

        /// <summary>
        /// Gets the keytip key data.
        /// </summary>
        public string[] KeyTipKey
        {
            get { return this.keyTipKey; }
        }

        /// <summary>
        /// Gets a value indicating whether the command is checkable.
        /// </summary>
        public bool[] IsCheckable
        {
            get { return this.isCheckable; }
        }
    }
}
