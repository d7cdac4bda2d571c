namespace TalsaRia {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class MainResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal MainResource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TalsaRia.MainResource", typeof(MainResource).Assembly);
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
        
        internal static System.Drawing.Icon DriveStatus_CreateDB_16 {
            get {
                object obj = ResourceManager.GetObject("DriveStatus_CreateDB_16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon DriveStatus_CreateDB_24 {
            get {
                object obj = ResourceManager.GetObject("DriveStatus_CreateDB_24", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon DriveStatus_Ignore_16 {
            get {
                object obj = ResourceManager.GetObject("DriveStatus_Ignore_16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon DriveStatus_Ignore_24 {
            get {
                object obj = ResourceManager.GetObject("DriveStatus_Ignore_24", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon DriveStatus_New_16 {
            get {
                object obj = ResourceManager.GetObject("DriveStatus_New_16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon DriveStatus_New_24 {
            get {
                object obj = ResourceManager.GetObject("DriveStatus_New_24", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon DriveStatus_No_16 {
            get {
                object obj = ResourceManager.GetObject("DriveStatus_No_16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon DriveStatus_No_24 {
            get {
                object obj = ResourceManager.GetObject("DriveStatus_No_24", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon DriveStatus_Search_16 {
            get {
                object obj = ResourceManager.GetObject("DriveStatus_Search_16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon DriveStatus_Search_24 {
            get {
                object obj = ResourceManager.GetObject("DriveStatus_Search_24", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon DriveStatusClose {
            get {
                object obj = ResourceManager.GetObject("DriveStatusClose", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon IconNone {
            get {
                object obj = ResourceManager.GetObject("IconNone", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon kodama {
            get {
                object obj = ResourceManager.GetObject("kodama", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon QueryCloseButton_16 {
            get {
                object obj = ResourceManager.GetObject("QueryCloseButton_16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon QueryCloseButton_24 {
            get {
                object obj = ResourceManager.GetObject("QueryCloseButton_24", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon QueryCloseButton_32 {
            get {
                object obj = ResourceManager.GetObject("QueryCloseButton_32", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon QueryCloseButton_48 {
            get {
                object obj = ResourceManager.GetObject("QueryCloseButton_48", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon QueryOpenButton_16 {
            get {
                object obj = ResourceManager.GetObject("QueryOpenButton_16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon QueryOpenButton_24 {
            get {
                object obj = ResourceManager.GetObject("QueryOpenButton_24", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon QueryOpenButton_32 {
            get {
                object obj = ResourceManager.GetObject("QueryOpenButton_32", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon QueryOpenButton_48 {
            get {
                object obj = ResourceManager.GetObject("QueryOpenButton_48", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon SearchButton_16 {
            get {
                object obj = ResourceManager.GetObject("SearchButton_16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon SearchButton_24 {
            get {
                object obj = ResourceManager.GetObject("SearchButton_24", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon SearchButton_32 {
            get {
                object obj = ResourceManager.GetObject("SearchButton_32", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon SearchButton_48 {
            get {
                object obj = ResourceManager.GetObject("SearchButton_48", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon setting {
            get {
                object obj = ResourceManager.GetObject("setting", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon SortGlyphAsc {
            get {
                object obj = ResourceManager.GetObject("SortGlyphAsc", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon SortGlyphDesc {
            get {
                object obj = ResourceManager.GetObject("SortGlyphDesc", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ToggleDISABLE_FocusOFF {
            get {
                object obj = ResourceManager.GetObject("ToggleDISABLE_FocusOFF", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ToggleDISABLE_FocusON {
            get {
                object obj = ResourceManager.GetObject("ToggleDISABLE_FocusON", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ToggleOFF_FocusOFF {
            get {
                object obj = ResourceManager.GetObject("ToggleOFF_FocusOFF", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ToggleOFF_FocusON {
            get {
                object obj = ResourceManager.GetObject("ToggleOFF_FocusON", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ToggleON_FocusOFF {
            get {
                object obj = ResourceManager.GetObject("ToggleON_FocusOFF", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ToggleON_FocusON {
            get {
                object obj = ResourceManager.GetObject("ToggleON_FocusON", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
    }
}
