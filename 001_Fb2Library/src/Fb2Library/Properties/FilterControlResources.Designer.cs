namespace Fb2Library.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class FilterControlResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal FilterControlResources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Fb2Library.Properties.FilterControlResources", typeof(FilterControlResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string And {
            get {
                return ResourceManager.GetString("And", resourceCulture);
            }
        }
        
        internal static string BeginsWith {
            get {
                return ResourceManager.GetString("BeginsWith", resourceCulture);
            }
        }
        
        internal static string Between {
            get {
                return ResourceManager.GetString("Between", resourceCulture);
            }
        }
        
        internal static string Contains {
            get {
                return ResourceManager.GetString("Contains", resourceCulture);
            }
        }
        
        internal static string DoesNotContain {
            get {
                return ResourceManager.GetString("DoesNotContain", resourceCulture);
            }
        }
        
        internal static string DoesNotEqual {
            get {
                return ResourceManager.GetString("DoesNotEqual", resourceCulture);
            }
        }
        
        internal static string EndsWith {
            get {
                return ResourceManager.GetString("EndsWith", resourceCulture);
            }
        }
        
        internal static new string Equals {
            get {
                return ResourceManager.GetString("Equals", resourceCulture);
            }
        }
        
        internal static string Greater {
            get {
                return ResourceManager.GetString("Greater", resourceCulture);
            }
        }
        
        internal static string GreaterOrEqual {
            get {
                return ResourceManager.GetString("GreaterOrEqual", resourceCulture);
            }
        }
        
        internal static string GroupNodeControl_AddConditionMenuText {
            get {
                return ResourceManager.GetString("GroupNodeControl_AddConditionMenuText", resourceCulture);
            }
        }
        
        internal static string GroupNodeControl_AddGroupMenuText {
            get {
                return ResourceManager.GetString("GroupNodeControl_AddGroupMenuText", resourceCulture);
            }
        }
        
        internal static string GroupNodeControl_AndMenuText {
            get {
                return ResourceManager.GetString("GroupNodeControl_AndMenuText", resourceCulture);
            }
        }
        
        internal static string GroupNodeControl_NotAndMenuText {
            get {
                return ResourceManager.GetString("GroupNodeControl_NotAndMenuText", resourceCulture);
            }
        }
        
        internal static string GroupNodeControl_NotOrMenuText {
            get {
                return ResourceManager.GetString("GroupNodeControl_NotOrMenuText", resourceCulture);
            }
        }
        
        internal static string GroupNodeControl_OrMenuText {
            get {
                return ResourceManager.GetString("GroupNodeControl_OrMenuText", resourceCulture);
            }
        }
        
        internal static string IsNotNull {
            get {
                return ResourceManager.GetString("IsNotNull", resourceCulture);
            }
        }
        
        internal static string IsNull {
            get {
                return ResourceManager.GetString("IsNull", resourceCulture);
            }
        }
        
        internal static string Less {
            get {
                return ResourceManager.GetString("Less", resourceCulture);
            }
        }
        
        internal static string LessOrEqual {
            get {
                return ResourceManager.GetString("LessOrEqual", resourceCulture);
            }
        }
        
        internal static string Like {
            get {
                return ResourceManager.GetString("Like", resourceCulture);
            }
        }
        
        internal static string NotAnd {
            get {
                return ResourceManager.GetString("NotAnd", resourceCulture);
            }
        }
        
        internal static string NotBetween {
            get {
                return ResourceManager.GetString("NotBetween", resourceCulture);
            }
        }
        
        internal static string NotLike {
            get {
                return ResourceManager.GetString("NotLike", resourceCulture);
            }
        }
        
        internal static string NotOr {
            get {
                return ResourceManager.GetString("NotOr", resourceCulture);
            }
        }
        
        internal static string Or {
            get {
                return ResourceManager.GetString("Or", resourceCulture);
            }
        }
    }
}
