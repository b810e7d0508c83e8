namespace TBCQuadri {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class QuadriStringTable {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal QuadriStringTable() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TBCQuadri.QuadriStringTable", typeof(QuadriStringTable).Assembly);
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
        
        internal static string DataError {
            get {
                return ResourceManager.GetString("DataError", resourceCulture);
            }
        }
        
        internal static string NoActiveModel {
            get {
                return ResourceManager.GetString("NoActiveModel", resourceCulture);
            }
        }
        
        internal static string NoTemplate {
            get {
                return ResourceManager.GetString("NoTemplate", resourceCulture);
            }
        }
        
        internal static string QC_Error_FeatureNotCreated {
            get {
                return ResourceManager.GetString("QC_Error_FeatureNotCreated", resourceCulture);
            }
        }
        
        internal static string QC_Error_NoProject {
            get {
                return ResourceManager.GetString("QC_Error_NoProject", resourceCulture);
            }
        }
        
        internal static string QC_Error_NothingIsSelected {
            get {
                return ResourceManager.GetString("QC_Error_NothingIsSelected", resourceCulture);
            }
        }
        
        internal static string QC_Error_QuadriDesktopIsNotRunning {
            get {
                return ResourceManager.GetString("QC_Error_QuadriDesktopIsNotRunning", resourceCulture);
            }
        }
        
        internal static string QC_Error_SelectedTaskNotFound {
            get {
                return ResourceManager.GetString("QC_Error_SelectedTaskNotFound", resourceCulture);
            }
        }
        
        internal static string QC_Error_SelectTask {
            get {
                return ResourceManager.GetString("QC_Error_SelectTask", resourceCulture);
            }
        }
        
        internal static string QC_Error_TaskIsReadOnly {
            get {
                return ResourceManager.GetString("QC_Error_TaskIsReadOnly", resourceCulture);
            }
        }
        
        internal static string QC_Error_TaskNotFound {
            get {
                return ResourceManager.GetString("QC_Error_TaskNotFound", resourceCulture);
            }
        }
        
        internal static string QC_Error_UnknownError {
            get {
                return ResourceManager.GetString("QC_Error_UnknownError", resourceCulture);
            }
        }
        
        internal static string QC_FailedToExport {
            get {
                return ResourceManager.GetString("QC_FailedToExport", resourceCulture);
            }
        }
        
        internal static string QC_FailedToImport {
            get {
                return ResourceManager.GetString("QC_FailedToImport", resourceCulture);
            }
        }
        
        internal static string QC_NoGeometry {
            get {
                return ResourceManager.GetString("QC_NoGeometry", resourceCulture);
            }
        }
        
        internal static string QC_ObjectsExported {
            get {
                return ResourceManager.GetString("QC_ObjectsExported", resourceCulture);
            }
        }
        
        internal static string QC_ObjectsImported {
            get {
                return ResourceManager.GetString("QC_ObjectsImported", resourceCulture);
            }
        }
        
        internal static string QC_QuadriVersion {
            get {
                return ResourceManager.GetString("QC_QuadriVersion", resourceCulture);
            }
        }
        
        internal static string QC_Shell3D {
            get {
                return ResourceManager.GetString("QC_Shell3D", resourceCulture);
            }
        }
        
        internal static string QC_Surface {
            get {
                return ResourceManager.GetString("QC_Surface", resourceCulture);
            }
        }
        
        internal static string QC_Unknown {
            get {
                return ResourceManager.GetString("QC_Unknown", resourceCulture);
            }
        }
        
        internal static string QC_UnsupportedTypes {
            get {
                return ResourceManager.GetString("QC_UnsupportedTypes", resourceCulture);
            }
        }
        
        internal static string QuadriAbout_Caption {
            get {
                return ResourceManager.GetString("QuadriAbout_Caption", resourceCulture);
            }
        }
        
        internal static string QuadriAbout_CommandName {
            get {
                return ResourceManager.GetString("QuadriAbout_CommandName", resourceCulture);
            }
        }
        
        internal static string QuadriAbout_ShortCaption {
            get {
                return ResourceManager.GetString("QuadriAbout_ShortCaption", resourceCulture);
            }
        }
        
        internal static string QuadriAbout_ToolTip_Text {
            get {
                return ResourceManager.GetString("QuadriAbout_ToolTip_Text", resourceCulture);
            }
        }
        
        internal static string QuadriAbout_ToolTip_Title {
            get {
                return ResourceManager.GetString("QuadriAbout_ToolTip_Title", resourceCulture);
            }
        }
        
        internal static string QuadriClearTask_Caption {
            get {
                return ResourceManager.GetString("QuadriClearTask_Caption", resourceCulture);
            }
        }
        
        internal static string QuadriClearTask_CommandName {
            get {
                return ResourceManager.GetString("QuadriClearTask_CommandName", resourceCulture);
            }
        }
        
        internal static string QuadriClearTask_ShortCaption {
            get {
                return ResourceManager.GetString("QuadriClearTask_ShortCaption", resourceCulture);
            }
        }
        
        internal static string QuadriClearTask_ToolTip_Text {
            get {
                return ResourceManager.GetString("QuadriClearTask_ToolTip_Text", resourceCulture);
            }
        }
        
        internal static string QuadriClearTask_ToolTip_Title {
            get {
                return ResourceManager.GetString("QuadriClearTask_ToolTip_Title", resourceCulture);
            }
        }
        
        internal static string QuadriCreate_Caption {
            get {
                return ResourceManager.GetString("QuadriCreate_Caption", resourceCulture);
            }
        }
        
        internal static string QuadriCreate_CommandName {
            get {
                return ResourceManager.GetString("QuadriCreate_CommandName", resourceCulture);
            }
        }
        
        internal static string QuadriCreate_ShortCaption {
            get {
                return ResourceManager.GetString("QuadriCreate_ShortCaption", resourceCulture);
            }
        }
        
        internal static string QuadriCreate_ToolTip_Text {
            get {
                return ResourceManager.GetString("QuadriCreate_ToolTip_Text", resourceCulture);
            }
        }
        
        internal static string QuadriCreate_ToolTip_Title {
            get {
                return ResourceManager.GetString("QuadriCreate_ToolTip_Title", resourceCulture);
            }
        }
        
        internal static string QuadriNotRunning {
            get {
                return ResourceManager.GetString("QuadriNotRunning", resourceCulture);
            }
        }
        
        internal static string QuadriReceive_Caption {
            get {
                return ResourceManager.GetString("QuadriReceive_Caption", resourceCulture);
            }
        }
        
        internal static string QuadriReceive_CommandName {
            get {
                return ResourceManager.GetString("QuadriReceive_CommandName", resourceCulture);
            }
        }
        
        internal static string QuadriReceive_ShortCaption {
            get {
                return ResourceManager.GetString("QuadriReceive_ShortCaption", resourceCulture);
            }
        }
        
        internal static string QuadriReceive_ToolTip_Text {
            get {
                return ResourceManager.GetString("QuadriReceive_ToolTip_Text", resourceCulture);
            }
        }
        
        internal static string QuadriReceive_ToolTip_Title {
            get {
                return ResourceManager.GetString("QuadriReceive_ToolTip_Title", resourceCulture);
            }
        }
        
        internal static string QuadriSelect_Caption {
            get {
                return ResourceManager.GetString("QuadriSelect_Caption", resourceCulture);
            }
        }
        
        internal static string QuadriSelect_CommandName {
            get {
                return ResourceManager.GetString("QuadriSelect_CommandName", resourceCulture);
            }
        }
        
        internal static string QuadriSelect_ShortCaption {
            get {
                return ResourceManager.GetString("QuadriSelect_ShortCaption", resourceCulture);
            }
        }
        
        internal static string QuadriSelect_ToolTip_Text {
            get {
                return ResourceManager.GetString("QuadriSelect_ToolTip_Text", resourceCulture);
            }
        }
        
        internal static string QuadriSelect_ToolTip_Title {
            get {
                return ResourceManager.GetString("QuadriSelect_ToolTip_Title", resourceCulture);
            }
        }
        
        internal static string QuadriSend_Caption {
            get {
                return ResourceManager.GetString("QuadriSend_Caption", resourceCulture);
            }
        }
        
        internal static string QuadriSend_CommandName {
            get {
                return ResourceManager.GetString("QuadriSend_CommandName", resourceCulture);
            }
        }
        
        internal static string QuadriSend_ShortCaption {
            get {
                return ResourceManager.GetString("QuadriSend_ShortCaption", resourceCulture);
            }
        }
        
        internal static string QuadriSend_ToolTip_Text {
            get {
                return ResourceManager.GetString("QuadriSend_ToolTip_Text", resourceCulture);
            }
        }
        
        internal static string QuadriSend_ToolTip_Title {
            get {
                return ResourceManager.GetString("QuadriSend_ToolTip_Title", resourceCulture);
            }
        }
        
        internal static string QuadriSettings_Caption {
            get {
                return ResourceManager.GetString("QuadriSettings_Caption", resourceCulture);
            }
        }
        
        internal static string QuadriSettings_CommandName {
            get {
                return ResourceManager.GetString("QuadriSettings_CommandName", resourceCulture);
            }
        }
        
        internal static string QuadriSettings_ShortCaption {
            get {
                return ResourceManager.GetString("QuadriSettings_ShortCaption", resourceCulture);
            }
        }
        
        internal static string QuadriSettings_ToolTip_Text {
            get {
                return ResourceManager.GetString("QuadriSettings_ToolTip_Text", resourceCulture);
            }
        }
        
        internal static string QuadriSettings_ToolTip_Title {
            get {
                return ResourceManager.GetString("QuadriSettings_ToolTip_Title", resourceCulture);
            }
        }
        
        internal static string TaskAlreadyExists {
            get {
                return ResourceManager.GetString("TaskAlreadyExists", resourceCulture);
            }
        }
        
        internal static string TaskIsReadOnly {
            get {
                return ResourceManager.GetString("TaskIsReadOnly", resourceCulture);
            }
        }
        
        internal static string TaskNotFound {
            get {
                return ResourceManager.GetString("TaskNotFound", resourceCulture);
            }
        }
        
        internal static string TaskReservedWarning {
            get {
                return ResourceManager.GetString("TaskReservedWarning", resourceCulture);
            }
        }
        
        internal static string UnknownError {
            get {
                return ResourceManager.GetString("UnknownError", resourceCulture);
            }
        }
        
        internal static string UnknownErrorWithCode {
            get {
                return ResourceManager.GetString("UnknownErrorWithCode", resourceCulture);
            }
        }
    }
}
