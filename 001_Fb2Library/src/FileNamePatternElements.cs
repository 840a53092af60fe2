/*
 * Turns file-name templates into relative file paths for a book. FileNameCreationService gathers
 * the pattern elements exported through MEF and keys each one by every token listed in its
 * metadata. Parse builds a TemplatePatternElementBase and composes it through the container, so it
 * receives the service and the group and option factories before it splits the template into
 * elements. CreateFileName then has the parsed template rewrite its text element by element and
 * turns the output into a path. FirstAuthorAbbreviationElement is one such element, replacing its
 * token with an initial of the first author.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Text.RegularExpressions;
using Fb2Library;
using Fb2Library.ObjectModel;
using Fb2Library.Services;

[Export(typeof(INameCreationService))]
[Export(typeof(FileNameCreationService))]
internal sealed class FileNameCreationService : INameCreationService, IPartImportsSatisfiedNotification {
  /// <summary>
  /// Maps each token to its element factory; filled by OnImportsSatisfied and read by
  /// TemplatePatternElementBase through KnownPatterns.
  /// </summary>
  private readonly Dictionary<string, ExportFactory<FileNamePatternElement, IPatternElementMetadata>> knownPatterns;
  private CompositionContainer pcontainer;
  private IEnumerable<ExportFactory<FileNamePatternElement, IPatternElementMetadata>> patterns;

  public FileNameCreationService() {
    knownPatterns = new Dictionary<string, ExportFactory<FileNamePatternElement, IPatternElementMetadata>>();
  }

  [Import(typeof(CompositionContainer))]
  protected CompositionContainer Container { set { pcontainer = value; } }

  [ImportMany]
  protected IEnumerable<ExportFactory<FileNamePatternElement, IPatternElementMetadata>> Patterns { get { return patterns; } set { patterns = value; } }

  public IDictionary<string, ExportFactory<FileNamePatternElement, IPatternElementMetadata>> KnownPatterns { get { return new ReadOnlyMapView<string, ExportFactory<FileNamePatternElement, IPatternElementMetadata>>(knownPatterns); } }

  /// <summary>
  /// The map is rebuilt from scratch on every import pass. When two exports list the same token,
  /// the one enumerated last wins.
  /// </summary>
  public void OnImportsSatisfied() {
    knownPatterns.Clear();
    foreach (ExportFactory<FileNamePatternElement, IPatternElementMetadata> export in patterns) {
      string[] patternValues = export.Metadata.Pattern;
      foreach (var pattern in patternValues) {
        knownPatterns[pattern] = export;
      }
    }
  }

  /// <summary>
  /// Composition must come before parser.Parse, because parsing reads the imported service and
  /// factories. The container must already have been imported.
  /// </summary>
  public IFileNamePattern Parse(string pattern) {
    if (pattern == null) {
      throw new ArgumentNullException("pattern");
    }

    var parser = new TemplatePatternElementBase();
    var batch = new CompositionBatch();
    batch.AddPart(parser);
    pcontainer.Compose(batch);
    parser.Parse(pattern);
    return parser;
  }

  public string CreateFileName(IFileNamePattern pattern, IFictionBook book) {
    if (pattern == null) {
      throw new ArgumentNullException("pattern");
    }

    if (book == null) {
      throw new ArgumentNullException("book");
    }

    string result = pattern.ApplyPattern(pattern.Template, book);
    result = TextSanitizer.SanitizeText(result, false);
    // Example with '/' as separator: text that reads '/ A // B ' after sanitizing loses its
    // leading separator and splits into ' A ' and ' B ', with the empty piece dropped. Each piece
    // is trimmed, giving 'A/B'.
    string separator = System.IO.Path.DirectorySeparatorChar.ToString();
    while (result.StartsWith(separator)) {
      result = result.Substring(1);
    }
    string path = string.Empty;
    foreach (string s in result.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries)) {
      path = System.IO.Path.Combine(path, s.Trim());
    }
    return TextSanitizer.CollapseRepeats(path, System.IO.Path.DirectorySeparatorChar);
  }
}

internal class TemplatePatternElementBase : FileNamePatternElement {
  private readonly Regex re;
  private readonly List<FileNamePatternElement> key;
  private FileNameCreationService service;
  private ExportFactory<GroupPatternElement> groupElementCreator;
  private ExportFactory<OptionPatternElement> optionElementCreator;

  public TemplatePatternElementBase() {
    re = new Regex(@"(?<pattern>\*\w+\*)|\[(?<group>[^\]]*)\]");
    key = new List<FileNamePatternElement>();
  }

  [Import(typeof(FileNameCreationService))]
  protected FileNameCreationService Service { set { service = value; } }

  [Import]
  protected ExportFactory<GroupPatternElement> GroupElementCreator { get { return this.groupElementCreator; } set { this.groupElementCreator = value; } }

  [Import]
  protected ExportFactory<OptionPatternElement> OptionElementCreator { get { return this.optionElementCreator; } set { this.optionElementCreator = value; } }

  public ReadOnlyCollection<FileNamePatternElement> Elements { get { return key.AsReadOnly(); } }

  public override void Parse(string template) {
    base.Parse(template);
    foreach (Match m in re.Matches(base.Template)) {
      Group patternGroup = m.Groups["pattern"];
      Group rgroup = m.Groups["group"];
      Group roption = m.Groups["option"];
      if (patternGroup.Success) {
        // A token with no registered element is skipped and stays in the output as literal text.
        if (!service.KnownPatterns.ContainsKey(patternGroup.Value)) {
          continue;
        }

        ExportFactory<FileNamePatternElement, IPatternElementMetadata> epattern = service.KnownPatterns[patternGroup.Value];
        // Each token gets a new element instance from its factory, parsed with the token text as
        // that element's own template.
        FileNamePatternElement epatternTemplate = epattern.CreateExport().Value;
        epatternTemplate.Parse(patternGroup.Value);
        key.Add(epatternTemplate);
      }
      else if (rgroup.Success) {
        GroupPatternElement ecgroup = groupElementCreator.CreateExport().Value;
        ecgroup.Parse(rgroup.Value);
        key.Add(ecgroup);
      }
      else if (roption.Success) {
        OptionPatternElement ecoption = optionElementCreator.CreateExport().Value;
        ecoption.Parse(roption.Value);
        key.Add(ecoption);
      }
    }
  }

  /// <summary>
  /// Starts from this element's own Template, not the argument, and passes the text through every
  /// element in match order, each one rewriting its part.
  /// </summary>
  public override string ApplyPattern(string template, IFictionBook book) {
    string result = base.Template;
    foreach (FileNamePatternElement element in key) {
      result = element.ApplyPattern(result, book);
    }
    return result;
  }

  /// <summary>
  /// The template as a whole always counts as having a value.
  /// </summary>
  public override bool HasValue(IFictionBook book) {
    return true;
  }
}

[ExportPatternElement("*AA*", "FirstAuthorAbbrElement_Description", ResourceType = typeof(Fb2Library.Properties.Strings))]
internal sealed class FirstAuthorAbbreviationElement : FileNamePatternElement {
  private Regex re;

  /// <summary>
  /// The template text, such as '*AA*', is escaped so its asterisks match literally.
  /// </summary>
  protected override void OnTemplateChanged() {
    this.re = new Regex(Regex.Escape(base.Template));
  }

  /// <summary>
  /// Replaces only the first occurrence of the token. Names are checked in the order last, first,
  /// nick, middle, then the unknown-author resource, and the first letter or digit found is
  /// upper-cased. Example: a last name of "'brien" yields 'B'. With no authors the token is
  /// replaced by an empty string.
  /// </summary>
  public override string ApplyPattern(string template, IFictionBook book) {
    string data = string.Empty;
    if (book.TitleInfo.Authors.Count > 0) {
      IAuthorInfoNode author = book.TitleInfo.Authors[0];
      var authors = new List<string> { author.LastName, author.FirstName, author.NickName, author.MiddleName, Fb2Library.Properties.Resources.UnknownAuthor };
      foreach (string a in authors) {
        if (!string.IsNullOrEmpty(a)) {
          foreach (char c in a) {
            if (char.IsLetterOrDigit(c)) {
              data = c.ToString().ToUpperInvariant();
              return re.Replace(template, data, 1);
            }
          }
        }
      }
    }
    return re.Replace(template, data, 1);
  }

  /// <summary>
  /// Runs the same search as ApplyPattern and reports whether it finds any letter or digit; false
  /// when the book lists no authors.
  /// </summary>
  public override bool HasValue(IFictionBook book) {
    if (book.TitleInfo.Authors.Count > 0) {
      IAuthorInfoNode author = book.TitleInfo.Authors[0];
      var authors = new List<string> { author.LastName, author.FirstName, author.NickName, author.MiddleName, Fb2Library.Properties.Resources.UnknownAuthor };
      foreach (string a in authors) {
        if (!string.IsNullOrEmpty(a)) {
          foreach (char c in a) {
            if (char.IsLetterOrDigit(c)) {
              return true;
            }
          }
        }
      }
    }
    return false;
  }
}
