/*
 * Looks up authors and sequences in the Firebird database through a BLToolkit DbManager passed in
 * by the caller, overriding the DataAccessBase lookups. Each author lookup runs a fixed series of
 * SQL commands stored in resources, one after another on the same DbManager. It returns the first
 * row mapped to an Author, so a later command runs only when every earlier one found nothing. The
 * closing nickname-only query is tried just when the node has no first or last name but does have
 * a nickname. The sequence lookup matches by name and copies the book's sequence number onto the
 * found record.
 */
using System.ComponentModel.Composition;
using BLToolkit.Data;
using FirebirdSql.Data.FirebirdClient;
using Fb2Library;
using Fb2Library.Entities;
using Fb2Library.ObjectModel;
using Fb2Library.Properties;

/// <summary>
/// Exported to MEF under its own type; NonShared gives each importer a separate instance rather
/// than one shared object.
/// </summary>
[Export(typeof(AuthorRepository))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal sealed class AuthorRepository : DataAccessBase {
  /// <summary>
  /// Returns null when no command matches, including when the nickname step is skipped. Any
  /// FbException raised by these queries is rethrown as DatabaseException with the original as
  /// inner exception.
  /// </summary>
  public override Author FindAuthor(IAuthorInfoNode author, DbManager dbManager) {
    Author result = null;
    string command;

    try {
      command = Resources.AuthorFirstLast;
      // SetCommand replaces the previous command and its parameters on the shared DbManager, so
      // each step binds every parameter it needs again. A null middle name is sent as an empty
      // string here.
      dbManager.SetCommand(
        command,
        dbManager.Parameter("AFIRSTNAME_P", author.FirstName),
        dbManager.Parameter("AMIDDLENAME_P", author.MiddleName ?? string.Empty),
        dbManager.Parameter("ALASTNAME_P", author.LastName));
      Author dbAuthor = dbManager.ExecuteObject<Author>();
      if (dbAuthor != null) {
        return dbAuthor;
      }

      command = Resources.AuthorFirstLastTr;
      dbManager.SetCommand(
        command,
        dbManager.Parameter("AFIRSTNAME_P", author.FirstName),
        dbManager.Parameter("AMIDDLENAME_P", author.MiddleName ?? string.Empty),
        dbManager.Parameter("ALASTNAME_P", author.LastName));
      dbAuthor = dbManager.ExecuteObject<Author>();
      if (dbAuthor != null) {
        return dbAuthor;
      }

      // Unlike the steps around it, this command also binds the nickname and passes the middle
      // name unchanged.
      command = Resources.AuthorNames;
      dbManager.SetCommand(
        command,
        dbManager.Parameter("AFIRSTNAME_P", author.FirstName),
        dbManager.Parameter("AMIDDLENAME_P", author.MiddleName),
        dbManager.Parameter("ALASTNAME_P", author.LastName),
        dbManager.Parameter("ANICKNAME_P", author.NickName));
      dbAuthor = dbManager.ExecuteObject<Author>();
      if (dbAuthor != null) {
        return dbAuthor;
      }

      command = Resources.AuthorFirstLastAlt;
      dbManager.SetCommand(
        command,
        dbManager.Parameter("AFIRSTNAME_P", author.FirstName),
        dbManager.Parameter("AMIDDLENAME_P", author.MiddleName ?? string.Empty),
        dbManager.Parameter("ALASTNAME_P", author.LastName));
      dbAuthor = dbManager.ExecuteObject<Author>();
      if (dbAuthor != null) {
        return dbAuthor;
      }

      command = Resources.AuthorFirstLastTrAlt;
      dbManager.SetCommand(
        command,
        dbManager.Parameter("AFIRSTNAME_P", author.FirstName),
        dbManager.Parameter("AMIDDLENAME_P", author.MiddleName ?? string.Empty),
        dbManager.Parameter("ALASTNAME_P", author.LastName));
      dbAuthor = dbManager.ExecuteObject<Author>();
      if (dbAuthor != null) {
        return dbAuthor;
      }

      // Example: a node with empty FirstName and LastName but a NickName falls through to a
      // nickname-only match. With a last name present this step is skipped and the method returns
      // null.
      if (string.IsNullOrEmpty(author.FirstName) && string.IsNullOrEmpty(author.LastName) && !string.IsNullOrEmpty(author.NickName)) {
        command = Resources.AuthorNickname;
        dbManager.SetCommand(
          command,
          dbManager.Parameter("ANICKNAME_P", author.NickName));
        // ExecuteObject may yield null here, and that null becomes the method's result.
        result = dbManager.ExecuteObject<Author>();
      }
    } catch (FbException ex) {
      throw new DatabaseException(ex.Message, ex);
    }
    return result;
  }

  /// <summary>
  /// Same first-hit cascade as FindAuthor, using the nickname-prefixed commands. The first step
  /// binds the nickname and the raw middle name; the later ones send an empty string for a null
  /// middle name. Database exceptions are not wrapped here.
  /// </summary>
  protected override Author FindAuthorByFullName(IAuthorInfoNode author, DbManager dbManager) {
    string command = Resources.AuthorNicknameFirstLast;
    dbManager.SetCommand(
      command,
      dbManager.Parameter("AFIRSTNAME_P", author.FirstName),
      dbManager.Parameter("AMIDDLENAME_P", author.MiddleName),
      dbManager.Parameter("ALASTNAME_P", author.LastName),
      dbManager.Parameter("ANICKNAME_P", author.NickName));
    Author result = dbManager.ExecuteObject<Author>();
    if (result != null) {
      return result;
    }

    command = Resources.NicknameAuthorFirstLast;
    dbManager.SetCommand(
      command,
      dbManager.Parameter("AFIRSTNAME_P", author.FirstName),
      dbManager.Parameter("AMIDDLENAME_P", author.MiddleName ?? string.Empty),
      dbManager.Parameter("ALASTNAME_P", author.LastName));
    result = dbManager.ExecuteObject<Author>();
    if (result != null) {
      return result;
    }

    command = Resources.NicknameAuthorNames;
    dbManager.SetCommand(
      command,
      dbManager.Parameter("AFIRSTNAME_P", author.FirstName),
      dbManager.Parameter("AMIDDLENAME_P", author.MiddleName ?? string.Empty),
      dbManager.Parameter("ALASTNAME_P", author.LastName));
    result = dbManager.ExecuteObject<Author>();
    if (result != null) {
      return result;
    }

    // Nickname-only lookup, under the same condition as in FindAuthor.
    if (string.IsNullOrEmpty(author.FirstName) && string.IsNullOrEmpty(author.LastName) && !string.IsNullOrEmpty(author.NickName)) {
      command = Resources.NicknameAuthorNickname;
      dbManager.SetCommand(
        command,
        dbManager.Parameter("ANICKNAME_P", author.NickName));
      result = dbManager.ExecuteObject<Author>();
      if (result != null) {
        return result;
      }
    }
    return null;
  }

  /// <summary>
  /// Mirrors FindAuthorByFullName step for step, using the Tr variant of each command; returns null
  /// when none match.
  /// </summary>
  protected override Author FindAuthorByNameParts(IAuthorInfoNode author, DbManager dbManager) {
    string command = Resources.AuthorNicknameFirstLastTr;
    dbManager.SetCommand(
      command,
      dbManager.Parameter("AFIRSTNAME_P", author.FirstName),
      dbManager.Parameter("AMIDDLENAME_P", author.MiddleName),
      dbManager.Parameter("ALASTNAME_P", author.LastName),
      dbManager.Parameter("ANICKNAME_P", author.NickName));
    Author result = dbManager.ExecuteObject<Author>();
    if (result != null) {
      return result;
    }

    command = Resources.NicknameAuthorFirstLastTr;
    dbManager.SetCommand(
      command,
      dbManager.Parameter("AFIRSTNAME_P", author.FirstName),
      dbManager.Parameter("AMIDDLENAME_P", author.MiddleName ?? string.Empty),
      dbManager.Parameter("ALASTNAME_P", author.LastName));
    result = dbManager.ExecuteObject<Author>();
    if (result != null) {
      return result;
    }

    command = Resources.NicknameAuthorNamesTr;
    dbManager.SetCommand(
      command,
      dbManager.Parameter("AFIRSTNAME_P", author.FirstName),
      dbManager.Parameter("AMIDDLENAME_P", author.MiddleName ?? string.Empty),
      dbManager.Parameter("ALASTNAME_P", author.LastName));
    result = dbManager.ExecuteObject<Author>();
    if (result != null) {
      return result;
    }

    if (string.IsNullOrEmpty(author.FirstName) && string.IsNullOrEmpty(author.LastName) && !string.IsNullOrEmpty(author.NickName)) {
      command = Resources.NicknameAuthorNicknameTr;
      dbManager.SetCommand(
        command,
        dbManager.Parameter("ANICKNAME_P", author.NickName));
      result = dbManager.ExecuteObject<Author>();
      if (result != null) {
        return result;
      }
    }
    return null;
  }

  /// <summary>
  /// Looks up a sequence by name only. The number is not part of the query; it is copied from the
  /// node onto the found entity. Null when the name is not found.
  /// </summary>
  protected override Fb2Library.Entities.SequenceInfo FindSequenceInfo(ISequenceInfoNode ssequence, DbManager dbManager) {
    string command = Resources.SequenceName;
    dbManager.SetCommand(
      command,
      dbManager.Parameter("SNAME_P", ssequence.Name));
    Fb2Library.Entities.SequenceInfo dbSequence = dbManager.ExecuteObject<Fb2Library.Entities.SequenceInfo>();
    if (dbSequence != null) {
      dbSequence.SequenceNumber = ssequence.Number;
      return dbSequence;
    }
    return null;
  }
}
