/*
 * Tests of the configuration storage service, all run through a logged-in admin session. They
 * cover lookups by folder and name and by behavior type, copying of ordinary and end forms,
 * delete/undelete of registered elements, and a sweep over every truth table. SetupMethod stores
 * the admin context in a field before the tests use it. Each copy test reads the control names of
 * the source form, creates the copy, finds it by folder and name, compares its controls with the
 * source's, and then deletes the copy in a finally block.
 */
using System;
using System.Diagnostics;
using System.Linq;
using JaltaTec.UnitTests.Tests.Services.ConfigurationStorage;
using JaltaTec.UnitTests.Tests.Utilities;
using NorbeTix.UI.Forms;
using TorveNor.ComponentData;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Services {
    [FrameworkUnitTestCategory("Configuration Storage")]
    public class ConfigurationStorageTests : IUnitTest {
        /// <summary>
        /// Set by SetupMethod and used for the service calls in the copy tests and their helper.
        /// The lookup tests and data reads use UserContextHolder.GetCurrent() instead.
        /// </summary>
        private SessionUserContext adminUserContext;

        [UnitTestSetupMethod]
        public void SetupMethod() {
            adminUserContext = Helpers.LoginAndGetSessionUserContext();
        }

        /// <summary>
        /// Every registration returned must carry exactly the requested name, which is given
        /// without an extension. With no matches the loop runs zero times and the test passes.
        /// </summary>
        public void FindByFolderAndName() {
            var nameWithoutExtension = "Non-CatchableExceptionTestFlow";
            var configurations = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(
                UserContextHolder.GetCurrent(),
                "8825e4d1-603b-11e4-843d-902b34b816c8",
                nameWithoutExtension);

            // check

            foreach (var conf in configurations) {
                FrameworkUnitTestAssertion.Assert(conf.Name == nameWithoutExtension,
                    "Find Configuration by folder and name does't give correct element");
            }
        }

        /// <summary>
        /// Compares the full type name of each result's behavior type with UnitTestFlowBehavior's
        /// full name. An empty result passes as well.
        /// </summary>
        public void FindByBehavior() {
            var configurations = ConfigurationStorageService.Instance.FindConfigurationsByBehaviour(
                UserContextHolder.GetCurrent(),
                typeof(UnitTestFlowBehavior).FullName
            );

            // check
            foreach (var conf in configurations) {
                FrameworkUnitTestAssertion.Assert(conf.GetBehaviorType().ToString() == typeof(UnitTestFlowBehavior).FullName,
                    "Find Configurations by behaviour does't give correct element");
            }
        }

        public void CopyNormalForm() {
            // Declared outside the try so the finally block can delete the copy this test created.
            ElementRegistration copiedForm = null;

            string copiedFormName = "CopyBasicTestForm";
            string copiedFormFolderId = "836dcdc2-bfc7-11e7-a22e-c01885cff1d3";
            string originalFormId = "9b603239-bfc7-11e7-a22e-c01885cff1d3";

            try {
                // The baseline is read before copying, so it reflects the source form as stored.
                var controlsInsideOriginalForm =
                    GetControlsInsideOriginalForm(originalFormId);

                ConfigurationStorageService.Instance.CreateFormCopy(adminUserContext, originalFormId, copiedFormName, copiedFormFolderId);

                // The copy is located by folder and name, taking the first match, or null when
                // there is none.
                copiedForm = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(
                        adminUserContext, copiedFormFolderId, copiedFormName)
                    .FirstOrDefault();

                AssertControlInsideCopiedForm(copiedForm, controlsInsideOriginalForm);
            }
            finally {
                new ORM<ElementRegistration>().Delete(copiedForm);
            }
        }

        /// <summary>
        /// Follows the same steps as CopyNormalForm, but makes the copy through CreateEndFormCopy.
        /// </summary>
        public void CopyEndForm() {
            ElementRegistration copiedForm = null;

            string copiedFormFolderId = "30fa47d1-189a-11e9-b3b3-902b34b816c8";
            string originalFormId = "4a5adc4d-189a-11e9-b3b3-902b34b816c8";

            string copiedFormName = "DisplayAttributeFormCopy";

            try {
                var controlsInsideOriginalForm =
                    GetControlsInsideOriginalForm(originalFormId);

                ConfigurationStorageService.Instance.CreateEndFormCopy(adminUserContext, originalFormId, copiedFormName, copiedFormFolderId);

                copiedForm = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(
                        adminUserContext, copiedFormFolderId, copiedFormName)
                    .FirstOrDefault();

                AssertControlInsideCopiedForm(copiedForm, controlsInsideOriginalForm);
            }
            finally {
                new ORM<ElementRegistration>().Delete(copiedForm);
            }
        }

        /// <summary>
        /// Loads the registration by id through the base entity service interface and fetches its
        /// stored bytes by ComponentRegistrationId. It parses those bytes into a form surface and
        /// returns the names of all its controls. The same read path is used on the copy, so both
        /// sides are compared in one form.
        /// </summary>
        private string[] GetControlsInsideOriginalForm(string id) {
            ElementRegistration originalForm = ((IBaseEntityService<ElementRegistration>) ConfigurationStorageService.Instance).GetByID(adminUserContext, id);

            byte[] data = ConfigurationStorageService.Instance
                .GetConfigurationData(UserContextHolder.GetCurrent(), originalForm.ComponentRegistrationId);

            FormSurface surface = FormSurfaceHelpers.ReadSurface(data, originalForm.ComponentRegistrationId, false, false);

            var allControls = FormSurfaceHelpers.GetAllControls(surface, false, true);

            return allControls;
        }

        /// <summary>
        /// The null check comes first because the following lines dereference copiedForm.
        /// </summary>
        private void AssertControlInsideCopiedForm(ElementRegistration copiedForm, string[] controlsInsideOriginalForm) {
            FrameworkUnitTestAssertion.Assert(copiedForm != null, "Copied Form should not be null");

            var copiedFormData = ConfigurationStorageService.Instance
                .GetConfigurationData(UserContextHolder.GetCurrent(), copiedForm.ComponentRegistrationId);

            var copiedFormSurface =
                FormSurfaceHelpers.ReadSurface(copiedFormData, copiedForm.ComponentRegistrationId, false, false);

            var copiedFormAllControls = FormSurfaceHelpers.GetAllControls(copiedFormSurface, false, true);

            // Except yields the source controls missing from the copy, with duplicates collapsed,
            // so extra controls in the copy do not fail the test. For example, source {a,b} and
            // copy {a,b,c} give an empty set and pass, while copy {a} gives {b} and fails.
            var notMatchControls = controlsInsideOriginalForm.Except(copiedFormAllControls);
            FrameworkUnitTestAssertion.Assert(notMatchControls.Count() == 0, "After copying form, controls inside it does't copied");
        }

        /// <summary>
        /// Each test passes a stored registration id to the shared delete/undelete assertion.
        /// </summary>
        public void DeleteUndelete_FlowWithRelatedEntities() => ElementRegistrationAssertion.AssertDeleteUndelete("f2fe14e6-ab3a-11ea-b136-9078415702be");

        public void DeleteUndelete_FlowWithEnabledRule() => ElementRegistrationAssertion.AssertDeleteUndelete("bfa82a23-b615-11ea-b138-9078415702be");

        public void DeleteUndelete_MatrixRule() => ElementRegistrationAssertion.AssertDeleteUndelete("5db40941-ae2f-11ea-b137-9078415702be");

        public void TestTruthTablesBehavior() {
            var rootUserContext = UserContextHolder.GetRootUserContext();
            // Runs as the root user and checks every truth table registration visible to that
            // user.
            var registrations = ConfigurationStorageService.Instance.FindConfigurations(rootUserContext, new[] { ElementType.TruthTable });

            if (registrations.IsNotEmpty()) {
                Debug.WriteLine("Testing {0} entities of type {1}", registrations.Length, ElementType.TruthTable);
            }

            foreach (var element in registrations) {
                // Each element has its own try, so one failure is reported with its entity name
                // and folder and the loop moves on to the next table.
                try {
                    var truthtable = element.GetObject<Rule>(false);
                    // If GetObject returns null, the null-conditional makes the second comparison
                    // false, so only the BehaviorType string decides the result.
                    if (element.BehaviorType == typeof(DefaultRuleBehavior).FullName || truthtable?.GetRuleBehavior().GetType() == typeof(DefaultRuleBehavior)) {
                        FrameworkUnitTestAssertion.AssertAlways(
                            "TruthTables can not have " + typeof(DefaultRuleBehavior).FullName + ", but '" + element.ComponentRegistrationId + "' still has it");
                    }

                    // The icon is checked only for tables whose stored behavior is
                    // DefaultTruthTableBehaviour.
                    if (element.BehaviorType == typeof(DefaultTruthTableBehaviour).FullName) {
                        ElementRegistrationAssertion.AssertIcon(element, "behavior icons|table.svg");
                    }
                }
                catch (Exception e) {
                    FrameworkUnitTestAssertion.AssertAlways(
                        "Cannot testing truthtable {0} in folder {1}. Exception {2}",
                        element.EntityName, element.FolderFullPath, e);
                }
            }
        }
    }
}
