/*
 * Test helpers that check element registrations in configuration storage, either against an
 * expected-info object or against the registration they were copied from. AssertCopy is the hub.
 * It compares chosen properties by reflection, then element types, unit tests and their rule ids,
 * tags and cloned child registrations, and dispatches to flow, rule or matrix-rule checks that run
 * unit tests on both sides. CreateAssertAndDelete and CopyAndAssert make a registration under a
 * fresh GUID id, run the checks, and delete it in a finally block. Project-copy checks walk folder
 * trees recursively, pairing registrations by name and subfolders by entity name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using JaltaTec.UnitTests.Tests.Data.ORM;
using Decisions.FlowSets;
using Decisions.Logging;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Form;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Text;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Tagging;
using TorveNor.ServiceLayer.Services.UnitTesting;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Services.ConfigurationStorage
{
    /// <summary>
    /// Static helper with shared state: a map of behavior type names that are checked under a
    /// different name, and one ORM instance used for id lookups and existence checks.
    /// </summary>
    public static class ElementRegistrationAssertion
    {
        /// <summary>
        /// These should be added only if there's no other way number...
        /// </summary>
        private static readonly Dictionary<string, string> knownBehaviorRename = new Dictionary<string, string> {
            {typeof(FlowSetRuleBehavior).FullName, typeof(FlowSetDataReturnRuleBehavior).FullName}
        };
        /// <summary>
        /// Used to fetch matrix-rule side registrations and to test existence by id in AssertExists
        /// and AssertDoesNotExists.
        /// </summary>
        private static ORM<ElementRegistration> Orm = new ORM<ElementRegistration>();

        /// <summary>
        /// Looks the registration up by id with the current user context, fails the test if nothing
        /// is found, then delegates to the overload that checks the fetched registration.
        /// </summary>
        public static void Assert(string regId, ElementRegistrationAssertInfo assertInfo)
        {
            ElementRegistration created = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), regId);
            FrameworkUnitTestAssertion.AssertNotNull(created, "Element Registration is not found by ID: " + regId);

            Assert(created, assertInfo);
        }
        
        public static void Assert(ElementRegistration elReg, ElementRegistrationAssertInfo assertInfo)
        {
            // A pending rename takes precedence: with Name "A" and ExpectedRenameTo "B", the
            // registration must be named "B".
            string expectedName = assertInfo.ExpectedRenameTo ?? assertInfo.Name;
            FrameworkUnitTestAssertion.Assert(elReg.Name == expectedName, "Name is " + elReg.Name + ", but expected - " + assertInfo.Name);
            // ContainsAll lets the registration carry extra element types; only the expected ones
            // must be present.
            FrameworkUnitTestAssertion.Assert(elReg.ElementAttribute.ContainsAll(assertInfo.ElementTypes), "Has no expected set of Element Types - " + string.Join(",", assertInfo.ElementTypes));

            // Folder, behavior and tags are each checked only when the expected info supplies
            // them, so callers can leave them blank to skip the check.
            if (!string.IsNullOrEmpty(assertInfo.FolderId))
            {
                FrameworkUnitTestAssertion.Assert(elReg.EntityFolderID == assertInfo.FolderId, "Folder is " + elReg.EntityFolderID + ", but expected - " + assertInfo.FolderId);
            }

            //           When typename has been renamed
            //   |                    |
            //   V                    V   
            if (!string.IsNullOrEmpty(assertInfo.BehaviorTypeName))
            {
                // Expected behavior names found in knownBehaviorRename are swapped for their
                // mapped name first. For example, an expected FlowSetRuleBehavior full name is
                // compared against the FlowSetDataReturnRuleBehavior full name.
                AssertBehavior(elReg, knownBehaviorRename.ContainsKey(assertInfo.BehaviorTypeName) ? knownBehaviorRename[assertInfo.BehaviorTypeName] : assertInfo.BehaviorTypeName);
            }

            if (assertInfo.Tags.IsNotEmpty())
            {
                // Tags are looked up by the registration's component id together with the
                // ElementRegistration type's full name as the entity type key.
                string[] actualTags = TaggingService.GetTagsForEntity(elReg.ComponentRegistrationId, typeof(ElementRegistration).FullName);
                FrameworkUnitTestAssertion.Assert(actualTags.AreArraysEqual(assertInfo.Tags), "Expected different tags");
            }
        }

        public static void AssertBehavior(ElementRegistration elReg, string behaviorTypeName)
        {
            // Plain equality on the stored behavior type string, so the name must match in full,
            // namespace included.
            FrameworkUnitTestAssertion.AssertEqual(elReg.BehaviorType, behaviorTypeName);
        }

        public static void AssertIcon(ElementRegistration elReg, string imageId)
        {
            // Compares only the image id of the registration's icon with the expected id.
            FrameworkUnitTestAssertion.AssertEqual(elReg.GetIcon().ImageId, imageId);
        }

        /// <summary>
        /// Checks a copy against its source. With fromTemplate true, the copy was made from a
        /// template: template-specific data must be dropped, and fewer properties and step counts
        /// are compared.
        /// </summary>
        public static void AssertCopy(ElementRegistration source, ElementRegistration copy, bool fromTemplate = false)
        {
            // Only public instance properties named here are compared. With fromTemplate the
            // second list removes some of them, leaving SubElementType, Hidden and Inputs.
            string[] propsToCompare = new[] { "BehaviorType", "SubElementType", "Hidden", "InputData", "Inputs", "EntityDescription" };
            string[] skipPropsWhenCompareFromTemplate = new[] { "EntityDescription", "BehaviorType", "InputData", "OutcomeData" };

            // Mismatches are collected rather than asserted one by one, so a single failure
            // message lists every differing property with its expected and actual values.
            List<string> notEqualProps = new();
            List<string> expectedValues = new(), actualValues = new();

            foreach (PropertyInfo pi in typeof(ElementRegistration).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!propsToCompare.Contains(pi.Name)) continue;
                if (fromTemplate && skipPropsWhenCompareFromTemplate.Contains(pi.Name)) continue;

                object expected = pi.GetValue(source);
                object actual = pi.GetValue(copy);

                // Array-valued properties are compared element by element, because Equals on two
                // distinct array instances compares references and would report a difference even
                // for identical contents.
                if (expected is Array expectedArr && actual is Array actualArr)
                {
                    if (!expectedArr.AreArraysEqual(actualArr))
                    {
                        notEqualProps.Add(pi.Name);

                        // For a differing array property, every element of both arrays is
                        // appended, not just the mismatching ones.
                        foreach (var item in expectedArr) expectedValues.Add(item.ToString());
                        foreach (var item in actualArr) actualValues.Add(item.ToString());
                    }
                }
                else
                {
                    // The static object.Equals treats two nulls as equal and does not throw when
                    // only one side is null.
                    if (!Equals(expected, actual))
                    {
                        notEqualProps.Add(pi.Name);

                        // Null values are added as null entries, which string.Join renders as
                        // empty text in the message.
                        expectedValues.Add(expected?.ToString());
                        actualValues.Add(actual?.ToString());
                    }
                }
            }

            if (notEqualProps.Any()) FrameworkUnitTestAssertion.AssertAlways($"{notEqualProps.Count()} of different props: {string.Join(", ", notEqualProps)}, Expected: {string.Join(", ", expectedValues)} and Actual: {string.Join(", ", actualValues)}");

            if (fromTemplate)
            {
                // A copy made from a template must not inherit the Template element type or the
                // template's description.
                FrameworkUnitTestAssertion.Assert(!copy.ElementAttribute.Contains(ElementType.Template), "Template flag should not be copied over");
                FrameworkUnitTestAssertion.Assert(string.IsNullOrEmpty(copy.EntityDescription), "Template description should not be copied over");

                // FromTemplateId is required only when the source is not the designer's default
                // template for its type.
                if (!DesignerSettings.IsComponentIDDefaultTemplate(source.ComponentRegistrationId))
                    FrameworkUnitTestAssertion.Assert(Equals(copy.FromTemplateId, source.ComponentRegistrationId), "FromTemplate is not set");
            }
            else
            {
                // For a plain copy, each source element type must appear on the copy; this is a
                // subset check, so the two arrays may differ in order and length.
                ElementType[] expectedAttrs = source.ElementAttribute;
                ElementType[] actualAttrs = copy.ElementAttribute;

                foreach (var item in expectedAttrs)
                {
                    // Every source element type must be present, while extra types on the copy
                    // are accepted.
                    FrameworkUnitTestAssertion.Assert(actualAttrs.Any(el => el == item), "Copy ElementAttribute has a different ElementTypes. Expected: " + string.Join(", ", expectedAttrs.Select(el => el.ToString())) + " and Actual: " + string.Join(", ", actualAttrs.Select(el => el.ToString())));
                }
            }

            UnitTest[] expectedUnitTests = UnitTestHelper.GetUnitTests(source);
            UnitTest[] actualUnitTests = UnitTestHelper.GetUnitTests(copy);

            // The copy must have exactly as many unit tests as the source; unit tests are then
            // matched by EntityName.
            FrameworkUnitTestAssertion.Assert(Equals(expectedUnitTests.Length, actualUnitTests.Length), "Copy '" + copy.EntityName + "' has a different number of unit tests than the source '" + source.EntityName + "'");

            foreach (UnitTest sourceUnitTest in expectedUnitTests)
            {
                // Only unit tests whose extension data is AbstractUnitTestData with a non-empty
                // evaluation rule id are checked further. That rule id must start with the owning
                // registration's id and the rule registration must exist.
                if (sourceUnitTest.ExtensionData is AbstractUnitTestData expectedData && !string.IsNullOrEmpty(expectedData.RunUnitTestRuleId))
                {
                    FrameworkUnitTestAssertion.Assert(expectedData.RunUnitTestRuleId.StartsWith(source.ComponentRegistrationId), "Source UnitTest " + sourceUnitTest.EntityName + " has a wrong evaluation rule id");
                    AssertExists(expectedData.RunUnitTestRuleId);

                    UnitTest actualUnitTest = actualUnitTests.FirstOrDefault(u => u.EntityName == sourceUnitTest.EntityName);
                    FrameworkUnitTestAssertion.AssertNotNull(actualUnitTest, "UnitTest '" + sourceUnitTest.EntityName + "' is not found");

                    if (actualUnitTest.ExtensionData is AbstractUnitTestData actualData && !string.IsNullOrEmpty(actualData.RunUnitTestRuleId))
                    {
                        FrameworkUnitTestAssertion.Assert(actualData.RunUnitTestRuleId.StartsWith(copy.ComponentRegistrationId), "UnitTest " + actualUnitTest.EntityName + " has a wrong evaluation rule id");

                        // The copy's rule id, with the copy id replaced by the source id, must
                        // equal the source's rule id. For source id "S", copy id "C" and source
                        // rule "S.r1", the copy rule must be "C.r1".
                        FrameworkUnitTestAssertion.Assert(actualData.RunUnitTestRuleId.Replace(copy.ComponentRegistrationId, source.ComponentRegistrationId) == expectedData.RunUnitTestRuleId, "UnitTest " + actualUnitTest.EntityName + " has a wrong evaluation rule id");
                        AssertExists(actualData.RunUnitTestRuleId);
                    }
                }
            }

            // Tags here come through the TaggingService instance with the current user context,
            // unlike the static lookup in Assert.
            string[] expectedTags = TaggingService.Instance.GetTags(UserContextHolder.GetCurrent(), source.ComponentRegistrationId, typeof(ElementRegistration).FullName);
            string[] actualTags = TaggingService.Instance.GetTags(UserContextHolder.GetCurrent(), copy.ComponentRegistrationId, typeof(ElementRegistration).FullName);
            FrameworkUnitTestAssertion.Assert(expectedTags.AreArraysEqual(actualTags, false), "Copy '" + copy.EntityName + "' has a different set of tags than the source '" + source.EntityName + "'");

            // Each ElementRegistration the source clones on copy must exist on the copy side, at
            // the id obtained by swapping the source id for the copy id. Other entity kinds and a
            // null array are skipped.
            IORMEntity[] entitiesToClone = source.GetEntitiesToCloneOnCopy();
            entitiesToClone?.ToList().ForEach(entityToClone =>
            {
                ElementRegistration copiedEntityToClone = entityToClone as ElementRegistration;
                if (copiedEntityToClone != null)
                {
                    string expectedCopiedId = copiedEntityToClone.ComponentRegistrationId.Replace(source.ComponentRegistrationId, copy.ComponentRegistrationId);
                    AssertExists(expectedCopiedId);
                }
            });

            // The type-specific checks are separate ifs, not else-ifs, so a registration reporting
            // more than one kind gets each matching check. Nothing runs without configuration
            // data.
            if (source.HasConfiguratonData)
            {
                if (source.IsFlow)
                {
                    AssertFlowCopy(source, copy, fromTemplate);
                }

                if (source.IsRule)
                {
                    AssertRuleCopy(source, copy, fromTemplate);
                }

                if (source.IsMatrixRule)
                {
                    AssertMatrixRuleCopy(source, copy);
                }
            }
        }

        /// <summary>
        /// Checks that the copy carries flow data and behaves like the source by running both
        /// flows' unit tests and comparing the results.
        /// </summary>
        private static void AssertFlowCopy(ElementRegistration source, ElementRegistration copy, bool fromTemplate = false)
        {
            FrameworkUnitTestAssertion.AssertNotNull(copy.GetObject<Flow>(), "Flow data is not there");
            Flow expectedFlow = source.GetObject<Flow>(), actualFlow = copy.GetObject<Flow>();

            // The step count is compared only for plain copies; a flow made from a template may
            // have a different number of steps.
            FrameworkUnitTestAssertion.Assert(fromTemplate || expectedFlow.GetSteps().Length == actualFlow.GetSteps().Length, "Copy has a different number of flow steps");

            // Executing unit tests for both ids runs real flow logic, so this check depends on the
            // source's unit tests passing or failing deterministically.
            var expectedFlowResults = UnitTestService.Instance.ExecuteUnitTestsForFlow(UserContextHolder.GetCurrent(), source.ComponentRegistrationId);
            var actualFlowResults = UnitTestService.Instance.ExecuteUnitTestsForFlow(UserContextHolder.GetCurrent(), copy.ComponentRegistrationId);

            // Результаты должны приходить в одинаковом порядке - иначе алгоритм работы консоли "Unit Tests" работает не верно, в принципе
            expectedFlowResults = expectedFlowResults.OrderBy(s => s.UnitTestName).ToArray();
            // Sorting both sides by unit test name lets the results be paired by position in the
            // AreEqual comparison below.
            actualFlowResults = actualFlowResults.OrderBy(s => s.UnitTestName).ToArray();

            // Each pair of results is equal when their ResultType matches, with null-conditional
            // access so two null entries count as equal. Other result details are not compared.
            FrameworkUnitTestAssertion.Assert(expectedFlowResults.AreEqual(actualFlowResults, (a, b) => a?.ResultType == b?.ResultType), "Unit Test Results are different");
        }

        /// <summary>
        /// Rule counterpart of AssertFlowCopy. Here the step count is compared even for template
        /// copies, and the results are compared in the order the service returns them, without
        /// sorting.
        /// </summary>
        private static void AssertRuleCopy(ElementRegistration source, ElementRegistration copy, bool fromTemplate = false)
        {
            FrameworkUnitTestAssertion.AssertNotNull(copy.GetObject<Rule>(), "Rule data is not there");
            Rule expectedRule = source.GetObject<Rule>(), actualRule = copy.GetObject<Rule>();

            // Step counts must match exactly; only the number of steps is compared, not their
            // contents.
            FrameworkUnitTestAssertion.Assert(expectedRule.Steps.Length == actualRule.Steps.Length, "Copy has a different number of steps");

            var expectedRuleResults = UnitTestService.Instance.ExecuteUnitTestsForRule(UserContextHolder.GetCurrent(), source.ComponentRegistrationId);
            var actualRuleResults = UnitTestService.Instance.ExecuteUnitTestsForRule(UserContextHolder.GetCurrent(), copy.ComponentRegistrationId);
            FrameworkUnitTestAssertion.Assert(expectedRuleResults.AreEqual(actualRuleResults, (a, b) => a?.ResultType == b?.ResultType), "Unit Test Results are different");
        }

        private static void AssertMatrixRuleCopy(ElementRegistration source, ElementRegistration copy)
        {
            FrameworkUnitTestAssertion.AssertNotNull(copy.GetObject<MatrixRule>(), "MatrixRule data is not there");

            // Matrix rules keep their left and top flows as separate registrations whose ids have
            // "_left" and "_top" appended. Each must be copied
            // whenever the source has one.
            ElementRegistration sourceLeft = Orm.Fetch(source.ComponentRegistrationId + "_left");
            // A side absent on the source is skipped, so a copy without that side passes. When the
            // source has one, the copy must have it too.
            if (sourceLeft != null)
            {
                ElementRegistration copyLeft = Orm.Fetch(copy.ComponentRegistrationId + "_left");
                FrameworkUnitTestAssertion.AssertNotNull(copyLeft, "Left flow is not copied");
                // Recursive AssertCopy with fromTemplate false, so the side flow gets the full
                // property, unit test, tag and flow checks.
                AssertCopy(sourceLeft, copyLeft);
            }

            ElementRegistration sourceTop = Orm.Fetch(source.ComponentRegistrationId + "_top");
            if (sourceTop != null)
            {
                ElementRegistration copyTop = Orm.Fetch(copy.ComponentRegistrationId + "_top");
                FrameworkUnitTestAssertion.AssertNotNull(copyTop, "Top flow is not copied");
                AssertCopy(sourceTop, copyTop);
            }
        }

        /// <summary>
        /// A registration counts as valid only when GetValidationIssues returns an empty array.
        /// </summary>
        public static void AssertIsValid(ElementRegistration eReg)
        {
            FrameworkUnitTestAssertion.Assert(eReg.GetValidationIssues().Length == 0, "Element Registration is not valid");
        }

        /// <summary>
        /// Creates a registration from createInfo, asserts it, optionally checks it against its
        /// type's default template and stores declared input data, then runs the callback. The
        /// registration is deleted at the end whether or not a check failed.
        /// </summary>
        public static void CreateAssertAndDelete(ElementRegistrationAssertInfo createInfo, Action<ElementRegistration> onCreated = null)
        {
            // A fresh GUID becomes the new registration's id, so repeated runs don't collide and
            // the finally block knows what to delete.
            string fullName = Guid.NewGuid().ToString();
            ElementRegistration created = null;
            try
            {
                // Only the first element type is passed for creation, so ElementTypes must not be
                // empty. An empty array makes the index throw, and the catch below reports it as a
                // test failure.
                created = ElementRegistrationUtils.CreateWithConfigurationData(createInfo.FolderId, createInfo.Name, templateId: null, createInfo.ElementTypes[0], createInfo.BehaviorTypeName, fullName);
                Assert(created, createInfo);

                // check copying from that one:
                string defaultTemplate = DesignerSettings.GetDefaultTemplateForElementType(createInfo.ElementTypes[0]);
                // The template comparison runs only when the designer has a default template for
                // this element type; the created registration is treated as its copy.
                if (!string.IsNullOrEmpty(defaultTemplate))
                {
                    AssertCopy(source: ElementRegistrationUtils.Fetch(defaultTemplate), copy: created, fromTemplate: true);
                }

                // Input data is applied after the asserts above and saved together with the
                // written configuration object, so those checks see the registration as first
                // created.
                if (createInfo.InputData != null)
                {
                    IInputDataProvider incons = created.GetObject<IInputDataProvider>();
                    incons.SetDeclaredInputData(createInfo.InputData);

                    ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), created, WritableHelper.Write(incons));
                }

                // The callback receives the registration after any input data has been saved and
                // before it is deleted.
                onCreated?.Invoke(created);
            }
            catch (Exception ex)
            {
                // Any exception, including a failed assertion from the steps above, becomes a
                // failure carrying the exception's full text.
                FrameworkUnitTestAssertion.AssertAlways(ex.ToString());
            }
            finally
            {
                if (!string.IsNullOrEmpty(fullName))
                    ConfigurationStorageService.Instance.Delete(UserContextHolder.GetCurrent(), fullName);
            }
        }

        /// <summary>
        /// Resolves the source by id with the current user context, reports a failure when it is
        /// missing, and passes the result to the copy check.
        /// </summary>
        internal static void CopyAndAssert(string regId, Action<ElementRegistration> onCopied = null)
        {
            ElementRegistration sourceEl = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), regId);
            if (sourceEl == null) FrameworkUnitTestAssertion.AssertAlways("Registration is not found by Id: " + regId);

            CopyAndAssert(sourceEl, onCopied);
        }

        /// <summary>
        /// Copies the source under a new GUID id, lets beforeAssert inspect or change the copy,
        /// runs AssertCopy, and deletes the copy afterwards.
        /// </summary>
        internal static void CopyAndAssert(ElementRegistration source, Action<ElementRegistration> beforeAssert = null)
        {
            if (source == null) throw new ArgumentNullException("Source is null and must be not found");

            string destFullName = Guid.NewGuid().ToString();
            ElementRegistration copy = null;
            try
            {
                // Null folder and name are passed, so the destination folder and name are left for
                // Copy to choose; only the new id is fixed.
                copy = ElementRegistrationUtils.Copy(source.ComponentRegistrationId, newFolderId: null, newName: null, newRegId: destFullName);
                beforeAssert?.Invoke(copy);
                AssertCopy(source, copy);
            }
            catch (Exception ex)
            {
                // Exceptions from copying, the callback or the checks are reported as one failure
                // with the exception text.
                FrameworkUnitTestAssertion.AssertAlways(ex.ToString());
            }
            finally
            {
                // The copy is deleted even when the checks failed. The loop below then requires
                // its cloned child registrations to be gone, so deleting the copy must also remove
                // its children.
                if (!string.IsNullOrEmpty(destFullName))
                    ConfigurationStorageService.Instance.Delete(UserContextHolder.GetCurrent(), destFullName);

                IORMEntity[] entitiesToClone = source.GetEntitiesToCloneOnCopy();
                entitiesToClone?.ToList().ForEach(entityToClone =>
                {
                    ElementRegistration clonedEntity = entityToClone as ElementRegistration;
                    if (clonedEntity != null)
                    {
                        // Same id mapping as in AssertCopy. The copy reference is null-conditional
                        // because Copy may have thrown before assigning it.
                        string expectedCopiedId = clonedEntity.ComponentRegistrationId.Replace(source.ComponentRegistrationId, copy?.ComponentRegistrationId);
                        AssertDoesNotExists(expectedCopiedId);
                    }
                });
            }
        }

        /// <summary>
        /// Both existence checks ask the shared ORM by registration id. A caller's message replaces
        /// the default text, which names the id.
        /// </summary>
        internal static void AssertExists(string regId, string message = null) => FrameworkUnitTestAssertion.Assert(Orm.Exists(regId), message ?? "Element Registration does not exist with Id: " + regId);
        internal static void AssertDoesNotExists(string regId, string message = null) => FrameworkUnitTestAssertion.Assert(!Orm.Exists(regId), message ?? "Element Registration exist with Id: " + regId);

        /// <summary>
        /// Looks up both folders by id with the current user context and checks the tree without a
        /// name format, so copies must keep their source names.
        /// </summary>
        public static void AssertProjectCopy(string sourceId, string targetId, string excludeFolderId = null)
        {
            Folder sourceFolder = FolderService.Instance.GetByID(UserContextHolder.GetCurrent(), sourceId);
            Folder targetFolder = FolderService.Instance.GetByID(UserContextHolder.GetCurrent(), targetId);
            AssertProjectCopy(sourceFolder, targetFolder, excludeFolderId);
        }

        /// <summary>
        /// Recursively checks that a copied project folder mirrors the source. Each folder level
        /// must hold the same number of registrations, and each one must be found by name and pass
        /// AssertCopy.
        /// </summary>
        public static void AssertProjectCopy(Folder sourceFolder, Folder targetFolder, string excludeFolderId = null, string newNameFormat = null)
        {
            ElementRegistration[] sourceRegs = Folder.GetEntitiesInFolder<ElementRegistration>(sourceFolder.FolderID);
            ElementRegistration[] targetRegs = Folder.GetEntitiesInFolder<ElementRegistration>(targetFolder.FolderID);
            FrameworkUnitTestAssertion.Assert(sourceRegs.Length == targetRegs.Length, "Folder '" + sourceFolder.EntityName + "': " + string.Format("expected {0} entities, but {1}", sourceRegs.Length, targetRegs.Length));
            foreach (ElementRegistration expectedReg in sourceRegs)
            {
                // With a format such as "{0} copy", the copy of "Orders" is looked up as "Orders
                // copy"; without one the name must be unchanged.
                var expectedCopyName = newNameFormat == null ? expectedReg.EntityName : string.Format(newNameFormat, expectedReg.EntityName);
                ElementRegistration copyReg = targetRegs.FirstOrDefault(el => el.Name == expectedCopyName);
                FrameworkUnitTestAssertion.AssertNotNull(copyReg, "Copy for " + expectedReg.EntityName + " is not found after Designer Project cloned");
                AssertCopy(expectedReg, copyReg);
            }

            var sourceSubFolders = Folder.GetEntitiesInFolder<Folder>(sourceFolder.FolderID).Where(f => !f.IsHistoryFolder()); // don't know much about history folders. You never know where it's been...
            var destSubFolders = Folder.GetEntitiesInFolder<Folder>(targetFolder.FolderID).Where(f => !f.IsHistoryFolder()); // Not sure what it is, but history folders are not cloned. At least a while ago. Unit Tests are there for a reason...
            foreach (Folder sourceSubFolder in sourceSubFolders)
            {
                // The excluded folder is skipped at every depth, because the same id is passed
                // down the recursion.
                if (sourceSubFolder.FolderID == excludeFolderId) continue;

                // Subfolders are paired by entity name only; extra subfolders on the target side
                // are not reported.
                Folder copySubFolder = destSubFolders.FirstOrDefault(f => f.EntityName == sourceSubFolder.EntityName);
                FrameworkUnitTestAssertion.AssertNotNull(copySubFolder, "Copy for " + sourceSubFolder.EntityName + " is not found after Designer Project cloned");

                // The name format is passed down, so nested registrations must follow the same
                // renaming rule as the top level.
                AssertProjectCopy( sourceSubFolder, copySubFolder, excludeFolderId, newNameFormat);
            }
        }

        /// <summary>
        /// Opens an edit session suited to the registration's first matching type, checked in the
        /// order Flow, Rule, MatrixRule, Report, TextMerge. The check passes when the service call
        /// returns without throwing.
        /// </summary>
        public static void AssertOpenSession(ElementRegistration registration)
        {
            AbstractUserContext ctx = UserContextHolder.GetCurrent();
            if (registration.ElementAttribute.Contains(ElementType.Flow))
            {
                FlowEditSession flowSession = FlowEditService.Instance.OpenFlowForEditing(ctx, registration.ComponentRegistrationId);
            }
            else if (registration.ElementAttribute.Contains(ElementType.Rule))
            {
                RuleEditSession ruleSession = RuleEditService.Instance.OpenRuleForEditing(ctx, registration.ComponentRegistrationId);
            }
            else if (registration.ElementAttribute.Contains(ElementType.MatrixRule))
            {
                MatrixRuleEditSessionCreated session = MatrixRuleEditService.Instance.StartEditSession(ctx, registration.ComponentRegistrationId);
            }
            else if (registration.ElementAttribute.Contains(ElementType.Report))
            {
                DesignReportContext reportContext = new ReportService().GetReportContext(ctx, registration.EntityFolderID, registration.ComponentRegistrationId, null);
            }
            else if (registration.ElementAttribute.Contains(ElementType.TextMerge))
            {
                TextMergeEditService.Instance.OpenTextMergeForEditing(ctx, registration.ComponentRegistrationId);
            }
            else
            {
                // Other element types fail the test through this exception, which names the
                // registration.
                throw new NotImplementedException("Unit Tests have no idea how to open session for " + registration.EntityName + "/" + registration.ComponentRegistrationId + ". Please, go ahead and teach for it.");
            }
        }

        /// <summary>
        /// Deletes and restores a registration, and when it has a companion enabled rule, checks
        /// that the rule survives with the same number of steps.
        /// </summary>
        public static void AssertDeleteUndelete(string regId)
        {
            // The companion rule is looked up under the registration id with ".enabledRule"
            // appended, and its step count is recorded before deletion.
            var rule = ElementRegistrationUtils.Fetch(regId + ".enabledRule");
            bool isThereARule = false;
            int rulesStepsLength = 0;
            if (rule != null)
            {
                isThereARule = true;
                rulesStepsLength = rule.GetObject<Rule>().Steps.Length;
            }

            EntityAssertion.AssertDeleteUndelete(ElementRegistrationUtils.Fetch(regId, false, true));

            if (isThereARule)
            {
                // The rule is fetched again after the restore, so the comparison uses stored data
                // rather than the instance read before deletion.
                rule = ElementRegistrationUtils.Fetch(regId + ".enabledRule");
                FrameworkUnitTestAssertion.AssertNotNull(rule, "Enabled rule must exist");
                FrameworkUnitTestAssertion.Assert(rulesStepsLength == rule.GetObject<Rule>().Steps.Length, "Enabled rule is different than it was before delete");
            }
        }

        /// <summary>
        /// Fetches the folder by id and deletes every ElementRegistration that FolderService
        /// returns for it, one at a time through each entity's Delete.
        /// </summary>
        public static void CleanUpFolder(string folderId)
        {
            Folder copyHolder = FolderService.Instance.GetByID(UserContextHolder.GetCurrent(), folderId);
            FolderService.GetFolderEntities<ElementRegistration>(copyHolder.FolderID).ToList().ForEach(e => e.Delete());
        }

    }
}
