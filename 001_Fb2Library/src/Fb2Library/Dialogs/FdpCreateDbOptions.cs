using System.Collections.Generic;

namespace Fb2Library.Dialogs
{
    sealed class FdpCreateDbOptions : CreateDbOptions
    {
        int _PageSize;
        bool _ForceWrites, _ForceWrites2, _IsUnicode;
        string _SchemaVersion;
        readonly List<int> _PageSizes;
        readonly List<string> _Schemas;

        public IEnumerable<int> PageSizes { get { return _PageSizes; } }

        public IEnumerable<string> Schemas { get { return _Schemas; } }

        public int PageSize
        {
            get { return _PageSize; }
            set
            {
                if (_PageSize != value)
                {
                    _PageSize = value;
                    RaisePropertyChanged("PageSize");
                }
            }
        }

        public bool ForceWrites
        {
            get { return _ForceWrites; }
            set
            {
                if (_ForceWrites != value)
                {
                    _ForceWrites = value;
                    // The copy in _ForceWrites2 is the value restored when the collection changes
                    // back to Unicode.
                    _ForceWrites2 = value;
                    RaisePropertyChanged("ForceWrites");
                }
            }
        }

        public bool IsUnicode
        {
            get { return _IsUnicode; }
            set
            {
                if (_IsUnicode != value)
                {
                    _IsUnicode = value;
                    RaisePropertyChanged("IsUnicode");
                }
            }
        }

        public string SchemaVersion
        {
            get { return _SchemaVersion; }
            set
            {
                if (_SchemaVersion != value)
                {
                    _SchemaVersion = value;
                    // Versions 1.0 and 1.5 force non-Unicode and the local collection, while 2.0
                    // forces Unicode. Any other version leaves both as they are.
                    switch (_SchemaVersion)
                    {
                        case "1.0":
                        case SchemaVersion_1_5:
                            IsUnicode = false;
                            Collection = BookCollection.LocalCollection;
                            break;

                        case SchemaVersion_2_0:
                            IsUnicode = true;
                            break;
                    }
                    RaisePropertyChanged("SchemaVersion");
                }
            }
        }

        /// <summary>
        /// The backing fields are written directly so the ForceWrites setter does not overwrite the
        /// saved copy. Local saves the current value and turns it off, and Unicode restores it. A
        /// null collection or any other type changes nothing.
        /// </summary>
        protected override void OnCollectionChanged()
        {
            if (Collection != null)
            {
                switch (Collection.CollectionType)
                {
                    case BookCollectionType.Unicode:
                        _ForceWrites = _ForceWrites2;
                        RaisePropertyChanged("ForceWrites");
                        break;
                    
                    case BookCollectionType.Local:
                        SchemaVersion = SchemaVersion_2_0;
                        _ForceWrites2 = ForceWrites;
                        _ForceWrites = false;
                        RaisePropertyChanged("ForceWrites");
                        break;
                }
            }
        }
    }
}
