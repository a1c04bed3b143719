/*
 * A Selenium page model for the portal's left panel. FolderTree covers the FOLDERS accordion
 * section, and PinnedFolder covers the pinned-folders list. FolderTree inherits node lookup,
 * selection, context menus, expand/collapse and waiting from TreeView. It adds folder-management
 * flows: each opens a context-menu action or header icon, fills the resulting dialog and submits
 * it, and most then wait for the spinner. Many flows act on the currently selected node, so the
 * caller must select a folder first. Pinning goes through both classes: FolderTree clicks the
 * star, then checks the result and opens the favorite-type layer through
 * homepage.LeftPanel.PinnedFolder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.Extensions;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls;
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls.StringAction;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using Decisions.UnitTests.Web.Designers.InputDataDesigner;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using Decisions.UnitTests.Web.PageModels.Portal.LeftPanel;
using OpenQA.Selenium.Interactions;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using FavoriteType = Decisions.UnitTests.Web.PageModels.Portal.LeftPanel.FavoriteType;

namespace JaltaTec.UnitTests.Web.PageModels.Portal.LeftPanel
{   
    /// <summary>
    /// Tree lookups such as GetNode, SelectedNodeElement, ContextClick, Expand and Collapse come
    /// from TreeView. IAccordion is met by treating the section header link as the accordion
    /// button.
    /// </summary>
    public class FolderTree : TreeView, IAccordion
    {        
        /// <summary>
        /// Found once in the constructor and kept for the object's lifetime. IsDisplayed and
        /// PortalSwitchLink both read from this cached element.
        /// </summary>
        private readonly IWebElement folderTreeContainer;
        /// <summary>
        /// The header ".nav-link" inside the folders container. Click, AssertButtonText, IsExpanded
        /// and AddRootFolderIcon all work from it, so the add-folder icon is looked up under this
        /// link.
        /// </summary>
        private readonly IWebElement folderTreeActionableElement;

        /// <summary>
        /// Both cached elements are looked up here, so the object has to be built while the left
        /// panel is rendered.
        /// </summary>
        public FolderTree(RemoteWebDriver driver, IWebElement leftPanelContainer) : base(driver, leftPanelContainer, true, true)
        {
            folderTreeContainer = leftPanelContainer.FindElementSafe(By.ClassName("left-panel-folders"));
            folderTreeActionableElement = WaitableDriver.GetElementByCssSelector(folderTreeContainer, ".nav-link", false);
        }
        
        public bool IsDisplayed
        {
            get { return folderTreeContainer.Displayed; }
        }

        #region IAccordion Members

        public void Click()
        {
            folderTreeActionableElement.Click();
        }
        public void AssertButtonText(string expectedText)
        {
            // Read once before the wait so that, if the 5-second wait times out, the failure
            // message still reports the last text seen. The lambda overwrites it on every poll.
            string text = folderTreeActionableElement.Text;
            WaitUntil(() => { text = folderTreeActionableElement.Text; return text == expectedText; }, TimeSpan.FromSeconds(5));
            FrameworkUnitTestAssertion.Assert(text == expectedText,
                "Fail: Left panel 'FOLDERS' button expected to have translated text, Expected: '" + expectedText + "', Actual: " + text);
        }

        public bool IsExpanded()
        {
            // The expanded state is read from the enclosing ".nav-item" having the "open" class,
            // not from the link itself.
            return folderTreeActionableElement.FindParent(".nav-item").HasClass("open");
        }
        #endregion

        public void ClickOnFavoriteIcon(string folder)
        {
            // The node lookup, the climb to the row and the click all run inside one
            // DoSafeFromStaling call.
            DoSafeFromStaling(() =>
            {
                // The star is not under the node element itself. It is reached by climbing to the
                // node's row container and searching there.
                var favoriteIcon = GetNode(folder, 10).FindParent(".dp-folder-tree__node-content")
                .FindElement(By.ClassName("dp-favorite-icon__star"));
                // The pointer is moved over the star before clicking it.
                favoriteIcon.Hover().Click();
            });
        }

        public void AddFavoriteFolder(string folderName, HomePage homepage)
        {
            // Precondition: the folder must already be the selected node. If the title check does
            // not match within 10 seconds, the test fails here before anything is clicked.
            if (!IsFolderSelected(folderName, 10))
                FrameworkUnitTestAssertion.AssertAlways("Fail: The folder which want to be pinned is not selected.");

            ClickOnFavoriteIcon(folderName);
            
            // The pinned list is checked only after the spinner is gone, so the pin request has
            // time to finish.
            homepage.WaitUntilSpinnerGone();
            FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.PinnedFolder.HasPinnedFolderPresent(folderName), "Fail: Folder does not gets pinned after click on its favorite icon.");
            // Every folder pinned through this method also has its favorite type set to Advanced.
            EditFavoriteFolder(folderName, homepage);
        }

        public void EditFavoriteFolder(string folderName, HomePage homepage)
        {
            // Opens the favorite-type layer from the pinned list entry, not from the tree. This
            // works because Edit hovers the entry and clicks its favorited star.
            homepage.LeftPanel.PinnedFolder.Edit(folderName);
            homepage.WaitUntilSpinnerGone();
            FavoriteIconLayer favoriteLayer = new FavoriteIconLayer(homepage);
            FrameworkUnitTestAssertion.Assert(favoriteLayer.IsFilterLayerDisplayed(10), "Fail: Favorite type layer is not displayed after clicking on the pinned folder's favorite icon.");
            // The type is fixed to Advanced and no other type can be chosen here.
            favoriteLayer.SelectType(FavoriteType.Advanced);
        }

        public void ClickOnSelectedNodeArrow()
        {
            // With no selected folder, the test fails here with this message.
            if (SelectedNodeElement == null) FrameworkUnitTestAssertion.AssertAlways("Fail: No folder is selected in the folder tree.");
            IWebElement arrow = SelectedNodeElement.FindParent(".dp-folder-tree__node-content").FindElementSafe(By.ClassName("dp-folder-tree__actions"));
            // A row without an actions arrow is not a failure: the method just returns without
            // clicking.
            if (arrow == null) return;
            
            arrow.Click(); 
        }

        public void AsserChildFoldersOrder(string parentNode, string[] childNodes)
        {
            // Despite its name, this holds whether the expected and actual sequences matched. It
            // stays false if no poll within 10 seconds matched.
            var hasChildren = false;
            // Children are fetched here and on each retry, and compared as an ordered sequence, so
            // the same names in another order fail.
            var actualChilds = GetChildrenNodes(parentNode);

            // Polls for up to 10 seconds and stops at the first exact match.
            WaitUntil(() =>
            {
                // The children list is re-read on each retry, so a tree that changes during the
                // wait is seen.
                actualChilds = GetChildrenNodes(parentNode);
                hasChildren = childNodes.SequenceEqual(actualChilds);
                return hasChildren;
            }, TimeSpan.FromSeconds(10));

            if (!hasChildren)
            {
                // Fails by throwing FrameworkAssertion directly. For expected {"A","B"} and a tree
                // showing B then A, the message reads "Actual: B|A Expected: A|B".
                throw new FrameworkAssertion($"Child folders or their order is not matching with expected, Actual: {string.Join("|", actualChilds)} Expected: {string.Join("|", childNodes)}");
            }
        }

        /// <summary>
        /// Looked up anew on each access rather than cached, so it reflects the header's current
        /// state.
        /// </summary>
        private IWebElement AddRootFolderIcon
        {
            get => folderTreeActionableElement.FindElementSafe(By.ClassName("add-folder"));
        }

        /// <summary>
        /// This property gets add root folder icon is present or not is tree panel.
        /// </summary>
        public bool HasRootFolderIcon
        {
            // The null check short-circuits, so Displayed is only read when the icon exists.
            get => AddRootFolderIcon != null && AddRootFolderIcon.Displayed;
        }

        /// <summary>
        /// This function will click on add root folder icon in left tree tabs.
        /// If root folder icon is not present ,This function do nothing.
        /// </summary>
        public void ClickOnAddRootFolderIcon()
        {
            // When the icon is absent, the null-conditional makes this a no-op. CreateFolder
            // relies on this call to open its dialog.
            AddRootFolderIcon?.Click();
        }

        /// <summary>
        /// A single link element serves both directions. Its text, "Go To Studio" or "Go To
        /// Portal", tells which way it currently points.
        /// </summary>
        private IWebElement PortalSwitchLink
        {
            get => folderTreeContainer.FindElementSafe(By.ClassName("switch-portal-view-link"));
        }

        /// <summary>
        /// This property gets whether "Go To Studio" link is present or not in Folders tab.
        /// </summary>
        public bool HasGoToStudioLink(int timeout = 10)
        {
            bool result = false;
            // The assignment inside the lambda keeps the last poll's result, so the method returns
            // false once the timeout passes without a match. The link is looked up again on each
            // access, and its text must equal the expected string exactly.
            WaitUntil(() => result = PortalSwitchLink != null && PortalSwitchLink.Displayed && PortalSwitchLink.Text.Equals("Go To Studio"), TimeSpan.FromSeconds(timeout));
            return result;
        }

        /// <summary>
        /// This function will click on "Go To Studio" link.
        /// </summary>
        public void GoToStudioPortal()
        {
            FrameworkUnitTestAssertion.Assert(HasGoToStudioLink(10), "Fail: 'GoToStudioPortal' link is not present on folder tree");
            // The link is looked up again for the click, after the presence check has passed.
            PortalSwitchLink.Click();
        }

        /// <summary>
        /// This property gets whether "Go To Portal" link is present or not in Folders tab.
        /// </summary>
        public bool HasGoToPortalLink(int timeout = 10)
        {
            bool result = false;
            // Same polling as HasGoToStudioLink, but matching the "Go To Portal" text.
            WaitUntil(() => result = PortalSwitchLink != null && PortalSwitchLink.Displayed && PortalSwitchLink.Text.Equals("Go To Portal"), TimeSpan.FromSeconds(timeout));
            return result;
        }

        /// <summary>
        /// This function will click on "Go To Portal" link.
        /// </summary>
        public void GoToUserPortal()
        {
            FrameworkUnitTestAssertion.Assert(HasGoToPortalLink(10), "Fail: 'Go To Portal' link is not present on folder tree");
            PortalSwitchLink.Click();
        }

        public bool IsFolderSelected(string folderName, int timeOut = 5)
        {
            bool result = false;
            // Compares the selected node's "title" attribute to the name exactly, polling until a
            // match or until timeOut seconds pass.
            WaitUntil(() => result = SelectedNodeElement.GetAttribute("title") == folderName, TimeSpan.FromSeconds(timeOut));
            return result;
        }

        public void DeleteFolder(string folderName = null)
        {
            // With a folder name, that node is right-clicked. With null, the currently selected
            // node is used.
            var actions = folderName != null ? ContextClick(folderName) : ContextClickOnSelectedNode();
            actions.HoverOnAction("Manage").ClickOnSubAction("Delete Folder");

            // The confirmation opened by the menu action is a property-grid dialog titled
            // "Delete". It is flagged as a column property editor dialog before it is submitted.
            var propertyGridDialog = new PropertyGridDialog(this, "Delete", true, true);
            propertyGridDialog.IsColumnPropertyEditorDialog = true;

            // Submitted without changing any field, which confirms the deletion.
            propertyGridDialog.SubmitValueOnPropertyGrid();
            WaitUntilSpinnerGone();
        }

        public void CopyDesignerFolder(string newName, bool copyToRoot, string parentFolder = null)
        {
            // Copies the selected node, not a named one.
            var actions = ContextClickOnSelectedNode();
            actions.HoverOnAction("Manage").ClickOnSubAction("Copy Designer Project");
            var propertyGridDialog = new PropertyGridDialog(this, "Copy Designer Project", true, true);
            propertyGridDialog.IsColumnPropertyEditorDialog = true;

            var nameEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("New Name");
            nameEditor.Text = newName;

            // Copy To Root is set whether or not a parent folder is also given.
            var copyToRootEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Copy To Root");
            copyToRootEditor.Value = copyToRoot;

            if (parentFolder != null)
            {
                // Only when a parent folder is named is the picker opened. Its search narrows the
                // tree before the matching node is clicked and picked.
                var parentFolderEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<EntityPickerEditor>("New Parent Folder");
                parentFolderEditor.ClickOnPickButton();
                var entityPicker = new PickEntityDialog(this, "Select Folder");
                entityPicker.Searchbox.Text = parentFolder;
                entityPicker.Searchbox.Submit();
                entityPicker.TreeView.Click(parentFolder);
                entityPicker.ClickOnPickButton();
            }
                
            propertyGridDialog.SubmitValueOnPropertyGrid();
            WaitUntilSpinnerGone();
        }

        /// <summary>
        /// This function will set default page to the folder.
        /// </summary>
        public void SetDefaultPage(string pageName)
        {
            var actions = ContextClickOnSelectedNode();
            actions.HoverOnAction("Manage").HoverOnSubAction("Page/Dashboard").ClickOnSubCategoryAction("Set Default Page");

            // Single-choice radio-group picker. pageName must match one of its option labels.
            var defaultPagePicker = new MakeSelectionActionHandler(this, MakeSelectionType.RadioGroup, "Set Default Page");
            defaultPagePicker.Selector.SelectOption(pageName);
            defaultPagePicker.ClickOnOkButton();

            WaitUntilSpinnerGone();
        }

        /// <summary>
        /// This function will create the folder/designer on selected folder node with given name.
        /// </summary>
        public void CreateFolder(string folderName, bool isDesigner, bool isRoot)
        {
            // The dialog is opened from the header's add-folder icon rather than from the selected
            // node. Placement is decided only by AddToRoot below.
            ClickOnAddRootFolderIcon();
            var buttonText = isDesigner ? "Create Designer Project" : "Create Folder";
            // The first dialog offers a choice between creating a folder and creating a designer
            // project. The button text picks which, and a CreateFolderDialog is then built for the
            // form that follows.
            var createFolderDialog = new EitherOrDialog(this, "Create Folder").Create<CreateFolderDialog>(buttonText);
            createFolderDialog.Name = folderName;
            createFolderDialog.AddToRoot = isRoot;
            createFolderDialog.ClickOnCreateButton();
            WaitUntilSpinnerGone();
        }

        /// <summary>
        /// This method will create design pattern with given inputs and outputs.
        /// </summary>
        public void CreateDesignPattern(string name, DataDescription[] inputs = null, DataDescription[] outputs = null)
        {
            // The design pattern is created under the selected node.
            var actions = ContextClickOnSelectedNode();
            actions.ClickOnAction("Create Design Pattern");

            var stringActionHanlder = new StringActionHandler(this, GetTextType.ShortText, "Create Design Pattern");
            stringActionHanlder.Text = name;
            stringActionHanlder.ClickOnOkButton();
            WaitUntilSpinnerGone();

            // Creating the pattern opens the data designer. It is switched to list view before any
            // rows are added.
            DataDesignerPage dataDesignerPage = new DataDesignerPage(_driver);
            dataDesignerPage.SwitchToView(DataDesignerViews.ListView);
            var dataAdded = false;
            // Inputs are added on the tab the designer opens with. Outputs come after a switch to
            // the Output tab, so inputs must be added first.
            if (inputs != null)
            {
                Array.ForEach(inputs, input => dataDesignerPage.ListView.AddRow(input));
                dataAdded = true;
            }
                        
            // A non-null but empty array still counts as data added, so the designer is saved and
            // closed with no rows.
            if (outputs != null)
            {
                dataDesignerPage.TopBar.SwitchTab(DataDesignerTabs.Output);
                Array.ForEach(outputs, output => dataDesignerPage.ListView.AddRow(output));
                dataAdded = true;
            }

            // Saves only when an input or output array was given; otherwise the designer is closed
            // without saving.
            if (dataAdded)
                dataDesignerPage.SaveAndClose();
            else
                dataDesignerPage.CloseDesigner(false);
        }

        /// <summary>
        /// This method will set the permission for the any folder.
        /// </summary>
        /// <param name="forAccount"> Account for which right is to be given.</param>
        /// <param name="onFolder"> Folder on which the right is to be given. </param>
        /// <param name="permission"> Permission that is to be given.</param>
        /// <param name="givePermission">Whether to give the permission or not.</param>
        public void SetFolderPermissionForAccount(string forAccount, string onFolder, FolderPermission permission, bool givePermission = true)
        {
            // Acts on the named folder, not on the selection.
            var actions = ContextClick(onFolder);
            actions.HoverOnAction("Manage").ClickOnSubAction("Manage Permissions");
            var folderPermissionDialog = new PropertyGridDialog(this, "Manage Folder Permissions", true, true);
            var accountInformationLinkArrayEditor = folderPermissionDialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Accounts Information");
            // Whether the account already has an entry decides between editing it and adding a new
            // one. The next dialog's title follows the same choice.
            var hasItem = accountInformationLinkArrayEditor.HasItem(forAccount, 5);
            if (hasItem)
            {
                accountInformationLinkArrayEditor.Edit(forAccount);
            }
            else
            {
                accountInformationLinkArrayEditor.Add();
            }
            // Becomes "Edit Accounts Information" or "Add Accounts Information" to match the
            // branch taken above.
            var folderAccountPermissionDialog = new PropertyGridDialog(this, $@"{(hasItem ? "Edit" : "Add")} Accounts Information", true, true);
            var accountPickerEntitiyEditor = folderAccountPermissionDialog.PropertyGrid.GetEditorByDataLabel<EntityPickerEditor>("Account");
            // The picker is opened only when the shown account differs, so an existing entry keeps
            // its account without being re-picked.
            if (accountPickerEntitiyEditor.SelectedEntity != forAccount)
            {
                accountPickerEntitiyEditor.ClickOnPickButton();
                var pickEntityDialog = new PickEntityDialog(this, "Pick Entity");
                pickEntityDialog.TreeView.Click(forAccount);
                pickEntityDialog.ClickOnPickButton();
            }
            // The checkbox is found by the enum member's name, so each FolderPermission name must
            // match an editor label exactly.
            folderAccountPermissionDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>(permission.ToString()).Value = givePermission;
            folderAccountPermissionDialog.SubmitValueOnPropertyGrid();

            // The two dialogs are nested: the inner account dialog must close before the outer
            // permissions dialog is submitted.
            FrameworkUnitTestAssertion.Assert(folderAccountPermissionDialog.IsDialogClosed(), "Fail: 'Add/Edit Accounts Information' dialog not closed");

            folderPermissionDialog.SubmitValueOnPropertyGrid();
            FrameworkUnitTestAssertion.Assert(folderPermissionDialog.IsDialogClosed(), "Fail: 'Manage Folder Permissions' dialog not closed");
        }

        /// <summary>
        /// This method will set the hide create other actions setting on the selected folder.
        /// </summary>
        /// <param name="value"> value of the setting.</param>
        public void HideCreateOtherActions(bool value)
        {
            var actions = ContextClickOnSelectedNode();
            actions.HoverOnAction("Manage").ClickOnSubAction("Set Look and Feel");
            var lookAndFeelDialog = new PropertyGridDialog(this, "Set Look and Feel", true, true);
            // Applies to the selected folder, with the spinner awaited after submit.
            lookAndFeelDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Hide Create Other Actions").Value = value;
            lookAndFeelDialog.SubmitValueOnPropertyGrid();
            WaitUntilSpinnerGone();
        }

        /// <summary>
        /// This method will make sure that hide create other actions is hidden.
        /// </summary>
        /// <param name="folderName">Name of the folder where this action is to ber performed.</param>
        public void EnsureHideCreateOtherActionsIsHidden(string folderName)
        {
            var actions = ContextClick(folderName);
            actions.HoverOnAction("Manage").ClickOnSubAction("Set Look and Feel");
            var lookAndFeelDialog = new PropertyGridDialog(this, "Set Look and Feel", true, true);
            // Passes only when the editor is absent for this folder. The dialog is then submitted
            // unchanged just to close it.
            var hideCreateOtherActionsEditorPresents = lookAndFeelDialog.PropertyGrid.HasEditorByDataLabel("Hide Create Other Actions");
            FrameworkUnitTestAssertion.Assert(!hideCreateOtherActionsEditorPresents, $"Hide Create Other Actions editor is displayed for folder: {folderName}");
            lookAndFeelDialog.SubmitValueOnPropertyGrid();
            WaitUntilSpinnerGone();
        }

        /// <summary>
        /// This method will set default design patterns on the folder.
        /// </summary>
        /// <param name="folderName">Name of the folder.</param>
        /// <param name="designPatterns">Name of design patterns to be added on that folder. Pass null value to remove default design patterns.</param>
        public void ManageDefaultDesignPatterns(string folderName, string[] designPatterns)
        {
            var actions = ContextClick(folderName);
            actions.HoverOnAction("Manage").ClickOnSubAction("Manage Default Design Patterns");
            var manageDefaultDesignPatterns = new PropertyGridDialog(this, "Manage Default Design Patterns", true, true);

            var defualtDesignPatternsLinkArray = manageDefaultDesignPatterns.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Default Design Patterns");

            // Null clears the list. Otherwise the list is synced to designPatterns. For example,
            // if {P1,P2} are present and {P2,P3} are passed, P1 is removed, P2 is kept and P3 is
            // added. An empty array removes everything through the first loop.
            if (designPatterns == null)
            {
                defualtDesignPatternsLinkArray.RemoveAllListItems();
            }
            else
            {
                // Existing items are read once for the removal pass.
                Array.ForEach(defualtDesignPatternsLinkArray.GetAllAddedItems(), designPattern =>
                {
                    if (!designPatterns.Contains(designPattern)) defualtDesignPatternsLinkArray.RemoveListItems(new[] { designPattern });
                });

                Array.ForEach(designPatterns, designPattern =>
                {
                    // The added items are re-read for each pattern, so one added earlier in this
                    // loop is seen and a duplicate name is added only once.
                    if (!defualtDesignPatternsLinkArray.GetAllAddedItems().Contains(designPattern))
                    {
                        defualtDesignPatternsLinkArray.Add();
                        var addDefaultDesignPatterns = new PropertyGridDialog(this, "Add Default Design Patterns", true, true);
                        var designPatternsEntityEditor = addDefaultDesignPatterns.PropertyGrid.GetEditorByDataLabel<EntityPickerEditor>("Design Pattern");
                        designPatternsEntityEditor.ClickOnPickButton();
                        var entityPicker = new PickEntityDialog(this, "Pick Entity");
                        // The search narrows the picker tree before the pattern's node is clicked.
                        entityPicker.Searchbox.Text = designPattern;
                        entityPicker.Searchbox.Submit();
                        entityPicker.TreeView.Click(designPattern);
                        entityPicker.ClickOnPickButton();
                        WaitUntilSpinnerGone();
                        addDefaultDesignPatterns.SubmitValueOnPropertyGrid();
                        WaitUntilSpinnerGone();
                        // Each addition is checked before the next pattern is handled.
                        defualtDesignPatternsLinkArray.AssertItemAdded(designPattern, "Unable to add design pattern");
                    }
                });
            }
            // The outer dialog is submitted once, after every removal and addition.
            manageDefaultDesignPatterns.SubmitValueOnPropertyGrid();
            WaitUntilSpinnerGone();
        }

        public void MoveFolderToRoot()
        {
            var actions = ContextClickOnSelectedNode();
            actions.HoverOnAction("Manage").ClickOnSubAction("Move Folder to Root");
            var confirmationDialog = new ConfirmBoxDialog(this, "Move Folder to Root");
            confirmationDialog.ClickYes();
            WaitUntilSpinnerGone();
            // After the spinner, the method also waits for the tree to reload so the moved folder
            // can be found at its new place.
            WaitForTreeLoading();
        }

        /// <summary>
        /// This method will expand the RECENT folder.
        /// </summary>
        public void ExpandRecentFolder()
        {
            // Expands the tree node named "Recent" through the TreeView helper.
            Expand("Recent");
        }

        /// <summary>
        /// This method will collapse the RECENT folder.
        /// </summary>
        public void CollapseRecentFolder()
        {
            Collapse("Recent");
        }
    }

    /// <summary>
    /// Keeps only the panel container. Every lookup re-runs from it, so no list or entry element is
    /// cached between calls.
    /// </summary>
    public class PinnedFolder : BaseSubPage
    {
        private readonly IWebElement leftPanelContainer;

        public PinnedFolder(RemoteWebDriver driver, IWebElement leftPanelContainer) : base(driver)
        {
            this.leftPanelContainer = leftPanelContainer;
        }

        private IWebElement PinnedFolderContainer
        {
            // Looked up anew on each access.
            get => leftPanelContainer.FindElementSafe(By.Id("AddPinnedFolders"));
        }

        public bool IsDisplayed
        {
            get { return PinnedFolderContainer.Displayed; }
        }

        private IEnumerable<IWebElement> GetFolders()
        {
            IEnumerable<IWebElement> folders= null;
            DoSafeFromStaling(() =>
            {
                // Only list items that are currently displayed are kept.
                folders = PinnedFolderContainer.FindElementsSafe(By.CssSelector("#PinnedFoldersList li")).Where(i => i.Displayed);
            });
            return folders;
        }

        public bool HasFoldersCount(int count)
        {
            bool result = false;
            // Uses WaitUntil's default timeout and returns false if the displayed count never
            // equals count.
            WaitUntil(() => result = GetFolders().Count() == count);
            return result;
        }

        /// <summary>
        /// This methods asserts that list of folder pinned match with given folder names
        /// Assertion will be passed if folder names and their order should match.
        /// </summary>
        /// <param name="expectedFoldersName">List of expected folders names in correct order</param>
        /// <param name="failMessage">Fail message if names are not matching of atleast one name and its order does not match</param>
        public void AssertFoldersNames(string[] expectedFoldersName,string failMessage)
        {
            bool IsMatched = false;
            List<string> actualFoldersName = null;
            // Polls for up to 15 seconds and keeps the last names read for the message. For
            // expected {A,B} and an actual B, A, it reports "Expected Folder Names : A, B, Actual
            // Folder Names : B, A".
            WaitUntil(()=>
            {
                actualFoldersName = GetFolders().Select(s=>s.Text).ToList();
                return IsMatched = actualFoldersName.SequenceEqual(expectedFoldersName);
            },TimeSpan.FromSeconds(15));
            FrameworkUnitTestAssertion.Assert(IsMatched, $"{failMessage}, Expected Folder Names : {string.Join(", ", expectedFoldersName)}, Actual Folder Names : {string.Join(", ", actualFoldersName)}");
        }

        private IWebElement GetFolder(string folderName)
        {
            IWebElement folder = null;
            DoSafeFromStaling(() =>
            {
                // First displayed entry whose text equals the name exactly, or null when none
                // does.
                folder = GetFolders().FirstOrDefault(d => d.Text == folderName);
            });

            return folder;
        }

        public bool HasPinnedFolderPresent(string folderName)
        {
            // No waiting: this reflects the list at the moment of the call.
            return GetFolder(folderName) != null;
        }

        public void Click(string folderName)
        {
            // The null-conditional only covers an entry without a "pinfoldershow" element, which
            // makes the call a no-op.
            GetFolder(folderName).FindElementSafe(By.ClassName("pinfoldershow"))?.Click();
        }

        public void Edit(string folderName)
        {
            IWebElement editLink = null;
            DoSafeFromStaling(() =>
            {
                // Hovers the entry and re-reads the favorited star on each poll until it is
                // displayed. The entry is looked up twice per poll.
                WaitUntil(() =>
                {
                    GetFolder(folderName).Hover();
                    editLink = GetFolder(folderName).FindElementSafe(By.ClassName("dp-favorite-icon__star--favorited"));
                    return editLink.Displayed; 
                });
                // Clicks the star found by the last poll, inside the same DoSafeFromStaling call.
                editLink.Click();
            });
        }

        private IWebElement IconImageElement(string folderName) {
            // The first img under the pinned entry.
            return GetFolder(folderName).FindElementSafe(By.TagName("img"));
        }

        public bool HasIconImage(string folderName)
        {
            return IconImageElement(folderName) != null;
        }

        public bool AssertIconImage(string folderName, string source, bool reletive = true)
        {
            // Returns the HasSource result instead of failing by itself, so the caller has to
            // assert it.
            return IconImageElement(folderName).HasSource(source, reletive);
        }

        public void AssertColor(string folderName, string color)
        {
            // Checks the computed CSS "color" of the entry's "pinfoldershow" element against the
            // given value.
            AssertCssValue(GetFolder(folderName).FindElementSafe(By.ClassName("pinfoldershow")), "color", color , $"Fail:'{folderName}' pinned folder does not has expected color.", 2, true);
        }
    }
}
