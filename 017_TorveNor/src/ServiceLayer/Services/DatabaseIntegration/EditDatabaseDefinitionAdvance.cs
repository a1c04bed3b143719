/*
 * Edits the lookup-list settings of one stored data structure, which is found by its definition id
 * and shown as bindable properties. The constructor loads the structure and copies its lookup flag
 * and the name of its first key field. Fields supplies the child names for the key dropdown. Store
 * reloads the structure, moves the key flag to the child named by LookupKey and saves it.
 * GetValidationIssues reports a lookup list that has no key.
 */
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration
{
	[ValidationRules()]
	public class EditDatabaseDefinitionAdvance : INotifyPropertyChanged, IValidationSource
	{
		private string definitionId;
		private bool isLookupList = false;
		private string lookupKey;
		private string[] fields;

		public EditDatabaseDefinitionAdvance(string definitionId)
		{
			this.definitionId = definitionId;
			var definedDataStructure = DefinitionServices.DatabaseDefinitionsHelper
											.GetDefinedDataStructureById(definitionId, true, false);

			this.IsLookupList = definedDataStructure.IsLookupList;
			if (this.IsLookupList)
			{
				// Only the first flagged child is read; if none is flagged, LookupKey stays null
				// and validation fails while IsLookupList is true.
				var keyField = definedDataStructure.Children.FirstOrDefault(c => c.IsLookupKeyField);
				if (keyField != null)
				{
					this.LookupKey = keyField.RelationshipName;
				}
			}
		}

		[DataMember]
		[PropertyClassification(new[] { "Lookup Lists" }, "Is Lookup List", 0)]
		public bool IsLookupList
		{
			get
			{
				return this.isLookupList;
			}
			set
			{
				this.isLookupList = value;
				OnPropertyChanged("IsLookupList");
			}
		}

		[DataMember]
		[PropertyClassification(new[] { "Lookup Lists" }, "Is Lookup Key", 1)]
		[SelectStringEditor("Fields", SelectStringEditorType.DropdownList, true)]
		[PropertyHiddenByValue("IsLookupList", true, false)]
		public string LookupKey
		{
			get
			{
				return this.lookupKey;
			}
			set
			{
				this.lookupKey = value;
				OnPropertyChanged("LookupKey");
			}
		}

		[PropertyHidden(true)]
		public string[] Fields
		{
			get
			{
				// The names are fetched from the stored structure the first time, then reused
				// while the cached array is not empty.
				if (ArrayUtilities.IsEmpty(this.fields))
				{
					var definedDataStructure = DefinitionServices.DatabaseDefinitionsHelper
													.GetDefinedDataStructureById(this.definitionId, true, false);
					this.fields = definedDataStructure.Children
									.Select(ch => ch.RelationshipName)
									.ToArray();
				}

				return this.fields;
			}
		}

		public void Store(AbstractUserContext userContext)
		{
			var definedDataStructure = DefinitionServices.DatabaseDefinitionsHelper
											.GetDefinedDataStructureById(this.definitionId, true, false);

			definedDataStructure.IsLookupList = this.IsLookupList;

			// clear any lookup key settings
			foreach (var field in definedDataStructure.Children)
			{
				field.IsLookupKeyField = false;
			}

			// All flags were reset above, so at most one child ends up flagged: the first whose
			// name equals LookupKey, or none when nothing matches or the structure is not a lookup
			// list.
			if (definedDataStructure.IsLookupList)
			{
				var keyField = definedDataStructure.Children.FirstOrDefault(c => c.RelationshipName == this.LookupKey);
				if (keyField != null)
				{
					// Inside this branch IsLookupList is always true.
					keyField.IsLookupKeyField = definedDataStructure.IsLookupList;
				}
			}

			// The edits are made on a freshly loaded copy, so only this call writes them back.
			DataStructureService.Instance.UpdateDataStructure(userContext, definedDataStructure);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public virtual ValidationIssue[] GetValidationIssues()
		{
			var returnVal = new System.Collections.Generic.List<ValidationIssue>();
			// For example, IsLookupList true with LookupKey null or "" yields one fatal issue tied
			// to LookupKey.
			if (IsLookupList && string.IsNullOrEmpty(LookupKey))
			{
				returnVal.Add(new ValidationIssue(this, "Lookup Key Field is not provided", "Lookup Key Field is not provided", BreakLevel.Fatal, nameof(LookupKey)));
			}
			return returnVal.ToArray();
		}
	}
}
