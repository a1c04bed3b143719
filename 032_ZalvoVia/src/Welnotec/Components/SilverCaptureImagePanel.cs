/*
 * Describes an image-capture form component to the designer. It offers one outcome, "Image
 * Captured", and declares that this outcome carries a file value named by DataName.
 * RequiredOnOutputs, PossibleOutcomeNames and the explicit ISilverFormDataProducer members read
 * Paths, whose getter returns that constant one-element array, while optional outputs are always
 * empty. OutcomeScenarios turns the required outputs into scenario descriptions, and ProduceData
 * supplies no values.
 */
using System.Collections.Generic;
using System.Linq;

using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer;


using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Core;

namespace Welnotec.Components
{
	public class SilverCaptureImagePanel : ContentBase<object>, ISilverFormOutcomePathProvider, ISilverFormDataProducer, IDataProducer
	{
		string dataName;
		string[] paths;
		string cssClass;
		byte[] internalCapturedImageData;
		[PropertyClassification(3, "Required Outcome Scenarios", new string[] { "Data" })]
		[StringList("OutcomePaths", "no outcome paths")]
		public string[] RequiredOnOutputs
		{
			get
			{
				return this.Paths;
			}
			set
			{
			}
		}

		[PropertyClassification(4, "Optional Outcome Scenarios", new string[] { "Data" })]
		[StringList("OutcomePaths", "no outcome paths")]
		public string[] OptionalOnOutputs
		{
			get
			{
				return new string[0];
			}
			set
			{
			}
		}

		[PropertyHidden]
		public string[] OutcomePaths
		{
			get
			{
				return new string[] { "Image Captured" };
			}
			set
			{
			}
		}

		/// <summary>
		/// Unlike the guarded setters elsewhere, this stores any value, including null, without
		/// comparison and raises DataName on each assignment.
		/// </summary>
		[PropertyClassification(0, "DataName", new string[] { "Data" })]
		[ClientOption]
		[FormDataPickerEditor]
		[WritableValue]
		public override string DataName
		{
			get
			{
				return this.dataName;
			}
			set
			{
				this.dataName = value;
				this.OnPropertyChanged("DataName");
			}
		}

		[PropertyHidden]
		public string[] Paths
		{
			get
			{
				return new[] { "Image Captured" };
			}
			set
			{
				this.paths = value;
			}
		}

		[WritableValue]
		[PropertyClassification(-5, "Css Class", new string[] { "View" })]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
		public string CssClass
		{
			get
			{
				return cssClass;
			}
			set
			{
				cssClass = value;
				OnPropertyChanged("CssClass");
			}
		}

		/// <summary>
		/// This is fixed text shown read-only in the designer.
		/// </summary>
		[PropertyClassification(5, "Note", new string[] { "Data" })]
		[ReadonlyEditor]
		public string Note
		{
			get
			{
				return "Capture Image control only works on secured connection (https) on mobile and is not supported on Safari 10.";
			}
			set
			{
			}
		}

		public OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				List<OutcomeScenarioData> list = new List<OutcomeScenarioData>();
				// Because RequiredOnOutputs comes from Paths, this yields a single scenario,
				// "Image Captured", whose data is described as a FileData value under the current
				// DataName.
				foreach (string path in this.RequiredOnOutputs ?? new string[0])
				{
					list.Add(new OutcomeScenarioData(path, new DataDescription[]
					{
						new DataDescription(typeof(FileData), this.DataName, false, false, false)
					}));
				}
				return list.ToArray();
			}
		}

		string[] ISilverFormDataProducer.RequiredOnOutputs
		{
			get
			{
				return Paths;
			}
			set
			{
				Paths = value;
			}
		}

		string[] ISilverFormDataProducer.OptionalOnOutputs
		{
			get
			{
				return new string[0];
			}
		}

		#region ISilverFormOutcomePathProvider Members

		public string[] PossibleOutcomeNames
		{
			get
			{
				return Paths;
			}
		}

		#endregion

		#region IDataProducer Members

		/// <summary>
		/// Returns a new empty dictionary for any outcome path, so this component contributes no
		/// produced values.
		/// </summary>
		public Dictionary<string, object> ProduceData(string outcomePath)
		{
			return new Dictionary<string, object>();
		}

		#endregion
	}
}
