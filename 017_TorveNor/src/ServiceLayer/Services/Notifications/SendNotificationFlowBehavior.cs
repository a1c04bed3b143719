using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Accounts;

namespace TorveNor.ServiceLayer.Services.Notifications
{
	/// <summary>
	/// Behaviour of flows that deliver a notification themselves (FlowNotificationHandler): they
	/// receive the message, the recipients' email addresses, accounts and groups, and end on
	/// "Done".
	/// </summary>
	public class SendNotificationFlowBehavior : DefaultFlowBehavior
	{
		public const string MESSAGE_INPUT = "Message";
		public const string EMAIL_ADDRESSES_INPUT = "EmailAddresses";
		public const string USERS_INPUT = "Users";
		public const string GROUPS_INPUT = "Groups";

		public override bool IncludeInRecentResults
		{
			get
			{
				return false;
			}
		}
		public override bool ShowFlowInputData(Flow f)
		{
			return true;
		}
		/// <summary>
		/// Replaces any declared inputs with the four that FlowNotificationHandler passes.
		/// </summary>
		public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
		{
			return new DataDescription[]
			{
				new DataDescription(typeof(NotificationMessage), MESSAGE_INPUT),
				new DataDescription(typeof(string), EMAIL_ADDRESSES_INPUT, true),
				new DataDescription(typeof(Account), USERS_INPUT, true),
				new DataDescription(typeof(Group), GROUPS_INPUT, true)
			};
		}
		public override bool ConstrainFlowOutputs
		{
			get
			{
				return true;
			}
		}
		public override OutcomeScenarioData[] GetDefaultOutputs(Flow f)
		{
			return new OutcomeScenarioData[] { new OutcomeScenarioData("Done") };
		}
		public override bool AllowDirectServiceCall
		{
			get { return false; }
		}
	}
}
