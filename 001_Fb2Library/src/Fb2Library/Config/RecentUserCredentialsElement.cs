/*
 * Keeps one saved login per database as a configuration element: the database id as key, a user
 * name, an optional password and a flag to remember it. Password holds Base64 text of bytes
 * protected with Windows DPAPI for the current user, and PlainTextPassword converts to and from
 * that form. When saving, the custom XML writer leaves the password out unless RememberPassword is
 * true, so a password that is not remembered is not written.
 */
using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace Fb2Library.Config
{
    [Serializable]
    public sealed class RecentUserCredentialsElement : ConfigurationElement
    {
        /// <summary>
        /// Descriptors are per instance, built in the constructor and returned by Properties; each
        /// accessor below reads and writes its value through them.
        /// </summary>
        private readonly ConfigurationProperty databaseId;
        private readonly ConfigurationProperty userName;
        private readonly ConfigurationProperty password;
        private readonly ConfigurationProperty rememberPassword;
        private readonly ConfigurationPropertyCollection properties;

        public RecentUserCredentialsElement()
        {
            // DatabaseId is required and is the key the credentials collection uses; UserName is
            // required, Password may stay null and RememberPassword defaults to false.
            this.databaseId = new ConfigurationProperty(nameof(DatabaseId), typeof(string), null, ConfigurationPropertyOptions.IsKey | ConfigurationPropertyOptions.IsRequired);
            this.userName = new ConfigurationProperty(nameof(UserName), typeof(string), null, ConfigurationPropertyOptions.IsRequired);
            this.password = new ConfigurationProperty(nameof(Password), typeof(string), null);
            this.rememberPassword = new ConfigurationProperty(nameof(RememberPassword), typeof(bool), false);

            var properties = new ConfigurationPropertyCollection();
            properties.Add(this.databaseId);
            properties.Add(this.userName);
            properties.Add(this.password);
            properties.Add(this.rememberPassword);

            this.properties = properties;
        }

        /// <summary>
        /// Any string, as long as its always the same.
        /// </summary>
        private static readonly byte[] entropy = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        protected override ConfigurationPropertyCollection Properties => this.properties;

        [ConfigurationProperty(nameof(DatabaseId), DefaultValue = null)]
        public string DatabaseId
        {
            get { return (string)this[this.databaseId]; }
            set { this[this.databaseId] = value; }
        }

        [ConfigurationProperty(nameof(UserName), DefaultValue = null)]
        public string UserName
        {
            get { return (string)this[this.userName]; }
            set { this[this.userName] = value; }
        }

        [ConfigurationProperty(nameof(Password), DefaultValue = null)]
        public string Password
        {
            get { return (string)this[this.password]; }
            set { this[this.password] = value; }
        }

        [ConfigurationProperty(nameof(RememberPassword), DefaultValue = false)]
        public bool RememberPassword
        {
            get { return (bool)this[this.rememberPassword]; }
            set { this[this.rememberPassword] = value; }
        }

        /// <summary>
        /// Writes DatabaseId and UserName in every case, Password only when RememberPassword is
        /// true and it is non-empty, then RememberPassword via WriteValue as lowercase true or
        /// false. The finally block closes the element even if an attribute write throws. A null
        /// writer writes nothing, and true is returned either way.
        /// </summary>
        protected override bool SerializeToXmlElement(XmlWriter writer, string localName)
        {
            if (writer != null)
            {
                writer.WriteStartElement(localName);

                try
                {
                    writer.WriteAttributeString(nameof(DatabaseId), this.DatabaseId);
                    writer.WriteAttributeString(nameof(UserName), this.UserName);
                    if (this.RememberPassword && !string.IsNullOrEmpty(this.Password))
                    {
                        writer.WriteAttributeString(nameof(Password), this.Password);
                    }
                    writer.WriteStartAttribute(nameof(RememberPassword));
                    writer.WriteValue(this.RememberPassword);
                    writer.WriteEndAttribute();
                }
                finally
                {
                    writer.WriteEndElement();
                }
            }

            return true;
        }

        public string PlainTextPassword
        {
            // Returns null when nothing is stored or DPAPI cannot unprotect the data, for example
            // when another Windows user protected it; otherwise it Base64-decodes, unprotects with
            // the same entropy as the setter and reads the bytes as UTF-8.
            get
            {
                if (this.Password == null)
                {
                    return null;
                }

                byte[] utf8Password;
                try
                {
                    utf8Password = ProtectedData.Unprotect(Convert.FromBase64String(this.Password), entropy, DataProtectionScope.CurrentUser);
                }
                catch (CryptographicException)
                {
                    return null;
                }

                return Encoding.UTF8.GetString(utf8Password);
            }

            // Null and empty input both protect an empty array, so Password is never null
            // afterwards: set null, then read, and the result is an empty string.
            set
            {
                var utf8Password = new byte[0];

                if (!string.IsNullOrEmpty(value))
                {
                    utf8Password = Encoding.UTF8.GetBytes(value);
                }

                this.Password = Convert.ToBase64String(ProtectedData.Protect(utf8Password, entropy, DataProtectionScope.CurrentUser));
            }
        }
    }
}
