/*
 * Holds one node of a parsed pattern tree. The node keeps a list of alternatives, which are
 * strings and nested nodes, plus the combinator and quantifier that the parser sets from single
 * characters. Matches first looks for an exact literal hit in a hash set. Failing that, it
 * resolves each string alternative through the RuleSet's rules and recurses into each child node,
 * returning on the first success.
 */
using System;

internal sealed class PatternNode
{
  public PatternNode parent;

  public Combinator combinator;
  public Quantifier quantifier;
  /// <summary>
  /// Mixed list: AddText appends strings and AddChild appends PatternNode children; Matches tells
  /// them apart by runtime type.
  /// </summary>
  private System.Collections.ArrayList Or;
  /// <summary>
  /// Mirrors only the string entries of Or, so an exact literal match is found without scanning the
  /// list.
  /// </summary>
  private System.Collections.Generic.HashSet<string> OrCache;
  public bool matchesAny;

  public PatternNode(PatternNode parent)
  {
    this.parent = parent;
    this.combinator = Combinator.None;
    this.quantifier = Quantifier.None;
    this.Or = new System.Collections.ArrayList();
    this.OrCache = new System.Collections.Generic.HashSet<string>();
  }

  public bool TextOnly
  {
    get
    {
      if (this.matchesAny)
      {
        // True only when "!" was added and nothing else was, e.g. a node built from "!" alone.
        return (this.Or.Count == 0);
      }

      return false;
    }
  }

  public void AddChild(PatternNode dr)
  {
    this.Or.Add(dr);
  }

  public void AddText(string data)
  {
    // "!" is a flag, not an alternative, so it is never stored in Or or OrCache.
    if (data == "!")
    {
      this.matchesAny = true;
    }
    else
    {
      this.Or.Add(data);
      this.OrCache.Add(data);
    }
  }

  public void SetCombinator(char data)
  {
    // A combinator needs something before it: at least one alternative or a preceding "!".
    if (!this.matchesAny && this.Or.Count == 0)
    {
      throw new Exception(string.Format(Fb2Library.Properties.Strings.Exception_NoContextCharacter, data));
    }

    Combinator nMode = Combinator.None;
    switch (data)
    {
      case ',':
        nMode = Combinator.Sequence;
        break;

      case '|':
        nMode = Combinator.Or;
        break;

      case '&':
        nMode = Combinator.And;
        break;
    }

    // A node keeps a single combinator; repeating the same character is allowed, while mixing,
    // e.g. ',' then '|', throws. An unrecognised character maps to None and also throws once a
    // combinator is set.
    if (this.combinator != Combinator.None && this.combinator != nMode)
    {
      throw new Exception(string.Format(Fb2Library.Properties.Strings.Exception_ChainModeAlreadySet, data, this.combinator));
    }

    this.combinator = nMode;
  }

  public void SetQuantifier(char data)
  {
    Quantifier nWildcard = Quantifier.None;
    switch (data)
    {
      case '+':
        nWildcard = Quantifier.Multiple;
        break;

      case '*':
        nWildcard = Quantifier.Unknown;
        break;

      case '?':
        nWildcard = Quantifier.Single;
        break;
    }

    // Any other character resets the quantifier to None.
    this.quantifier = nWildcard;
  }

  public bool Matches(string data, RuleSet context)
  {
    if (this.OrCache.Contains(data))
    {
      return true;
    }

    foreach (object d in this.Or)
    {
      string str = d as string;
      if (str != null)
      {
        PatternRule tok = context.GetToken(str);
        if (tok != null)
        {
          // A named rule counts only if it has a value and accepts the data.
          if (tok.HasValue && tok.CheckData(data, context))
          {
            return true;
          }
        }
      }
      else
      {
        var aor = (PatternNode)d;
        if (aor.Matches(data, context))
        {
          return true;
        }
      }
    }

    return false;
  }
}
