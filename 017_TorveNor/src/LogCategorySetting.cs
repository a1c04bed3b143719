/*
 * Holds one logging category's configuration: its name, the event levels to record, and a flag for
 * a separate file. Setting the name also registers it through Log.CheckAndAddLoggingCategory, and
 * the name editor takes its choices from Log.GetLoggingCategories. CheckLogEventLevelEnabled tests
 * an event's level against the selected levels. GetValidationIssues reports a missing name or an
 * empty level list as fatal.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Validation;
using TorveNor.Utilities;
using Serilog.Events;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor
{
    [DataContract]
    public class LogCategorySetting : IValidationSource {

		private string categoryName;

		public LogCategorySetting() { }

		public LogCategorySetting(string categoryName) {
			this.categoryName = categoryName;
		}
	    [DataMember]
		[SelectStringEditor("AllLoggingCategoriesName", SelectStringEditorType.DropdownList, true)]
		[PropertyClassification("Category Name", 0)]
		public string CategoryName {
			get {
				return categoryName;
			}
			set {
				categoryName = value;
				// Only the setter registers the name; the constructor that takes a name assigns
				// the field directly and skips this call.
				Log.CheckAndAddLoggingCategory(categoryName);
			}
		}

		/// <summary>
		/// These per-level flags go into the data contract but are left out of JSON and hidden in
		/// the editor; CategoryLevels, written to JSON as "Levels", is what
		/// CheckLogEventLevelEnabled reads.
		/// </summary>
		[Newtonsoft.Json.JsonIgnoreAttribute]
		[DataMember]
        [PropertyHidden]
		public bool LogFatal { get; set; }

		[Newtonsoft.Json.JsonIgnoreAttribute]
		[DataMember]
        [PropertyHidden]
		public bool LogError { get; set; }


	
		[Newtonsoft.Json.JsonIgnoreAttribute]
		[DataMember]
        [PropertyHidden]
		public bool LogWarn { get; set; }


		[Newtonsoft.Json.JsonIgnoreAttribute]
		[DataMember]
        [PropertyHidden]
		public bool LogInfo { get; set; }

		[Newtonsoft.Json.JsonIgnoreAttribute]
		[DataMember]
        [PropertyHidden]
		public bool LogDebug { get; set; }


		[EnumList(typeof(LogEventLevel), false)]
		[DataMember]
		[Newtonsoft.Json.JsonProperty("Levels")]
		[PropertyClassification("Levels", 1)]
		public LogEventLevel[] CategoryLevels { get; set; }

		[DataMember]
        [PropertyHidden]
		public bool LogToOwnFileName { get; set; }

		protected string[] AllLoggingCategoriesName {
			get {
				return Log.GetLoggingCategories();
			}
		}

		public override string ToString() {
			return CategoryName;
		}

		public bool CheckLogEventLevelEnabled(LogEvent logEvent) {
			LogEventLevel[] levels = CategoryLevels;

			// No selected levels means no event is enabled. Example: levels {Error, Fatal} enable
			// an Error event but not a Warning one.
			if (levels == null) {
				return false;
			}

			return levels.Any(t => t == logEvent.Level);
		}

		public ValidationIssue[] GetValidationIssues() {
			List<ValidationIssue> issues = new List<ValidationIssue>();

            if (string.IsNullOrEmpty(CategoryName)) {
                issues.Add(new ValidationIssue(this, "CategoryName can not be empty", "", BreakLevel.Fatal, "CategoryName"));
            }

            if (CategoryLevels == null || !CategoryLevels.Any())
            {
                issues.Add(new ValidationIssue(this, "Please select any level", "", BreakLevel.Fatal, "CategoryLevels"));
            }

			
			return issues.ToArray();
		}
	} 
}
