namespace Fb2Library.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ViewOptionsPage {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ViewOptionsPage() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(global::StringTable.ejy(2004152416), typeof(ViewOptionsPage).Assembly);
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
        
        public static string Add {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004212137), resourceCulture);
            }
        }
        
        public static string Application {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004210799), resourceCulture);
            }
        }
        
        public static string BookListGroupHeader {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004152404), resourceCulture);
            }
        }
        
        public static string CoverPage {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004152490), resourceCulture);
            }
        }
        
        public static string Description {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004210705), resourceCulture);
            }
        }
        
        public static string DisableCoverEffects {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004208775), resourceCulture);
            }
        }
        
        public static string DisplayNewTagPrefix {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004152506), resourceCulture);
            }
        }
        
        public static string DisplayNewTagSuffix {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004152464), resourceCulture);
            }
        }
        
        public static string DoubleClickAction {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004152566), resourceCulture);
            }
        }
        
        public static string ExpandCollapsedGroups {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004199334), resourceCulture);
            }
        }
        
        public static string ExternalToolsGroupHeader {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004152526), resourceCulture);
            }
        }
        
        public static string HideEmptyAuthors {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004208673), resourceCulture);
            }
        }
        
        public static string HideEmptyGenres {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004208696), resourceCulture);
            }
        }
        
        public static string HideEmptySequences {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004208658), resourceCulture);
            }
        }
        
        public static string HideUnavailableItems {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004198652), resourceCulture);
            }
        }
        
        public static string Parameters {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004210813), resourceCulture);
            }
        }
        
        public static string Remove {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004113597), resourceCulture);
            }
        }
        
        public static string UserMenuGroupHeader {
            get {
                return ResourceManager.GetString(global::StringTable.ejy(2004156193), resourceCulture);
            }
        }
    }
}
