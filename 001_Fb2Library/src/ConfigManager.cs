/*
 * Opens the application's configuration merged with per-user roaming and local files, hands out
 * typed sections from it, creating and adding any section that is missing, and writes back only
 * modified values. The constructor also counts physical and logical processors through WMI, and
 * CreateTaskParallelOptions turns those counts and the general section's limit into a
 * ParallelOptions. After MEF fills the container, export factories and event aggregator,
 * OnImportsSatisfied composes the export service chosen by the exports section into the container.
 * It repeats this whenever a configuration change reports the export property.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using System.Collections.Generic;
using Fb2Library.Config;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Services;
using Resources = Fb2Library.Config.Resources;

/// <summary>
/// Инкапсулирует настройки программы
/// </summary>
[Export(typeof (IConfigManager))]
sealed class ConfigManager: IConfigManager, IPartImportsSatisfiedNotification
{
  /// <summary>
  /// Single Configuration object opened in the constructor; every section lookup and SaveChanges
  /// goes through it, so added or edited sections persist only once SaveChanges runs.
  /// </summary>
  readonly Configuration config;
  /// <summary>
  /// The contract under which ReloadExportServices composes the export service the exports section selects.
  /// </summary>
  internal const string CurrentExportServiceContract = "CurrentExportService";

  CompositionContainer container;
  IEnumerable<ExportFactory<IExportService, IExportServiceMetadata>> exportServices;
  IEventAggregator eventAggregator;
  /// <summary>
  /// Part added by the last reload, kept so the next reload can remove it from the container before
  /// adding the replacement.
  /// </summary>
  ComposablePart exportToken;
  readonly int coreCount;
  readonly int logicalCoreCount;

  public ConfigManager()
  {
    var roaming = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
    var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
    var appConfigPath = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
    var configMap = new ExeConfigurationFileMap
                      {
                        ExeConfigFilename = appConfigPath,
                        RoamingUserConfigFilename = Path.Combine(roaming, Resources.RoamingUserConfigFile),
                        LocalUserConfigFilename = Path.Combine(local, Resources.LocalUserConfigFile)
                      };

    // PerUserRoamingAndLocal merges the exe file with the roaming and then the local user file, so
    // sections resolve to the most user-specific copy.
    config = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.PerUserRoamingAndLocal);
    if (config.HasFile)
    {
      Path.GetDirectoryName(Path.GetFullPath(config.FilePath));
      Path.GetFileName(config.FilePath);
    }

    //  Подсчет количества потоков
    coreCount = 0;
    logicalCoreCount = 0;

    var win32Proc = new ManagementObjectSearcher(Resources.WmiQueryCores);
    // Counts are summed over each processor object returned, so several sockets add up; an object
    // whose properties can't be read counts as one core of each kind.
    foreach (ManagementObject item in win32Proc.Get())
      try
      {
        logicalCoreCount += int.Parse(item[Resources.WmiPropertyCoresLogical].ToString());
        coreCount += int.Parse(item[Resources.WmiPropertyCoresPhysical].ToString());
      }
      catch (ManagementException)
      {
        logicalCoreCount++;
        coreCount++;
      }
  }

  [Import(typeof (CompositionContainer))]
  protected CompositionContainer Container { set { container = value; } }
  
  /// <summary>
  /// Экспортированные сервисы работы с книгами
  /// </summary>
  [ImportMany(AllowRecomposition = true)]
  public IEnumerable<ExportFactory<IExportService, IExportServiceMetadata>> ExportServices
  {
    get { return exportServices; }
    set { exportServices = value; }
  }

  [Import(typeof (IEventAggregator))]
  protected IEventAggregator EventAggregator { set { eventAggregator = value; } }

  /// <summary>
  /// Возвращает количество физических процессоров
  /// </summary>
  public int CoreCount { get { return coreCount; } }

  /// <summary>
  /// Возвращает количество логических процессоров
  /// </summary>
  public int LogicalCoreCount { get { return logicalCoreCount; } }

  /// <summary>
  /// Возвращает экземпляр класса в котором хранятся настройки
  /// </summary>
  public T GetConfigSection<T>(string sectionName)
    where T : ConfigurationSection, new()
  {
    if (sectionName == null)
      throw new ArgumentNullException(Resources.ArgumentSectionName);
    
    //  Обновляем содержимое секции
    ConfigurationManager.RefreshSection(sectionName);
    
    // A missing section comes back null; the new one allows definition down to the local user
    // level so it can be saved into the user files.
    var result = config.Sections[sectionName] as T;
    if (result == null)
    {
      //  Создаем новый экземпляр секции
      result = new T();
      result.SectionInformation.AllowOverride = true;
      result.SectionInformation.AllowExeDefinition = ConfigurationAllowExeDefinition.MachineToLocalUser;
      config.Sections.Add(sectionName, result);
    }

    return result;
  }

  public IDatabaseConfigSection GetDatabaseConfigSection()
  {
    return GetConfigSection<DatabaseConfigSection>(Resources.DatabaseSectionName);
  }

  public IGeneralConfigSection GetGeneralConfigSection()
  {
    return GetConfigSection<GeneralConfigSection>(Resources.GeneralSectionName);
  }

  public bool IsSectionExists<T>(string sectionName)
    where T: ConfigurationSection
  {
    if (sectionName == null)
      throw new ArgumentNullException(Resources.ArgumentSectionName);

    // Reading a malformed section throws ConfigurationException, which is reported as the section
    // not existing rather than passed on.
    try
    {
      //  Обновляем содержимое секции
      ConfigurationManager.RefreshSection(sectionName);

      var section = config.Sections[sectionName] as T;
      return section != null;
    }
    catch (ConfigurationException)
    {
      return false;
    }
  }

  public void SaveChanges()
  {
    // Modified writes only properties that changed since loading.
    config.Save(ConfigurationSaveMode.Modified);
  }

  void ReloadExportServices()
  {
    //  Выбираем текущий экспорт из конфигурационного файла
    var configExport = GetConfigSection<ExportsConfigSection>(Resources.ExportsSectionName);
    // Matches by ServiceId; when none matches, the old part is still removed but nothing replaces
    // it.
    var currentExport = ExportServices.Where(item => item.Metadata.ServiceId == configExport.ServiceId).FirstOrDefault();

    var batch = new CompositionBatch();
    //  Удаление предыдущего сервиса
    if (exportToken != null)
      batch.RemovePart(exportToken);
    //  Создание и сохранение нового сервиса для пременения его настроек в дальнейшем
    if (currentExport != null)
      exportToken = batch.AddExportedValue(CurrentExportServiceContract, currentExport.CreateExport().Value);
    container.Compose(batch);
  }

  /// <summary>
  /// Runs once MEF has set the imports, so container, ExportServices and eventAggregator are
  /// available; subscribing on the publisher thread runs reloads synchronously inside the publish
  /// call.
  /// </summary>
  public void OnImportsSatisfied()
  {
    ReloadExportServices();

    eventAggregator.GetEvent<ConfigurationChangedEvent>().Subscribe(ThreadOption.PublisherThread, ReloadExportServices);
  }

  /// <summary>
  /// Предварительный расчет необходимого количества параллельных потоков для задачи тасков
  /// </summary>
  /// <param name="initParallelThreadsCount">Начальное значения количества одновременных потоков</param>
  /// <returns>Скорректированное количество потоков в соответствии с настройками</returns>
  public ParallelOptions CreateTaskParallelOptions(int initParallelThreadsCount)
  {
    var gcs = GetConfigSection<GeneralConfigSection>(Resources.GeneralSectionName);
    // Example: 4 physical and 8 logical cores with MaxDegreeOfParallelism 2 give threads 8 and
    // tasks 2; with initParallelThreadsCount 3 the result is 3, since the initial count acts as a
    // floor. A limit of 0 or below leaves tasks at 8.
    var threads = Math.Max(CoreCount, LogicalCoreCount);
    var tasks = gcs.MaxDegreeOfParallelism > 0
                  ? Math.Min(threads, gcs.MaxDegreeOfParallelism)
                  : threads;
    //  Расчет реального количества параллельных загрузчиков
    tasks = Math.Max(initParallelThreadsCount, tasks);
    return new ParallelOptions {MaxDegreeOfParallelism = tasks};
  }

  void ReloadExportServices(ConfigurationChangedEventArgs e)
  {
    // Only changes to the export property trigger a reload; others are ignored.
    if (e.PropertyName == Resources.PropertyExportName)
      ReloadExportServices();
  }
}
