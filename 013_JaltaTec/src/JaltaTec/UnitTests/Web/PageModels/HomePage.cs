/*
 * Drives the portal's main page in Selenium tests. Each constructor maximizes the window and
 * navigates to a URL built from a folder and page name, or from an entity id. The URL carries
 * credentials, a guest flag or a session id, under the Portal path segment. The two-argument to
 * five-argument folder constructors all end in the HomePageOptions constructor. Child page models
 * for the top bar, left panel and report grids are created on first use and cached; the left panel
 * and grids are rebuilt once their element goes stale. CreateAndAssertFromDesignPattern runs one
 * create-from-pattern round trip through dialogs and a designer, then deletes the created entity
 * in a finally block.
 */
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.Portal.LeftPanel;
using JaltaTec.UnitTests.Web.PageModels.Portal.TopBar;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using JaltaTec.UnitTests.Web.Designers;
using JaltaTec.UnitTests.Web.Designers.Flow;
using Decisions.UnitTests.Web.Designers.InputDataDesigner;
using JaltaTec.UnitTests.Web.Designers.MatrixRule;
using JaltaTec.UnitTests.Web.Designers.Rule;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using Welnotec.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using Decisions.UnitTests.Web.Designers.Rule.Pages;

namespace JaltaTec.UnitTests.Web.PageModels
{
    #region HomePageProperties

    /// <summary>
    /// Settings read only by the HomePage constructor that takes options; each property becomes one
    /// part of the navigation URL, and unset strings are joined in as empty text.
    /// </summary>
    public class HomePageOptions
    {
        /// <summary>
        /// Written into the FolderId query parameter exactly as given.
        /// </summary>
        public string FolderId
        {
            get;
            set;
        }
        /// <summary>
        /// HTML-encoded before it becomes the pageName parameter; a null name produces an empty
        /// value.
        /// </summary>
        public string PageName
        {
            get;
            set;
        }
        public string UserId
        {
            get;
            set;
        }
        public string Password
        {
            get;
            set;
        }
        /// <summary>
        /// When null, no Chrome parameter is added to the URL at all; when set, its value is
        /// written as "&amp;Chrome=" plus the setting's text (the portal reads it as the flow step's ChromeSetting).
        /// </summary>
        public TorveNor.Design.Flow.CoreSteps.ChromeSetting? ChromeOption
        {
            get;
            set;
        }
        /// <summary>
        /// True appends "&amp;clearsession=true" to the URL; false adds nothing.
        /// </summary>
        public bool IsClearSession
        {
            get;
            set;
        }
        /// <summary>
        /// True replaces the Portal path segment with "H".
        /// </summary>
        public bool IsUserPortal
        {
            get;
            set;
        }
    }
    #endregion

    #region HomePage
    /// <summary>
    /// Inherits element lookups, waits and _driver from BasePage; the driver-only constructor adds
    /// no navigation of its own, so it wraps whatever page the browser already shows.
    /// </summary>
    public class HomePage : BasePage
    {
        /// <summary>
        /// Component id of the report viewer on a folder's List page.
        /// </summary>
        public const string REPORT_VIEWER_COMPONENT_ID = "1f827b4a-a555-49e2-a601-98a1d346051e";

        /// <summary>
        /// Cached viewer behind ListPageGridView, rebuilt when null or when its element is stale.
        /// </summary>
        private Report.ReportViewerPart listPageReportViewer;
        /// <summary>
        /// The same kind of cache for FolderPageGridView, on the folder view page.
        /// </summary>
        private Report.ReportViewerPart folderViewPageReportViewer;

        #region BaseElementsPropeties
        /// <summary>
        /// Looked up afresh on every access, so IsLoaded queries it up to three times per poll.
        /// </summary>
        protected virtual IWebElement MainContent { get { return FindElementByCss("main"); } }
        /// <summary>
        /// Path segment placed after the base URL; the constructors read it, so an override already
        /// applies during them and must not rely on fields of a derived class.
        /// </summary>
        protected virtual string Portal { get => "StudioH"; }
        /// <summary>
        /// Both start null and are filled in by the TopBar and LeftPanel accessors.
        /// </summary>
        private Portal.TopBar.TopBar topBar = null;
        private PortalLeftPanel portalLeftPanel = null;
        #endregion

        #region Constructors

        /// <summary>
        /// Represents the home page (i.e. the application) when opening it with no parameter, should open blank screen if nothing done in admin menu.
        /// </summary>
        public HomePage(RemoteWebDriver driver) : base(driver)
        {

        }

        /// <summary>
        /// Represents the home page (i.e. the application) that opens a new page inside 
        /// the application
        /// </summary>
        public HomePage(RemoteWebDriver driver, string folderId, string pageName) : this(driver, folderId, pageName, "admin@portal.example", "admin")
        {
        }

        /// <summary>
        /// Opens the folder's page as the admin account.
        /// </summary>
        public HomePage(RemoteWebDriver driver, string folderId) : this(driver, folderId, pageName: null)
        {
        }

        /// <summary>
        /// Represents the home page (i.e. the application) that opens a new page inside 
        /// the application
        /// </summary>
        public HomePage(RemoteWebDriver driver, string folderId, string pageName, string userId, string password) :
            this(driver, new HomePageOptions
            {
                FolderId = folderId,
                PageName = pageName,
                UserId = userId,
                Password = password

            })
        {

        }
        /// <summary>
        /// Every other folder constructor ends here; the URL parameters come in a fixed order, with
        /// the optional Chrome and clearsession parts last.
        /// </summary>
        public HomePage(RemoteWebDriver driver, HomePageOptions options) : base(driver)
        {
            //we need to encode the name because most often our page names will have spaces in them,
            //and although I'd think the stuff would be properly URL encoded, it doesn't seem to
            string pageName = HttpUtility.HtmlEncode(options.PageName);

            // The window is maximized before navigating, so the page first loads at full size.
            driver.Manage().Window.Maximize();
            // The option's default string form follows "&Chrome="; a null option adds nothing.
            string chromeOption = options.ChromeOption != null ? $"&Chrome={options.ChromeOption}" : "";
            string isClearSession = options.IsClearSession ? $"&clearsession=true" : string.Empty;
            // IsUserPortal takes precedence over the virtual Portal segment.
            string prefix = options.IsUserPortal ? "H" : Portal;
            // Example: FolderId "F1", PageName "Home", UserId "u", Password "p", no Chrome option,
            // IsClearSession true and IsUserPortal false give base +
            // "/StudioH/?FolderId=F1&pageName=Home&userid=u&password=p&ForceFormat=true&Location=Maximized&clearsession=true".
            string url = Helpers.GetBaseUrl() + "/" + prefix + "/?FolderId=" + options.FolderId + "&pageName=" + pageName + "&userid=" + options.UserId + "&password=" + options.Password + "&ForceFormat=true&Location=Maximized" + chromeOption + isClearSession;
            driver.Navigate().GoToUrl(url);
        }

        /// <summary>
        /// Polls with WaitUntil for up to timeout seconds. The local keeps the result of the last
        /// poll, so the method reports whether main was present, not stale and displayed when the
        /// waiting stopped.
        /// </summary>
        public virtual bool IsLoaded(int timeout = 5)
        {
            bool isLoaded = false;
            WaitUntil(() =>
            {
                return isLoaded = (MainContent != null && !MainContent.IsStale() && MainContent.Displayed);
            }, TimeSpan.FromSeconds(timeout));
            return isLoaded;
        }

        /// <summary>
        /// entityType is used verbatim as the query key. Example: "FlowId", "42" and isGuest true
        /// give base +
        /// "/StudioH/?FlowId=42&amp;Guest=True&amp;ForceFormat=true&amp;Location=Maximized", since
        /// a bool interpolates as "True". With isGuest false, the fixed admin credentials are sent
        /// instead.
        /// </summary>
        public HomePage(RemoteWebDriver driver, string entityType, string entityId, bool isGuest)
            : base(driver)
        {
            driver.Manage().Window.Maximize();
            string url = Helpers.GetBaseUrl() + "/" + Portal + "/?" + entityType + "=" + entityId;

            if (isGuest)
                url += $"&Guest={isGuest}&ForceFormat=true&Location=Maximized";
            else
                url += $"&userid=admin@portal.example&password=admin&ForceFormat=true&Location=Maximized";

            driver.Navigate().GoToUrl(url);
        }

        /// <summary>
        /// Unlike the other constructors, no "/" separates the Portal segment from "?", and the
        /// session id takes the place of credentials.
        /// </summary>
        public HomePage(RemoteWebDriver driver, string entityType, string entityId, string sessionId)
            : base(driver)
        {
            driver.Manage().Window.Maximize();
            string url = Helpers.GetBaseUrl() + "/" + Portal + "?" + entityType + "=" + entityId + "&sessionId=" + sessionId + "&ForceFormat=true";
            url += $"&Location=Maximized";
            driver.Navigate().GoToUrl(url);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Each poll clicks the "close all" link if one is found. The wait ends once a fresh lookup
        /// shows that link is no longer displayed.
        /// </summary>
        public void CheckAndCloseNotification(int secondsToWait = 10)
        {
            WaitUntil(() =>
            {
                IWebElement tag = _driver.FindElementSafe(By.CssSelector("a.closeall"));
                tag.SafeClick();
                bool exist = !_driver.FindElementSafe(By.CssSelector("a.closeall")).Displayed;
                return exist;
            }, TimeSpan.FromSeconds(secondsToWait));
        }

        /// <summary>
        /// Built once and then reused; unlike LeftPanel, it is not rebuilt when stale.
        /// </summary>
        public TopBar TopBar => topBar == null ? topBar = new TopBar(this) : topBar;

        /// <summary>
        /// A new PortalLeftPanel replaces the cached one when none exists yet or the old one
        /// reports stale.
        /// </summary>
        public PortalLeftPanel LeftPanel => portalLeftPanel == null || portalLeftPanel.IsStale() ? portalLeftPanel = new PortalLeftPanel(this) : portalLeftPanel;

        /// <summary>
        /// Clicks the primary create action for the element type; any type other than Flow, Form,
        /// Rule or Report uses "Create DataTypes/Integration". It then picks "Create New", chooses
        /// the category and template, and names the entity in a dialog titled after the category.
        /// Example: Form with category "Basic" clicks "Create Form", then uses dialog "Create
        /// Form", then dialog "Create Basic".
        /// </summary>
        public void CreateElementRegistrationFromGallery(ElementType elementType, string categoryName, string templateName, string elementRegistrationName)
        {
            PortalActionsBar actionsBar = new PortalActionsBar(this);
            switch (elementType)
            {
                case ElementType.Flow:
                    actionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "Create Flow");
                    break;
                case ElementType.Form:
                    actionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "Create Form");
                    break;
                case ElementType.Rule:
                    actionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "Create Rule");
                    break;
                case ElementType.Report:
                    actionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "Create Report");
                    break;
                default:
                    actionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "Create DataTypes/Integration");
                    break;
            }
            CreateEntityDialog createEntityDialog = new EitherOrDialog(this, $"Create {elementType}")
            .Create<CreateEntityDialog>("Create New");
            createEntityDialog.SelectCategory(categoryName);
            createEntityDialog.SelectTemplate(templateName);
            CreateEntityNameDialog createEntityNameDialog = new CreateEntityNameDialog(this, "Create " + categoryName);
            createEntityNameDialog.Name = (elementRegistrationName);
            createEntityNameDialog.Create();
            // Waits for the portal spinner, so the caller continues only after the creation has
            // finished.
            WaitForPortalSpinner();
        }


        /// <summary>
        /// To Check Notification pop up is visible or not.
        /// By default, timeout is 10 seconds.
        /// </summary>
        public bool IsNotificationPopupVisible(int timeout = 10)
        {
            return new NotificationBox(this).IsNotificationVisible(timeout);
        }

        /// <summary>
        /// To Click on left panel switch icon.
        /// </summary>
        public void ClickOnLeftPanelSwitchIcon()
        {
            IWebElement leftPanelSwitchIcon = GetElementByCss(".dp-left-panel-switch__icon");
            leftPanelSwitchIcon.Click();
        }
        #endregion

        #region DesignPattern

        /// <summary>
        /// Creates an entity of elementType from the declared interface and checks the designer's
        /// input prompt and the pattern details dialog against the interface's inputs. It can
        /// optionally add and then remove a "test" input. It then checks that outputs follow the
        /// pattern (forms show one warning instead) and closes the designer without saving.
        /// deleteCreatedEntity controls the cleanup in the finally block.
        /// </summary>
        public void CreateAndAssertFromDesignPattern(DeclaredInterface declaredInterface, ElementType elementType, string entityName, bool deleteCreatedEntity = true, bool editInputs = false)
        {
            BaseDesignerPage designerPage = null;

            PortalActionsBar actionsBar = new PortalActionsBar(this);

            // Portal labels for multi-word types contain a space, e.g. TruthTable becomes "Truth
            // Table"; all other types use the enum name unchanged.
            string entityTypeName = elementType.ToString();
            switch (elementType)
            {
                case ElementType.SimpleFlow:
                    entityTypeName = "Simple Flow";//The entitytypename doesn't match up with the name in the actual portal...
                    break;
                case ElementType.TruthTable:
                    entityTypeName = "Truth Table";//The entitytypename doesn't match up with the name in the actual portal...
                    break;
                case ElementType.RuleTable:
                    entityTypeName = "Rule Table";//The entitytypename doesn't match up with the name in the actual portal...
                    break;
                case ElementType.MatrixRule:
                    entityTypeName = "Matrix Rule";//The entitytypename doesn't match up with the name in the actual portal...
                    break;
            }
            // Example: a pattern named "Approval" with RuleTable clicks the action "Create
            // Approval", then "Rule Table".
            actionsBar.ActionBar.ClickOnAction(ActionCategory.Primary, "Create " + declaredInterface.EntityName, entityTypeName);

            CreateFromDesignPatternDialog createDialog = new CreateFromDesignPatternDialog(this, "Create " + entityTypeName);
            createDialog.Name = entityName;

            try
            {
                // Creation and every later step sit inside try, so the entity is still deleted
                // when an assertion fails.
                createDialog.Create();
                WaitUntilSpinnerGone();
                // Default short name, kept for Rule, TruthTable and RuleTable. It forms the
                // "<short> Input Data" dialog title and the save button text.
                string entityShortName = "Rule";
                // Only the listed element types get a designer page; any other type leaves
                // designerPage null, and the calls that follow then throw.
                switch (elementType)
                {
                    case ElementType.Flow:
                    case ElementType.SimpleFlow:
                        designerPage = new FlowDesignerPage(_driver, entityName);
                        entityShortName = "Flow";
                        break;
                    case ElementType.Rule:

                        designerPage = new RuleDesignerPage(_driver, entityName, 0);
                        break;
                    case ElementType.TruthTable:

                        designerPage = new TruthtableDesignerPage(_driver, entityName);
                        break;
                    case ElementType.RuleTable:

                        designerPage = new RuleTableDesignerPage(_driver, entityName, 0);
                        break;
                    case ElementType.MatrixRule:
                        // MatrixRulePage and FormDesigner are built without the entity name.
                        designerPage = new MatrixRulePage(_driver);
                        entityShortName = "Matrix";
                        break;
                    case ElementType.Form:
                        designerPage = new FormDesigner(_driver);
                        entityShortName = "Form";
                        break;

                }

                designerPage.CheckPromptShowsInputsFromDesignPattern(declaredInterface.EntityName, declaredInterface.InputData.Select(s => s.Name).ToArray());
                designerPage.ClickOnInputDataPromptButton();
                WaitUntilSpinnerGone();
                DesignPatternDetailsDialog designPatternDetailsDialog = new(this, entityShortName + " Input Data", ".dpc-pattern-details");
                designPatternDetailsDialog.EnsureDesignPatternName(declaredInterface.EntityName);
                DataDesignerPage dataDesignerPage = null;
                // A null InputData counts as having no inputs, because the null-conditional
                // comparison yields false.
                if (declaredInterface.InputData?.Length > 0)
                {
                    designPatternDetailsDialog.AssertInputs(declaredInterface.InputData.Select(s => s.Name).ToArray());
                    dataDesignerPage = designPatternDetailsDialog.Edit();
                    dataDesignerPage.SwitchToView(DataDesignerViews.ListView);
                    dataDesignerPage.ListView.AssertHasRows(declaredInterface.InputData.Select(s => s.Name).ToArray());
                }
                else
                {
                    designPatternDetailsDialog.AssertHasNoInputData();
                    dataDesignerPage = designPatternDetailsDialog.Edit();
                    dataDesignerPage.TopBar.AssertDataCountOnTab(DataDesignerTabs.Input, 0);
                }

                // SaveAndClose ends the data designer, so a new details dialog object is built
                // each time to read the updated list. The "test" row is removed again, so the
                // entity ends with the pattern's original inputs.
                if (editInputs)
                {
                    dataDesignerPage.SwitchToView(DataDesignerViews.ListView);
                    dataDesignerPage.ListView.AddRow("test", null);
                    dataDesignerPage.SaveAndClose();

                    List<string> inputs = new List<string>();
                    inputs.AddRange(declaredInterface.InputData.Select(s => s.Name));
                    // Expected list after the edit is the pattern's inputs followed by "test",
                    // e.g. ["A","B"] becomes ["A","B","test"].
                    inputs.Add("test");

                    designPatternDetailsDialog = new DesignPatternDetailsDialog(this, entityShortName + " Input Data", ".dpc-pattern-details");
                    designPatternDetailsDialog.AssertInputs(inputs.ToArray());

                    designPatternDetailsDialog.Close();
                    designPatternDetailsDialog.IsDialogClosed();
                    designerPage.CheckPromptShowsInputsFromDesignPattern(declaredInterface.EntityName, inputs.ToArray());
                    designerPage.ClickOnInputDataPromptButton();
                    WaitUntilSpinnerGone();


                    designPatternDetailsDialog = new DesignPatternDetailsDialog(this, entityShortName + " Input Data", ".dpc-pattern-details");
                    dataDesignerPage = designPatternDetailsDialog.Edit();
                    dataDesignerPage.SwitchToView(DataDesignerViews.ListView);
                    dataDesignerPage.ListView.RemoveRow("test", true);
                    dataDesignerPage.SaveAndClose();

                    designPatternDetailsDialog = new DesignPatternDetailsDialog(this, entityShortName + " Input Data", ".dpc-pattern-details");
                    designPatternDetailsDialog.AssertInputs(declaredInterface.InputData.Select(s => s.Name).ToArray());
                    designPatternDetailsDialog.Close();
                    designPatternDetailsDialog.IsDialogClosed();

                    designerPage.CheckPromptShowsInputsFromDesignPattern(declaredInterface.EntityName, declaredInterface.InputData.Select(s => s.Name).ToArray());
                }
                else
                {
                    // Without edits, the data designer is closed unsaved before the details dialog
                    // is closed.
                    dataDesignerPage.CloseDesigner();


                    designPatternDetailsDialog.Close();
                    designPatternDetailsDialog.IsDialogClosed();
                }

                //If the element type is a form it doesn't support changing of the output data.
                if (!(designerPage is FormDesigner))
                {
                    // Non-matrix designers must refuse output edits; a matrix rule is checked only
                    // when the pattern declares outputs.
                    if (!(designerPage is MatrixRulePage))
                        FrameworkUnitTestAssertion.Assert(!designerPage.CanEditOutputData(), entityTypeName + ": User can edit output data even if design pattern is applied");
                    else
                    {
                        if (declaredInterface.OutputData?.Length > 0)
                            FrameworkUnitTestAssertion.Assert(!designerPage.CanEditOutputData(), entityTypeName + ": User can edit output data even if design pattern is applied");
                    }

                    if (declaredInterface.OutputData?.Length > 0)
                    {
                        // Matrix rule outputs are matched by type name, the other designers'
                        // outputs by output name.
                        if (designerPage is MatrixRulePage)
                            designerPage.EnsureHasOutputs(declaredInterface.OutputData.Select(s => s.Type.Name).ToArray());
                        else
                            designerPage.EnsureHasOutputs(declaredInterface.OutputData.Select(s => s.Name).ToArray());
                    }
                }
                else
                {
                    // Forms must instead show exactly one warning, carrying the message checked
                    // below.
                    designerPage.CheckValidationIssues(1, BreakLevel.Warning);

                    designerPage.Validation.ClickOnWarningValidationIcon();
                    designerPage.Validation.AssertValidationOnEntity("Surface", "Forms are not constrained to the Outputs of the Design Pattern. All Data captured will be available in the Flow.");
                }

                designerPage.Header.Close();
                // The button text is "Save Matrix Rule" for matrix rules and otherwise "Save "
                // plus the short name, e.g. "Save Flow".
                string saveDialogButtonTextString = null;
                if (entityShortName == "Matrix")
                    saveDialogButtonTextString = "Save " + entityShortName + " Rule";
                else
                    saveDialogButtonTextString = "Save " + entityShortName;
                // DontSave leaves the designer without saving its changes.
                new SaveDialog(this, saveDialogButtonTextString).DontSave();

                WaitUntilSpinnerGone();
            }
            finally
            {
                //Delete the entity so we don't end up with a million copies of it in our framework.
                if (deleteCreatedEntity && !string.IsNullOrEmpty(designerPage?.EntityId))
                {
                    // Runs only when cleanup is requested and a designer page was reached with a
                    // non-empty EntityId. The deletion goes through the configuration storage
                    // service under the current user context, not through the UI.
                    ConfigurationStorageService.Instance.Delete(UserContextHolder.GetCurrent(), designerPage.EntityId);
                }
            }
        }

        /// <summary>
        ///Simple wrapper that can be used to access the page's default report ViewPage 
        ///instance through accessor that handles navigation to the view and making
        /// sure we're on the correct view
        /// </summary>
        public GridView ListPageGridView
        {
            get
            {
                // Rebuilt when the cached part's element is stale, e.g. after the page reloads,
                // and switched to grid mode each time it is rebuilt.
                if (listPageReportViewer == null || listPageReportViewer.ReportViewerPartElement.IsStale())
                {
                    //The report registration ID is safe to drive off of. It should never change through the lifecycle of the unit tests
                    listPageReportViewer = GetComponentByID<ReportViewerPart>(REPORT_VIEWER_COMPONENT_ID).SetMode(ReportViewMode.Grid);
                }
                return listPageReportViewer.ReportViewer.GridView;
            }
        }

        /// <summary>
        /// Simple wrapper that can be used to access the page's folder view page's default 
        /// report ViewPage instance through accessor that handles navigation to the view 
        /// and making sure we're on the correct view
        /// </summary>
        public GridView FolderPageGridView
        {
            get
            {
                // Follows the same rule as ListPageGridView, using the folder view page's
                // component id.
                if (folderViewPageReportViewer == null || folderViewPageReportViewer.ReportViewerPartElement.IsStale())
                {
                    //The report registration ID is safe to drive off of. It should never change through the lifecycle of the unit tests
                    folderViewPageReportViewer = GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a").SetMode(ReportViewMode.Grid);
                }
                return folderViewPageReportViewer.ReportViewer.GridView;
            }
        }

        #endregion DesignPattern
    }

    #endregion HomePage
}
