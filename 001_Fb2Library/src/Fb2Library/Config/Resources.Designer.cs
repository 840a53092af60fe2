namespace Fb2Library.Config {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up the configuration's file, section,
    ///   element and property names.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Fb2Library.Config.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ArgumentSectionName {
            get {
                return ResourceManager.GetString("ArgumentSectionName", resourceCulture);
            }
        }
        
        internal static string DatabaseSectionName {
            get {
                return ResourceManager.GetString("DatabaseSectionName", resourceCulture);
            }
        }
        
        internal static string ElementBookListLayout {
            get {
                return ResourceManager.GetString("ElementBookListLayout", resourceCulture);
            }
        }
        
        internal static string ExportsSectionName {
            get {
                return ResourceManager.GetString("ExportsSectionName", resourceCulture);
            }
        }
        
        internal static string GeneralSectionName {
            get {
                return ResourceManager.GetString("GeneralSectionName", resourceCulture);
            }
        }
        
        internal static string LocalUserConfigFile {
            get {
                return ResourceManager.GetString("LocalUserConfigFile", resourceCulture);
            }
        }
        
        internal static string MimeType_Folder {
            get {
                return ResourceManager.GetString("MimeType_Folder", resourceCulture);
            }
        }
        
        internal static string PropertyExportName {
            get {
                return ResourceManager.GetString("PropertyExportName", resourceCulture);
            }
        }
        
        internal static string PropertyGridLayout {
            get {
                return ResourceManager.GetString("PropertyGridLayout", resourceCulture);
            }
        }
        
        internal static string PropertyId {
            get {
                return ResourceManager.GetString("PropertyId", resourceCulture);
            }
        }
        
        internal static string PropertyInfoAreaLayout {
            get {
                return ResourceManager.GetString("PropertyInfoAreaLayout", resourceCulture);
            }
        }
        
        internal static string PropertySortingMode {
            get {
                return ResourceManager.GetString("PropertySortingMode", resourceCulture);
            }
        }
        
        internal static string PropertyTreeLayout {
            get {
                return ResourceManager.GetString("PropertyTreeLayout", resourceCulture);
            }
        }
        
        internal static string PropertyViewingMode {
            get {
                return ResourceManager.GetString("PropertyViewingMode", resourceCulture);
            }
        }
        
        internal static string PropertyZoom {
            get {
                return ResourceManager.GetString("PropertyZoom", resourceCulture);
            }
        }
        
        internal static string RoamingUserConfigFile {
            get {
                return ResourceManager.GetString("RoamingUserConfigFile", resourceCulture);
            }
        }
        
        internal static string WmiPropertyCoresLogical {
            get {
                return ResourceManager.GetString("WmiPropertyCoresLogical", resourceCulture);
            }
        }
        
        internal static string WmiPropertyCoresPhysical {
            get {
                return ResourceManager.GetString("WmiPropertyCoresPhysical", resourceCulture);
            }
        }
        
        internal static string WmiQueryCores {
            get {
                return ResourceManager.GetString("WmiQueryCores", resourceCulture);
            }
        }
    }
}
