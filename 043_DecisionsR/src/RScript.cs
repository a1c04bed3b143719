/*
 * Defines the exportable, persisted R script entity: the uploaded script bytes, the names of its
 * string inputs and where to find the R executable. RScriptLocation chooses between the
 * module-wide path in RModuleSettings and CustomRPath. RScriptPath resolves that choice and caches
 * the result on the instance. ExecuteRScriptStep reads ScriptFile, RScriptPath and Inputs when it
 * loads the script by RScriptId. Setters raise PropertyChanged so editors can refresh. Validation
 * reports a missing file, and a missing custom path when Custom is selected, as fatal issues.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Decisions.R
{
	[ExportableAttribute]
	[Writable]
	public class RScript : AbstractFolderEntity, IValidationSource, INotifyPropertyChanged
	{
		[WritableValue]
		[ORMPrimaryKeyField]
		string rScriptId;
		[PropertyHidden]
		public string RScriptId
		{
			get
			{
				return rScriptId;
			}
			set
			{
				rScriptId = value;
			}
		}

		[WritableValue]
		[ORMField]
		byte[] scriptFile;
		[ExcludeInDescription]
		[PropertyClassification(new string[] { "R" }, "File", 3)]
		public byte[] ScriptFile
		{
			get
			{
				return scriptFile;
			}
			set
			{
				scriptFile = value;
				OnPropertyChanged("ScriptFile");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Notifies the NotifyPropertyChanged about a PropertyChanged event.
		/// </summary>
		/// <param name="propertyName">The property that changed.</param>
		protected void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null) PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		[WritableValue]
		[ORMField]
		RScriptLocation rScriptLocation;
		[PropertyClassification(new[] { "R" }, "RScript Location", 1)]
		public RScriptLocation RScriptLocation
		{
			get => rScriptLocation;
			set
			{
				rScriptLocation = value;
				OnPropertyChanged("RScriptLocation");
			}
		}

		[PropertyClassification(new[] { "R" }, "Path", 2)]
		[PropertyHiddenByValue("RScriptLocation", RScriptLocation.Custom, false)]
		public string CustomRPath
		{
			get => customRPath;
			set
			{
				customRPath = value;
				OnPropertyChanged("CustomRPath");
			}
		}
		[WritableValue]
		[ORMField(typeof(ORMXmlSerializedFieldConverter))]
		string[] inputs;
		[WritableValue]
		[ORMField]
		string customRPath;


		/// <summary>
		/// Not persisted; it holds the resolved executable path after the first read.
		/// </summary>
		string rScriptPath;
		[PropertyHidden]
		public string RScriptPath
		{
			get
			{
				// The first non-empty result is kept, so later changes to the location, the custom
				// path or the module setting do not affect this instance.
				if (string.IsNullOrEmpty(rScriptPath))
				{
					if (RScriptLocation == RScriptLocation.Default)
					{
						RModuleSettings settings = ModuleSettingsAccessor<RModuleSettings>.GetSettings();
						rScriptPath = settings.RPath;
					}
					else
					{
						rScriptPath = CustomRPath;
					}
				}
				return rScriptPath;
			}
		}

		public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
		{
			List<BaseActionType> newActions = new List<BaseActionType>();
			if (base.GetActions(userContext, types) != null)
				newActions.AddRange(base.GetActions(userContext, types));
			newActions.Add(new EditEntityAction(typeof(RScript), $"Edit Script", ""));

			return newActions.ToArray();
		}

		[PropertyClassification(new[] { "R" }, "Inputs", 4)]
		public string[] Inputs
		{
			// Never returns null, so callers can enumerate the inputs without checking.
			get => inputs ?? new string[0];
			set
			{
				inputs = value;
				OnPropertyChanged("Inputs");
			}
		}

		/// <summary>
		/// Both checks are independent, so a script can report two fatal issues at once.
		/// </summary>
		public ValidationIssue[] GetValidationIssues()
		{
			List<ValidationIssue> issues = new List<ValidationIssue>();
			if (ScriptFile == null)
			{
				issues.Add(new ValidationIssue(this, "File is required.", "", BreakLevel.Fatal, "ScriptFile"));
			}
			if (RScriptLocation == RScriptLocation.Custom && string.IsNullOrEmpty(CustomRPath))
			{
				issues.Add(new ValidationIssue(this, "R path is required.", "", BreakLevel.Fatal, "CustomRPath"));
			}
			return issues.ToArray();
		}
	}


	/// <summary>
	/// Default uses the module setting; Custom uses CustomRPath.
	/// </summary>
	public enum RScriptLocation
	{
		Default,
		Custom
	}
}
