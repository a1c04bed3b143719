/*
 * Replaces a folder's actions with a fixed set of test actions covering each kind of input: a
 * bool, five string text types, two ints, two URL openers and three selection styles. Each input
 * action receives the current value of a field on this instance and a callback that stores the
 * user's answer back in that field. The next call to GetFolderActions therefore shows that answer
 * as the current value. The values live on the instance, so answers last only as long as this
 * behaviour object is reused.
 */
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.Collections.Generic;

namespace JaltaTec.UnitTests.Web.PageModels.ActionHandler
{
    class ActionHandlerTestFolderBehaviour : DefaultFolderBehavior
    {
        /// <summary>
        /// folder, proposedActions and types are never read. The array is built anew on each call
        /// and holds only the actions listed below, so the base behaviour's default actions do not
        /// appear.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> actionTypes = new List<BaseActionType>();

            actionTypes.Add(new GetBoolAction(
                    "Test Bool Action",
                    "For Testing Bool Action",
                    SetBoolValue,
                    "Test Bool Action",
                    string.Empty,
                    this.boolActionValue));

            // All five string actions share SetStringValue and stringValue, so an answer given
            // through one becomes the starting value of all of them on the next listing. They
            // differ only in title, description and GetTextType.
            actionTypes.Add(new GetStringAction(
                    "Test String Action - ShortTextType",
                    "For Testing String Action of ShortTextType",
                    SetStringValue,
                    "String Action Handler",
                    string.Empty,
                    this.stringValue,
                    GetTextType.ShortText));

            actionTypes.Add(new GetStringAction(
                    "Test String Action - LongTextType",
                    "For Testing String Action of LongTextType",
                    SetStringValue,
                    "String Action Handler",
                    string.Empty,
                    this.stringValue,
                    GetTextType.LongText));

            actionTypes.Add(new GetStringAction(
                    "Test String Action - HTMLTextType",
                    "For Testing String Action of HTMLTextType",
                    SetStringValue,
                    "String Action Handler",
                    string.Empty,
                    this.stringValue,
                    GetTextType.HTMLText));

            actionTypes.Add(new GetStringAction(
                    "Test String Action - PasswordTextType",
                    "For Testing String Action of PasswordTextType",
                    SetStringValue,
                    "String Action Handler",
                    string.Empty,
                    this.stringValue,
                    GetTextType.Password));

            actionTypes.Add(new GetStringAction(
                    "Test String Action - RequiredTextType",
                    "For Testing String Action of RequiredTextType",
                    SetStringValue,
                    "String Action Handler",
                    string.Empty,
                    this.stringValue,
                    GetTextType.RequiredText));

            // Answers are stored in intActionValue, which starts at 0.
            actionTypes.Add(new GetIntAction(
                    "Get Int Action",
                    "For Testing Get Int Action",
                    SetIntValue,
                    "Get Int Action",
                    "Set Value",
                    this.intActionValue));

            // This overload takes an extra string.Empty before the callback and two numbers after
            // the current value. The field starts at 5, the first of those numbers.
            actionTypes.Add(new GetIntAction(
                    "Get Int Action With Min And Max Value",
                    "For Testing Get Int Action With Min And Max Value",
                    string.Empty,
                    SetIntValueWithMinAndMax,
                    "Get Int Action With Min And Max Value",
                    "Set Value",
                    this.intActionWithMinAndMaxValue,
                    5,
                    15));

            // Uses the three-argument form with a fixed absolute address and no flags.
            actionTypes.Add(new OpenUrlAction(
                    "Open Absolute Url Test",
                    "For Testing Open Url Action",
                    "https://www.google.com"));

            // Holds only a query string, with no scheme, host or path. It is passed below together
            // with two boolean flags that OpenUrlAction interprets.
            string url = "?FolderId=3347c0c1-c230-11e8-b124-e0d55e9239a6&pageName=DisplayAttributeTestPage";

            actionTypes.Add(new OpenUrlAction(
                    "Open Relative Url Only",
                    "For Testing Open Url Action",
                    url,
                    true,
                    false));


            // The three selection actions differ only in title and MakeSelectionType. They share
            // ChangeSelection, selectedOption and options, and each initializer sets
            // ActionDisplayType.ActionHandlerWithoutButton with a process button labelled Select.
            actionTypes.Add(new AddStringSelectionAction(
                    "Make Selection: RadioGroup",
                    "For testing 'AddStringSelectionAction'",
                    "Make Selection",
                    ChangeSelection,
                    MakeSelectionType.RadioGroup,
                    "Make Selection",
                    "Select Vehicle",
                    this.selectedOption,
                    options,
                    false)
            { DisplayType = ActionDisplayType.ActionHandlerWithoutButton, ProcessButtonText = "Select"});

            actionTypes.Add(new AddStringSelectionAction(
                    "Make Selection: ListBox",
                    "For testing 'AddStringSelectionAction'",
                    "Make Selection",
                    ChangeSelection,
                    MakeSelectionType.ListBox,
                    "Make Selection",
                    "Select Vehicle",
                    this.selectedOption,
                    options,
                    false)
            { DisplayType = ActionDisplayType.ActionHandlerWithoutButton, ProcessButtonText = "Select" });

            actionTypes.Add(new AddStringSelectionAction(
                    "Make Selection: DropDown",
                    "For testing 'AddStringSelectionAction'",
                    "Make Selection",
                    ChangeSelection,
                    MakeSelectionType.DropDown,
                    "Make Selection",
                    "Select Vehicle",
                    this.selectedOption,
                    options,
                    false)
            { DisplayType = ActionDisplayType.ActionHandlerWithoutButton, ProcessButtonText = "Select" });

            return actionTypes.ToArray();
        }

        /// <summary>
        /// Stays null until a string action is answered, so the string actions first show null as
        /// their current value.
        /// </summary>
        private string stringValue = null;

        private void SetStringValue(AbstractUserContext userContext, string entityID, string answer)
        {
            this.stringValue = answer;
        }
        /// <summary>
        /// Static fields are initialized before instance fields, so options[1] is available to the
        /// initializer below, which makes Train the first selection.
        /// </summary>
        private static string[] options = new string[] { "Bus", "Train", "Flight", "Space Ship" };
        private string selectedOption = options[1];

        private void ChangeSelection(AbstractUserContext userContext, string entityID, string answer)
        {
            this.selectedOption = answer;
        }

        /// <summary>
        /// The callbacks ignore userContext and entityID, so each value is shared rather than kept
        /// per entity.
        /// </summary>
        private bool boolActionValue = false;
        private void SetBoolValue(AbstractUserContext userContext, string entityID, bool answer)
        {
            this.boolActionValue = answer;
        }

        private int intActionValue = 0;
        private void SetIntValue(AbstractUserContext userContext, string entityID, int answer)
        {
            this.intActionValue = answer;
        }

        private int intActionWithMinAndMaxValue = 5;
        private void SetIntValueWithMinAndMax(AbstractUserContext userContext, string entityID, int answer)
        {
            this.intActionWithMinAndMaxValue = answer;
        }
    }
}
