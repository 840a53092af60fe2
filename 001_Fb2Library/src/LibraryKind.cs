/// <summary>
/// The site a library database comes from, as its library name gives it; the site decides how a
/// book's download address is made. Unknown makes none.
/// </summary>
internal enum LibraryKind
{
	Unknown,
	RoyalLib,
	Flibusta,
	Hoard,
	Huntinya
}
