/*
 * Keeps a search box and a DevExpress criteria filter in step in both directions. When a search
 * starts, the entered text is wrapped in '#' marks, turned into a Like BinaryOperator on
 * FilterMember and stored in Filter. When Filter changes from any source, its callback pulls the
 * text back out of such an operator and writes it into the search box, or clears the box for any
 * other value. EmptyText is forwarded to the inner control's placeholder.
 */
namespace Fb2Library
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using DevExpress.Data.Filtering;
    using System.Text.RegularExpressions;

    public partial class FilterBoxControl : UserControl
    {
        /// <summary>
        /// The default of null means no filter. OnFilterChanged runs whenever the stored value
        /// changes, including values set by SearchControl_StartSearch below.
        /// </summary>
        public static readonly DependencyProperty FilterProperty = DependencyProperty.Register(
                                                                                               "Filter",
                                                                                               typeof(
                                                                                                      CriteriaOperator),
                                                                                               typeof(
                                                                                                      FilterBoxControl),
                                                                                               new FrameworkPropertyMetadata(
                                                                                                                             null,
                                                                                                                             OnFilterChanged));

        /// <summary>
        /// Names the property that the generated Like operator targets. It has no change callback
        /// and is read only when a search starts, so changing it does not rebuild an existing
        /// Filter.
        /// </summary>
        public static readonly DependencyProperty FilterMemberProperty = DependencyProperty.Register(
                                                                                                     "FilterMember",
                                                                                                     typeof(
                                                                                                            string),
                                                                                                     typeof(
                                                                                                            FilterBoxControl),
                                                                                                     new FrameworkPropertyMetadata(
                                                                                                                                   null,
                                                                                                                                   null));

        /// <summary>
        /// OnEmptyTextChanged forwards this value to the inner search control. WPF does not raise
        /// the callback for the default value, so the inner control keeps its own placeholder until
        /// EmptyText is set.
        /// </summary>
        public static readonly DependencyProperty EmptyTextProperty = DependencyProperty.Register(
                                                                                                  "EmptyText",
                                                                                                  typeof(string),
                                                                                                  typeof(
                                                                                                         FilterBoxControl),
                                                                                                  new UIPropertyMetadata(
                                                                                                                         string.Empty,
                                                                                                                         OnEmptyTextChanged));

        public FilterBoxControl()
        {
            this.InitializeComponent();
        }

        public CriteriaOperator Filter
        {
            get
            {
                return (CriteriaOperator)this.GetValue(FilterProperty);
            }

            set
            {
                this.SetValue(FilterProperty, value);
            }
        }

        public string FilterMember
        {
            get
            {
                return (string)this.GetValue(FilterMemberProperty);
            }

            set
            {
                this.SetValue(FilterMemberProperty, value);
            }
        }

        public string EmptyText
        {
            get
            {
                return (string)this.GetValue(EmptyTextProperty);
            }

            set
            {
                this.SetValue(EmptyTextProperty, value);
            }
        }

        /// <summary>
        /// Turns a new Filter back into search text. Text is restored only for a Like operator
        /// whose right operand is a constant and whose string form contains a '#…#' span; for
        /// example, an operand written as #war# yields war. A null value, another operator type, a
        /// non-constant operand or no match all clear the box.
        /// </summary>
        private static void OnFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FilterBoxControl control = d as FilterBoxControl;
            if (control != null)
            {
                // SearchMode is switched to Delayed while the text is written. The finally block
                // puts it back to Instant on every path, including the early return after a match.
                control.searchControl.SearchMode = SearchMode.Delayed;
                try
                {
                    BinaryOperator bo = e.NewValue as BinaryOperator;
                    if (!ReferenceEquals(bo, null))
                    {
                        if (bo.OperatorType == BinaryOperatorType.Like
                            && bo.RightOperand is OperandValue)
                        {
                            // The greedy group spans from the first to the last '#' in the
                            // operand's string form, so anything that form adds outside the marks
                            // is dropped.
                            Match match =
                                Regex.Match(
                                            bo.RightOperand.ToString(),
                                            "#(.*)#");
                            if (match.Success)
                            {
                                control.searchControl.SearchText = match.Groups[1].Value;
                                return;
                            }
                        }
                    }

                    control.searchControl.SearchText = string.Empty;
                }
                finally
                {
                    control.searchControl.SearchMode = SearchMode.Instant;
                }
            }
        }

        private static void OnEmptyTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FilterBoxControl control = d as FilterBoxControl;
            if (control != null)
            {
                control.searchControl.EmptyText = e.NewValue as string;
            }
        }

        /// <summary>
        /// Handles the inner control's StartSearch event. Non-empty text such as a#b becomes the
        /// pattern #a[#]b#: each '#' in the input is first replaced by "[#]", the result is wrapped
        /// in '#' marks, and a Like operator on FilterMember is stored in Filter. Empty or null
        /// text sets Filter to null, which removes the filter.
        /// </summary>
        [Localizable(false)]
        private void SearchControl_StartSearch(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.searchControl.SearchText))
            {
                string inputValue = this.searchControl.SearchText;
                inputValue =
                    "#" + inputValue.Replace("#", "[#]") + "#";
                this.Filter = new BinaryOperator(
                                                 this.FilterMember,
                                                 inputValue,
                                                 BinaryOperatorType.Like);
            }
            else
            {
                this.Filter = null;
            }
        }
    }
}
