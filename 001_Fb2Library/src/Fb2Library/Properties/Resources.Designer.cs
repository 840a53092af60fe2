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
        
        internal static string AuthorFirstLast {
            get {
                return ResourceManager.GetString("AuthorFirstLast", resourceCulture);
            }
        }
        
        internal static string AuthorFirstLastTr {
            get {
                return ResourceManager.GetString("AuthorFirstLastTr", resourceCulture);
            }
        }
        
        internal static string AuthorNames {
            get {
                return ResourceManager.GetString("AuthorNames", resourceCulture);
            }
        }
        
        internal static string AuthorFirstLastAlt {
            get {
                return ResourceManager.GetString("AuthorFirstLastAlt", resourceCulture);
            }
        }
        
        internal static string AuthorFirstLastTrAlt {
            get {
                return ResourceManager.GetString("AuthorFirstLastTrAlt", resourceCulture);
            }
        }
        
        internal static string AuthorNickname {
            get {
                return ResourceManager.GetString("AuthorNickname", resourceCulture);
            }
        }
        
        internal static string AuthorNicknameFirstLast {
            get {
                return ResourceManager.GetString("AuthorNicknameFirstLast", resourceCulture);
            }
        }
        
        internal static string NicknameAuthorFirstLast {
            get {
                return ResourceManager.GetString("NicknameAuthorFirstLast", resourceCulture);
            }
        }
        
        internal static string NicknameAuthorNames {
            get {
                return ResourceManager.GetString("NicknameAuthorNames", resourceCulture);
            }
        }
        
        internal static string NicknameAuthorNickname {
            get {
                return ResourceManager.GetString("NicknameAuthorNickname", resourceCulture);
            }
        }
        
        internal static string AuthorNicknameFirstLastTr {
            get {
                return ResourceManager.GetString("AuthorNicknameFirstLastTr", resourceCulture);
            }
        }
        
        internal static string NicknameAuthorFirstLastTr {
            get {
                return ResourceManager.GetString("NicknameAuthorFirstLastTr", resourceCulture);
            }
        }
        
        internal static string NicknameAuthorNamesTr {
            get {
                return ResourceManager.GetString("NicknameAuthorNamesTr", resourceCulture);
            }
        }
        
        internal static string NicknameAuthorNicknameTr {
            get {
                return ResourceManager.GetString("NicknameAuthorNicknameTr", resourceCulture);
            }
        }
        
        internal static string SequenceName {
            get {
                return ResourceManager.GetString("SequenceName", resourceCulture);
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
