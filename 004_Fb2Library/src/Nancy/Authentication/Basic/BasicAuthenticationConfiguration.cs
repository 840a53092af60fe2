using System;

namespace Nancy.Authentication.Basic
{
    /// <summary>
    /// Provides configuration values for the <see cref="BasicAuthentication"/> module.
    /// </summary>
    public class BasicAuthenticationConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BasicAuthenticationConfiguration"/> class.
        /// </summary>
        /// <param name="userValidator">The instance of the <see cref="IUserValidator"/> that should be called to validate the userdetails in the client request.</param>
        /// <param name="realm">The authentication realm.</param>
        /// <param name="userPromptBehaviour">Determines the type of response sent when a request is not authenticated.</param>
        public BasicAuthenticationConfiguration(IUserValidator userValidator, string realm, UserPromptBehaviour userPromptBehaviour = UserPromptBehaviour.NonAjax)
        {
            // Both the validator and the realm are required, and an empty realm is rejected just
            // like a null one. The prompt behaviour defaults to NonAjax when not given.
            if (userValidator == null)
            {
                throw new ArgumentNullException("userValidator");
            }

            if (string.IsNullOrEmpty(realm))
            {
                throw new ArgumentException("realm");
            }

            // All three properties have private setters, so the configuration cannot change after
            // it is built.
            this.UserValidator = userValidator;
            this.Realm = realm;
            this.UserPromptBehaviour = userPromptBehaviour;
        }

        /// <summary>
        /// Gets the instance of the <see cref="IUserValidator"/> that should be called to validate the userdetails in the client request.
        /// </summary>
        /// <value>The <see cref="IUserValidator"/> instance.</value>
        public IUserValidator UserValidator { get; private set; }

        /// <summary>
        /// Gets the authentication realm.
        /// </summary>
        /// <value>The realm name.</value>
        public string Realm { get; private set; }

        /// <summary>
        /// Gets the behaviour type for responses sent when a request is not authenticated.
        /// </summary>
        /// <value>The <see cref="UserPromptBehaviour"/> value.</value>
        public UserPromptBehaviour UserPromptBehaviour { get; private set; }
    }
}
