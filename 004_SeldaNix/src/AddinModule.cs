/*
 * Builds the Word add-in's ribbon tab, which holds a session group (Login, Logout) and a valuation
 * group (Side Panel, Select Company, Select Valuation Date, Refresh Values), and handles their
 * clicks. The button handlers other than Logout pass their action to RunRibbonAction, which asks
 * Session whether a session exists and either runs the action at once or leaves it to the login
 * form. On startup the configuration is loaded before the login status is updated. The side panel
 * is created on the first Side Panel action; after that, every Word window activation shows and
 * reloads it again. Errors from initialization, logout and ribbon actions are passed to
 * DrataRenException.HandleException with the method's name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ObroVik.MSO;
using SeldaNix.Classes;
using SeldaNix.Helpers;
using SeldaNix.Helpers.configuration;
using SeldaNix.Helpers.Enumerations;
using SeldaNix.Interops;
using SeldaNix.Panes;
using SeldaNix.Properties;
using Word = Microsoft.Office.Interop.Word;

namespace SeldaNix
{
    /// <summary>
    ///     Add-in module of the Word valuation add-in: its ribbon, its side panel and the session it
    ///     keeps with the valuation web service.
    /// </summary>
    [GuidAttribute("5D1B8C1E-3F0A-4C59-9E0B-2E7A6C4D8F13"), ProgId("SeldaNix.AddinModule")]
    public class AddinModule : ADXAddinModule
    {
        /// <summary>
        ///     A ribbon action; run at once when a session exists, otherwise by the login form after
        ///     the login.
        /// </summary>
        public delegate void RibbonClickDelegate();

        /// <summary>
        /// Internal, so other classes in the assembly can reach them; LogoutButton starts disabled.
        /// </summary>
        internal ADXRibbonButton LoginButton;
        internal ADXRibbonButton LogoutButton;

        private ADXRibbonTab valuationRibbonTab;
        private ADXRibbonGroup sessionRibbonGroup;
        private ADXRibbonGroup valuationRibbonGroup;
        private ADXRibbonButton sidePanelRibbonButton;
        private ADXRibbonButton selectCompanyRibbonButton;
        private ADXRibbonButton selectDateRibbonButton;
        private ADXRibbonButton refreshValuesRibbonButton;
        private ImageList iconImageList;
        private ADXWordAppEvents adxWordEvents;
        private ValuationAddInSideBar sideBar;
        /// <summary>
        /// Set to true by the panel's Load handler and reset to false before each show, so
        /// ShowSideBar can tell whether Load already loaded the panel.
        /// </summary>
        private bool sideBarLoaded;
        private IContainer components;

        public AddinModule()
        {
            // Runs before InitializeComponent because visual styles apply only to controls created
            // after the call.
            Application.EnableVisualStyles();
            InitializeComponent();
        }

        /// <summary>
        /// The buttons pick icons by position in iconImageList: 0 login, 1 logout, 2 sidepanel, 3
        /// company, 4 date, 5 values. Changing the order of Images.Add therefore changes which icon
        /// each button shows.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            valuationRibbonTab = new ADXRibbonTab(components);
            sessionRibbonGroup = new ADXRibbonGroup(components);
            LoginButton = new ADXRibbonButton(components);
            LogoutButton = new ADXRibbonButton(components);
            valuationRibbonGroup = new ADXRibbonGroup(components);
            sidePanelRibbonButton = new ADXRibbonButton(components);
            selectCompanyRibbonButton = new ADXRibbonButton(components);
            selectDateRibbonButton = new ADXRibbonButton(components);
            refreshValuesRibbonButton = new ADXRibbonButton(components);
            iconImageList = new ImageList(components);
            adxWordEvents = new ADXWordAppEvents(components);
            //
            // iconImageList
            //
            iconImageList.ColorDepth = ColorDepth.Depth32Bit;
            iconImageList.ImageSize = new Size(32, 32);
            iconImageList.TransparentColor = Color.Transparent;
            iconImageList.Images.Add(Image.FromStream(new MemoryStream(Resources._1410559812_logout)));
            iconImageList.Images.Add(Image.FromStream(new MemoryStream(Resources._1410559790_logout)));
            iconImageList.Images.Add(Image.FromStream(new MemoryStream(Resources.sidepanel)));
            iconImageList.Images.Add(Image.FromStream(new MemoryStream(Resources.Report_Library_32x32_black)));
            iconImageList.Images.Add(Image.FromStream(new MemoryStream(Resources.Paper_32x32)));
            iconImageList.Images.Add(Image.FromStream(new MemoryStream(Resources.values)));
            iconImageList.Images.SetKeyName(0, "login");
            iconImageList.Images.SetKeyName(1, "logout");
            iconImageList.Images.SetKeyName(2, "sidepanel");
            iconImageList.Images.SetKeyName(3, "company");
            iconImageList.Images.SetKeyName(4, "date");
            iconImageList.Images.SetKeyName(5, "values");
            //
            // valuationRibbonTab
            //
            valuationRibbonTab.Caption = "Valuation";
            valuationRibbonTab.Controls.Add(sessionRibbonGroup);
            valuationRibbonTab.Controls.Add(valuationRibbonGroup);
            valuationRibbonTab.Id = "adxRibbonTab_6c0e2a9f1b4d4e7a8f3c5d2b1a0e9f87";
            valuationRibbonTab.Ribbons = ADXRibbons.msrWordDocument;
            //
            // sessionRibbonGroup
            //
            sessionRibbonGroup.Caption = "Session";
            sessionRibbonGroup.Controls.Add(LoginButton);
            sessionRibbonGroup.Controls.Add(LogoutButton);
            sessionRibbonGroup.Id = "adxRibbonGroup_0f4a7c2e9b1d4c3a8e6f5b2d7c1a9e40";
            sessionRibbonGroup.ImageTransparentColor = Color.Transparent;
            sessionRibbonGroup.Ribbons = ADXRibbons.msrWordDocument;
            //
            // LoginButton
            //
            LoginButton.Caption = "Login";
            LoginButton.Id = "adxRibbonButton_3b9e1d7a5c2f4e8b9a6d0c1f2e3b4a51";
            LoginButton.Image = 0;
            LoginButton.ImageList = iconImageList;
            LoginButton.ImageTransparentColor = Color.Transparent;
            LoginButton.Ribbons = ADXRibbons.msrWordDocument;
            LoginButton.Size = ADXRibbonXControlSize.Large;
            LoginButton.OnClick += LoginButton_OnClick;
            //
            // LogoutButton
            //
            LogoutButton.Caption = "Logout";
            LogoutButton.Enabled = false;
            LogoutButton.Id = "adxRibbonButton_8d2c4f6a1e9b4b7c9f3a5e0d2c6b8a13";
            LogoutButton.Image = 1;
            LogoutButton.ImageList = iconImageList;
            LogoutButton.ImageTransparentColor = Color.Transparent;
            LogoutButton.Ribbons = ADXRibbons.msrWordDocument;
            LogoutButton.Size = ADXRibbonXControlSize.Large;
            LogoutButton.OnClick += LogoutButton_OnClick;
            //
            // valuationRibbonGroup
            //
            valuationRibbonGroup.Caption = "Valuation";
            valuationRibbonGroup.Controls.Add(sidePanelRibbonButton);
            valuationRibbonGroup.Controls.Add(selectCompanyRibbonButton);
            valuationRibbonGroup.Controls.Add(selectDateRibbonButton);
            valuationRibbonGroup.Controls.Add(refreshValuesRibbonButton);
            valuationRibbonGroup.Id = "adxRibbonGroup_5e7f9a1c3b2d4f6e8a0c2e4f6a8b0c25";
            valuationRibbonGroup.ImageTransparentColor = Color.Transparent;
            valuationRibbonGroup.Ribbons = ADXRibbons.msrWordDocument;
            //
            // sidePanelRibbonButton
            //
            sidePanelRibbonButton.Caption = "Side Panel";
            sidePanelRibbonButton.Id = "adxRibbonButton_1a3c5e7f9b2d4e6f8a0b1c3d5e7f9a62";
            sidePanelRibbonButton.Image = 2;
            sidePanelRibbonButton.ImageList = iconImageList;
            sidePanelRibbonButton.ImageTransparentColor = Color.Transparent;
            sidePanelRibbonButton.Ribbons = ADXRibbons.msrWordDocument;
            sidePanelRibbonButton.Size = ADXRibbonXControlSize.Large;
            sidePanelRibbonButton.OnClick += sidePanelRibbonButton_OnClick;
            //
            // selectCompanyRibbonButton
            //
            selectCompanyRibbonButton.Caption = "Select Company";
            selectCompanyRibbonButton.Id = "adxRibbonButton_2b4d6f8a0c1e3f5a7b9d0e2f4a6c8e74";
            selectCompanyRibbonButton.Image = 3;
            selectCompanyRibbonButton.ImageList = iconImageList;
            selectCompanyRibbonButton.ImageTransparentColor = Color.Transparent;
            selectCompanyRibbonButton.Ribbons = ADXRibbons.msrWordDocument;
            selectCompanyRibbonButton.Size = ADXRibbonXControlSize.Large;
            selectCompanyRibbonButton.OnClick += selectCompanyRibbonButton_OnClick;
            //
            // selectDateRibbonButton
            //
            selectDateRibbonButton.Caption = "Select Valuation Date";
            selectDateRibbonButton.Id = "adxRibbonButton_3c5e7a9b1d2f4a6c8e0f1b3d5f7a9c86";
            selectDateRibbonButton.Image = 4;
            selectDateRibbonButton.ImageList = iconImageList;
            selectDateRibbonButton.ImageTransparentColor = Color.Transparent;
            selectDateRibbonButton.Ribbons = ADXRibbons.msrWordDocument;
            selectDateRibbonButton.Size = ADXRibbonXControlSize.Large;
            selectDateRibbonButton.OnClick += selectDateRibbonButton_OnClick;
            //
            // refreshValuesRibbonButton
            //
            refreshValuesRibbonButton.Caption = "Refresh Values";
            refreshValuesRibbonButton.Id = "adxRibbonButton_4d6f8b0c2e3a5b7d9f1a2c4e6b8d0f98";
            refreshValuesRibbonButton.Image = 5;
            refreshValuesRibbonButton.ImageList = iconImageList;
            refreshValuesRibbonButton.ImageTransparentColor = Color.Transparent;
            refreshValuesRibbonButton.Ribbons = ADXRibbons.msrWordDocument;
            refreshValuesRibbonButton.Size = ADXRibbonXControlSize.Large;
            refreshValuesRibbonButton.OnClick += refreshValuesRibbonButton_OnClick;
            //
            // adxWordEvents
            //
            adxWordEvents.WindowActivate += adxWordEvents_WindowActivate;
            //
            // AddinModule
            //
            AddinName = "SeldaNix";
            Images = iconImageList;
            SupportedApps = ADXOfficeHostApp.ohaWord;
            AddinInitialize += AddinModule_AddinInitialize;
        }

        /// <summary>
        /// Creates the container on demand if it is still null, so callers never get null.
        /// </summary>
        public override IContainer GetContainer()
        {
            if (components == null)
                components = new Container();
            return components;
        }

        [ComRegisterFunction]
        public static void AddinRegister(Type t)
        {
            ADXRegister(t);
        }

        [ComUnregisterFunction]
        public static void AddinUnregister(Type t)
        {
            ADXUnregister(t);
        }

        public override void UninstallControls()
        {
            base.UninstallControls();
        }

        /// <summary>
        /// Null when the running module is not an AddinModule, because of the as cast.
        /// </summary>
        public new static AddinModule CurrentInstance => ADXAddinModule.CurrentInstance as AddinModule;

        /// <summary>
        /// Null when the host is not a Word application.
        /// </summary>
        public Word._Application WordApp => HostApplication as Word._Application;

        /// <summary>
        ///     Shared with the session variables of the side panel.
        /// </summary>
        public IDictionary<string, string> CacheDictionary { get; } = new Dictionary<string, string>();

        /// <summary>
        ///     Folder of the Gecko runtime, beside the add-in assembly.
        /// </summary>
        public static string XulPath => Utils.AssemblyDirectory + @"\xulrunner";

        private void AddinModule_AddinInitialize(object sender, EventArgs e)
        {
            try
            {
                // The API client and the loggers read the configuration when they are created.
                ConfigurationManager.LoadConfig();
                Session.Instance.UpdateLoggedInStatus();
            }
            catch (Exception ex)
            {
                // The exception is handled here, so the add-in finishes initializing even when the
                // configuration or the status check fails.
                DrataRenException.HandleException(ex, "AddinModule::AddinInitialize()");
            }
        }

        public void ShowLogin()
        {
            // With no session this brings up the login form; with a session it only reloads the
            // side panel, and only if the panel was already created.
            RunRibbonAction(ReloadSideBar);
        }

        /// <summary>
        ///     Runs the action when the session has a GUID; otherwise the login form runs it after the
        ///     login.
        /// </summary>
        private static void RunRibbonAction(RibbonClickDelegate action)
        {
            try
            {
                if (Session.Instance.CheckSession(action)) action();
            }
            catch (Exception ex)
            {
                // Exceptions thrown by the action are caught here as well and tagged with its
                // method name, for example "RunRibbonAction(RefreshValues)".
                DrataRenException.HandleException(ex, "AddinModule::RunRibbonAction(" + action.Method.Name + ")");
            }
        }

        private void LoginButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            ShowLogin();
        }

        private void LogoutButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                Session.Instance.Logout();
                // The remembered login details are cleared unless the Remember setting is on.
                if (!Settings.Default.Remember) LoginMemory.Reset();
            }
            catch (Exception ex)
            {
                DrataRenException.HandleException(ex, "AddinModule::LogoutButton_OnClick()");
            }
        }

        private void sidePanelRibbonButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            RunRibbonAction(ShowSideBar);
        }

        private void selectCompanyRibbonButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            RunRibbonAction(SelectCompany);
        }

        private void selectDateRibbonButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            RunRibbonAction(SelectValuationDate);
        }

        private void refreshValuesRibbonButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            RunRibbonAction(RefreshValues);
        }

        private void adxWordEvents_WindowActivate(object sender, object hostObj, object window)
        {
            // Does nothing until the side panel has been created by a Side Panel action.
            ReloadSideBar();
        }

        private void ShowSideBar()
        {
            if (sideBar == null)
            {
                sideBar = ValuationAddInSideBar.Instance;
                // The handler is attached only when the panel is first obtained, so later shows do
                // not add more handlers.
                sideBar.Load += (s, e) => sideBarLoaded = true;
            }
            sideBarLoaded = false;
            ShowTaskPane(sideBar);
            // Showing raises the panel's Load event, which loads it, the first time (under Mono
            // also each time it moves to another window); otherwise it is loaded here.
            if (!sideBarLoaded) sideBar.LoadForm();
        }

        private void ReloadSideBar()
        {
            if (sideBar != null) ShowSideBar();
        }

        private void SelectCompany()
        {
            new ValuationSelectionForm(ValuationSelectionForm.CompanySelectionPage).ShowDialog();
        }

        private void SelectValuationDate()
        {
            var interopUtils = new InteropUtils();
            // If no company is set, the user is asked for one; the second check returns when the
            // document still has none, for example after the dialog is closed without a choice.
            if (!interopUtils.IsEntitySet(this)) SelectCompany();
            if (!interopUtils.IsEntitySet(this)) return;
            // The session variables are set from the document before the date page opens.
            Session.SetSessionVariables(this);
            new ValuationSelectionForm(ValuationSelectionForm.DateSelectionPage).ShowDialog();
        }

        /// <summary>
        ///     Replaces the merge fields with the service's values for the document's company and
        ///     valuation date, asking for those first when the document has none.
        /// </summary>
        private void RefreshValues()
        {
            var interopUtils = new InteropUtils();
            if (!interopUtils.IsEntitySet(this) || !interopUtils.IsValuationDateSet(this))
            {
                // Choosing the date replaces the values (LoadValuationDate).
                SelectValuationDate();
                return;
            }
            // Reads the session variables from ValuationAddInSideBar.Instance, even when the panel
            // has never been shown.
            interopUtils.ReplaceWithNewData(this, ValuationAddInSideBar.Instance.SessionVariables);
        }
    }
}
