/*
 * Page models for a designer's left side panel and the sections it hosts. LeftSidePanel locates
 * the panel container by id, falling back to a class name, finds section tabs by their text, opens
 * a tab either by clicking it or through an overflow context menu, and lazily creates one helper
 * per section, each rooted at the container found at its first access. Info reads and edits the
 * entity's name, description, owner, tags and property grid, and builds Details, Comments or Files
 * models for its tabs. Comments and Files find their links through WaitableDriver CSS selectors
 * that use :eq and :contains. Data and StepsByStep are ToolBox variants with adjusted tree
 * handling.
 */
using JaltaTec.UnitTests.Web.Designers;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Folders;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using System;
using System.Linq;
using DocumentFormat.OpenXml;
using OpenQA.Selenium.Support.Extensions;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls;
using TorveNor.Design.Form;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using Decisions.UnitTests.Web.PageModels.Action;

#nullable enable
namespace JaltaTec.UnitTests.Web.PageModels.Designer.Helper
{
    public class LeftSidePanel : BaseSubPage
    {
        /// <summary>
        /// Designer root element; the panel container is searched under it.
        /// </summary>
        private readonly IWebElement designer;

        /// <summary>
        /// Passed to the section helpers that take a designer page rather than a driver.
        /// </summary>
        private readonly BaseDesignerPage baseDesignerPage;

        /// <summary>
        /// Evaluated on every access, trying the id first and then the class name.
        /// </summary>
        protected IWebElement? LeftPanelContainer =>
            designer.FindElementSafe(By.Id("dp-left-panels-host"))
            ?? designer.FindElementSafe(By.ClassName("dpc-designer-panel--left"));

        /// <summary>
        /// Each section field stays null until its property is first read, then that instance is
        /// reused.
        /// </summary>
        private Info? info = null;

        private Data? data = null;

        private StepExplorer? stepExplorer = null;

        private StepsByStep? stepsByStep = null;

        private DataExplorer? dataExplorer = null;

        private DataSamples? dataSamples = null;

        private ToolBox? toolBox = null;

        private Explorer? explorer = null;

        private TabEditor? tabEditor = null;

        public LeftSidePanel(BaseDesignerPage designerPage, IWebElement parentElement) : base(designerPage)
        {
            baseDesignerPage = designerPage;
            designer = parentElement;
        }

        /// <summary>
        /// Uses the enum name from EnumUtility and returns the first li in the panel whose text
        /// contains it, so the match is by substring and document order decides ties.
        /// </summary>
        private IWebElement? GetTab(LeftSideToggler toogle)
        {
            string tabName = EnumUtility.GetName(typeof(LeftSideToggler), toogle);
            var tab = LeftPanelContainer.FindElementsSafe(By.TagName("li")).FirstOrDefault(i => i.Text.Contains(tabName));
            return tab;
        }

        /// <summary>
        /// Polls for up to timeout seconds, 10 by default, until the tab exists and is clickable;
        /// it returns the outcome of the last poll, which is false if the tab never became
        /// clickable.
        /// </summary>
        public bool HasTab(LeftSideToggler toogle, int timeout = 10)
        {
            bool result = false;

            this.WaitUntil(() =>
            {
                var tab = GetTab(toogle);
                return result = tab != null && tab.IsClickable();
            }, TimeSpan.FromSeconds(timeout));

            return result;
        }

        public void Toggle(LeftSideToggler toggle)
        {
            // Based on toggle need to find left side panel element
            string name = EnumUtility.GetName(typeof(LeftSideToggler), toggle);
            // When no tab with this name is shown, it opens the overflow element with class
            // side-panel-big-dots and picks the same name from the context menu, asserting that
            // the overflow element exists.
            var elementToToggle = GetTab(toggle);
            if (elementToToggle == null)
            {
                var bugIconForToggel = LeftPanelContainer.FindElementSafe(By.ClassName("side-panel-big-dots"));
                FrameworkUnitTestAssertion.AssertNotNull(bugIconForToggel, $"{name} is not displayed on left side panel");
                bugIconForToggel!.Click();
                new ContextMenu(_driver).ClickOnAction(name);
            }
            else
                elementToToggle.Click();
        }

        /// <summary>
        /// Built from the driver and the container rather than the designer page, unlike most
        /// sections below.
        /// </summary>
        public Info InfoSection
        {
            get
            {
                if (info == null) info = new Info(_driver, LeftPanelContainer);
                return info;
            }
        }

        public Data Data
        {
            get
            {
                if (data == null) data = new Data(baseDesignerPage, LeftPanelContainer);
                return data;
            }
        }

        public StepExplorer StepExplorer
        {
            get
            {
                if (stepExplorer == null) stepExplorer = new StepExplorer(baseDesignerPage, LeftPanelContainer);
                return stepExplorer;
            }
        }

        public StepsByStep StepsByStep
        {
            get
            {
                if (stepsByStep == null) stepsByStep = new StepsByStep(baseDesignerPage, LeftPanelContainer);
                return stepsByStep;
            }
        }

        public DataExplorer DataExplorer
        {
            get
            {
                if (dataExplorer == null) dataExplorer = new DataExplorer(baseDesignerPage, LeftPanelContainer);
                return dataExplorer;
            }
        }

        public DataSamples DataSamples
        {
            get
            {
                if (dataSamples == null) dataSamples = new DataSamples(baseDesignerPage, LeftPanelContainer);
                return dataSamples;
            }
        }

        public ToolBox ToolBox
        {
            get
            {
                if (toolBox == null) toolBox = new ToolBox(baseDesignerPage, LeftPanelContainer);
                return toolBox;
            }
        }

        public Explorer Explorer
        {
            get
            {
                if (explorer == null) explorer = new Explorer(baseDesignerPage, LeftPanelContainer);
                return explorer;
            }
        }

        public TabEditor TabEditor
        {
            get
            {
                if (tabEditor == null)
                {
                    // Like InfoSection, it is built from the driver rather than the designer page.
                    tabEditor = new TabEditor(_driver, LeftPanelContainer);
                }

                return tabEditor;
            }
        }
    }

    /// <summary>
    /// Info section model; its root is found once at construction under either of two class names.
    /// </summary>
    public class Info : BaseSubPage
    {
        private CompactTagControl? compactTag;

        private IWebElement? infoElement = null;

        private RichTextControl? richTextControl = null;

        private TabControl? tabControl = null;

        private BasePropertyGrid? properties = null;

        public Info(RemoteWebDriver driver, IWebElement container) : base(driver)
        {
            infoElement = container.FindElementSafe(By.ClassName("dp-designer-infopanel"))
                          ?? container.FindElementSafe(By.ClassName("dpc-input-designer-info"));
        }

        private IWebElement? NameElement =>
            infoElement.FindElementSafe(By.CssSelector(".dp-info-name .dp-info-field"));

        /// <summary>
        /// Reads the name field's value attribute, returning an empty string when the field is not
        /// found; the setter clears the field and then types the new value.
        /// </summary>
        public string? Name
        {
            get
            {
                return NameElement != null
                    ? NameElement!.GetAttribute("value")
                    : "";
            }
            set
            {
                NameElement!.Clear();
                NameElement!.SendKeys(value!);
            }
        }

        /// <summary>
        /// Created on first access around the description element inside the info section.
        /// </summary>
        protected RichTextControl? RichTextControl
        {
            get
            {
                if (richTextControl == null)
                    richTextControl = new RichTextControl(_driver,
                        infoElement.FindElementSafe(By.ClassName("dp-info-description")));
                return richTextControl;
            }
        }

        public string Description
        {
            get
            {
                return RichTextControl!.GetValue();
            }
            set
            {
                RichTextControl!.SetValue(value);
            }
        }

        private IWebElement? OwnerElement =>
            infoElement.FindElementSafe(By.CssSelector(".dp-info-owner .dp-epick-editor_input"));

        /// <summary>
        /// Read only; returns an empty string when the owner input is not found.
        /// </summary>
        public string? Owner
        {
            get
            {
                return OwnerElement != null
                    ? OwnerElement!.GetAttribute("value")
                    : "";
            }
        }

        /// <summary>
        /// Created on first access around the whole info element.
        /// </summary>
        public CompactTagControl CompactTagControl
        {
            get
            {
                if(compactTag == null)
                    compactTag = new CompactTagControl(_driver, this.infoElement!);

                return compactTag!;
            }
        }

        public TabControl TabControl
        {
            get
            {
                if (tabControl == null) tabControl = new TabControl(this._driver, infoElement);
                return tabControl;
            }
        }

        /// <summary>
        /// Picks the model by substring of tabName: "Details" gives Details, "Comments" gives
        /// Comments, and any other name gives Files. The result is cast to T, so T must match that
        /// choice, for example GetTabData&lt;Comments&gt;("Comments"); a mismatch throws
        /// InvalidCastException.
        /// </summary>
        public T GetTabData<T>(string tabName) where T : BaseSubPage
        {
            return TabControl.GetControlInTab(tabName, (tabArea) =>
            {
                BaseSubPage? baseControl = null;
                if (tabName.Contains("Details"))
                {
                    baseControl = new Details(_driver, tabArea!);
                }
                else if (tabName.Contains("Comments"))
                {
                    baseControl = new Comments(_driver, tabArea!);
                }
                else 
                {
                    baseControl = new Files(_driver, tabArea!);
                }
                return (T)(object)baseControl;
            });
        }

        /// <summary>
        /// Waits for the property grid element each time it is read.
        /// </summary>
        private IWebElement? PropertyGridContainer =>
            infoElement.FindElementSafeWithWait(By.ClassName("dpc-property-grid"));

        /// <summary>
        /// Returns the cached grid while it is still attached, otherwise builds a new one.
        /// </summary>
        public BasePropertyGrid? Properties {
            get
            {
                // Reassign the Properties if the element is stalled.
                if ((properties == null || properties.IsStale()))
                    properties = new BasePropertyGrid(this, PropertyGridContainer);
                return properties;
            }
        }
    }

    /// <summary>
    /// Wraps one tab area; Value returns its visible text, or an empty string when there is no
    /// area.
    /// </summary>
    public class Details : BaseSubPage
    {
        private IWebElement? detailsContainer = null;

        public Details(RemoteWebDriver driver, IWebElement parent) : base(driver)
        {
            detailsContainer = parent;
        }

        public string Value
        {
            get
            {
                var value = detailsContainer != null
                    ? detailsContainer.Text
                    : "";

                return value;
            }
        }
    }

    public class Comments : BaseSubPage
    {
        private IWebElement? commentsContainer = null;

        public Comments(RemoteWebDriver driver, IWebElement parent) : base(driver)
        {
            commentsContainer = parent;
        }

        public string Value
        {
            get
            {
                var value = commentsContainer != null
                    ? commentsContainer.Text
                    : "";

                return value;
            }
        }

        /// <summary>
        /// Uses the first list footer link (:eq(0)), and throws if it is missing; it scrolls to the
        /// link, focuses it and waits for the spinner before clicking, then returns a handler for
        /// the "Add Comment" dialog.
        /// </summary>
        public TitleAndDescriptionHandler AddComment()
        {
            var comment = WaitableDriver.GetElementByCssSelector(commentsContainer, ".dp-info-list-footer:eq(0) .dp-link");
            if (comment == null) throw new Exception("Add comment does not found on comment tab.");
            comment.ScrollTo();
            comment.Focus();
            WaitUntilSpinnerGone();
            comment.Click();
            return new TitleAndDescriptionHandler(this, "Add Comment");
        }

        public TitleAndDescriptionHandler EditComment(string comment)
        {
            // The comment text goes inside :contains(...), so the first list item whose text
            // includes it supplies the edit icon.
            var editValueIcon = WaitableDriver.GetElementByCssSelector(commentsContainer, ".dp-info-listitem:contains(" + comment + ") .dp-edit-icon");
            if (editValueIcon == null) throw new Exception("Edit comment does not found on comment tab.");
            editValueIcon.Click();
            return new TitleAndDescriptionHandler(this, "Edit Comment");
        }

        /// <summary>
        /// Finds the delete icon of the list item containing the text, clicks it and returns a
        /// handler for the "Confirm Delete" dialog.
        /// </summary>
        public ConfirmActionHandler DeleteComment(string comment)
        { 
            var deleteIcon = WaitableDriver.GetElementByCssSelector(commentsContainer, ".dp-info-listitem:contains(" + comment + ") .dp-delete-icon");
            if (deleteIcon == null) throw new Exception("Delete icon does not found on comment tab.");
            deleteIcon.Click();
            return new ConfirmActionHandler(this, "Confirm Delete");
        }
    }

    public class Files : BaseSubPage
    {
        private IWebElement? filesContainer = null;

        public Files(RemoteWebDriver driver, IWebElement parent) : base(driver)
        {
            filesContainer = parent;
        }

        public string Value
        {
            get
            {
                var value = filesContainer != null
                    ? filesContainer.Text
                    : "";

                return value;
            }
        }

        public TitleAndDescriptionHandler AddFile()
        {
            // Uses the second list footer (:eq counts from zero) for the add-file link.
            var addFile = WaitableDriver.GetElementByCssSelector(filesContainer, ".dp-info-list-footer:eq(1) .dp-link");
            if (addFile == null) throw new Exception("Add file does not found on file tab.");
            addFile.Click();
            return new TitleAndDescriptionHandler(this, "Add Comment");
        }

        public ConfirmActionHandler DeleteFile()
        {
            // Targets the delete icon of the second list item (:eq(1)) rather than a named file.
            var deleteIcon = WaitableDriver.GetElementByCssSelector(filesContainer, ".dp-info-listitem:eq(1) .dp-delete-icon");
            if (deleteIcon == null) throw new Exception("Delete comment does not found on file tab.");
            deleteIcon.Click();
            return new ConfirmActionHandler(this, "Confirm Delete");
        }
    }

    /// <summary>
    /// ToolBox variant for the Data section that changes the tree's anchorNodeClassName to fdTitle
    /// for its nodes.
    /// </summary>
    public class Data : ToolBox
    {
        private readonly IWebElement? Container = null;

        public Data(BaseDesignerPage designerPage, IWebElement container) : base(designerPage, container)
        {
            Container = container;
            NodeTree.anchorNodeClassName = "fdTitle";
        }

        /// <summary>
        /// Waits until the edit-input-data element appears inside the container, then clicks it,
        /// both inside DoSafeFromStaling.
        /// </summary>
        public void EditFormInputData()
        {
            IWebElement? editInputData = null;

            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    editInputData = Container.FindElementSafe(By.ClassName("edit-input-data"));
                    return editInputData != null;
                });

                editInputData!.Click();
            });
        }
    }

    public class StepsByStep : ToolBox
    {
        /// <summary>
        /// Narrows the container to the visible .tb-container inside the panel, found through a
        /// waitable driver with a 60-second setting.
        /// </summary>
        public StepsByStep(BaseDesignerPage designerPage, IWebElement container) : base(designerPage,
            WebTestsHelper.GetWaitableDriver(designerPage.GetDriver(), 60).GetElementByCssSelector(container, ".tb-container:visible"))
        {
        }

        /// <summary>
        /// Built on first access as a TreeView over the narrowed container, with both extra
        /// constructor flags set to true.
        /// </summary>
        public override Controls.TreeView NodeTree
        {
            get
            {
                if(nodeTree == null) nodeTree = new Controls.TreeView(_driver, container, true, true);
                return nodeTree;
            }
        }
    }
}
