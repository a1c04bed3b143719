/*
 * Records, as an ORM entity, the role type an assignment applies to, held through a relationship
 * on the assigned_to_role key. After deletion it has AssignmentService rebuild role assignments
 * for the owning Assignment's folder.
 */
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    [ORMEntity]
    public class AssignedToRole : AssignedTo
    {
        /// <summary>
        /// Declared as KeyContained; AssignedRole reads and writes its Value.
        /// </summary>
        ORMRelationship<AssignmentRoleType> assigedtoRole = new ORMRelationship<AssignmentRoleType>("assigned_to_role", ORMRelationshipType.KeyContained, false);

        public AssignedToRole()
        {
            
        }

        public AssignedToRole(string assignmentID, AssignmentRoleType role) : base(assignmentID)
        {
            this.AssignedRole = role;
        }

        public AssignmentRoleType AssignedRole
        {
            get { return assigedtoRole.Value; }
            set{ assigedtoRole.Value = value;}
        }

        public override void AfterDelete()
        {
            base.AfterDelete();
            ORM<Assignment> orm = new ORM<Assignment>();
            Assignment assignment = orm.Fetch(AssignmentID, false, false);
            // Skipped when the Assignment is missing or has no folder; otherwise both the folder
            // ID and the assignment ID are passed.
            if (assignment != null && assignment.EntityFolderID != null)
                AssignmentService.BuildAssignmentsForRole(assignment.EntityFolderID, assignment.AssignmentId);
        }

        public override string ToString()
        {
            // Returns an empty string rather than a label when no role is set.
            if (AssignedRole != null)
                return $"Role Type : {AssignedRole.EntityName}";

            return string.Empty;
        }
    }
}
