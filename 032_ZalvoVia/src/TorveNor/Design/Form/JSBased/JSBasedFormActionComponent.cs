/*
 * JavaScript form component that also provides outcome paths, exposing a persisted, hidden list of
 * outcome names that reads as an empty array when none were assigned.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using Welnotec.Components;

namespace TorveNor.Design.Form.JSBased
{
	public class JSBasedFormActionComponent : JSBasedFormComponent, ISilverFormOutcomePathProvider
    {

		string[] possibleOutcomes;
		[ClientOption, WritableValue, Properties.PropertyHidden]
		public string[] PossibleOutcomeNames
		{
			get { return this.possibleOutcomes ?? new string[0]; }
			set { this.ChangeProperty(ref possibleOutcomes, value); }
		}

    }
}
