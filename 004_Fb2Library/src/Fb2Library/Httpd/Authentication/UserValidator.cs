/*
 * Checks Nancy basic-authentication credentials against a user table that is read from the
 * database once and then held in memory. The list is loaded lazily on the first validation, under
 * double-checked locking. It is dropped whenever a connection-string-changed event is published,
 * so the next validation reloads from the new database. User names match case-insensitively and
 * passwords match exactly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

using BLToolkit.Data;

using Fb2Library.EventBroker;
using Fb2Library.Entities;
using Fb2Library.Events;
using Fb2Library.Providers;

using Nancy.Authentication.Basic;
using Nancy.Security;

namespace Fb2Library.Httpd.Authentication
{
    [Export(typeof(IUserValidator))]
    public class UserValidator : IUserValidator
    {
        private readonly object usersLock = new object();
        /// <summary>
        /// Volatile so the unlocked null check in Users sees a list published by another thread;
        /// null means "not loaded yet".
        /// </summary>
        private volatile IList<Fb2LibraryUser> users;

        private readonly IConnectionProvider provider;
        private readonly IEventAggregator eventAggregator;

        [ImportingConstructor]
        public UserValidator(IConnectionProvider provider, IEventAggregator eventAggregator)
        {
            this.provider = provider;
            this.eventAggregator = eventAggregator;
            // With PublisherThread the handler runs synchronously on the publishing thread, and it
            // clears the cache under the same lock that guards loading.
            eventAggregator.GetEvent<ConnectionStringChangedEvent>().Subscribe(ThreadOption.PublisherThread, delegate
            {
                lock (usersLock)
                {
                    users = null;
                }
            });
        }

        private static IList<Fb2LibraryUser> LoadUserList(DbManager db)
        {
            var userTable = db.GetTable<UserInfo>();

            // A null stored password becomes an empty string, so such a user matches only an empty
            // password.
            IQueryable<Fb2LibraryUser> userNames = from user in userTable
                                                   select new Fb2LibraryUser(user.UserName, user.UserPass ?? string.Empty);

            return userNames.ToList();
        }

        private IEnumerable<Fb2LibraryUser> Users
        {
            get
            {
                if (users == null)
                {
                    lock (usersLock)
                    {
                        // Re-checked inside the lock so that when two threads both pass the outer
                        // check, only the first one queries the database.
                        if (users == null)
                        {
                            var dbManager = provider.CreateDbManager(provider.ConnectionString);
                            using (dbManager)
                            {
                                users = LoadUserList(dbManager);
                            }
                        }
                    }
                }
                return users;
            }
        }

        public IUserIdentity Validate(string username, string password)
        {
            // Returns null when nothing matches; if several rows share a name differing only in
            // case, the first matching row wins.
            var foundUser = Users.FirstOrDefault(x => string.Compare(x.UserName, username, StringComparison.InvariantCultureIgnoreCase) == 0 && x.Password == password);
            return foundUser;
        }

        class Fb2LibraryUser : IUserIdentity
        {
            private string userName;
            private readonly string password;
            private IEnumerable<string> claims; 

            public Fb2LibraryUser(string userName, string password)
            {
                this.userName = userName;
                this.password = password;
                this.claims = Enumerable.Empty<string>();
            }

            /// <summary>
            /// The interface setter can rename the identity, while the public UserName stays
            /// read-only.
            /// </summary>
            string IUserIdentity.UserName
            {
                get { return userName; }
                set { userName = value; }
            }

            public string UserName
            {
                get { return userName; }
            }

            public string Password
            {
                get { return password; }
            }

            IEnumerable<string> IUserIdentity.Claims
            {
                get { return claims; }
                set { claims = value; }
            }
        }
    }
}
