// A working replacement for Nancy's basic authentication, compiled into Fb2Library.Httpd beside the
// three Nancy.Authentication.Basic files it carries (it takes their BasicAuthenticationConfiguration).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Nancy.Bootstrapper;

namespace Nancy.Authentication.Basic
{
    /// <summary>
    /// Determines when the browser is asked for credentials (WWW-Authenticate on a 401).
    /// </summary>
    public enum UserPromptBehaviour
    {
        Never,
        Always,
        NonAjax
    }

    public static class BasicAuthentication
    {
        /// <summary>
        /// Every request: an "Authorization: Basic ..." header sets the context's user when the
        /// validator knows it; a 401 answer asks for credentials as the configuration says.
        /// </summary>
        public static void Enable(IPipelines pipelines, BasicAuthenticationConfiguration configuration)
        {
            if (pipelines == null)
            {
                throw new ArgumentNullException("pipelines");
            }
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }
            pipelines.BeforeRequest += GetCredentialRetrievalHook(configuration);
            pipelines.AfterRequest += GetAuthenticationPromptHook(configuration);
        }

        /// <summary>
        /// The module's routes answer 401 to a request without a known user.
        /// </summary>
        public static void Enable(INancyModule module, BasicAuthenticationConfiguration configuration)
        {
            if (module == null)
            {
                throw new ArgumentNullException("module");
            }
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }
            module.Before += GetCredentialRetrievalHook(configuration);
            // Only a null user is refused here, whereas Nancy's RequiresAuthentication also
            // refuses a user whose UserName is empty or whitespace.
            module.Before += ctx => ctx.CurrentUser == null ? (Response)HttpStatusCode.Unauthorized : null;
            module.After += GetAuthenticationPromptHook(configuration);
        }

        private static Func<NancyContext, Response> GetCredentialRetrievalHook(BasicAuthenticationConfiguration configuration)
        {
            return context =>
            {
                IEnumerable<string> values;
                if (context.Request.Headers.TryGetValue("Authorization", out values))
                {
                    string header = values.FirstOrDefault();
                    if (header != null && header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            string credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
                            int index = credentials.IndexOf(':');
                            if (index >= 0)
                            {
                                // The validator's result is stored even when it is null, so it
                                // replaces any user set earlier; Nancy sets CurrentUser only when
                                // the validator returns a user.
                                context.CurrentUser = configuration.UserValidator.Validate(credentials.Substring(0, index), credentials.Substring(index + 1));
                            }
                        }
                        catch (FormatException)
                        {
                        }
                    }
                }
                return null;
            };
        }

        private static Action<NancyContext> GetAuthenticationPromptHook(BasicAuthenticationConfiguration configuration)
        {
            return context =>
            {
                if (context.Response == null || context.Response.StatusCode != HttpStatusCode.Unauthorized)
                {
                    return;
                }
                IEnumerable<string> requestedWith;
                bool isAjax = context.Request.Headers.TryGetValue("X-Requested-With", out requestedWith) && requestedWith.Contains("XMLHttpRequest");
                if (configuration.UserPromptBehaviour == UserPromptBehaviour.Always || (configuration.UserPromptBehaviour == UserPromptBehaviour.NonAjax && !isAjax))
                {
                    context.Response.Headers["WWW-Authenticate"] = string.Format("Basic realm=\"{0}\"", configuration.Realm);
                }
            };
        }
    }
}
