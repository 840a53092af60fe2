/*
 * Builds the series catalog, which is either a list of series with their book counts or, when
 * there are too many, a list of letter groups that narrow step by step. The constructor reads the
 * size limit, parses an optional prefix or range, and queries series left-joined to per-series
 * book counts. It then filters, groups, or both. OnKeySelector makes the top-level keys,
 * OnPredicate filters by prefix or range, and SerieGroupViewModel turns each key into an entry
 * whose Url carries that key.
 */
using BLToolkit.Data;
using Fb2Library.Entities;
using Fb2Library.Httpd.Config;
using Fb2Library.Providers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Fb2Library.Httpd.ViewModels
{
    public class SeriesCatalogViewModel : AbstractCatalogViewModel
    {
        /// <summary>
        /// Set once by the constructor. Each branch fills it either with series entries only or
        /// with SerieGroupViewModel groups only.
        /// </summary>
        private readonly List<AbstractCatalogViewModel> entries;

        public override string Title
        {
            get
            {
                return "Books by series";
            }
        }

        public override string Id
        {
            get
            {
                return "tag:root:series";
            }
        }

        public override string Url
        {
            get
            {
                return @"/opds/series";
            }
        }


        public IEnumerable<AbstractCatalogViewModel> Entries
        {
            get
            {
                return entries;
            }
        }

        public SeriesCatalogViewModel(IConnectionProvider provider, Fb2Library.Config.IConfigManager manager)
            : this(provider, manager, null)
        {

        }

        /// <summary>
        /// startWith selects the level. Null or empty lists from the top, a prefix such as "Ab"
        /// keeps keys starting with it, and a range such as "A-F" or "0-9" keeps first characters
        /// between the bounds, inclusive.
        /// </summary>
        public SeriesCatalogViewModel(IConnectionProvider provider, Fb2Library.Config.IConfigManager manager, string startWith)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }

            if (manager == null)
            {
                throw new ArgumentNullException("manager");
            }

            // With a limit of 100, a list of 100 series is shown as is and a list of 101 is
            // grouped.
            var httpModuleConfig = manager.GetConfigSection<HttpdModuleConfigSection>(@"HttpdModule");
            var maxUngroupedCount = httpModuleConfig.Catalog.MaxUngroupedSize;

            // level is the number of prefix characters already chosen. Deeper grouping uses one
            // character more than this.
            int level = 0;
            string endWith = null;
            if (!string.IsNullOrEmpty(startWith))
            {
                // Empty pieces are dropped, so "-" yields no tokens and is restored below. "A-F"
                // yields two tokens, which become the start and the end. Any other token count
                // leaves startWith as given.
                var tokens = startWith.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
                switch (tokens.Length)
                {
                    case 0:
                        startWith = "-";
                        break;
                    case 2:
                        startWith = tokens[0];
                        endWith = tokens[1];
                        break;
                }

                level = startWith.Length;
            }

            using (var db = provider.CreateDbManager(provider.ConnectionString))
            {
                var sequenceTable = db.GetTable<BookSerieViewModel>();

                // Counts the BookSequence rows of each sequence id; this count becomes each
                // series' Count.
                var b = from s in db.GetTable<BookSequence>()
                        group s by s.SequenceId
                            into g
                            select new
                            {
                                SequenceId = g.Key,
                                BookCount = g.Count()
                            };

                // The left join keeps series that have no count row. The following check reads at
                // most limit+1 rows, so a limit of 100 fetches no more than 101 rows to decide
                // whether grouping is needed.
                var e = from s in sequenceTable
                        join bb in b on s.SequenceId equals bb.SequenceId into g
                        from bb in g.DefaultIfEmpty()
                        select new BookSerieViewModel
                        {
                            SequenceId = s.SequenceId,
                            SequenceName = s.SequenceName,
                            Count = bb.BookCount,
                        };

                // Check for overflow
                if (e.Take(maxUngroupedCount + 1).Count() > maxUngroupedCount)
                {
                    // At the top level, the whole list is grouped in memory by first character, so
                    // "alpha" lands in group "A" and "1984" lands in group "0-9".
                    if (level == 0)
                    {
                        entries = e.AsEnumerable()
                            .GroupBy(OnKeySelector)
                            .OrderBy(x => x.Key)
                            .Select(g =>
                                                            new SerieGroupViewModel(g.Key)
                                                            {
                                                                Count = g.Select(x => x.Count).Sum()
                                                            })
                            .OfType<AbstractCatalogViewModel>()
                            .ToList();
                    }
                    else
                    {
                        entries = e.AsEnumerable()
                            .Where(x => OnPredicate(x, startWith, endWith))
                            .OfType<AbstractCatalogViewModel>()
                            .ToList();

                        // If the filtered list still exceeds the limit, it is regrouped
                        // case-insensitively by one more character of GroupKey; for the prefix
                        // "Ab" (level 2), the groups use three characters.
                        if (entries.Count > maxUngroupedCount)
                        {
                            var s = entries.OfType<BookSerieViewModel>();

                            entries = s.AsEnumerable()
                                .GroupBy(x => Left(x.GroupKey, level + 1), StringComparer.InvariantCultureIgnoreCase)
                                .OrderBy(x => x.Key)
                                .Select(g =>
                                                                new SerieGroupViewModel(g.Key)
                                                                {
                                                                    Count = g.Select(x => x.Count).Sum()
                                                                })
                                .OfType<AbstractCatalogViewModel>()
                                .ToList();
                        }

                    }
                }
                else
                {
                    // Within the limit, the top level returns every series as fetched, with no
                    // sort applied here.
                    if (level == 0)
                    {
                        entries = e.OfType<AbstractCatalogViewModel>().ToList();
                    }
                    else
                    {
                        entries = e.AsEnumerable()
                            .Where(x => OnPredicate(x, startWith, endWith))
                            .OfType<AbstractCatalogViewModel>()
                            .ToList();
                    }
                }

            }


        }

        /// <summary>
        /// Null or empty input is returned unchanged; otherwise at most length characters are kept,
        /// so Left("Ab", 5) is "Ab".
        /// </summary>
        private static string Left(string value, int length)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            return value.Substring(0, Math.Min(length, value.Length));
        }

        /// <summary>
        /// Matches a series against the parsed bounds. One-character bounds are tested against the
        /// name's first character, and longer bounds against GroupKey.
        /// </summary>
        private bool OnPredicate(BookSerieViewModel x, string startWith, string endWith)
        {
            // Leading non-spacing marks are skipped. An empty name, or one made only of marks,
            // yields '\0', which falls in "#".
            var firstChar = x.SequenceName
                .FirstOrDefault(c => Char.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark);

            var unicodeCat = Char.GetUnicodeCategory(firstChar);

            // This is tested first because "#" is also one character long. It matches the
            // complement of OnKeySelector's letter and digit keys.
            if (startWith.Equals(@"#"))
            {
                // Not (Start with Number or Upper Letter or lowercase letter)

                return
                    !(
                        (unicodeCat == UnicodeCategory.DecimalDigitNumber) ||
                        (unicodeCat == UnicodeCategory.UppercaseLetter) ||
                        (unicodeCat == UnicodeCategory.LowercaseLetter)
                    );
            }

            if (startWith.Length == 1)
            {
                if (string.IsNullOrEmpty(endWith))
                {
                    if (string.Compare(new string(firstChar, 1), startWith, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return true;
                    }
                }
                else
                {
                    // Both bounds are inclusive and case-insensitive, so with "0-9" a name
                    // starting with "5" lies between "0" and "9".
                    if (string.Compare(new string(firstChar, 1), startWith, StringComparison.InvariantCultureIgnoreCase) >= 0
                        && string.Compare(new string(firstChar, 1), endWith, StringComparison.InvariantCultureIgnoreCase) <= 0)
                    {
                        return true;
                    }
                }
            }
            else
            {
                var key = x.GroupKey;
                if (string.IsNullOrEmpty(endWith))
                {
                    // Do not cut original string if we need to check only startWith
                    if (key.StartsWith(startWith, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }
                else
                {
                    // Cutting the key to the bound's length lets the key "Abzzz" fall in the range
                    // "Aba-Abz", which a comparison of the full key would exclude.
                    key = Left(key, startWith.Length);
                    if (string.Compare(key, startWith, StringComparison.InvariantCultureIgnoreCase) >= 0
                        && string.Compare(key, endWith, StringComparison.InvariantCultureIgnoreCase) <= 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the top-level key from the first non-mark character. Letters become their
        /// upper-case form, so "apple" and "Apple" share "A"; decimal digits share "0-9";
        /// everything else shares "#".
        /// </summary>
        private string OnKeySelector(BookSerieViewModel a)
        {
            var s = a.SequenceName;

            var firstChar = s.FirstOrDefault(c => Char.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark);

            var unicodeCat = Char.GetUnicodeCategory(firstChar);

            switch (unicodeCat)
            {
                case UnicodeCategory.LowercaseLetter:
                    return new string(Char.ToUpper(firstChar), 1);
                case UnicodeCategory.UppercaseLetter:
                    return new string(firstChar, 1);
                case UnicodeCategory.DecimalDigitNumber:
                    return @"0-9";
                default:
                    return @"#";
            }
        }

        /// <summary>
        /// Group entry whose key is its Title and is appended to its Id and Url. Count holds the
        /// summed book counts of the group's series.
        /// </summary>
        private class SerieGroupViewModel : AbstractCatalogViewModel
        {
            private readonly string key;

            public SerieGroupViewModel(string key)
            {
                this.key = key;
            }

            public int Count
            {
                get;
                set;
            }

            public override string Title
            {
                get
                {

                    return key;


                }
            }

            public override string Id
            {
                get
                {
                    return @"tag:root:series:" + key;
                }
            }

            public override string Url
            {
                get
                {
                    // The key is URL-encoded because keys such as "#" or non-Latin letters are not
                    // plain path text; an unencoded "#" would start a URL fragment.
                    return @"/opds/series/" + Nancy.Helpers.HttpUtility.UrlEncode(key);
                }
            }
        }
    }
}
