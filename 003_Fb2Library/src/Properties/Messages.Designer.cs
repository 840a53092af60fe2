namespace Fb2Library.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    public class Messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Fb2Library.Properties.Messages", typeof(Messages).Assembly);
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
        
        public static string GeneralOptionsGroup_GroupHeader {
            get {
                return ResourceManager.GetString("GeneralOptionsGroup_GroupHeader", resourceCulture);
            }
        }
        
        public static string ImportExportOptionsGroup_GroupHeader {
            get {
                return ResourceManager.GetString("ImportExportOptionsGroup_GroupHeader", resourceCulture);
            }
        }
        
        public static string MiscOptionsGroup_GroupHeader {
            get {
                return ResourceManager.GetString("MiscOptionsGroup_GroupHeader", resourceCulture);
            }
        }
    }
}
