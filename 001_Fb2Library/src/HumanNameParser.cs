/*
 * Sorts the name pieces produced by AuthorNameParser into first, middle and last name by looking
 * at each word's content. Parse calls base.Parse and passes each of the three resulting pieces
 * through CheckValueAndAppend. That method asks CheckForNamePattern to score the word against
 * ending rules, whole-word lists and NicknameMap, and stores the word under whichever part scores
 * highest. ScorePrefix, ScoreSuffix and ScoreEndings score a word separately, returning a
 * (first-name, last-name) pair built from ScoredWordSet lists and endings.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class HumanNameParser : AuthorNameParser
{
    #region Scores
    /// <summary>
    /// Builds the word sets anew on each call, then sums the Score of every set that contains the
    /// whole name, compared ordinally and ignoring case. Item1 is the first-name total and Item2
    /// the last-name total. For example, a name listed in both the 0.1 and 0.15 last-name sets
    /// gives Item2 = 0.25, and a name found in no set gives (0, 0).
    /// </summary>
    protected Tuple<double, double> ScorePrefix(string name)
    {
        var firstNames = new[]
        {
            new ScoredWordSet(0.9, new[] { StringTable.ejy(2004300159) }),

            new ScoredWordSet(0.3, new[]
            {
                StringTable.ejy(2004299905), StringTable.ejy(2004299924), StringTable.ejy(2004299931), StringTable.ejy(2004300014),
                StringTable.ejy(2004300021), StringTable.ejy(2004300024), StringTable.ejy(2004299983), StringTable.ejy(2004299986)
            }),

            new ScoredWordSet(0.01, StringTable.ejy(2004299993)),

            new ScoredWordSet(0.02, new[] { StringTable.ejy(2004299948) }),

            new ScoredWordSet(0.01, new[] { StringTable.ejy(2004303638), StringTable.ejy(2004303645) }),

            new ScoredWordSet(0.2, new[]
            {
                StringTable.ejy(2004303712), StringTable.ejy(2004303733), StringTable.ejy(2004303686), StringTable.ejy(2004303691),
                StringTable.ejy(2004303708)
            }),
        };
        var lastNames = new[]
        {
            new ScoredWordSet(0.1, new[] { StringTable.ejy(2004303777), StringTable.ejy(2004303796), StringTable.ejy(2004303803) }),

            new ScoredWordSet(0.04, new[] { StringTable.ejy(2004303758) }),

            new ScoredWordSet(0.15, new[] { StringTable.ejy(2004303765) }),

            new ScoredWordSet(0.5, new[]
            {
                StringTable.ejy(2004303846), StringTable.ejy(2004303851), StringTable.ejy(2004303868), StringTable.ejy(2004303809),
                StringTable.ejy(2004303826), StringTable.ejy(2004303399), StringTable.ejy(2004303400)
            }),

            new ScoredWordSet(0.5, new[]
            {
                StringTable.ejy(2004303421), StringTable.ejy(2004303372), StringTable.ejy(2004303391), StringTable.ejy(2004303470),
                StringTable.ejy(2004303473)
            }),
        };
        double score1 = firstNames.Where(a => a.Matches(name)).Sum(a => a.Score);
        double score2 = lastNames.Where(a => a.Matches(name)).Sum(a => a.Score);
        return new Tuple<double, double>(score1, score2);
    }
    #endregion

    /// <summary>
    /// Each ending list adds its fixed 0.4 at most once, however many entries match. The two
    /// last-name checks are independent, so Item2 can reach 0.8 while Item1 is either 0 or 0.4.
    /// </summary>
    protected Tuple<double, double> ScoreSuffix(string str)
    {
        double firstNameScore = 0;
        double lastNameScore = 0;

        if (TextSanitizer.EndsWithAny(str, new[]
        {
            StringTable.ejy(2004299924), StringTable.ejy(2004303424), StringTable.ejy(2004303447), StringTable.ejy(2004303450),
            StringTable.ejy(2004303521), StringTable.ejy(2004303540), StringTable.ejy(2004303547), StringTable.ejy(2004303502)
        }))
            firstNameScore += 0.4;

        if (TextSanitizer.EndsWithAny(str, new[]
        {
            StringTable.ejy(2004303509), StringTable.ejy(2004303590), StringTable.ejy(2004303595), StringTable.ejy(2004303612),
            StringTable.ejy(2004303553), StringTable.ejy(2004303570)
        }))
            lastNameScore += 0.4;

        if (TextSanitizer.EndsWithAny(str, new[] { StringTable.ejy(2004303143) }))
            lastNameScore += 0.4;

        return new Tuple<double, double>(firstNameScore, lastNameScore);
    }

    /// <summary>
    /// Both endings are compared case-insensitively under the invariant culture. The weights 10 and
    /// 12 are far above anything ScoreSuffix can return (at most 0.4 and 0.8).
    /// </summary>
    protected Tuple<double, double> ScoreEndings(string str)
    {
        double firstNameScore = 0;
        double lastNameScore = 0;
        if (str.EndsWith(StringTable.ejy(2004303146), StringComparison.InvariantCultureIgnoreCase))
            firstNameScore += 10;

        if (str.EndsWith(StringTable.ejy(2004303153), StringComparison.InvariantCultureIgnoreCase))
            lastNameScore += 12;

        return new Tuple<double, double>(firstNameScore, lastNameScore);
    }
    /// <summary>
    /// Метод вычисляет очки слова сгласно уговоренным правилам
    /// </summary>
    /// <param name="str">Строка</param>
    ///<returns>Часть имени</returns>
    NamePart CheckForNamePattern(string str)
    {
        // Three separate totals are built up, and every rule below only adds to them. Without a
        // 10-point bonus, the first-name rules add at most 2.9 and the last-name rules at most
        // 4.9. So any 10-point first-name bonus decides the result, and the fixed 3 for middle
        // name beats any first-name total that lacks such a bonus.
        double firstNameScore = 0;
        double middleNameScore = 0;
        double lastNameScore = 0;

        // This is the only rule that feeds the middle-name score: one matching ending from this
        // list adds 3.
        if (TextSanitizer.EndsWithAny(str, new[]
        {
            StringTable.ejy(2004303108), StringTable.ejy(2004303113), StringTable.ejy(2004303130), StringTable.ejy(2004303215)
        }))
            middleNameScore += 3;

        if (TextSanitizer.EndsWithAny(str, new[] { StringTable.ejy(2004303216) }))
            firstNameScore += 0.5;

        if (TextSanitizer.ContainsCharIgnoreCase(TextSanitizer.TakeLast(str, 1), StringTable.ejy(2004303175)))
            lastNameScore += 0.3;

        // A NicknameMap is created on every call. Its Matches looks the whole word up as a
        // dictionary key with the default case-sensitive comparer, so the capitalisation must
        // match a key exactly.
        if (new NicknameMap().Matches(str))
            lastNameScore += 0.4;

        // This EndsWith has no comparison argument, so it is case-sensitive and uses the current
        // culture. The same is true of the check at the next branch, unlike the invariant
        // ignore-case checks further down.
        if (str.EndsWith(StringTable.ejy(2004299957)) && TextSanitizer.SubstringFromEnd(str, 3, 1).EndsWith(StringTable.ejy(2004303268)))
        {
            firstNameScore += 0.5;
        }

        if (TextSanitizer.ContainsCharIgnoreCase(TextSanitizer.SubstringFromEnd(str, 2, 1), StringTable.ejy(2004303291)))
            lastNameScore += 0.3;

        // For this ending exactly one of three outcomes applies: 0.7 to the first name, 10 for the
        // three listed whole words, or otherwise 0.3 to the last name. The else-if that follows
        // runs only for words without this ending.
        if (str.EndsWith(StringTable.ejy(2004299948)))
        {
            if (string.Compare(TextSanitizer.SubstringFromEnd(str, 3, 2), StringTable.ejy(2004303254), StringComparison.InvariantCultureIgnoreCase) == 0)
                firstNameScore += 0.7;
            else if (TextSanitizer.EqualsAnyIgnoreCase(str, new[]
            {
                StringTable.ejy(2004303261), StringTable.ejy(2004303336), StringTable.ejy(2004303353)
            }))
                firstNameScore += 10;
            else
                lastNameScore += 0.3;
        }
        else if (TextSanitizer.ContainsCharIgnoreCase(TextSanitizer.TakeLast(str, 1), StringTable.ejy(2004303316)) &&
                 TextSanitizer.ContainsCharIgnoreCase(TextSanitizer.SubstringFromEnd(str, 2, 1), StringTable.ejy(2004303316)))
        {
            // This is reached only when the last two characters both pass the same character
            // check. A matching ending from this list then adds 0.25 to the last name.
            if (TextSanitizer.EndsWithAny(str, new[]
            {
                StringTable.ejy(2004302851), StringTable.ejy(2004302870), StringTable.ejy(2004302877), StringTable.ejy(2004302944),
                StringTable.ejy(2004299983), StringTable.ejy(2004302967), StringTable.ejy(2004302970), StringTable.ejy(2004302913),
                StringTable.ejy(2004302932)
            }))
                lastNameScore += 0.25;
        }

        if (str.EndsWith(StringTable.ejy(2004302939), StringComparison.InvariantCultureIgnoreCase) &&
            TextSanitizer.ContainsCharIgnoreCase(TextSanitizer.SubstringFromEnd(str, 4, 1), StringTable.ejy(2004303020)))
        {
            firstNameScore += 0.5;
        }

        // These whole words, matched ignoring case, get the 10-point first-name bonus regardless
        // of their ending.
        if (TextSanitizer.EqualsAnyIgnoreCase(str, new[]
        {
            StringTable.ejy(2004303025), StringTable.ejy(2004302978), StringTable.ejy(2004302997), StringTable.ejy(2004303076),
            StringTable.ejy(2004303095), StringTable.ejy(2004303044), StringTable.ejy(2004303059), StringTable.ejy(2004302626),
            StringTable.ejy(2004302643), StringTable.ejy(2004302596), StringTable.ejy(2004302613), StringTable.ejy(2004302688)
        }))
            firstNameScore += 10;

        if (str.EndsWith(StringTable.ejy(2004302719), StringComparison.InvariantCultureIgnoreCase) &&
            TextSanitizer.SubstringFromEnd(str, 3, 1).Equals(StringTable.ejy(2004300479), StringComparison.InvariantCultureIgnoreCase))
            lastNameScore += 0.4;

        // The length test comes before the SubstringFromEnd call, and && stops evaluating at the
        // first false operand. Words of two characters or fewer therefore never reach that call
        // and get nothing here.
        if (str.EndsWith(StringTable.ejy(2004302658), StringComparison.InvariantCultureIgnoreCase) && str.Length > 2 &&
            !TextSanitizer.ContainsCharIgnoreCase(TextSanitizer.SubstringFromEnd(str, 3, 1), StringTable.ejy(2004302665)))
            lastNameScore += 0.4;

        // The two listed whole words are kept out of the 0.4 last-name score for this ending.
        if (str.EndsWith(StringTable.ejy(2004302684), StringComparison.InvariantCultureIgnoreCase))
        {
            if (!TextSanitizer.EqualsAnyIgnoreCase(str, new[] { StringTable.ejy(2004302755), StringTable.ejy(2004302768) }))
                lastNameScore += 0.4;
        }

        // Every word with this ending scores something. If the SubstringFromEnd(str, 3, 1) check
        // passes, the first name gets 0.3; otherwise the last name gets 0.4.
        if (str.EndsWith(StringTable.ejy(2004302721), StringComparison.InvariantCultureIgnoreCase))
        {
            if (TextSanitizer.ContainsCharIgnoreCase(TextSanitizer.SubstringFromEnd(str, 3, 1), StringTable.ejy(2004302740)))
                firstNameScore += 0.3;
            else
                lastNameScore += 0.4;
        }

        // For this ending, the first name gets 10 if the final seven characters (TakeLast(str, 7))
        // or the whole word match a listed entry. Any other word with this ending adds 0.4 to the
        // last name.
        if (str.EndsWith(StringTable.ejy(2004303590), StringComparison.InvariantCultureIgnoreCase))
        {
            if (TextSanitizer.EqualsAnyIgnoreCase(TextSanitizer.TakeLast(str, 7), new[] { StringTable.ejy(2004302823), StringTable.ejy(2004302832) }))
                firstNameScore += 10;
            else if (TextSanitizer.EqualsAnyIgnoreCase(str, new[]
            {
                StringTable.ejy(2004302797), StringTable.ejy(2004302372), StringTable.ejy(2004302399), StringTable.ejy(2004302344),
                StringTable.ejy(2004302433), StringTable.ejy(2004302462), StringTable.ejy(2004302413), StringTable.ejy(2004302424),
                StringTable.ejy(2004302513), StringTable.ejy(2004302476), StringTable.ejy(2004302489), StringTable.ejy(2004302582),
                StringTable.ejy(2004302529), StringTable.ejy(2004302556), StringTable.ejy(2004302135), StringTable.ejy(2004302080),
                StringTable.ejy(2004302111), StringTable.ejy(2004302188), StringTable.ejy(2004302207)
            }))
                firstNameScore += 10;
            else
                lastNameScore += 0.4;
        }

        if (str.EndsWith(StringTable.ejy(2004302158), StringComparison.InvariantCultureIgnoreCase))
            firstNameScore += 0.4;

        // These lists reuse several entries from ScoreSuffix and extend them. This block and the
        // two after it each add 0.4 once if any of their entries matches, so together they give at
        // most 1.2.
        if (TextSanitizer.EndsWithAny(str, new[]
        {
            StringTable.ejy(2004299924), StringTable.ejy(2004303424), StringTable.ejy(2004303447), StringTable.ejy(2004303521),
            StringTable.ejy(2004303540), StringTable.ejy(2004303547), StringTable.ejy(2004303502), StringTable.ejy(2004302161),
            StringTable.ejy(2004302244), StringTable.ejy(2004302251), StringTable.ejy(2004302270), StringTable.ejy(2004302213),
            StringTable.ejy(2004303143), StringTable.ejy(2004302216), StringTable.ejy(2004302239), StringTable.ejy(2004302306),
            StringTable.ejy(2004302313), StringTable.ejy(2004302332), StringTable.ejy(2004302275), StringTable.ejy(2004302294),
            StringTable.ejy(2004302301)
        }))
            lastNameScore += 0.4;

        if (TextSanitizer.EndsWithAny(str, new[]
        {
            StringTable.ejy(2004303509), StringTable.ejy(2004303595), StringTable.ejy(2004303612), StringTable.ejy(2004303553),
            StringTable.ejy(2004301856), StringTable.ejy(2004301877), StringTable.ejy(2004301830), StringTable.ejy(2004301835),
            StringTable.ejy(2004301852), StringTable.ejy(2004301921), StringTable.ejy(2004301938), StringTable.ejy(2004301895),
            StringTable.ejy(2004301896), StringTable.ejy(2004301917), StringTable.ejy(2004301998), StringTable.ejy(2004302003),
            StringTable.ejy(2004301956), StringTable.ejy(2004301961)
        }))
            lastNameScore += 0.4;

        if (TextSanitizer.EndsWithAny(str, new[] { StringTable.ejy(2004301978) }))
            lastNameScore += 0.4;

        // Ties are settled in the order of the checks: first name, then last name, with middle
        // name returned only when neither matches the maximum. A word no rule touches has all
        // three scores at 0 and comes back as FirstName. Scores of first 0.5, middle 0, last 0.5
        // also give FirstName.
        double maxScore = Math.Max(Math.Max(firstNameScore, middleNameScore), lastNameScore);
        if (DoubleComparison.AlmostEqual(firstNameScore, maxScore))
            return NamePart.FirstName;
        if (DoubleComparison.AlmostEqual(lastNameScore, maxScore))
            return NamePart.LastName;
        return NamePart.MiddleName;
    }

    /// <summary>
    /// Null or empty values are skipped. Each call overwrites the chosen property, so when two
    /// inputs are classified as the same part, the later one wins and the earlier one is dropped.
    /// </summary>
    void CheckValueAndAppend(ParsedAuthorName result, string value)
    {
        if (String.IsNullOrEmpty(value))
            return;
        var part = CheckForNamePattern(value);

        switch (part)
        {
            case NamePart.LastName:
                {
                    result.LastName = value;
                    break;
                }
            case NamePart.MiddleName:
                {
                    result.MiddleName = value;
                    break;
                }
            case NamePart.FirstName:
                {
                    result.FirstName = value;
                    break;
                }
        }
    }
    #region Methods
    /// <summary>
    /// Reclassifies the base parser's three pieces by content alone, ignoring which slot the base
    /// put them in. Because the order is first, middle, last, the base last name wins any clash.
    /// For example, if the first and last pieces both score as LastName, result.LastName holds the
    /// last piece and FirstName stays as ParsedAuthorName sets it.
    /// </summary>
    public override IAuthorNameParts Parse(string fullname)
    {
        var name = base.Parse(fullname);
        var result = new ParsedAuthorName();
        CheckValueAndAppend(result, name.FirstName);
        CheckValueAndAppend(result, name.MiddleName);
        CheckValueAndAppend(result, name.LastName);
        // Nickname, suffix and prefix skip the scoring and are copied across unchanged.
        result.NickName = name.NickName;
        result.Suffix = name.Suffix;
        result.Prefix = name.Prefix;
        return result;
    }
    #endregion

    #region Nested types
    private enum NamePart
    {
        FirstName = 0,
        MiddleName = 1,
        LastName = 2
    }

    /// <summary>
    /// Matches only when the whole text equals one of its words, compared ordinally and ignoring
    /// case. A word that merely contains or ends with an entry does not match.
    /// </summary>
    private sealed class ScoredWordSet : ScoredMatcher
    {
        private readonly string[] words;

        public ScoredWordSet(double score, string[] values)
            : base(score)
        {
            words = values;
        }

        public ScoredWordSet(double score, string value)
            : base(score)
        {
            words = value.Split();
        }

        public override bool Matches(string text)
        {
            return words.Contains(text, StringComparer.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Passes 0.4 to the ScoredMatcher base. On a match, CheckForNamePattern adds its own literal
    /// 0.4 rather than reading that base value.
    /// </summary>
    private sealed class NicknameMap : ScoredMatcher
    {
        public NicknameMap()
            : base(0.4)
        {
        }

        /// <summary>
        /// This is static, so it is built once and shared by every NicknameMap instance. The
        /// collection initializer calls Add, so a repeated key would throw when the type is
        /// initialised.
        /// </summary>
        private static readonly Dictionary<string, string> Nicknames = new Dictionary<string, string>
        {
            { StringTable.ejy(2004300479), StringTable.ejy(2004300420) },
            { StringTable.ejy(2004300519), StringTable.ejy(2004300479) },
            { StringTable.ejy(2004300524), StringTable.ejy(2004300533) },
            { StringTable.ejy(2004300536), StringTable.ejy(2004300479) },
            { StringTable.ejy(2004300481), StringTable.ejy(2004300502) },
            { StringTable.ejy(2004300509), StringTable.ejy(2004300066) },
            { StringTable.ejy(2004300091), StringTable.ejy(2004300066) },
            { StringTable.ejy(2004300032), StringTable.ejy(2004300479) },
            { StringTable.ejy(2004300041), StringTable.ejy(2004300062) },
            { StringTable.ejy(2004300159), StringTable.ejy(2004300100) },
            { StringTable.ejy(2004300107), StringTable.ejy(2004300112) },
            { StringTable.ejy(2004300197), StringTable.ejy(2004300202) },
            { StringTable.ejy(2004300217), StringTable.ejy(2004300174) },
            { StringTable.ejy(2004300179), StringTable.ejy(2004300184) },
            { StringTable.ejy(2004300271), StringTable.ejy(2004300276) },
            { StringTable.ejy(2004300225), StringTable.ejy(2004300225) },
            { StringTable.ejy(2004300246), StringTable.ejy(2004300255) },
            { StringTable.ejy(2004299816), StringTable.ejy(2004299825) },
            { StringTable.ejy(2004299776), StringTable.ejy(2004299785) },
            { StringTable.ejy(2004299802), StringTable.ejy(2004299875) },
            { StringTable.ejy(2004299892), StringTable.ejy(2004300533) },
            { StringTable.ejy(2004299901), StringTable.ejy(2004300479) },
            { StringTable.ejy(2004299842), StringTable.ejy(2004300479) },
            { StringTable.ejy(2004299851), StringTable.ejy(2004300479) },
            { StringTable.ejy(2004299856), StringTable.ejy(2004299865) },
            { StringTable.ejy(2004299948), StringTable.ejy(2004299957) },
            { StringTable.ejy(2004299957), StringTable.ejy(2004299962) }
        };

        public override bool Matches(string text)
        {
            return Nicknames.ContainsKey(text);
        }
    }
    #endregion
}
