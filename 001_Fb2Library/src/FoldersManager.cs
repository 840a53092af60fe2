// ReSharper disable InconsistentNaming
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows;
using Fb2Library;
using Fb2Library.Config;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Properties;
using Fb2Library.Providers;
using Fb2Library.Services;
using MainWindow = Fb2Library.MainWindow;

/// <summary>
/// Exported part that turns the configured import folders into concrete paths by running them
/// through the variable manager's substitution. It also supplies five dynamic variables (temp
/// folder, library folder, per-library data folder, library id, mount point) to that same
/// substitution. The imports are set through write-only properties. OnImportsSatisfied must run
/// before any path property is read, because only it loads the import settings.
/// </summary>
[Export(typeof(IFoldersManager))]
internal sealed class FoldersManager
    : IFoldersManager, IPartImportsSatisfiedNotification
{
    // ReSharper disable InconsistentNaming
    private IConfigManager m_configManager;

    private IVariableManager m_variableManager;

    private IEventAggregator m_eventAggregator;

    /// <summary>
    /// Read by CurrentDirectoryVariable on every evaluation to find the file currently open in the
    /// window.
    /// </summary>
    private MainWindow m_mainWindow;

    private IDatabaseInfoProvider m_databaseInfoProvider;

    /// <summary>
    /// Stays null until OnImportsSatisfied. Any path property read before then dereferences null
    /// and throws NullReferenceException.
    /// </summary>
    private ImportsConfigSection m_importSettings;

    // ReSharper restore InconsistentNaming

    private readonly TempDirectoryVariable _tempPathVariableStub;

    /// <summary>
    /// Each variable instance is created once in the constructor and returned unchanged by its
    /// export property, so every consumer shares the same object.
    /// </summary>
    private readonly CurrentDirectoryVariable _libraryPathVariableStub;

    private readonly AppDataLibraryVariable _libraryDataVariableStub;

    private readonly DelegateVariable _libraryIdVariableStub;

    private readonly DelegateVariable _mountPointVariableStub;

    private String m_databaseId;

    private String m_mountPoint;

    #region Construction

    /// <summary>
    /// The variables keep a back-reference to this manager rather than copied values. Their Value
    /// therefore reflects the fields at substitution time, including later event-driven updates.
    /// </summary>
    public FoldersManager()
    {
        _tempPathVariableStub = new TempDirectoryVariable();
        _libraryPathVariableStub = new CurrentDirectoryVariable(this);
        _libraryDataVariableStub = new AppDataLibraryVariable(this);
        // The lambda runs on each Value read. A database id that changes after construction is
        // picked up without recreating the variable.
        _libraryIdVariableStub = new DelegateVariable(this, "@LibraryId", t => t.m_databaseId);
        _mountPointVariableStub = new DelegateVariable(this, "@MountPoint", t => t.m_mountPoint);
    }

    #endregion

    #region Imports

    /// <summary>
    /// Write-only so the container can inject the dependency; nothing in this class reads it back
    /// through the property.
    /// </summary>
    [Import(typeof(IConfigManager))]
    protected IConfigManager ConfigManager
    {
        set
        {
            m_configManager = value;
        }
    }

    [Import(typeof(IVariableManager))]
    protected IVariableManager VariableManager
    {
        set
        {
            m_variableManager = value;
        }
    }

    [Import(typeof(IEventAggregator))]
    protected IEventAggregator EventAggregator
    {
        set
        {
            m_eventAggregator = value;
        }
    }

    /// <summary>
    /// Matched by the contract name "MainWindow" with contract type Window, but the setter is typed
    /// as the concrete MainWindow. That type provides CurrentFilename.
    /// </summary>
    [Import("MainWindow", typeof(Window))]
    protected MainWindow MainWindow
    {
        set
        {
            m_mainWindow = value;
        }
    }

    [Import(typeof(IDatabaseInfoProvider))]
    protected IDatabaseInfoProvider DatabaseInfoProvider
    {
        set
        {
            m_databaseInfoProvider = value;
        }
    }

    #endregion

    #region Exports

    /// <summary>
    /// Returns the single instance built in the constructor; the same pattern holds for the four
    /// exports below.
    /// </summary>
    [ExportVariable]
    protected IVariable TempPathVariable
    {
        get
        {
            return _tempPathVariableStub;
        }
    }

    [ExportVariable]
    protected IVariable LibraryPathVariable
    {
        get
        {
            return _libraryPathVariableStub;
        }
    }

    [ExportVariable]
    protected IVariable LibraryDataVariable
    {
        get
        {
            return _libraryDataVariableStub;
        }
    }

    [ExportVariable]
    protected IVariable LibraryIdVariable
    {
        get
        {
            return _libraryIdVariableStub;
        }
    }

    [ExportVariable]
    protected IVariable MountPointVariable
    {
        get
        {
            return _mountPointVariableStub;
        }
    }

    #endregion

    #region IPartImportsSatisfiedNotification Members

    /// <summary>
    /// Runs after every import has been set, so all the dependency fields are usable here. Settings
    /// are loaded first, then the handlers are subscribed, then the cached fields are seeded
    /// directly.
    /// </summary>
    public void OnImportsSatisfied()
    {
        m_importSettings = m_configManager.GetConfigSection<ImportsConfigSection>(ConfigFile.ImportsSectionName);

        m_eventAggregator
            .GetEvent<ConnectionStringChangedEvent>()
            .Subscribe(
                ThreadOption.PublisherThread,
                t =>
                {
                    // A connection change can point at a different database, so both the id and
                    // the mount point are reloaded.
                    m_databaseId = m_databaseInfoProvider.DatabaseId;
                    m_mountPoint = m_databaseInfoProvider.MountPoint;
                });

        // Initial snapshot. Without it both fields stay null until the first connection change,
        // and @LibraryId, @MountPoint and @LibraryData would resolve from null.
        m_databaseId = m_databaseInfoProvider.DatabaseId;
        m_mountPoint = m_databaseInfoProvider.MountPoint;

        m_eventAggregator
            .GetEvent<ConfigurationChangedEvent>()
            .Subscribe(
                ThreadOption.PublisherThread,
                t =>
                {
                    // Only a change named "Mount Point" refreshes state here. Null names and every
                    // other property are ignored, and the database id is left as is.
                    if (t.PropertyName != null)
                    {
                        switch (t.PropertyName)
                        {
                            case "Mount Point":
                                {
                                    m_mountPoint = m_databaseInfoProvider.MountPoint;
                                    break;
                                }
                        }
                    }
                });
    }

    #endregion

    #region IFoldersManager Members

    /// <summary>
    /// Substitution happens on every read, not once. The returned path follows the current database
    /// id, mount point and open file each time it is read.
    /// </summary>
    public String BadPath
    {
        get
        {
            return m_variableManager.Substitute(m_importSettings.BadPath.Path, true);
        }
    }

    public String TempPath
    {
        get
        {
            return m_variableManager.Substitute(m_importSettings.TempPath.Path, true);
        }
    }

    public String SourcesPath
    {
        get
        {
            return m_variableManager.Substitute(m_importSettings.SourcesPath.Path, true);
        }
    }

    public String DupesPath
    {
        get
        {
            return m_variableManager.Substitute(m_importSettings.DupesPath.Path, true);
        }
    }

    public String OldPath
    {
        get
        {
            return m_variableManager.Substitute(m_importSettings.OldPath.Path, true);
        }
    }

    #endregion

    #region Nested Types

    /// <summary>
    /// Variable whose name is fixed at construction and whose value is produced by calling the
    /// supplied function with the owner on each read.
    /// </summary>
    private sealed class DelegateVariable
        : IDynamicVariable, IVariable
    {
        private readonly FoldersManager m_owner;

        private readonly String m_name;

        private readonly Func<FoldersManager, String> m_valueProvider;

        [Localizable(false)]
        public DelegateVariable(FoldersManager owner, String name, Func<FoldersManager, String> valueProvider)
        {
            m_owner = owner;
            m_name = name;
            m_valueProvider = valueProvider;
        }

        public String Name
        {
            get
            {
                return m_name;
            }
        }

        public String Value
        {
            get
            {
                return m_valueProvider(m_owner);
            }
        }
    }

    private sealed class AppDataLibraryVariable
        : IDynamicVariable, IVariable
    {
        private readonly FoldersManager m_owner;

        public AppDataLibraryVariable(FoldersManager owner)
        {
            m_owner = owner;
        }

        public String Name
        {
            get
            {
                return "@LibraryData";
            }
        }

        public String Value
        {
            get
            {
                String localAppDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                // The doubled braces in the format emit literal braces. For example, id "lib1"
                // gives "{lib1}", and a null id gives "{}".
                String relativeDataPath = String.Format("{{{0}}}", m_owner.m_databaseId);

                relativeDataPath = TextSanitizer.SanitizeText(relativeDataPath, true);

                String separator = Path.DirectorySeparatorChar.ToString();

                // Path.Combine returns its second argument alone when that argument is rooted.
                // Stripping leading separators keeps the result under the application data folder.
                while (relativeDataPath.StartsWith(separator))
                {
                    relativeDataPath = relativeDataPath.Substring(1);
                }

                // Repeated separators are collapsed after the leading ones are removed, so the
                // combined path has no empty segments.
                relativeDataPath = TextSanitizer.CollapseRepeats(relativeDataPath, Path.DirectorySeparatorChar);

                return Path.Combine(localAppDataFolderPath, relativeDataPath);
            }
        }
    }

    private sealed class CurrentDirectoryVariable
        : IDynamicVariable, IVariable
    {
        private readonly FoldersManager m_owner;

        public CurrentDirectoryVariable(FoldersManager owner)
        {
            m_owner = owner;
        }

        public String Name
        {
            get
            {
                return "@LibraryPath";
            }
        }

        public String Value
        {
            get
            {
                String documentPath = m_owner.m_mainWindow.CurrentFilename;

                if (!String.IsNullOrEmpty(documentPath))
                {
                    // GetFullPath resolves a relative filename against the process's current
                    // directory before the folder part is taken.
                    return Path.GetDirectoryName(Path.GetFullPath(documentPath));
                }

                return String.Empty;
            }
        }
    }

    private sealed class TempDirectoryVariable
        : IDynamicVariable, IVariable
    {
        public String Value
        {
            get
            {
                return Path.GetTempPath();
            }
        }

        public String Name
        {
            get
            {
                return "@TempPath";
            }
        }
    }

    #endregion
}
