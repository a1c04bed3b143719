/*
 * Wraps the entity builder panel as a fluent page model. The constructor looks up the pick and
 * define buttons and the clear link by id once. Each action method returns the same instance, so
 * tests can chain steps such as picking an entity and then clicking the pick button. Lookups
 * inside the panel go through GetView, which queries the grid container again on every call.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;

namespace JaltaTec.UnitTests.Web.Editors
{
    public class EntityBuilderPage : BaseSubPage
    {
        public IWebElement PickButton;
        public IWebElement DefineButton;
        public IWebElement ClearLink;

        /// <summary>
        /// The three controls are looked up here at construction, so the panel must already be on
        /// screen when this object is created.
        /// </summary>
        public EntityBuilderPage(RemoteWebDriver webDriver) : base(webDriver)
        {
            PickButton = WaitableDriver.GetElementById("entitybuilder_pick");
            DefineButton = WaitableDriver.GetElementById("entitybuilder_define");
            ClearLink = WaitableDriver.GetElementById("entitybuilder_clear");
        }

        /// <summary>
        /// Returns the grid container that scopes every picker and text box lookup below; it is
        /// fetched fresh each time rather than kept in a field.
        /// </summary>
        public IWebElement GetView()
        {
            return WaitableDriver.GetElementByCssSelector(".entitybuilder-grid");
        }

        internal EntityBuilderPage Pick(string entityName)
        {
            WebElementHelper.SelectEntityPickerItem(WaitableDriver, GetView(), entityName);

            return this;
        }

        internal EntityBuilderPage ClickPickButton()
        {
            this.PickButton.Click();

            return this;
        }

        internal EntityBuilderPage ClickDefineButton()
        {
            this.DefineButton.Click();

            return this;
        }

        internal EntityBuilderPage ClickClearLink()
        {
            this.ClearLink.Click();

            return this;
        }

        /// <summary>
        /// Types each pair's OutputValue, converted with ToString, into the text box matched by the
        /// pair's Name, in array order. An empty array types nothing and still returns this.
        /// </summary>
        internal EntityBuilderPage Define(DataPair[] data)
        {
            foreach (var kv in data)
            {
                WebElementHelper.SendKeysToPropertyEditorTextBox(WaitableDriver, GetView(), kv.Name,
                    kv.OutputValue.ToString());
            }

            return this;
        }
        
        /// <summary>
        /// Finds the dialog by a title built from the count, so it must match exactly what the page
        /// shows; the default 1 gives "1 validation break(s)".
        /// </summary>
        internal EntityBuilderPage EnsureValidationMessage(int validationIssuesNumber = 1)
        {
            WebElementHelper.GetDialogByTitle(WaitableDriver, $"{validationIssuesNumber} validation break(s)");
            
            return this;
        }
        /// <summary>
        /// Reads the value attribute of the input whose data-path contains dataPathPart and
        /// requires an exact, case-sensitive match, putting the actual value into the failure
        /// message.
        /// </summary>
        internal EntityBuilderPage EnsurePropertyEditorTextValue(string dataPathPart, string expectedValue)  
        {
            IWebElement propertyEditorTextField = WebElementHelper.GetPropertyEditorTextInput(WaitableDriver, GetView(), dataPathPart);
            FrameworkUnitTestAssertion.Assert(string.Equals(propertyEditorTextField.GetAttribute("value"), expectedValue),
                "PropertyEditor [data-path*='{0}'] has a different value: '{1}'", 
                dataPathPart,
                propertyEditorTextField.GetAttribute("value"));
            
            return this;
        }
    }
}
