/*
 * Connects Word, Excel and PowerPoint to a remote document service through a ribbon tab and a task
 * pane that hosts the project form. At load, AddinModule_AddinInitialize binds Integration to the
 * host, configures the shared OfficeServiceImpl with error callbacks and drives the settings and
 * login dialogs. Initialize then brands the ribbon and pane with the system name that the server
 * reports. The check-out, check-in, undo and save handlers resolve the active document's key,
 * query its version status, close the file, call the service, reopen it and refresh the tree and
 * ribbon. Global.AddInState and isInitialized are state shared between the dialogs, the error
 * callbacks and the handlers. tvProject and frmProjects are assigned outside this class and must
 * be set before the refresh paths read them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ObroVik.MSO;
using Galsator.Common.Helpers;
using Galsator.Common.Rest.Exceptions;
using Galsator.Common.Rest.Model;
using Galsator.Common.Rest.Service;
using Galsator.Common.UI;
using Galsator.Common.Utility;
using Excel = Microsoft.Office.Interop.Excel;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using Word = Microsoft.Office.Interop.Word;

namespace RendaVex
{
    /// <summary>
    ///     Add-in Express Add-in Module
    /// </summary>
    [GuidAttribute("AB41F08E-8117-4BA6-852E-78FB6E7C5885"), ProgId("RendaVex.AddinModule")]
    public class AddinModule : ADXAddinModule
    {
        /// <summary>
        /// Project tree shown in the pane. refreshCurrentFolder reads its selected node, and
        /// HandleUnavailableService disables it once the add-in is initialised.
        /// </summary>
        public ProjectTree tvProject;
        /// <summary>
        /// The pane's project form. While it is null, refreshRibbonButtons disables the version
        /// buttons and saveRibbonButton_OnClick shows its error instead of saving.
        /// </summary>
        public frmProjects frmProjects;

        private ADXRibbonGroup settingsRibbonGroup;
        private ADXRibbonButton settingsRibbonButton;
        private ADXRibbonGroup authRibbonGroup;
        private ADXRibbonButton auth;

        /// <summary>
        /// Shared service taken from OfficeServiceImpl.GetInstance after Init. Initialize fetches
        /// it again, and every server call in this class goes through it.
        /// </summary>
        private IOfficeService officeService;
        /// <summary>
        /// Custom task pane that hosts the project form by ProgID. Its width is stored through
        /// UserSettings before the pane is destroyed and restored before it is shown.
        /// </summary>
        private ADXTaskPane moduleProjects;
        private ADXRibbonTab officeRibbonTab;
        private ADXRibbonGroup versionRibbonGroup;
        private ADXRibbonButton checkInRibbonButton;
        private ADXRibbonButton checkOutRibbonButton;
        private ImageList iconImageList;
        private ADXRibbonButton undoCheckOutRibbonButton;
        private ADXExcelAppEvents adxExcelEvents;
        private ADXPowerPointAppEvents adxPowerPointEvents;
        private ADXWordAppEvents adxWordEvents;
        private ADXRibbonButton saveRibbonButton;
        private ADXRibbonSeparator versionRibbonSeparator;
        private ADXRibbonGroup visibilityRibbonGroup;
        private ADXRibbonButton ShowHide;
        private ADXRibbonGroup documentRibbonGroup;
        private ADXRibbonButton recentlyViewedRibbonButton;
        private ADXRibbonButton checkedOutRibbonButton;
        /// <summary>
        /// Display name from the server settings, or "System" when the server returns none. It
        /// stays empty until Initialize runs, so HandleUnavailableService falls back to the locally
        /// saved name.
        /// </summary>
        private string SystemName;
        private IContainer components;

        /// <summary>
        /// Visual styles are enabled before the designer code builds any control, so the WinForms
        /// dialogs opened later use themed rendering.
        /// </summary>
        public AddinModule()
        {
            Application.EnableVisualStyles();
            InitializeComponent();
        }

        // NOTE: The following procedure is required by the Add-in Express Add-in Module
        // It can be modified using the Add-in Express Add-in Module Designer.
        // Do not change it's content with the code editor.
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(AddinModule));
            moduleProjects = new ADXTaskPane(components);
            officeRibbonTab = new ADXRibbonTab(components);
            versionRibbonGroup = new ADXRibbonGroup(components);
            checkInRibbonButton = new ADXRibbonButton(components);
            iconImageList = new ImageList(components);
            checkOutRibbonButton = new ADXRibbonButton(components);
            undoCheckOutRibbonButton = new ADXRibbonButton(components);
            versionRibbonSeparator = new ADXRibbonSeparator(components);
            saveRibbonButton = new ADXRibbonButton(components);
            visibilityRibbonGroup = new ADXRibbonGroup(components);
            ShowHide = new ADXRibbonButton(components);
            documentRibbonGroup = new ADXRibbonGroup(components);
            recentlyViewedRibbonButton = new ADXRibbonButton(components);
            checkedOutRibbonButton = new ADXRibbonButton(components);
            settingsRibbonGroup = new ADXRibbonGroup(components);
            settingsRibbonButton = new ADXRibbonButton(components);
            authRibbonGroup = new ADXRibbonGroup(components);
            auth = new ADXRibbonButton(components);
            adxExcelEvents = new ADXExcelAppEvents(components);
            adxPowerPointEvents = new ADXPowerPointAppEvents(components);
            adxWordEvents = new ADXWordAppEvents(components);

            //
            // moduleProjects
            //
            moduleProjects.ControlProgID = "RendaVex.frmProjects";
            moduleProjects.SupportedApps = ADXOfficeHostApp.ohaWord | ADXOfficeHostApp.ohaExcel | ADXOfficeHostApp.ohaPowerPoint;
            moduleProjects.Title = "Office Link";
            moduleProjects.Width = 350;
            //
            // officeRibbonTab
            //
            officeRibbonTab.Caption = "Galsator Office Link";
            officeRibbonTab.Controls.Add(versionRibbonGroup);
            officeRibbonTab.Controls.Add(visibilityRibbonGroup);
            officeRibbonTab.Controls.Add(documentRibbonGroup);
            officeRibbonTab.Controls.Add(settingsRibbonGroup);
            officeRibbonTab.Controls.Add(authRibbonGroup);
            officeRibbonTab.Id = "adxRibbonTab_3947d4efd3a7413c936e5b75a9566733";
            officeRibbonTab.Ribbons = ADXRibbons.msrWordDocument | ADXRibbons.msrExcelWorkbook | ADXRibbons.msrPowerPointPresentation;
            //
            // versionRibbonGroup
            //
            versionRibbonGroup.Caption = "Version";
            versionRibbonGroup.Controls.Add(checkInRibbonButton);
            versionRibbonGroup.Controls.Add(checkOutRibbonButton);
            versionRibbonGroup.Controls.Add(undoCheckOutRibbonButton);
            versionRibbonGroup.Controls.Add(versionRibbonSeparator);
            versionRibbonGroup.Controls.Add(saveRibbonButton);
            versionRibbonGroup.Id = "adxRibbonGroup_522d63fb5c6f4072b672086b0d18085f";
            versionRibbonGroup.ImageTransparentColor = Color.Transparent;
            versionRibbonGroup.Ribbons = ADXRibbons.msrWordDocument | ADXRibbons.msrExcelWorkbook | ADXRibbons.msrPowerPointPresentation;
            versionRibbonGroup.AutoScale = true; // May be changed for design purposes
            //
            // checkInRibbonButton
            //
            checkInRibbonButton.Caption = "Check In";
            checkInRibbonButton.Enabled = false;
            checkInRibbonButton.Id = "adxRibbonButton_d632601309434c72852557e0efd4ac76";
            checkInRibbonButton.Image = 0;
            checkInRibbonButton.ImageList = iconImageList;
            checkInRibbonButton.ImageTransparentColor = Color.Transparent;
            checkInRibbonButton.Ribbons = ADXRibbons.msrWordDocument | ADXRibbons.msrExcelWorkbook | ADXRibbons.msrPowerPointPresentation;
            checkInRibbonButton.Size = ADXRibbonXControlSize.Large;
            checkInRibbonButton.OnClick += checkInRibbonButton_OnClick;
            checkInRibbonButton.Visible = false;
            //
            // iconImageList
            //
            iconImageList.ImageStream = (ImageListStreamer)resources.GetObject("iconImageList.ImageStream");
            iconImageList.TransparentColor = Color.Transparent;
            iconImageList.Images.SetKeyName(0, "check-in.png");
            iconImageList.Images.SetKeyName(1, "check-out.png");
            iconImageList.Images.SetKeyName(2, "undo-check-out.png");
            iconImageList.Images.SetKeyName(3, "save.png");
            iconImageList.Images.SetKeyName(4, "recently-viewed.png");
            iconImageList.Images.SetKeyName(5, "checked-out.png");
            iconImageList.Images.SetKeyName(6, "settings.png");
            iconImageList.Images.SetKeyName(7, "login.png");
            iconImageList.Images.SetKeyName(8, "logout.png");
            iconImageList.Images.SetKeyName(9, "Settings.png");
            //
            // checkOutRibbonButton
            //
            checkOutRibbonButton.Caption = "Check Out";
            checkOutRibbonButton.Enabled = false;
            checkOutRibbonButton.Id = "adxRibbonButton_92af97c571a14973abe557e5c645ed6e";
            checkOutRibbonButton.Image = 1;
            checkOutRibbonButton.ImageList = iconImageList;
            checkOutRibbonButton.ImageTransparentColor = Color.Transparent;
            checkOutRibbonButton.Ribbons = ADXRibbons.msrWordDocument | ADXRibbons.msrExcelWorkbook | ADXRibbons.msrPowerPointPresentation;
            checkOutRibbonButton.Size = ADXRibbonXControlSize.Large;
            checkOutRibbonButton.OnClick += checkOutRibbonButton_OnClick;
            checkOutRibbonButton.Visible = false;
            //
            // undoCheckOutRibbonButton
            //
            undoCheckOutRibbonButton.Caption = "Undo Check Out";
            undoCheckOutRibbonButton.Enabled = false;
            undoCheckOutRibbonButton.Id = "adxRibbonButton_230f32a8eb264e2d8719dfefd9faff61";
            undoCheckOutRibbonButton.Image = 2;
            undoCheckOutRibbonButton.ImageList = iconImageList;
            undoCheckOutRibbonButton.ImageTransparentColor = Color.Transparent;
            undoCheckOutRibbonButton.Ribbons = ADXRibbons.msrWordDocument | ADXRibbons.msrExcelWorkbook | ADXRibbons.msrPowerPointPresentation;
            undoCheckOutRibbonButton.Size = ADXRibbonXControlSize.Large;
            undoCheckOutRibbonButton.OnClick += undoCheckOutRibbonButton_OnClick;
            undoCheckOutRibbonButton.Visible = false;
            //
            // versionRibbonSeparator
            //
            versionRibbonSeparator.Id = "adxRibbonSeparator_e281f41714314936a465f6884eb095d0";
            versionRibbonSeparator.Ribbons = ADXRibbons.msrWordDocument | ADXRibbons.msrExcelWorkbook | ADXRibbons.msrPowerPointPresentation;
            versionRibbonSeparator.Visible = false;
            //
            // saveRibbonButton
            //
            saveRibbonButton.Caption = "Save";
            saveRibbonButton.Id = "adxRibbonButton_718c0d34b9894c0f9852d56f0a5f6657";
            saveRibbonButton.Image = 3;
            saveRibbonButton.ImageList = iconImageList;
            saveRibbonButton.ImageTransparentColor = Color.Transparent;
            saveRibbonButton.Ribbons = ADXRibbons.msrWordDocument | ADXRibbons.msrExcelWorkbook | ADXRibbons.msrPowerPointPresentation;
            saveRibbonButton.Size = ADXRibbonXControlSize.Large;
            saveRibbonButton.OnClick += saveRibbonButton_OnClick;
            //
            // visibilityRibbonGroup
            //
            visibilityRibbonGroup.Caption = "Visibility";
            visibilityRibbonGroup.Controls.Add(ShowHide);
            visibilityRibbonGroup.Id = "adxRibbonGroup_fbb99c5d583c4e61b1e462beb6672750";
            visibilityRibbonGroup.ImageTransparentColor = Color.Transparent;
            visibilityRibbonGroup.Ribbons = ADXRibbons.msrWordDocument | ADXRibbons.msrExcelWorkbook | ADXRibbons.msrPowerPointPresentation;
            visibilityRibbonGroup.AutoScale = true; // May be changed for design purposes
            //
            // ShowHide
            //
            ShowHide.Caption = "Show/Hide Plugin";
            ShowHide.Id = "adxRibbonButton_570c3d32dcd648b88f684bf99ce90220";
            ShowHide.ImageMso = "VisibilityVisible";
            ShowHide.ImageTransparentColor = Color.Transparent;
            ShowHide.Ribbons = ADXRibbons.msrWordDocument | ADXRibbons.msrExcelWorkbook | ADXRibbons.msrPowerPointPresentation;
            ShowHide.Size = ADXRibbonXControlSize.Large;
            ShowHide.OnClick += ShowHide_OnClick;
            //
            // documentRibbonGroup
            //
            documentRibbonGroup.Caption = "View";
            documentRibbonGroup.Controls.Add(recentlyViewedRibbonButton);
            documentRibbonGroup.Controls.Add(checkedOutRibbonButton);
            documentRibbonGroup.Id = "adxRibbonGroup_112776112a0049a68a8be641fba3a95b";
            documentRibbonGroup.ImageTransparentColor = Color.Transparent;
            documentRibbonGroup.Ribbons = ADXRibbons.msrWordDocument | ADXRibbons.msrExcelWorkbook | ADXRibbons.msrPowerPointPresentation;
            documentRibbonGroup.Visible = false;
            //
            // recentlyViewedRibbonButton
            //
            recentlyViewedRibbonButton.Caption = "Recent";
            recentlyViewedRibbonButton.Id = "adxRibbonButton_78ab94699676415da6f610e564ad7210";
            recentlyViewedRibbonButton.Image = 4;
            recentlyViewedRibbonButton.ImageList = iconImageList;
            recentlyViewedRibbonButton.ImageTransparentColor = Color.Transparent;
            recentlyViewedRibbonButton.Ribbons = ADXRibbons.msrWordDocument | ADXRibbons.msrExcelWorkbook | ADXRibbons.msrPowerPointPresentation;
            recentlyViewedRibbonButton.OnClick += recentlyViewedRibbonButton_OnClick;
            recentlyViewedRibbonButton.Visible = false;
            //
            // checkedOutRibbonButton
            //
            checkedOutRibbonButton.Caption = "Checked Out";
            checkedOutRibbonButton.Id = "adxRibbonButton_10ece9cc50184d9a836185e2f06596d7";
            checkedOutRibbonButton.Image = 5;
            checkedOutRibbonButton.ImageList = iconImageList;
            checkedOutRibbonButton.ImageTransparentColor = Color.Transparent;
            checkedOutRibbonButton.Ribbons = ADXRibbons.msrWordDocument | ADXRibbons.msrExcelWorkbook | ADXRibbons.msrPowerPointPresentation;
            checkedOutRibbonButton.OnClick += checkedOutRibbonButton_OnClick;
            //
            // settingsRibbonGroup
            //
            settingsRibbonGroup.Caption = "Settings";
            settingsRibbonGroup.Controls.Add(settingsRibbonButton);
            settingsRibbonGroup.Id = "adxRibbonGroup_65d07195ab2d4a6e8fe91f27a0640f5f";
            settingsRibbonGroup.ImageTransparentColor = Color.Transparent;
            settingsRibbonGroup.Ribbons = ADXRibbons.msrWordDocument | ADXRibbons.msrExcelWorkbook | ADXRibbons.msrPowerPointPresentation;
            settingsRibbonGroup.AutoScale = true; // May be changed for design purposes
            //
            // settingsRibbonButton
            //
            settingsRibbonButton.Caption = "Settings";
            settingsRibbonButton.Id = "adxRibbonButton_0b47b4dfb7ba41cb94235f4f8a2c619b";
            settingsRibbonButton.Image = 9;
            settingsRibbonButton.ImageList = iconImageList;
            settingsRibbonButton.ImageTransparentColor = Color.Transparent;
            settingsRibbonButton.Ribbons = ADXRibbons.msrWordDocument | ADXRibbons.msrExcelWorkbook | ADXRibbons.msrPowerPointPresentation;
            settingsRibbonButton.Size = ADXRibbonXControlSize.Large;
            settingsRibbonButton.OnClick += settingsRibbonButton_OnClick;
            //
            // authRibbonGroup
            //
            authRibbonGroup.Caption = "Authentication";
            authRibbonGroup.Controls.Add(auth);
            authRibbonGroup.Id = "adxRibbonGroup_bacedfeb794544d59142b582182304e7";
            authRibbonGroup.ImageTransparentColor = Color.Transparent;
            authRibbonGroup.Ribbons = ADXRibbons.msrWordDocument | ADXRibbons.msrExcelWorkbook | ADXRibbons.msrPowerPointPresentation;
            authRibbonGroup.AutoScale = true; // May be changed for design purposes
            //
            // auth
            //
            auth.Caption = "Login";
            auth.Id = "adxRibbonButton_4a6609146f39438ca1a08678394ab288";
            auth.Image = 7;
            auth.ImageList = iconImageList;
            auth.ImageTransparentColor = Color.Transparent;
            auth.Ribbons = ADXRibbons.msrWordDocument | ADXRibbons.msrExcelWorkbook | ADXRibbons.msrPowerPointPresentation;
            auth.Size = ADXRibbonXControlSize.Large;
            auth.OnClick += auth_OnClick;
            //
            // adxExcelEvents
            //
            adxExcelEvents.WorkbookOpen += adxExcelEvents_WorkbookOpen;
            adxExcelEvents.WindowActivate += adxExcelEvents_WindowActivate;
            //
            // adxPowerPointEvents
            //
            adxPowerPointEvents.PresentationOpen += adxPowerPointEvents_PresentationOpen;
            adxPowerPointEvents.WindowActivate += adxPowerPointEvents_WindowActivate;
            //
            // adxWordEvents
            //
            adxWordEvents.DocumentOpen += adxWordEvents_DocumentOpen;
            adxWordEvents.WindowActivate += adxWordEvents_WindowActivate;
            //
            // AddinModule
            //
            AddinName = "RendaVex";
            Images = iconImageList;
            SupportedApps = ADXOfficeHostApp.ohaWord | ADXOfficeHostApp.ohaExcel | ADXOfficeHostApp.ohaPowerPoint;
            TaskPanes.Add(moduleProjects);
            AddinInitialize += AddinModule_AddinInitialize;
            AddinBeginShutdown += AddinModule_AddinBeginShutdown;
            OnTaskPaneBeforeShow += AddinModule_OnTaskPaneBeforeShow;
            OnTaskPaneBeforeDestroy += AddinModule_OnTaskPaneBeforeDestroy;
            OnTaskPaneAfterShow += AddinModule_OnTaskPaneAfterShow;
        }

        /// <summary>
        /// Hides the pane again right after it appears while startup has failed or no login is
        /// active. A pane opened by Office or by the Show/Hide button therefore stays closed in
        /// that state.
        /// </summary>
        private void AddinModule_OnTaskPaneAfterShow(object sender, ADXTaskPane.ADXCustomTaskPaneInstance instance)
        {
            if (Global.AddInState == Global.AddinState.NotInitializedOrError)
                moduleProjects.Visible = false;
        }

        /// <summary>
        /// Runs at load. If the server cannot be reached, or the URL still equals the built-in
        /// default, the token is cleared and a modal settings dialog opens; otherwise the state
        /// becomes Initialized. AddInState is read only after that dialog closes, so whatever state
        /// stands then decides whether login and Initialize follow.
        /// </summary>
        private void AddinModule_AddinInitialize(object sender, EventArgs e)
        {
            // Checks Word, then Excel, then PowerPoint, and binds Integration to the first host
            // application found.
            if (WordApp != null)
                Integration.createInstance(WordApp);
            else if (ExcelApp != null)
                Integration.createInstance(ExcelApp);
            else if (PowerPointApp != null)
                Integration.createInstance(PowerPointApp);
            // Path of the log4net configuration file in the add-in's assembly folder. It is
            // applied inside the try block below, so a failure there lands in the general catch.
            var file = new FileInfo(Global.getAssemblyPath() + "\\log4netprops.xml");
            var settings = UserSettings.getInstance();
            // Built-in default URL. It fills an empty setting, and a saved URL still equal to it
            // is treated like an unreachable server, which forces the settings dialog.
            var officeUrl = "https://Server.Domain/Application/outlook-office/v1/~DBAlias";
            if (string.IsNullOrEmpty(settings.Url))
                settings.Url = officeUrl;
            // Init must come before GetInstance. It takes the saved token, URL and proxy, plus the
            // six handler methods below that the service calls on the matching failures.
            OfficeServiceImpl.Init(settings.AccessToken, settings.Url, settings.proxyParams, GetUserAgentString(),
                new ServiceUnavailableHandler(HandleUnavailableService),
                new AuthenticationFailureHandler(HandleAuthFailure),
                new MethodNotAllowedHandler(HandleNotAllowedMethod),
                new ForbiddenExceptionHandler(handleForbiddenException),
                new NotFoundExceptionHandler(handleNotFoundException),
                new BadRequestExceptionHandler(handleBadRequestException)
            );
            officeService = OfficeServiceImpl.GetInstance();

            try
            {
                log4net.Config.XmlConfigurator.Configure(file);
                // Clearing and saving the token before the dialog opens means no old token is kept
                // for a server address the user may now change.
                if (!officeService.canConnect() || settings.Url.Equals(officeUrl))
                {
                    settings.AccessToken = "";

                    /* Always show Settings popup */
                    settings.save(true);
                    // The dialog is modal, so the rest of startup waits until the user closes it.
                    Form settingsWindow = new frmSettings(officeService, true);
                    settingsWindow.StartPosition = FormStartPosition.CenterScreen;
                    settingsWindow.ShowDialog();
                }
                else
                {
                    Global.AddInState = Global.AddinState.Initialized;
                }

                if (Global.AddInState == Global.AddinState.Initialized)
                {
                    auth.Enabled = true;
                    // A blank token means nobody is logged in. LoadAuthenticateWindow shows the
                    // login dialog and sets AddInState from whether a token was stored.
                    if (string.IsNullOrWhiteSpace(settings.AccessToken))
                        LoadAuthenticateWindow();
                    // Checked again because LoadAuthenticateWindow sets NotInitializedOrError when
                    // its dialog closes without a token.
                    if (Global.AddInState == Global.AddinState.Initialized)
                        Initialize();
                }
                else
                    auth.Enabled = false;
            }
            catch (ServiceNotAvailableException)
            {
                //if service is not available this condition will affect the flow
            }
            catch (AuthenticationFailureException)
            {
            }
            catch (Exception ex)
            {
                // Any other startup failure marks the add-in as failed. The pane then hides itself
                // after showing, and refreshRibbonButtons keeps the version buttons disabled.
                Global.AddInState = Global.AddinState.NotInitializedOrError;
                Global.ShowError("Something went wrong while trying to load Plugin, see your system administrator", ex);
            }
        }

        /// <summary>
        /// Reads the server settings and puts the system name on the ribbon tab, the pane title and
        /// the save caption; for example, "Docs" gives "Save to Docs". It then switches the auth
        /// button to Logout with image 8 and sets isInitialized.
        /// </summary>
        private void Initialize()
        {
            auth.Enabled = true;
            officeService = OfficeServiceImpl.GetInstance();
            var settings = officeService.GetSettings();
            // When the server returns no settings, the fallback name "System" is used.
            if (settings != null)
                SystemName = settings.SystemName;
            else
                SystemName = "System";
            officeRibbonTab.Caption = SystemName;
            moduleProjects.Title = SystemName;
            saveRibbonButton.Caption = "Save to " + SystemName;
            auth.Caption = "Logout";
            auth.Image = 8;
            isInitialized = true;
        }

        /// <summary>
        /// Set to true by Initialize and by the proxy branch of HandleAuthFailure. It guards access
        /// to frmProjects and tvProject, and LoadAuthenticateWindow calls Initialize only while it
        /// is false.
        /// </summary>
        private bool isInitialized = false;

        // NOTE: The following procedure is required by Add-in Express for Office.
        // It can be modified using the Add-in Express Add-in Module Designer.
        // Do not change its content with the code editor.
        public override IContainer GetContainer()
        {
            // Creates the container when none exists, so callers always receive a non-null
            // container.
            if (components == null)
                components = new Container();
            return components;
        }

        // NOTE: The following three procedures are required by the Add-in Express Add-in Designer
        // to register/unregister your COM Add-in for Office.
        // Do not change them with the code editor.
        [ComRegisterFunction]
        public static void AddinRegister(Type t)
        {
            // Called during COM registration of this type; the base class does the registry work.
            ADXRegister(t);
        }

        [ComUnregisterFunction]
        public static void AddinUnregister(Type t)
        {
            // Called during COM unregistration; the base class removes what AddinRegister wrote.
            ADXUnregister(t);
        }

        /// <summary>
        ///     Add-in extensions cleanup/uninstallation code goes here
        /// </summary>
        public override void UninstallControls()
        {
            // No cleanup is added beyond what the base class does.
            base.UninstallControls();
        }

        /// <summary>
        ///     ADXAddinModule.CurrentInstance gets the instance of this Add-in's ADXAddinModule class.
        ///     Microsoft Office creates instances of this class on demand - one instance per Office
        ///     application.
        /// </summary>
        public static AddinModule CurrentInstance => ADXAddinModule.CurrentInstance as AddinModule;

        /// <summary>
        ///     Used in starting up and cleaning up Excel add-ins.
        /// </summary>
        public Excel._Application ExcelApp => HostApplication as Excel._Application;

        /// <summary>
        ///     Used in starting up and cleaning up Word add-ins.
        /// </summary>
        public Word._Application WordApp => HostApplication as Word._Application;

        /// <summary>
        ///     Used in starting up and cleaning up PowerPoint add-ins.
        /// </summary>
        public PowerPoint._Application PowerPointApp => HostApplication as PowerPoint._Application;

        /// <summary>
        /// Flips the pane's visibility. When the add-in is not initialised,
        /// AddinModule_OnTaskPaneAfterShow hides the pane again as soon as it shows.
        /// </summary>
        private void ShowHide_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (moduleProjects.Visible)
            {
                moduleProjects.Visible = false;
            }
            else
            {
                moduleProjects.Visible = true;
            }
        }

        /// <summary>
        /// Saves user settings first and then the pane width, while the pane still exists.
        /// </summary>
        private void AddinModule_OnTaskPaneBeforeDestroy(object sender, ADXTaskPane.ADXCustomTaskPaneInstance instance)
        {
            UserSettings.getInstance().save(true);
            savePaneSizeSettings();
        }

        /// <summary>
        /// Compares the width that frmProjects tracks in its static paneWidth with the pane's Width
        /// and writes it only when they differ. For example, 420 against 350 stores 420, while 350
        /// against 350 writes nothing.
        /// </summary>
        private void savePaneSizeSettings()
        {
            int width = RendaVex.frmProjects.paneWidth;

            // Bug #25029 Update the value width to setting
            if (moduleProjects.Width != width)
                UserSettings.savePaneSizeSettings(width);
        }

        /// <summary>
        /// Runs before every show, so each pane instance opens at the stored width.
        /// </summary>
        private void AddinModule_OnTaskPaneBeforeShow(object sender, ADXTaskPaneShowEventArgs e)
        {
            setPaneSizeSettings();
        }

        /// <summary>
        /// A negative stored width keeps the current width, which is 350 from the designer. For
        /// example, -1 leaves 350, while 400 sets 400.
        /// </summary>
        private void setPaneSizeSettings()
        {
            int width = UserSettings.getPaneSizeSettings();

            // Bug #25029 Update to set Width.
            if (width >= 0)
                moduleProjects.Width = width;
        }

        /// <summary>
        /// Called by the service when authentication fails. The token is cleared and saved first,
        /// so the failed token is not sent again.
        /// </summary>
        public void HandleAuthFailure()
        {
            var settings = UserSettings.getInstance();

            settings.AccessToken ="";

            settings.save(true);

            // With the proxy enabled and failing validation, no login dialog opens: the ribbon
            // shows Login and the add-in is marked as failed. Otherwise the login dialog decides
            // the new state.
            if (settings.IsProxyEnabled && !officeService.validProxy())
            {
                auth.Caption = "Login";
                isInitialized = true;
                Global.AddInState = Global.AddinState.NotInitializedOrError;
            }
            else
            {
                //Clear the access token, cause you are not authorized, so pop-up the security token with an error
                LoadAuthenticateWindow();
            }
        }

        /// <summary>
        /// Service callback for a disallowed method; it only shows a fixed message.
        /// </summary>
        public void HandleNotAllowedMethod()
        {
            Global.ShowError("The action that you're trying to perform is not allowed by the service");
        }

        /// <summary>
        /// Service callback for an unavailable server. It marks the add-in as failed, hides the
        /// whole ribbon tab and tells the user. The catch sends errors raised here to
        /// Global.HandleError instead of letting them propagate.
        /// </summary>
        public void HandleUnavailableService()
        {
            try
            {
                Global.AddInState = Global.AddinState.NotInitializedOrError;
                // frmProjects and tvProject are touched only after Initialize has run, which is
                // when isInitialized is true.
                if (isInitialized)
                {
                    frmProjects.Enabled = false;
                    moduleProjects.Visible = false;
                    saveRibbonButton.Enabled = false;
                    recentlyViewedRibbonButton.Enabled = false;
                    checkedOutRibbonButton.Enabled = false;
                    tvProject.Enabled = false;
                }
                officeRibbonTab.Visible = false;

                //saving the systemName temporarily to avoid un-wanted showing of activex message
                var settings = UserSettings.getInstance();
                // SystemName is still empty when the service fails before Initialize, so the
                // locally saved name fills the gap. For example, SystemName "" with a saved "Docs"
                // gives "Your Docs add-in is unavailable...".
                var sysName = settings.GetSystemName();
                if (string.IsNullOrWhiteSpace(SystemName) && !string.IsNullOrWhiteSpace(sysName))
                {
                    SystemName = sysName;
                }

                // With neither name available, a generic message is shown.
                if (string.IsNullOrWhiteSpace(SystemName))
                    MessageBox.Show("The service you are looking for is unavailable.  Please contact your system administrator.");
                else
                    MessageBox.Show("Your " + SystemName + " add-in is unavailable.  Please contact your system administrator.");
            }
            catch (Exception ex)
            {
                Global.HandleError(ex);
            }
        }

        /// <summary>
        /// Service callback for a forbidden operation; it shows a fixed message.
        /// </summary>
        public void handleForbiddenException()
        {
            Global.ShowError("This action could not be completed - operation not allowed. See your system administrator.");
        }

        /// <summary>
        /// Service callback for a missing resource; it shows a fixed message.
        /// </summary>
        public void handleNotFoundException()
        {
            Global.ShowError("The resource that you were looking for could not be found.");
        }

        /// <summary>
        /// Service callback for a bad request; it shows a fixed message.
        /// </summary>
        public void handleBadRequestException()
        {
            Global.ShowError("This action could not be completed. See your system administrator.");
        }

        /// <summary>
        /// A blank document key stops the handler before any server call, and this early return
        /// also skips both refreshes. Every other outcome, warnings and the catch included, falls
        /// through to the folder and ribbon refresh at the end.
        /// </summary>
        private void checkOutRibbonButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            var keyForCurrentFile = Integration.getUniqueKeyForCurrentDocument();
            if (string.IsNullOrWhiteSpace(keyForCurrentFile))
            {
                Global.ShowError("Error retrieving document unique key");
                return;
            }
            // Only Versioned leads to a check-out. The other known statuses each show their own
            // warning, and an unexpected value shows its raw status.
            var versionStatus = Version.getVersionStatus(officeService, keyForCurrentFile, true);
            switch (versionStatus)
            {
                case Status.CheckedOutByOther:
                    Global.ShowWarning("This file is currently checked out by " +
                                       Version.getCheckedOutByDisplayName(officeService, keyForCurrentFile));
                    break;
                case Status.CheckedOut:
                    Global.ShowWarning("You've already checked out this file.");
                    break;
                case Status.Unversioned:
                    Global.ShowWarning("This file could not be found in " + SystemName);
                    break;
                case Status.Unknown:
                    Global.ShowWarning("This file's version status could not be determined");
                    break;
                case Status.Versioned:
                    try
                    {
                        // The path is captured before the document is closed so that the same file
                        // can be reopened after the check-out.
                        var path = Integration.getCurrentDocumentFullName();
                        officeService.CheckOut(officeService.GetFile(keyForCurrentFile, false));
                        Integration.closeCurrentDocument();
                        Integration.openFile(path, false);
                    }
                    catch
                    {
                        Global.ShowError("Error checking out document.");
                    }
                    break;
                default:
                    Global.ShowWarning("Invalid Version status, please contact your Administrator - status value is: " +
                                       versionStatus);
                    break;
            }
            // Reloads the selected folder so the tree shows the new status, then re-reads the
            // status for the ribbon.
            refreshCurrentFolder();
            refreshRibbonButtons();
        }

        /// <summary>
        /// Proceeds only when the status is still CheckedOut, which guards against a change made
        /// since the ribbon was last refreshed. Cancelling the version dialog sends nothing, but
        /// the refreshes still run.
        /// </summary>
        private void checkInRibbonButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            var keyForCurrentFile = Integration.getUniqueKeyForCurrentDocument();
            if (string.IsNullOrWhiteSpace(keyForCurrentFile))
            {
                Global.ShowError("Error retrieving document unique key");
                return;
            }
            var versionStatus = Version.getVersionStatus(officeService, keyForCurrentFile, true);
            if (versionStatus != Status.CheckedOut)
                Global.ShowWarning("File status has changed.");
            else
            {
                try
                {
                    var path = Integration.getCurrentDocumentFullName();
                    // The comparison with true treats a null VersionCommentRequired as false, so a
                    // comment is required only when the server says exactly true.
                    var form = new frmVersion(officeService.GetSettings().VersionCommentRequired == true);
                    form.StartPosition = FormStartPosition.CenterScreen;
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        // Saving and then closing before ReadAllBytes makes the uploaded bytes
                        // include the latest edits and releases the host's lock on the file.
                        Integration.saveCurrentDocument();
                        Integration.closeCurrentDocument();
                        var fileContent = new FileContent
                        {
                            FileId = keyForCurrentFile,
                            Content = File.ReadAllBytes(path)
                        };
                        var fileCheckIn = new FileCheckIn
                        {
                            Content = fileContent,
                            Comments = form.versionText
                        };
                        // The upload carries the document key, the file's bytes and the comment
                        // entered in the version dialog.
                        officeService.CheckIn(fileCheckIn);
                        Integration.openFile(path, true);
                    }
                    form.Dispose();
                }
                catch
                {
                    Global.ShowError("Error checking in.");
                }
            }
            refreshCurrentFolder();
            refreshRibbonButtons();
        }

        /// <summary>
        /// Like check-in, this requires the status to still be CheckedOut. After the server drops
        /// the check-out, Version.retrieveDocument runs while the document is closed, and then the
        /// same path is reopened.
        /// </summary>
        private void undoCheckOutRibbonButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            var keyForCurrentFile = Integration.getUniqueKeyForCurrentDocument();
            if (string.IsNullOrWhiteSpace(keyForCurrentFile))
            {
                Global.ShowError("Error retrieving document unique key");
                return;
            }
            var versionStatus = Version.getVersionStatus(officeService, keyForCurrentFile, true);
            if (versionStatus != Status.CheckedOut)
            {
                Global.ShowWarning("File status has changed.");
            }
            else
            {
                // Any answer other than Yes returns at once and skips the refresh calls at the
                // end.
                if (
                    MessageBox.Show(
                        "All changes made to the document will be lost. Are you sure you want to discard all changes to the document?",
                        "Undo Check Out", MessageBoxButtons.YesNo) != DialogResult.Yes)
                    return;
                try
                {
                    var path = Integration.getCurrentDocumentFullName();
                    officeService.UndoCheckOut(keyForCurrentFile);
                    Integration.closeCurrentDocument();
                    Version.retrieveDocument(officeService, keyForCurrentFile);
                    Integration.openFile(path, true);
                }
                catch
                {
                    Global.ShowWarning("Error undoing check out.");
                }
            }
            refreshCurrentFolder();
            refreshRibbonButtons();
        }

        /// <summary>
        /// Reloads the documents of the selected tree node so status changes appear; nothing
        /// happens when no node is selected. tvProject must be non-null here.
        /// </summary>
        private void refreshCurrentFolder()
        {
            if (tvProject.SelectedNode != null)
                frmProjects.loadDocuments(tvProject.SelectedNode);
        }

        /// <summary>
        /// Sets the three version buttons from the current document's status. It runs on every
        /// window activation and after each version action, and any exception goes to
        /// Global.HandleError.
        /// </summary>
        public void refreshRibbonButtons()
        {
            try
            {
                // Without the project form, or outside the Initialized state, all three version
                // buttons are disabled.
                if (!(frmProjects is null) && Global.AddInState == Global.AddinState.Initialized)
                {
                    // Versioning counts as on only when the server setting is exactly true; null
                    // or false disables all three buttons.
                    if (officeService.GetSettings().VersionsEnabled == true)
                    {
                        var versionStatus =
                            Version.getVersionStatus(officeService, Integration.getUniqueKeyForCurrentDocument(), true);
                        switch (versionStatus)
                        {
                            case Status.Unversioned:
                            case Status.Unknown:
                                checkOutRibbonButton.Enabled = false;
                                checkInRibbonButton.Enabled = false;
                                undoCheckOutRibbonButton.Enabled = false;
                                break;
                            // Versioned and CheckedOutByOther both enable Check Out. The check-out
                            // handler then warns and names the user who holds the file.
                            case Status.Versioned:
                            case Status.CheckedOutByOther:
                                checkOutRibbonButton.Enabled = true;
                                checkInRibbonButton.Enabled = false;
                                undoCheckOutRibbonButton.Enabled = false;
                                break;
                            case Status.CheckedOut:
                                checkOutRibbonButton.Enabled = false;
                                checkInRibbonButton.Enabled = true;
                                undoCheckOutRibbonButton.Enabled = true;
                                break;
                            // An unexpected status shows a warning and leaves the buttons as they
                            // were.
                            default:
                                Global.ShowWarning(
                                    "Invalid Version status, please contact your Administrator - status value is: " + versionStatus);
                                break;
                        }
                    }
                    else
                    {
                        checkOutRibbonButton.Enabled = false;
                        checkInRibbonButton.Enabled = false;
                        undoCheckOutRibbonButton.Enabled = false;
                    }
                }
                else
                {
                    checkOutRibbonButton.Enabled = false;
                    checkInRibbonButton.Enabled = false;
                    undoCheckOutRibbonButton.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                Global.HandleError(ex);
            }
        }

        /// <summary>
        /// Has two paths. With versioning off and the file inside the session documents folder, it
        /// uploads over the existing server file. Otherwise it opens the save dialog with the file
        /// name and extension filled in. Without the project form or server settings, it only shows
        /// the error at the end.
        /// </summary>
        private void saveRibbonButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (frmProjects != null && officeService.GetSettings() != null)
            {
                var currentDocument = Integration.getCurrentDocumentFullName();
                if (officeService.GetSettings().VersionsEnabled == false &&
                    !string.IsNullOrWhiteSpace(currentDocument) && currentDocument.Contains(Global.SessionDocumentsPath))
                {
                    //retrieve the unique key of the document that is open.
                    var lastIndex = currentDocument.LastIndexOf("\\");
                    // The session copy sits in a folder named after its key, so the key is the
                    // text between the last two backslashes. For example, "C:\S\k1\a.docx" gives
                    // lastIndex 7 and secondToLastIndex 4, so Substring(5, 2) returns "k1". With
                    // fewer than two backslashes the key stays "".
                    var secondToLastIndex = lastIndex > 0 ? currentDocument.LastIndexOf("\\", lastIndex - 1) : -1;
                    var uniqueKey = "";
                    if (secondToLastIndex != -1)
                    {
                        //start index = second last index + 1 (to get rid of '/'
                        //length = last index - second last index -1 (eliminate first and last '\' characters to get only the unique key).
                        uniqueKey = currentDocument.Substring(secondToLastIndex + 1,
                            lastIndex - secondToLastIndex - 1);
                    }
                    try
                    {
                        var fileObject = officeService.GetFile(uniqueKey, false);
                        // Convert.ToBoolean turns a null flag into false, so such a folder is
                        // treated as writable.
                        if (Convert.ToBoolean(officeService.GetFolder(fileObject.FolderId).readOnly))
                        {
                            MessageBox.Show("The selected folder is read only");
                        }
                        else
                        {
                            // The document is saved and closed before its bytes are read, so the
                            // upload holds the latest edits. The bytes are then attached to the
                            // fetched file object, sent with UpdateFile, and the document is
                            // reopened.
                            Integration.saveCurrentDocument();
                            Integration.closeCurrentDocument();
                            var fileContent = new FileContent
                            {
                                FileId = uniqueKey,
                                Content = File.ReadAllBytes(currentDocument)
                            };
                            fileObject.Content = fileContent;
                            officeService.UpdateFile(fileObject);
                            Integration.openFile(currentDocument, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        Global.ShowError("Error updating document" + currentDocument);
                        Global.HandleError(ex.Message);
                    }
                }
                else
                {
                    try
                    {
                        var form = new frmSaveToTC(officeService, frmProjects);
                        // The host name picks which active document fills the dialog. An unmatched
                        // name leaves the name and extension fields as the form sets them.
                        switch (CurrentInstance.HostName)
                        {
                            case "Microsoft Excel":
                                // Pressing Enter ends any cell edit in progress, which also moves
                                // the selection, so the cell captured beforehand is selected
                                // again.
                                if (ExcelApp.Interactive)
                                {
                                    var range = ExcelApp.ActiveCell;
                                    ExcelApp.ActiveWindow.Activate();
                                    SendKeys.Flush();
                                    SendKeys.SendWait("{ENTER}");
                                    range.Select();
                                }
                                // The name is cut at the last dot and the extension kept apart, so
                                // "Budget.v2.xlsx" gives "Budget.v2" and ".xlsx". An unsaved
                                // "Book1" keeps its whole name, and the label falls back to
                                // ".xlsx".
                                form.fileNameTextBox.Text = ExcelApp.ActiveWorkbook.Name.Contains(".")
                                    ? ExcelApp.ActiveWorkbook.Name.Remove(ExcelApp.ActiveWorkbook.Name.LastIndexOf("."))
                                    : ExcelApp.ActiveWorkbook.Name;
                                form.extensionLabel.Text = string.IsNullOrWhiteSpace(Path.GetExtension(ExcelApp.ActiveWorkbook.Name))
                                    ? ".xlsx"
                                    : Path.GetExtension(ExcelApp.ActiveWorkbook.Name);
                                break;
                            case "Microsoft Word":
                                // Word follows the same split, with ".docx" used when the name has
                                // no extension.
                                form.fileNameTextBox.Text = WordApp.ActiveDocument.Name.Contains(".")
                                    ? WordApp.ActiveDocument.Name.Remove(WordApp.ActiveDocument.Name.LastIndexOf("."))
                                    : WordApp.ActiveDocument.Name;
                                form.extensionLabel.Text = string.IsNullOrWhiteSpace(Path.GetExtension(WordApp.ActiveDocument.Name))
                                    ? ".docx" : Path.GetExtension(WordApp.ActiveDocument.Name);
                                break;
                            case "Microsoft PowerPoint":
                                // PowerPoint follows the same split, with ".pptx" used when the
                                // name has no extension.
                                form.fileNameTextBox.Text = PowerPointApp.ActivePresentation.Name.Contains(".")
                                    ? PowerPointApp.ActivePresentation.Name.Remove(PowerPointApp.ActivePresentation.Name.LastIndexOf("."))
                                    : PowerPointApp.ActivePresentation.Name;
                                form.extensionLabel.Text = string.IsNullOrWhiteSpace(Path.GetExtension(PowerPointApp.ActivePresentation.Name))
                                    ? ".pptx" : Path.GetExtension(PowerPointApp.ActivePresentation.Name);
                                break;
                        }
                        form.StartPosition = FormStartPosition.CenterScreen;
                        form.fileNameTextBox.SelectAll();
                        form.ShowDialog();
                    }
                    catch (Exception ex)
                    {
                        // Exception messages about a missing active presentation or a null
                        // reference get an extra hint about protected view; every exception is
                        // still passed to Global.HandleError.
                        if (ex.Message.Contains("no active presentation") || ex.Message.Contains("not set to an instance"))
                        {
                            Global.ShowWarning("There is no active presentation or the presentation is open in protected view. Please ensure a presentation is open or switch to an editable view.");
                        }
                        Global.HandleError(ex);
                    }
                }
            }
            else Global.ShowError("The file could not be saved. Ensure the document is not in Protected View or read-only mode and the plug-in is loaded. Try switching to an editable mode and make sure you can see a " + SystemName + " view in the plug-in.");
        }

        /// <summary>
        /// Activating an Excel window re-reads the version status, so the buttons match the newly
        /// active workbook.
        /// </summary>
        private void adxExcelEvents_WindowActivate(object sender, object hostObj, object window)
        {
            refreshRibbonButtons();
        }

        /// <summary>
        /// Activating a Word window refreshes the buttons in the same way.
        /// </summary>
        private void adxWordEvents_WindowActivate(object sender, object hostObj, object window)
        {
            refreshRibbonButtons();
        }

        /// <summary>
        /// Activating a PowerPoint window refreshes the buttons in the same way.
        /// </summary>
        private void adxPowerPointEvents_WindowActivate(object sender, object hostObj, object window)
        {
            refreshRibbonButtons();
        }

        /// <summary>
        /// Integration.form holds at most one list window, so the previous one is disposed before a
        /// new one is created. An ArgumentNullException while building the form is reported as
        /// having no recently viewed documents.
        /// </summary>
        private void recentlyViewedRibbonButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (Integration.form != null)
            {
                Integration.form.Dispose();
                Integration.form = null;
            }
            try
            {
                Integration.form = new frmRecentlyViewed(officeService);
                Integration.form.StartPosition = FormStartPosition.CenterScreen;
                Integration.form.Show();
            }
            catch (ArgumentNullException)
            {
                Global.ShowInfo("You have no recently viewed documents");
            }
        }

        private void settingsRibbonButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            LoadSettingsWindow();
        }

        /// <summary>
        /// Shows the settings dialog modally. If the add-in is then Initialized but has no token,
        /// the login dialog follows at once.
        /// </summary>
        private void LoadSettingsWindow()
        {
            Form settingsWindow = new frmSettings(officeService, true);
            settingsWindow.StartPosition = FormStartPosition.CenterParent;
            settingsWindow.ShowDialog();
            var settings = UserSettings.getInstance();

            // Bug #25014 - Show Active status to Login button if user has logged in
            // properly by saving settings locally before which was pop-up security token
            // page.
            if (Global.AddInState == Global.AddinState.Initialized && string.IsNullOrWhiteSpace(settings.AccessToken))
            {
                LoadAuthenticateWindow();
            }
        }

        /// <summary>
        /// Judges the login only by whether a token is stored after the dialog closes, not by the
        /// dialog's result. The result sets the state, the Login or Logout caption with image 7 or
        /// 8, and the enabled state of the save, recent and checked-out buttons.
        /// </summary>
        private void LoadAuthenticateWindow()
        {
            var settings = UserSettings.getInstance();
            Form authenticationWindow = new frmAuthentication(officeService);
            authenticationWindow.StartPosition = FormStartPosition.CenterScreen;
            authenticationWindow.ShowDialog();
            if (string.IsNullOrWhiteSpace(settings.AccessToken))
            {
                Global.AddInState = Global.AddinState.NotInitializedOrError;
                this.auth.Caption = "Login";
                this.auth.Image = 7;
                this.saveRibbonButton.Enabled = false;
                this.recentlyViewedRibbonButton.Enabled = false;
                this.checkedOutRibbonButton.Enabled = false;
            }
            else
            {
                Global.AddInState = Global.AddinState.Initialized;
                this.auth.Caption = "Logout";
                this.auth.Image = 8;
                this.saveRibbonButton.Enabled = true;
                this.recentlyViewedRibbonButton.Enabled = true;
                this.checkedOutRibbonButton.Enabled = true;
                // Initialize runs here only while isInitialized is false.
                if (!isInitialized)
                    Initialize();
            }

            // The project form reloads only when it exists and Initialize has run.
            if (!(frmProjects is null) && isInitialized)
                frmProjects.refresh();
        }

        /// <summary>
        /// Disposes any open list window first, as the recently viewed handler does, so only one is
        /// open at a time.
        /// </summary>
        private void checkedOutRibbonButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (Integration.form != null)
            {
                Integration.form.Dispose();
                Integration.form = null;
            }

            // Entries whose extension Integration.isApplicableExtension rejects are removed before
            // counting. A list holding only other file types therefore gives the info message.
            var checkedOutDocuments = Version.getCheckedOutDocuments(officeService).Where(p =>
                Integration.isApplicableExtension(Path.GetExtension(p.Name))).ToList();
            if (checkedOutDocuments != null && checkedOutDocuments.Count > 0)
            {
                Integration.form = new frmCheckedOut(checkedOutDocuments);
                Integration.form.StartPosition = FormStartPosition.CenterScreen;
                Integration.form.Show();
            }
            else
            {
                Global.ShowInfo("You have no checked out documents of applicable types");
            }
        }

        /// <summary>
        /// Passes the service to Version.cleanUp as the host begins shutting down.
        /// </summary>
        private void AddinModule_AddinBeginShutdown(object sender, EventArgs e)
        {
            Version.cleanUp(officeService);
        }

        /// <summary>
        /// Offers to link a newly opened file from outside the session folder to a checked-out
        /// server document with the same file name. On Yes, the path-to-key mapping lets later key
        /// lookups for this path find that document, and the ribbon is refreshed.
        /// </summary>
        private void associateDocument()
        {
            var currentDocument = Integration.getCurrentDocumentFullName();
            if (!string.IsNullOrEmpty(currentDocument) && !currentDocument.Contains(Global.SessionDocumentsPath))
            {
                try
                {
                    var matchingKey = Version.checkForMatchingFilename(officeService, currentDocument);
                    if (!string.IsNullOrWhiteSpace(matchingKey))
                    {
                        if (MessageBox.Show(
                                "This file's name matches one of your checked out documents. Would you like to associate this document with your checked out " +
                                SystemName + " document of the same name?", "Filename match",
                                MessageBoxButtons.YesNo) ==
                                DialogResult.Yes)
                        {
                            Integration.addPathToKeyMapping(currentDocument, matchingKey);
                            refreshRibbonButtons();
                        }
                    }
                }
                catch
                {
                    //silently return
                }
            }
        }

        /// <summary>
        /// Opening a Word document runs the file-name match.
        /// </summary>
        private void adxWordEvents_DocumentOpen(object sender, object hostObj)
        {
            associateDocument();
        }

        /// <summary>
        /// Opening an Excel workbook runs the file-name match.
        /// </summary>
        private void adxExcelEvents_WorkbookOpen(object sender, object hostObj)
        {
            associateDocument();
        }

        /// <summary>
        /// Opening a PowerPoint presentation runs the file-name match.
        /// </summary>
        private void adxPowerPointEvents_PresentationOpen(object sender, object hostObj)
        {
            associateDocument();
        }

        /// <summary>
        /// Fixed user agent string passed to OfficeServiceImpl.Init.
        /// </summary>
        private string GetUserAgentString()
        {
            return "galsator-office";
        }

        /// <summary>
        /// Acts as Logout when a token is saved and as Login otherwise. Cancelling the logout
        /// prompt returns and keeps the session, while confirming it clears the token and then
        /// opens the login dialog.
        /// </summary>
        private void auth_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            var settings = UserSettings.getInstance();
            if (!string.IsNullOrWhiteSpace(settings.AccessToken))
            {
                // Bug #25020 - Give prompt while logging out.
                if (MessageBox.Show("Are you sure you want to log out?", "Logout", MessageBoxButtons.OKCancel) == DialogResult.OK)
                {
                    settings.AccessToken = "";
                    settings.save(true);
                    // Passes the cleared token, URL and proxy to the running service, which was
                    // initialised with the token read at startup.
                    officeService.UpdateSettings(settings.AccessToken, settings.Url, settings.proxyParams);
                }
                else
                {
                    return;
                }
            }
            LoadAuthenticateWindow();
        }
    }
}
