/*
 * Checks, for three fixed element registrations, that the designer service marks the designer held
 * in a mapping context as changed and that resetting clears the mark.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Tests.Design;
using TorveNor;
using TorveNor.ProjectConversion;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.RuleTable;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Flow.Mapping;
using System.ServiceModel;

namespace Decisions.UnitTests.Tests.Services
{
    public class DesignersApiTests : IUnitTest
    {
        /// <summary>
        /// Ids of stored elements; each one is fetched and checked in turn by SetDesignerChanged.
        /// </summary>
        private const string FlowId = "31fb6502-0183-11eb-b14e-9078415702be";
        private const string RuleId = "3b37c784-0183-11eb-b14e-9078415702be";
        private const string MatrixRuleId = "d7b9464c-0183-11eb-b14e-9078415702be";

        public void SetDesignerChanged()
        {
            foreach (var id in new[] { FlowId, RuleId, MatrixRuleId })
            {
                var registration = ElementRegistrationUtils.Fetch(id);
                // Exceptions from building the context or from the checks are caught and reported
                // through AssertAlways, naming the registration's element attributes joined by
                // commas.
                try
                {
                    var context = MappingContext.CreateFromRegistration(registration);
                    CommonDesignerService.Instance.SetDesignerChanged(UserContextHolder.GetCurrent(), context);
                    FrameworkUnitTestAssertion.Assert(context.GetObject<IDesignerTrackChange>().IsChanged(), 
                        "Designer should be marked as changed");
                    // Resetting after the first check lets the second check show that the flag can
                    // also be cleared.
                    context.GetObject<IDesignerTrackChange>().ResetChanged();
                    FrameworkUnitTestAssertion.Assert(!context.GetObject<IDesignerTrackChange>().IsChanged(), 
                        "Designer should be marked as not changed");
                }
                catch (Exception e)
                {
                    FrameworkUnitTestAssertion.AssertAlways(
                        $"Failed for registration [{string.Join(", ", registration.ElementAttribute.Select(e => e.ToString()))}]: {e}");
                }
            }
        }
    }
}
