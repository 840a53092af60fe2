namespace Fb2Library
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Windows.Input;

    /// <summary>
    /// Export as command.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property,
        AllowMultiple = true)]
    [MetadataAttribute]
    public class ExportCommandAttribute : ExportAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExportCommandAttribute"/> class.
        /// </summary>
        [Localizable(false)]
        public ExportCommandAttribute(string contractName)
            : base(contractName, typeof (ICommand))
        {
        }

        /// <summary>
        /// Gets or sets the the name of the command.
        /// </summary>
        [Localizable(false)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the the display text in <see cref="CommandMetadataAttribute"/>.
        /// </summary>
        public string LabelTitle { get; set; }

        /// <summary>
        /// Gets or sets the the description in <see cref="CommandMetadataAttribute"/>.
        /// </summary>
        public string LabelDescription { get; set; }

        /// <summary>
        /// Gets or sets the the <see cref="ResourceType"/> of type in <see cref="CommandMetadataAttribute"/>.
        /// </summary>
        public Type ResourceType { get; set; }

        /// <summary>
        /// Gets or sets the the data template for user interface command elements.
        /// </summary>
        public object LabelTemplate { get; set; }

        /// <summary>
        /// Gets or sets the the source URI for the small image.
        /// </summary>
        [Localizable(false)]
        public string SmallImageSource { get; set; }

        /// <summary>
        /// Gets or sets the the source URI for the large image.
        /// </summary>
        [Localizable(false)]
        public string LargeImageSource { get; set; }
        
        /// <summary>
        /// Gets or sets the the value indicating whether the command begins a group.
        /// </summary>
        public bool BeginGroup { get; set; }

        /// <summary>
        /// Gets or sets the the command after which this command should be placed.
        /// </summary>
        [Localizable(false)]
        public string AfterCommand { get; set; }

        /// <summary>
        ///  Gets or sets the the command before which this command should be placed.
        /// </summary>
        [Localizable(false)]
        public string BeforeCommand { get; set; }

        /// <summary>
        /// Gets or sets the the default command parameter.
        /// </summary>
        [Localizable(false)]
        public string CommandParameter { get; set; }

        /// <summary>
        /// Gets or sets the the keytip key data.
        /// </summary>
        [Localizable(false)]
        public string KeyTipKey { get; set; }

        /// <summary>
        /// Gets or sets the the value indicating whether the command is checkable.
        /// </summary>
        public bool IsCheckable { get; set; }
    }
}
