/*
 * Base for form components that take named input data and map each name to a flow data name.
 * InputData holds the input descriptions and is reloaded from configuration storage when the
 * registration is refreshed. PropertyMappings holds pairs whose OutputValue is the flow name. The
 * refresh rebuilds the pairs from the input and output descriptions and keeps names already
 * mapped. The context provider exposes the pairs for editing, saving writes them back, and
 * GetFlowDataName renames the descriptions exposed through IDataConsumer.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Form.JSBased
{
    public abstract class JSBasedFormComponent : JSBasedComponent, ISilverFormDataConsumer
    {
        private DataPair[] propertyMappings;



        private FormInputDataDescription[] inputData;
        /// <summary>
        /// Skips null entries and null descriptions, and renames each remaining description to its
        /// mapped flow name.
        /// </summary>
        DataDescription[] IDataConsumer.InputData => InputData?.Where(i => i != null).Select(i =>
        {
            var d = i.GetDataDescription();
            if (d != null)
            {
                d.Name = GetFlowDataName(d.Name);
            }
            return d;
        }).Where(i => i != null).ToArray();

        public virtual void ConsumeData(IDictionary<string, object> data)
        {
            
        }

        [WritableValue, PropertyHidden]
        public FormInputDataDescription[] InputData
        {
            // An unset or null-assigned value reads as an empty array.
            get { return inputData ?? new FormInputDataDescription[0]; }
            set { ChangeProperty(ref inputData, value, nameof(InputData)); }
        }

        protected override Properties.IContextProvider UpdateContextProvider(BlenderContextProvider provider)
        {
            var pairs = new List<DataDescription>();
            var added = new List<string>();
            // Inputs come before outputs, so when both share a name, only the first entry is kept
            // and its DisplayName is used.
            foreach (var data in (GetInputDataDescriptions() ?? new DataDescription[0]).Concat(GetOutputDataDescriptions() ?? new DataDescription[0]))
            {
                if (data != null && !string.IsNullOrWhiteSpace(data.Name) &&
                   !added.Contains(data.Name))
                {
                    added.Add(data.Name);
                    pairs.Add(new DataDescription(new QuameVex(typeof(string)), data.Name, false, false, false)
                    {
                        DisplayName = data.DisplayName,
                        Categories = new string[] { "Settings", "Data Mapping" }
                    });
                }
            }


            // PropertyMappings is passed as the data behind these string entries, so each editable
            // field is one mapping.
            var provider2 = SelveNo.GetEditableDynamicObjectContextProvider(pairs.ToArray(), PropertyMappings, true);
            provider2.AfterEditComplete += OnDataMappingEditComplete;

            provider.AddProvider(provider2);
            return base.UpdateContextProvider(provider);
        }

        private void OnDataMappingEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            if(args.Result == EditCompleteType.Saved)
            {
                // If the sender is another type or has no target, the result is null, which the
                // getter reports as an empty array.
                PropertyMappings = (sender as DynamicObjectContextProvider)?.Target?.Data;
            }
        }

        protected override void RefreshRegistrationId()
        {
            var registration = ConfigurationStorageService.GetInternal(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), RegistrationId, false);
            if (registration == null)
            {
                // With no stored registration the inputs are cleared.
                InputData = null;
            }
            else
            {
                InputData = registration.InputData?.Select(d => FormInputDataDescription.Create(d)).ToArray();
            }

            base.RefreshRegistrationId();

            // InputData was replaced above, so this rebuild sees the new inputs.
            var inputs = GetInputDataDescriptions() ?? new DataDescription[0];
            var outputs = GetOutputDataDescriptions() ?? new DataDescription[0];
            var existing = propertyMappings ?? new DataPair[0];
            // Gives one pair per distinct non-blank name and keeps an existing string value,
            // otherwise the name itself. It writes the field directly, not through the setter. For
            // example, existing ("A","X") with names A and B gives ("A","X"),("B","B"), and pairs
            // for names no longer present are dropped.
            propertyMappings = inputs.Concat(outputs).Where(d => d != null && !string.IsNullOrWhiteSpace(d.Name)).Select(d => d.Name).Distinct().Select(n => new DataPair(n, existing.FirstOrDefault(d => d.Name == n)?.OutputValue as string ?? n)).ToArray();
            
        }
        protected virtual DataDescription[] GetOutputDataDescriptions()
        {
            return new DataDescription[0];
        }
        protected virtual DataDescription[] GetInputDataDescriptions()
        {
            // Entries may be null, and callers filter them.
            return InputData?.Select(f => f.GetDataDescription()).ToArray();
        }

        [WritableValue, PropertyHidden]
        public DataPair[] PropertyMappings
        {
            get { return propertyMappings ?? new DataPair[0]; }
            set { ChangeProperty(ref propertyMappings, value, nameof(PropertyMappings)); }
        }

        public string GetFlowDataName(string dataName)
        {
            // For the mapping ("Customer","CustId"), "Customer" gives "CustId". An unmapped or
            // blank value returns the name unchanged.
            var result = PropertyMappings?.FirstOrDefault(d => d.Name == dataName)?.OutputValue as string;
            if (!string.IsNullOrWhiteSpace(result))
            {
                return result;
            }
            return dataName;
        }
        public string GetFlowDataNameReverse(string flowDataName)
        {
            // Inverse of GetFlowDataName: "CustId" gives "Customer". Only string values match, and
            // the first match wins.
            var result = PropertyMappings?.FirstOrDefault(d => d.OutputValue is string && (string)d.OutputValue == flowDataName)?.Name;
            if (!string.IsNullOrWhiteSpace(result))
            {
                return result;
            }
            return flowDataName;
        }

        public IDictionary<string, object> consumedData = null;

        public object ConsumeDataReturnValue { get; set; }
    }
}
