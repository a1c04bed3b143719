/*
 * Offers an approve-or-reject decision on an entity and routes each choice to a delegate given at
 * construction. Each constructor fills one approve delegate and one reject delegate: either a
 * plain method taking context and entity ID, or a variant that also takes a notes string. A
 * constructor that takes any notes variant also sets askForNotes. Every constructor ends by
 * calling CreateHandlers, which registers the CLI, web form, Silverlight and MVC handlers on the
 * base type. Approve and Reject first enforce the required-notes rule and then call whichever
 * delegate is set.
 */
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class ApproveRejectAction : BaseActionType
    {
        /// <summary>
        /// Approve uses approveWithNotes when it is non-null and falls back to approveMethod
        /// otherwise; no constructor sets both, and the same pairing holds for the reject fields.
        /// </summary>
        private InvokeServiceMethod approveMethod;
        private InvokeServiceMethod rejectMethod;
        private InvokeServiceParamMethod<string> approveWithNotes;
        private InvokeServiceParamMethod<string> rejectWithNotes;
        private string title;
        private string label;
        /// <summary>
        /// These defaults survive only with the constructors that take no button labels; the others
        /// overwrite them, even with null.
        /// </summary>
        private string approveButtonLabel = "Approved";
        private string rejectButtonLabel = "Reject";
        /// <summary>
        /// Field initializers run before any constructor body, so these handlers already exist when
        /// CreateHandlers assigns them.
        /// </summary>
        private readonly CLIActionHandler cliHandler = new CLIActionHandler("Decisions.CLI.Host.Actions.Common.ApproveRejectActionHandler");
        private readonly WebFormActionHandler webHandler = new WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.ApproveRejectActionHandler");
        private readonly MvcActionHandler mvcActionHandler = new MvcActionHandler("ApproveRejectActionHandler", true);
        private bool requireRejectNotes;
        private bool requireApproveNotes;
        private bool askForNotes;

        /// <summary>
        /// Without notes delegates, askForNotes stays false and any notes passed to Approve or
        /// Reject are ignored.
        /// </summary>
        public ApproveRejectAction(String name, String description, InvokeServiceMethod approveMethod, InvokeServiceMethod rejectMethod, string title, string label, string approveButtonLabel, string rejectButtonLabel) : base(name, description)
        {
            this.approveMethod = approveMethod;
            this.rejectMethod = rejectMethod;
            this.title = title;
            this.label = label;
            this.approveButtonLabel = approveButtonLabel;
            this.rejectButtonLabel = rejectButtonLabel;
            this.CreateHandlers();
        }

        /// <summary>
        /// Shared by every constructor, so the handler registration is the same whatever delegate
        /// mix was chosen.
        /// </summary>
        private void CreateHandlers()
        {
            this.CLIActionHandler = cliHandler;
            this.WebFormActionHandler = webHandler;
            // Unlike the other three, the Silverlight handler is a value from a static helper, not
            // one of the readonly fields above.
            this.SilverLightActionHandler = TorveNor.ServiceLayer.Actions.Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("ApproveRejectActionHandler");
            this.MvcActionHandler = this.mvcActionHandler;
        }

        /// <summary>
        /// Only rejection takes notes here; Approve calls approveMethod and drops its notes
        /// argument, even though askForNotes is true.
        /// </summary>
        public ApproveRejectAction(String name, String description, InvokeServiceMethod approveMethod, InvokeServiceParamMethod<string> rejectWithNotes, string title, string label, string approveButtonLabel, string rejectButtonLabel, bool requireRejectNotes) : base(name, description)
        {
            this.approveMethod = approveMethod;
            this.rejectWithNotes = rejectWithNotes;
            this.title = title;
            this.label = label;
            this.approveButtonLabel = approveButtonLabel;
            this.rejectButtonLabel = rejectButtonLabel;
            this.requireRejectNotes = requireRejectNotes;
            this.askForNotes = true;
            this.CreateHandlers();
        }

        /// <summary>
        /// RequireApproveNotes can only become true through a constructor like this one, because it
        /// needs approveWithNotes to be set.
        /// </summary>
        public ApproveRejectAction(String name, String description, InvokeServiceParamMethod<string> approveWithNotes, InvokeServiceParamMethod<string> rejectWithNotes, string title, string label, string approveButtonLabel, string rejectButtonLabel, bool requireRejectNotes, bool requireApproveNotes) : base(name, description)
        {
            this.approveWithNotes = approveWithNotes;
            this.rejectWithNotes = rejectWithNotes;
            this.title = title;
            this.label = label;
            this.approveButtonLabel = approveButtonLabel;
            this.rejectButtonLabel = rejectButtonLabel;
            this.requireRejectNotes = requireRejectNotes;
            this.requireApproveNotes = requireApproveNotes;
            this.askForNotes = true;
            this.CreateHandlers();
        }

        /// <summary>
        /// This is the only overload that passes a category to the base constructor.
        /// </summary>
        public ApproveRejectAction(String name, String description, string category, InvokeServiceParamMethod<string> approveWithNotes, InvokeServiceParamMethod<string> rejectWithNotes, string title, string label, string approveButtonLabel, string rejectButtonLabel, bool requireRejectNotes, bool requireApproveNotes) : base(name, description, category)
        {
            this.approveWithNotes = approveWithNotes;
            this.rejectWithNotes = rejectWithNotes;
            this.title = title;
            this.label = label;
            this.approveButtonLabel = approveButtonLabel;
            this.rejectButtonLabel = rejectButtonLabel;
            this.requireRejectNotes = requireRejectNotes;
            this.requireApproveNotes = requireApproveNotes;
            this.askForNotes = true;
            this.CreateHandlers();
        }

        /// <summary>
        /// Button labels keep their "Approved" and "Reject" defaults.
        /// </summary>
        public ApproveRejectAction(String name, String description, InvokeServiceMethod approveMethod, InvokeServiceMethod rejectMethod, string title, string label) : base(name, description)
        {
            this.approveMethod = approveMethod;
            this.rejectMethod = rejectMethod;
            this.title = title;
            this.label = label;
            this.CreateHandlers();
        }

        /// <summary>
        /// Same delegate mix as the constructor taking button labels, but the button labels keep
        /// their defaults.
        /// </summary>
        public ApproveRejectAction(String name, String description, InvokeServiceMethod approveMethod, InvokeServiceParamMethod<string> rejectWithNotes, string title, string label, bool requireRejectNotes) : base(name, description)
        {
            this.approveMethod = approveMethod;
            this.rejectWithNotes = rejectWithNotes;
            this.title = title;
            this.label = label;
            this.requireRejectNotes = requireRejectNotes;
            this.askForNotes = true;
            this.CreateHandlers();
        }

        public ApproveRejectAction(String name, String description, InvokeServiceParamMethod<string> approveWithNotes, InvokeServiceParamMethod<string> rejectWithNotes, string title, string label, bool requireRejectNotes, bool requireApproveNotes) : base(name, description)
        {
            this.approveWithNotes = approveWithNotes;
            this.rejectWithNotes = rejectWithNotes;
            this.title = title;
            this.label = label;
            this.requireRejectNotes = requireRejectNotes;
            this.requireApproveNotes = requireApproveNotes;
            this.askForNotes = true;
            this.CreateHandlers();
        }

        [DataMember]
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        [DataMember]
        public string Label
        {
            get { return label; }
            set { label = value; }
        }

        [DataMember]
        public string ApproveButtonLabel
        {
            get { return approveButtonLabel; }
            set { approveButtonLabel = value; }
        }

        [DataMember]
        public string RejectButtonLabel
        {
            get { return rejectButtonLabel; }
            set { rejectButtonLabel = value; }
        }

        /// <summary>
        /// Derived from whether the notes delegate exists, so it can't be changed by a setter.
        /// </summary>
        public bool AllowApproveNotes
        {
            get
            {
                return approveWithNotes != null;
            }
        }

        public bool AllowRejectNotes
        {
            get
            {
                return rejectWithNotes != null;
            }
        }

        /// <summary>
        /// The stored flag counts only when a reject notes delegate exists. For example, after the
        /// constructor taking two plain methods, setting this to true still reads false.
        /// </summary>
        [DataMember]
        public bool RequireRejectNotes
        {
            get
            {
                // Both conditions must hold, so Reject never demands notes that it could not pass
                // on.
                return AllowRejectNotes && requireRejectNotes;
            }
            set
            {
                requireRejectNotes = value;
            }
        }

        /// <summary>
        /// Same rule as RequireRejectNotes, gated on approveWithNotes.
        /// </summary>
        [DataMember]
        public bool RequireApproveNotes
        {
            get
            {
                return AllowApproveNotes && requireApproveNotes;
            }
            set
            {
                requireApproveNotes = value;
            }
        }

        /// <summary>
        /// Settable on its own and does not change which delegate Approve or Reject calls.
        /// </summary>
        [DataMember]
        public bool AskForNotes
        {
            get
            {
                return askForNotes;
            }
            set
            {
                askForNotes = value;
            }
        }
        
        public void Approve(AbstractUserContext context, string entityID, string notes)
        {
            // IsNullOrEmpty rejects null and "" but accepts whitespace such as " ". The check runs
            // before any delegate call, so a failed check leaves the entity untouched.
            if (RequireApproveNotes && string.IsNullOrEmpty(notes))
            {
                throw new LoggedException("Notes cannot be empty");
            }

            // The notes delegate takes priority; the plain method is used only when no notes
            // delegate was supplied.
            if (approveWithNotes != null)
            {
                approveWithNotes(context, entityID, notes);
            }
            else
            {
                approveMethod(context, entityID);
            }
        }

        public void Reject(AbstractUserContext context, string entityID, string notes)
        {
            // Uses RequireRejectNotes, so with no reject notes delegate the stored flag has no
            // effect and null notes pass.
            if (RequireRejectNotes && string.IsNullOrEmpty(notes))
            {
                throw new LoggedException("Notes cannot be empty");
            }

            // The notes delegate receives notes as given, possibly null when notes are optional.
            if (rejectWithNotes != null)
            {
                rejectWithNotes(context, entityID, notes);
            }
            else
            {
                rejectMethod(context, entityID);
            }
        }
    }

}
