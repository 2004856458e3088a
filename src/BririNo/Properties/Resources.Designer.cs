namespace BririNo.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BririNo.Properties.Resources", typeof(Resources).Assembly);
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
        
        internal static string DimensionWH {
            get {
                return ResourceManager.GetString("DimensionWH", resourceCulture);
            }
        }
        
        internal static string EmptyRecentlyUsedFile {
            get {
                return ResourceManager.GetString("EmptyRecentlyUsedFile", resourceCulture);
            }
        }
        
        internal static string ErrorCantDeleteFixedReport {
            get {
                return ResourceManager.GetString("ErrorCantDeleteFixedReport", resourceCulture);
            }
        }
        
        internal static string ErrorFileLockedByUser {
            get {
                return ResourceManager.GetString("ErrorFileLockedByUser", resourceCulture);
            }
        }
        
        internal static string ErrorOpeningFile {
            get {
                return ResourceManager.GetString("ErrorOpeningFile", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap GalleryButton {
            get {
                object obj = ResourceManager.GetObject("GalleryButton", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap LockWhite {
            get {
                object obj = ResourceManager.GetObject("LockWhite", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string MainForm_dotNetBarManager {
            get {
                return ResourceManager.GetString("MainForm_dotNetBarManager", resourceCulture);
            }
        }
        
        internal static string mainform_dotnetbarmanager_es_ES {
            get {
                return ResourceManager.GetString("mainform_dotnetbarmanager_es_ES", resourceCulture);
            }
        }
        
        internal static string PageNofM {
            get {
                return ResourceManager.GetString("PageNofM", resourceCulture);
            }
        }
        
        internal static string PreviewTitle {
            get {
                return ResourceManager.GetString("PreviewTitle", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon Program {
            get {
                object obj = ResourceManager.GetObject("Program", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string ProgramName {
            get {
                return ResourceManager.GetString("ProgramName", resourceCulture);
            }
        }
        
        internal static string QuestionConfirmDeleteFile {
            get {
                return ResourceManager.GetString("QuestionConfirmDeleteFile", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap ResizeGrey {
            get {
                object obj = ResourceManager.GetObject("ResizeGrey", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ResizeWhite {
            get {
                object obj = ResourceManager.GetObject("ResizeWhite", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SectionHeightGrey {
            get {
                object obj = ResourceManager.GetObject("SectionHeightGrey", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SectionHeightWhite {
            get {
                object obj = ResourceManager.GetObject("SectionHeightWhite", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap splashscreen_RD_graphic {
            get {
                object obj = ResourceManager.GetObject("splashscreen_RD_graphic", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string TitleConfirmDelete {
            get {
                return ResourceManager.GetString("TitleConfirmDelete", resourceCulture);
            }
        }
        
        internal static string TitleDeleteFile {
            get {
                return ResourceManager.GetString("TitleDeleteFile", resourceCulture);
            }
        }
        
        internal static string UnknownUserName {
            get {
                return ResourceManager.GetString("UnknownUserName", resourceCulture);
            }
        }
    }
}
