/*
 * Holds the designer-editable settings for two kinds of form rule: a visibility rule whose
 * Behavior choice decides which evaluation settings matter, and a key trigger that links a
 * shortcut to an action target. FormVisibilityRule raises PropertyChanged from its setters. Pairs
 * of properties share one backing array, and IsHTMLPortal, through PropertyHiddenByValue
 * attributes, decides which member of each pair the editor offers. Writing a nonzero value to
 * UpdateRuleDataTrigger looks up the rule named by RuleId in configuration storage and rebuilds
 * RuleInputs from its input descriptions. Read only fills in defaults for keys absent from the
 * stream.
 */
#region Using Directives

using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Form;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Design;
using System;
using System.ComponentModel;
using System.Linq;

#endregion

namespace NorbeTix.UI.Forms {
	/// <summary>
	/// Visibility rule edited in the property grid; its watched controls, target controls, inputs
	/// and evaluation mode are kept in the fields below, and a property change is announced under
	/// the property's name.
	/// </summary>
	[ValidationRules]
	[Writable]
	[CategoryClassification( 10, "Rule Data" )]
	[CategoryClassification( 20, "Behavior" )]
	public sealed class FormVisibilityRule : INotifyPropertyChanged, IFormRule, IWritable {

		private string ruleName;
		private string ruleId;
		/// <summary>
		/// Shared by ControlsToWatch and ControlsToWatchForHTMLPortal, so writing either one
		/// changes both.
		/// </summary>
		private string[] controlsToWatch;
		/// <summary>
		/// Shared by ApplyToControls and ApplyToControlsForHTMLPortal in the same way.
		/// </summary>
		private string[] applyToControls;
		private FormCustomRuleInput[] ruleInputs;
		private bool hideValueWhenControlIsDisabled;
		
		[PropertyHidden]
		[WritableValue]
		public string Id {
			// With id null, the Id is built from name, rule id and type, e.g.
			// "Check-R1-NorbeTix.UI.Forms.FormVisibilityRule". Two rules with the
			// same name and rule id then share an Id.
			get { return id ?? $"{ruleName}-{ruleId}-{this.GetType()}"; }
			set { id = value; }
		}

		/// <summary>
		/// Exposes the watched controls through IBaseRuleInfo by returning the same array reference
		/// as ControlsToWatch, not a copy.
		/// </summary>
		[PropertyHidden]
		string[] IBaseRuleInfo.Triggers {
			get { return this.ControlsToWatch; }
		}
		
		[WritableValue]
		[EmptyStringRule]
		[PropertyClassification( 10, "Name","Rule Data" )]
		public string RuleName {
			get {
				return this.ruleName;
			}
			set {
				// String == compares values, so assigning an equal name raises no PropertyChanged
				// event.
				if( this.ruleName == value )
					return;

				this.ruleName = value;
				this.OnPropertyChanged( "RuleName" );
			}
		}

		[WritableValue]
		[EmptyStringRule]
		[FormRulePickerEditor]
		[PropertyClassification(20,"Rule", "Rule Data")]
		public string RuleId {
			get {
				return this.ruleId;
			}
			set {
				if( this.ruleId == value )
					return;

				this.ruleId = value;
				this.OnPropertyChanged( "RuleId" );
			}
		}

		[WritableValue]
		[PropertyClassification( 20, "Triggers", "Behavior" )]
		[PropertyEditor( "NorbeTix.UI.Forms.FormRuleTriggerEventSelector,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null" )]
		[PropertyHiddenByValue("IsHTMLPortal", true, true)]
		public string[] ControlsToWatch {
			get {
				return this.controlsToWatch;
			}
			// Unlike the scalar setters, array setters raise the event on every assignment, even
			// of the same reference.
			set {
				this.controlsToWatch = value;
				OnPropertyChanged( "ControlsToWatch" );
			}
		}
		
		[PropertyClassification( 20, "Triggers", "Behavior" )]
		[CheckboxListEditor("AllControlTriggers")]
		[PropertyHiddenByValue("IsHTMLPortal", true, false)]
		public string[] ControlsToWatchForHTMLPortal {
			get {
				return this.controlsToWatch;
			}
			// Raises both property names, because listeners bound to either name read the same
			// field.
			set {
				this.controlsToWatch = value;
				OnPropertyChanged("ControlsToWatchForHTMLPortal");
				OnPropertyChanged( "ControlsToWatch" );
			}
		}

		/// <summary>
		/// Item source named by the CheckboxListEditor on ControlsToWatchForHTMLPortal; it is never
		/// filled inside this class.
		/// </summary>
		[PropertyHidden]
		public string[] AllControlTriggers { get; set; }

		[WritableValue]
		[PropertyClassification( 30, "Apply to Controls", "Behavior" )]
		[FormRuleControlsChecklistEditor(ShowOnlyDataProviders = false)]
		[PropertyHiddenByValue("IsHTMLPortal", true, true)]
		public string[] ApplyToControls {
			get {
				return this.applyToControls;
			}
			set {
				this.applyToControls = value;
				OnPropertyChanged( "ApplyToControls" );
			}
		}

		[PropertyClassification(30,"Apply to Controls","Behavior")]
		[PropertyHiddenByValue("IsHTMLPortal", true, false)]
		[CheckboxListEditor("AllControls")]
		public string[] ApplyToControlsForHTMLPortal {
			get {
				return this.applyToControls;
			}
			// Mirrors the portal trigger setter: one field, two change notifications.
			set {
				this.applyToControls = value;
				OnPropertyChanged("ApplyToControls");
				OnPropertyChanged("ApplyToControlsForHTMLPortal");
			}
		}

		/// <summary>
		/// Item source for the ApplyToControlsForHTMLPortal checklist.
		/// </summary>
		[PropertyHidden]
		public string[] AllControls { get; set; }


		[WritableValue]
		[PropertyClassification( 30, "Rule Inputs", "Rule Data" )]
		[LinkArrayEditor( true, true, false, ArraySortOrder.None, false )]
		public FormCustomRuleInput[] RuleInputs {
			get {
				return this.ruleInputs;
			}
			set {
				this.ruleInputs = value;
				OnPropertyChanged( "RuleInputs" );
			}
		}

		[WritableValue]
		[PropertyClassification(10, "Behavior", "Behavior")]
		public FormVisibilityRuleType Behavior {
			get {
				return behavior;
			}
			set {
				if( this.behavior == value )
					return;

				this.behavior = value;
				OnPropertyChanged( "Behavior" );
			}
		}

		[WritableValue]
		[PropertyClassification( 15,"Evaluation", "Behavior" )]
		[PropertyHiddenByValue("Behavior", FormVisibilityRuleType.HideShow)]
		public FormEnableDisableBehavior EnableDisableBehavior {
			get {
				return this.enableDisableBehavior;
			}
			set {
				if( this.enableDisableBehavior == value )
					return;

				this.enableDisableBehavior = value;
				OnPropertyChanged( "EnableDisableBehavior" );
			}
		}

		/// <summary>
		/// Shown only for EnableDisable behaviour: a control this rule disables also has its value
		/// hidden.
		/// </summary>
		[WritableValue]
		[PropertyClassification( 16, "Hide Value When Control Is Disabled", "Behavior" )]
		[PropertyHiddenByValue("Behavior", FormVisibilityRuleType.HideShow)]
		public bool HideValueWhenControlIsDisabled {
			get {
				return this.hideValueWhenControlIsDisabled;
			}
			set {
				if( this.hideValueWhenControlIsDisabled == value )
					return;

				this.hideValueWhenControlIsDisabled = value;
				OnPropertyChanged( "HideValueWhenControlIsDisabled" );
			}
		}

		[WritableValue]
		[PropertyClassification( 15, "Evaluation", "Behavior" )]
		[PropertyHiddenByValue( "Behavior", FormVisibilityRuleType.EnableDisable )]
		public FormHideShowBehavior HideShowBehavior {
			get {
				return this.hideShowBehavior;
			}
			set {
				if( this.hideShowBehavior == value )
					return;

				this.hideShowBehavior = value;
				this.OnPropertyChanged( "HideShowBehavior" );
			}
		}
		
		[PropertyClassification( 0, "Run At Startup", "Behavior" )]
		[WritableValue]
		public bool RunAtStartup {
			get { return runAtStartup; }
			set {
				if( runAtStartup == value )
					return;

				runAtStartup = value;
				OnPropertyChanged("RunAtStartup");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// With no subscribers the call does nothing.
		/// </summary>
		void OnPropertyChanged( string propertyName ) {
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// An unnamed rule, whether its name is null or "", shows as "Visibility Rule".
		/// </summary>
		public override string ToString() {
			if( !string.IsNullOrEmpty( this.ruleName ) )
				return ruleName;
			else
				return "Visibility Rule";
		}

		public void Read(ReadStream stream) {
			// set default value, this way rules that were created outside of the designer and using old schema default to true.
			if(!stream.ContainsValue("RunAtStartup")) {
				// The field initializer sets false, so a stream with no RunAtStartup key turns the
				// rule on at startup, while a stored value is kept.
				runAtStartup = true;
			}
			// set null id
			if (!stream.ContainsValue("Id")) {
				// Replaces the GUID set by the field initializer, so the Id getter falls back to
				// the name-based form.
				id = null;
			}
		}
		public void Save(WriteStream stream) {
		}

		[PropertyClassification( 35, "Update Flow Data Trigger", "Rule Data" )]
		[UpdateInputTriggered]
		public int UpdateRuleDataTrigger {
			get { return 0; }
			set { if( value != 0 ) this.UpdateFormRuleData(); }
		}

		/// <summary>
		/// Rebuilds RuleInputs from the rule currently selected in RuleId.
		/// </summary>
		public void UpdateFormRuleData() {
			this.UpdateInputData( this.RuleId );
		}

		/// <summary>
		/// An empty or whitespace id clears the inputs. Otherwise inputs are matched by name: an
		/// input whose name is still in the rule keeps its existing object and values, a new name
		/// gets a fresh input, and inputs whose names are gone are dropped.
		/// </summary>
		private void UpdateInputData( string ruleId ) {
			if( string.IsNullOrWhiteSpace( ruleId ) ) {
				RuleInputs = new FormCustomRuleInput[] { };
				return;
			}
			// A lookup that returns null leaves inputData null, and the steps below then empty
			// RuleInputs.
			var rule = TorveNor.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageService.GetInternal( TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), ruleId, false );

			TorveNor.Design.Flow.Mapping.DataDescription[] inputData = null;
			if( rule != null )
				inputData = rule.InputData;

			// Example: with old inputs named A and B and a rule whose inputs are B and C, the
			// result is the old B object followed by a new input for C. If two old inputs share a
			// name, only the first is reused.
			var oldInputs = this.RuleInputs ?? new FormCustomRuleInput[0];
			// Assigning through the property rather than the field raises PropertyChanged for
			// RuleInputs.
			RuleInputs = ( inputData ?? new TorveNor.Design.Flow.Mapping.DataDescription[0] )
				.Select( dd => oldInputs.FirstOrDefault( oi => oi.IName == dd.Name ) ?? new FormCustomRuleInput() { InputDescription = dd } )
				.ToArray();
		}


		/// <summary>
		/// New rules start in EnableDisable mode, with DisableIfFalse and HideIfTrue as the
		/// defaults for the two evaluation settings.
		/// </summary>
		private FormVisibilityRuleType behavior = FormVisibilityRuleType.EnableDisable;

		private FormEnableDisableBehavior enableDisableBehavior = FormEnableDisableBehavior.DisableIfFalse;

		private FormHideShowBehavior hideShowBehavior = FormHideShowBehavior.HideIfTrue;

		/// <summary>
		/// Each new instance gets its own GUID as its Id until Read or the Id setter replaces it.
		/// </summary>
		private string id = Guid.NewGuid().ToString();

		bool runAtStartup = false;

		[PropertyHidden]
		public bool IsHTMLPortal {
			get {
				// Always true, so every PropertyHiddenByValue attribute keyed on IsHTMLPortal sees
				// the same value.
				return true;
			}
		}
	}

	/// <summary>
	/// Shortcut trigger definition: TriggerType selects, through PropertyHiddenByValue, which
	/// target setting (focus control, triggered control, data flows or validation rules) the editor
	/// relates to.
	/// </summary>
	[ValidationRules]
	[Writable]
	public class KeyTriggerDefinition  {

		/// <summary>
		/// The field initializer makes this non-null on a new instance, though the setter accepts
		/// null.
		/// </summary>
		[PropertyClassification( "Shortcut Key",0)]
		public ShortcutInfo ShortcutKey {
			get { return this.shortcutKey; }
			set { this.shortcutKey = value; }
		}

		[PropertyClassification( "Trigger Type",1)]
		public TriggerType TriggerType {
			get { return this.triggerType; }
			set { this.triggerType = value; }
		}

		[PropertyClassification( "Control To Focus", 2 )]
		[PropertyHiddenByValue( "TriggerType", TriggerType.GoToControl )]
		[SelectStringEditor("AllControls", ReadOnly=true)]
		public string ControlToFocus {
			get { return this.controlToFocus; }
			set { this.controlToFocus = value; }
		}


		[PropertyClassification("Control To Trigger",2)]
		[PropertyHiddenByValue("TriggerType", TriggerType.TriggerAction)]
		[SelectStringEditor("TrigerableControls", ReadOnly = true)]
		public string ControlToTrigger {
			get { return controlToTrigger; }
			set { controlToTrigger = value; }
		}

		[PropertyClassification("Data Flows",2)]
		[PropertyHiddenByValue( "TriggerType", TriggerType.RunDataFlow )]
		[CheckboxListEditor("DataFlows","no dataflow on surface")]
		public string[] SelectedDataFlows {
			get { return this.selectedDataFlows; }
			set { this.selectedDataFlows = value; }
		}
		
		[PropertyClassification( "Validation Rules" ,2)]
		[PropertyHiddenByValue( "TriggerType", TriggerType.RunValidation )]
		[CheckboxListEditor("ValidationRules","no Validation Rules on surface")]
		public string[] SelectedValidationRules {
			get { return this.selectedValidationRules; }
			set { this.selectedValidationRules = value; }
		}

		/// <summary>
		/// Candidate lists for the two checkbox editors, filled from outside this class.
		/// </summary>
		[PropertyHidden]
		public string[] DataFlows { get; set; }
		[PropertyHidden]
		public string[] ValidationRules { get; set; }
		
		/// <summary>
		/// Persisted fields carry WritableValue directly, unlike FormVisibilityRule, which marks
		/// its properties.
		/// </summary>
		[WritableValue]
		private ShortcutInfo shortcutKey = new ShortcutInfo();

		[WritableValue]
		private TriggerType triggerType;

		[WritableValue]
		private PrimaryKey primaryKey;

		[WritableValue]
		private ModifierKey modiferKey;

		[WritableValue]
		private ValidationType validationType;

		[PropertyHidden]
		public ValidationType ValidationType {
			get { return this.validationType; }
			set { this.validationType = value; }
		}

		[PropertyHidden]
		public string ControlTarget {
			get { return this.controlTarget; }
			set { this.controlTarget = value; }
		}

		[WritableValue]
		private string controlTarget;

		[WritableValue]
		private string controlToFocus;

		[WritableValue]
		private string controlToTrigger;

		[WritableValue]
		private string[] selectedDataFlows;

		[WritableValue]
		private string[] selectedValidationRules;

		[PropertyHidden]
		public string[] AllControls { get; set; }

		[PropertyHidden]
		public string[] TrigerableControls { get; set; }

		/// <summary>
		/// Reports no issues in any state.
		/// </summary>
		public ValidationIssue[] GetValidationIssues() {
			return new ValidationIssue[] { };
		}

		public override string ToString() {
			// Shows the shortcut and the trigger type joined by " : ", each formatted by its own
			// ToString.
			return string.Format( "{0} : {1}", this.shortcutKey, this.triggerType );
		}

	}
}
