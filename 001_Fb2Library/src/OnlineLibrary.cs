using System;
using System.ComponentModel.Composition;
using System.Net;
using Fb2Library.Config;
using Fb2Library.Services;
using Fb2Library.Properties;

/// <summary>
/// Online library implementation
/// </summary>
[Export(typeof(OnlineLibrary))]
internal sealed class OnlineLibrary : IOnlineLibrary
{
    /// <summary>
    /// Session cookies
    /// </summary>
    private readonly CookieContainer _sessionCookies;

    /// <summary>
    /// Configuration manager
    /// </summary>
    private readonly IConfigManager _configManager;

    /// <summary>
    /// Online library constructor
    /// </summary>
    /// <param name="configManager">Configuration manager</param>
    [ImportingConstructor]
    public OnlineLibrary(IConfigManager configManager)
    {
        this._configManager = configManager;

        // One container for the instance, so cookies set by any response are sent with every later
        // request.
        this._sessionCookies = new CookieContainer();
    }

    /// <summary>
    /// Create an Http web request
    /// </summary>
    /// <param name="uri">Request URI</param>
    /// <returns>Web request</returns>
    public WebRequest CreateWebRequest(Uri uri)
    {
        if (uri == null)
            throw new ArgumentNullException(Strings.ArgumentInvalidValue);

        if (!uri.IsAbsoluteUri)
            throw new ArgumentException(string.Empty, Strings.ArgumentInvalidValue);

        // Read on each request so that proxy settings changed in the configuration apply to the
        // next request.
        NetworkConfigSection section = this._configManager.GetConfigSection<NetworkConfigSection>(NetworkConfigSection.Name);

        // Only http and https URIs give an HttpWebRequest; other schemes make this cast throw.
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
        request.Proxy = section.CreateProxy();
        request.CookieContainer = this._sessionCookies;

        return request;
    }

    /// <summary>
    /// Parse web response
    /// </summary>
    /// <param name="response">Web response</param>
    /// <returns>True book response found</returns>
    public bool ParseResponse(WebResponse response)
    {
        return false;
    }

    /// <summary>
    /// Get the book URI
    /// </summary>
    /// <param name="bookUri">Book URI</param>
    /// <returns>Actual URI to be downloaded</returns>
    public Uri GetBookUri(Uri bookUri)
    {
        return null;
    }

    /// <summary>
    /// Get a list of book mirrors
    /// </summary>
    /// <param name="bookUri">Book URI</param>
    /// <returns>List of mirrors</returns>
    public Uri[] GetBookMirrors(Uri bookUri)
    {
        // The given URI is its own single mirror.
        return new Uri[] { bookUri };
    }

    /// <summary>
    /// Override book format
    /// </summary>
    /// <param name="format">Book format</param>
    /// <returns>Book format</returns>
    public IMimeType OverrideBookFormat(IMimeType format)
    {
        return format;
    }
}
