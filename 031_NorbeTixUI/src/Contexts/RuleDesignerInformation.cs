/*
 * Extends DesignerInformation for rules: the type is always Rule, the subtype is empty, and it
 * adds a session id and a current step id that starts empty. The second constructor copies an
 * existing instance while replacing its step id. CloneData returns a full copy with the same step,
 * and the ICloneableData version delegates to it.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.Data;

namespace NorbeTix.UI.Contexts
{
	public sealed class RuleDesignerInformation : DesignerInformation, ICloneableData
	{
		public string RuleSessionId { get; private set; }
		public string CurrentRuleStepId { get; set; }

		public RuleDesignerInformation( string name, string elementRegistrationId, string folderId, string ruleSessionId )
			: base(name, elementRegistrationId, folderId, ElementType.Rule, string.Empty)
		{
			this.RuleSessionId = ruleSessionId;
			this.CurrentRuleStepId = string.Empty;
		}
		public RuleDesignerInformation( RuleDesignerInformation info, string currentStepId )
			: this(info.Name, info.ElementRegistrationId, info.FolderId, info.RuleSessionId)
		{
			this.CurrentRuleStepId = currentStepId;
		}

		#region ICloneableData Members

		object ICloneableData.CloneData()
		{
			return this.CloneData();
		}
		public RuleDesignerInformation CloneData()
		{
			return new RuleDesignerInformation( this.Name, this.ElementRegistrationId, this.FolderId, this.RuleSessionId ) {
				CurrentRuleStepId = this.CurrentRuleStepId,
			};
		}

		#endregion
	}
}
