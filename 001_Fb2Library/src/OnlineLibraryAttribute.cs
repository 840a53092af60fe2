/*
 * Builds web requests for downloading books from online library mirrors and maps book addresses
 * between mirrors. All requests from one library instance share a cookie container, so a session
 * cookie set by the site is reused. While no session cookie exists and a user name is configured,
 * CreateWebRequest sends a login POST to the book address; otherwise it creates an unchanged
 * request. A derived class changes the configuration section, the session cookie name, the login
 * field names and how the download address is formed.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Primitives;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using Fb2Library;
using Fb2Library.Config;
using Fb2Library.EventBroker;
using Fb2Library.Properties;
using Fb2Library.Providers;
using Fb2Library.Services;

[OnlineLibrary("http://lib.rus.ec")]
[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
internal class OnlineLibraryBase
    : IOnlineLibrary
{
    #region Fields

    /// <summary>
    /// Shared by every request this instance creates. This lets a cookie set in response to a login
    /// be seen by HasAuthCookie on the next call.
    /// </summary>
    private readonly CookieContainer _cookies;

    private readonly IConfigManager _configManager;

    private readonly IMimeDatabase _mimeDatabase;

    private static readonly UriTemplate _prefixTemplate =
        new UriTemplate("{schemeHostAndPort}/{rest}");

    private static readonly UriTemplate _booksReferTemplate =
        new UriTemplate("{schemeHostAndPort}/b/{id}");

    #endregion

    #region Construction

    [ImportingConstructor]
    public OnlineLibraryBase(IConfigManager configManager, IMimeDatabase mimeDatabase)
    {
        _configManager = configManager;
        _mimeDatabase = mimeDatabase;
        _cookies = new CookieContainer();
    }

    #endregion

    #region Properties

    protected CookieContainer Cookies
    {
        get
        {
            return _cookies;
        }
    }

    protected virtual String ConfigSectionName
    {
        get
        {
            return "DefaultOnlineLibrary";
        }
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Reports a session as active only when a cookie with the expected name and a non-empty value
    /// is stored for the mirror's base address.
    /// </summary>
    protected virtual Boolean HasAuthCookie(Uri mirrorBaseUri)
    {
        CookieCollection cookies = _cookies.GetCookies(mirrorBaseUri);

        return cookies
            .Cast<Cookie>()
            .Any(t => 
                (t.Name == ".AspNet.ApplicationCookie") && 
                (!String.IsNullOrEmpty(t.Value)));
    }

    protected virtual Uri BuildDownloadUri(Uri mirrorBaseUri, Uri bookBaseUri)
    {
        return new Uri(mirrorBaseUri, bookBaseUri.PathAndQuery);
    }

    /// <summary>
    /// Builds a form-urlencoded body. EscapeDataString percent-encodes both values, and a missing
    /// user name or password is sent as empty.
    /// </summary>
    protected virtual String BuildLoginBody(OnlineLibraryConfigSection settings)
    {
        return String.Format(
            "userName={0}&password={1}",
            Uri.EscapeDataString(settings.UserName ?? String.Empty),
            Uri.EscapeDataString(settings.PlainTextPassword ?? String.Empty));
    }

    #endregion

    #region IOnlineLibrary Members

    /// <summary>
    /// Every call reads the network and library settings fresh, so configuration changes apply to
    /// the next request.
    /// </summary>
    public WebRequest CreateWebRequest([NotNull] Uri uri)
    {
        if (uri == null)
        {
            throw new ArgumentNullException("uri");
        }

        if (!uri.IsAbsoluteUri)
        {
            throw new ArgumentException(String.Empty, "uri");
        }

        var networkSettings = _configManager.GetConfigSection<NetworkConfigSection>(NetworkConfigSection.Name);
        var hostInfo = _configManager.GetConfigSection<OnlineLibraryConfigSection>(ConfigSectionName);

        // Reduces the address to scheme, host and port. That value is the base for template
        // matching and the key for the mirror lookup.
        var mirrorBaseUri = new Uri(uri.GetComponents(UriComponents.SchemeAndServer, UriFormat.UriEscaped));

        UriTemplateMatch match = _prefixTemplate.Match(mirrorBaseUri, uri);

        if (match == null)
        {
            throw new InvalidOperationException(String.Format("Invalid uri \"{0}\".", uri));
        }

        // The mirror entry may be absent. In either branch a null mirror falls back to the general
        // network proxy settings.
        MirrorConfigElement mirror = hostInfo.Mirrors[mirrorBaseUri.ToString()];

        HttpWebRequest request;

        // An active session, or no configured user name, means no login is attempted. The request
        // is returned without setting a method.
        if (this.HasAuthCookie(mirrorBaseUri) || String.IsNullOrEmpty(hostInfo.UserName))
        {
            request = (HttpWebRequest)WebRequest.Create(uri);

            if ((mirror == null) || (mirror.Proxy.Mode == ProxyServerSettings.UseDefaultSettings))
            {
                request.Proxy = networkSettings.CreateProxy();
            }
            else
            {
                request.Proxy = mirror.Proxy.CreateWebProxy();
            }

            // The referer is built by binding the variables matched from the address into the
            // /b/{id} template on the same mirror.
            request.Referer = _booksReferTemplate.BindByName(mirrorBaseUri, match.BoundVariables).ToString();
            request.CookieContainer = _cookies;
        }
        else
        {
            String authenticationContent = this.BuildLoginBody(hostInfo);
            Byte[] requestBytes = Encoding.UTF8.GetBytes(authenticationContent);

            request = (HttpWebRequest)WebRequest.Create(
                this.BuildDownloadUri(mirrorBaseUri, _prefixTemplate.BindByName(mirrorBaseUri, match.BoundVariables)));

            request.Method = "POST";
            request.ContentType = @"application/x-www-form-urlencoded";
            // ContentLength has to be set before GetRequestStream is called. The body is written
            // here, so the caller only needs to get the response.
            request.ContentLength = requestBytes.Length;

            if ((mirror == null) || (mirror.Proxy.Mode == ProxyServerSettings.UseDefaultSettings))
            {
                request.Proxy = networkSettings.CreateProxy();
            }
            else
            {
                request.Proxy = mirror.Proxy.CreateWebProxy();
            }

            request.Referer = _booksReferTemplate.BindByName(mirrorBaseUri, match.BoundVariables).ToString();
            request.CookieContainer = _cookies;

            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(requestBytes, 0, requestBytes.Length);
            }
        }

        return request;
    }

    public bool ParseResponse([NotNull] WebResponse response)
    {
        if (response == null)
        {
            throw new ArgumentNullException("response");
        }

        throw new NotSupportedException();
    }

    public Uri GetBookUri(Uri uri)
    {
        if (uri == null)
        {
            throw new ArgumentNullException("uri");
        }

        var mirrorBaseUri = new Uri(uri.GetComponents(UriComponents.SchemeAndServer, UriFormat.UriEscaped));
        UriTemplateMatch match = _prefixTemplate.Match(mirrorBaseUri, uri);

        if (match == null)
        {
            throw new InvalidOperationException(String.Format("Invalid uri \"{0}\".", uri));
        }

        // Binds the variables matched from the given address into the /b/{id} template on that
        // address's own base.
        return _booksReferTemplate.BindByName(mirrorBaseUri, match.BoundVariables);
    }

    public Uri[] GetBookMirrors(Uri uri)
    {
        if (uri == null)
        {
            throw new ArgumentNullException("uri");
        }

        var mirrorBaseUri = new Uri(uri.GetComponents(UriComponents.SchemeAndServer, UriFormat.UriEscaped));
        UriTemplateMatch match = _prefixTemplate.Match(mirrorBaseUri, uri);

        if (match != null)
        {
            var hostInfo = _configManager.GetConfigSection<OnlineLibraryConfigSection>(ConfigSectionName);

            // Converts the matched address into the book address on every enabled mirror, keeping
            // configuration order.
            Uri[] otherMirrors = hostInfo.Mirrors
                .OfType<MirrorConfigElement>()
                .Where(t => t.IsEnabled)
                .Select(t => _booksReferTemplate.BindByName(
                    new Uri(t.Url),
                    match.BoundVariables))
                .ToArray();

            // With mirrors A and B enabled and the input equal to A's form, [A, B] is returned as
            // is. With a single mirror, or an input not in the list, the input is put first.
            if ((otherMirrors.Length > 1) &&
                otherMirrors.Contains(uri))
            {
                return otherMirrors;
            }

            return new[] { uri }
                .Concat(otherMirrors)
                .ToArray();
        }

        // An address that does not match the prefix template is returned alone, without consulting
        // the configuration.
        return new[] { uri };
    }

    public virtual IMimeType OverrideBookFormat(IMimeType mimeType)
    {
        // Only the library's own FictionBook type is replaced, by the type registered for ".fb2".
        // Every other type is passed through.
        if (mimeType.Equals(DefaultMimeTypes.ApplicationFb))
        {
            return _mimeDatabase.GetMimeType(".fb2");
        }

        return mimeType;
    }

    #endregion
}

[OnlineLibrary("http://flibusta.net")]
internal sealed class FlibustaOnlineLibrary
    : OnlineLibraryBase
{
    #region Fields

    /// <summary>
    /// These templates hide the base class's private ones and are used only by this class's
    /// BuildDownloadUri.
    /// </summary>
    private static readonly UriTemplate _prefixTemplate =
        new UriTemplate("{schemeHostAndPort}/{rest}");

    private static readonly UriTemplate _booksReferTemplate =
        new UriTemplate("{schemeHostAndPort}/b/{id}");

    #endregion

    #region Construction

    [ImportingConstructor]
    public FlibustaOnlineLibrary(IConfigManager configManager, IMimeDatabase mimeDatabase)
        : base(configManager, mimeDatabase)
    {
    }

    #endregion

    #region Properties

    protected override String ConfigSectionName
    {
        get
        {
            return "FlibustaOnlineLibrary";
        }
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// This site's session is detected through a "PHPSESSID" cookie with a non-empty value instead
    /// of the base class's cookie name.
    /// </summary>
    protected override Boolean HasAuthCookie(Uri mirrorBaseUri)
    {
        CookieCollection cookies = this.Cookies.GetCookies(mirrorBaseUri);

        return cookies
            .Cast<Cookie>()
            .Any(t => (t.Name == "PHPSESSID") && (!String.IsNullOrEmpty(t.Value)));
    }

    protected override Uri BuildDownloadUri(Uri mirrorBaseUri, Uri bookBaseUri)
    {
        UriTemplateMatch match = _prefixTemplate.Match(mirrorBaseUri, bookBaseUri);

        var boundVariables = match.BoundVariables;
        // The full path and query of the book address are added under "rest" before binding into
        // the /b/{id} template.
        boundVariables.Add("rest", bookBaseUri.PathAndQuery);

        return _booksReferTemplate.BindByName(mirrorBaseUri, boundVariables);
    }

    protected override String BuildLoginBody(OnlineLibraryConfigSection settings)
    {
        // Same encoding as the base class, but the user name is sent in a field named "login".
        return String.Format(
            "login={0}&password={1}",
            Uri.EscapeDataString(settings.UserName ?? String.Empty),
            Uri.EscapeDataString(settings.PlainTextPassword ?? String.Empty));
    }

    #endregion
}
