namespace Fb2Library.Properties {
    /// <summary>
    /// Settings of the file system import: where its log is kept, with the variables the
    /// variable manager substitutes.
    /// </summary>
    internal sealed partial class ImportLog : global::System.Configuration.ApplicationSettingsBase {
        
        private static ImportLog defaultInstance = ((ImportLog)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new ImportLog())));
        
        public static ImportLog Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("%@LibraryData%\\ImportLog.xml")]
        public string ImportLogPath {
            get {
                return ((string)(this["ImportLogPath"]));
            }
            set {
                this["ImportLogPath"] = value;
            }
        }
    }
}
