namespace Fb2Library.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class UpdatesOptionsPage {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal UpdatesOptionsPage() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(global::StringTable.ejy(2004153040), typeof(UpdatesOptionsPage).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string CheckEveryStart {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004211189), resourceCulture);
            }
        }
        
        public static string CheckForUpdates {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004211055), resourceCulture);
            }
        }
        
        public static string CheckFrequency {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004211017), resourceCulture);
            }
        }
        
        public static string CheckNow {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004152579), resourceCulture);
            }
        }
        
        public static string LastCheckedForUpdates {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004152594), resourceCulture);
            }
        }
        
        public static string ReleaseChannel {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004152694), resourceCulture);
            }
        }
        
        public static string UpdateCheckFrequency {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004152643), resourceCulture);
            }
        }
        
        public static string UpdatesGroupHeader {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004152742), resourceCulture);
            }
        }
    }
}
