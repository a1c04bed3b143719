/*
 * Validation hooks for a runtime form; of its three methods, only ShowValidationIssues lacks the
 * Obsolete mark.
 */
using System;
using NorbeTix.UI.Forms;
using TorveNor;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverRuntimeFormValidationProvider
    {
        [Obsolete("Won't have any effect.")]
        void RunFormValidation(ISilverFormComponent outcomeComp, string outcomeName, Action<bool> validationCompleted);
        [Obsolete("Won't have any effect.")]
        void RunValidation(string[] paths, FormCustomRule[] rules, Action<bool> validationComplete);

        /// <summary>
        /// Takes the issues to show together with the outcome component they relate to.
        /// </summary>
        void ShowValidationIssues(ISilverFormComponent outcomeComp, ValidationIssue[] issues);
    }
}
