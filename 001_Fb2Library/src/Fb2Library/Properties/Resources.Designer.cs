namespace Fb2Library.Properties {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Fb2Library.Properties.Resources", typeof(Resources).Assembly);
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
        
        internal static string ApplicationName {
            get {
                return ResourceManager.GetString("ApplicationName", resourceCulture);
            }
        }
        
        internal static string C_BOOK_FILE_NOT_FOUND {
            get {
                return ResourceManager.GetString("C_BOOK_FILE_NOT_FOUND", resourceCulture);
            }
        }
        
        internal static string C_CAN_NOT_GET_INTERFACE_IO_ARCHIVE {
            get {
                return ResourceManager.GetString("C_CAN_NOT_GET_INTERFACE_IO_ARCHIVE", resourceCulture);
            }
        }
        
        internal static string C_MISSED_MIMETYPE {
            get {
                return ResourceManager.GetString("C_MISSED_MIMETYPE", resourceCulture);
            }
        }
        
        internal static string MigrationIsNecessaryMessageText {
            get {
                return ResourceManager.GetString("MigrationIsNecessaryMessageText", resourceCulture);
            }
        }
        
        internal static string MigrationIsNecessaryMessageTitle {
            get {
                return ResourceManager.GetString("MigrationIsNecessaryMessageTitle", resourceCulture);
            }
        }
        
        internal static string Text005 {
            get {
                return ResourceManager.GetString("Text005", resourceCulture);
            }
        }
        
        internal static string Text031 {
            get {
                return ResourceManager.GetString("Text031", resourceCulture);
            }
        }
        
        internal static string Text032 {
            get {
                return ResourceManager.GetString("Text032", resourceCulture);
            }
        }
        
        internal static string UnknownAuthor {
            get {
                return ResourceManager.GetString("UnknownAuthor", resourceCulture);
            }
        }
        
        internal static string WindowTitle {
            get {
                return ResourceManager.GetString("WindowTitle", resourceCulture);
            }
        }
    }
}
