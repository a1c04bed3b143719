/*
 * Tests the creation of element registrations in configuration storage, reading each one back by
 * id and checking its name, folder, element types and behavior type name. The helper-based tests
 * build an ElementContextInfo, pass it to CreateElementRegistrationHelper.Create, fetch the result
 * with ConfigurationStorageService.GetInternal and assert on it inside try/finally, so the delete
 * runs even when an assertion throws. The bulk tests first call CleanUpFolder on a fixed folder.
 * They then find every public type that implements a behavior interface by reflection and hand one
 * ElementRegistrationAssertInfo per type to ElementRegistrationAssertion.CreateAssertAndDelete,
 * sometimes with a callback that inspects the registration.
 */
using JaltaTec.UnitTests.Tests.Services.ConfigurationStorage;
using TorveNor.ComponentData;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.EntityActions;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.ActionRuleFilter;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.IO;
using System.Linq;

namespace JaltaTec.UnitTests.Tests.Design
{
	/// <summary>
	/// Test suite grouped under the "Configuration Storage" category; each public method creates
	/// registrations through a different entry point and compares them with expected values.
	/// </summary>
	[FrameworkUnitTestCategory("Configuration Storage")]
	public class CreateElementRegistrationTests : AuthenticatedTest
	{
		public const string DESIGNER_FOLDER_ID = "69e3998a-68ac-11e6-9c89-002713cdf0f6";
		private const string ENTITY_EXTENSIONS_FOLDER_ID = "adcfad44-695a-11e6-9c89-002713cdf0f6";

		/// <summary>
		/// Template ids are passed by CreateDefaultElementRegistrations as the templateId argument
		/// of Create, one for flows and one for rules.
		/// </summary>
		private const string FLOW_TEMPLATE_ID = "67cdcebe-68ad-11e6-9c89-002713cdf0f6";
		private const string RULE_TEMPLATE_ID = "b8164769-78d2-4b1e-968b-3c3a978f0875";

		public const string CREATE_FOLDER_ID = "b46c3c3f-71cb-11ea-b11a-9078415702be";

		public CreateElementRegistrationTests() : base(true)
		{
		}

		/// <summary>
		/// Each behavior is registered twice in the designer folder, once without and once with a
		/// template. The expected behavior type name is the same in both cases, so the template
		/// case checks that the template alone supplies it.
		/// </summary>
		public void CreateDefaultElementRegistrations()
		{
			Create(ElementType.Flow, DESIGNER_FOLDER_ID, typeof(ConverterFlowBehavior).FullName);
			Create(ElementType.Flow, DESIGNER_FOLDER_ID, typeof(ConverterFlowBehavior).FullName, FLOW_TEMPLATE_ID);
			Create(ElementType.Rule, DESIGNER_FOLDER_ID, typeof(RuleEngineExtensionRuleBehavior).FullName);
			Create(ElementType.Rule, DESIGNER_FOLDER_ID, typeof(RuleEngineExtensionRuleBehavior).FullName, RULE_TEMPLATE_ID);
		}

		/// <summary>
		/// The context comes from the Create*Action objects rather than being built here: one call
		/// uses the action's ready ElementContextInfo, the others pass its BackendHandler delegate
		/// on to the helper.
		/// </summary>
		public void CreateSpecialElementRegistrations()
		{
			CreateByInfo(ElementType.Rule, ENTITY_EXTENSIONS_FOLDER_ID, typeof(ActionRuleFilterBehavior).FullName, new CreateActionRuleAction(ENTITY_EXTENSIONS_FOLDER_ID).ElementContextInfo);
			CreateByHandler(ElementType.Flow, ENTITY_EXTENSIONS_FOLDER_ID, typeof(EntityActionFlowBehavior).FullName, new CreateEntityActionFlowAction(ENTITY_EXTENSIONS_FOLDER_ID).BackendHandler);
			CreateByHandler(ElementType.Flow, ENTITY_EXTENSIONS_FOLDER_ID, typeof(EntityValidationActionFlowBehavior).FullName, new CreateValidationEntityActionFlowAction(ENTITY_EXTENSIONS_FOLDER_ID).BackendHandler);
			CreateByHandler(ElementType.Rule, ENTITY_EXTENSIONS_FOLDER_ID, typeof(EntityValidationSimpleRuleFlowBehavior).FullName, new CreateEntityValidationSimpleRuleAction(ENTITY_EXTENSIONS_FOLDER_ID).BackendHandler);
			CreateByHandler(ElementType.Rule, ENTITY_EXTENSIONS_FOLDER_ID, typeof(EntityValidationAdvancedRuleFlowBehavior).FullName, new CreateEntityValidationAdvanceRuleAction(ENTITY_EXTENSIONS_FOLDER_ID).BackendHandler);
			CreateByHandler(ElementType.Flow, ENTITY_EXTENSIONS_FOLDER_ID, typeof(EntityGroupActionFlowBehavior).FullName, new CreateEntityGroupActionFlowAction(ENTITY_EXTENSIONS_FOLDER_ID).BackendHandler);
			CreateByHandler(ElementType.Flow, ENTITY_EXTENSIONS_FOLDER_ID, typeof(EntityBeforeSaveFlowBehavior).FullName, new CreateEntityBeforeSaveFlowAction(ENTITY_EXTENSIONS_FOLDER_ID).BackendHandler);
			CreateByHandler(ElementType.Flow, ENTITY_EXTENSIONS_FOLDER_ID, typeof(EntityAfterSaveFlowBehavior).FullName, new CreateEntityAfterSaveFlowAction(ENTITY_EXTENSIONS_FOLDER_ID).BackendHandler);
			CreateByHandler(ElementType.Flow, ENTITY_EXTENSIONS_FOLDER_ID, typeof(EntityBeforeDeleteFlowBehavior).FullName, new CreateEntityBeforeDeleteFlowAction(ENTITY_EXTENSIONS_FOLDER_ID).BackendHandler);
			CreateByHandler(ElementType.Flow, ENTITY_EXTENSIONS_FOLDER_ID, typeof(EntityAfterDeleteFlowBehavior).FullName, new CreateEntityAfterDeleteFlowAction(ENTITY_EXTENSIONS_FOLDER_ID).BackendHandler);
			CreateByHandler(ElementType.ExtensionMergeObjSource, ENTITY_EXTENSIONS_FOLDER_ID, typeof(GenerateDescriptionTextMergeBehavior).FullName, new CreateGenerateDescriptionTextMergeAction(ENTITY_EXTENSIONS_FOLDER_ID, GenerateDescriptionField.Name).BackendHandler);
		}

		/// <summary>
		/// Shared path for template and behavior-name creation; the registration is always compared
		/// against behaviorTypeName, whichever way the behavior was supplied.
		/// </summary>
		private void Create(ElementType elementType, string folderId, string behaviorTypeName, string templateId = null)
		{
			ElementRegistration reg = null;
			try
			{
				// With a template, the behavior name is left out of the context. For example,
				// Create(Flow, folder, ConverterFlowBehavior name, FLOW_TEMPLATE_ID) builds a
				// context with a null behavior but still expects ConverterFlowBehavior on the
				// stored registration.
				string behaviorTypeNameToAssert = string.IsNullOrEmpty(templateId) ? behaviorTypeName : null;
				// A fresh GUID name keeps the name unused, so the stored name can be compared with
				// elementContextInfo.Name without a rename suffix such as the " [1]" checked in
				// RenameIfBusy.
				ElementContextInfo elementContextInfo = new ElementContextInfo(folderId, elementType, templateId, behaviorTypeNameToAssert, null, Guid.NewGuid().ToString());
				string regId = CreateElementRegistrationHelper.Create(elementContextInfo, null, false);
				reg = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), regId);
				ElementRegistrationAssertion.Assert(reg, new ElementRegistrationAssertInfo
				{
					Name = elementContextInfo.Name,
					FolderId = folderId,
					ElementTypes = new ElementType[] { elementType },
					BehaviorTypeName = behaviorTypeName
				});
			}
			finally
			{
				// reg stays null if creation or fetching throws before assignment, and the
				// null-conditional call then skips deletion.
				reg?.Delete();
			}
		}

		/// <summary>
		/// The context carries no template and no behavior name, so the behavior type the assertion
		/// expects must come from the handler delegate.
		/// </summary>
		private static void CreateByHandler(ElementType elementType, string folderId, string behaviorTypeName, CreateElementRegistrationDelegate handler)
		{
			ElementRegistration reg = null;
			try
			{
				ElementContextInfo elementContextInfo = new ElementContextInfo(folderId, elementType, null, null, null, Guid.NewGuid().ToString());
				string regId = CreateElementRegistrationHelper.Create(elementContextInfo, handler, false);
				reg = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), regId);
				ElementRegistrationAssertion.Assert(reg, new ElementRegistrationAssertInfo
				{
					Name = elementContextInfo.Name,
					FolderId = folderId,
					ElementTypes = new ElementType[] { elementType },
					BehaviorTypeName = behaviorTypeName
				});

			}
			finally
			{
				reg?.Delete();
			}
		}
		/// <summary>
		/// The caller's context is used unchanged, including its name; folderId and
		/// behaviorTypeName serve only as expected values for the assertion.
		/// </summary>
		private static void CreateByInfo(ElementType elementType, string folderId, string behaviorTypeName, ElementContextInfo elementContextInfo)
		{
			ElementRegistration reg = null;
			try
			{
				string regId = CreateElementRegistrationHelper.Create(elementContextInfo, null, false);
				reg = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), regId);
				ElementRegistrationAssertion.Assert(reg, new ElementRegistrationAssertInfo
				{
					Name = elementContextInfo.Name,
					FolderId = folderId,
					ElementTypes = new ElementType[] { elementType },
					BehaviorTypeName = behaviorTypeName
				});

			}
			finally
			{
				reg?.Delete();
			}
		}

		/// <summary>
		/// Create basic element types.
		/// </summary>
		public void CreateBasicElementTypes()
		{
			// Each bulk test uses its own fixed folder and clears it first, so leftovers from an
			// earlier run cannot clash with the names created here.
			var folder = "4215e7c5-71e2-11ea-b11a-9078415702be";
			ElementRegistrationAssertion.CleanUpFolder(folder);
			foreach (ElementType elementType in Enum.GetValues(typeof(ElementType)))
			{
				// Only enum values that IsBasicElementType accepts are registered; no behavior
				// type name is expected for them, and each is named after its enum value.
				if (!elementType.IsBasicElementType()) continue;
				var assertInfo = new ElementRegistrationAssertInfo()
				{
					Name = elementType.ToString(),
					ElementTypes = new ElementType[] { elementType },
					FolderId = folder
				};
				ElementRegistrationAssertion.CreateAssertAndDelete(assertInfo, null);
			}
		}

		public void CreateAllFlowBehaviors()
		{
			var folder = "11316e04-71cc-11ea-b11a-9078415702be";

			ElementRegistrationAssertion.CleanUpFolder(folder);
			// One registration per public IFlowBehavior type, named "flow_" plus the type name.
			foreach (var type in TypeUtilities.FindAllPublicTypes(typeof(IFlowBehavior)))
			{
				if(typeof(EntityServiceFlowBehavior).IsAssignableFrom(type))
				{
					//skip. currently not reliable test
					continue;
				}
				try
				{
					var assertInfo = new ElementRegistrationAssertInfo()
					{
						Name = "flow_" + type.Name,
						FolderId = folder,
						BehaviorTypeName = type.FullName,
						ElementTypes = new ElementType[] { ElementType.Flow },
					};
					ElementRegistrationAssertion.CreateAssertAndDelete(assertInfo, null);
				}
				catch (Exception e)
				{
					// The failure message names the behavior type and includes the exception text,
					// which identifies which type broke.
					FrameworkUnitTestAssertion.AssertAlways(string.Format("Error creating flow of behavior {0} due to an error: {1}", type.Name, e));
				}
			}
		}

		public void CreateAllStatementRuleBehaviors()
		{
			var folder = "4627a774-71cc-11ea-b11a-9078415702be";

			ElementRegistrationAssertion.CleanUpFolder(folder);
			foreach (var type in TypeUtilities.FindAllPublicTypes(typeof(IRuleBehavior)))
			{
				// Behaviors assignable to DefaultTruthTableBehaviour are not registered as plain
				// rules here.
				if(typeof(DefaultTruthTableBehaviour).IsAssignableFrom(type))
				{
					continue;
				}
				var assertInfo = new ElementRegistrationAssertInfo()
				{
					Name = "rule_" + type.Name,
					FolderId = folder,
					BehaviorTypeName = type.FullName,
					ElementTypes = new ElementType[] { ElementType.Rule },
				};
				ElementRegistrationAssertion.CreateAssertAndDelete(assertInfo, null);
			}
		}

		public void CreateAllFormBehaviors()
		{
			var folder = "916e4d54-71cd-11ea-b11a-9078415702be";

			ElementRegistrationAssertion.CleanUpFolder(folder);
			foreach (var type in TypeUtilities.FindAllPublicTypes(typeof(IFormBehavior)))
			{
				var assertInfo = new ElementRegistrationAssertInfo()
				{
					Name = "form_" + type.Name,
					FolderId = folder,
					BehaviorTypeName = type.FullName,
					ElementTypes = new ElementType[] { ((IFormBehavior)Activator.CreateInstance(type)).BasicElementType },
				};
				ElementRegistrationAssertion.CreateAssertAndDelete(assertInfo, null);
			}
		}

		/// <summary>
		/// Uses the same folder as CreateAllFormBehaviors and clears it again. Forms are created
		/// through the service's CreateFormFromBehavior API, and the test checks that the form
		/// copies the default template that DesignerSettings configures for its behavior type.
		/// </summary>
		public void CreateFormFromBehaviorAPI()
		{
			var folder = "916e4d54-71cd-11ea-b11a-9078415702be";

			ElementRegistrationAssertion.CleanUpFolder(folder);
			foreach (var type in TypeUtilities.FindAllPublicTypes(typeof(IFormBehavior)))
			{
				// id stays null until the service returns one, so the finally block deletes only
				// forms that were actually created.
				string id = null;
				try
				{
					var behavior = Activator.CreateInstance(type) as IFormBehavior;
					// A null result is turned into an exception, so it is reported by the catch
					// block below.
					if (behavior == null)
					{
						throw new InvalidDataException($"Could not instantiate the form behavior type: ${type}");
					}
					var assertInfo = new ElementRegistrationAssertInfo()
					{
						Name = "form_" + type.Name,
						FolderId = folder,
						BehaviorTypeName = type.FullName,
						ElementTypes = new ElementType[] { behavior.BasicElementType },
					};
					id = ConfigurationStorageService.Instance.CreateFormFromBehavior(UserContextHolder.GetCurrent(),
						assertInfo.FolderId,
						assertInfo.Name,
						null,
						assertInfo.BehaviorTypeName);
					var reg = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), id);
					ElementRegistrationAssertion.Assert(reg, assertInfo);

					//test default templates
					//select configured template
					string templateId = null;
					// Template choice: DefaultFormTemplate is used unless the type is one of four
					// overridden ones. For example, UserDefinedFormBehavior uses
					// DefaultUserControlTemplate and EndFormBehavior uses DefaultEndFormTemplate.
					// With no settings the template id stays null.
					var settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
					if (settings != null)
					{
						templateId = settings.DefaultFormTemplate;
						if(type == typeof(UserDefinedFormBehavior))
						{
							templateId = settings.DefaultUserControlTemplate;
						}
						else if (type == typeof(DataRepeaterFormBehavior))
						{
							templateId = settings.DefaultDataRepeaterTemplate;
						}
						else if (type == typeof(FormBackgroundBehavior))
						{
							templateId = settings.DefaultFormBackgroundTemplate;
						}
						else if (type == typeof(EndFormBehavior))
						{
							templateId = settings.DefaultEndFormTemplate;
						}
					}
					// A null or empty template id, whether from missing settings or an unset
					// setting, skips the copy check.
					if (!string.IsNullOrEmpty(templateId))
					{
						// The template registration is fetched, and AssertCopy compares it with
						// the newly created form.
						var template = ElementRegistrationUtils.Fetch(templateId, false, false);
						ElementRegistrationAssertion.AssertCopy(template, reg, true);
					}
				}
				catch(Exception e)
				{
					// Any failure for one type is reported with its full exception text.
					FrameworkUnitTestAssertion.AssertAlways(e.ToString());
				}
				finally
				{
					if (!String.IsNullOrEmpty(id))
						ConfigurationStorageService.Instance.Delete(UserContextHolder.GetCurrent(), id);
				}
			}
		}

		public void CreateAllMatrixRuleBehaviors()
		{
			var folder = "61c3528f-71cd-11ea-b11a-9078415702be";

			ElementRegistrationAssertion.CleanUpFolder(folder);
			// One registration of element type MatrixRule per public IMatrixRuleBehavior type.
			foreach (var type in TypeUtilities.FindAllPublicTypes(typeof(IMatrixRuleBehavior)))
			{
				var assertInfo = new ElementRegistrationAssertInfo()
				{
					Name = "matrixRule_" + type.Name,
					FolderId = folder,
					BehaviorTypeName = type.FullName,
					ElementTypes = new ElementType[] { ElementType.MatrixRule },
				};
				ElementRegistrationAssertion.CreateAssertAndDelete(assertInfo, null);
			}
		}

		public void CreateAllTruthTableBehaviors()
		{
			var folder = "45a7ac6b-033a-11eb-9419-2cf05d3ce712";

			ElementRegistrationAssertion.CleanUpFolder(folder);
			// One registration of element type TruthTable per public ITruthTableBehavior type,
			// with a callback that checks the generated rule structure.
			foreach (var type in TypeUtilities.FindAllPublicTypes(typeof(ITruthTableBehavior)))
			{
				var assertInfo = new ElementRegistrationAssertInfo()
				{
					Name = "truthTable_" + type.Name,
					FolderId = folder,
					BehaviorTypeName = type.FullName,
					ElementTypes = new ElementType[] { ElementType.TruthTable },
				};
				ElementRegistrationAssertion.CreateAssertAndDelete(
					assertInfo, 
					reg => 
					{
						// Expected shape: the rule is flagged as a truth table, the root step has
						// an AnyGroupStep child, and that step has an AllGroupStep child.
						var rule = reg.GetObject<Rule>(true);
						FrameworkUnitTestAssertion.Assert(rule.IsTruthTable, "IsTrutTable flag is not set");
						var rootStep = rule.GetRootStep();
						var stepsWithAny = rule.GetStepsByParentId(rootStep.Id);
						// FirstOrDefault yields null when no child wraps the expected step type,
						// and the next assertion reports that case.
						var anyStep = stepsWithAny.FirstOrDefault(s => s.WrappedStep is AnyGroupStep);
						FrameworkUnitTestAssertion.AssertNotNull(anyStep, "Any step is not found under Root step");
						var stepsWithAll = rule.GetStepsByParentId(anyStep.Id);
						var allStep = stepsWithAll.FirstOrDefault(s => s.WrappedStep is AllGroupStep);
						FrameworkUnitTestAssertion.AssertNotNull(allStep, "All step is not found under Any step");
					});
			}
		}

		/// <summary>
		/// Each nested CreateAssertAndDelete runs while the outer registration exists, so the name
		/// "TestRename" is already taken. The second create is expected to become "TestRename [1]"
		/// and the third "TestRename [2]".
		/// </summary>
		public void RenameIfBusy()
		{
			ElementRegistrationAssertion.CleanUpFolder(CREATE_FOLDER_ID);
			var baseName = "TestRename";
			var info = new ElementRegistrationAssertInfo()
			{
				Name = baseName,
				ElementTypes = new ElementType[] { ElementType.Flow },
				FolderId = CREATE_FOLDER_ID
			};
			ElementRegistrationAssertion.CreateAssertAndDelete(info, 
				reg1 => {
					// The shared info object is changed before each nested call, so every call
					// checks its own expected rename.
					info.ExpectedRenameTo = baseName + " [1]";
					ElementRegistrationAssertion.CreateAssertAndDelete(info, 
						reg2 => 
						{
							info.ExpectedRenameTo = baseName + " [2]";
							ElementRegistrationAssertion.CreateAssertAndDelete(info, null);
							// An unused name must come back unchanged, with no bracketed suffix.
							FrameworkUnitTestAssertion.Assert(ElementRegistrationUtils.RenameIfBusy(ElementType.Flow, CREATE_FOLDER_ID, "mustBeFreeName") == "mustBeFreeName", "wrong rename");
						});
				});
		}

		/// <summary>
		/// With "TestSuggest 1" present, the suggestion for "TestSuggest" is expected to be
		/// "TestSuggest 2". For an unused base the expected result is "mustBeFreeName 1", so
		/// suggested names carry a number even when the base is free, unlike RenameIfBusy.
		/// </summary>
		public void SuggestNewName()
		{
			ElementRegistrationAssertion.CleanUpFolder(CREATE_FOLDER_ID);
			var baseName = "TestSuggest";
			var info = new ElementRegistrationAssertInfo()
			{
				Name = baseName + " 1",
				ElementTypes = new ElementType[] { ElementType.Flow },
				FolderId = CREATE_FOLDER_ID
			};
			ElementRegistrationAssertion.CreateAssertAndDelete(info,
				reg1 => {
					FrameworkUnitTestAssertion.Assert(ElementRegistrationUtils.SuggestNewName(ElementType.Flow, CREATE_FOLDER_ID, baseName) == baseName + " 2", "wrong name suggested");
					FrameworkUnitTestAssertion.Assert(ElementRegistrationUtils.SuggestNewName(ElementType.Flow, CREATE_FOLDER_ID, "mustBeFreeName") == "mustBeFreeName 1", "wrong name suggested");
				});
		}
	}
}
