/*
 * Configures a property-grid component whose input source is chosen by InputDataFrom and whose
 * outcome paths are sorted into required, optional and not-used groups. Read and Save persist the
 * two outcome lists and the type on top of the base state. The required and optional setters keep
 * the two lists apart: each removes overlaps from the other list and calls the other setter back.
 * The not-used group is computed from OutcomePaths minus both lists. Input setters also raise
 * notifications for dependent names such as InputData and OutcomeScenarios.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

using NorbeTix.UI.Utilities;
using System.Linq;
using System.Linq.Expressions;

using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;

namespace Welnotec.Components
{
	public class SilverPropertyGrid : ContentBase<object>
	{
		private string[] requiredOnOutputs;
		private string[] optionalOnOutputs;
		private DecisionsType type;
		private string inputDataName;
		private string outputDataName;
		private object editedObject;
		private DataFrom dataFrom;
		private string providerIdDataName;
		private string[] paths;
		private string[] outcomePaths;
		private bool hideFormValidation;
		private string cssClass;

		/// <summary>
		/// Calls the base first, then restores the three values that Save writes, under the same
		/// keys. A key changed in one method must be changed in the other.
		/// </summary>
		public override void Read(ReadStream stream)
		{
			base.Read(stream);
			// Assigns the fields directly, so the overlap cleanup in the property setters does not
			// run on load.
			requiredOnOutputs = stream.GetValue<string[]>("RequiredOnOutputs");
			optionalOnOutputs = stream.GetValue<string[]>("OptionalOnOutputs");
			type = stream.GetValue<DecisionsType>("Type");
		}

		public override void Save(WriteStream stream)
		{
			base.Save(stream);
			stream.Add("RequiredOnOutputs", requiredOnOutputs);
			stream.Add("OptionalOnOutputs", optionalOnOutputs);
			stream.Add("Type", type);
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(1, "Hide Form Validation", "Common Properties")]
		public bool HideFormValidation
		{
			get { return hideFormValidation; }
			set
			{
				hideFormValidation = value;
				OnPropertyChanged("HideFormValidation");
			}
		}

		[WritableValue]
		[PropertyClassification(0, "Input Data From", "Input Data")]
		public DataFrom InputDataFrom
		{
			get
			{
				return dataFrom;
			}

			set
			{
				dataFrom = value;
				OnPropertyChanged("InputDataFrom");
				OnPropertyChanged("InputData");
				OnPropertyChanged("OutcomeScenarios");
			}
		}
		[WritableValue]
		[PropertyClassification(1, "ContextProviderId Data Name", "Input Data")]
		[PropertyHiddenByValue("InputDataFrom", DataFrom.Context, false)]
		public string ContextProviderIdDataName
		{
			get
			{
				return providerIdDataName;
			}

			set
			{
				providerIdDataName = value;
				OnPropertyChanged("ProviderIdDataName");
				OnPropertyChanged("InputData");
			}
		}

		[WritableValue]
		[PropertyClassification(1, "Type", "Input Data")]
		[DecisionsTypePickerEditor(true)]
		[PropertyHiddenByValue("InputDataFrom", DataFrom.DataName, false)]
		public DecisionsType Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
				OnPropertyChanged("Type");
				OnPropertyChanged("InputData");
				OnPropertyChanged("OutcomeScenarios");
			}
		}

		[WritableValue]
		[PropertyClassification(2, "Input Data Name", "Input Data")]
		[PropertyHiddenByValue("InputDataFrom", DataFrom.DataName, false)]
		public string InputDataName
		{
			get
			{
				return inputDataName;
			}

			set
			{
				inputDataName = value;
				OnPropertyChanged("InputDataName");
				OnPropertyChanged("InputData");
			}
		}

		/// <summary>
		/// Read-only view of inputDataName for the client. It has no field of its own.
		/// </summary>
		[PropertyHidden]
		[ClientOption]
		public override string DataName
		{
			get
			{
				return inputDataName;
			}
		}

		[WritableValue]
		[PropertyClassification(0, "Output Data Name", "Output Data")]
		[PropertyHiddenByValue("InputDataFrom", DataFrom.DataName, false)]
		public string OutputDataName
		{
			get
			{
				return outputDataName;
			}

			set
			{
				outputDataName = value;
				OnPropertyChanged("OutputDataName");
				OnPropertyChanged("OutcomeScenarios");
			}
		}

		[PropertyHidden]
		public string[] Paths
		{
			// Returns a new empty array instead of null, so callers can iterate without a null
			// check.
			get { return paths == null ? new string[] { } : paths; }
			set
			{
				paths = value;
				base.OnPropertyChanged("Paths");
			}
		}

		[PropertyHidden]
		public string[] OutcomePaths
		{
			// Can return null; NotUsedOnOutputs guards against that with an empty array.
			get { return outcomePaths; }
			set
			{
				// Inputs don't matter
			}
		}

		[WritableValue]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
		[PropertyClassification(-5, "Css Class", "View")]
		public string CssClass
		{
			get { return cssClass; }
			set
			{
				cssClass = value;
				OnPropertyChanged("CssClass");
			}
		}


		[PropertyClassification(3, "Required Outcome Scenarios", "Output Data")]
		[StringList("OutcomePaths", "no outcome paths")]
		public string[] RequiredOnOutputs
		{
			get
			{
				return requiredOnOutputs;
			}
			set
			{
				if (ArrayUtilities.AreEqual(requiredOnOutputs, value))
					return;

				this.requiredOnOutputs = value;
				OnPropertyChanged("RequiredOnOutputs");

				// Removes every entry that is now required from a copy of the optional list;
				// Remove drops one occurrence per required entry. For example, optional [A, B]
				// with required set to [A, C] gives [B].
				List<string> refinedOptionalList = new List<string>(optionalOnOutputs ?? new string[] { });

				foreach (string s in requiredOnOutputs ?? new string[] { })
				{
					if (refinedOptionalList.Contains(s))
						refinedOptionalList.Remove(s);
				}

				// OptionalOnOutputs is reassigned only if something was removed. Its own cleanup
				// then finds no overlap with the new required list, so the calls stop after one
				// round. In the example, optional becomes [B] and required stays [A, C].
				if (!(optionalOnOutputs ?? new string[] { }).Length.Equals(refinedOptionalList.Count))
					this.OptionalOnOutputs = refinedOptionalList.ToArray();

				// Raised after any nested update, so the computed not-used list reflects both
				// final lists.
				OnPropertyChanged("NotUsedOnOutputs");
				OnPropertyChanged("OutcomeScenarios");
			}
		}

		[PropertyClassification(4, "Optional Outcome Scenarios", "Output Data")]
		[StringList("OutcomePaths", "no outcome paths")]
		public string[] OptionalOnOutputs
		{
			get
			{
				return optionalOnOutputs;
			}
			set
			{
				if (ArrayUtilities.AreEqual(optionalOnOutputs, value))
					return;

				this.optionalOnOutputs = value;
				OnPropertyChanged("OptionalOnOutputs");
				OnPropertyChanged("UseAdditionalOutputProperties");

				// Same cleanup in the other direction: entries made optional leave the required
				// list. For example, required [A, C] with optional set to [C] gives required [A].
				List<string> refinedRequiredList = new List<string>(requiredOnOutputs ?? new string[] { });

				foreach (string s in optionalOnOutputs ?? new string[] { })
				{
					if (refinedRequiredList.Contains(s))
						refinedRequiredList.Remove(s);
				}

				if (!(requiredOnOutputs ?? new string[] { }).Length.Equals(refinedRequiredList.Count))
					this.RequiredOnOutputs = refinedRequiredList.ToArray();

				OnPropertyChanged("NotUsedOnOutputs");
				OnPropertyChanged("OutcomeScenarios");
			}
		}

		[PropertyClassification(5, "Not Used Outcome Scenarios", "Output Data")]
		[StringList("OutcomePaths", "no outcome paths")]
		public string[] NotUsedOnOutputs
		{
			get
			{
				// Computed on each read. For example, OutcomePaths [Done, Fail, Skip] with
				// required [Done] and optional [Fail] gives [Skip].
				string[] usedPaths = (optionalOnOutputs ?? new string[] { }).Concat(requiredOnOutputs ?? new string[] { }).ToArray();
				return (OutcomePaths ?? new string[] { }).Where(p => !usedPaths.Contains(p)).ToArray();
			}
			set
			{
				// The assigned array is not stored. Each of its entries is removed from both the
				// required and optional lists, which places it in the computed not-used group.
				List<string> requiredList = new List<string>(requiredOnOutputs ?? new string[] { });
				List<string> optionalList = new List<string>(optionalOnOutputs ?? new string[] { });

				foreach (string s in value ?? new string[] { })
				{
					if (requiredList.Contains(s))
						requiredList.Remove(s);

					if (optionalList.Contains(s))
						optionalList.Remove(s);
				}

				// A list is reassigned through its property only if its length changed, so an
				// unchanged list skips the notification and cleanup.
				if (!(requiredOnOutputs ?? new string[] { }).Length.Equals(requiredList.Count))
					this.RequiredOnOutputs = requiredList.ToArray();

				if (!(optionalOnOutputs ?? new string[] { }).Length.Equals(optionalList.Count))
					this.OptionalOnOutputs = optionalList.ToArray();

				OnPropertyChanged("NotUsedOnOutputs");
				OnPropertyChanged("OutcomeScenarios");
			}
		}
	}
}
