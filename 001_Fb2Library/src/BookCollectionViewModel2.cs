/*
 * Extends the book view model with an integer collection identifier property.
 */
using Fb2Library.Models;

internal sealed class BookCollectionViewModel2 : BookViewModel
{
    public int CollectionId { get; set; }
}
