/*
 * Returns every value declared in the AssignmentFolderRights enum as a typed array, in the order
 * Enum.GetValues yields them.
 */
using System;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    public static class AssignmentFolderRightsHelper
    {
        public static AssignmentFolderRights[] GetAll()
        {
            return Enum.GetValues(typeof(AssignmentFolderRights)).Cast<AssignmentFolderRights>().ToArray();
        }
    }
}
