using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fb2Library.ObjectModel;

/// <summary>
/// Представляет метаданные книги <see cref="IFictionBook"/> в виде, удобном для отображения.
/// </summary>
internal sealed class FictionBookMetadata : BookInfoBase
{
  private readonly IFictionBook book;

  /// <summary>
  /// Строит экземпляр класса.
  /// </summary>
  /// <param name="book"><see cref="IFictionBook"/>, метаданные которой требуется получить.</param>
  public FictionBookMetadata(IFictionBook book)
  {
    this.book = book;
  }

  /// <summary>
  /// Получает список жанров книги.
  /// </summary>
  public IEnumerable Genres
  {
    get
    {
      if (this.book.TitleInfo == null)
      {
        yield break;
      }

      foreach (var genre in this.book.TitleInfo.Genres.Select(g => g.Genre))
      {
        // Every genre is reported with a fixed match of "100".
        yield return new { Genre = genre, Match = "100" };
      }
    }
  }

  /// <summary>
  /// Получает язык книги.
  /// </summary>
  public string Lang
  {
    get
    {
      if (this.book.TitleInfo == null)
      {
        return null;
      }

      return this.book.TitleInfo.Lang;
    }
  }

  /// <summary>
  /// Получает исходный язык книги.
  /// </summary>
  public string SrcLang
  {
    get
    {
      if (this.book.TitleInfo == null)
      {
        return null;
      }

      return this.book.TitleInfo.SourceLang;
    }
  }

  /// <summary>
  /// Получает авторов книги.
  /// </summary>
  public IEnumerable BookAuthors
  {
    get
    {
      // Like Lang and SrcLang, this checks TitleInfo for null; a book without it yields no authors.
      if (this.book.TitleInfo == null)
      {
        yield break;
      }

      foreach (var author in this.book.TitleInfo.Authors)
      {
        yield return new { Names = ProcessName(author.FirstName, author.MiddleName, author.LastName), HomePage = author.Homepage.FirstOrDefault(), Email = author.Email.FirstOrDefault() };
      }
    }
  }

  /// <summary>
  /// Получает сведения об издании книги.
  /// </summary>
  public IEnumerable BookFormat
  {
    get
    {
      // A book has one publish-info, with one publisher.
      var info = this.book.PublishInfo;
      if (info != null)
      {
        yield return new { BookPublishers = new[] { new { Name = info.Publisher } }, Publisher = info.Publisher, Series = ProcessSequences(info.Sequences), City = info.City, Year = info.Year, ISBN = info.ISBN };
      }
    }
  }

  /// <summary>
  /// Получает данные о создателях документа.
  /// </summary>
  public IEnumerable MimeType
  {
    get
    {
      // DocumentInfo is read once and reused, so every row carries the same program and date.
      var description_info = this.book.DocumentInfo;
      foreach (var author in description_info.Authors)
      {
        yield return new { Publisher = ProcessName(author.FirstName, author.MiddleName, author.LastName), Program = description_info.ProgramUsed, PubDate = description_info.Date.ToString() };
      }
    }
  }

  #region Non-Public Members

  private static string ProcessName(string firstname, string middlename, string lastname)
  {
    // Blank name parts are dropped so no double spaces appear; for example, "Ivan", null, "Petrov"
    // gives "Ivan Petrov", and all blank parts give an empty string.
    return string.Join(" ", new[] { firstname, middlename, lastname }.Where(n => string.IsNullOrWhiteSpace(n) == false).ToArray());
  }

  private static IEnumerable ProcessSequences(IEnumerable<ISequenceInfoNode> sequences)
  {
    foreach (var sequence in sequences)
    {
      yield return new { Name = sequence.Name, Number = sequence.Number };
    }
  }

  #endregion
}
