/*
 * Holds the two paths an import dialog collects, the source file and the library folder. It raises
 * PropertyChanged when either one changes, so bound dialog fields update.
 */
using System.ComponentModel;

namespace Fb2Library.Import
{
    internal class ImportOptions : INotifyPropertyChanged
    {
        private string fileName;
        private string libraryFolder;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string info)
        {
            PropertyChangedEventHandler h = this.PropertyChanged;
            if (h != null)
                h(this, new PropertyChangedEventArgs(info));
        }

        public string FileName
        {
            get { return fileName; }
            set
            {
                // String != compares contents, so assigning an equal path raises nothing. Changing
                // from a non-null value to null does raise.
                if (fileName != value)
                {
                    fileName = value;
                    NotifyPropertyChanged("FileName"); //NOTRANSLATE
                }
            }
        }

        public string LibraryFolder
        {
            get { return libraryFolder; }
            set
            {
                if (libraryFolder != value)
                {
                    libraryFolder = value;
                    NotifyPropertyChanged("LibraryFolder"); //NOTRANSLATE
                }
            }
        }
    }
}
