namespace Fb2Library
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Infragistics.Windows;
    using Infragistics.Windows.DataPresenter;

    /// <summary>
    /// Defines an Infragistics XamDataGrid attached property that enables kinetic (touch) behavior for scrolling.
    /// </summary>
    public class KineticBehaviour
    {
        #region Private Fields

        /// <summary>
        /// This private field holds on to the dependency property that stores the XamDataGrid object.
        /// </summary>
        private static readonly DependencyProperty XamDataGridProperty =
            DependencyProperty.RegisterAttached("XamDataGrid",
            typeof(XamDataGrid), typeof(KineticBehaviour),
            new PropertyMetadata(null));

        /// <summary>
        /// This private field holds on to the dependency property that stores the manipulation state.
        /// </summary>
        private static readonly DependencyProperty IsManipulatingProperty =
            DependencyProperty.RegisterAttached("IsManipulating",
            typeof(bool), typeof(KineticBehaviour),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// This private field holds on the dependency property that stores the scrolling state.
        /// </summary>
        private static readonly DependencyProperty IsInertiaCompletingProperty =
            DependencyProperty.RegisterAttached("IsInertiaCompleting",
            typeof(bool), typeof(KineticBehaviour),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// This private field holds on to the dependency property that stores the manipualtion setup context.
        /// </summary>
        private static readonly DependencyProperty CppManipulationContextProperty =
            DependencyProperty.RegisterAttached("CppManipulationContext",
            typeof(KineticState), typeof(KineticBehaviour),
            new FrameworkPropertyMetadata(null));

        #endregion

        #region Attached Properties

        /// <summary>
        /// Identifies the attached property <b>HandleKineticScrollingProperty</b>.
        /// </summary>
        public static readonly DependencyProperty HandleKineticScrollingProperty =
            DependencyProperty.RegisterAttached("HandleKineticScrolling",
            typeof(bool), typeof(KineticBehaviour),
            new FrameworkPropertyMetadata(false,
            HandleKineticScrollingPropertyChanged));

        /// <summary>
        /// Identifies the attached property <b>FrictionProperty</b>.
        /// </summary>
        public static readonly DependencyProperty FrictionProperty =
            DependencyProperty.RegisterAttached("Friction",
            typeof(double), typeof(KineticBehaviour),
            new FrameworkPropertyMetadata((double)0.95));

        #endregion

        #region Attached Properties getter/setter methods

        /// <summary>
        /// Gets the value of the friction dependency property.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <returns>The friction value.</returns>
        public static double GetFriction(DependencyObject d)
        {
            return (double)d.GetValue(FrictionProperty);
        }

        /// <summary>
        /// Sets the value of the friction dependency property.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="value">The friction.</param>
        public static void SetFriction(DependencyObject d, double value)
        {
            d.SetValue(FrictionProperty, value);
        }

        /// <summary>
        /// Gets the value of the handle kinetic scrolling property.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <returns>True if handling kinetic scrolling; False otherwise.</returns>
        public static bool GetHandleKineticScrolling(DependencyObject d)
        {
            return (bool)d.GetValue(HandleKineticScrollingProperty);
        }

        /// <summary>
        /// Sets the value of the handle kinetic scrolling property.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="value">True if handling kinetic scrolling; False otherwise.</param>
        public static void SetHandleKineticScrolling(DependencyObject d, bool value)
        {
            d.SetValue(HandleKineticScrollingProperty, value);
        }

        /// <summary>
        /// Gets the XamDataGrid setup for kinetic (touch) scrolling behavior.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <returns>The XamDataGrid object.</returns>
        private static XamDataGrid GetXamDataGrid(DependencyObject d)
        {
            return (XamDataGrid)d.GetValue(XamDataGridProperty);
        }

        /// <summary>
        /// Sets the XamDataGrid to be setup for kinetic (touch) scrolling behavior.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="value">The XamDataGrid object.</param>
        private static void SetXamDataGrid(DependencyObject d, XamDataGrid value)
        {
            d.SetValue(XamDataGridProperty, value);
        }

        /// <summary>
        /// Gets the value of the is manipulating property.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <returns>True if manipulating; False otherwise.</returns>
        private static bool GetIsManipulating(DependencyObject d)
        {
            return (bool)d.GetValue(IsManipulatingProperty);
        }

        /// <summary>
        /// Sets the value of the is manipulating property.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="value">True if manipulating; False otherwise.</param>
        private static void SetIsManipulating(DependencyObject d, bool value)
        {
            d.SetValue(IsManipulatingProperty, value);
        }

        /// <summary>
        /// Gets the value of the is inertia completing property.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <returns>True if scrolling; False otherwise.</returns>
        private static bool GetIsInertiaCompleting(DependencyObject d)
        {
            return (bool)d.GetValue(IsInertiaCompletingProperty);
        }

        /// <summary>
        /// Sets the value of the is inertia completing property.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="value">True if scrolling; False otherwise.</param>
        private static void SetIsInertiaCompleting(DependencyObject d, bool value)
        {
            d.SetValue(IsInertiaCompletingProperty, value);
        }

        /// <summary>
        /// Gets the value of the manipualtion setup context property.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <returns>The Manipulation setup context.</returns>
        private static KineticState GetCppManipulationContext(DependencyObject d)
        {
            return (KineticState)d.GetValue(CppManipulationContextProperty);
        }

        /// <summary>
        /// Sets the value of the manipualtion setup context property.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="value">The Manipulation setup context.</param>
        private static void SetCppManipulationContext(DependencyObject d, KineticState value)
        {
            d.SetValue(CppManipulationContextProperty, value);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Setup the XamDataGrid .
        /// </summary>
        /// <param name="xamDataGrid">The XamDataGrid object.</param>
        private static void SetupXamDataGrid(XamDataGrid xamDataGrid)
        {
            // The container that is used for the entire XamDataGrid control
            // to react as single object.
            var gridViewPanel = Utilities.GetDescendantFromType(xamDataGrid, typeof(GridViewPanel), true) as GridViewPanel;

            // The panel exists only after the grid's template is applied. If it is not found,
            // nothing is wired, and setup is not retried.
            if (gridViewPanel != null)
            {
                // Without IsManipulationEnabled, WPF does not raise manipulation events on the
                // panel, and touch input is promoted to mouse input instead.
                gridViewPanel.IsManipulationEnabled = true;
                gridViewPanel.ManipulationStarting += OnMyManipulationStarting;
                gridViewPanel.ManipulationDelta += OnManipulationDelta;
                gridViewPanel.ManipulationInertiaStarting += OnManipulationInertiaStarting;
                gridViewPanel.ManipulationCompleted += OnMyManipulationCompleted;

                SetXamDataGrid(gridViewPanel, xamDataGrid);
            }
        }

        /// <summary>
        /// Handles when the handle kinetic scrolling property changes.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The parameters associated with the dependency property changed event.</param>
        private static void HandleKineticScrollingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a XamDataGrid is handled. On any other element the setting has no effect.
            var xamDataGrid = d as XamDataGrid;
            if (xamDataGrid != null)
            {
                if ((bool)e.NewValue)
                {
                    // A loaded grid already has its visual tree, so the panel can be looked up
                    // right away.
                    if (xamDataGrid.IsLoaded)
                    {
                        SetupXamDataGrid(xamDataGrid);
                    }
                    else
                    {
                        // Setup is deferred until the grid has loaded and its panel exists.
                        xamDataGrid.Loaded += new RoutedEventHandler(OnXamDataGridLoaded);
                    }
                }
                else
                {
                    // Turning the setting off unwires the same static handlers, so turning it on
                    // again does not double-subscribe them.
                    var gridViewPanel = Utilities.GetDescendantFromType(xamDataGrid, typeof(GridViewPanel), true) as GridViewPanel;
                    if (gridViewPanel != null)
                    {
                        gridViewPanel.IsManipulationEnabled = false;
                        gridViewPanel.ManipulationStarting -= OnMyManipulationStarting;
                        gridViewPanel.ManipulationDelta -= OnManipulationDelta;
                        gridViewPanel.ManipulationInertiaStarting -= OnManipulationInertiaStarting;
                        gridViewPanel.ManipulationCompleted -= OnMyManipulationCompleted;
                    }
                }
            }
        }

        /// <summary>
        /// Occurs when the XamDataGrid control is loaded and works to set the control for kinetic (touch) scrolling behavior.
        /// </summary>
        /// <param name="sender">The sender of the Loaded event.</param>
        /// <param name="e">The parameters associated with the Loaded event.</param>
        private static void OnXamDataGridLoaded(object sender, RoutedEventArgs e)
        {
            var xamDataGrid = sender as XamDataGrid;
            if (xamDataGrid != null)
            {
                SetupXamDataGrid(xamDataGrid);
                // Removal works with a new delegate instance because delegates to the same static
                // method compare equal. Setup therefore runs only once per subscription.
                xamDataGrid.Loaded -= new RoutedEventHandler(OnXamDataGridLoaded);
            }
        }

        /// <summary>
        /// Handles the ManipulationStarting event of the XamDataGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ManipulationStartingEventArgs"/>
        /// instance containing the event data.</param>
        private static void OnMyManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            // Get our source object as what triggered the event
            var gridViewPanel = (GridViewPanel)e.Source;

            // This resets the flag at the start of every gesture so nothing carries over from the
            // previous one.
            SetIsManipulating(gridViewPanel, false);

            if (!OnManipulationStartingCheckAcceptance(e, null))
            {
                e.Cancel();
                SetIsInertiaCompleting(gridViewPanel, false);
            }
            else
            {
                // Only vertical translation is tracked, so horizontal translation in the deltas is
                // always zero.
                e.Mode = ManipulationModes.TranslateY;
                // Using the panel as container makes the translations relative to the panel's own
                // coordinates.
                e.ManipulationContainer = gridViewPanel;

                // Pull all the information about the container that was passed in
                var listBoxData = new KineticState();
                // The start offsets are kept because every later offset is derived from them plus
                // the cumulative translation.
                listBoxData.OriginalHorizontalOffset = gridViewPanel.HorizontalOffset;
                listBoxData.OriginalVerticalOffset = gridViewPanel.VerticalOffset;

                // Calculate will be used to translate pixels in manipulationDelta into cause offset changes
                listBoxData.DeltaPerHorizontalOffet = DoubleComparison.AlmostEqual(gridViewPanel.ViewportWidth + 1, 0) ? 0 : ((FrameworkElement)gridViewPanel).ActualWidth / gridViewPanel.ViewportWidth + 1;
                // Division binds before the + 1. With ActualHeight 400 and ViewportHeight 20, the
                // value is 400 / 20 + 1 = 21. Its only use is dividing the scaled cumulative
                // translation when the vertical offset is set.
                listBoxData.DeltaPerVerticalOffset = DoubleComparison.AlmostEqual(gridViewPanel.ViewportHeight + 1, 0) ? 0 : ((FrameworkElement)gridViewPanel).ActualHeight / gridViewPanel.ViewportHeight + 1;
                // The state lives on the panel as an attached value. A null value means no active
                // gesture, and the delta, inertia and completed handlers all check for it.
                SetCppManipulationContext(gridViewPanel, listBoxData);
            }

            // Set the event to be handled after we are finished using it.
            e.Handled = true;
        }

        /// <summary>
        /// Handles the ManipulationDelta event of the XamDataGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ManipulationDeltaEventArgs"/>
        /// instance containing the event data.</param>
        private static void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            var gridViewPanel = (GridViewPanel)e.Source;

            // A null state means the gesture was cancelled or already completed, so the remaining
            // deltas are ignored.
            var listBoxData = GetCppManipulationContext(gridViewPanel);
            if (listBoxData == null)
            {
                return;
            }

            var isVerticaChange = false;

            if (!e.IsInertial || !GetIsManipulating(gridViewPanel))
            {
                // The first accepted delta marks the state as scrolling, and later deltas skip the
                // acceptance check.
                if (!listBoxData.IsScrolling)
                {
                    if (OnManipulationDeltaCheckAcceptance(e.CumulativeManipulation.Translation, out isVerticaChange))
                    {
                        // we accept the delta
                        listBoxData.IsScrolling = true;
                        OnManipulationDeltaFinishAccepted(listBoxData, gridViewPanel, e);
                    }
                    else
                    {
                        if (isVerticaChange)
                        {
                            e.Cancel();
                            SetCppManipulationContext(gridViewPanel, null);
                        }
                    }
                }
                else
                {
                    OnManipulationDeltaFinishAccepted(listBoxData, gridViewPanel, e);
                }
            }
            else
            {
                // Ignore inertia
                e.Complete();
            }

            e.Handled = true;
        }

        /// <summary>
        /// Handles the ManipulationInertiaStarting event of the XamDataGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ManipulationInertiaStartingEventArgs"/>
        /// instance containing the event data.</param>
        private static void OnManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            var source = (DependencyObject)e.Source;

            var listBoxData = GetCppManipulationContext(source);
            if (listBoxData != null)
            {
                // Inertia is cancelled when no delta was ever accepted as scrolling, and the state
                // is cleared so later events for this gesture do nothing.
                if (!listBoxData.IsScrolling && !GetIsInertiaCompleting(source))
                {
                    e.Cancel();
                    SetCppManipulationContext(source, null);
                }
                else
                {
                    // We set a more slower deacceleration to allow the animation run longer
                    e.TranslationBehavior.DesiredDeceleration = 0.001;
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles the ManipulationCompleted event of the XamDataGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ManipulationCompletedEventArgs"/> instance containing the event data.</param>
        private static void OnMyManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            var source = (DependencyObject)e.Source;

            var listBoxData = GetCppManipulationContext(source);

            if (listBoxData != null)
            {
                // A completion with no inertia phase also resets the inertia-completing flag for
                // the next gesture.
                if (!e.IsInertial && !GetIsManipulating(source))
                {
                    if (!listBoxData.IsScrolling && !GetIsInertiaCompleting(source))
                    {
                        e.Cancel();
                    }

                    SetIsInertiaCompleting(source, false);
                }

                // Clearing the state here means any event that arrives late for this gesture finds
                // null and does nothing.
                SetCppManipulationContext(source, null);
                SetIsManipulating(source, false);

                e.Handled = true;
            }
        }

        /// <summary>
        /// Function that checks if we want to accept this manipulation.
        /// Currently every manipulation is accepted.
        /// </summary>
        /// <param name="e">The ManipulationStaringEventArgs that contains data on the manipulation event.</param>
        /// <param name="child">The child top level object that is being manipulated.</param>
        private static bool OnManipulationStartingCheckAcceptance(ManipulationStartingEventArgs e, ScrollContentPresenter child)
        {
            return true;
        }

        #endregion

        #region CheckAcceptance code

        /// <summary>
        /// This function checks if we want this manipulation delta to be accepted.
        /// Currently every delta is accepted and never reported as a vertical change.
        /// </summary>
        /// <param name="translation">The current translation value.</param>
        /// <param name="isVerticaChange">Indicates if this is a vertical change.</param>
        /// <returns>True if it is acceptable; Otherwise false</returns>
        private static bool OnManipulationDeltaCheckAcceptance(Vector translation, out bool isVerticaChange)
        {
            isVerticaChange = false;
            return true;
        }
        #endregion

        #region CheckInertiaHeuristics

        /// <summary>
        /// Heuristics to remove inertia in case that we are having a lot of resistance in a certain directions and we 
        /// want to stop the inertia manipulation as well.
        /// </summary>
        /// <param name="listBoxData">The manipulation setup context.</param>
        /// <returns>True if it impacted us and we should stop the inertia behavior.</returns>
        private static bool CheckInertiaHeuristics(KineticState listBoxData)
        {
            // For the first 100 ms after inertia first reported boundary feedback, inertia is
            // never stopped, so the overscroll can be seen briefly. A timestamp of 0 means none
            // was recorded. Environment.TickCount is milliseconds, like this threshold.
            if (Math.Abs(Environment.TickCount - listBoxData.InertiaBoundaryBeginTimestamp) < 100)
            {
                return false;
            }

            double absX = Math.Abs(listBoxData.UnusedTranslation.X);

            // This is equivalent to stopping inertia once the overscroll on either axis reaches 50
            // in magnitude.
            if (!DoubleComparison.IsGreaterThanOrEqual(absX, 50))
            {
                if (DoubleComparison.IsGreaterThanOrEqual(Math.Abs(listBoxData.UnusedTranslation.Y), 50))
                {
                    return true;
                }
            }
            else
            {
                return true;
            }

            return false;
        }

        #endregion

        #region Calculate Max Offsets

        /// <summary>
        /// Calculate the maximum width for XamDataGrid scrolling.
        /// </summary>
        /// <param name="xamDataGrid">The XamDataGrid object.</param>
        /// <returns>The maximum width for scrolling.</returns>
        private static double CalculateMaxHorizontalOffset(GridViewPanel xamDataGrid)
        {
            var calcWidthOffset = 0.0;
            // This clamps at 0 in the same way as the vertical maximum, so a viewport wider than
            // the extent yields 0.
            var viewPortWidth = xamDataGrid.ExtentWidth - xamDataGrid.ViewportWidth;
            return Math.Max(calcWidthOffset, viewPortWidth);
        }

        /// <summary>
        /// Calculate the maximum height for XamDataGrid scrolling.
        /// </summary>
        /// <param name="xamDataGrid">The XamDataGrid object.</param>
        /// <returns>The maximum height for scrolling.</returns>
        private static double CalculateMaxVerticalOffset(GridViewPanel xamDataGrid)
        {
            var calcHeightOffset = 0.0;
            // This clamps at 0. With extent 500 and viewport 20 the maximum is 480. With extent 10
            // and viewport 20 it is 0, because the content fits.
            var viewPortHeight = xamDataGrid.ExtentHeight - xamDataGrid.ViewportHeight;
            return Math.Max(calcHeightOffset, viewPortHeight);
        }

        #endregion

        #region Apply Change Code

        /// <summary>
        /// Applying the scrolling change base on the vector and update the current offset in the controls.
        /// Also Updating the manipulation context with new scrolling value to reflected updated state in next cycle.
        /// </summary>
        /// <param name="listBoxData">The manipulation setup context.</param>
        /// <param name="xamDataGridPanel">The XamDataGridPanel object.</param>
        /// <param name="change">The change in double to use in manipulation.</param>
        /// <param name="scrollViewmPortDelta">The scrolling viewport delta.</param>
        /// <param name="isHorizontal">True if manipulating in a horizontal direction; False otherwise.</param>
        private static void ApplyManipulationChange(KineticState listBoxData, GridViewPanel xamDataGridPanel, double change, double scrollViewmPortDelta, bool isHorizontal)
        {
            // The overscroll already stored for the axis being changed is the starting point, and
            // it is written back after the change.
            var unUsed = isHorizontal ? listBoxData.UnusedTranslation.X : listBoxData.UnusedTranslation.Y;

            // We are looking at 4 cases where we need to apply the logic
            // In each case we either pass part of the delta to unused or we apply the change
            var offsetToCheck = isHorizontal ? xamDataGridPanel.HorizontalOffset : xamDataGridPanel.VerticalOffset;

            var relevantMaxOffset = isHorizontal ? CalculateMaxHorizontalOffset(xamDataGridPanel) : CalculateMaxVerticalOffset(xamDataGridPanel);
            // When the content fits the viewport there is nothing to scroll. Any stored overscroll
            // on this axis is dropped as well, so no boundary feedback is shown.
            if (DoubleComparison.AlmostEqual(relevantMaxOffset, 0))
            {
                // No actual scrolling
                unUsed = 0;
                change = 0;
            }
            else
            {
                // The offset is at the top and the drag pulls down, or it is at the bottom and the
                // drag pushes up. In both cases the whole delta becomes overscroll (unused) and
                // nothing scrolls.
                if ((DoubleComparison.IsGreaterThan(change, 0) && DoubleComparison.AlmostEqual(offsetToCheck, 0)) || (DoubleComparison.IsLessThan(change, 0) && DoubleComparison.AlmostEqual(offsetToCheck, relevantMaxOffset)))
                {
                    unUsed += change;
                    change = 0;
                }
                else
                {
                    // When the gesture moves back after overscrolling past the top, the stored
                    // overscroll is paid back before any scrolling happens. For example, with
                    // unUsed 30 and change -50, unUsedTemp is 0, change becomes -20 and unUsed
                    // becomes 0. So 30 cancels the overscroll and 20 scrolls.
                    if (DoubleComparison.IsLessThan(change, 0) && DoubleComparison.IsGreaterThan(unUsed, 0))
                    {
                        var unUsedTemp = Math.Max(unUsed + change, 0);
                        change += (unUsed - unUsedTemp);
                        unUsed = unUsedTemp;
                    }
                    else
                    {
                        // This mirrors the case above for overscroll past the bottom, where unUsed
                        // is negative. With unUsed -30 and change 50, unUsed becomes 0 and change
                        // becomes 20.
                        if (DoubleComparison.IsGreaterThan(change, 0) && DoubleComparison.IsLessThan(unUsed, 0))
                        {
                            var unUsedTemp = Math.Min(unUsed + change, 0);
                            change += (unUsed - unUsedTemp);
                            unUsed = unUsedTemp;
                        }
                    }
                }
            }

            if (isHorizontal)
            {
                if (!DoubleComparison.AlmostEqual(change, 0))
                {
                    xamDataGridPanel.SetHorizontalOffset(listBoxData.OriginalHorizontalOffset - Math.Round(1 * scrollViewmPortDelta / listBoxData.DeltaPerHorizontalOffet));
                }

                listBoxData.UnusedTranslation = new Vector(unUsed, listBoxData.UnusedTranslation.Y);
            }
            else
            {
                if (!DoubleComparison.AlmostEqual(change, 0))
                {
                    // The new offset is always computed from the offset captured at gesture start
                    // and the cumulative translation, not by adding this delta to the current
                    // offset, so rounding does not build up across events. A drag upward gives a
                    // negative translation and so a larger offset. For example, with cumulative Y
                    // of -210 and DeltaPerVerticalOffset of 21, the offset becomes the original
                    // plus Math.Round(1 * -210 / 21) negated, which is the original plus 10.
                    xamDataGridPanel.SetVerticalOffset(listBoxData.OriginalVerticalOffset - Math.Round(1 * scrollViewmPortDelta / listBoxData.DeltaPerVerticalOffset));
                }

                listBoxData.UnusedTranslation = new Vector(listBoxData.UnusedTranslation.X, unUsed);
            }
        }

        /// <summary>
        /// In case when the direction y-Axis change was accepted, we change the scroll viewport appropriately.
        /// Ohterwise we add it to our Unused (overscroll) area. These are cases when we reached the bundaries of the control.
        /// </summary>
        /// <param name="listBoxData">The manipulation setup context.</param>
        /// <param name="xamDataGrid">The XamDataGrid object.</param>
        /// <param name="e">The parameters used to handle a manipulation event.</param>
        private static void OnManipulationDeltaFinishAccepted(KineticState listBoxData, GridViewPanel xamDataGrid, ManipulationDeltaEventArgs e)
        {
            // Only the Y translation is applied, since the manipulation mode is TranslateY. The
            // delta decides whether to scroll or overscroll, and the cumulative value sets the
            // actual offset.
            ApplyManipulationChange(listBoxData, xamDataGrid, e.DeltaManipulation.Translation.Y, e.CumulativeManipulation.Translation.Y, false);

            // During inertia, a large overscroll ends the manipulation. It returns before the
            // feedback flags are updated for this event.
            if (e.IsInertial && CheckInertiaHeuristics(listBoxData))
            {
                e.Complete();
                return;
            }

            // Finally the display of feedbac for overscroll.
            double feedbackX = listBoxData.UnusedTranslation.X;

            // This is hysteresis. Horizontal overscroll under 8 is not reported until feedback is
            // already on. Once it is on, any non-zero amount is still reported, so the feedback
            // can ease back to zero instead of snapping off.
            if (!listBoxData.InHorizontalFeedback)
            {
                if (DoubleComparison.IsLessThan(Math.Abs(feedbackX), 8))
                {
                    feedbackX = 0;
                }
            }

            listBoxData.InHorizontalFeedback = !DoubleComparison.AlmostEqual(feedbackX, 0);

            double feedbackY = listBoxData.UnusedTranslation.Y;

            // The same hysteresis applies vertically with a threshold of 5. With feedback off, an
            // overscroll of 3 reports 0. After it reaches 6, feedback turns on, and a later 3 is
            // reported as 3.
            if (!listBoxData.InVerticalFeedback)
            {
                if (DoubleComparison.IsLessThan(Math.Abs(feedbackY), 5))
                {
                    feedbackY = 0;
                }
            }

            listBoxData.InVerticalFeedback = !DoubleComparison.AlmostEqual(feedbackY, 0);

            // Report up the tree that we want to show overscroll
            if (listBoxData.InHorizontalFeedback || listBoxData.InVerticalFeedback)
            {
                // Boundary feedback passes the overscroll up to the window so it can show the edge
                // bounce. The rotation is 0, the scale of (1, 1) means no scaling, and the
                // expansion is empty, so only the translation carries information.
                e.ReportBoundaryFeedback(new ManipulationDelta(new Vector(feedbackX, feedbackY), 0, new Vector(1.0, 1.0), new Vector()));

                // The timestamp is recorded only the first time inertia hits a boundary in this
                // gesture. A fresh KineticState is made at each start, so it begins at 0.
                if (e.IsInertial && listBoxData.InertiaBoundaryBeginTimestamp == 0)
                {
                    listBoxData.InertiaBoundaryBeginTimestamp = Environment.TickCount;
                }
            }
        }
        #endregion

        /// <summary>
        /// A private class that holds on to the parameters associated with manipulation events.
        /// </summary>
        private sealed class KineticState
        {
            /// <summary>
            /// The original horizontal offset.
            /// </summary>
            private double originalHorizontalOffset;

            /// <summary>
            /// The original vertical offset.
            /// </summary>
            private double originalVerticalOffset;

            /// <summary>
            /// The delta per horizontal offset.
            /// </summary>
            private double deltaPerHorizontalOffet;

            /// <summary>
            /// The delta per vertica offset.
            /// </summary>
            private double deltaPerVerticalOffset;

            /// <summary>
            /// Indicates whether we are performing a touch scroll.
            /// </summary>
            private bool isScrolling;

            /// <summary>
            /// The start time of inertia mode.
            /// </summary>
            private int inertiaBoundaryBeginTimestamp;

            /// <summary>
            /// The unused translation threshold.
            /// </summary>
            private Vector unusedTranslation;

            /// <summary>
            /// Whether we are in horizontal feedback mode.
            /// </summary>
            private bool inHorizontalFeedback;

            /// <summary>
            /// Whether we are in vertical feedback mode.
            /// </summary>
            private bool inVerticalFeedback;

            /// <summary>
            /// Gets or sets the orignal horizontal offset.
            /// </summary>
            public double OriginalHorizontalOffset { get => originalHorizontalOffset; set => originalHorizontalOffset = value; }

            /// <summary>
            /// Gets or sets the original vertical offset.
            /// </summary>
            public double OriginalVerticalOffset { get => originalVerticalOffset; set => originalVerticalOffset = value; }

            /// <summary>
            /// Gets or sets the delta per horizontal offset.
            /// </summary>
            public double DeltaPerHorizontalOffet { get => deltaPerHorizontalOffet; set => deltaPerHorizontalOffet = value; }

            /// <summary>
            /// Gets or sets the delta per vertical offset.
            /// </summary>
            public double DeltaPerVerticalOffset { get => deltaPerVerticalOffset; set => deltaPerVerticalOffset = value; }

            /// <summary>
            /// Gets or sets a value indicating whether we are scrolling.
            /// </summary>
            public bool IsScrolling { get => isScrolling; set => isScrolling = value; }

            /// <summary>
            /// Gets or sets the inertia boundary begin timestamp.
            /// </summary>
            public int InertiaBoundaryBeginTimestamp { get => inertiaBoundaryBeginTimestamp; set => inertiaBoundaryBeginTimestamp = value; }

            /// <summary>
            /// Gets or sets the unused translation.
            /// </summary>
            public Vector UnusedTranslation { get => unusedTranslation; set => unusedTranslation = value; }

            /// <summary>
            /// Gets or sets a value indicating whether we are in horizontal feedback mode.
            /// </summary>
            public bool InHorizontalFeedback { get => inHorizontalFeedback; set => inHorizontalFeedback = value; }

            /// <summary>
            /// Gets or sets a value indicating whether we are in vertical feedback mode.
            /// </summary>
            public bool InVerticalFeedback { get => inVerticalFeedback; set => inVerticalFeedback = value; }
        }
    }
}
