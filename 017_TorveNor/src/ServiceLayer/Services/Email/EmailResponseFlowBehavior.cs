/*
 * Describes a flow type that users can pick but that stays out of recent results and hides its
 * inputs. When the behavior is assigned, it gives the flow a single required-shape input that
 * carries the incoming email message.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Events;

namespace TorveNor.ServiceLayer.Services.Email
{
    public class EmailResponseFlowBehavior : DefaultFlowBehavior
    {
        public override bool IsUserSettable
        {
            get
            {
                return true;
            }
        }

        public override bool IncludeInRecentResults
        {
            get
            {
                return false;
            }
        }

        public override bool ShowFlowInputs
        {
            get { return false; }
        }

        public override string Name
        {
            get
            {
                return "Handle Invalid Response Email Flow";
            }
        }

        public override void OnBehaviorAssigned(Flow f)
        {
            // The input list is replaced as a whole, so any inputs the flow had before are
            // dropped. The base implementation then runs with this single EmailData input already
            // in place.
            f.Input = new FlowInputDataDescription[]{
               new FlowInputDataDescription("Email Message", false, false, new QuameVex(typeof(EmailData)))
            };
            base.OnBehaviorAssigned(f);
        }

        public override string GetDescription()
        {
            return "This is a special flow type that is used only on assigned forms. This is a flow that is used to “reply” to people in email who are trying to work their assignments by email instead of logging in.  This flow will send a reply to a user who sends an invalid response to the assignment. For example: the assignment is looking for the words “approve” or “reject” and the user sends an email that says “ok”. This flow sends a reply and should instruct the user on appropriate replies.";
        }
    }
}
