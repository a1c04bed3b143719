/*
 * Declares an action that shows a form read-only for a given assignment. It stores the assignment
 * id and an optional ViewOnlyFormInstruction, both serialized for the client, and hands handling
 * to the MVC read-only form handler.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.Utilities;
using TorveNor.Design.Flow.CoreSteps;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class ViewReadOnlyFormAction : BaseActionType
    {
        public ViewReadOnlyFormAction(string name, string description, string category, string assignmentId)
            : base(name, description, category)
        {
            this.AssignmentID = assignmentId;

            this.MvcActionHandler = new MvcActionHandler("ViewReadOnlyFormActionHandler", true);
        }

        /// <summary>
        /// The constructor doesn't set this, so it stays null until assigned.
        /// </summary>
        [DataMember]
        public ViewOnlyFormInstruction ViewOnlyFormInstruction { get; set; }

        [DataMember]
        public String AssignmentID { get; set; }
    }
}
