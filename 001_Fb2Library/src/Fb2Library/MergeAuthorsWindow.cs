namespace Fb2Library {
    using System;
    using System.CodeDom.Compiler;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    
    
    /// <summary>
    /// Окно слияния авторов
    /// </summary>
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(MergeAuthorsWindow))]
    public class MergeAuthorsWindow : ChildWindow, IPartImportsSatisfiedNotification, System.ComponentModel.INotifyPropertyChanged, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        private System.Collections.Generic.IDictionary<int, int> authorInfoDistances;
        private System.Windows.Data.ListCollectionView authorList;
        private System.Collections.Generic.IDictionary<int, Fb2Library.Models.AuthorViewModel> authorsById;
        private readonly System.ComponentModel.PropertyDescriptorCollection authorProperties;
        private Fb2Library.Services.ILayoutManager layoutManager;
        private Fb2Library.Services.IAuthorInfoService authorInfoService;
        private Fb2Library.Services.IViewLayout windowLayout;
        internal MergeAuthorsWindow rootWindow;
        internal Infragistics.Windows.DataPresenter.XamDataGrid authorsGrid;
        private bool contentLoaded;
        
        public MergeAuthorsWindow() {
            this.InitializeComponent();
            System.Windows.Data.MultiBinding autoFitBinding = new System.Windows.Data.MultiBinding();
            autoFitBinding.Mode = System.Windows.Data.BindingMode.OneWay;
            autoFitBinding.Converter = new MergeAuthorsWindow.VisibilitytoAutoFitConverter();
            foreach (Infragistics.Windows.DataPresenter.Field field in this.authorsGrid.FieldLayouts[global::StringTable.ejy(2004199098)].Fields) {
                System.Windows.Data.Binding visibilityBinding = new System.Windows.Data.Binding(global::StringTable.ejy(2004196294));
                visibilityBinding.Source = field;
                autoFitBinding.Bindings.Add(visibilityBinding);
            }
            this.authorsGrid.SetBinding(Infragistics.Windows.DataPresenter.DataPresenterBase.AutoFitProperty, autoFitBinding);
            this.authorProperties = System.ComponentModel.TypeDescriptor.GetProperties(typeof(Fb2Library.Models.AuthorViewModel));
        }
        
        #region Command properties
        /// <summary>
        /// OK command (command permits to assign more than one key or mouse binding to).
        /// </summary>
        public static System.Windows.Input.RoutedUICommand OKCommand = new System.Windows.Input.RoutedUICommand("OK", "OkDatabase", typeof(MergeAuthorsWindow));
        /// <summary>
        /// Cancel command (command permits to assign more than one key or mouse binding to).
        /// </summary>
        public static System.Windows.Input.RoutedUICommand CancelCommand = new System.Windows.Input.RoutedUICommand("Отмена", "CancelDatabase", typeof(MergeAuthorsWindow));
        #endregion //Command properties
        #region Dependency properties
        /// <summary>
        /// Authors DependencyProperty
        /// </summary>
        public static readonly System.Windows.DependencyProperty AuthorsProperty = System.Windows.DependencyProperty.Register("Authors", typeof(IList<Fb2Library.Models.AuthorViewModel>), typeof(MergeAuthorsWindow)
        , new System.Windows.UIPropertyMetadata(null, OnAuthorsPropertyChanged));
        /// <summary>
        /// SourceAuthor DependencyProperty
        /// </summary>
        public static readonly System.Windows.DependencyProperty SourceAuthorProperty = System.Windows.DependencyProperty.Register("SourceAuthor", typeof(Fb2Library.Models.AuthorViewModel), typeof(MergeAuthorsWindow)
        , new System.Windows.UIPropertyMetadata(null, OnSourceAuthorPropertyChanged));
        /// <summary>
        /// Filter DependencyProperty
        /// </summary>
        public static readonly System.Windows.DependencyProperty FilterProperty = System.Windows.DependencyProperty.Register("Filter", typeof(DevExpress.Data.Filtering.CriteriaOperator), typeof(MergeAuthorsWindow)
        , new System.Windows.UIPropertyMetadata(null, OnFilterPropertyChanged));
        /// <summary>
        /// SelectedAuthor DependencyProperty
        /// </summary>
        public static readonly System.Windows.DependencyProperty SelectedAuthorProperty = System.Windows.DependencyProperty.Register("SelectedAuthor", typeof(Fb2Library.Models.AuthorViewModel), typeof(MergeAuthorsWindow)
        , new System.Windows.UIPropertyMetadata(null, OnSelectedAuthorPropertyChanged));
        /// <summary>
        /// UpdateSourceFiles DependencyProperty
        /// </summary>
        public static readonly System.Windows.DependencyProperty UpdateSourceFilesProperty = System.Windows.DependencyProperty.Register("UpdateSourceFiles", typeof(bool), typeof(MergeAuthorsWindow)
        , new System.Windows.UIPropertyMetadata(true));
        /// <summary>
        /// MergeButtonText DependencyProperty
        /// </summary>
        public static readonly System.Windows.DependencyProperty MergeButtonTextProperty = System.Windows.DependencyProperty.Register("MergeButtonText", typeof(string), typeof(MergeAuthorsWindow)
        , new System.Windows.UIPropertyMetadata("_Слить"));
        /// <summary>
        /// ShowUpdateSources DependencyProperty
        /// </summary>
        public static readonly System.Windows.DependencyProperty ShowUpdateSourcesProperty = System.Windows.DependencyProperty.Register("ShowUpdateSources", typeof(bool), typeof(MergeAuthorsWindow)
        , new System.Windows.UIPropertyMetadata(true));
        #endregion //Dependency properties
        #region Public properties
        /// <summary>
        /// Список авторов
        /// </summary>
        internal IList<Fb2Library.Models.AuthorViewModel> Authors {
            get {
                return ((IList<Fb2Library.Models.AuthorViewModel>)(this.GetValue(MergeAuthorsWindow.AuthorsProperty)));
            }
            set {
                this.SetValue(MergeAuthorsWindow.AuthorsProperty, value);
            }
        }
        /// <summary>
        /// Сливаемый автор
        /// </summary>
        internal Fb2Library.Models.AuthorViewModel SourceAuthor {
            get {
                return ((Fb2Library.Models.AuthorViewModel)(this.GetValue(MergeAuthorsWindow.SourceAuthorProperty)));
            }
            set {
                this.SetValue(MergeAuthorsWindow.SourceAuthorProperty, value);
            }
        }
        /// <summary>
        /// Фильтр списка авторов
        /// </summary>
        public DevExpress.Data.Filtering.CriteriaOperator Filter {
            get {
                return ((DevExpress.Data.Filtering.CriteriaOperator)(this.GetValue(MergeAuthorsWindow.FilterProperty)));
            }
            set {
                this.SetValue(MergeAuthorsWindow.FilterProperty, value);
            }
        }
        /// <summary>
        /// Выбранный автор
        /// </summary>
        internal Fb2Library.Models.AuthorViewModel SelectedAuthor {
            get {
                return ((Fb2Library.Models.AuthorViewModel)(this.GetValue(MergeAuthorsWindow.SelectedAuthorProperty)));
            }
            set {
                this.SetValue(MergeAuthorsWindow.SelectedAuthorProperty, value);
            }
        }
        /// <summary>
        /// Надо ли обновить исходные файлы
        /// </summary>
        public bool UpdateSourceFiles {
            get {
                return ((bool)(this.GetValue(MergeAuthorsWindow.UpdateSourceFilesProperty)));
            }
            set {
                this.SetValue(MergeAuthorsWindow.UpdateSourceFilesProperty, value);
            }
        }
        /// <summary>
        /// Текст кнопки "Слить"
        /// </summary>
        public string MergeButtonText {
            get {
                return ((string)(this.GetValue(MergeAuthorsWindow.MergeButtonTextProperty)));
            }
            set {
                this.SetValue(MergeAuthorsWindow.MergeButtonTextProperty, value);
            }
        }
        /// <summary>
        /// Надо ли показывать элемент управления, позволяющий отменить обновление исходных файлов
        /// </summary>
        public bool ShowUpdateSources {
            get {
                return ((bool)(this.GetValue(MergeAuthorsWindow.ShowUpdateSourcesProperty)));
            }
            set {
                this.SetValue(MergeAuthorsWindow.ShowUpdateSourcesProperty, value);
            }
        }
        /// <summary>
        /// Отфильтрованный список авторов
        /// </summary>
        public System.Windows.Data.CollectionView AuthorList {
            get {
                return this.authorList;
            }
        }
        #endregion //Public properties
        /// <summary>
        /// Диспетчер истории изменения размеров окон
        /// </summary>
        [Import(typeof(Fb2Library.Services.ILayoutManager))]
        protected Fb2Library.Services.ILayoutManager LayoutManager {
            set {
                this.layoutManager = value;
            }
        }
        /// <summary>
        /// Служба сведений об авторах
        /// </summary>
        [Import(typeof(Fb2Library.Services.IAuthorInfoService))]
        protected Fb2Library.Services.IAuthorInfoService AuthorInfoService {
            set {
                this.authorInfoService = value;
            }
        }
        /// <summary>
        /// Выполняется после того, как контейнер предоставляет импортированные компоненты для компонента.
        ///             Это позволяет компоненту адаптировать поведение, основанное на доступности.Например, компонент
        ///             может предоставить необязательную поддержку определенными службами в случае, если обязательное
        ///             соглашение не готово на момент сборки компонента.
        /// </summary>
        public void OnImportsSatisfied() {
            this.windowLayout = this.layoutManager.CreateLayout("MergeAuthorsWindow");
            this.windowLayout.RegisterControl<Infragistics.Windows.DataPresenter.XamDataGrid>(this.authorsGrid);
            this.layoutManager.ApplyLayout(this.windowLayout);
        }
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises a change notification for the given property.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler handlers = this.PropertyChanged;
            if ((handlers != null)) {
                handlers(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        protected override void OnClosed(System.EventArgs e) {
            base.OnClosed(e);
            this.layoutManager.SaveLayout(this.windowLayout);
        }
        #region Command handlers
        private void OnOkExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
            this.DialogResult = true;
        }
        private void OnCancelExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
            this.DialogResult = false;
        }
        #endregion //Command handlers
        #region Change property helpers
        private static void OnAuthorsPropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e) {
            MergeAuthorsWindow target = (d as MergeAuthorsWindow);
            if ((target == null)) {
                return;
            }
            System.Collections.Generic.IList<Fb2Library.Models.AuthorViewModel> authors = (e.NewValue as System.Collections.Generic.IList<Fb2Library.Models.AuthorViewModel>);
            if ((authors == null)) {
                authors = new System.Collections.Generic.List<Fb2Library.Models.AuthorViewModel>();
            }
            System.Collections.Generic.Dictionary<int, Fb2Library.Models.AuthorViewModel> authorDictionary = new System.Collections.Generic.Dictionary<int, Fb2Library.Models.AuthorViewModel>(authors.Count);
            foreach (Fb2Library.Models.AuthorViewModel i in authors) {
                if ((i.IsAlias == false)) {
                    authorDictionary[i.Id] = i;
                }
            }
            target.authorList = new System.Windows.Data.ListCollectionView(((System.Collections.IList)(authors))) {
                CustomSort = new MergeAuthorsWindow.AuthorComparer(target)
                , Filter = new System.Predicate<object>(IsNotAlias)
            };
            target.authorsById = authorDictionary;
            target.NotifyPropertyChanged("AuthorList");
        }
        private static void OnFilterPropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e) {
            MergeAuthorsWindow target = (d as MergeAuthorsWindow);
            if ((target != null)) {
                target.ApplyFilter();
            }
        }
        private static void OnSourceAuthorPropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e) {
            MergeAuthorsWindow target = (d as MergeAuthorsWindow);
            if ((target != null)) {
                Fb2Library.Entities.Author value = (e.NewValue as Fb2Library.Entities.Author);
                target.UpdateSimilarAuthors(value);
            }
        }
        #endregion //Change property helpers
        private void ApplyFilter() {
            if (object.ReferenceEquals(this.Filter, null)) {
                this.authorList.Filter = new System.Predicate<object>(this.IsNotSourceAndNotAlias);
                return;
            }
            DevExpress.Data.Filtering.Helpers.ExpressionEvaluator evaluator = new DevExpress.Data.Filtering.Helpers.ExpressionEvaluator(this.authorProperties, this.Filter, false);
            using (this.authorList.DeferRefresh()) {
                this.authorList.Filter = new System.Predicate<object>(item => this.IsNotSourceAndNotAlias(item) && evaluator.Fit(item));
            }
        }
        private void UpdateSimilarAuthors(Fb2Library.Entities.Author author) {
            if ((author != null)) {
                Fb2Library.ObjectModel.IAuthorInfoNode n = new Fb2Library.ObjectModel.AuthorInfoAdapter(author);
                Fb2Library.Models.AuthorViewModel simularAuthorViewModel;
                if ((this.authorInfoDistances != null)) {
                    foreach (System.Collections.Generic.KeyValuePair<int, int> item in this.authorInfoDistances) {
                        if (this.authorsById.TryGetValue(item.Key, out simularAuthorViewModel)) {
                            simularAuthorViewModel.NotifyPropertyChanged ( "InfoDistance" ) ;
                        }
                    }
                }
                this.authorInfoDistances = new System.Collections.Generic.Dictionary<int, int>();
                System.Collections.Generic.IEnumerable<Fb2Library.Entities.Author> simularAuthors = this.authorInfoService.FindSimularAuthors(n);
                foreach (Fb2Library.Entities.Author simular in simularAuthors) {
                    this.authorInfoDistances.Add(simular.Id, this.authorInfoService.CalculateDistance(n, new Fb2Library.ObjectModel.AuthorInfoAdapter(simular)));
                    if (this.authorsById.TryGetValue(simular.Id, out simularAuthorViewModel)) {
                        simularAuthorViewModel.NotifyPropertyChanged ( "InfoDistance" ) ;
                    }
                }
            }
            else {
                this.authorInfoDistances = null;
            }
            using (this.authorList.DeferRefresh()) {
                this.authorList.CustomSort = null;
                this.ApplyFilter();
                this.authorList.CustomSort = new MergeAuthorsWindow.AuthorComparer(this);
            }
        }
        private void OnRecordActivated(object sender, Infragistics.Windows.DataPresenter.Events.RecordActivatedEventArgs e) {
            Infragistics.Windows.DataPresenter.DataRecord record = (e.Record as Infragistics.Windows.DataPresenter.DataRecord);
            if ((record != null)) {
                Fb2Library.Models.AuthorViewModel ava = (record.DataItem as Fb2Library.Models.AuthorViewModel);
                if ((ava != null)) {
                    this.SelectedAuthor = ava;
                    return;
                }
            }
            this.SelectedAuthor = null;
        }
        private void OnInitializeRecord(object sender, Infragistics.Windows.DataPresenter.Events.InitializeRecordEventArgs e) {
            Infragistics.Windows.DataPresenter.DataRecord record = (e.Record as Infragistics.Windows.DataPresenter.DataRecord);
            if ((record != null)) {
                Fb2Library.Models.AuthorViewModel ava = (record.DataItem as Fb2Library.Models.AuthorViewModel);
                if ((ava != null)) {
                    int infoDistance;
                    if (((this.authorInfoDistances != null) 
                                && this.authorInfoDistances.TryGetValue(ava.Id, out infoDistance))) {
                        record.Cells["InfoDistance"].Value = (100 - infoDistance);
                    }
                }
            }
        }
        private void OnOkCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
            e.CanExecute = (this.SelectedAuthor != null);
        }
        private static void OnSelectedAuthorPropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e) {
            MergeAuthorsWindow target = (d as MergeAuthorsWindow);
            if ((target != null)) {
                Infragistics.Windows.DataPresenter.DataRecord dataRecord = null;
                if ((e.NewValue != null)) {
                    dataRecord = target.authorsGrid.GetRecordFromDataItem(e.NewValue, false);
                }
                target.authorsGrid.ActiveRecord = dataRecord;
            }
        }
        private void OnRecordMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if ((this.SelectedAuthor != null)) {
                MergeAuthorsWindow.OKCommand.Execute(null, this);
            }
        }
        private static bool IsNotAlias(object item) {
            return !((Fb2Library.Models.AuthorViewModel)(item)).IsAlias;
        }
        private bool IsNotSourceAndNotAlias(object item) {
            if ((item == this.SourceAuthor)) {
                return false;
            }
            return !((Fb2Library.Models.AuthorViewModel)(item)).IsAlias;
        }
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [DebuggerNonUserCode()]
        public void InitializeComponent() {
            if (this.contentLoaded)
                return;
            this.contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Fb2Library;component/mergeauthorswindow.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        [DebuggerNonUserCode()]
        internal System.Delegate CreateEventDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
                this.rootWindow = ((MergeAuthorsWindow)(target));
                return;
            case 2:
                ((System.Windows.Input.CommandBinding)(target)).Executed += this.OnOkExecuted;
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += this.OnOkCanExecute;
                return;
            case 3:
                ((System.Windows.Input.CommandBinding)(target)).Executed += this.OnCancelExecuted;
                return;
            case 4:
                this.authorsGrid = ((Infragistics.Windows.DataPresenter.XamDataGrid)(target));
                this.authorsGrid.RecordActivated += this.OnRecordActivated;
                this.authorsGrid.InitializeRecord += this.OnInitializeRecord;
                return;
            }
            this.contentLoaded = true;
        }
        
        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 5:
            System.Windows.EventSetter eventSetter = new System.Windows.EventSetter();
            eventSetter.Event = System.Windows.Controls.Control.MouseDoubleClickEvent;
            eventSetter.Handler = new System.Windows.Input.MouseButtonEventHandler(this.OnRecordMouseDoubleClick);
            ((System.Windows.Style)(target)).Setters.Add(eventSetter);
            break;
            }
        }
        
        private sealed class AuthorComparer : IComparer {
            
            private readonly MergeAuthorsWindow owner;
            
            public AuthorComparer(MergeAuthorsWindow owner) {
                this.owner = owner;
            }
            
            /// <summary>
            /// Performs a comparison of two objects of the same type and returns a value
            ///             indicating whether one object is less than, equal to, or greater than the other.
            /// </summary>
            public int Compare(object first, object second) {
                if (object.ReferenceEquals(first, second)) {
                    return 0;
                }
                if ((first == null)) {
                    return -1;
                }
                if ((second == null)) {
                    return 1;
                }
                Fb2Library.Entities.Author x = ((Fb2Library.Entities.Author)(first));
                Fb2Library.Entities.Author y = ((Fb2Library.Entities.Author)(second));
                System.Collections.Generic.IDictionary<int, int> authorInfoDistance = this.owner.authorInfoDistances;
                if ((authorInfoDistance != null)) {
                    int distancex;
                    int distancey;
                    int defined1 = 0;
                    int defined2 = 0;
                    if (authorInfoDistance.TryGetValue(x.Id, out distancex)) {
                        defined1 = 1;
                    }
                    if (authorInfoDistance.TryGetValue(y.Id, out distancey)) {
                        defined2 = 1;
                    }
                    if ((defined1 == defined2)) {
                        int sign = Math.Sign(((100 - distancey) 
                                        - (100 - distancex)));
                        if ((sign == 0)) {
                            return string.Compare(x.DisplayName, y.DisplayName);
                        }
                        return sign;
                    }
                    return Math.Sign((defined2 - defined1));
                }
                return string.Compare(x.DisplayName, y.DisplayName);
            }
        }
        
        private sealed class VisibilitytoAutoFitConverter : System.Windows.Data.IMultiValueConverter {
            
            /// <summary>
            /// Converts source values to a value for the binding target. The data binding
            ///             engine calls this method when it propagates the values from source bindings
            ///             to the binding target.
            /// </summary>
            public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
                int countVisibilityVisible = (from v in values.Cast<System.Windows.Visibility>()
                            where (v == System.Windows.Visibility.Visible)
                            select v).Count();
                return new System.Nullable<bool>((countVisibilityVisible <= 2));
            }
            
            /// <summary>
            /// Converts a binding target value to the source binding values.
            /// </summary>
            public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
                throw new System.NotSupportedException();
            }
        }
    }
}
