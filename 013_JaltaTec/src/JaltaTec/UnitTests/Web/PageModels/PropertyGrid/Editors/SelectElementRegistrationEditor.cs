/*
 * Drives a property-grid editor that links an element registration in one of three ways: picking
 * an existing entity, creating a new one, or editing the linked one. The pick and clear selectors
 * are overridable, so subclasses can target other markup. CreatePickOrEditEntity and PickEntity
 * first clear any shown selection and click Pick. They then work through the either-or, pick or
 * create dialogs and check the selected name the grid shows. Reads and clicks sit inside waits and
 * stale-element retries because the grid re-renders as selections change.
 */
using Decisions.UnitTests.Web.PageModels.Dialogs;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.FrameworkUnitTests;
using System.Text.RegularExpressions;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;

public class SelectElementRegistrationEditor : BaseEditor {
    /// <summary>
    /// Buttons are matched with XPath contains on their visible text, so any button whose text
    /// includes the word matches.
    /// </summary>
    protected virtual By PickButtonSelector => By.XPath(".//button[contains(text(),'Pick')]");

    protected virtual By ClearButtonSelector => By.ClassName("dpc-popup-buttons__clear-icon");

    private By CreateButtonSelector => By.XPath(".//button[contains(text(),'Create')]");

    private By EditButtonSelector => By.XPath(".//button[contains(text(),'Edit')]");

    public SelectElementRegistrationEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }

    protected virtual IWebElement SelectedEntityContainer {
        get => FieldContainer.FindElementSafe(By.ClassName("dpc-grid-popup-display__read-only-value"));
    }

    /// <summary>
    /// Returns an empty string when the read-only value element is not found, and retries the read
    /// if the element goes stale.
    /// </summary>
    public virtual string SelectedEntity {
        get {
            string optionValue = null;
            DoSafeFromStaling(() => {
                optionValue = SelectedEntityContainer != null ? SelectedEntityContainer.Text : string.Empty;
            });
            return optionValue;
        }
    }

    public string GetEntityNameFromEditButton {
        // Takes the text after "EDIT" in the field's first button and trims it. For example, "EDIT
        // Invoice Flow" yields "Invoice Flow"; the split is case-sensitive.
        get => FieldContainer.FindElementSafe(By.TagName("button")).Text.Split("EDIT")[1].Trim();
    }

    public bool MatchSelectedEntityWithWait(string selectedEntity, int timeout = 5) {
        bool result = false;
        WaitUntil(() => {
            result = SelectedEntity != null && SelectedEntity.Equals(selectedEntity);
            return result;
        }, TimeSpan.FromSeconds(timeout));
        return result;
    }

    public bool MatchEntityNameFromEditButton(string selectedEntity) {
        bool result = false;

        WaitUntil(() => {
            // Compares case-insensitively, and result holds the last check when the fixed
            // five-second wait ends.
            result = GetEntityNameFromEditButton != null && GetEntityNameFromEditButton.Equals(selectedEntity, StringComparison.OrdinalIgnoreCase);
            return result;
        }, TimeSpan.FromSeconds(5));
        return result;
    }

    public void RemoveSelectedEntity() {
        // Clears only when a selection is displayed. It hovers the value before clicking the clear
        // icon, and clicks nothing if the icon is not found.
        if (SelectedEntityContainer != null && !SelectedEntityContainer.IsStale() && SelectedEntityContainer.Displayed) {
            SelectedEntityContainer.Hover();
            FieldContainer.FindElementSafe(ClearButtonSelector)?.Click();
        }
    }

    /// <summary>
    /// Any action other than Create or Edit, including Pick, maps to the pick button.
    /// </summary>
    private IWebElement GetEntityAction(EntityAction action) =>
        action switch {
            EntityAction.Create => FieldContainer.FindElementSafe(CreateButtonSelector),
            EntityAction.Edit => FieldContainer.FindElementSafe(EditButtonSelector),
            _ => FieldContainer.FindElementSafe(PickButtonSelector)
        };

    public void ClickOnEntityAction(EntityAction action) {
        DoSafeFromStaling(
            () => {
                IWebElement element = null;
                // Waits up to ten seconds for the button to be present and displayed, then scrolls
                // it into view before clicking.
                WaitUntil(() => {
                    element = GetEntityAction(action);
                    return element != null && element.Displayed;
                }, TimeSpan.FromSeconds(10));
                element.ScrollTo().Click();
            });
    }

    public bool HasEntityAction(EntityAction action) => GetEntityAction(action) != null;

    public void CreatePickOrEditEntity(EntityAction action, ElementType elementType, string entityName = null, string templateName = null, bool assertPickedEntity = true) {
        // Inserts a space before each capital of the enum name to build the dialog title. For
        // example, a value named FormFlow gives "Form Flow" and the title "Create or Pick Form
        // Flow".
        string elementTypeName = Regex.Replace(elementType.ToString(), "([A-Z])", " $1").Trim();
        string dialogTitle = $"Create or Pick {elementTypeName}";

        // Pick and Create both start from the Pick button, which opens the either-or dialog. Edit
        // keeps the current selection.
        if (action != EntityAction.Edit) {
            RemoveSelectedEntity();
            ClickOnEntityAction(EntityAction.Pick);
        }

        if (action == EntityAction.Pick) {
            PickElementRegistrationDialog pickElementRegistrationDialog = new EitherOrDialog(this, dialogTitle).Pick<PickElementRegistrationDialog>("Pick Existing");
            pickElementRegistrationDialog.All.Search(entityName);
            pickElementRegistrationDialog.WaitUntilSpinnerGone();
            FrameworkUnitTestAssertion.Assert(pickElementRegistrationDialog.All.TreeView.IsNodeVisible(entityName, true, 20), $"Fail: Newly created flow of 'Form Data Flow Behavior' is not visible after searching for it on pick entity dialog. ");
            pickElementRegistrationDialog.All.TreeView.Click(entityName);
            pickElementRegistrationDialog.WaitUntilSpinnerGone();
            pickElementRegistrationDialog.Pick();

            // Waits up to 60 seconds for the grid to show the picked name.
            if (assertPickedEntity)
                FrameworkUnitTestAssertion.Assert(MatchSelectedEntityWithWait(entityName, 60), $"Select entity name does not matched, expected: {entityName} and getting: {SelectedEntity}");
        }
        else if (action == EntityAction.Create) {
            CreateEntityDialog createEntityDialog = new EitherOrDialog(this, dialogTitle).Create<CreateEntityDialog>("Create New");
            // A template name is required for Create; null fails this assertion before any
            // template is chosen.
            FrameworkUnitTestAssertion.AssertNotNull(templateName, "Template name can not be null");
            createEntityDialog.SelectTemplate(templateName);
            // The name dialog's title uses the active category when there is one, otherwise the
            // spaced element type name.
            string dialogTitleCreateNewElement = string.IsNullOrEmpty(createEntityDialog.GetActiveCategory()) ? $"Create {elementTypeName}" : $"Create {createEntityDialog.GetActiveCategory()}";
            CreateEntityNameDialog createEntityNameDialog = new(this, dialogTitleCreateNewElement);
            createEntityNameDialog.Name = entityName;
            createEntityNameDialog.Create();
        }
        else
            ClickOnEntityAction(action);
        WaitForPortalSpinner();
    }

    public void PickEntity(ElementType elementType, string entityName, bool assertEntityType = false) {
        RemoveSelectedEntity();
        ClickOnEntityAction(EntityAction.Pick);

        // Unlike CreatePickOrEditEntity, the title uses the enum name without added spaces, and
        // the pick dialog is opened directly without the either-or step.
        PickElementRegistrationDialog pickElementRegistrationDialog = new PickElementRegistrationDialog(this, $"Create or Pick {elementType}");
        if (assertEntityType) {
            pickElementRegistrationDialog.All.OnlyExpectedEntityTypeShouldDisplay(elementType);
        }
        // A null or empty name closes the dialog without picking, after the optional entity-type
        // check.
        if (!string.IsNullOrEmpty(entityName)) {
            pickElementRegistrationDialog.All.Search(entityName);
            pickElementRegistrationDialog.All.TreeView.Click(entityName);
            pickElementRegistrationDialog.Pick();
            FrameworkUnitTestAssertion.Assert(MatchSelectedEntityWithWait(entityName), $"Select entity name does not matched, expected: {entityName} and getting: {SelectedEntity}");
        } else
            pickElementRegistrationDialog.Close();
    }
}
