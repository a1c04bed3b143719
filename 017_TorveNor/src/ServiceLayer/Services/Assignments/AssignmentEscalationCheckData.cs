using System;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    /// <summary>
    /// When an assignment must be checked next, and which escalation that check is for.
    /// </summary>
    public class AssignmentEscalationCheckData
    {
        public AssignmentHandlerEscalationType EscalationType { get; set; }

        public DateTime When { get; set; }
    }
}
