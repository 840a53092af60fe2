/*
 * Shows a string in a templated TextBlock and, when highlighting is on, renders the first
 * case-insensitive match of a search string in bold with an underline. A change to any of the
 * three dependency properties, and each template application, rebuilds the TextBlock's content
 * through one shared routine. That routine does nothing until the template supplies a TextBlock
 * part named "Text".
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Fb2Library.Controls
{
    public class HighlightingTextBlock : Control
    {
        /// <summary>
        /// Template part; stays null until a template with a TextBlock named "Text" is applied.
        /// </summary>
        private TextBlock _textBlock;

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text",
            typeof (string), typeof (HighlightingTextBlock), new PropertyMetadata(OnHighlightTextChanged));


        public static readonly DependencyProperty HighlightTextProperty = DependencyProperty.Register("HighlightText",
            typeof (string), typeof (HighlightingTextBlock), new PropertyMetadata(OnHighlightTextChanged));


        /// <summary>
        /// Defaults to false, so text shows plain until highlighting is switched on.
        /// </summary>
        public static readonly DependencyProperty IsHighlightingEnabledProperty =
            DependencyProperty.Register("IsHighlightingEnabled",
                typeof (bool), typeof (HighlightingTextBlock),
                new PropertyMetadata(false, OnHighlightTextChanged));

        public string Text
        {
            get { return (string) GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string HighlightText
        {
            get { return (string) GetValue(HighlightTextProperty); }
            set { SetValue(HighlightTextProperty, value); }
        }

        public bool IsHighlightingEnabled
        {
            get { return (bool) GetValue(IsHighlightingEnabledProperty); }
            set { SetValue(IsHighlightingEnabledProperty, value); }
        }

        static HighlightingTextBlock()
        {
            // Makes style lookup use this type as its key, so the control gets its template from a
            // default style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof (HighlightingTextBlock),
                new FrameworkPropertyMetadata(typeof (HighlightingTextBlock)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _textBlock = GetTemplateChild("Text") as TextBlock;
            // Property changes made before the template was applied are rendered here.
            if (_textBlock != null)
                ReplaceTextByRuns();
        }

        /// <summary>
        /// Shared by all three properties, so any one of them changing re-renders the whole text.
        /// </summary>
        private static void OnHighlightTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var highlightingTextBlock = sender as HighlightingTextBlock;
            if (highlightingTextBlock != null)
                highlightingTextBlock.ReplaceTextByRuns();
        }

        private void ReplaceTextByRuns()
        {
            var text = Text;
            if (text == null)
                text = string.Empty;

            var highlightText = HighlightText;
            if (highlightText == null)
                highlightText = string.Empty;

            if (_textBlock == null) return;

            // Plain path: with highlighting off or either string empty, the text is assigned
            // whole.
            if(!IsHighlightingEnabled || string.IsNullOrEmpty(highlightText) || string.IsNullOrEmpty(text))
            {
                _textBlock.Text = text;
                return;
            }


            // Clears runs left by an earlier highlighted render.
            _textBlock.Inlines.Clear();

            var delimiter = highlightText;

            var source = text;

            // Only the first match is highlighted; later occurrences stay plain.
            int index = source.IndexOf(delimiter, StringComparison.CurrentCultureIgnoreCase);
            
            if (index < 0)
            {
                //NotFound;
                _textBlock.Text = source;
                return;
            }
            

            
            if(index > 0)
            {
                //part before text
                var part1 = new Run();
                part1.Text = source.Substring(0, index);

                _textBlock.Inlines.Add(part1);
            }
            



            // Example: Text "Hello World", HighlightText "wor" gives index 6, so the runs are
            // "Hello ", bold "Wor" (original casing kept), then "ld".
            var part2 = new Run();
            part2.Text = source.Substring(index, highlightText.Length);
            part2.FontWeight = FontWeights.Bold;
            part2.TextDecorations.Add(TextDecorations.Underline);

            _textBlock.Inlines.Add(part2);


            // Index just past the match; a tail run is added only if characters remain.
            int delimiterPosition = index + highlightText.Length;


            if(delimiterPosition < source.Length)
            {
                //part after text
                var part3 = new Run();
                part3.Text = source.Substring(delimiterPosition);

                _textBlock.Inlines.Add(part3);
            }

        }

    }
}
