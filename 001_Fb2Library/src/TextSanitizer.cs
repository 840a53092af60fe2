using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Определяет строковые расширения.
/// </summary>
internal static class TextSanitizer
{
    /// <summary>
    /// Символы кириллицы, имеющие кодировку UTF-8.
    /// </summary>
    private static readonly Dictionary<char, string> TransliterationMap;

    /// <summary>
    /// Недопустимые символы для имени файла.
    /// </summary>
    private static readonly Regex InvalidFileNameCharsRegex;

    /// <summary>
    /// Управляющие символы.
    /// 
    /// http://ru.wikipedia.org/wiki/Управляющие_символы
    /// 
    /// </summary>
    private static readonly Regex ControlCharsRegex;

    private static readonly Regex EdgeSymbolsRegex;

    private static readonly Regex InnerSymbolsRegex;

    /// <summary>
    /// Инициализирует статические данные расширения.
    /// </summary>
    static TextSanitizer()
    {
        // Covers C0 control codes except line feed (000A) and carriage return (000D); ToSlug turns
        // each one into a hyphen.
        ControlCharsRegex = new Regex(@"[\u0000-\u0009\u000B\u000C\u000E-\u001F]", RegexOptions.Compiled);
        EdgeSymbolsRegex = new Regex(@"\P{L}\P{N}(-*\P{L}\P{N})*\P{L}\P{N}", RegexOptions.Compiled); // Удаление лишних не буквениых и не цифровых символов в начале и в конце строки.
        InnerSymbolsRegex = new Regex(@"(?<=--?)\P{L}\P{M}*\P{L}", RegexOptions.Compiled); // Удаление лишних не буквениых и не цифровых символов в начале и в конце строки.

        // Keys are single characters, so case is handled per entry: the upper-case letters map to
        // upper-case Latin text.
        TransliterationMap = new Dictionary<char, string>(75)
                          {
                              {'а', @"a"},
                              {'б', @"b"},
                              {'в', @"v"},
                              {'г', @"g"},
                              {'д', @"d"},
                              {'е', @"e"},
                              {'ж', @"zh"},
                              {'з', @"z"},
                              {'и', @"i"},
                              {'й', @"j"},
                              {'к', @"k"},
                              {'л', @"l"},
                              {'м', @"m"},
                              {'н', @"n"},
                              {'о', @"o"},
                              {'п', @"p"},
                              {'р', @"r"},
                              {'с', @"s"},
                              {'т', @"t"},
                              {'у', @"u"},
                              {'ф', @"f"},
                              {'х', @"h"},
                              {'ц', @"ts"},
                              {'ч', @"ch"},
                              {'ш', @"sh"},
                              {'щ', @"w"},
                              {'ъ', @"'"},
                              {'ы', @"y"},
                              {'ь', @""},
                              {'э', @"e"},
                              {'ю', @"yu"},
                              {'я', @"ya"},
                              {'і', @"i"},
                              {'ґ', @"g"},
                              {'ё', @"yo"},
                              {'є', @"e"},
                              {'ї', @"y"},
                              {'№', @"#"},
                              {'А', @"A"},
                              {'Б', @"B"},
                              {'В', @"V"},
                              {'Г', @"G"},
                              {'Д', @"D"},
                              {'Е', @"E"},
                              {'Ж', @"ZH"},
                              {'З', @"Z"},
                              {'И', @"I"},
                              {'Й', @"J"},
                              {'К', @"K"},
                              {'Л', @"L"},
                              {'М', @"M"},
                              {'Н', @"N"},
                              {'О', @"O"},
                              {'П', @"P"},
                              {'Р', @"R"},
                              {'С', @"S"},
                              {'Т', @"T"},
                              {'У', @"U"},
                              {'Ф', @"F"},
                              {'Х', @"H"},
                              {'Ц', @"TS"},
                              {'Ч', @"CH"},
                              {'Ш', @"SH"},
                              {'Щ', @"W"},
                              {'Ъ', @"'"},
                              {'Ы', @"Y"},
                              {'Ь', @""},
                              {'Э', @"E"},
                              {'Ю', @"YU"},
                              {'Я', @"YA"},
                              {'І', @"I"},
                              {'Ґ', @"G"},
                              {'Ё', @"YO"},
                              {'Є', @"E"},
                              {'Ї', @"Y"}
                          };

        var invalidChars = Path.GetInvalidFileNameChars();
        var list = new List<string>(invalidChars.Length);

        foreach (var invalidChar in invalidChars)
        {
            // The directory separator is left out of the set, so a value cleaned by this regex may
            // still hold it.
            if (invalidChar != Path.DirectorySeparatorChar)
            {
                if (char.IsControl(invalidChar))
                {
                    list.Add(String.Format(@"\u{0:x4}", (int)invalidChar));
                }
                else
                {
                    list.Add(Regex.Escape(invalidChar.ToString()));
                }
            }
        }

        // Because the items are joined with "|" inside one character class, the "|" character is
        // matched as well.
        InvalidFileNameCharsRegex = new Regex(@"[" + String.Join(@"|", list.ToArray()) + @"]");
    }

    /// <summary>
    /// Метод-обертка для обращения к символам строки.
    /// </summary>
    /// <param name="source">Исходная строка.</param>
    /// <param name="index">Индекса символа строки.</param>
    /// <returns>Символ строки.</returns>
    private static char CharAtOrDefault(string source, int index)
    {
        // Reading past the end returns '\0', which is not lower case, so a capital in the last
        // position keeps its all-caps mapping.
        return index < source.Length ? source[index] : '\0';
    }

    /// <summary>
    /// Сделать первую букву строки прописной.
    /// </summary>
    /// <param name="value">Значение.</param>
    /// <returns>Новое значение.</returns>
    public static string CapitalizeFirst(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }

        // Only the first character changes and the rest keeps its case; null and empty input is
        // returned unchanged.
        return value.Substring(0, 1).ToUpperInvariant() + value.Substring(1);
    }

    /// <summary>
    /// Удаляет последовательности одинаковых символов.
    /// </summary>
    /// <param name="source">Исходная строка.</param>
    /// <param name="ch">Символ между которым происходит сравнение.</param>
    /// <returns>Очищенная строка.</returns>
    public static string CollapseRepeats(string source, char ch)
    {
        if (source == null)
        {
            throw new ArgumentNullException(@"source");
        }

        // Strings of zero or one character cannot hold a repeat and are returned as they are.
        if (source.Length <= 1)
        {
            return source;
        }

        var sb = new StringBuilder(source.Length);

        var currentChar = source[0];
        sb.Append(currentChar);

        for (int i = 1; i < source.Length; i++)
        {
            var newChar = source[i];
            // Only runs of the given character are collapsed; repeats of any other character are
            // kept, so with ' ' the text "a  bb" becomes "a bb".
            if (currentChar != newChar || newChar != ch)
            {
                sb.Append(newChar);
                currentChar = newChar;
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Транслитерирует строку.
    /// </summary>
    /// <param name="source">Исходная строка.</param>
    /// <returns>Результат.</returns>
    public static string Transliterate(string source)
    {
        if (source == null)
        {
            throw new ArgumentNullException(@"source");
        }

        var result = new StringBuilder(source.Length);

        for (int i = 0; i < source.Length; i++)
        {
            // Characters missing from the map, Latin letters and digits included, are copied
            // unchanged.
            if (TransliterationMap.ContainsKey(source[i]))
            {
                // A capital followed by a lower-case letter is written in title case, so "Жанна"
                // becomes "Zhanna", while an all-caps "ЖАННА" keeps "ZHANNA".
                if (char.IsUpper(source[i])
                    && char.IsLower(CharAtOrDefault(source, i + 1)))
                {
                    result.Append(CapitalizeFirst(TransliterationMap[source[i]].ToLowerInvariant()));
                }
                else
                {
                    result.Append(TransliterationMap[source[i]]);
                }
            }
            else
            {
                result.Append(source[i]);
            }
        }

        return result.ToString();
    }

    /// <summary>
    /// Очишает строку будущего имени файла.
    /// </summary>
    /// <param name="value">Значение.</param>
    /// <returns>Очищенная строка.</returns>
    public static string SanitizeName(string value)
    {
        return SanitizeText(value, false);
    }

    /// <summary>
    /// Очишает строку будущего имени файла.
    /// </summary>
    /// <param name="value">Значение.</param>
    /// <param name="hurl">Нужно ли преобразовывать кириллические строки для имени файла.</param>
    /// <returns>Очищенная строка.</returns>
    public static string SanitizeText(string value, bool hurl)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }

        // Замена символов управления.
        var refactor = Regex.Replace(value, @"[^\S ]", @" ");
        refactor = refactor.Replace('«', '\'');
        refactor = refactor.Replace('»', '\'');
        refactor = refactor.Replace('–', '-');
        refactor = refactor.Replace('—', '-');

        // The extra URL pass removes every character outside the listed set and then collapses the
        // spaces it leaves.
        if (hurl)
        {
            // Замещение очистка строки HURLом.
            refactor = Regex.Replace(refactor, @"[^%/#?&=+|.\w\s-/#%?=~_|$@-]+", string.Empty);

            // Замена множествнных пробелов на единственные.
            refactor = CollapseRepeats(refactor, ' ');
        }

        // Очистка от всех специфических для файловой системы символов.
        refactor = InvalidFileNameCharsRegex.Replace(refactor, string.Empty);

        // Удаление управляющих символов.
        refactor = Regex.Replace(refactor, @"[\x00-\x1F]", string.Empty);

        // Удаление несозданных символов Unicode.
        refactor = Regex.Replace(refactor, @"[\uD800-\uDFFF\uF000-\uF8FF\uFFF0-\uFFF8\uFFFE\uFFFF]", string.Empty);

        // Trimming comes last because the removals above can leave spaces at either end.
        refactor = refactor.Trim();

        return refactor;
    }

    /// <summary>
    /// Обрезает строку до указанной длины.
    /// </summary>
    /// <param name="source">Исходная строка.</param>
    /// <param name="maxLength">Максимальная длина.</param>
    /// <returns>Результат.</returns>
    public static string Truncate(string source, int maxLength)
    {
        if (string.IsNullOrEmpty(source))
        {
            return source;
        }

        // Strings shorter than maxLength come back as the same instance; otherwise exactly
        // maxLength characters are kept.
        if (source.Length < maxLength)
        {
            return source;
        }

        var length = Math.Min(source.Length, maxLength);
        var result = source.Substring(0, length);

        return result;
    }

    /// <summary>
    /// Удаляет из строки символы, недопустимые в имени файла.
    /// </summary>
    /// <param name="value">Значение.</param>
    /// <returns>Очищенная строка.</returns>
    public static string RemoveInvalidFileChars(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }
        
        return InvalidFileNameCharsRegex.Replace(value, string.Empty);
    }

    /// <summary>
    /// Определяет схожесть двух строк
    /// </summary>
    /// <param name="source">Строка-оригинал </param>
    /// <param name="target">Строка-сравнение с оригиналом</param>
    /// <returns>Результат.</returns>
    public static int LevenshteinDistance(string source, string target)
    {
        if (source == null)
        {
            source = string.Empty;
        }

        if (target == null)
        {
            target = string.Empty;
        }

        // An empty side needs one insertion per character of the other side; after the null checks
        // above, null counts as empty.
        if (source.Length == 0 || target.Length == 0)
        {
            return Math.Max(source.Length, target.Length);
        }

        // Cell [i, j] holds the distance between the first i characters of source and the first j
        // characters of target, which is why both sizes are one larger than the strings.
        var topLine = new int[source.Length + 1, target.Length + 1];

        // Turning a prefix into an empty string takes as many deletions as it has characters, so
        // the first column counts up from zero.
        for (int i = 0; i <= source.Length; i++)
        {
            topLine[i, 0] = i;
        }

        for (int j = 0; j <= target.Length; j++)
        {
            topLine[0, j] = j;
        }

        for (int i = 1; i <= source.Length; i++)
        {
            for (int rec = 1; rec <= target.Length; rec++)
            {
                var weight = source[i - 1] == target[rec - 1] ? 0 : 1;

                // Each cell is the cheapest of a deletion, an insertion, or a substitution that
                // costs nothing when the two characters match.
                topLine[i, rec] = Math.Min(Math.Min(topLine[i - 1, rec] + 1, topLine[i, rec - 1] + 1), topLine[i - 1, rec - 1] + weight);

                // Adjacent swaps count as one edit, so "ab" against "ba" gives 1 instead of the 2
                // that plain insert, delete and replace would give.
                if (i > 1 && rec > 1 && source[i - 1] == target[rec - 2] && source[i - 2] == target[rec - 1])
                {
                    topLine[i, rec] = Math.Min(topLine[i, rec], topLine[i - 2, rec - 2] + weight);
                }
            }
        }

        return topLine[source.Length, target.Length];
    }

    /// <summary>
    /// Метод, в ходе выполнения производящий подсчет длины последовательности двух строк.
    /// </summary>
    /// <param name="source">Первая строка.</param>
    /// <param name="target">Вторая строка.</param>
    /// <returns>Результат.</returns>
    public static int LongestCommonSubstringLength(string source, string target)
    {
        if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(target))
        {
            return 0;
        }

        // The result is the length of the longest contiguous run shared by both strings, not of a
        // subsequence; it is 0 when either string is null or empty.
        var commonMetrix = new int[source.Length, target.Length];
        var maxLength = 0;

        for (var i = 0; i < source.Length; i++)
        {
            for (int j = 0; j < target.Length; j++)
            {
                // A mismatch ends any common run here, so the next matching pair starts again from
                // 1.
                if (source[i] != target[j])
                {
                    commonMetrix[i, j] = 0;
                }
                else
                {
                    if (i == 0 || j == 0)
                    {
                        commonMetrix[i, j] = 1;
                    }
                    else
                    {
                        // A run grows only when the characters before both positions matched as
                        // well, so for "abcd" and "xbcy" the cell at 'c' holds 2.
                        commonMetrix[i, j] = 1 + commonMetrix[i - 1, j - 1];
                    }

                    if (commonMetrix[i, j] > maxLength)
                    {
                        maxLength = commonMetrix[i, j];
                    }
                }
            }
        }

        return maxLength;
    }

    /// <summary>
    /// Соединить.
    /// </summary>
    /// <typeparam name="T">Тип.</typeparam>
    /// <param name="separator">Разделитель.</param>
    /// <param name="value">Значение.</param>
    /// <returns>Строка.</returns>
    public static string JoinAll<T>(string separator, List<T> value)
    {
        if (value == null)
        {
            throw new ArgumentNullException(@"value");
        }

        return JoinRange<T>(separator, value, 0, value.Count);
    }

    /// <summary>
    /// Соединить.
    /// </summary>
    /// <typeparam name="T">Тип.</typeparam>
    /// <param name="separator">Разделитель.</param>
    /// <param name="value">Значение.</param>
    /// <param name="startIndex">Номер элемента, с которого начнется объединение.</param>
    /// <param name="count">Количество объединяемых элементов массива.</param>
    /// <returns>Строка.</returns>
    public static string JoinRange<T>(string separator,
        List<T> value,
        int startIndex,
        int count)
    {
        if (separator == null)
        {
            separator = string.Empty;
        }
        
        if (value == null)
        {
            throw new ArgumentNullException(@"value");
        }
        
        if (startIndex < 0)
        {
            throw new ArgumentOutOfRangeException(@"startIndex");
        } 
        
        if (count < 0)
        {
            throw new ArgumentOutOfRangeException(@"count");
        }

        // Written as a subtraction so that a large startIndex plus count cannot overflow; the
        // checks above ensure both are non-negative.
        if (startIndex > value.Count - count)
        {
            throw new ArgumentOutOfRangeException(@"startIndex");
        }
        
        if (count == 0)
        {
            return String.Empty;
        }
        
        var num = 0;
        var num2 = (startIndex + count) - 1;
        // The first pass adds up the text lengths of the items so that the builder is allocated
        // only once; null items count as zero.
        for (var i = startIndex; i <= num2; i++)
        {
            if (value[i] != null)
            {
                num += value[i].ToString().Length;
            }
        }

        num += (count - 1)*separator.Length;

        // A negative total means the int sum overflowed, and this is reported as
        // OutOfMemoryException.
        if ((num < 0) || ((num + 1) < 0))
        {
            throw new OutOfMemoryException();
        }
        
        // When every item and the separator are empty, the result is empty without building
        // anything.
        if (num == 0)
        {
            return String.Empty;
        }

        var builder = new StringBuilder(num);
        builder.Append(value[startIndex]);
        for (var j = startIndex + 1; j <= num2; j++)
        {
            builder.Append(separator);
            builder.Append(value[j]);
        }

        return builder.ToString();
    }

    /// <summary>
    /// Соединить.
    /// </summary>
    /// <typeparam name="T">Тип.</typeparam>
    /// <param name="separator">Разделитель.</param>
    /// <param name="values">Значение.</param>
    /// <returns>Строка.</returns>
    public static string JoinItems<T>(string separator, IEnumerable<T> values)
    {
        if (separator == null)
        {
            separator = string.Empty;
        }

        if (values == null)
        {
            throw new ArgumentNullException(@"values");
        }
        
        var builder = new StringBuilder();
        var isFirst = true;

        foreach (var value in values)
        {
            // The separator is written only between items, so an empty sequence gives "" and a
            // single item gives that item with no separator.
            if (isFirst)
            {
                builder.Append(value);
                isFirst = false;
                continue;
            }

            builder.Append(separator);
            builder.Append(value);
        }

        return builder.ToString();
    }

    /// <summary>
    /// Соединить.
    /// </summary>
    /// <typeparam name="T">Тип.</typeparam>
    /// <param name="separator">Разделитель.</param>
    /// <param name="values">Значение.</param>
    /// <param name="converter">Преобразователь.</param>
    /// <returns>Строка.</returns>
    public static string JoinSelected<T>(string separator, IEnumerable<T> values, Converter<T, string> converter)
    {
        if (separator == null)
        {
            separator = string.Empty;
        }
        
        if (values == null)
        {
            throw new ArgumentNullException(@"values");
        }
        
        if (converter == null)
        {
            throw new ArgumentNullException(@"converter");
        }
        
        var builder = new StringBuilder();
        var isFirst = true;

        foreach (var value in values)
        {
            if (isFirst)
            {
                builder.Append(converter(value));
                isFirst = false;
                continue;
            }

            builder.Append(separator);
            builder.Append(converter(value));
        }
        
        return builder.ToString();
    }

    /// <summary>
    /// Возвращает null если строка содержит пустое либо null значеnие.
    /// </summary>
    /// <param name="current">Исходная строка.</param>
    /// <returns>Результат.</returns>
    public static string NullIfEmpty(this string current)
    {
        if (string.IsNullOrEmpty(current))
        {
            return null;
        }

        return current;
    }

    /// <summary>
    /// Преобразование строки в двоичный формат.
    /// </summary>
    /// <param name="s">Строка для преобразования в байты.</param>
    /// <returns>Набор байтов.</returns>
    public static byte[] DecodeBase64(string s)
    {
        var charsLength = (s == null) ? 0 : s.Length;
        if (charsLength == 0)
        {
            return new byte[0];
        }

        var padding = 0;
        // A trailing "==" means the last group holds one byte and a single "=" means it holds two,
        // so the array is shortened by the same count.
        if (charsLength > 2 && s[charsLength - 2] == '=')
        {
            padding = 2;
        }
        else if (charsLength > 1 && s[charsLength - 1] == '=')
        {
            padding = 1;
        }

        // Each group of four characters becomes three bytes; for 8 characters this gives 2 groups,
        // 6 bytes, and 4 bytes when the input ends in "==".
        var groups = ((charsLength - 1) / 4) + 1;
        var totalBytes = groups * 3;

        // Allocate as many array elements as we'll need, minus padding bytes.
        byte[] retArr = new byte[totalBytes - padding];

        for (var i = 0; i < groups; i++)
        {
            var lastGroup = i == (groups - 1);
            var b1IsEq = false;
            var b2IsEq = false;
            var maskBits = false;

            if (lastGroup)
            {
                b1IsEq = padding == 2;
                maskBits = padding > 0;
            }
            var pos = i * 4;
            // All four characters of every group are read, so the input length has to be a
            // multiple of four.
            var b1 = DecodeBase64Char(s[pos]);
            var b2 = DecodeBase64Char(s[pos + 1]);
            var b3 = DecodeBase64Char(s[pos + 2]);
            var b4 = DecodeBase64Char(s[pos + 3]);

            // The first byte takes all six bits of b1 and the top two bits of b2.
            byte ret = (byte)(b1 << 2);

            var temp = (byte)((b2 & 0x30) >> 4);

            // and move it into ret.
            temp += ret;

            // next, get the four buts at the end of b2
            ret = (byte)((b2 & 0x0f) << 4);

            // put in b3
            var temp2 = (byte)((b3 & 0x3c) >> 2);

            // and add this to ret.
            temp2 += ret;

            // Put two bits on end from b3 and mask off the front six
            ret = (byte)((b3 & 0x03) << 6);

            // add all six bits to ret
            var temp3 = b4;

            temp3 += ret;

            pos = i * 3;
            retArr[pos] = temp;

            // In the last group, bytes that padding makes empty are not written, because the array
            // was sized without them.
            if (!b1IsEq)
            {
                retArr[pos + 1] = temp2;
            }

            if (!maskBits)
            {
                retArr[pos + 2] = temp3;
            }
        }
        return retArr;
    }

    /// <summary>
    /// Преобразование символа в единицу кодирования.
    /// </summary>
    /// <param name="ch">Символ.</param>
    /// <returns>Код символа.</returns>
    private static byte DecodeBase64Char(char ch)
    {
        // "=" decodes as zero so that a padded group still shifts and adds in the usual way.
        if (ch == '=')
        {
            return 0;
        } 
        if (ch >= 'A' && ch <= 'Z')
        {
            return (byte)(ch - 'A');
        } 
        if (ch >= 'a' && ch <= 'z')
        {
            return (byte)(ch - 'a' + 26);
        }
        if (ch >= '0' && ch <= '9')
        {
            return (byte)(ch - '0' + 52);
        } 
        if (ch == '+')
        {
            return 62;
        }
        if (ch == '/')
        {
            return 63;
        }

        // Any character outside the standard base64 alphabet, including whitespace and line
        // breaks, stops decoding with a FormatException.
        throw new FormatException();
    }

    /// <summary>
    /// Удаляет пробелы и разделители строк из строки.
    /// </summary>
    /// <param name="line">Исходная строка.</param>
    /// <returns>Полученная строка.</returns>
    public static string RemoveWhitespace(string line)
    {
        var sb = new StringBuilder();

        for (int i = 0; i < line.Length; i++)
        {
            // Only spaces, line feeds and carriage returns are removed; tabs and other whitespace
            // are kept.
            if (line[i] != ' ' && line[i] != '\n' && line[i] != '\r')
            {
                sb.Append(line[i]);
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Удаляет диакритические знаки из строки.
    /// </summary>
    /// <param name="source">Строка-источник</param>
    /// <returns>Результат.</returns>
    public static string RemoveDiacritics(string source)
    {
        if (string.IsNullOrEmpty(source))
        {
            return source;
        }
        
        // Whitespace at both ends is trimmed as well; null and empty input is returned unchanged.
        source = source.Trim();

        // Normalize the string to the FormD normalized form.
        var normalizedString = source.Normalize(NormalizationForm.FormD);

        var strBuilder = new StringBuilder(normalizedString.Length);

        for (var i = 0; i < normalizedString.Length; i++)
        {
            var c = normalizedString[i];
            // FormD splits a letter from its accents, and dropping the non-spacing marks leaves
            // the base letter, so "é" becomes "e".
            if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
            {
                strBuilder.Append(c);
            }
        }
        return strBuilder.ToString();
    }

    /// <summary>
    /// Генерирует код строки для использования в адресной строке.
    /// </summary>
    /// <param name="value">Значение, которое необходимо преобразовать в код.</param>
    /// <returns>Результат.</returns>
    public static string ToSlug(string value)
    {
        // Transliteration runs before lower-casing because the map decides its output case from
        // the original capitals; null input throws here.
        value = Transliterate(value);
        value = value.ToLowerInvariant();
        // Letters are composed again after the marks are removed so that the regexes below see
        // single characters.
        value = RemoveDiacritics(value).Normalize(NormalizationForm.FormC);

        value = ControlCharsRegex.Replace(value, @"-");
        value = EdgeSymbolsRegex.Replace(value, string.Empty);
        value = InnerSymbolsRegex.Replace(value, @"-");

        // Hyphens that the replacements leave at either end are trimmed.
        return value.Trim('-');
    }

    /// <summary>
    /// Определяет, завершается ли строка значением из переданного массива строк.
    /// </summary>
    /// <param name="curr">Исходная строка.</param>
    /// <param name="source">Массив строк.</param>
    /// <returns>true, если строка завершается одной из подстрок из списка, в противном случае - false.</returns>
    public static bool EndsWithAny(this string curr, string[] source)
    {
        for (int i = 0; i < source.Length; i++)
        {
            // The first suffix that matches, ignoring case under the invariant culture, returns
            // true; an empty array gives false.
            if (curr.EndsWith(source[i], StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Определяет, совпадает ли строка без учета регистра с одним из значений переданного массива строк.
    /// </summary>
    /// <param name="curr">Исходная строка.</param>
    /// <param name="source">Массив строк.</param>
    /// <returns>true, если строка совпадает с одной из строк списка, в противном случае - false.</returns>
    public static bool EqualsAnyIgnoreCase(this string curr, string[] source)
    {
        for (int i = 0; i < source.Length; i++)
        {
            if (string.Compare(curr, source[i], StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Определяет, совпадает ли строка без учета регистра с одним из символов переданной строки.
    /// </summary>
    /// <param name="curr">Исходная строка.</param>
    /// <param name="source">Набор символов.</param>
    /// <returns>true, если строка совпадает с одним из символов, в противном случае - false.</returns>
    public static bool ContainsCharIgnoreCase(this string curr, string source)
    {
        for (int i = 0; i < source.Length; i++)
        {
            // The whole string is compared with each single character, so only a one-character
            // string can match.
            if (string.Compare(curr, new string(source[i], 1), StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Возвращает указанное количество последних символов строки.
    /// </summary>
    /// <param name="source">Исходная строка.</param>
    /// <param name="startIndex">Количество символов от конца строки.</param>
    /// <returns>Результат.</returns>
    public static string TakeLast(this string source, int startIndex)
    {
        // The argument counts characters from the end; "report".TakeLast(3) gives "ort".
        return source.Substring(source.Length - startIndex);
    }

    /// <summary>
    /// Возвращает подстроку, отсчитывая начальную позицию от конца строки.
    /// </summary>
    /// <param name="source">Исходная строка.</param>
    /// <param name="startIndex">Позиция начала подстроки, отсчитываемая от конца строки.</param>
    /// <param name="length">Длина подстроки.</param>
    /// <returns>Результат.</returns>
    public static string SubstringFromEnd(this string source, int startIndex, int length)
    {
        // Start is counted back from the end: "abcdef".SubstringFromEnd(4, 2) gives "cd".
        return source.Substring(source.Length - startIndex, length);
    }
}
