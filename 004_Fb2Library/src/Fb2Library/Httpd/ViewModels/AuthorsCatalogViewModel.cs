/*
 * Builds the OPDS "authors" catalog page by loading every author with their book count and either
 * listing them or folding them into navigation groups. The optional path fragment decides the
 * depth. With none, authors are grouped by first character. With a letter or range, matching
 * authors are shown, or regrouped by the next prefix character when they still exceed the
 * configured limit. Everything is computed once in the constructor and exposed through Entries.
 * AuthorGroupViewModel supplies the group links, whose keys come back as the next request's
 * fragment.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BLToolkit.Data.Linq;
using Fb2Library.Config;
using Fb2Library.Httpd.Config;
using Fb2Library.Providers;
using Nancy;
using Nancy.Helpers;

namespace Fb2Library.Httpd.ViewModels
{
    public class AuthorsCatalogViewModel : AbstractCatalogViewModel
    {
        /// <summary>
        /// Filled exactly once by the constructor on every path; it holds either AuthorViewModel
        /// items or AuthorGroupViewModel groups.
        /// </summary>
        List<AbstractCatalogViewModel> entries;

        /// <summary>
        /// One navigation entry standing for all authors that share a key, such as "A", "0-9", "#"
        /// or a prefix like "Ab".
        /// </summary>
        private class AuthorGroupViewModel : AbstractCatalogViewModel
        {
            private readonly string key;

            public AuthorGroupViewModel(string key)
            {
                this.key = key;
            }

            /// <summary>
            /// Sum of the book counts of the grouped authors, set by the constructor's grouping.
            /// </summary>
            public int Count { get; set; }

            public override string Title
            {
                get { return key; }
            }

            public override string Id
            {
                get { return "tag:root:athors:" + key; }
            }

            /// <summary>
            /// The encoded key becomes the startWith fragment of the next request, so "0-9" reaches
            /// the constructor and is split into the range "0".."9".
            /// </summary>
            public override string Url
            {
                get { return "/opds/authors/" + HttpUtility.UrlEncode(key); }
            }
        }


        public AuthorsCatalogViewModel(IConnectionProvider provider, IConfigManager manager)
            : this(provider, manager, null)
        {
        }

        /// <summary>
        /// startWith is the fragment from the URL; null or empty means the top level.
        /// </summary>
        public AuthorsCatalogViewModel(IConnectionProvider provider, IConfigManager manager, string startWith)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }

            if (manager == null)
            {
                throw new ArgumentNullException("manager");
            }

            HttpdModuleConfigSection section = manager.GetConfigSection<HttpdModuleConfigSection>("HttpdModule");

            // Upper bound on how many entries are listed before grouping takes over.
            int maxUngroupedEntries = section.Catalog.MaxUngroupedSize;

            int level = 0;
            string endWith = null;

            if (!string.IsNullOrEmpty(startWith))
            {
                // Splitting on "-" turns "A-C" into a range. "A" stays a single key. A bare "-"
                // yields no parts and is kept as the literal "-". Fragments with three or more
                // parts are left unchanged.
                var arr = startWith.Split(new[] { "-" }, StringSplitOptions.RemoveEmptyEntries);

                switch (arr.Length)
                {
                    case 0:
                        startWith = "-";
                        break;
                    case 2:
                        startWith = arr[0];
                        endWith = arr[1];
                        break;
                }

                // Level is the prefix length being browsed, e.g. 1 for "A" or "A-C", 2 for "Ab".
                // It is then used to pick the next grouping depth.
                level = startWith.Length;
            }


            using (var db = provider.CreateDbManager(provider.ConnectionString))
            {
                IQueryable<AuthorViewModel> result;

                // The "Fdp" provider reads AuthorViewModel rows directly. Other providers map
                // Author.Id and FullName into the same shape.
                if (string.Compare(provider.DataProviderName, "Fdp", StringComparison.Ordinal) == 0)
                {
                    result = from a in db.GetTable<AuthorViewModel>()
                             join b in (from x in db.GetTable<Entities.BookAuthor>()
                                        group x by x.AuthorId into g
                                        select new { AuthorId = g.Key, BookCount = g.Count() }) on a.AuthorId equals b.AuthorId into gj
                             from b in gj.DefaultIfEmpty()
                             select new AuthorViewModel
                             {
                                 AuthorId = a.AuthorId,
                                 DisplayName = a.DisplayName,
                                 Count = b.BookCount
                             };
                }
                else
                {
                    result = from a in db.GetTable<Entities.Author>()
                             join b in (from x in db.GetTable<Entities.BookAuthor>()
                                        group x by x.AuthorId into g
                                        select new { AuthorId = g.Key, BookCount = g.Count() }) on a.Id equals b.AuthorId into gj
                             from b in gj.DefaultIfEmpty()
                             select new AuthorViewModel
                             {
                                 AuthorId = a.Id,
                                 DisplayName = a.FullName,
                                 Count = b.BookCount
                             };
                }


                // Fetching at most max+1 rows is enough to tell whether the full set exceeds the
                // limit without loading it. With a limit of 100, getting 101 rows triggers
                // grouping.
                var result1 = result.Take(maxUngroupedEntries + 1);

                if (result1.Count() > maxUngroupedEntries)
                {
                    switch (level)
                    {
                        case 0:
                            // Top-level grouping runs in memory by first visible character and
                            // sums book counts per group, giving entries like "A", "B", "0-9",
                            // "#".
                            this.entries =
                                 result.AsEnumerable()
                                 .GroupBy(OnKeySelector)
                                 .OrderBy(x => x.Key)
                                 .Select(g => new AuthorGroupViewModel(g.Key) { Count = g.Select(x => x.Count).Sum() }).OfType<AbstractCatalogViewModel>().ToList();
                            break;
                        default:
                            // Inside a letter or range, authors are filtered in memory first.
                            this.entries = result.AsEnumerable()
                                .Where(x => OnPredicate(x, startWith, endWith)).OfType<AbstractCatalogViewModel>().ToList();

                            // If the filtered set is still too large, it is regrouped by one more
                            // character of GroupKey, ignoring case. For example, "A" becomes "Ab",
                            // "Al" and so on, and each of those is requested at the next level.
                            if (entries.Count > maxUngroupedEntries)
                            {
                                this.entries =
                                    this.entries.OfType<AuthorViewModel>().GroupBy(x => Left(x.GroupKey, level + 1), StringComparer.InvariantCultureIgnoreCase)
                                        .OrderBy(x => x.Key)
                                        .Select(g => new AuthorGroupViewModel(g.Key) { Count = g.Select(x => x.Count).Sum() }).OfType<AbstractCatalogViewModel>().ToList();
                            }

                            break;
                    }
                }
                else
                {
                    switch (level)
                    {
                        case 0:
                            // Small catalogs at the top level list every author without filtering.
                            this.entries = result.OfType<AbstractCatalogViewModel>().ToList();
                            break;
                        default:
                            this.entries = result.AsEnumerable().Where(x => OnPredicate(x, startWith, endWith))
                                .OfType<AbstractCatalogViewModel>().ToList();
                            break;

                    }


                }

            }
        }

        /// <summary>
        /// Decides whether an author belongs to the requested key or range by their first
        /// character, skipping nonspacing marks, or by their GroupKey prefix when the key is longer
        /// than one character.
        /// </summary>
        bool OnPredicate(AuthorViewModel x, string startWith, string endWith)
        {
            // If every character is a mark or the name is empty, ch is '\0'. Its category is
            // neither letter nor digit, so such authors match only "#".
            char ch = x.DisplayName.Where(c => char.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                .FirstOrDefault();
            var uc = char.GetUnicodeCategory(ch);

            if (startWith.Equals("#"))
            {
                // "#" collects everything that OnKeySelector did not place under a letter or
                // "0-9".
                return uc != UnicodeCategory.UppercaseLetter &&
                       uc != UnicodeCategory.LowercaseLetter &&
                       uc != UnicodeCategory.DecimalDigitNumber;
            }
            if (startWith.Length == 1)
            {
                if (string.IsNullOrEmpty(endWith))
                {
                    if (String.Compare(new String(ch, 1), startWith, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return true;
                    }
                }
                else
                {
                    // Ranges are inclusive and case-insensitive, so "0-9" keeps names starting
                    // with any digit from 0 to 9.
                    if (String.Compare(new String(ch, 1), startWith, StringComparison.InvariantCultureIgnoreCase) >= 0
                        && String.Compare(new String(ch, 1), endWith, StringComparison.InvariantCultureIgnoreCase) <= 0)
                    {
                        return true;
                    }
                }
            }
            else
            {
                string s = x.GroupKey ?? string.Empty;

                if (string.IsNullOrEmpty(endWith))
                {
                    if (s.StartsWith(startWith, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }
                else
                {
                    // Only the first startWith.Length characters are compared, so a range like
                    // "Ab-Ak" matches "Abel" and "Akin" but not "Al".
                    s = Left(s, startWith.Length);

                    if (String.Compare(s, startWith, StringComparison.InvariantCultureIgnoreCase) >= 0
                        && String.Compare(s, endWith, StringComparison.InvariantCultureIgnoreCase) <= 0)
                    {
                        return true;
                    }


                }


            }

            return false;
        }

        /// <summary>
        /// Returns null or empty input as is, otherwise at most the first length characters. "Ab"
        /// with length 5 stays "Ab".
        /// </summary>
        static string Left(string value, int length)
        {
            return (string.IsNullOrEmpty(value)) ? value : value.Substring(0, Math.Min(length, value.Length));
        }

        /// <summary>
        /// Produces the top-level group key from the first non-mark character: letters upper-cased,
        /// any decimal digit mapped to "0-9", anything else to "#".
        /// </summary>
        string OnKeySelector(AuthorViewModel a)
        {
            string s = a.DisplayName;

            char ch = s.Where(c => char.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                .FirstOrDefault();

            switch (char.GetUnicodeCategory(ch))
            {
                case UnicodeCategory.LowercaseLetter: return new string(char.ToUpper(ch), 1);
                case UnicodeCategory.UppercaseLetter: return new string(ch, 1);
                case UnicodeCategory.DecimalDigitNumber: return "0-9";
                default: return "#";
            }
        }

        #region Overrides of AbstractCatalogViewModel

        public override string Title
        {
            get { return "Books by authors"; }
        }

        public override string Id
        {
            get { return "tag:root:authors"; }
        }

        public override string Url
        {
            get { return "/opds/authors"; }
        }

        #endregion

        /// <summary>
        /// The catalog entries built by the constructor, either authors or groups.
        /// </summary>
        public IEnumerable<AbstractCatalogViewModel> Entries
        {
            get { return entries; }
        }
    }


}
