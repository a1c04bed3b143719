/*
 * Plain data holder: settable properties group an assignee email, two assignments, account and
 * group arrays and an integer, with no logic.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;

namespace JaltaTec.UnitTests.Tests.Services
{
    public class AssignmentAssertion
    {
        public string AssigneeEmail { get; set; }
        public Assignment Assignment { get; set; }
        public Assignment ExcludedAssignment { get; set; }
        /// <summary>
        /// No property has an initializer, so each array stays null until a caller sets it.
        /// </summary>
        public Account[] AllAccounts { get; set; }
        public Group[] Groups { get; set; }
        public Account[] AsAccounts { get; set; }
        public int AccountsDiff { get; set; }
    }
}
