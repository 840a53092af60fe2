namespace Fb2Library.Import
{
    /// <summary>
    /// A book of another library's database, offered for import under its id there.
    /// </summary>
    public class Book2 : ImportEntry
    {
        public int BookId { get; set; }
        public string BookTitle { get; set; }
        public bool Read { get; set; }

        public override string DisplayTitle
        {
            get { return BookTitle; }
        }
    }
}
