namespace Fb2Library.Options
{
  using System.ComponentModel;

  /// <summary>
  ///     Represents image description to be used in <see cref="UserMenuEntryEditor" />.
  /// </summary>
  public sealed class UserMenuEntryImage
  {
    #region Instance Fields

    /// <summary>
    /// These are plain URI strings with no checking. Localizable(false) keeps them out of
    /// localization.
    /// </summary>
    private string image;
    private string largeImage;

    #endregion

    #region Public Properties

    /// <summary>
    ///     Gets or sets the URI of large image.
    /// </summary>
    /// <value>The URI of the image.</value>
    [Localizable(false)]
    public string LargeImage
    {
      get
      {
        return largeImage;
      }
      set
      {
        largeImage = value;
      }
    }

    /// <summary>
    ///     Gets or sets the URI of the image.
    /// </summary>
    /// <value>The URI of the image.</value>
    [Localizable(false)]
    public string Image
    {
      get
      {
        return image;
      }
      set
      {
        image = value;
      }
    }
    #endregion
  }
}
