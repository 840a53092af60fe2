namespace Fb2Library.DatabaseTools.Models
{
    public abstract class AbstractOptionsViewModel : ViewModelBase
    {
        private string fileName;

        /// <summary>
        /// Gets or sets the file name of the database backup.
        /// </summary>
        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                // Notify only on a real change; strings compare by value, so reassigning equal
                // text stays silent.
                if (fileName != value)
                {
                    fileName = value;
                    NotifyPropertyChanged("FileName");
                }
            }
        }
    }
}
