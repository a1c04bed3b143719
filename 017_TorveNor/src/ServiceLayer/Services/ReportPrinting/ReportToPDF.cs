/*
 * Defines a flow step whose configuration hinges on the GetOnRuntime switch. With the switch off,
 * the report and folder are stored properties, and ReportId is validated as required. With it on,
 * those properties are hidden and the step declares two string inputs instead. Changing the switch
 * notifies listeners about both GetOnRuntime and InputData. The step declares a single Done
 * outcome carrying a FileData named ReportPDFFile.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.ReportPrinting
{
	[Writable]
	[ValidationRules]
	public class ReportToPDF : ISyncStep, IDataConsumer, IDataProducer, INotifyPropertyChanged, IValidationSource
	{
		[WritableValue]
		private bool getOnRuntime = false;
		
        [PropertyClassification(0, "Configure by inputs", new string[] { "Configuration"})]
		public bool GetOnRuntime
		{
			get { return getOnRuntime; }
			set 
			{ 
				getOnRuntime = value;
				OnPropertyChanged("GetOnRuntime");
				// InputData is computed from GetOnRuntime, so its change must be announced too, or
				// a bound editor would keep showing the old input list.
				OnPropertyChanged("InputData");
			}
		}
		[WritableValue]
		private string reportId;

		[PropertyHiddenByValue("GetOnRuntime", true, true)]
        [PropertyClassification(1, "Report", new string[] { "Configuration" })]
		[ElementRegistrationPickerEditor(ElementType.Report, "Pick Report")]
		public string ReportId
		{
			get { return reportId; }
			set 
			{ 
				reportId = value;
				OnPropertyChanged(nameof(ReportId));
			}
		}

		[WritableValue]
		private string folderId;

		[PropertyHiddenByValue("GetOnRuntime", true, true)]
        [PropertyClassification(2, "Folder", new string[] { "Configuration" })]
        [FolderPickerEditor()]
		public string FolderId
		{
			get { return folderId; }
			set 
			{
                folderId = value;
                OnPropertyChanged(nameof(FolderId));
			}

		}

        /// <summary>
        /// Returns a new array on each read, with Report Id before Folder Id when GetOnRuntime is
        /// true, or an empty array otherwise.
        /// </summary>
        public DataDescription[] InputData {
			get
			{
				if (GetOnRuntime)
				{
					DataDescription[] inputs =
					{
					    new DataDescription(typeof(string), "Report Id"),
					    new DataDescription(typeof(string), "Folder Id")
					};
					return inputs;
				}
				return new DataDescription[] { };
			}
		}

		public ResultData Run(StepStartData data)
		{
			
			

			return new ResultData();
		}

		public OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
                OutcomeScenarioData[] outcomeScanarios = {
                    new OutcomeScenarioData("Done", new []{new DataDescription((QuameVex)typeof(FileData), "ReportPDFFile")})
				};
                
				return outcomeScanarios;
			}
		}

        #region INotifyPropertyChanged implementations
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, no event is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region IValidationSource Members

        /// <summary>
        /// Only ReportId is checked, and only while GetOnRuntime is false. Null and empty both
        /// count as missing, and FolderId may stay empty. The issue is Fatal and tied to the
        /// ReportId property, and an empty array means no problems.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> retVal = new List<ValidationIssue>();
            if (!GetOnRuntime)
            {
				if (string.IsNullOrEmpty(ReportId))
				{ 
					retVal.Add(new ValidationIssue(this, "Report is required", "Report is not provided", BreakLevel.Fatal, "ReportId")); 
				}
            }
            return retVal.ToArray();
        }

        #endregion
    }
}
