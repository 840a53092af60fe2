namespace Fb2Library.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class UpdateAvailableDialog {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal UpdateAvailableDialog() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(global::StringTable.ejy(2004152910), typeof(UpdateAvailableDialog).Assembly);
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
        
        public static string InstalledVersion {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004153020), resourceCulture);
            }
        }
        
        public static string UpdateAvailableDialogContent {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004152983), resourceCulture);
            }
        }
        
        public static string UpdateAvailableDialogHeader {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004153074), resourceCulture);
            }
        }
        
        public static string UpdateVersion {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004220530), resourceCulture);
            }
        }
    }
}
