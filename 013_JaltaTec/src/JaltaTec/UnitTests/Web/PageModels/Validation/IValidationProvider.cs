/*
 * Contract for reading validation state through Selenium elements. It covers fatal, warning and
 * valid messages, required-field checks, tooltips, and assertions on validation styling. Most
 * queries accept an optional nullable TimeSpan timeout, while some take an int instead.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Validation
{
    public interface IValidationProvider
    {
        bool IsStale();
        /// <summary>
        /// The timeout here is an int with a default of 10, unlike the nullable TimeSpan used by
        /// most other members.
        /// </summary>
        bool HasValidations(int timeout = 10);
        bool HasFatalValidations();
        bool HasWarningValidations(TimeSpan? timeout = null);
        bool HasValidationWithMessage(string validationMessage, TimeSpan? timeout = null, string controlName = null);
        string[] GetAllFatalValidations(TimeSpan? timeout = null);
        void AssertFatalValidationsCount(int count, string failMessage);
        string[] GetAllWarningValidations(TimeSpan? timeout = null);
        void AssertWarningValidationsCount(int count, string failMessage);
        string[] GetAllValidMessages(TimeSpan? timeout = null);
        bool HasValidMessage(string validMessage, TimeSpan? timeout = null, string controlName = null);
        string[] GetAllIssues(TimeSpan? timeout = null);
        IWebElement GetValidationHolder();
        bool HasRequiredValidation(string dataName, string controlName = null);
        string GetValidationToolTipId();
        IWebElement GetValidationContainer(TimeSpan? timeout);
        void RefereshValidationHolder();
        string[] GetValidationTexts(string className, TimeSpan? timeout);
        bool WaitUntilAllValidationsGone(int timeout = 5);
        /// <summary>
        /// Styling checks take ValidationOutline and ValidationDisplay from the Controls namespace,
        /// with colors passed as strings.
        /// </summary>
        void AssertCustomValidation(ValidationOutline outline, ValidationDisplay display, string borderColor, string backgroundColor);
        void AssertBackgroundAndBorderColor(ValidationOutline outline, string borderColor, string backgroundColor);
        void AssertToolTip(ValidationDisplay display);
    }
}
