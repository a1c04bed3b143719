/*
 * Defines an abstract form button that starts a flow, chosen either directly through FlowID or
 * indirectly by reading a flow id from form data. When FlowType is FlowReference and DataName is
 * filled, InputData declares a string input under that name, and ConsumeData copies the matching
 * value into FlowID. GetElementUsages then reports whatever FlowID holds as a flow dependency.
 * Window reuse, window closing and the CSS class are view settings, most of them marked
 * ClientOption.
 */
using System;
using System.Collections.Generic;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace Welnotec.Components
{
    public abstract partial class BaseStartFlowButton<T> : ContentBase<T>, ISilverFormDataConsumer, IDataConsumer, IElementLinkProvider
    {
        private string dataName;
        private bool runInSameWindow;
        private string cssClass;

        /// <summary>
        /// Starts at the enum's zero value, default(StartFlowType), until the designer sets it.
        /// </summary>
        StartFlowType flowType = default(StartFlowType);
        
        [WritableValue, PropertyClassification(100, "Flow Type", new string[] { "Common Properties" })]
        public StartFlowType FlowType
        {
            get { return flowType; }
            set{
                flowType = value;
                OnPropertyChanged(nameof(FlowType));
            }
        }

        /// <summary>
        /// Filled either by the designer picker or by ConsumeData; because it is an auto-property,
        /// no change notification is raised when ConsumeData overwrites it.
        /// </summary>
        [WritableValue, PropertyClassification(101, "Select Flow", new string[] { "Common Properties" }), PropertyHiddenByValue("FlowType", StartFlowType.DirectReference), ElementRegistrationPickerEditor(ElementType.Flow)]
        public string FlowID { get; set; }

        [ClientOption, WritableValue, PropertyClassification(102, "Flow ID Data Name", new string[] { "Common Properties" }), PropertyHiddenByValue("FlowType", StartFlowType.FlowReference)]
        public override string DataName
        {
            get { return dataName; }
            set
            {
                dataName = value;
                OnPropertyChanged(nameof(DataName));
            }
        }

        [ClientOption, WritableValue, PropertyClassification(1, "Reuse Window", new string[] { "View" }) ]
        public bool RunInSameWindow
        {
            get { return runInSameWindow; }
            set
            {
                runInSameWindow = value;
                OnPropertyChanged(nameof(RunInSameWindow));
            }
        }

        [ClientOption, WritableValue, PropertyClassification(2, "Close Current Window", new string[] { "View" }), PropertyHiddenByValue("RunInSameWindow", true, true)]
        public bool CloseExistingWindow { get; set; }

        /// <summary>
        /// Returns a single Flow usage when FlowID has non-whitespace text; a blank or
        /// whitespace-only id yields null rather than an empty array, so callers must check for
        /// null.
        /// </summary>
        public ElementUsageData[] GetElementUsages()
        {
            if (!string.IsNullOrWhiteSpace(FlowID))
                return new[]
                {
                    new ElementUsageData { ToEntityId = FlowID, Role = ElementUsageRole.Flow }
                };
            return null;
        }

        [WritableValue, PropertyClassification(-5, "Css Class", new string[] { "View" }), SelectStringEditor(nameof(CssClassList))]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged(nameof(CssClass));
            }
        }

        public object ConsumeDataReturnValue { get; set; }

        /// <summary>
        /// With FlowReference the flow to start is the id found in the form data under DataName.
        /// </summary>
        public void ConsumeData(IDictionary<string, object> data)
        {
            // All four conditions must hold, otherwise FlowID is left untouched. The value is cast
            // with as, so a non-string entry such as the number 42 sets FlowID to null instead of
            // throwing.
            if (FlowType == StartFlowType.FlowReference && !string.IsNullOrEmpty(DataName) && data != null && data.ContainsKey(DataName))
                FlowID = data[DataName] as string;
        }

        public DataDescription[] InputData
        {
            get
            {
                // Mirrors the ConsumeData guard without the data check, so the single string input
                // is declared exactly when ConsumeData can use it; otherwise the property returns
                // null, not an empty array.
                if (!string.IsNullOrEmpty(DataName) && FlowType == StartFlowType.FlowReference)
                    return new[] { new DataDescription(typeof(string), dataName, false, false, true) };
                return null;
            }
        }
    }
}
