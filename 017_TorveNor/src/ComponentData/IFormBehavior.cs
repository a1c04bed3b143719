/*
 * Contract that a form designer behavior fulfils for a FormSurface, extending
 * IDesignerBehavior<FormSurface>. It covers how input values are processed, which toolbox items
 * are filtered out or allowed, and which rule kinds the designer shows. It also covers validation:
 * issues come from a whole form or a single component, and FilterValidationIssues can narrow an
 * issue array. OnFormSave and OnFormDataProducerComponentAdded let the behavior react to designer
 * events.
 */
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form;

namespace TorveNor.ComponentData
{
	public interface IFormBehavior : IDesignerBehavior<FormSurface>
	{	
		ElementType BasicElementType
		{
			get;
		}		
		
		string GetUserMessage( FormSurface surface );

		/// <summary>
		/// ProcessInputValues takes a FormSessionInfo, not a FormSurface, and returns a DataPair
		/// array, so an implementation may hand back values different from the ones it was given.
		/// </summary>
		DataPair[] ProcessInputValues( FormSessionInfo surface, DataPair[] data );
		FormBehaviorInputType ShowFormInputData( FormSurface surface );
		ValidationIssue[] RunFormValidation( FormSurface surface, bool includeComponentValidations = true );
		ValidationIssue[] RunComponentValidation( IFormComponent component );
		ValidationIssue[] FilterValidationIssues( ValidationIssue[] issues );
		void OnFormSave( FormSurface surface );
		bool ToolboxFilterOut(FormSurface surface, string[] category, string name, bool isCategory );
		bool IsAllowed(FormToolboxInformation toolboxInfo );
		string OutcomePath 
		{ 
			get; 
		}


		void OnFormDataProducerComponentAdded(ISilverFormDataProducer dataProducer);
		bool IsInputTypeRequired(FormSurface surface);
		ValidationIssue[] GetComponentValidations(IFormComponent component);
		bool ShowDataFlows { get; }
		bool ShowValidationRules { get; }
		bool ShowVisibilityRules { get; }
		bool ShowOutComeRules { get; }
		/// <summary>
		/// When set to true, shows an option in the Rule configuration to run the rule at startup when the form is being opened. This is not supported for dialog forms.
		/// </summary>
		bool ShowRunRuleAtStartup { get; }
		bool CanDefineInputData(FormSurface surface);

		OutcomeScenarioData[] GetOutcomeScenarios( FormSurface surface );
	}
}
