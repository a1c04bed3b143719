/*
 * Drives the form designer in browser tests, both through the page and through the stored form
 * data. A designer object opens the designer, locates its root element and keeps the form id,
 * which the property grid, button panel and quick-add helpers use. The surface helpers work
 * directly on a FormSurface: they remove components and then save the surface against its element
 * registration. The assertion helpers poll the stored configuration until it matches what is
 * expected. QuickAddPanel looks its elements up again whenever a cached element is missing or
 * stale.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.Designers;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.Utilities;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor.ComponentData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using NorbeTix.UI.Forms;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Designer
{
    public class FormDesigner : BaseDesignerPage
    {
        private readonly string formId;
        public override string EntityId { get { return formId; } }
        private string GetDesignerSelector(string id) { return $"[data-formid='{id}']"; }

        /// <summary>
        /// Takes the last matching designer div in document order as the root. The form id is read
        /// from the surface's data-formid attribute, so it is null when the surface element is not
        /// found.
        /// </summary>
        public FormDesigner(RemoteWebDriver driver, int designerLevel = 0)
            : base(driver)
        {
            OpenDesigner(designerLevel);
            rootElement = FindElementsByCss("div[id^='FormDesigner']").LastOrDefault();
            formId = rootElement.FindElementSafe(By.ClassName("dp-form-surface"))?.GetAttribute("data-formid");
        }
        /// <summary>
        /// The base page is loaded with a query string built from the arguments: folder "F",
        /// parameter "formId" and id "42" give
        /// "?FolderId=F&amp;pageName=List&amp;formId=42&amp;action=edit". The known id then locates
        /// the designer dialog through its data-formid selector.
        /// </summary>
        public FormDesigner(RemoteWebDriver driver, string folderId, string id, string instanceParamName = "formId", string userId = "admin@company.example",
            string password = "admin") : base(driver, $"?FolderId={folderId}&pageName=List&{instanceParamName}={id}&action=edit", true, userId, password)
        {
            OpenDesigner();
            formId = id;
            rootElement = GetDesignerDialog(By.CssSelector(GetDesignerSelector(formId)));
        }

        private IWebElement FormSurface { get { return rootElement.FindElementSafe(By.ClassName("dp-form-surface")); } }
        private void OpenDesigner(int designerLevel = 0)
        {
            // Clears the designer lock for the given level before waiting for the reload to
            // finish.
            _driver.SkipDesignerLock(designerLevel);
            _driver.WaitReloading();
        }

        /// <summary>
        /// Does nothing for a null surface or one with no children, so an empty surface is not
        /// saved again.
        /// </summary>
        public void ClearFormSurface(FormSurface formSurface)
        {
            if (formSurface != null)
            {
                IFormComponent[] comps = formSurface.RootContainer.Children;
                var count = comps.Count();
                if (count != 0)
                {
                    // Iterates over a copied list so that removing children does not change the
                    // sequence being enumerated. If the root is not an IFormContainerEx, nothing
                    // is removed but the surface is still saved.
                    foreach (IFormComponent comp in new List<IFormComponent>(formSurface.RootContainer.Children))
                    {
                        IFormContainerEx container = formSurface.RootContainer as IFormContainerEx;
                        if (container != null)
                        {
                            container.RemoveChild(comp);
                        }
                    }

                    // Saving needs the element registration, which is fetched by the surface's
                    // RegistrationId.
                    ElementRegistration registration = new ORM<ElementRegistration>().Fetch(formSurface.RegistrationId, false, false);
                    formSurface.SaveSurface(registration);
                }
            }
        }

        /// <summary>
        /// Unlike ClearFormSurface, this always fetches the registration and saves, even when the
        /// root container cannot remove children.
        /// </summary>
        public void RemoveComponentFromSurface(FormSurface formSurface, IFormComponent component)
        {
            IFormContainerEx container = formSurface.RootContainer as IFormContainerEx;
            if (container != null)
            {
                container.RemoveChild(component);
            }
            ElementRegistration registration = new ORM<ElementRegistration>().Fetch(formSurface.RegistrationId, false, false);
            formSurface.SaveSurface(registration);
        }

        public IFormComponent[] GetAllChildren(FormSurface formSurface)
        {
            return formSurface.RootContainer.Children;
        }

        /// <summary>
        /// Reads the configuration data stored under formId itself and checks the control names
        /// found in it.
        /// </summary>
        public void AssertControlsInForm(AbstractUserContext userContext, string formId, string[] expectedControls, bool expected = true)
        {
            bool isAssert = false;
            WaitUntil(() => {
                byte[] data = ConfigurationStorageService.Instance.GetConfigurationData(userContext, formId);
                FormSurface fs = FormSurfaceHelpers.ReadSurface(data, formId);
                string[] actualControls = FormSurfaceHelpers.GetAllControls(fs);
                // The check passes when whether every expected control is present equals expected.
                // For example, with expected {"a","b"} and actual {"a"}, one control is missing,
                // which gives false == true, so the check fails; with expected=false the same data
                // passes.
                return isAssert = expectedControls.Except(actualControls).Count() == 0 == expected;
            }, TimeSpan.FromSeconds(20));

            // isAssert holds the result of the last poll, so the assertion reports the final state
            // seen within the 20 seconds.
            FrameworkUnitTestAssertion.Assert(isAssert, "Fail: Form does not get save after clicking on SAVE button");
        }

        private QuickAddPanel quickAddPanel = null;
        /// <summary>
        /// Created lazily, so the same panel instance is shared by every call on this designer.
        /// </summary>
        public QuickAddPanel QuickAddPanel { get { if (quickAddPanel == null) quickAddPanel = new QuickAddPanel(this); return quickAddPanel; } }

        /// <summary>
        /// T must have a constructor that takes this page and the component id, or the reflection
        /// call throws.
        /// </summary>
        public virtual T GetContainerById<T>(string componentId) where T : BaseSubPage
        {
            return (T)Activator.CreateInstance(typeof(T), new object[] { this, componentId });
        }

        public void EnsureButtonPanelVisibility(bool isVisible, string cancelButton = null, string okButton = null)
        {
            IWebElement buttonPanel = null;
            WaitUntil(() =>
            {
                buttonPanel = FormSurface.FindElementSafe(By.ClassName("button_panel_holder"));
                // Polls up to 3 seconds for the panel's presence to match isVisible; buttonPanel
                // keeps whatever the last lookup found.
                return buttonPanel != null == isVisible;
            }, TimeSpan.FromSeconds(3));

            if (isVisible)
            {
                FrameworkUnitTestAssertion.AssertNotNull(buttonPanel, "Button panel is not displayed after setting Show Button Panel as true");
                IWebElement[] allButtons = buttonPanel?.FindElements(By.ClassName("dp-composite-button-panel__button")).ToArray();
                // Button captions are compared without regard to case, and only the captions that
                // are supplied are checked.
                if (!string.IsNullOrEmpty(cancelButton))
                    FrameworkUnitTestAssertion.Assert(allButtons.FirstOrDefault(s => s.Text.Equals(cancelButton, StringComparison.OrdinalIgnoreCase)) != null, "Cancel button is not displayed in button panel");

                if (!string.IsNullOrEmpty(okButton))
                    FrameworkUnitTestAssertion.Assert(allButtons.FirstOrDefault(s => s.Text.Equals(okButton, StringComparison.OrdinalIgnoreCase)) != null, "Ok button is not displayed in button panel");
            }
            else
            {
                FrameworkUnitTestAssertion.AssertIsNull(buttonPanel, "Button panel is still displayed even after setting Show Button Panel as false");
            }
        }

        public void AddDataFlow(string name, string flowName, string []flowInputs = null, string []flowOutputs = null)
        {
            // The Data Flows editor is reached by expanding the "Form Rules" and "Legacy" sections
            // first.
            RightSideBar.Properties.Expand("Form Rules", "Legacy");
            LinkArrayEditor flowDataEditor = RightSideBar.Properties.GetEditorByDataLabel<LinkArrayEditor>("Data Flows");
            flowDataEditor.Add();

            PropertyGridDialog dataFlowDialog = new PropertyGridDialog(this, "Add Data Flows");
            StringEditor flowDataNameValue = dataFlowDialog.PropertyGrid.GetEditorByDataPath<StringEditor>("Flow Data", "FlowName");
            flowDataNameValue.Text = name;
            FrameworkUnitTestAssertion.Assert(flowDataNameValue.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation does not remove from the data flow name property.");

            SelectElementRegistrationEditor dataFlowEditor = dataFlowDialog.PropertyGrid.GetEditorByDataPath<SelectElementRegistrationEditor>("Flow Data", "FlowId");
            dataFlowEditor.CreatePickOrEditEntity(EntityAction.Pick, ElementType.Flow, flowName);

            var updateInputDataEditor = dataFlowDialog.PropertyGrid.GetEditorByDataPath<UpdateRuleDataTriggerEditor>("Flow Data", "UpdateRuleDataTrigger");
            // Triggers the update of the flow's input and output data after the flow is picked,
            // before the inputs and outputs are filled in.
            updateInputDataEditor.UpdateInput();

            if (flowInputs != null)
            {
                LinkArrayEditor flowInputEditor = dataFlowDialog.PropertyGrid.GetEditorByDataPath<LinkArrayEditor>("Flow Data", "FlowInputs");
                // Inputs are matched to rows by position: flowInputs[0] fills row 0, and so on,
                // each in its own "Edit Flow Inputs" dialog.
                for (int i = 0; i < flowInputs.Length; i++)
                {
                    flowInputEditor.Edit(i);
                    WaitUntilSpinnerGone();
                    PropertyGridDialog propertyGridDialog = new PropertyGridDialog(this, "Edit Flow Inputs");
                    ComboEditor htmlEditor = propertyGridDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>("Input Data", "InputTypeForHTMLPortal");
                    htmlEditor.ClickOnDropDownButton();
                    htmlEditor.SelectItem("Form Component");

                    ComboEditor formDataEditor = propertyGridDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>("Input Data", "FormDataNameForHtmlPortal");
                    // Checks that the required-field validation is shown before a value is chosen,
                    // then checks that it disappears once a value is selected.
                    FrameworkUnitTestAssertion.Assert(formDataEditor.Validation.HasValidationWithMessage("Form Data Name must be supplied"), "Fail: Expected validation is not displayed on 'Form Data Name' editor when adding data flow and no value is selected.");
                    formDataEditor.ClickOnDropDownButton();
                    formDataEditor.SelectItem(flowInputs[i]);
                    FrameworkUnitTestAssertion.Assert(formDataEditor.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation is still displayed on 'Form Data Name' editor after passing value to it when adding data flow.");
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                }
            }

            if (flowOutputs != null)
            {
                LinkArrayEditor flowOutputEditor = dataFlowDialog.PropertyGrid.GetEditorByDataPath<LinkArrayEditor>("Flow Data", "FlowOutputs");
                for (int i = 0; i < flowOutputs.Length; i++)
                {
                    flowOutputEditor.Edit(i);
                    WaitUntilSpinnerGone();
                    PropertyGridDialog propertyGridDialog = new PropertyGridDialog(this, "Edit Flow Outputs");
                    StringEditor formDataName = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Form Data Name");
                    // The existing name is cleared before typing, so the row ends up holding only
                    // the new value.
                    formDataName.Clear();
                    formDataName.Text = flowOutputs[i];
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                }
            }

            // The outer dialog is submitted only after every input and output dialog has been
            // submitted.
            dataFlowDialog.SubmitValueOnPropertyGrid();
            WaitUntilSpinnerGone();
            dataFlowDialog.IsDialogClosed();
        }
        /// <summary>
        /// Uses two lookups: the element registration by formId, then the configuration data under
        /// that registration's ComponentRegistrationId.
        /// </summary>
        public FormSurface GetFormSurface(string formId)
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();
            ElementRegistration registration = ((IBaseEntityService<ElementRegistration>)ConfigurationStorageService.Instance).GetByID(context, formId);
            byte[] data = ConfigurationStorageService.Instance.GetConfigurationData(context, registration.ComponentRegistrationId);
            return FormSurfaceHelpers.ReadSurface(data, registration.ComponentRegistrationId);
        }
    }

    public class QuickAddPanel : BaseSubPage
    {
        IWebElement quickAddPanelDialog = null;
        IWebElement quickAddPanelInfo = null;
        IWebElement textbox = null;

        public QuickAddPanel(BasePage page) : base(page)
        {

        }

        /// <summary>
        /// Each cached element is looked up again when it is null or stale, which keeps the
        /// references valid across page re-renders.
        /// </summary>
        private IWebElement QuickAddPanelDialog { get { if (quickAddPanelDialog == null || quickAddPanelDialog.IsStale()) quickAddPanelDialog = FindElementByCss("#quickAddPanel", false, 5); return quickAddPanelDialog; } }
        private IWebElement QuickAddPanelInfo { get { if (quickAddPanelInfo == null || quickAddPanelInfo.IsStale()) quickAddPanelInfo = FindElementByCss("#quickAddPanel_info", false, 5); return quickAddPanelInfo; } }
        private IWebElement TextBox { get { if (textbox == null || textbox.IsStale()) textbox = FindElementByCss(QuickAddPanelDialog, "input[type=text]", false); return textbox; } }

        /// <summary>
        /// Reads the input's value attribute, which holds the typed content.
        /// </summary>
        public string Text { get { return TextBox.GetAttribute("value"); } set { SetValue(value); } }

        /// <summary>
        /// Clears and types again until the value read back equals the requested one, inside a
        /// wrapper that guards against stale elements.
        /// </summary>
        private void SetValue(string value)
        {
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    var quickAddDialog = FindElementByCss(QuickAddPanelDialog, "input[type=text]");
                    TextBox.Clear();
                    TextBox.SendKeys(value);
                    return Text == value;
                });
            });
        }

        public bool IsLoaded() { return QuickAddPanelDialog != null; }
        /// <summary>
        /// Does nothing when the info area or the button is absent.
        /// </summary>
        public void DoEnter() { QuickAddPanelInfo?.FindElementSafe(By.Id("quickAddPanel_enter"))?.Click(); }
        public void DoShiftEnter() { QuickAddPanelInfo?.FindElementSafe(By.Id("quickAddPanel_shift_enter"))?.Click(); }
    }
}
