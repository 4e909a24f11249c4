namespace RendaVex.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RendaVex.Properties.Resources", typeof(Resources).Assembly);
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

        internal static System.Drawing.Bitmap activity {
            get {
                object obj = ResourceManager.GetObject("activity", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string Authenticate {
            get {
                return ResourceManager.GetString("Authenticate", resourceCulture);
            }
        }

        internal static string AuthorKey {
            get {
                return ResourceManager.GetString("AuthorKey", resourceCulture);
            }
        }

        internal static string BlankFileNameKey {
            get {
                return ResourceManager.GetString("BlankFileNameKey", resourceCulture);
            }
        }

        internal static string BrowseDocsKey {
            get {
                return ResourceManager.GetString("BrowseDocsKey", resourceCulture);
            }
        }

        internal static string BtnSaveKey {
            get {
                return ResourceManager.GetString("BtnSaveKey", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap calendar {
            get {
                object obj = ResourceManager.GetObject("calendar", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string CancelKey {
            get {
                return ResourceManager.GetString("CancelKey", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap category {
            get {
                object obj = ResourceManager.GetObject("category", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string CategoryKey {
            get {
                return ResourceManager.GetString("CategoryKey", resourceCulture);
            }
        }

        internal static string CheckedInByKey {
            get {
                return ResourceManager.GetString("CheckedInByKey", resourceCulture);
            }
        }

        internal static string CheckedInDateKey {
            get {
                return ResourceManager.GetString("CheckedInDateKey", resourceCulture);
            }
        }

        internal static string CheckedInKey {
            get {
                return ResourceManager.GetString("CheckedInKey", resourceCulture);
            }
        }

        internal static string CheckedInOnKey {
            get {
                return ResourceManager.GetString("CheckedInOnKey", resourceCulture);
            }
        }

        internal static string CheckedOutByKey {
            get {
                return ResourceManager.GetString("CheckedOutByKey", resourceCulture);
            }
        }

        internal static string CheckedOutDocs {
            get {
                return ResourceManager.GetString("CheckedOutDocs", resourceCulture);
            }
        }

        internal static string CheckedOutLocalKey {
            get {
                return ResourceManager.GetString("CheckedOutLocalKey", resourceCulture);
            }
        }

        internal static string CheckedOutOnKey {
            get {
                return ResourceManager.GetString("CheckedOutOnKey", resourceCulture);
            }
        }

        internal static string CheckInKey {
            get {
                return ResourceManager.GetString("CheckInKey", resourceCulture);
            }
        }

        internal static string CheckoutEmptyKey {
            get {
                return ResourceManager.GetString("CheckoutEmptyKey", resourceCulture);
            }
        }

        internal static string CheckOutKey {
            get {
                return ResourceManager.GetString("CheckOutKey", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap clear {
            get {
                object obj = ResourceManager.GetObject("clear", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap clear_active {
            get {
                object obj = ResourceManager.GetObject("clear_active", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap close_new {
            get {
                object obj = ResourceManager.GetObject("close_new", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string ConfirmUndoCheckoutKey {
            get {
                return ResourceManager.GetString("ConfirmUndoCheckoutKey", resourceCulture);
            }
        }

        internal static string CurrentlyUseKey {
            get {
                return ResourceManager.GetString("CurrentlyUseKey", resourceCulture);
            }
        }

        internal static string DateCreatedKey {
            get {
                return ResourceManager.GetString("DateCreatedKey", resourceCulture);
            }
        }

        internal static string DebugKey {
            get {
                return ResourceManager.GetString("DebugKey", resourceCulture);
            }
        }

        internal static string DecryptStringNull {
            get {
                return ResourceManager.GetString("DecryptStringNull", resourceCulture);
            }
        }

        internal static string DocAlreadyCheckedInKey {
            get {
                return ResourceManager.GetString("DocAlreadyCheckedInKey", resourceCulture);
            }
        }

        internal static string DocKey {
            get {
                return ResourceManager.GetString("DocKey", resourceCulture);
            }
        }

        internal static string DocNotExistsKey {
            get {
                return ResourceManager.GetString("DocNotExistsKey", resourceCulture);
            }
        }

        internal static string DocNotFoundKey {
            get {
                return ResourceManager.GetString("DocNotFoundKey", resourceCulture);
            }
        }

        internal static string DuplicateFileKey {
            get {
                return ResourceManager.GetString("DuplicateFileKey", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap earth {
            get {
                object obj = ResourceManager.GetObject("earth", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string EditKey {
            get {
                return ResourceManager.GetString("EditKey", resourceCulture);
            }
        }

        internal static string EmptyDocumentKey {
            get {
                return ResourceManager.GetString("EmptyDocumentKey", resourceCulture);
            }
        }

        internal static string EnableDebugKey {
            get {
                return ResourceManager.GetString("EnableDebugKey", resourceCulture);
            }
        }

        internal static string EnableProxyKey {
            get {
                return ResourceManager.GetString("EnableProxyKey", resourceCulture);
            }
        }

        internal static string EncryptStringNull {
            get {
                return ResourceManager.GetString("EncryptStringNull", resourceCulture);
            }
        }

        internal static string ExampleKey {
            get {
                return ResourceManager.GetString("ExampleKey", resourceCulture);
            }
        }

        internal static string ExPathKey {
            get {
                return ResourceManager.GetString("ExPathKey", resourceCulture);
            }
        }

        internal static string Explorer {
            get {
                return ResourceManager.GetString("Explorer", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap favicon {
            get {
                object obj = ResourceManager.GetObject("favicon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string FileNameKey {
            get {
                return ResourceManager.GetString("FileNameKey", resourceCulture);
            }
        }

        internal static string FolderInfoKey {
            get {
                return ResourceManager.GetString("FolderInfoKey", resourceCulture);
            }
        }

        internal static string FolderNameKey {
            get {
                return ResourceManager.GetString("FolderNameKey", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap gears {
            get {
                object obj = ResourceManager.GetObject("gears", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap help2 {
            get {
                object obj = ResourceManager.GetObject("help2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string HelpKey {
            get {
                return ResourceManager.GetString("HelpKey", resourceCulture);
            }
        }

        internal static string HomeKey {
            get {
                return ResourceManager.GetString("HomeKey", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap icon_search16 {
            get {
                object obj = ResourceManager.GetObject("icon_search16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon_search32 {
            get {
                object obj = ResourceManager.GetObject("icon_search32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap icon_task16 {
            get {
                object obj = ResourceManager.GetObject("icon_task16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap info {
            get {
                object obj = ResourceManager.GetObject("info", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string Informationkey {
            get {
                return ResourceManager.GetString("Informationkey", resourceCulture);
            }
        }

        internal static string InspectorCompose {
            get {
                return ResourceManager.GetString("InspectorCompose", resourceCulture);
            }
        }

        internal static string InspectorRead {
            get {
                return ResourceManager.GetString("InspectorRead", resourceCulture);
            }
        }

        internal static string InValidCredential {
            get {
                return ResourceManager.GetString("InValidCredential", resourceCulture);
            }
        }

        internal static string KBKey {
            get {
                return ResourceManager.GetString("KBKey", resourceCulture);
            }
        }

        internal static string lblErrorKey {
            get {
                return ResourceManager.GetString("lblErrorKey", resourceCulture);
            }
        }

        internal static string lblOkKey {
            get {
                return ResourceManager.GetString("lblOkKey", resourceCulture);
            }
        }

        internal static string lblTeamConnectCopyrightsKey {
            get {
                return ResourceManager.GetString("lblTeamConnectCopyrightsKey", resourceCulture);
            }
        }

        internal static string lblTeamConnectVersionKey {
            get {
                return ResourceManager.GetString("lblTeamConnectVersionKey", resourceCulture);
            }
        }

        internal static string lblTeamConnectVersionMesageKey {
            get {
                return ResourceManager.GetString("lblTeamConnectVersionMesageKey", resourceCulture);
            }
        }

        internal static string LoggedKey {
            get {
                return ResourceManager.GetString("LoggedKey", resourceCulture);
            }
        }

        internal static string MailKey {
            get {
                return ResourceManager.GetString("MailKey", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap matter {
            get {
                object obj = ResourceManager.GetObject("matter", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string MaxFileLettersKey {
            get {
                return ResourceManager.GetString("MaxFileLettersKey", resourceCulture);
            }
        }

        internal static string MaxNotesLengthKey {
            get {
                return ResourceManager.GetString("MaxNotesLengthKey", resourceCulture);
            }
        }

        internal static string MBKey {
            get {
                return ResourceManager.GetString("MBKey", resourceCulture);
            }
        }

        internal static byte[] GalsatorOfficeLinkGuide {
            get {
                object obj = ResourceManager.GetObject("GalsatorOfficeLinkGuide", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static string ModifiedDateKey {
            get {
                return ResourceManager.GetString("ModifiedDateKey", resourceCulture);
            }
        }

        internal static string NotesKey {
            get {
                return ResourceManager.GetString("NotesKey", resourceCulture);
            }
        }

        internal static string OpenCopyKey {
            get {
                return ResourceManager.GetString("OpenCopyKey", resourceCulture);
            }
        }

        internal static string OpenKey {
            get {
                return ResourceManager.GetString("OpenKey", resourceCulture);
            }
        }

        internal static string OpenOrSaveKey {
            get {
                return ResourceManager.GetString("OpenOrSaveKey", resourceCulture);
            }
        }

        internal static string OpenReadOnlyKey {
            get {
                return ResourceManager.GetString("OpenReadOnlyKey", resourceCulture);
            }
        }

        internal static string OptionKey {
            get {
                return ResourceManager.GetString("OptionKey", resourceCulture);
            }
        }

        internal static string PasswordKey {
            get {
                return ResourceManager.GetString("PasswordKey", resourceCulture);
            }
        }

        internal static string ProjectTypeKey {
            get {
                return ResourceManager.GetString("ProjectTypeKey", resourceCulture);
            }
        }

        internal static string ProxyHostNameKey {
            get {
                return ResourceManager.GetString("ProxyHostNameKey", resourceCulture);
            }
        }

        internal static string ProxyKey {
            get {
                return ResourceManager.GetString("ProxyKey", resourceCulture);
            }
        }

        internal static string ProxyPasswordKey {
            get {
                return ResourceManager.GetString("ProxyPasswordKey", resourceCulture);
            }
        }

        internal static string ProxyPortNoKey {
            get {
                return ResourceManager.GetString("ProxyPortNoKey", resourceCulture);
            }
        }

        internal static string ProxySaved {
            get {
                return ResourceManager.GetString("ProxySaved", resourceCulture);
            }
        }

        internal static string ProxySavedKey {
            get {
                return ResourceManager.GetString("ProxySavedKey", resourceCulture);
            }
        }

        internal static string ProxySaveKey {
            get {
                return ResourceManager.GetString("ProxySaveKey", resourceCulture);
            }
        }

        internal static string ProxyUserNameKey {
            get {
                return ResourceManager.GetString("ProxyUserNameKey", resourceCulture);
            }
        }

        internal static string RecentDocsKey {
            get {
                return ResourceManager.GetString("RecentDocsKey", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap refresh16x16 {
            get {
                object obj = ResourceManager.GetObject("refresh16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string SameNameFileExistsKey {
            get {
                return ResourceManager.GetString("SameNameFileExistsKey", resourceCulture);
            }
        }

        internal static string SavedKey {
            get {
                return ResourceManager.GetString("SavedKey", resourceCulture);
            }
        }

        internal static string SaveKey {
            get {
                return ResourceManager.GetString("SaveKey", resourceCulture);
            }
        }

        internal static string SelectOptionKey {
            get {
                return ResourceManager.GetString("SelectOptionKey", resourceCulture);
            }
        }

        internal static string SelectProjectKey {
            get {
                return ResourceManager.GetString("SelectProjectKey", resourceCulture);
            }
        }

        internal static string ServiceNotAvailableKey {
            get {
                return ResourceManager.GetString("ServiceNotAvailableKey", resourceCulture);
            }
        }

        internal static string SettingsKey {
            get {
                return ResourceManager.GetString("SettingsKey", resourceCulture);
            }
        }

        internal static string SetupCreatedKey {
            get {
                return ResourceManager.GetString("SetupCreatedKey", resourceCulture);
            }
        }

        internal static string SetupKey {
            get {
                return ResourceManager.GetString("SetupKey", resourceCulture);
            }
        }

        internal static string SetupLoginKey {
            get {
                return ResourceManager.GetString("SetupLoginKey", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap share {
            get {
                object obj = ResourceManager.GetObject("share", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string ShowPreviousVersionKey {
            get {
                return ResourceManager.GetString("ShowPreviousVersionKey", resourceCulture);
            }
        }

        internal static string SizeKey {
            get {
                return ResourceManager.GetString("SizeKey", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap stock_filter_data_by_criteria {
            get {
                object obj = ResourceManager.GetObject("stock_filter_data_by_criteria", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap stock_filter_navigator {
            get {
                object obj = ResourceManager.GetObject("stock_filter_navigator", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string SuccessKey {
            get {
                return ResourceManager.GetString("SuccessKey", resourceCulture);
            }
        }

        internal static string TC_ConnectServer {
            get {
                return ResourceManager.GetString("TC_ConnectServer", resourceCulture);
            }
        }

        internal static string TC_ServiceUnavailable {
            get {
                return ResourceManager.GetString("TC_ServiceUnavailable", resourceCulture);
            }
        }

        internal static string TCAuthentication {
            get {
                return ResourceManager.GetString("TCAuthentication", resourceCulture);
            }
        }

        internal static string TCError {
            get {
                return ResourceManager.GetString("TCError", resourceCulture);
            }
        }

        internal static string TCPopupMessageCaption {
            get {
                return ResourceManager.GetString("TCPopupMessageCaption", resourceCulture);
            }
        }

        internal static string TeamConnectKey {
            get {
                return ResourceManager.GetString("TeamConnectKey", resourceCulture);
            }
        }

        internal static string UndoCheckOutKey {
            get {
                return ResourceManager.GetString("UndoCheckOutKey", resourceCulture);
            }
        }

        internal static string URLKey {
            get {
                return ResourceManager.GetString("URLKey", resourceCulture);
            }
        }

        internal static string UserNameKey {
            get {
                return ResourceManager.GetString("UserNameKey", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap users {
            get {
                object obj = ResourceManager.GetObject("users", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string ValidateHostName {
            get {
                return ResourceManager.GetString("ValidateHostName", resourceCulture);
            }
        }

        internal static string ValidatePortName {
            get {
                return ResourceManager.GetString("ValidatePortName", resourceCulture);
            }
        }

        internal static string ValidateProxyHostName {
            get {
                return ResourceManager.GetString("ValidateProxyHostName", resourceCulture);
            }
        }

        internal static string ValidateProxyPassword {
            get {
                return ResourceManager.GetString("ValidateProxyPassword", resourceCulture);
            }
        }

        internal static string ValidateProxyPort {
            get {
                return ResourceManager.GetString("ValidateProxyPort", resourceCulture);
            }
        }

        internal static string ValidateProxyUsername {
            get {
                return ResourceManager.GetString("ValidateProxyUsername", resourceCulture);
            }
        }

        internal static string ValidateTCURL {
            get {
                return ResourceManager.GetString("ValidateTCURL", resourceCulture);
            }
        }

        internal static string ValidateUserName {
            get {
                return ResourceManager.GetString("ValidateUserName", resourceCulture);
            }
        }

        internal static string ValidateUserPassword {
            get {
                return ResourceManager.GetString("ValidateUserPassword", resourceCulture);
            }
        }

        internal static string ValidCredential {
            get {
                return ResourceManager.GetString("ValidCredential", resourceCulture);
            }
        }

        internal static string ValidExtensionKey {
            get {
                return ResourceManager.GetString("ValidExtensionKey", resourceCulture);
            }
        }

        internal static string ValidFileNameKey {
            get {
                return ResourceManager.GetString("ValidFileNameKey", resourceCulture);
            }
        }

        internal static string VersionHistoryKey {
            get {
                return ResourceManager.GetString("VersionHistoryKey", resourceCulture);
            }
        }

        internal static string VersionKey {
            get {
                return ResourceManager.GetString("VersionKey", resourceCulture);
            }
        }

        internal static string VersionNameKey {
            get {
                return ResourceManager.GetString("VersionNameKey", resourceCulture);
            }
        }

        internal static string VersionNotExistsKey {
            get {
                return ResourceManager.GetString("VersionNotExistsKey", resourceCulture);
            }
        }

        internal static string VersionTextKey {
            get {
                return ResourceManager.GetString("VersionTextKey", resourceCulture);
            }
        }

        internal static string WinAuthKey {
            get {
                return ResourceManager.GetString("WinAuthKey", resourceCulture);
            }
        }
    }
}
