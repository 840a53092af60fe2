/*
 * Opens libraries and tracks background tasks for the main window. BeginTask and BeginModalTask
 * keep a locked list of task tokens, and ActiveTask exposes the newest one until its completion
 * removes it. OpenFile sends a file by extension to a database factory from the MEF container, to
 * a connection settings reader or to the import log. A settings file connects on a
 * BackgroundWorker after asking for a missing password, while a database file opens synchronously.
 * Authenticate first tries remembered credentials or the library owner, then loops a login dialog
 * on the UI thread until a user is authenticated or the dialog is cancelled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using BLToolkit.Data;
using BLToolkit.Data.DataProvider;
using EQATEC.Analytics.Monitor;
using FirebirdSql;
using FirebirdSql.Data.FirebirdClient;
using Fb2Library.Config;
using Fb2Library.Credits;
using Fb2Library.Data;
using Fb2Library.Dialogs;
using Fb2Library.Entities;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Properties;
using Fb2Library.Providers;
using Fb2Library.Services;
using Fb2Library.ViewModels;
using Fb2Library.Views;

namespace Fb2Library
{
  public partial class MainWindow : Fluent.RibbonWindow, IObjectFactory, IProgressMonitor, IConnectionProvider, Fb2Library.Providers.IServiceProvider, IUserInfoProvider, IAsyncManager, INotificationManager, IViewManager, IPartImportsSatisfiedNotification, INotifyPropertyChanged
  {
    /// <summary>
    /// Returns the most recently begun task that is still running, or null when the list is empty;
    /// read under the same lock that guards every change to the list.
    /// </summary>
    public TaskToken ActiveTask { get { lock (taskLock) { return this.taskList.LastOrDefault(); } } }

    /// <summary>
    /// With tasks A then B begun, completing B removes it and ActiveTask falls back to A; the
    /// handler detaches itself so a finished token keeps no reference to the window.
    /// </summary>
    private void OnTaskCompleted(object sender, EventArgs e)
    {
      TaskToken task = sender as TaskToken;
      if (task != null)
      {
        task.TaskCompleted -= OnTaskCompleted;
        lock (this.taskLock)
          taskList.Remove(task);
        NotifyPropertyChanged("ActiveTask");
      }
    }

    public ITaskToken BeginTask(string name, int totalWork, bool cancelable)
    {
      // The token is subscribed before it is added, so its completion always removes it from the
      // list again.
      TaskToken token = new TaskToken(name, totalWork, cancelable);
      token.TaskCompleted += this.OnTaskCompleted;
      lock (this.taskLock)
        this.taskList.Add(token);
      NotifyPropertyChanged("ActiveTask");
      return token;
    }

    public ITaskToken BeginModalTask(string name, int totalWork, bool cancelable)
    {
      ITaskToken token = BeginTask(name, totalWork, cancelable);
      // The hide is marshalled through the dispatcher so it runs on the window's thread whichever
      // thread raises the completion.
      token.TaskCompleted += (object sender, EventArgs e) => Dispatcher.Invoke(
        System.Windows.Threading.DispatcherPriority.Normal, (Action)HideBusyIndicator);
      // Setting the indicator directly means this method must be called on the UI thread.
      busyIndicator.IsBusy = true;
      return token;
    }

    #region Database connection handling

    private void OpenFile(string filename)
    {
      // GetExtension can return null, hence the empty fallback; lowering the case makes
      // "Books.SQLITE" match ".sqlite".
      string extension = (Path.GetExtension(filename) ?? string.Empty).ToLowerInvariant();
      switch (extension)
      {
        case ".sqlite":
        case ".db":
          analyticsMonitor.TrackFeature(@"File.Open.SQLite");
          this.OpenDatabaseFile<ArchiveDatabaseFactory>(filename);
          break;
        case ".mdb":
          analyticsMonitor.TrackFeature(@"File.Open.SQLite");
          this.OpenDatabaseFile<LegacyDatabaseFactory>(filename);
          break;
        case ".settings":
          analyticsMonitor.TrackFeature(@"File.Open.ConnectionSettings");
          this.OpenDatabaseConnection(filename);
          break;
        case ".htm":
        case ".html":
          analyticsMonitor.TrackFeature(@"File.Open.ImportLog");
          this.OpenImportLog(filename);
          break;
        default:
          // Any other extension, including none at all, is opened through the legacy database
          // factory.
          this.OpenDatabaseFile<LegacyDatabaseFactory>(filename);
          break;
      }
    }

    /// <summary>
    /// Reads connection settings from an XML file; on any read or parse failure it shows an error
    /// box with the exception message and returns without touching the current connection.
    /// </summary>
    private void OpenDatabaseConnection(string filename)
    {
      ConnectionSettings connectionSettings;
      XmlSerializer serializer = new XmlSerializer(typeof(ConnectionSettings));
      try
      {
        // DTD processing is prohibited and no resolver is set, so the file cannot pull in external
        // entities.
        XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
        using (TextReader textReader = new StreamReader(filename))
        using (XmlReader reader = XmlReader.Create(textReader, readerSettings))
          connectionSettings = (ConnectionSettings)serializer.Deserialize(reader);
      }
      catch (Exception ex)
      {
        ErrorBox dialog = new ErrorBox { Title = Strings.Fb2LibraryTitle, Header = Strings.MainWindow_OpenConfigErrorHeader };
        dialog.Content = Strings.MainWindow_OpenConfigErrorContent;
        // The dialog is only owned by the window once it is visible, for example not yet during
        // startup.
        dialog.Owner = IsVisible ? this : null;
        dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.OK));
        dialog.ExpansionContent = ex.Message;
        dialog.Show();
        return;
      }
      this.OpenDatabaseConnection(connectionSettings, filename);
    }

    private void OpenDatabaseConnection(ConnectionSettings connectionSettings)
    {
      // With no filename, a successful connection is not added to the recent file list.
      this.OpenDatabaseConnection(connectionSettings, null);
    }

    private void OpenDatabaseConnection(ConnectionSettings connectionSettings, string filename)
    {
      if (connectionSettings == null) throw new ArgumentNullException("connectionSettings");

      // Settings of a module's kind (SQL Server) connect through the factory the module exports for
      // them; the program's own settings through Firebird's.
      Lazy<IConnectionFactory, IConnectionFactoryMetadata> moduleFactory = container.GetExports<IConnectionFactory, IConnectionFactoryMetadata>()
        .FirstOrDefault(f => f.Metadata.ConnectionSettings == connectionSettings.GetType());
      // The export is chosen by exact runtime type equality, so a settings subclass matches no
      // module and falls back to the legacy factory.
      IConnectionFactory connectionFactory = moduleFactory != null ? moduleFactory.Value : container.GetExportedValue<LegacyDatabaseFactory>();

      // A null password means none was stored and prompts the user; an empty string is taken as a
      // real password. Cancelling throws UserCanceledException before any worker is started.
      if (connectionSettings.Password == null)
      {
        CredentialDialog credentialsDialog = new CredentialDialog
          {
            ShowSaveCheckBox = false,
            ShowUIForSavedCredentials = false,
            UseApplicationInstanceCredentialCache = false,
            Target = string.IsNullOrEmpty(connectionSettings.ServerName) ? @"localhost" : connectionSettings.ServerName,
            UserName = connectionSettings.Username,
            WindowTitle = Strings.Fb2LibraryTitle
          };

        if (!credentialsDialog.ShowDialog(this))
          throw new UserCanceledException();

        connectionSettings.Username = credentialsDialog.UserName;
        connectionSettings.PlainTextPassword = credentialsDialog.Password;
      }

      // The provider factory is created on the calling thread; only OpenDatabase runs on the
      // worker.
      IConnectionProviderFactory providerFactory = connectionFactory.CreateFactory(connectionSettings);

      var createDbWorker = new BackgroundWorker();

      createDbWorker.DoWork += (sender, args) =>
      {
        args.Result = this.OpenDatabase(providerFactory, ConnectionOptions.Default);
      };

      CompletionHandler completionHandler = new CompletionHandler();

      createDbWorker.RunWorkerCompleted += (sender, args) =>
      {
        // A failure inside OpenDatabase arrives here as args.Error and leaves the current
        // connection and filename unchanged.
        if (args.Error != null)
        {
          ErrorBox error = new ErrorBox();
          error.Title = Strings.Fb2LibraryTitle;
          error.Header = Strings.Main_OpenCancelledByErrorHeader;
          error.Content = Strings.Main_OpenCancelledByErrorContent;
          error.Owner = IsVisible ? this : null;
          error.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.OK));
          error.ExpansionContent = args.Error.Message;
          error.Show();
        }
        else
        {
          // The connection switches only after success, and the recent file and CurrentFilename
          // are recorded only when the settings came from a file.
          this.OpenConnection((IConnectionProvider)args.Result);
          if (filename != null)
          {
            jumpListManager.AddRecentFile(filename);
            CurrentFilename = filename;
          }
        }
      };

      createDbWorker.RunWorkerAsync();
    }

    private void OpenDatabaseFile<T>(string filename) where T : IConnectionFactory
    {
      IConnectionFactory connectionFactory = (IConnectionFactory)container.GetExportedValue<T>();
      this.OpenDatabaseFile(connectionFactory, filename);
    }

    internal void OpenDatabaseFile(IConnectionFactory connectionFactory, string filename)
    {
      // Reopening the library that is already open does nothing; with no open connection the check
      // is skipped.
      if (connectionProvider != null && connectionFactory.IsSameConnection(connectionProvider, filename))
        // Do nothing, if the target connection is the same as already opened.
        return;

      IConnectionProviderFactory factory = connectionFactory.CreateFactory(filename);
      // Unlike the settings path this runs synchronously, so an exception from OpenDatabase
      // reaches the caller before the recent list or CurrentFilename change.
      IConnectionProvider provider = this.OpenDatabase(factory, ConnectionOptions.Default);
      jumpListManager.AddRecentFile(filename);
      CurrentFilename = filename;
      this.OpenConnection(provider);
    }

    /// <summary>
    /// Connects to Firebird, creates the CONFIGURATION table if it is missing, stores a fresh GUID
    /// under the JournalId key and returns it. Each call replaces the previous id.
    /// </summary>
    private string CreateDatabaseId(string connectionString)
    {
      try
      {
        // FirebirdSql.Data.FirebirdClient requires a proper charset, even the select doesn't involve any
        // database activity. That's why we ensure to have a more or less random valid FB charset here
        // which will then be replaced by a more adequate value when the connection was established
        // successfully.
        FbConnectionStringBuilder fbConnectionStringBuilder = new FbConnectionStringBuilder(connectionString)
          { Charset = "UTF8" };

        using (FbConnection connection = new FbConnection(fbConnectionStringBuilder.ToString()))
        {
          connection.Open();

          DataTable tables = connection.GetSchema("Tables");
          // The filter matches only the exact upper-case table name returned by the schema.
          if (tables.Select("TABLE_NAME = 'CONFIGURATION'").Length == 0)
          {
            using (FbCommand createConfigCommand = connection.CreateCommand())
            {
              createConfigCommand.CommandType = CommandType.Text;
              createConfigCommand.CommandText = Squirrel.Data.Firebird.TableDefinitionScripts.ConfigTable;
              createConfigCommand.ExecuteNonQuery();
            }
          }

          string newDatabaseId = Guid.NewGuid().ToString();

          using (FbCommand updateJournalIdCommand = connection.CreateCommand())
          {
            updateJournalIdCommand.CommandType = CommandType.Text;
            // The upsert keyed on CONFIG_KEY keeps a single JournalId row however often this runs.
            updateJournalIdCommand.CommandText = "update or insert into CONFIGURATION (CONFIG_KEY, CONFIG_VALUE) values ('JournalId', @DatabaseId) matching (CONFIG_KEY)";
            // A GUID in its default string form is 36 characters, which fits the 40-character
            // parameter.
            updateJournalIdCommand.Parameters.Add("DatabaseId", FbDbType.VarChar, 40).Value = newDatabaseId;
            updateJournalIdCommand.ExecuteNonQuery();
          }
          return newDatabaseId;
        }
      }
      catch (FbException fbEx)
      {
        // The dialog is raised through the dispatcher because this may run off the UI thread; Show
        // is non-modal, so Invoke returns once it is displayed.
        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
          (ThreadStart)(() =>
          {
            string message = fbEx.Message;
            // Two error codes get fixed texts; every other code keeps the driver's own message.
            switch (fbEx.ErrorCode)
            {
              case -902:
                message = "Cannot Connect to Firebird Server.\r\nIs the service running?";
                break;
              case 335544344:
                message = "Authentication Failed.";
                break;
            }

            ErrorBox dialog = new ErrorBox { Title = Strings.Fb2LibraryTitle };
            dialog.Header = Strings.MainWindow_FirebirdIncompatibleServerHeader;
            dialog.Content = Strings.MainWindow_FirebirdIncompatibleServerContent;
            dialog.Owner = IsVisible ? this : null;
            dialog.ButtonsSource = new[] { new TaskDialogButtonData(TaskDialogButtons.OK) };
            dialog.ExpansionContent = message;
            dialog.Show();
          }));
        // The Firebird error is turned into a cancellation after being shown, so callers do not
        // report it a second time; exceptions of other types propagate unchanged.
        throw new UserCanceledException();
      }
    }

    /// <summary>
    /// Authenticates the specified user within the current connection. Returns false, if authentication
    /// was not successful and the username/password needs to be changed. In this case connect must be called
    /// again to provide new credentials.
    /// </summary>
    /// <returns>False, if credentials are incorrect or user is disabled, true otherwise.</returns>
    internal bool AuthenticateUser(IConnectionProvider connectionProvider, string username, string password)
    {
      // Looks up the first user with exactly this name and compares passwords ordinally, treating
      // null as empty, so a user with no stored password matches both null and "".
      using (DbManager db = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
      {
        UserInfo userInfo = db.GetTable<UserInfo>().FirstOrDefault(ui => ui.UserName == username);
        if (userInfo == null)
          return false;

        if (String.Compare(userInfo.UserPass ?? string.Empty, password ?? string.Empty, StringComparison.Ordinal) == 0)
        {
          // The event is only published when the identity actually changes, while UserName is
          // notified on every successful check.
          if (currentUserId != userInfo.UserId || currentUserName != userInfo.UserName)
          {
            // The arguments are built before the fields are overwritten, so they carry the
            // previous user.
            var eventArgs = new CurrentUserChangedEventArgs(currentUserId, currentUserName);
            currentUserId = userInfo.UserId;
            currentUserName = userInfo.UserName;
            currentUser = userInfo;
            eventAggregator.GetEvent<CurrentUserChangedEvent>().Publish(eventArgs);
          }

          NotifyPropertyChanged("UserName");
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// The user to log on without asking: the one remembered for this library, with the password
    /// remembered for it (HasPassword tells whether one was), or else the library's owner, who
    /// logs on with an empty password when the owner has none.
    /// </summary>
    private UserInfo GuessUserInfo(RecentUserCredentialsElement recentCredentials, IConnectionProvider connectionProvider)
    {
      // Remembered credentials take precedence and no query is made; HasPassword mirrors whether
      // the password was remembered.
      if (recentCredentials != null)
        return new UserInfo { UserName = recentCredentials.UserName, UserPass = recentCredentials.PlainTextPassword, HasPassword = recentCredentials.RememberPassword };

      using (DbManager db = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
      {
        // Returns null when no owner exists, which sends Authenticate straight to the login
        // dialog.
        UserInfo owner = db.GetTable<UserInfo>().FirstOrDefault(ui => ui.IsOwner);
        if (owner != null)
        {
          // HasPassword now tells whether a password to try is known: the empty one of an owner
          // who has none; an owner with a password is asked for it.
          bool passwordless = !owner.HasPassword;
          owner.UserPass = passwordless ? string.Empty : null;
          owner.HasPassword = passwordless;
        }
        return owner;
      }
    }

    /// <summary>
    /// Tries a silent log-on first and shows the login dialog when force is set, when no user can
    /// be guessed, when no password is known or when the silent attempt fails.
    /// </summary>
    private void Authenticate(string databaseId, bool force, IConnectionProvider connectionProvider)
    {
      if (string.IsNullOrEmpty(databaseId))
        throw new ArgumentNullException("databaseId");

      RecentUserCredentialsConfigSection recentUserCredentials = null;
      RecentUserCredentialsElement recentCredentials = null;
      try
      {
        // Configuration errors are ignored and leave recentCredentials null, so the owner is
        // guessed instead.
        recentUserCredentials = this.configManager.GetConfigSection<RecentUserCredentialsConfigSection>("recentUserCredentials");
        recentCredentials = recentUserCredentials.Items[databaseId];
      }
      catch (ConfigurationException) { }

      UserInfo userInfo = GuessUserInfo(recentCredentials, connectionProvider);

      bool autoLoginSuccessful = true;
      // AuthenticateUser is only reached when every earlier condition is false; otherwise
      // autoLoginSuccessful stays true, so the dialog reports no failed auto-login when none was
      // tried. For example, a guessed owner with HasPassword false skips the attempt and opens the
      // dialog with it still true.
      if (force || userInfo == null || !userInfo.HasPassword || !(autoLoginSuccessful = AuthenticateUser(connectionProvider, userInfo.UserName, userInfo.UserPass)))
      {
        TaskScheduler dispatcherScheduler = null;

        // The scheduler is captured on the dispatcher thread so the dialog task below runs on the
        // UI thread, while this thread waits for it.
        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
          (Action)(() => dispatcherScheduler = TaskScheduler.FromCurrentSynchronizationContext()));

        Task t = Task.Factory.StartNew(() =>
        {
          LoginDialog loginDialog = new LoginDialog();
          loginDialog.Owner = this;
          loginDialog.DatabaseId = databaseId;
          // Marks the dialog only when the INTERBASE_TABLE parameter exists and equals "BOOKS".
          loginDialog.IsRussian = connectionProvider.Parameters.ContainsKey(@"INTERBASE_TABLE") && connectionProvider.Parameters[@"INTERBASE_TABLE"] == @"BOOKS";
          loginDialog.AutoLoginSuccessful = autoLoginSuccessful;
          loginDialog.Username = userInfo == null ? string.Empty : userInfo.UserName;
          loginDialog.ShowInTaskbar = false;
          loginDialog.Toolkit.VateaRegister = RegistrationConfigSection.Config.VateaRegister;
          // Changes to the toolkit's VateaRegister flag are written straight back to the
          // registration configuration.
          loginDialog.Toolkit.PropertyChanged += (sender, e) =>
          {
            LoginDialogToolkit toolkit = (LoginDialogToolkit)sender;
            if (e.PropertyName == "VateaRegister")
              RegistrationConfigSection.Config.VateaRegister = toolkit.VateaRegister;
          };

          // Repeats until the dialog authenticates a user; cancelling throws, and an exception
          // from the toolkit is shown and the dialog reappears.
          do
          {
            bool result = loginDialog.ShowDialog() == true;
            if (!result)
              throw new UserCanceledException();

            try
            {
              if (loginDialog.AuthenticateUser(connectionProvider))
                break;
            }
            catch (Exception ex)
            {
              ErrorBox error = new ErrorBox
              {
                Title = Strings.Fb2LibraryTitle,
                Owner = IsVisible ? this : null,
                Header = string.Format(Strings.Main_ToolkitExceptionHeader, loginDialog.Toolkit.DisplayName), 
                Content = Strings.Main_ToolkitExceptionContent,
                ExpansionContent = ex.Message,
                Buttons = { new TaskDialogButtonData(TaskDialogButtons.OK) }
              };

              error.ShowDialog();
            }
          }
          while (true);
        }, CancellationToken.None, TaskCreationOptions.None, dispatcherScheduler);

        // Exceptions from the task arrive wrapped in an AggregateException;
        // OperationCanceledException is swallowed and the first inner exception of any other type
        // is rethrown.
        try { t.Wait(); }
        catch (AggregateException ex)
        {
          foreach (Exception innerException in ex.InnerExceptions)
          {
            if (!(innerException is OperationCanceledException)) throw innerException;
          }
        }
      }
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Calls the container's generic GetExportedValue with a type known only at run time and casts
    /// the result to T.
    /// </summary>
    private static T GetExportedValue<T>(CompositionContainer container, Type contractType)
    {
      // An empty Type array selects the overload without parameters; if none is found the method
      // returns default(T), and errors thrown inside the export arrive wrapped in
      // TargetInvocationException.
      MethodInfo method = typeof(CompositionContainer).GetMethod("GetExportedValue", new Type[0]);
      if (method != null)
      {
        method = method.MakeGenericMethod(new[] { contractType });
        return (T)method.Invoke(container, new object[0]);
      }

      return default(T);
    }

    #endregion
  }
}
