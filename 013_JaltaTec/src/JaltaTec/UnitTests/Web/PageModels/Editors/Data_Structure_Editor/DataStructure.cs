/*
 * Drives the data structure editor dialog in a browser through Selenium for UI tests. The create
 * dialog is opened from the portal action bar, or an existing structure is edited through its
 * context menu. Either way, the dialog's member table body, name container and name input are then
 * cached so later calls can work on member rows. Rows are found by the value of their name input,
 * and their names, types, list flags and advanced properties are set in the row or in the
 * right-side property grid, with waits for spinners and retries on stale elements. Saving clicks
 * SAVE, waits for the dialog to close and refreshes the page; cleanup removes the structure
 * through the service layer by namespace and name.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.Extensions;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;

namespace JaltaTec.UnitTests.Web.PageModels.Editors.Data_Structure_Editor
{
    /// <summary>
    /// Page model for one data structure editor, either the whole dialog or, for children made by
    /// AddChildDataStructureForDataMember, an editor nested inside it. Member methods need the
    /// cached elements, which stay null until a dialog is opened or edited, or the second
    /// constructor is called with true.
    /// </summary>
    internal class DataStructure : CommonDataStructure
    {
        /// <summary>
        /// Cached by InitializeMembers from the dialog, or by InitializeNewComplexMembers from a
        /// nested editor. The container gains the ds-active-element class once the input has been
        /// clicked into focus.
        /// </summary>
        public IWebElement
            dataStructureNameContainer,
            dataStructureNameInputBox;
        /// <summary>
        /// Namespace used by DeleteDataStructure to look the structure up and remove it through the
        /// service layer.
        /// </summary>
        public const string NAMESPACE = "UnitTests.UITesting.DataStructure";

        /// <summary>
        /// Table body whose direct tr children are the member rows, including the blank row used to
        /// add a new member.
        /// </summary>
        public IWebElement dataStructurePropertyList { get; set; }
        /// <summary>
        /// Hides the base Wait; each access builds a fresh 10-second wait, which the
        /// DoSafeFromStaling calls in this class receive.
        /// </summary>
        private new WebDriverWait Wait => new WebDriverWait(_driver, TimeSpan.FromSeconds(10));

        /// <summary>
        /// The new-member class marks the blank add row and is removed once a name is committed in
        /// it; defaultType is the type a new row already has, so AddNewDataMembers skips the type
        /// step when it is requested.
        /// </summary>
        private string
            newDataMemberEditorSelector = "new-data-member-editor",
            relationshipNameInputBoxSelector = "dataStructureInput",
            defaultType = "String [Text]";

        /// <summary>
        /// Set only by the first constructor; OpenCreateDataTypesDialog builds the actions bar from
        /// it.
        /// </summary>
        private HomePage homePage = null;

        /// <summary>
        /// Sets the action name used to edit a defined structure and the home page, but locates no
        /// dialog elements.
        /// </summary>
        public DataStructure(RemoteWebDriver driver) : base(driver)
        {
            EditDataStructureActionName = "Edit Defined Data Structure";
            homePage = new HomePage(_driver);
        }

        /// <summary>
        /// Lets a caller wrap a dialog that is already open by passing true; this constructor sets
        /// neither the home page nor the edit action name.
        /// </summary>
        public DataStructure(RemoteWebDriver driver, bool initializeItsMember = false) : base(driver)
        {
            if (initializeItsMember)
                InitializeMembers();
        }

        /// <summary>
        /// Reads and writes the name input live in the page, so its value is always the current UI
        /// text rather than a stored copy.
        /// </summary>
        public string DataStructureName
        {
            get { return GetDataStructureName(); }
            set { SetDataStructureName(value); }
        }

        /// <summary>
        /// Each get or set looks up the Category Order editor in the property grid anew.
        /// </summary>
        public string[] CategoryOrder
        {
            get { return RightSidePropertyGrid.GetEditorByDataLabel<StringArrayEditor>("Category Order").Text; }
            set { RightSidePropertyGrid.GetEditorByDataLabel<StringArrayEditor>("Category Order").Text = value; }
        }

        /// <summary>
        /// Keeps data-member-row rows but drops the blank add row, then reads each row's name
        /// input; a row without that input yields a null entry.
        /// </summary>
        public string[] GetAllDataMembersName()
        {
            var dataMembers = GetAllDataMembers().Where(x => !x.HasClass(newDataMemberEditorSelector) && x.HasClass("data-member-row"));
            return dataMembers.Select(x => x.FindElementSafe(By.ClassName(relationshipNameInputBoxSelector))?.GetAttribute("value")).ToArray();
        }

        /// <summary>
        /// Polls for up to 15 seconds for a visible SAVE span inside the dialog. With wait false it
        /// only clicks, leaving the dialog as it is, for example to check validation after a save
        /// attempt.
        /// </summary>
        public void SaveDataStructure(bool wait = true)
        {
            IWebElement saveButton = null;
            WaitUntil(
                () => {
                    saveButton = WebTestsHelper.GetWaitableDriver(_driver)
                    .GetElementByCssSelector(dataStructureDialog, "span:contains('SAVE'):visible", assertNotNull: true);
                    if (saveButton != null && !saveButton.IsStale() && saveButton.Displayed)
                        return true;
                    return false;
                },
            TimeSpan.FromSeconds(15));
            // This throw covers the case where no element was ever found during the poll.
            if (saveButton == null)
                throw new FrameworkAssertion("Error: Unable to find 'SAVE' button on 'Entity' data structure dialog.");
            saveButton.Click();
            if (wait)
            {
                // Spinner, dialog close and page refresh run in this order so the next step sees
                // the saved structure in a freshly loaded page; WaitForDialogToClose also clears
                // the cached dialog.
                WaitUntilSpinnerGone();
                WaitForDialogToClose();
                RefreshPage();
            }
        }

        /// <summary>
        /// The whole sequence is retried on stale elements: close any notification, right-click the
        /// structure's cell, wait for the spinner, open the edit dialog and cache its elements
        /// again.
        /// </summary>
        public void EditDataStructure(string dataStructureName)
        {
            WebTestsHelper.DoSafeFromStaling(Wait, () =>
            {
                new NotificationBox(this).CheckAndCloseNotification(5);
                GetDataStructureCellByName(dataStructureName).ContextClick();
                WaitUntilSpinnerGone();
                OpenDataStructureEditDialog();
                InitializeMembers();
            });
        }

        public bool HasValidationWithMessageOnDataStructure(string message)
        {
            // Checks the validation shown against the structure's name input rather than against a
            // member row.
            return HasValidationWithMessageForDataStructureTypeName(dataStructureNameInputBox, message);
        }

        public bool HasDataMemberWithValidation(string dataMemberName, string validationMsg)
        {
            var dataMember = GetDataMemberByName(dataMemberName);
            return HasValidationWithMessage(dataMember, validationMsg);
        }

        public bool HasDataMemberWithWarning(string dataMemberName, string warningMsg)
        {
            var dataMember = GetDataMemberByName(dataMemberName);
            return HasWarningWithMessage(dataMember, warningMsg);
        }

        /// <summary>
        /// Rows sharing a name come back in table order; the last one, the lowest in the table, is
        /// checked. If no row matches, null is passed on.
        /// </summary>
        public bool HasDuplicateMemberValidation(string dataMemberName, string validationMsg)
        {
            var dataMember = GetDataMembersByName(dataMemberName)?.LastOrDefault();
            return HasValidationWithMessage(dataMember, validationMsg);
        }

        /// <summary>
        /// Picking "Create New..." as the member's type creates a nested editor. The returned page
        /// model has its cached elements pointed into that nested editor instead of the dialog, so
        /// member calls on it act on the child structure.
        /// </summary>
        public DataStructure AddChildDataStructureForDataMember(string dataMemberName)
        {
            var newComplexType = AddNewComplexType(dataMemberName, "Create New...");
            var childDataStructureEditor = new DataStructure(_driver);
            InitializeNewComplexMembers(childDataStructureEditor, newComplexType);
            return childDataStructureEditor;
        }

        /// <summary>
        /// Create value list data structure for a given data member.
        /// </summary>
        /// <param name="dataMemberName">Data member under which new value list data structure will be create.</param>
        /// <returns>ValueListDataStructure</returns>
        public ValueListDataStructure AddValueListForDataMember(string dataMemberName)
        {
            var valueListDataStructure = AddNewComplexType(dataMemberName, "Create Value List...");
            HasValidationWithMessage(valueListDataStructure.FindElement(By.ClassName("dataStructureValueListHolder")),
                "Must have at least one list value");
            // The nested editor located by AddNewComplexType is handed to the value list page
            // model.
            return new ValueListDataStructure(_driver, valueListDataStructure);
        }

        /// <summary>
        /// Quick add data members under existing data structure.
        /// </summary>
        /// <param name="dataMembersName">Name of the data members which need to be added.</param>
        /// <param name="type">Data type for all the new data members.</param>
        public void QuickAdd(string[] dataMembersName, string type = "String")
        {
            // Clicks the name input until its container reports ds-active-element, retrying for up
            // to 10 seconds, so the following quick add is entered while this structure is active.
            WaitUntil(() => {
                dataStructureNameInputBox.Click();
                return dataStructureNameContainer.HasClass("ds-active-element");
            }, TimeSpan.FromSeconds(10));
            var quickAddInfo = new QuickAddInfo() { DataMembersName = dataMembersName, DataMemberType = type };
            SetQuickAddValues(quickAddInfo);
            WaitUntilSpinnerGone();
        }

        /// <summary>
        /// Sorting of properties.
        /// </summary>
        public void SortProperties()
        {
            WaitUntil(() => {
                dataStructureNameInputBox.Click();
                return dataStructureNameContainer.HasClass("ds-active-element");
            }, TimeSpan.FromSeconds(10));
            // Same activation step as QuickAdd, then the link inside the DSSorting element
            // triggers the sort.
            dataStructureDialog.FindElement(By.ClassName("DSSorting")).FindElement(By.TagName("a")).Click();
        }

        public void HasValidationGone(string validationMsg, string exceptionMsg)
        {
            WaitUntilValidationGone(dataStructureNameContainer, exceptionMsg, validationMsg);
        }

        public void HasValidationGoneFromDataMember(string validationMsg, string dataMemberName, string assertMsg)
        {
            // Looks the row up by its current name, so this must run while a row with that name
            // still exists.
            var dataMember = GetDataMemberByName(dataMemberName);
            WaitUntilValidationGone(dataMember, validationMsg, assertMsg);
        }

        public void UpdateRelationshipNameForMember(string currentName, string updatedName)
        {
            var dataMember = GetDataMemberByName(currentName);
            SetRelationshipName(dataMember, updatedName);
        }

        /// <summary>
        /// Simple types are chosen from the tree shown by the picker arrow; other types are typed
        /// into the combo box and picked from its search results.
        /// </summary>
        public void ChangeTypeForDataMember(string memberName, string updatedType, bool isSimpleType, bool assertTypePresent = true)
        {
            var dataMember = GetDataMemberByName(memberName);
            if (isSimpleType)
                SetRelationshipType(dataMember, updatedType);
            else
                SearchAndSetRelationshipType(dataMember, updatedType, assertTypePresent);
        }

        /// <summary>
        /// A null array does nothing and names with no matching row are skipped. Each name is
        /// looked up afresh because every deletion changes the rows.
        /// </summary>
        public void DeleteDataMembers(params string[] membersNames)
        {
            if (membersNames == null)
                return;
            foreach (var memberName in membersNames)
            {
                var dataMember = GetDataMemberByName(memberName);
                if (dataMember != null)
                {
                    DeleteDataMember(dataMember);
                }
            }
        }

        public void SelectDataMember(string memberName)
        {
            // Does nothing when no row has this name.
            GetDataMemberByName(memberName)?.Click();
        }

        /// <summary>
        /// Open 'Create DataTypes/Integration' dialog from action menu.
        /// </summary>
        public void OpenDataStructureDialog()
        {
            // Opens the Create DataTypes/Integration dialog, chooses Entity under User Defined
            // Types, then caches the new dialog's elements.
            OpenCreateDataTypesDialog();
            WebElementHelper.ClickOnDataTypeOrIntegrationEntity(_driver, "User Defined Types", "Entity");
            InitializeMembers();
        }

        /// <summary>
        /// Adds each member through the blank row at the bottom of the table. For example, {Name
        /// "Age", Type "Integer", IsSimpleType true} types "Age", waits for the row to lose the
        /// new-member class, waits for its type combo box to be enabled, then picks "Integer" from
        /// the type tree.
        /// </summary>
        public void AddNewDataMembers(params DataMemberInfo[] dataMemberInfo)
        {
            foreach (var dataMember in dataMemberInfo)
            {
                {
                    // An empty type is replaced with the default on the caller's own
                    // DataMemberInfo object.
                    if (string.IsNullOrEmpty(dataMember.DataMemberType))
                        dataMember.DataMemberType = defaultType;
                    IWebElement newDataMemberEditor = null;
                    DoSafeFromStaling(() =>
                    {
                        newDataMemberEditor = GetNewDataMemberEditor();
                        // A null name is typed as an empty string. The wait then lasts up to 5
                        // seconds for the row to lose the new-member class, which marks the name
                        // as committed.
                        SetRelationshipName(newDataMemberEditor, dataMember.DataMemberName ?? string.Empty);
                        WaitUntil(() =>
                        {
                            return !newDataMemberEditor.HasClass(newDataMemberEditorSelector);
                        }, TimeSpan.FromSeconds(5));
                    });
                    // The type combo box carries a disabled-overlay class until it can be used, so
                    // the code waits up to 15 seconds for that class to go before changing the
                    // type.
                    if (dataMember.DataMemberType != defaultType)
                    {
                        WaitUntil(() =>
                        {
                            return !newDataMemberEditor.FindElementSafe(By.ClassName("ds-combo-box")).HasClass("disabled-overlay");
                        }, TimeSpan.FromSeconds(15));
                        if (!dataMember.IsSimpleType)
                            SearchAndSetRelationshipType(newDataMemberEditor, dataMember.DataMemberType);
                        else
                            SetRelationshipType(newDataMemberEditor, dataMember.DataMemberType);
                    }
                    // The checkbox is toggled, not set; on a freshly added row one click marks it
                    // as a list.
                    if (dataMember.IsList)
                        CheckUncheckIsListCheckBox(newDataMemberEditor);
                }
                // Waits for the portal spinner before the property grid is used, so the Advanced
                // editors belong to the member just added.
                WaitForPortalSpinner();
                if (dataMember.Advanced != null)
                {
                    // Valid Values and Categories are set only when provided; a null Advanced
                    // skips the whole group.
                    RightSidePropertyGrid.Expand(new[] { "Advanced" }, false);
                    if (dataMember.Advanced.ValidValues != null)
                    {
                        var validValues = RightSidePropertyGrid.GetEditorByDataLabel<StringArrayEditor>("Valid Values");
                        validValues.Text = dataMember.Advanced.ValidValues;
                    }
                    if (dataMember.Advanced.Categories != null)
                    {
                        var categories = RightSidePropertyGrid.GetEditorByDataLabel<StringArrayEditor>("Categories");
                        //Default Category 'General' needs to be clear first before adding new categories
                        categories.Clear();
                        categories.Text = dataMember.Advanced.Categories;
                    }
                }
            }
        }

        public void AssertCategoriesOfDataMembers(string[] categoriesName)
        {
            // Checks the categories and their order through the right-side property grid.
            RightSidePropertyGrid.AssertCategoriesWithOrder(categoriesName);
        }

        /// <summary>
        /// Returns whether the data member with specified name is present or not, within this editor being edited.
        /// </summary>
        /// <param name="name">Name of the data member to be checked in this data structure editor.</param>
        /// <returns>True if present otherwise false.</returns>
        public bool HasDataMemberWithName(string name)
        {
            // Unlike GetDataMembersByName, this searches every descendant name input, so names
            // inside nested editors within the table also match.
            var dataMemberNames = dataStructurePropertyList.FindElements(By.ClassName("dataStructureInput"));
            return dataMemberNames.Any(x => x.GetAttribute("value") == name);
        }

        /// <summary>
        /// Polls for up to 8 seconds for one row whose name input and type combo box input match
        /// exactly; the result is the outcome of the last poll.
        /// </summary>
        public bool HasDataMemberWithNameAndType(string name, string type)
        {
            bool hasMember = false;
            DoSafeFromStaling(() => {
                WaitUntil(() => {
                    var dataMemberNames = dataStructurePropertyList.FindElements(By.ClassName("data-member-row"));
                    hasMember = dataMemberNames.Any(x => x.FindElement(By.ClassName("dataStructureInput")).GetAttribute("value") == name
                       && x.FindElement(By.ClassName("dp-combobox")).FindElement(By.TagName("input")).GetAttribute("value") == type);
                    return hasMember;
                }, TimeSpan.FromSeconds(8));
            });
            return hasMember;
        }

        /// <summary>
        /// Both this and RemoveIsListFromDataMember make the same single click on the row's
        /// checkbox label, so the caller must know the row's current state.
        /// </summary>
        public void MarkDataMemberAsList(string dataMemberName)
        {
            CheckUncheckIsListCheckBox(GetDataMemberByName(dataMemberName));
        }

        public void RemoveIsListFromDataMember(string dataMemberName)
        {
            CheckUncheckIsListCheckBox(GetDataMemberByName(dataMemberName));
        }

        /// <summary>
        /// Delete created data structure.
        /// </summary>
        public void DeleteDataStructure()
        {
            // The name is read from the UI, so the dialog's cached input must still be valid.
            // Nothing happens when the name is empty or null, or when no structure exists under
            // NAMESPACE with that name.
            if (!string.IsNullOrEmpty(DataStructureName))
            {
                if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), NAMESPACE, DataStructureName) != null)
                    DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), NAMESPACE, DataStructureName);
            }
        }

        /// <summary>
        /// Polls for up to 10 seconds for the last blank add row that is attached and displayed; it
        /// throws a FrameworkAssertion if none was ever found.
        /// </summary>
        protected IWebElement GetNewDataMemberEditor()
        {
            IWebElement newDataMemberEditor = null;
            WaitUntil(() =>
            {
                newDataMemberEditor = dataStructurePropertyList.FindElementsSafe(By.ClassName(newDataMemberEditorSelector)).Last();
                if (newDataMemberEditor != null && !newDataMemberEditor.IsStale() && newDataMemberEditor.Displayed)
                    return true;
                return false;
            }, TimeSpan.FromSeconds(10));
            if (newDataMemberEditor == null)
                throw new FrameworkAssertion("Error: Unable to find New Data Member Editor while trying to add new data member in data structure.");
            return newDataMemberEditor;
        }

        private void DeleteDataMember(IWebElement member)
        {
            // A row without a delete link is left alone; otherwise the Warning confirmation is
            // answered Yes.
            var deleteRow = member.FindElementSafe(By.ClassName("deleterow"));
            if (deleteRow != null)
            {
                deleteRow.Click();
                ExecuteCommandOnConfirmationDialog(WarningDialogCommand.Yes);
            }
        }

        private void ExecuteCommandOnConfirmationDialog(WarningDialogCommand warningDialogCommand)
        {
            var confirmDialog = new ConfirmDialog(this, "Warning");
            // Only Yes and No are handled; any other command leaves the dialog open.
            switch (warningDialogCommand)
            {
                case WarningDialogCommand.Yes:
                    confirmDialog.ClickYes();
                    break;
                case WarningDialogCommand.No:
                    confirmDialog.ClickNo();
                    break;
            }
        }

        /// <summary>
        /// Clears and types the name, then presses Tab so focus leaves the input and the editor
        /// commits the change.
        /// </summary>
        private void SetRelationshipName(IWebElement dataMember, string name)
        {
            var relationshipNameInputBox = dataMember.FindElement(By.ClassName(relationshipNameInputBoxSelector));
            relationshipNameInputBox.Clear();
            relationshipNameInputBox.SendKeys(name);
            relationshipNameInputBox.SendKeys(Keys.Tab);
        }

        private void CheckUncheckIsListCheckBox(IWebElement dataMember)
        {
            dataMember.FindElement(By.ClassName("checkbox")).FindElement(By.TagName("label")).Click();
        }

        /// <summary>
        /// An empty type clears the combo box and tabs away. Otherwise the picker opens, the tree
        /// is awaited, the node is asserted visible and clicked through a move-and-click action.
        /// </summary>
        protected void SetRelationshipType(IWebElement dataMember, string type)
        {
            var relationshipTypeInputBox = dataMember.FindElement(By.ClassName("dp-combobox")).FindElement(By.TagName("input"));
            if (string.IsNullOrEmpty(type))
            {
                relationshipTypeInputBox.Clear();
                relationshipTypeInputBox.SendKeys(Keys.Tab);
            }
            else
            {
                OpenTypePickerForMember(dataMember);
                var treeView = new TreeView(_driver, GetPopupLayer());
                treeView.WaitForTreeLoading();
                FrameworkUnitTestAssertion.Assert(treeView.IsNodeVisible(type), "Fail: '" + type + "' is not displayed in the opened list.");
                treeView.PerformActionOnNode(type, (node) => {
                    new Actions(_driver).MoveToElement(node).Click().Build().Perform();
                });
                // Choosing a node can re-render the row, so the input is found again before Tab is
                // sent to commit.
                if (relationshipTypeInputBox.IsStale())
                    relationshipTypeInputBox = dataMember.FindElement(By.ClassName("dp-combobox")).FindElement(By.TagName("input"));
                relationshipTypeInputBox.SendKeys(Keys.Tab);
            }
        }

        /// <summary>
        /// Types the type name and clicks the first li under the popup's searchTree, so the first
        /// search result is taken, not an exact match. When assertTypePresent is false and nothing
        /// is found, no click happens.
        /// </summary>
        private void SearchAndSetRelationshipType(IWebElement dataMember, string type, bool assertTypePresent = true)
        {
            var relationshipTypeInputBox = dataMember.FindElement(By.ClassName("dp-combobox")).FindElement(By.TagName("input"));
            // The property grid is captured before the change; after Tab the code waits up to 5
            // seconds for it to go stale, meaning it was replaced for the new type.
            var propertyGrid = dataStructureDialog.FindElement(By.ClassName("dpc-property-grid"));
            relationshipTypeInputBox.Clear();
            relationshipTypeInputBox.SendKeys(type);
            IWebElement typeNode = null;
            WebTestsHelper.DoSafeFromStaling(Wait, () =>
            {
                var popupLayer = GetPopupLayer();
                typeNode = popupLayer
                    .FindElementSafeWithWait(By.Id("searchTree"), 10)
                    .FindElementSafeWithWait(By.TagName("li"), 10);
                if (assertTypePresent)
                    FrameworkUnitTestAssertion.AssertNotNull(typeNode, "Fail: '" + type + "' type is not present under the popup layer.");
                typeNode?.Click();
            });
            relationshipTypeInputBox.SendKeys(Keys.Tab);
            WaitUntil(() => {
                return propertyGrid.IsStale();
            }, TimeSpan.FromSeconds(5));
        }

        /// <summary>
        /// Polls with the default timeout until the popup layer is attached and displayed; it
        /// throws if none was found.
        /// </summary>
        private IWebElement GetPopupLayer()
        {
            IWebElement popupLayer = null;
            WaitUntil(() =>
            {
                popupLayer = _driver.FindElement(By.ClassName("dp-popup-layer"));
                if (popupLayer != null && !popupLayer.IsStale() && popupLayer.Displayed)
                    return true;
                return false;
            });
            if (popupLayer == null)
                throw new FrameworkAssertion("Error: Pop up layer is not opening while trying to search in type picker combo box");
            return popupLayer;
        }

        private void OpenTypePickerForMember(IWebElement dataMember)
        {
            // Clicks the row's down arrow to open the type picker, retrying on stale elements.
            WebTestsHelper.DoSafeFromStaling(Wait, () =>
            {
                dataMember.FindElementSafe(By.ClassName("arrow-down")).Click();
            });
        }

        /// <summary>
        /// The dialog is located first because the property list, name container and name input are
        /// all searched inside it.
        /// </summary>
        private void InitializeMembers()
        {
            WebTestsHelper.DoSafeFromStaling(Wait, () =>
            {
                InitializeDataStructureDialog();
                dataStructurePropertyList = dataStructureDialog.FindElement(By.ClassName("property-list-table"))
                    .FindElement(By.TagName("tbody"));
                dataStructureNameContainer = dataStructureDialog.FindElement(By.ClassName("data-structure-name"));
                dataStructureNameInputBox = dataStructureDialog.FindElement(By.ClassName("dataStructureInput"));
            });
        }

        /// <summary>
        /// Fills another page model's cached elements from the given nested editor, while its
        /// dialog comes from its own InitializeDataStructureDialog call.
        /// </summary>
        private void InitializeNewComplexMembers(DataStructure dataStructure, IWebElement newComplexType)
        {
            WebTestsHelper.DoSafeFromStaling(Wait, () =>
            {
                dataStructure.InitializeDataStructureDialog();
                dataStructure.dataStructurePropertyList = newComplexType.FindElement(By.TagName("tbody"));
                dataStructure.dataStructureNameContainer = newComplexType.FindElement(By.ClassName("data-structure-name"));
                dataStructure.dataStructureNameInputBox = newComplexType.FindElement(By.ClassName("dataStructureInput"));
            });
        }


        /// <summary>
        /// Wait until the data structure dialog is closed.
        /// </summary>
        public void WaitForDialogToClose()
        {
            // The flag becomes true once the dialog element is absent or hidden.
            var isDialogDisplayed = false;
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    var dialogElement = _driver.FindElementSafe(By.ClassName(dataStructureDialogSelector));
                    isDialogDisplayed = dialogElement == null || !dialogElement.Displayed;
                    return isDialogDisplayed;
                });
            });

            if (!isDialogDisplayed)
                throw new FrameworkAssertion("Error: Unable to create data structure using dialog OK button");
            // Clearing the cached dialog means elements must be cached again before another dialog
            // is used.
            dataStructureDialog = null;
        }

        /// <summary>
        /// If the cached input is stale, the elements are cached again but the empty string is
        /// returned for this call; if the input was never cached, the result is null.
        /// </summary>
        private string GetDataStructureName()
        {
            string dataStructureName = string.Empty;
            try
            {
                dataStructureName = dataStructureNameInputBox?.GetAttribute("value");
            }
            catch (StaleElementReferenceException)
            {
                InitializeMembers();
            }
            return dataStructureName;
        }

        /// <summary>
        /// Closes any notification, opens the secondary "All" actions from the portal actions bar,
        /// then picks Create DataTypes/Integration from the context menu.
        /// </summary>
        private void OpenCreateDataTypesDialog()
        {
            DoSafeFromStaling(() =>
            {
                new NotificationBox(this).CheckAndCloseNotification(3);
                var actionsBar = new PortalActionsBar(homePage);
                actionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                var contextMenu = new ContextMenu(_driver);
                contextMenu.ClickOnAction("Create DataTypes/Integration");
            });
        }

        /// <summary>
        /// Clear, type and Tab, as in SetRelationshipName, so the new name is committed.
        /// </summary>
        private void SetDataStructureName(string dataStructureName)
        {
            dataStructureNameInputBox.Clear();
            dataStructureNameInputBox.SendKeys(dataStructureName);
            dataStructureNameInputBox.SendKeys(Keys.Tab);
        }

        /// <summary>
        /// Returns the first matching row in table order, or null when none matches.
        /// </summary>
        private IWebElement GetDataMemberByName(string dataMemberName)
        {
            var members = GetDataMembersByName(dataMemberName);
            return members?.FirstOrDefault();
        }

        /// <summary>
        /// Get the data members which matches to passed data member name. We may have multiple data members with same name which will have
        /// duplicates validation present on all matched data member items.
        /// </summary>
        /// <param name="dataMemberName">Data members with this name will be returned.</param>
        /// <returns>All the data members which matches with data member name.</returns>
        private IWebElement[] GetDataMembersByName(string dataMemberName)
        {
            // Matching uses exact, case-sensitive string equality on each data-member-row's name
            // input value, and is retried on stale elements.
            IWebElement[] members = null;
            WebTestsHelper.DoSafeFromStaling(WaitableDriver, () =>
            {
                var allMembers = GetAllDataMembers();
                members = allMembers?
                    .Where(x => x.HasClass("data-member-row"))
                    .Where(x => x.FindElementSafe(By.ClassName(relationshipNameInputBoxSelector))?.GetAttribute("value") == dataMemberName)
                    .ToArray();
            });
            return members;
        }

        /// <summary>
        /// Only direct tr children are taken, so rows of nested editors are excluded. The poll
        /// lasts up to 10 seconds, until every row is attached and displayed.
        /// </summary>
        private IWebElement[] GetAllDataMembers()
        {
            IWebElement[] allMembers = null;
            WaitUntil(() =>
            {
                allMembers = dataStructurePropertyList
                    .FindElementsSafe(By.XPath("./tr"))
                    ?.ToArray();
                if (allMembers.Any(s => (s.IsStale() || !s.Displayed)))
                    return false;
                return true;
            }, TimeSpan.FromSeconds(10));
            return allMembers;
        }

        /// <summary>
        /// An existing member gets the given type; a missing one is added with it. The nested
        /// editor is then found by its name input: for member "Address" it is the closest
        /// owned-session-editor around the input whose trimmed value is "Address_Data".
        /// </summary>
        private IWebElement AddNewComplexType(string dataMemberName, string type)
        {
            var dataMember = GetDataMemberByName(dataMemberName);
            if (dataMember != null)
                SetRelationshipType(dataMember, type);
            else
                AddNewDataMembers(new DataMemberInfo { DataMemberName = dataMemberName, DataMemberType = type });
            var wait = new WebDriverWait(_driver, TimeSpan.FromSeconds(10));
            return wait.GetElementByJavaScript("return $('.dataStructureInput').filter(function(){return $.trim($(this).val())=='" + dataMemberName + "_Data'}).closest('.owned-session-editor')[0]",
                null, true, "Error: Unable to create new complex type using '" + type + "' action.");
        }
        /// <summary>
        /// Assert the defined 'Valid Values' for given member.
        /// </summary>
        /// <param name="memberName">Member name for which validValues need to be asserted.</param>
        /// <param name="expectedValidValues">Expected valid values.</param>
        public void AssertValidValuesForMember(string memberName, string[] expectedValidValues)
        {
            // Selects the member so the property grid shows it, then compares Valid Values in
            // order: ["a","b"] against ["b","a"] fails.
            SelectDataMember(memberName);
            WaitForPortalSpinner();
            RightSidePropertyGrid.Expand(new[] { "Advanced" }, false);
            var validValues = RightSidePropertyGrid.GetEditorByDataLabel<StringArrayEditor>("Valid Values");
            var matched = validValues.Text.SequenceEqual(expectedValidValues);
            FrameworkUnitTestAssertion.Assert(matched, "Valid Values for member: " + memberName + " does not matched, expected: "
                + $"{string.Join(",", expectedValidValues)} and getting: {string.Join(",", validValues.Text)}");
        }

        public void SetFocusOnDataStructureName()
        {
            // Only clicks the name input; unlike QuickAdd it does not wait for the container to
            // become active.
            dataStructureNameInputBox.Click();
        }

        /// <summary>
        /// The getter parses the combo box text with Enum.Parse, which needs an exact member name
        /// of ActionBarVisibilty. The setter opens the list, asserts it opened and holds the
        /// value's name, then selects it.
        /// </summary>
        public ActionBarVisibilty DefaultActionBarVisibility
        {
            get
            {
                var comboEditor = RightSidePropertyGrid.GetEditorByDataLabel<ComboEditor>("Default Action Bar Visibility");
                return (ActionBarVisibilty)Enum.Parse(typeof(ActionBarVisibilty), comboEditor.Text);
            }
            set
            {
                var comboEditor = RightSidePropertyGrid.GetEditorByDataLabel<ComboEditor>("Default Action Bar Visibility");
                comboEditor.ClickOnDropDownButton();
                FrameworkUnitTestAssertion.Assert(comboEditor.IsListOpen(2), "List does not open after clicking on combo box arrow button");
                FrameworkUnitTestAssertion.Assert(comboEditor.HasItem(value.ToString()), "Fail: '" + value + "' is not present under the 'Default Action Bar Visibility' property.");
                comboEditor.SelectItem(value.ToString());
            }
        }
    }
}
