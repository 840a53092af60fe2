namespace Fb2Library.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class UserMenuEntryEditor {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal UserMenuEntryEditor() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(global::StringTable.ejy(2004152767), typeof(UserMenuEntryEditor).Assembly);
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
        
        public static string Application {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004210799), resourceCulture);
            }
        }
        
        public static string DeleteOnExit {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004210853), resourceCulture);
            }
        }
        
        public static string DialogTitle {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004134706), resourceCulture);
            }
        }
        
        public static string DontShowCheckBox {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004152815), resourceCulture);
            }
        }
        
        public static string FileFormat {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004152774), resourceCulture);
            }
        }
        
        public static string FileName {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004205645), resourceCulture);
            }
        }
        
        public static string FileNameWithoutExtension {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004152791), resourceCulture);
            }
        }
        
        public static string FullFilePath {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004152374), resourceCulture);
            }
        }
        
        public static string IgnoreChanges {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004210864), resourceCulture);
            }
        }
        
        public static string Name {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004221429), resourceCulture);
            }
        }
        
        public static string NamingPattern {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004209574), resourceCulture);
            }
        }
        
        public static string Parameters {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004210813), resourceCulture);
            }
        }
        
        public static string UserspecifiedOutputDirectory {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004152325), resourceCulture);
            }
        }
        
        public static string WorkingDirectory {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004210762), resourceCulture);
            }
        }
    }
}
