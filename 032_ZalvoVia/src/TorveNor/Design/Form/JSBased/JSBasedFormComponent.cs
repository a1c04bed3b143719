using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor;
using TorveNor.Design;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form.Controls;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Form.Scenarios;
using TorveNor.Design.Security;
using TorveNor.Design.ConfigurationStorage.Attributes;
using Welnotec.Components;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Services.ContextData;
using Newtonsoft.Json;
#if DESIGN
using TorveNor.Design.ViewModel.ObjectDefinitions;
#endif

namespace TorveNor.Design.Form.JSBased
{
	[Writable()]
	public abstract class JSBasedFormComponent : JSBasedComponent,
		NorbeTix.UI.Core.FormDesignerModel.ISilverFormDataConsumer,
		IDataConsumer
	{
		
		private DataPair[] propertyMappings = null;
		[WritableValue(), PropertyHidden()]
		public DataPair[] PropertyMappings
		{
			get { return this.propertyMappings ?? new DataPair[0]; }
			set { this.ChangeProperty(ref propertyMappings, value); }
		}

		public string GetFlowDataName(string dataName)
		{
			var dp = this.PropertyMappings?.FirstOrDefault(d => d.Name == dataName);
			var stepDataName = dp?.OutputValue as string;
			return string.IsNullOrWhiteSpace(stepDataName) ? dataName : stepDataName;
		}

		public string GetFlowDataNameReverse(string flowDataName)
		{
			var dp = this.PropertyMappings?.FirstOrDefault(d => d.OutputValue is string && (string)d.OutputValue == flowDataName);
			var JSDataName = dp?.Name;
			return string.IsNullOrWhiteSpace(JSDataName) ? flowDataName : JSDataName;
		}

		private FormInputDataDescription[] inputData = null;
		[WritableValue(), PropertyHidden()]
		public FormInputDataDescription[] InputData
		{
			get { return this.inputData ?? new FormInputDataDescription[0]; }
			set { this.ChangeProperty(ref inputData, value); }
		}

		DataDescription[] IDataConsumer.InputData => new DataDescription[0];


		public IDictionary<string, object> consumedData = null;
		public object ConsumeDataReturnValue { get; set; }
		public void ConsumeData(IDictionary<string, object> data)
		{
			var dict = new Dictionary<string, object>();
			foreach (var p in data)
			{
				dict[GetFlowDataNameReverse(p.Key)] = p.Value;
			}

			this.consumedData = dict;
		}



	}
}
