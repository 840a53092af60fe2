using Fb2Library.ViewModels;

namespace Fb2Library.Dialogs
{
    /// <summary>
    /// Options of a new library built from a local catalog file: the file is asked for when the
    /// library is created.
    /// </summary>
    class CreateFromFileDbOptions : FblCreateDbOptions
    {
        public CreateFromFileDbOptions()
        {
            Collection = BookCollection.CreateFromFileCollection;
        }
    }
}
