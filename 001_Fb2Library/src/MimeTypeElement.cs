/*
 * Stores how a MIME type should be opened: the type name as key, an open action, a shell verb and
 * a command id, all held through static ConfigurationProperty objects registered in a static
 * constructor. CreateFromMimeType builds a default element. The FB2 type opens in the internal
 * viewer and folders get no action. Other types use ShellExecute with the open verb only when the
 * Windows shell reports an application for the type's default extension.
 */
using System;
using System.Configuration;
using Fb2Library.Config;
using Fb2Library.Services;
using Fb2Library.Win32;

public sealed class MimeTypeElement : ConfigurationElement
{
  /// <summary>
  /// Return code from AssocQueryString that CreateFromMimeType treats as no association.
  /// </summary>
  const uint NoAssociationResult = 0x80070483;

  static readonly ConfigurationProperty mimeTypeProperty = new ConfigurationProperty("MimeType", typeof(string), null, ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey);
  static readonly ConfigurationProperty actionProperty = new ConfigurationProperty("Action", typeof(MimeTypeOpenAction), MimeTypeOpenAction.None, ConfigurationPropertyOptions.None);
  static readonly ConfigurationProperty verbProperty = new ConfigurationProperty("Verb", typeof(string), null, ConfigurationPropertyOptions.None);
  static readonly ConfigurationProperty commandIdProperty = new ConfigurationProperty("CommandId", typeof(string), null, ConfigurationPropertyOptions.None);
  static readonly ConfigurationPropertyCollection properties;

  static MimeTypeElement()
  {
    var proerties = new ConfigurationPropertyCollection();

    proerties.Add(mimeTypeProperty);
    proerties.Add(actionProperty);
    proerties.Add(verbProperty);
    proerties.Add(commandIdProperty);

    properties = proerties;
  }

  protected override ConfigurationPropertyCollection Properties
  {
    get { return properties; }
  }

  [ConfigurationProperty("MimeType", DefaultValue = null)]
  public string MimeType
  {
    get { return (string)this[mimeTypeProperty]; }
    set { this[mimeTypeProperty] = value; }
  }

  [ConfigurationProperty("Action", DefaultValue = MimeTypeOpenAction.None)]
  public MimeTypeOpenAction Action
  {
    get { return (MimeTypeOpenAction)this[actionProperty]; }
    set { this[actionProperty] = value; }
  }

  [ConfigurationProperty("Verb", DefaultValue = null)]
  public string Verb
  {
    get { return (string)this[verbProperty]; }
    set { this[verbProperty] = value; }
  }

  [ConfigurationProperty("CommandId", DefaultValue = null)]
  public string CommandId
  {
    get { return (string)this[commandIdProperty]; }
    set { this[commandIdProperty] = value; }
  }

  internal static MimeTypeElement CreateFromMimeType(IMimeType mimeInfo)
  {
    var result = new MimeTypeElement();

    result.MimeType = mimeInfo.Name;
    //  Проверка FB2-формата
    if (mimeInfo.Equals(DefaultMimeTypes.Fb2))
    {
      result.Action = MimeTypeOpenAction.OpenInInternalViewer;
    }
      //  Проверка на папку
    else if (string.Compare(mimeInfo.Name, Fb2Library.Config.Resources.MimeType_Folder, StringComparison.Ordinal) == 0 ||
             string.Compare(mimeInfo.SubClass, Fb2Library.Config.Resources.MimeType_Folder, StringComparison.Ordinal) == 0)
    {
      result.Action = MimeTypeOpenAction.None;
    }
    else
    {
      uint cchOut = 0;
      // Only the return code is used: no output buffer is passed, so the call just reports whether
      // a friendly application name exists for the extension.
      var result1 = NativeMethods.AssocQueryString(NativeMethods.AssocFlags.NoTruncate, NativeMethods.AssocStringType.FriendlyAppName, mimeInfo.DefaultExtension, AssocVerb.AssocverbOpen, null, ref cchOut);
      // Any result other than the no-association code is taken as openable; otherwise Action stays
      // at its default None and Verb stays null.
      if (result1 != NoAssociationResult)
      {
        result.Action = MimeTypeOpenAction.OpenUsingShellExecute;
        result.Verb = AssocVerb.AssocverbOpen;
      }
    }

    return result;
  }
}
