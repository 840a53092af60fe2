/*
 * Defines the application's general settings section for the .NET configuration system. A static
 * constructor builds one ConfigurationProperty per setting, each with its type and default, and
 * gathers them into a single shared collection that the Properties override hands to the
 * framework. Every public property reads and writes its value through the base indexer, using the
 * matching static property object as the key, so a setting absent from the file comes back as that
 * object's default. Attributes in the section that match no registered property are accepted
 * rather than rejected.
 */
using System.Windows.Media;
using Fb2Library.Converters;
using Odyssey.Controls.Classes;

namespace Fb2Library.Config
{
    /// <summary>
    ///     Секция с общими параметрами приложения
    /// </summary>
    public sealed class GeneralConfigSection : System.Configuration.ConfigurationSection, IGeneralConfigSection
    {
        public const string SectionName = "General";

        public const string TextFormattingModePropertyName = "TextFormattingMode";

        public const string TextRenderingModePropertyName = "TextRenderingMode";

        public const string AutoUpdateBookCounterPropertyName = "AutoUpdateBookCounter";

        public const string HideUnavailableItemsPropertyName = "HideUnavailableItems";

        /// <summary>
        /// Each static property object below is created once in the static constructor and then
        /// serves two roles: it is the schema entry in the collection, and it is the key that the
        /// instance properties pass to the indexer. A field and its collection entry must therefore
        /// stay the same object.
        /// </summary>
        private static readonly System.Configuration.ConfigurationProperty colorSchemeProperty;

        private static readonly System.Configuration.ConfigurationProperty enableAccessibilityProperty;

        private static readonly System.Configuration.ConfigurationProperty textFormattingModeProperty;

        private static readonly System.Configuration.ConfigurationProperty textRenderingModeProperty;

        private static readonly System.Configuration.ConfigurationProperty coverpageAnchorProperty;

        private static readonly System.Configuration.ConfigurationProperty preventScreensaverProperty;

        private static readonly System.Configuration.ConfigurationProperty dblClickActionProperty;

        private static readonly System.Configuration.ConfigurationProperty hideEmptyAuthorsProperty;

        private static readonly System.Configuration.ConfigurationProperty hideEmptyGenresProperty;

        private static readonly System.Configuration.ConfigurationProperty hideEmptySequencesProperty;

        private static readonly System.Configuration.ConfigurationProperty hideUnavailableItemsProperty;

        private static readonly System.Configuration.ConfigurationProperty displayNewTagProperty;

        private static readonly System.Configuration.ConfigurationProperty newBookMaxAgeProperty;

        private static readonly System.Configuration.ConfigurationProperty maxDegreeOfParallelismProperty;

        private static readonly System.Configuration.ConfigurationProperty languageProperty;

        private static readonly System.Configuration.ConfigurationProperty disableCoverEffectsProperty;

        private static readonly System.Configuration.ConfigurationProperty expandCollapsedGroupsProperty;
        private static readonly System.Configuration.ConfigurationProperty fileSizeScaleUnitProperty;
        /// <summary>
        /// This collection is shared by every instance of the section, so the schema is built once
        /// per type rather than once per loaded section.
        /// </summary>
        private static readonly System.Configuration.ConfigurationPropertyCollection properties;

        /// <summary>
        /// This runs once, before the type is first used, so all fields are non-null by the time
        /// any getter or setter runs. Every property here uses ConfigurationPropertyOptions.None,
        /// so none is required and each falls back to the default given here when the file omits
        /// it.
        /// </summary>
        static GeneralConfigSection()
        {
            // The default is the SkinId value whose underlying number is 1, written as a cast
            // rather than as a named member.
            colorSchemeProperty = new System.Configuration.ConfigurationProperty(StringTable.ejy (2004208960), typeof(SkinId), (SkinId)1,
                System.Configuration.ConfigurationPropertyOptions.None);

            enableAccessibilityProperty = new System.Configuration.ConfigurationProperty(StringTable.ejy (2004208990), typeof(bool), false,
                System.Configuration.ConfigurationPropertyOptions.None);

            // Display is the default, and the wrapper class allows choosing the rendering mode
            // only under Display, so a fresh configuration starts with that choice available.
            textFormattingModeProperty = new System.Configuration.ConfigurationProperty(StringTable.ejy (2004209076),
                typeof(TextFormattingMode), TextFormattingMode.Display,
                System.Configuration.ConfigurationPropertyOptions.None);

            textRenderingModeProperty = new System.Configuration.ConfigurationProperty(StringTable.ejy (2004209037), typeof(TextRenderingMode),
                TextRenderingMode.Auto, System.Configuration.ConfigurationPropertyOptions.None);

            coverpageAnchorProperty = new System.Configuration.ConfigurationProperty(StringTable.ejy (2004209125), typeof(ImageHorizonalAnchor),
                ImageHorizonalAnchor.PageRight, System.Configuration.ConfigurationPropertyOptions.None);

            preventScreensaverProperty = new System.Configuration.ConfigurationProperty(StringTable.ejy (2004209151), typeof(bool), false,
                System.Configuration.ConfigurationPropertyOptions.None);

            // Both the attribute name and the default value of this setting come from the string
            // table. It is stored as a plain string with no validator attached, so any text in the
            // file is accepted as is.
            dblClickActionProperty = new System.Configuration.ConfigurationProperty(StringTable.ejy (2004209108), typeof(string), StringTable.ejy (2004195428),
                System.Configuration.ConfigurationPropertyOptions.None);

            hideEmptyAuthorsProperty = new System.Configuration.ConfigurationProperty(StringTable.ejy (2004208673), typeof(bool), false,
                System.Configuration.ConfigurationPropertyOptions.None);

            hideEmptyGenresProperty = new System.Configuration.ConfigurationProperty(StringTable.ejy (2004208696), typeof(bool), false,
                System.Configuration.ConfigurationPropertyOptions.None);

            hideEmptySequencesProperty = new System.Configuration.ConfigurationProperty(StringTable.ejy (2004208658), typeof(bool), false,
                System.Configuration.ConfigurationPropertyOptions.None);

            hideUnavailableItemsProperty = new System.Configuration.ConfigurationProperty(StringTable.ejy (2004198652), typeof(bool), false,
                System.Configuration.ConfigurationPropertyOptions.None);

            displayNewTagProperty = new System.Configuration.ConfigurationProperty(StringTable.ejy (2004208747), typeof(bool), true,
                System.Configuration.ConfigurationPropertyOptions.None);

            // The default is 2. No validator bounds this integer, so zero or negative values from
            // the file are stored exactly as written.
            newBookMaxAgeProperty = new System.Configuration.ConfigurationProperty(StringTable.ejy (2004208711), typeof(int), 2,
                System.Configuration.ConfigurationPropertyOptions.None);

            // The default is 0. No validator is attached, so the section stores any integer, and
            // what a given value means is left to the code that reads it.
            maxDegreeOfParallelismProperty = new System.Configuration.ConfigurationProperty(StringTable.ejy (2004208723), typeof(int), 0,
                System.Configuration.ConfigurationPropertyOptions.None);

            // SystemDefault is used when the file names no language, so the interface culture is
            // then decided by whatever SystemDefault maps to at the caller.
            languageProperty = new System.Configuration.ConfigurationProperty(StringTable.ejy (2004208820),
                typeof(Fb2LibraryCulture), Fb2LibraryCulture.SystemDefault,
                System.Configuration.ConfigurationPropertyOptions.None);

            disableCoverEffectsProperty = new System.Configuration.ConfigurationProperty(StringTable.ejy (2004208775), typeof(bool), false,
                System.Configuration.ConfigurationPropertyOptions.None);

            expandCollapsedGroupsProperty = new System.Configuration.ConfigurationProperty(StringTable.ejy (2004199334), typeof(bool), false,
                System.Configuration.ConfigurationPropertyOptions.None);

            fileSizeScaleUnitProperty = new System.Configuration.ConfigurationProperty(StringTable.ejy (2004208797),
                typeof(FileSizeScaleType), FileSizeScaleType.Auto,
                System.Configuration.ConfigurationPropertyOptions.None);
            // The collection is filled in a local variable and assigned to the static field only
            // after all the adds, so the field never refers to a partly filled collection.
            var configurationPropertyCollection = new System.Configuration.ConfigurationPropertyCollection();

            // A new setting needs both its static property object and an Add here, because the
            // framework knows only the properties in the collection returned by Properties.
            configurationPropertyCollection.Add(colorSchemeProperty);
            configurationPropertyCollection.Add(enableAccessibilityProperty);
            configurationPropertyCollection.Add(textFormattingModeProperty);
            configurationPropertyCollection.Add(textRenderingModeProperty);
            configurationPropertyCollection.Add(coverpageAnchorProperty);
            configurationPropertyCollection.Add(preventScreensaverProperty);
            configurationPropertyCollection.Add(dblClickActionProperty);
            configurationPropertyCollection.Add(hideEmptyAuthorsProperty);
            configurationPropertyCollection.Add(hideEmptyGenresProperty);
            configurationPropertyCollection.Add(hideEmptySequencesProperty);
            configurationPropertyCollection.Add(hideUnavailableItemsProperty);
            configurationPropertyCollection.Add(displayNewTagProperty);
            configurationPropertyCollection.Add(newBookMaxAgeProperty);
            configurationPropertyCollection.Add(maxDegreeOfParallelismProperty);
            configurationPropertyCollection.Add(languageProperty);
            configurationPropertyCollection.Add(disableCoverEffectsProperty);
            configurationPropertyCollection.Add(expandCollapsedGroupsProperty);
            configurationPropertyCollection.Add(fileSizeScaleUnitProperty);
            properties = configurationPropertyCollection;
        }

        /// <summary>
        /// The base implementation returns false, which makes the framework raise a configuration
        /// error for an unknown attribute. Returning true lets such attributes be skipped, so the
        /// section still loads when the file carries attributes this schema does not define.
        /// </summary>
        protected override bool OnDeserializeUnrecognizedAttribute(string name, string value)
        {
            // Метод вызывается при десериализации неопознанного атрибута
            // Вернуть true, чтобы сообщить, что атрибут был обработан,
            // или false, если это не так. 
            // В данном случае будут возвращены true для всех атрибутов
            return true;
        }

        /// <summary>
        /// This returns the shared static collection, so the framework uses the schema built in the
        /// static constructor instead of deriving one by reflecting over the property attributes.
        /// </summary>
        protected override System.Configuration.ConfigurationPropertyCollection Properties => properties;

        /// <summary>
        ///     Цветовая схема приложения
        /// </summary>
        [System.Configuration.ConfigurationProperty("ColorScheme", DefaultValue = (SkinId)1)]
        public SkinId ColorScheme
        {
            // The cast relies on the property having been declared with typeof(SkinId). The
            // indexer returns the stored value, or (SkinId)1 when the file has none.
            get { return (SkinId)this[colorSchemeProperty]; }
            // Writing through the indexer marks the section as modified, so that saving the owning
            // Configuration writes the value. The base class refuses the write when the section is
            // read-only.
            set { this[colorSchemeProperty] = value; }
        }

        /// <summary>
        ///     Записывать информацию об элементах интерфейса для служб спец. возможностей?
        /// </summary>
        [System.Configuration.ConfigurationProperty("EnableAccessibility", DefaultValue = false)]
        public bool EnableAccessibility
        {
            get { return (bool)this[enableAccessibilityProperty]; }
            set { this[enableAccessibilityProperty] = value; }
        }

        /// <summary>
        ///     Режим форматирования текста
        /// </summary>
        [System.Configuration.ConfigurationProperty("TextFormattingMode", DefaultValue = TextFormattingMode.Display)]
        public TextFormattingMode TextFormattingMode
        {
            // The wrapper's OnPropertyChanged watches this setting and raises a second
            // notification when it changes, so the bound UI refreshes whether the rendering-mode
            // choice is available.
            get { return (TextFormattingMode)this[textFormattingModeProperty]; }
            set { this[textFormattingModeProperty] = value; }
        }

        /// <summary>
        ///     Режим визуализации текста
        /// </summary>
        [System.Configuration.ConfigurationProperty("TextRenderingMode", DefaultValue = TextRenderingMode.Auto)]
        public TextRenderingMode TextRenderingMode
        {
            // The wrapper allows choosing this value only while TextFormattingMode is Display. The
            // stored value is kept unchanged in either mode.
            get { return (TextRenderingMode)this[textRenderingModeProperty]; }
            set { this[textRenderingModeProperty] = value; }
        }

        /// <summary>
        ///     Расположение обложки в тексте книги
        /// </summary>
        [System.Configuration.ConfigurationProperty("CoverpageAnchor", DefaultValue = ImageHorizonalAnchor.PageRight)]
        public ImageHorizonalAnchor CoverpageAnchor
        {
            get { return (ImageHorizonalAnchor)this[coverpageAnchorProperty]; }
            set { this[coverpageAnchorProperty] = value; }
        }

        /// <summary>
        ///     Отключить скринсейвер?
        /// </summary>
        [System.Configuration.ConfigurationProperty("PreventScreensaver", DefaultValue = false)]
        public bool PreventScreensaver
        {
            get { return (bool)this[preventScreensaverProperty]; }
            set { this[preventScreensaverProperty] = value; }
        }

        /// <summary>
        ///     Действие при щелчке по элементу библиотеки дважды мышью
        /// </summary>
        [System.Configuration.ConfigurationProperty("DblClickAction", DefaultValue = "656f6ba5-d6bb-4fbb-9eb7-8ec792fde7ca")]
        public string DblClickAction
        {
            // This returns the raw stored string. The section does not check it against any list
            // of actions, so callers must handle values they do not recognize.
            get { return (string)this[dblClickActionProperty]; }
            set { this[dblClickActionProperty] = value; }
        }

        /// <summary>
        ///     Скрывать авторов без книг?
        /// </summary>
        [System.Configuration.ConfigurationProperty("HideEmptyAuthors", DefaultValue = false)]
        public bool HideEmptyAuthors
        {
            get { return (bool)this[hideEmptyAuthorsProperty]; }
            set { this[hideEmptyAuthorsProperty] = value; }
        }

        /// <summary>
        ///     Скрывать жанры без книг?
        /// </summary>
        [System.Configuration.ConfigurationProperty("HideEmptyGenres", DefaultValue = false)]
        public bool HideEmptyGenres
        {
            get { return (bool)this[hideEmptyGenresProperty]; }
            set { this[hideEmptyGenresProperty] = value; }
        }

        /// <summary>
        ///     Скрывать серии без книг?
        /// </summary>
        [System.Configuration.ConfigurationProperty("HideEmptySequences", DefaultValue = false)]
        public bool HideEmptySequences
        {
            get { return (bool)this[hideEmptySequencesProperty]; }
            set { this[hideEmptySequencesProperty] = value; }
        }

        /// <summary>
        ///     Скрывать недоступные элементы библиотеки?
        /// </summary>
        [System.Configuration.ConfigurationProperty("HideUnavailableItems", DefaultValue = false)]
        public bool HideUnavailableItems
        {
            get { return (bool)this[hideUnavailableItemsProperty]; }
            set { this[hideUnavailableItemsProperty] = value; }
        }

        /// <summary>
        ///     Отображать метку [New].
        /// </summary>
        [System.Configuration.ConfigurationProperty("DisplayNewTag", DefaultValue = true)]
        public bool DisplayNewTag
        {
            get { return (bool)this[displayNewTagProperty]; }
            set { this[displayNewTagProperty] = value; }
        }

        /// <summary>
        ///     Максимальный возраст книги в днях, при котором она помечается словом "[New]"
        /// </summary>
        [System.Configuration.ConfigurationProperty("NewBookMaxAge", DefaultValue = 2)]
        public int NewBookMaxAge
        {
            // Example: with the default of 2, this getter returns 2 when the file lacks the
            // attribute. Any other integer in the file is returned unchanged, since nothing
            // validates it.
            get { return (int)this[newBookMaxAgeProperty]; }
            set { this[newBookMaxAgeProperty] = value; }
        }

        /// <summary>
        ///     Предел степени параллелизма.
        /// </summary>
        [System.Configuration.ConfigurationProperty("MaxDegreeOfParallelism", DefaultValue = 0)]
        public int MaxDegreeOfParallelism
        {
            // This returns 0 when the attribute is absent. The section applies no range check, so
            // a caller passing this to a parallel API must handle the values that API rejects.
            get { return (int)this[maxDegreeOfParallelismProperty]; }
            set { this[maxDegreeOfParallelismProperty] = value; }
        }

        /// <summary>
        ///     Язык интерфейса
        /// </summary>
        [System.Configuration.ConfigurationProperty("Language", DefaultValue = Fb2LibraryCulture.SystemDefault)]
        public Fb2LibraryCulture Language
        {
            // The cast relies on the property's declared type, Fb2LibraryCulture. When the
            // attribute is missing, the default SystemDefault is returned.
            get { return (Fb2LibraryCulture)this[languageProperty]; }
            set { this[languageProperty] = value; }
        }

        /// <summary>
        ///     Нужно ли отключить эффекты затенения для изображения обложки?
        /// </summary>
        [System.Configuration.ConfigurationProperty("DisableCoverEffects", DefaultValue = false)]
        public bool DisableCoverEffects
        {
            get { return (bool)this[disableCoverEffectsProperty]; }
            set { this[disableCoverEffectsProperty] = value; }
        }

        /// <summary>
        ///     Разворачивать свернутые группы?
        /// </summary>
        [System.Configuration.ConfigurationProperty("ExpandCollapsedGroups", DefaultValue = false)]
        public bool ExpandCollapsedGroups
        {
            get { return (bool)this[expandCollapsedGroupsProperty]; }
            set { this[expandCollapsedGroupsProperty] = value; }
        }

        /// <summary>
        ///     Способ отображения размеров файлов.
        /// </summary>
        [System.Configuration.ConfigurationProperty("FileSizeScaleUnit", DefaultValue = FileSizeScaleType.Auto)]
        public FileSizeScaleType FileSizeScaleUnit
        {
            // When the attribute is missing, this returns FileSizeScaleType.Auto, the default set
            // in the static constructor.
            get { return (FileSizeScaleType)this[fileSizeScaleUnitProperty]; }
            set { this[fileSizeScaleUnitProperty] = value; }
        }
    }
}
