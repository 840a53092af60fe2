/*
 * Builds an options page for the FB2 reader, which lets the user edit general settings and a fixed
 * set of eleven book styles. The constructor fills the localized alignment and indent tables and
 * loads the markup. Composition then sets the config manager and event aggregator through
 * write-only import setters and calls OnImportsSatisfied. That method wraps the general section
 * and each default style, passes each style wrapper a page element through SetDefaultValues, and
 * selects the first style. AcceptChanges commits the wrappers and publishes a reader-options event
 * when a style was committed.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Fb2Library.Config;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Properties;

#endregion

namespace Fb2Library.Options
{
    [ExportOptionPage("/Options/Fb2ReaderOptionsPage.xaml", 
		"Fb2ReaderOptionsPage_CategoryName", 
		Position = 2, 
		ResourceType = typeof (Strings))]
    public partial class Fb2ReaderOptionsPage : Page, IOptionsPage, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Write-only import: the value is only kept in the manager field, which OnImportsSatisfied
        /// reads, so the page cannot load any sections before composition sets it.
        /// </summary>
        [Import(typeof(IConfigManager))]
        protected IConfigManager Manager { set { manager = value; } }

        /// <summary>
        /// Kept for publishing ConfigurationChangedEvent, both from the ArrangeText handler and
        /// from AcceptChanges.
        /// </summary>
        [Import(typeof(IEventAggregator))]
        protected IEventAggregator EventAggregator { set { eventAggregator = value; } }

        /// <summary>
        /// A dependency property, so bindings pick up the wrapper assigned in OnImportsSatisfied;
        /// until then it holds the null default.
        /// </summary>
        public static readonly DependencyProperty GeneralConfigProperty =
            DependencyProperty.Register("GeneralConfig", typeof(GeneralConfigSectionWrapper),
                                                typeof(Fb2ReaderOptionsPage), new UIPropertyMetadata(null));

        /// <summary>
        /// Typed as the base wrapper, while OnImportsSatisfied assigns the first
        /// StyleElementWrapper from styleElements.
        /// </summary>
        public static readonly DependencyProperty SelectedStyleProperty =
            DependencyProperty.Register("SelectedStyle", typeof(ConfigSectionWrapper),
                                                typeof(Fb2ReaderOptionsPage), new UIPropertyMetadata(null));

        public GeneralConfigSectionWrapper GeneralConfig 
        { 
            get { return (GeneralConfigSectionWrapper)GetValue(GeneralConfigProperty); }
            set { SetValue(GeneralConfigProperty, value); } 
        }

        public ConfigSectionWrapper SelectedStyle 
        { 
            get { return (ConfigSectionWrapper)GetValue(SelectedStyleProperty); }
            set { SetValue(SelectedStyleProperty, value); } 
        }

        /// <summary>
        /// Puts a single null entry first, as FontSizes does, followed by the system fonts sorted
        /// by Source; Union also drops duplicates, and the sequence is rebuilt on every read.
        /// </summary>
        public IEnumerable<FontFamily> FontFamilies
        {
            get
            {
                return new FontFamily[] {null}.Union(from source in Fonts.SystemFontFamilies
                                                     orderby source.Source
                                                     select source);
            }
        }

        /// <summary>
        /// Returns the shared static array, so every page instance offers the same sizes in the
        /// same order.
        /// </summary>
        public IEnumerable<double?> FontSizes
        {
            get { return fontSizes; }
        }

        /// <summary>
        /// Stays empty until OnImportsSatisfied fills it; the same list instance is returned every
        /// time.
        /// </summary>
        public IEnumerable<ConfigSectionWrapper> StyleElements
        {
            get { return styleElements; }
        }

        /// <summary>
        /// Sorted by the enum key, so the display order follows the TextAlignment numeric values
        /// and not the order the dictionary was filled in.
        /// </summary>
        public IEnumerable<KeyValuePair<TextAlignment, string>> TextAlignments
        {
            get
            {
                return from kvp in sortTextAlignments
                       orderby kvp.Key
                       select kvp;
            }
        }
        public IEnumerable<KeyValuePair<LineIndentMode, string>> LineIndents
        {
            get
            {
                return from kvp in sortLineIndents
                       orderby kvp.Key
                       select kvp;
            }
        }

        /// <summary>
        /// Ascending by numeric value, so the list runs from 0.00 up to 3.00.
        /// </summary>
        public IEnumerable<KeyValuePair<double, string>> LineHeights
        {
            get
            {
                return from kvp in sortLineHeights
                       orderby kvp.Key
                       select kvp;
            }
        }


        /// <summary>
        /// The leading null is the first entry offered, ahead of the numeric sizes 3 through 76.
        /// </summary>
        static readonly double?[] fontSizes =
                                new double?[] 
                                {
                                     null, 3, 4, 5, 6, 6.5, 7, 7.5, 8, 8.5, 9, 9.5, 
                                    10, 10.5, 11, 11.5, 12, 12.5, 13, 13.5, 14, 15, 
                                    16, 17, 18, 19, 20, 22, 24, 26, 28, 30, 32, 34, 
                                    36, 38, 40, 44, 48, 52, 56, 60, 64, 68, 72, 76 
                                };

        private readonly IDictionary<TextAlignment, string> sortTextAlignments;
        private readonly IDictionary<LineIndentMode, string> sortLineIndents;
        /// <summary>
        /// Static and filled once by the static constructor, so all instances share the same
        /// thirteen line-height entries.
        /// </summary>
        private static readonly IDictionary<double, string> sortLineHeights = new Dictionary<double, string>();
        /// <summary>
        /// The order of the Add calls in OnImportsSatisfied fixes both the display order and which
        /// style is selected first.
        /// </summary>
        readonly IList<StyleElementWrapper> styleElements = new List<StyleElementWrapper>();
        private IConfigManager manager;
        private IEventAggregator eventAggregator;

        /// <summary>
        /// Keys run from 0.0 to 3.0 in steps of 0.25; the "0.00" format turns 2.0 into "2.00" and
        /// 1.25 into "1.25", using the current culture's decimal separator.
        /// </summary>
        static Fb2ReaderOptionsPage()
        {
            foreach (var item in new[] { 0.0, 0.25, 0.5, 0.75, 1.0, 1.25, 1.5, 1.75, 
                                         2.0, 2.25, 2.5, 2.75, 3.0 })
            {
                var key = item;
                sortLineHeights[key] = key.ToString("0.00");
            }
        }

        /// <summary>
        /// The label strings are read from Strings when each instance is built; the dictionaries
        /// are filled before InitializeComponent, so TextAlignments and LineIndents never enumerate
        /// a null dictionary.
        /// </summary>
        public Fb2ReaderOptionsPage()
        {
            sortTextAlignments = new Dictionary<TextAlignment, string>
                {
                    { TextAlignment.Left, Strings.Fb2ReaderOptionsPage_TextAlignmentLeft },
                    { TextAlignment.Right, Strings.Fb2ReaderOptionsPage_TextAlignmentRight },
                    { TextAlignment.Center, Strings.Fb2ReaderOptionsPage_TextAlignmentCenter },
                    { TextAlignment.Justify, Strings.Fb2ReaderOptionsPage_TextAlignmentJustify }
                };
            sortLineIndents = new Dictionary<LineIndentMode, string>
                {
                    { LineIndentMode.None, Strings.Fb2ReaderOptionsPage_LineIndentNone },
                    { LineIndentMode.Positive, Strings.Fb2ReaderOptionsPage_LineIndentIndent },
                    { LineIndentMode.Negative, Strings.Fb2ReaderOptionsPage_LineIndentOutdent }
                };
            // Creates the named page elements, such as BaseStyleSection, that OnImportsSatisfied
            // later hands to the style wrappers.
            InitializeComponent();
        }

        /// <summary>
        /// Needs manager and eventAggregator to be set already, since it dereferences manager
        /// directly and the handler uses eventAggregator.
        /// </summary>
        public void OnImportsSatisfied()
        {
            try
            {

                var gcs = manager.GetConfigSection<GeneralConfigSection>(GeneralConfigSection.SectionName);
                GeneralConfig = new GeneralConfigSectionWrapper(gcs);
                // Only an ArrangeText change is re-published, as a "BookReaderOptionChanged"
                // event; changes to any other general property raise nothing here.
                GeneralConfig.ConfigurationChanged += delegate(object sender, ConfigurationChangedEventArgs args)
                {
                    string propName = args.PropertyName;

                    if (propName == "ArrangeText")
                        eventAggregator.GetEvent<ConfigurationChangedEvent>().Publish(
                            new ConfigurationChangedEventArgs("BookReaderOptionChanged"));
                };

                // Each style wrapper below takes the style object, its localized display name and
                // a fixed internal name.
                var cfgSection = manager.GetConfigSection<BookReaderConfigSection>(BookReaderConfigSection.DefaultSectionName);
                var sw = new StyleElementWrapper(cfgSection.DefaultStyle.BaseStyle, 
                    Strings.Fb2ReaderOptionsPage_BaseStyleName, "Base style");
                // The base style is the only one passed true; the other ten pass false with their
                // own page element.
                sw.SetDefaultValues(BaseStyleSection, true);

                var pw = new StyleElementWrapper(cfgSection.DefaultStyle.ParagraphStyle, 
                    Strings.Fb2ReaderOptionsPage_ParagraphStyleName, "ParagraphStyle");
                pw.SetDefaultValues(ParagraphStyleBlock, false);

                var tag = new StyleElementWrapper(cfgSection.DefaultStyle.BookTitleStyle, 
                    Strings.Fb2ReaderOptionsPage_BookTitleStyleName, "BookTitleStyle");
                tag.SetDefaultValues(BookTitleParagraph, false);

                var tw = new StyleElementWrapper(cfgSection.DefaultStyle.TitleStyle,
                    Strings.Fb2ReaderOptionsPage_TitleStyleName, "TitleStyle");
                tw.SetDefaultValues(TitleParagraph, false);

                var stw = new StyleElementWrapper(cfgSection.DefaultStyle.SubTitleStyle,
                    Strings.Fb2ReaderOptionsPage_SubTitleStyleName, "SubTitleStyle");
                stw.SetDefaultValues(SubTitleParagraph, false);

                var etw = new StyleElementWrapper(cfgSection.DefaultStyle.EpigraphStyle,
                    Strings.Fb2ReaderOptionsPage_EpigraphStyleName, "EpigraphStyle");
                etw.SetDefaultValues(EpigraphSection, false);

                var ctw = new StyleElementWrapper(cfgSection.DefaultStyle.CodeStyle,
                    Strings.Fb2ReaderOptionsPage_CodeStyleName, "CodeStyle");
                ctw.SetDefaultValues(CodeStyleSpan, false);

                var qtw = new StyleElementWrapper(cfgSection.DefaultStyle.BlockQuoteStyle,
                    Strings.Fb2ReaderOptionsPage_QuoteStyleName, "QuoteStyle");
                qtw.SetDefaultValues(QuoteSection, false);

                var ttw = new StyleElementWrapper(cfgSection.DefaultStyle.TextAuthorStyle,
                    Strings.Fb2ReaderOptionsPage_TextAuthorStyleName, "TextAuthorStyle");
                ttw.SetDefaultValues(TextAuthorParagraph, false);

                var slw = new StyleElementWrapper(cfgSection.DefaultStyle.StanzaStyle,
                    Strings.Fb2ReaderOptionsPage_StanzaStyleName, "StanzaStyle");
                slw.SetDefaultValues(StanzaSection, false);

                var vlw = new StyleElementWrapper(cfgSection.DefaultStyle.VerseStyle,
                    Strings.Fb2ReaderOptionsPage_VerseStyleName, "VerseStyle");
                vlw.SetDefaultValues(VerseParagraph, false);

                // Base style first, so it becomes the initial SelectedStyle.
                styleElements.Add(sw);
                styleElements.Add(pw);
                styleElements.Add(tag);
                styleElements.Add(tw);
                styleElements.Add(stw);
                styleElements.Add(etw);
                styleElements.Add(ctw);
                styleElements.Add(qtw);
                styleElements.Add(ttw);
                styleElements.Add(slw);
                styleElements.Add(vlw);

                // Yields the base style wrapper; null would only come from an empty list.
                SelectedStyle = styleElements.FirstOrDefault();
            }
            catch(Exception exc)
            {
                // Shows the full exception text, then the bare throw rethrows it with its original
                // stack, so the caller still sees the failure.
                MessageBox.Show(exc.ToString());
                throw;
            }
            
        }

        public void AcceptChanges()
        {
            // Only GeneralConfig is committed here; the null check covers a page whose
            // OnImportsSatisfied never ran.
            ConfigSectionWrapper[] sections = new ConfigSectionWrapper[]
                                              {
                                                  GeneralConfig,
                                              };

            foreach (var section  in sections)
                if (section != null)
                    section.AcceptChanges();

            // Committing general settings never sets this flag; only a dirty style wrapper does.
            bool fire = false;
            foreach (var item in styleElements)
                if (item.IsDirty)
                {
                    item.AcceptChanges();
                    fire = true;
                }

            // Published once, however many styles were committed; for example, three dirty styles
            // still raise a single event.
            if (fire)
                eventAggregator.GetEvent<ConfigurationChangedEvent>().Publish(
                      new ConfigurationChangedEventArgs("BookReaderOptionChanged"));
        }


        public void RejectChanges()
        {
        }
    }
}
