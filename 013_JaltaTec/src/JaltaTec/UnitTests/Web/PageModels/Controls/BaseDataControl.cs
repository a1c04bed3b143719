/*
 * Exposes state checks shared by data-entry controls and built on BaseControl's page and component
 * id. The disabled-value check polls the control's layout element for the
 * "hide-value-of-disabled-control" class.
 */
using System;
using JaltaTec.UnitTests.Web.Extenders;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using SeleniumExtras.PageObjects;
using System.Security.Cryptography;
using OpenQA.Selenium.Support.UI;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public abstract class BaseDataControl : BaseControl
    {
        protected BaseDataControl(BasePage page) : base(page) { }
        protected BaseDataControl(BasePage page, string componentId) : base(page, componentId) { }
        public bool HasRequiredValidation()
        {
            return HasRequiredValidation(DataName, null);
        }
        public bool IsValueHiddenWhenControlIsDisabled()
        {
            bool isValueHidden = false;
            // The lambda stores each check's result in isValueHidden, so the method returns
            // whatever the last poll saw within the three-second window.
            WaitUntil(() => isValueHidden = ControlLayoutElement.HasClass("hide-value-of-disabled-control"), TimeSpan.FromSeconds(3));
            
            return isValueHidden;
        }
    }
}
