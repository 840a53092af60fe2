using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Fb2Library.Controls
{
    /// <summary>
    /// Auto-complete box whose committed entries become TokenItem children of the template's
    /// WrapPanel, kept in step with SelectedItems.
    /// </summary>
    public class TokenizingBox : AutoCompleteBox
    {
        #region Private Fields

        private static readonly TokenStyleConverter tokenStyleConverter = new TokenStyleConverter();

        #endregion

        public event AddingNewEventHandler AddingNew;
        public event EventHandler<TokenParseEventArgs> ParseToken;

        #region Dependency Properties

        /// <summary>
        /// Holds the chosen items; changing it rebuilds every token from the new list.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register("SelectedItems", typeof(IList), typeof(TokenizingBox),
                new UIPropertyMetadata(null, OnSelectedItemsChanged));

        public static readonly DependencyProperty IsLoadingIndicatorVisibleProperty =
            DependencyProperty.Register("IsLoadingIndicatorVisible", typeof(bool), typeof(TokenizingBox), new UIPropertyMetadata(false));
        public static readonly DependencyProperty TokenStyleProperty =
            DependencyProperty.Register("TokenStyle", typeof(Style), typeof(TokenizingBox), new UIPropertyMetadata(null));
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(TokenizingBox), new UIPropertyMetadata(false));

        #endregion

        #region Private Fields

        /// <summary>
        /// Executed with the token's item as parameter; the handler removes that item from
        /// SelectedItems.
        /// </summary>
        public static RoutedCommand RemoveTokenCommand = new RoutedCommand("RemoveToken", typeof(TokenizingBox));

        /// <summary>
        /// Last item the drop-down selection reported; AdapterCommit turns it into a token and
        /// Cancel clears it.
        /// </summary>
        private object selectedItem;
        private TextBox searchTextBox;
        private WrapPanel tokenItemsPanel;
        private ListBox listBox;

        #endregion

        #region Constructors

        public TokenizingBox()
        {
            var collection = new System.Collections.ObjectModel.ObservableCollection<object>();

            // Starts with an empty observable list so SelectedItems.Add never hits null and
            // collection changes drive tokens automatically.
            SetValue(SelectedItemsProperty, collection);

            CommandBindings.Add(new CommandBinding(RemoveTokenCommand, OnRemoveToken));
        }

        /// <summary>
        /// Initializes the <see cref="TokenizingBox"/> class.
        /// </summary>
        static TokenizingBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TokenizingBox), new FrameworkPropertyMetadata(typeof(TokenizingBox)));
        }

        #endregion

        #region Public Proeprties

        #region Selected Items Dependency Property

        public IList SelectedItems
        {
            get { return (IList)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        #endregion

        #region IsLoadingIndicatorVisible Property

        public bool IsLoadingIndicatorVisible
        {
            get { return (bool)GetValue(IsLoadingIndicatorVisibleProperty); }
            set { SetValue(IsLoadingIndicatorVisibleProperty, value); }
        }

        #endregion

        #region Token Style Property

        public Style TokenStyle
        {
            get { return (Style)GetValue(TokenStyleProperty); }
            set { SetValue(TokenStyleProperty, value); }
        }

        #endregion

        #region IsReadOnlyProperty

        /// <summary>
        /// Gets or sets a value indicating whether the this instance is read only.
        /// </summary>
        /// <value><c>true</c> if this instance is read only; otherwise, <c>false</c>.</value>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }
        #endregion

        #endregion

        #region Public Methods

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application
        /// code or internal processes (such as a rebuilding layout pass) call
        /// <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest
        /// terms, this means the method is called just before a UI element displays
        /// in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            searchTextBox = GetTemplateChild("Text") as TextBox;
            // Direct cast: a template without a WrapPanel named "WrapPanel" throws here rather
            // than silently showing no tokens.
            tokenItemsPanel = (WrapPanel)GetTemplateChild("WrapPanel");
            listBox = GetTemplateChild("Selector") as ListBox;

            // Tokens for items added before the template existed are built now, since AddTokenItem
            // does nothing while the panel is null.
            if (SelectedItems != null)
            {
              foreach (var rItem in SelectedItems)
              {
                AddTokenItem(rItem);
              } // foreach
            } // if
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Called when [selected items changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TokenizingBox atb = d as TokenizingBox;
            if (atb != null)
            {
                atb.OnSelectedItemsChanged((IList)e.OldValue, (IList)e.NewValue);
            }
        }
        private WeakCollectionListener<TokenizingBox, object, NotifyCollectionChangedEventArgs> selectedItemsChanged;
        /// <summary>
        /// Called when [selected items changed].
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        private void OnSelectedItemsChanged(IList oldValue, IList newValue)
        {
            // The old listener is detached so edits to a replaced list no longer add or remove
            // tokens here.
            if (oldValue is INotifyCollectionChanged)
            {
                if (selectedItemsChanged != null)
                {
                    selectedItemsChanged.Detach();
                    selectedItemsChanged = null;
                }
            }

            var observable = newValue as INotifyCollectionChanged;
            if (observable != null)
            {
                // Weak listener so a long-lived SelectedItems list does not keep this control
                // alive.
                selectedItemsChanged = new WeakCollectionListener<TokenizingBox, object, NotifyCollectionChangedEventArgs>(this);

                selectedItemsChanged.OnEventAction = (instance, source, eventArgs) => instance.OnCollectionChanged(item: source, e: eventArgs);

                selectedItemsChanged.OnDetachAction = (weakEventManager) =>
                    {
                        observable.CollectionChanged -= weakEventManager.OnEvent;
                    };

                // A list without change notification gets no listener; the commit paths then add
                // tokens themselves.
                observable.CollectionChanged += selectedItemsChanged.OnEvent;

            }


            if (tokenItemsPanel != null)
            {
                // Removes tokens from the front until only the last child, the search area, is
                // left.
                while (tokenItemsPanel.Children.Count > 1)
                {
                    UIElement item = tokenItemsPanel.Children[0];
                    if (item is TokenItem)
                    {
                        tokenItemsPanel.Children.RemoveAt(0);
                    }
                    else if (item is DockPanel) // ensure searchbox remains in visual tree
                    {
                        // Stops at the DockPanel so the search box is never removed from the
                        // visual tree.
                        break;
                    }
                }

                if (newValue != null)
                {
                    foreach (object rItem in newValue)
                    {
                        AddTokenItem(rItem);
                    }
                }
            }
        }

        /// <summary>
        /// Called when [collection changed].
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnCollectionChanged(object item, NotifyCollectionChangedEventArgs e)
        {
            object newItem = null;
            // Add, Remove, Replace and Reset update tokens; Move leaves the panel unchanged.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (object rItem in e.NewItems)
                    {
                        newItem = rItem;
                        AddTokenItem(newItem);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (object rItem in e.OldItems)
                    {
                        RemoveTokenItem(rItem);
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    foreach (object rItem in e.OldItems)
                    {
                        RemoveTokenItem(rItem);
                    }
                    foreach (object rItem in e.NewItems)
                    {
                        AddTokenItem(rItem);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Rebuilds the tokens as setting the list does.
                    OnSelectedItemsChanged(SelectedItems, SelectedItems);
                    break;
            }
        }


        private void AddTokenItem(object item)
        {
            if (tokenItemsPanel == null)
            {
                return;
            }
            TokenItem ti = new TokenItem();
            ti.DataContext = item;
            // Tokens are enabled while the box is; IsReadOnly goes to their own property.
            ti.SetBinding(IsEnabledProperty, new Binding("IsEnabled") { Source = this });
            ti.SetBinding(TokenItem.IsReadOnlyProperty, new Binding("IsReadOnly") { Source = this });
            // Inserts before the last child so the search area always stays at the end of the
            // panel.
            tokenItemsPanel.Children.Insert(tokenItemsPanel.Children.Count - 1, ti);

        }

        /// <summary>
        /// Removes the token item.
        /// </summary>
        /// <param name="item">The item.</param>
        private void RemoveTokenItem(object item)
        {
            if (tokenItemsPanel == null)
            {
                return;
            }
            // Matches by reference on DataContext and removes only the first match, so duplicates
            // lose one token per removal.
            TokenItem existingToken = tokenItemsPanel.Children.OfType<TokenItem>().Where(i => i.DataContext == item).FirstOrDefault();
            if (existingToken != null)
            {
                tokenItemsPanel.Children.Remove(existingToken);
            }
        }


        /// <summary>
        /// When overridden in a derived class, is invoked whenever the
        /// <see cref="P:System.Windows.Controls.Primitives.Selector.SelectedItem"/>
        /// property changes.
        /// </summary>
        /// <param name="e">The data for the event.</param>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            // Remembers only the first added item; clearing the selection leaves the previous
            // value in place.
            if (e.AddedItems.Count > 0)
            {
                selectedItem = e.AddedItems[0];
                if (listBox != null)
                {
                    listBox.ScrollIntoView(selectedItem);
                }
            }
        }

        /// <summary>
        /// Returns a selection adapter part used to communicate with an arbitrary
        /// selection-style ItemsControl.
        /// </summary>
        /// <returns>
        /// </returns>
        protected override ISelectionAdapter GetSelectionAdapterPart()
        {
            ISelectionAdapter adapter = base.GetSelectionAdapterPart();
            // Handlers are attached each time the adapter part is fetched, so repeated calls add
            // repeated subscriptions.
            adapter.Commit += AdapterCommit;
            adapter.Cancel += AdapterCancel;
            return adapter;
        }

        /// <summary>
        /// Called when [adding new].
        /// </summary>
        /// <param name="e">The <see cref="System.ComponentModel.AddingNewEventArgs"/> instance containing the event data.</param>
        protected void OnAddingNew(AddingNewEventArgs e)
        {
            var handler = AddingNew;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Called when [parse token].
        /// </summary>
        /// <param name="e">The <see cref="TokenParseEventArgs"/> instance containing the event data.</param>
        protected void OnParseToken(TokenParseEventArgs e)
        {
            var handler = ParseToken;
            if (handler != null) {handler(this, e);}
        }

        /// <summary>
        /// Handles the Cancel event of the adapter control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void AdapterCancel(object sender, RoutedEventArgs e)
        {
            selectedItem = null;
        }

        /// <summary>
        /// Handles the Commit event of the adapter control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void AdapterCommit(object sender, RoutedEventArgs e)
        {
            if (selectedItem != null)
            {
                var args = new AddingNewEventArgs(selectedItem);
                OnAddingNew(args);
                // A handler can veto the item by setting NewObject to null; no token is added
                // then.
                if (args.NewObject != null)
                {
                    SelectedItems.Add(args.NewObject);
                              // When no listener exists, a plain IList raises no notifications, so
                              // the token is added here instead.
                              if (selectedItemsChanged == null)
                              { // handle manually
                                  AddTokenItem(args.NewObject);
                              }
                }
                // prepare text box for next token
                SearchText = null;
                UpdateTextValue(String.Empty, false);
                SelectedItem = null;
                selectedItem = null;
            }
        }


        /// <summary>
        /// Creates the token.
        /// </summary>
        private void CreateToken()
        {
            // Typed text becomes a token only when no suggestion is selected, so committing a
            // suggestion is not done twice.
            if (!string.IsNullOrEmpty(SearchText) && SelectedItem == null)
            {
                var parseToken = new TokenParseEventArgs(SearchText);
                OnParseToken(parseToken);

                // Cancel or a null Token discards the text, but the box is still cleared below.
                if (!parseToken.Cancel)
                {

                  if (parseToken.Token != null)
                  {
                    var args = new AddingNewEventArgs(parseToken.Token);
                    OnAddingNew(args);
                    if (args.NewObject != null)
                    {
                      SelectedItems.Add(args.NewObject);
                      if (selectedItemsChanged == null)
                      { // handle manually
                        AddTokenItem(args.NewObject);
                      }
                    }
                  }
                }


                // prepare text box for next token
                SearchText = null;
                UpdateTextValue(String.Empty, false);
                SelectedItem = null;
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.UIElement.LostKeyboardFocus"/> routed event.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Leaving the box turns pending text into a token before base focus handling runs.
            CreateToken();
            base.OnLostKeyboardFocus(e);
        }
        /// <summary>
        /// When overridden in a derived class, is invoked whenever an unhandled
        /// <see cref="E:System.Windows.Input.Keyboard.KeyDown"/> attached event reaches an
        /// element in its route that is derived from this class. Implement this method
        /// to add class handling for this event.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.Input.KeyEventArgs"/> that
        /// contains the event data.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (IsReadOnly)
            {
                return;
            }
            // Return while the drop-down is open goes to the base class to commit the suggestion;
            // closed, it parses the typed text.
            if (!IsDropDownOpen && e.Key == Key.Return)
            {
                CreateToken();
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Called when [remove token].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OnRemoveToken(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter != null)
            {
                // Remove on an item that is absent does nothing and leaves any token in place.
                SelectedItems.Remove(e.Parameter);
                // handle manually
                if (selectedItemsChanged == null)
                {
                    RemoveTokenItem(e.Parameter);
                }
            }
        }

        #endregion

        #region Nested Classes
        private sealed class TokenStyleConverter : IValueConverter
        {
            /// <summary>
            /// Always returns DoNothing, so a binding using this converter never updates its
            /// target.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return Binding.DoNothing;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }

        }
        #endregion

    }
}
