/*
 * Adds a rating submenu to the book list's context menu. The constructor builds five icon-row
 * templates, creates six SetRatingCommand parts (five levels plus "no rating"), composes them into
 * the MEF container, and wraps each one with a hand-built CommandMetadata that sets its label and
 * its place in the menu. The Commands property hands this fixed list to whatever renders the menu.
 * Executing the parent entry itself does nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Runtime.Remoting;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Fb2Library;
using Fb2Library.Localization;
using Fb2Library.Commands;

/// <summary>
/// With the shared creation policy the container builds a single instance, so the six child
/// commands are created and composed once per container.
/// </summary>
[PartCreationPolicy(CreationPolicy.Shared)]
[ExportCommand("BookListControl.ContextMenu", LabelTitle = "BookListControl_RatingMenuCommand", AfterCommand = "RemoveBookFromCollectionCommand", BeginGroup = true, ResourceType = typeof(Fb2Library.Properties.Strings))]
sealed class RatingMenuCommand : LibraryCommand, ICommandProvider
{
    /// <summary>
    /// Filled once in the constructor and never changed afterwards.
    /// </summary>
    readonly IEnumerable<Lazy<ICommand, ICommandMetadataView>> _commands;

    /// <summary>
    /// Supplies menu metadata in the shape ICommandMetadataView expects, where every property is a
    /// one-element array.
    /// </summary>
    class CommandMetadata : ICommandMetadataView
    {
        /// <summary>
        /// Holds one null element and is returned as the same shared instance by every property
        /// that has no value, so callers must not write into it.
        /// </summary>
        static readonly string[] _nullValues = new string[1];

        /// <summary>
        /// For the five level entries this keeps its initial value, because only the string
        /// constructor overwrites Value.
        /// </summary>
        readonly LocalizableString _labelTitle = new LocalizableString("ObjectDescription_Rating");
        readonly string _name;
        readonly object _label;
        readonly bool _beginGroup;
        readonly string _afterCommand;
        readonly string _beforeCommand;
        private Type _resourceType;

        /// <summary>
        /// Used for text labels. _label stays null here, so LabelTemplate yields a single null.
        /// </summary>
        public CommandMetadata(LibraryCommand command, string label, bool beginGroup, [Localizable(false)]string afterCommand, [Localizable(false)]string beforeCommand)
        {
            _name = command.Name;
            _labelTitle.Value = label;
            _beginGroup = beginGroup;
            _afterCommand = afterCommand;
            _beforeCommand = beforeCommand;
        }

        /// <summary>
        /// Used for template labels. LabelTitle then comes from the default _labelTitle.
        /// </summary>
        [Localizable(false)]
        public CommandMetadata(LibraryCommand command, object template, bool beginGroup, string afterCommand, string beforeCommand)
        {
            _name = command.Name;
            _label = template;
            _beginGroup = beginGroup;
            _afterCommand = afterCommand;
            _beforeCommand = beforeCommand;
        }

        public string[] Name
        {
            get { return new[] { _name }; }
        }

        public Type ResourceType
        {
            get { return _resourceType; }
            // Passes the type on to _labelTitle, which switches LabelTitle to a resource lookup.
            // It has to be set after construction, as is done for the no-rating entry.
            set
            {
                if (_resourceType != value)
                {
                    _resourceType = value;
                    _labelTitle.ResourceType = value;
                }
            }
        }

        public string[] LabelTitle
        {
            // Example: the no-rating entry holds "ObjectDescription_RatingNoRate" as its Value and
            // has a resource type, so GetLocalizableValue() is returned instead of the raw Value.
            get { return new[] { (_labelTitle.ResourceType != null) ? _labelTitle.GetLocalizableValue() : _labelTitle.Value }; }
        }

        public string[] LabelDescription
        {
            get { return _nullValues; }
        }

        public object[] LabelTemplate
        {
            get { return new[] { _label }; }
        }

        public string[] SmallImageSource
        {
            get { return _nullValues; }
        }

        public string[] LargeImageSource
        {
            get { return _nullValues; }
        }

        public bool[] BeginGroup
        {
            get { return new[] { _beginGroup }; }
        }

        public string[] AfterCommand
        {
            get { return new[] { _afterCommand }; }
        }

        public string[] BeforeCommand
        {
            get { return new[] { _beforeCommand }; }
        }

        public string[] CommandParameter
        {
            get { return _nullValues; }
        }

        public string[] KeyTipKey
        {
            get { return _nullValues; }
        }

        public bool[] IsCheckable
        {
            get { return new bool[] { false }; }
        }
    }

    [ImportingConstructor]
    public RatingMenuCommand([Import(typeof(CompositionContainer))] CompositionContainer container)
        : base("RatingMenuCommand", typeof(BookListControl))
    {
        // Every image in every template loads from this one pack URI, which points into the
        // graphics assembly.
        var baseUri = new Uri(@"pack://application:,,,");
        var uriSource = new Uri(@"/Fb2Library.Graphics;component/Icons.xaml", UriKind.Relative);

        var rating_templates = new object[5];
        // Template r shows r+1 images side by side, so index 0 has one image and index 4 has five.
        for (int r = 0; r < 5; r++)
        {
            var rating_template = new DataTemplate();
            var stack_panel = new FrameworkElementFactory(typeof(System.Windows.Controls.StackPanel));
            stack_panel.SetValue(System.Windows.Controls.StackPanel.OrientationProperty, System.Windows.Controls.Orientation.Horizontal);
            for (int r0 = 0; r0 <= r; r0++)
            {
                var c = new BitmapImage(new Uri(baseUri, uriSource));
                // Freezing makes the bitmap immutable, so WPF can share it across threads and skip
                // change tracking.
                c.Freeze();
                var image = new FrameworkElementFactory(typeof(System.Windows.Controls.Image));
                image.SetValue(System.Windows.Controls.Image.SourceProperty, c);
                stack_panel.AppendChild(image);
            }
            rating_template.VisualTree = stack_panel;
            // Sealing makes the template read-only before the menu items share it.
            rating_template.Seal();

            rating_templates[r] = rating_template;
        }

        // The names Rating0 to Rating4 map to levels One to Five, and Rating5 clears the rating.
        var command0 = new SetRatingCommand("Rating0", RatingLevel.One);
        var command1 = new SetRatingCommand("Rating1", RatingLevel.Two);
        var command2 = new SetRatingCommand("Rating2", RatingLevel.Three);
        var command3 = new SetRatingCommand("Rating3", RatingLevel.Four);
        var command4 = new SetRatingCommand("Rating4", RatingLevel.Five);
        var command5 = new SetRatingCommand("Rating5", RatingLevel.None);

        var batch = new CompositionBatch();
        batch.AddPart(command0);
        batch.AddPart(command1);
        batch.AddPart(command2);
        batch.AddPart(command3);
        batch.AddPart(command4);
        batch.AddPart(command5);
        // Composing the batch adds the six commands to the container and satisfies their imports
        // before they are exposed.
        container.Compose(batch);

        var commands = new List<Lazy<ICommand, ICommandMetadataView>>();
        // AfterCommand and BeforeCommand chain the entries by name. Rating0 has only a successor,
        // each middle entry names both neighbours, and Rating5 follows Rating4.
        commands.Add(new Lazy<ICommand, ICommandMetadataView>(() => command0, new CommandMetadata(command0, rating_templates[0], false, null, "Rating1")));
        commands.Add(new Lazy<ICommand, ICommandMetadataView>(() => command1, new CommandMetadata(command1, rating_templates[1], false, "Rating0", "Rating2")));
        commands.Add(new Lazy<ICommand, ICommandMetadataView>(() => command2, new CommandMetadata(command2, rating_templates[2], false, "Rating1", "Rating3")));
        commands.Add(new Lazy<ICommand, ICommandMetadataView>(() => command3, new CommandMetadata(command3, rating_templates[3], false, "Rating2", "Rating4")));
        commands.Add(new Lazy<ICommand, ICommandMetadataView>(() => command4, new CommandMetadata(command4, rating_templates[4], false, "Rating3", "Rating5")));
        // BeginGroup true puts a separator before the no-rating entry. Its label is a resource
        // name rather than a template.
        var noRateMetadata = new CommandMetadata(command5, "ObjectDescription_RatingNoRate", true, "Rating4", null);
        noRateMetadata.ResourceType = typeof(Fb2Library.Properties.Strings);
        commands.Add(new Lazy<ICommand, ICommandMetadataView>(() => command5, noRateMetadata));
        
        _commands = commands;
    }

    #region ICommandProvider Members

    public IEnumerable<Lazy<ICommand, ICommandMetadataView>> Commands
    {
        get { return _commands; }
    }

    #endregion

    /// <summary>
    /// Choosing the parent entry has no effect; the child commands in Commands carry out the rating
    /// changes.
    /// </summary>
    protected override void OnExecute(object parameter)
    {
    }
}
