using Nancy;
using Nancy.Bootstrapper;

namespace Nancy.Authentication.Basic
{
    /// <summary>
    /// Nancy HTTP extension methods for Basic authentication.
    /// </summary>
    public static class BasicHttpExtensions
    {
        /// <summary>
        /// Enables Basic authentication for the application.
        /// </summary>
        /// <param name="module">The <see cref="INancyModule"/> module.</param>
        /// <param name="configuration">The <see cref="BasicAuthenticationConfiguration"/> configuration used in the authentication process.</param>
        public static void EnableBasicAuthentication(this INancyModule module, BasicAuthenticationConfiguration configuration)
        {
            // Only forwards to BasicAuthentication.Enable, with authentication scoped to this
            // single module.
            BasicAuthentication.Enable(module, configuration);
        }

        /// <summary>
        /// Enables Basic authentication for the application.
        /// </summary>
        /// <param name="pipeline">The <see cref="IPipelines"/> being used by the application.</param>
        /// <param name="configuration">The <see cref="BasicAuthenticationConfiguration"/> configuration used in the authentication process.</param>
        public static void EnableBasicAuthentication(this IPipelines pipeline, BasicAuthenticationConfiguration configuration)
        {
            // Only forwards to BasicAuthentication.Enable, with authentication applied through the
            // application-wide pipelines.
            BasicAuthentication.Enable(pipeline, configuration);
        }
    }
}
