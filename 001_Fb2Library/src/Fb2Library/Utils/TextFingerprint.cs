/*
 * Builds a frequency profile of letter n-grams, one to five characters long, either from raw text
 * or from a saved listing, and compares two profiles by how far apart their n-grams rank. Each
 * constructor fills ngrams first and then copies it into entries, which keeps the pairs sorted by
 * falling count for GetRank and Distance to read. Only ngrams is serialized, and entries is
 * rebuilt from it on load.
 */
namespace Fb2Library.Utils
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Runtime.Serialization;
  using System.Text.RegularExpressions;

  [Serializable]
  internal sealed class TextFingerPrint : ISerializable
  {
    private static readonly Regex pattern = new Regex("^[a-zA-ZА-Яа-я]+$");

    private static readonly SerializationBinder binder = new FingerPrintSerializationBinder();

    private readonly Dictionary<string, int> ngrams;

    private readonly SortedSet<KeyValuePair<string, int>> entries;

    #region Ctors

    public TextFingerPrint(string text)
    {
      if (text == null)
      {
        throw new ArgumentNullException("text");
      }

      this.ngrams = new Dictionary<string, int>();

      ExtractNGrams(text);

      int val; // underscores don't mix well with other characters - reduce their frequency
      if (this.ngrams.TryGetValue("_", out val))
      {
        this.ngrams["_"] = val / 2;
      }

      this.entries = new SortedSet<KeyValuePair<string, int>>(
          ngrams.Select(element => element), new FingerPrintComparer());
    }

    public TextFingerPrint(TextReader textReader)
    {
      if (textReader == null)
      {
        throw new ArgumentNullException("textReader");
      }

      this.ngrams = new Dictionary<string, int>();

      string line;
      // Each line is read as an n-gram and its count split by one whitespace character; lines with
      // another token count or a non-numeric count are skipped, and a repeated n-gram makes Add
      // throw.
      while ((line = textReader.ReadLine()) != null)
      {
        string[] tokens = Regex.Split(line, "\\s");
        if (tokens.Length == 2)
        {
          int val;
          if (int.TryParse(tokens[1], out val))
          {
            this.ngrams.Add(tokens[0], val);
          }
        }
      }

      this.entries = new SortedSet<KeyValuePair<string, int>>(
          ngrams.Select(element => element), new FingerPrintComparer());
    }

    protected TextFingerPrint(SerializationInfo info, StreamingContext context)
    {
      this.ngrams = (Dictionary<string, int>)info.GetValue("ngrams", typeof(Dictionary<string, int>));
      // A deserialized Dictionary fills itself only when OnDeserialization runs, so this call must
      // come before entries reads it.
      this.ngrams.OnDeserialization(null);

      this.entries = new SortedSet<KeyValuePair<string, int>>(
          this.ngrams.Select(element => element), new FingerPrintComparer());
    }

    #endregion

    #region ISerializable implementation

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("ngrams", this.ngrams, typeof(Dictionary<string, int>));
    }

    #endregion

    internal static SerializationBinder Binder
    {
      get
      {
        return TextFingerPrint.binder;
      }
    }

    public int Count
    {
      get
      {
        return this.ngrams.Count;
      }
    }

    private void ExtractNGrams(string text)
    {
      const int min = 1;
      const int max = 5;

      // Each word is padded with an underscore on both sides, and every substring of length one to
      // five is counted if it matches pattern; for "ab" that gives "a", "b" and "ab" once each,
      // since pieces holding the pad fail the match.
      string[] words = Regex.Split(text, "\\s");

      for (int n = min; n <= max; n++)
      {
        foreach (string word in words.Select(word => "_" + word + "_"))
        {
          for (int i = 0; i < word.Length - n + 1; i++)
          {
            string ngram = word.Substring(i, n);
            
            Match match = pattern.Match(ngram);
            if (match.Success)
            {
              int val;
              if (!this.ngrams.TryGetValue(ngram, out val))
              {
                this.ngrams.Add(ngram, 1);
              }
              else
              {
                this.ngrams[ngram] = ++val;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Dense rank by count in entries order: tied counts share a rank, so counts 5, 5, 3 rank 1, 1,
    /// 2. Returns -1 when the n-gram is absent.
    /// </summary>
    private int GetRank(string ngram)
    {
      int ret = 1;
      int freq = this.entries.First().Value;

      foreach (KeyValuePair<string, int> pair in this.entries)
      {
        if (freq != pair.Value)
        {
          freq = pair.Value;
          ret++;
        }

        if (pair.Key == ngram)
        {
          return ret;
        }
      }

      return -1;
    }

    public bool ContainsNgram(string ngram)
    {
      return this.ngrams.ContainsKey(ngram);
    }

    /// <summary>
    /// Walks this profile from the most frequent n-gram down and stops after as many entries as
    /// second holds. A missing n-gram adds second.Count, a shared one adds the gap between its two
    /// ranks; if second has 3 n-grams, a missing top n-gram adds 3.
    /// </summary>
    public int Distance(TextFingerPrint second)
    {
      int distance = 0;

      int i = 0;

      foreach (KeyValuePair<string, int> pair in this.entries)
      {
        string ngram = pair.Key;

        i++;

        if (i > second.Count)
        {
          break;
        }

        if (!second.ContainsNgram(ngram)) // not in second
        {
          distance += second.Count;
        }
        else
        {
          distance += Math.Abs(this.GetRank(ngram) - second.GetRank(ngram));
        }
      }

      return distance;
    }

    #region Nested type: FingerPrintComparer

    private sealed class FingerPrintComparer : IComparer<KeyValuePair<string, int>>
    {
      /// <summary>
      /// Higher count sorts first, then shorter key, then string.Compare, so keys with equal count
      /// and length are still told apart by their text.
      /// </summary>
      public int Compare(KeyValuePair<string, int> x, KeyValuePair<string, int> y)
      {
        if (y.Value - x.Value == 0)
        {
          if (x.Key.Length - y.Key.Length == 0)
          {
            return string.Compare(x.Key, y.Key);
          }

          return x.Key.Length - y.Key.Length;
        }

        return y.Value - x.Value;
      }
    }

    #endregion

    #region Nested type: FingerPrintSerializationBinder

    private sealed class FingerPrintSerializationBinder : SerializationBinder
    {
      /// <summary>
      /// Maps the name "Fb2Library.TextFingerPrint" to this class and resolves any other name from
      /// the "type, assembly" form.
      /// </summary>
      public override Type BindToType(string assemblyName, string typeName)
      {
        if (typeName == "Fb2Library.TextFingerPrint")
        {
          return typeof(TextFingerPrint);
        }
        else
        {
          return Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
        }
      }
    }

    #endregion
  }
}
