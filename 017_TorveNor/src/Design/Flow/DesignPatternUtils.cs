using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.DesignPattern;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Contains utilities for applying and working with Design Patterns
    /// </summary>
    public static class DesignPatternUtils
    {
        /// <summary>
        /// Shown when the registration's behaviour does not allow a Design Pattern to be applied.
        /// </summary>
        internal const string CannotApplyMessage = "Design Pattern is not allowed by current behavior";
        internal const string CannotUnApplyMessage = "Design Pattern cannot be unapplied";

        /// <summary>
        /// Single outcome name used for every pattern-driven output set, so designers see exactly
        /// one outcome.
        /// </summary>
        internal const string DONE_OUTCOME_NAME = "Done";

        /// <summary>
        /// Behaviour type assigned to a new registration of each element type; a type missing here
        /// cannot be created from a pattern.
        /// </summary>
        internal static readonly Dictionary<ElementType, Type> ApplyBehaviors
            = new Dictionary<ElementType, Type>
                  {
                      { ElementType.Flow, typeof(DefinedFlowBehavior) },
                      { ElementType.Rule, typeof(DefinedRuleBehavior) },
                      { ElementType.TruthTable, typeof(DefinedTruthTableBehavior) },
                      { ElementType.RuleTable, typeof(DefinedRuleTableBehavior) },
                      { ElementType.SimpleFlow, typeof(DefinedSimpleFlowBehavior) },
                      { ElementType.MatrixRule, typeof(DefinedMatrixRuleBehavior) },
                      { ElementType.Form, typeof(DefinedFormBehavior) },
                  };

        /// <summary>
        /// Behaviour restored per element type when a pattern is removed; keep its keys in step
        /// with ApplyBehaviors.
        /// </summary>
        internal static readonly Dictionary<ElementType, Type> UnApplyBehaviors
            = new Dictionary<ElementType, Type>
                  {
                      { ElementType.Flow, typeof(DefaultFlowBehavior) },
                      { ElementType.Rule, typeof(DefaultRuleBehavior) },
                      { ElementType.TruthTable, typeof(DefaultTruthTableBehaviour) },
                      { ElementType.RuleTable, typeof(RuleTable.RuleTableBehavior) },
                      { ElementType.SimpleFlow, typeof(SimpleFlow) },
                      { ElementType.MatrixRule, typeof(DefaultMatrixRuleBehavior) },
                      { ElementType.Form, typeof(ComponentData.DefaultFormBehavior) },
                  };

        /// <summary>
        /// Creates element registration with behaviors for Design Pattern functionality
        /// </summary>
        /// <param name="declaredInterfaceId">Id of Design Pattern</param>
        /// <param name="folderId">Id of folder which new element will be created in</param>
        /// <param name="elementType">Type of new element</param>
        /// <param name="regName">Name of new element</param>
        /// <returns>Created element registration</returns>
        public static ElementRegistration CreateElementRegistration(string declaredInterfaceId, string folderId, ElementType elementType, string regName)
        {
            // Checked first so an unsupported type fails before any lookup of the pattern.
            if (!ApplyBehaviors.ContainsKey(elementType))
                throw new BusinessRuleException($"Element Registration '{elementType}' can not implement design patterns");

            // The pattern id is stored on the new registration, so it must refer to an existing
            // pattern.
            if (!new ORM<DeclaredInterface>().Exists(declaredInterfaceId))
                throw new EntityNotFoundException { EntityTypeName = typeof(DeclaredInterface).FullName, EntityID = declaredInterfaceId };

            // The pattern id travels as configuration data under INTERFACE_ID_NAME; the behaviour
            // reads it from there.
            return ElementRegistrationUtils.CreateWithConfigurationData(
                folderId,
                regName,
                null,
                elementType,
                ApplyBehaviors[elementType].FullName,
                null,
                null,
                new[]
                    {
                        new DataPair(DeclaredInterface.INTERFACE_ID_NAME, declaredInterfaceId)
                    });
        }

        /// <summary>
        /// Only a null, empty or whitespace name is reported, as a fatal issue; any other name
        /// yields an empty array.
        /// </summary>
        internal static ValidationIssue[] GetValidationIssues(string elementName, object source = null)
        {
            var issues = new List<ValidationIssue>();
            if (string.IsNullOrWhiteSpace(elementName))
            {
                issues.Add(new ValidationIssue(source, "Name cannot be empty", null, BreakLevel.Fatal));
            }

            return issues.ToArray();
        }

        /// <summary>
        /// False when the behaviour does not implement IAllowDesignPatternBehavior, not only when
        /// it disallows patterns.
        /// </summary>
        internal static bool CanApplyDesignPattern(ElementRegistration reg)
        {
            var behavior = reg.GetBehaviorType() as IAllowDesignPatternBehavior;
            return behavior != null && behavior.AllowDesignPattern;
        }

        /// <summary>
        /// An empty id counts as "not applied", the same as null.
        /// </summary>
        internal static bool HasDesignPatternApplied(this IDesignPatternEntity entity)
        {
            return !string.IsNullOrEmpty(entity.GetDesignPatternId());
        }

        /// <summary>
        /// Extracts Design Pattern declaration from element registration
        /// </summary>
        /// <param name="element">Element registration with behaviors</param>
        /// <returns> Design Pattern</returns>
        public static DeclaredInterface ExtractDesignPattern(ElementRegistration element)
        {
            // Inputs come from the element's declared inputs minus flow constants; with no
            // provider they become an empty array.
            var inputDataProvider = element.GetObject<IInputDataProvider>(throwIfError: true);
            var inputData = inputDataProvider?.GetDeclaredInputData()?.SkipFlowConstants()?.ToArray();
            inputData = inputData ?? new DataDescription[0];

            // Only the first outcome's outputs are taken; other outcomes are dropped, matching the
            // single "Done" outcome in GetDeclaredOutputs.
            var outputData = element.OutcomeData.Length > 0 ? element.OutcomeData[0].OutputData : new DataDescription[0];
            return new DeclaredInterface(inputData, outputData)
                       {
                           EntityFolderID = element.EntityFolderID
                       };
        }

        /// <summary>
        /// Apply Design Pattern on registration
        /// </summary>
        /// <param name="element">Element registration</param>
        /// <param name="declaredInterface">Design Pattern</param>
        public static void ApplyPatternOnRegistration(ElementRegistration element, DeclaredInterface declaredInterface)
        {
            var entity = element.GetObject<IDesignPatternEntity>(true);

            if (entity == null)
                throw new Exception("The entity is missing or does not support Design Patterns");

            // The entity is serialized back into the registration after applying, so the change is
            // stored only by the following Store.
            entity.ApplyDesignPattern(declaredInterface.Id);
            element.SetData(ObjectGraphSerializer.Serialize(entity));
            element.Store();
        }

        /// <summary>
        /// Sets the specified Design Pattern to be used by default in specified folder
        /// </summary>
        /// <param name="definition">The Decl Design Pattern.</param>
        /// <param name="folderId">The folder id.</param>
        public static void SetPatternDefaultForFolder(DeclaredInterface definition, string folderId)
        {
            folderId.AssertArgument("folderId");
            // Storing only when no mapping exists keeps one mapping per pattern and folder, so
            // repeated calls do nothing.
            if (DesignerFolderDesignPattern.Fetch(definition, folderId) == null)
            {
                new DesignerFolderDesignPattern(definition, folderId).Store();
            }
        }

        /// <summary>
        /// Removes mapping with specified folder and Design Pattern
        /// </summary>
        /// <param name="definition">The Design Pattern</param>
        /// <param name="folderId">The folder id.</param>
        public static void UnSetPatternDefaultForFolder(DeclaredInterface definition, string folderId)
        {
            folderId.AssertArgument("folderId");
            // Removing an absent mapping does nothing.
            DesignerFolderDesignPattern.Fetch(definition, folderId)?.Delete();
        }

        /// <summary>
        /// Checks whether Design Pattern is default for specified folder
        /// </summary>
        /// <param name="declaredInterface">Design Pattern</param>
        /// <param name="folderId">Id of folder to check</param>
        /// <returns>is default</returns>
        internal static bool IsPatternDefaultForFolder(DeclaredInterface declaredInterface, string folderId)
        {
            return DesignerFolderDesignPattern.Fetch(declaredInterface, folderId) != null;
        }

        internal static bool HasAnyDefaultPattern(Folder folder)
        {
            folder.AssertArgument("folder");
            return HasAnyDefaultPattern(folder.FolderID);
        }

        internal static bool HasAnyDefaultPattern(string folderId)
        {
            return DesignerFolderDesignPattern.FetchValidInFolder(folderId).Any();
        }

        /// <summary>
        /// Checks if Flow creation via designer should be allowed only via Design Patterns
        /// </summary>
        /// <param name="folder">Folder where new entity creates</param>
        /// <returns>true if only Design Patterns are allowed</returns>
        internal static bool AllowToCreateFromPatternOnly(Folder folder)
        {
            // Creation is restricted only when the folder has a default pattern and its look and
            // feel hides other create actions; a missing look and feel allows other actions.
            if (HasAnyDefaultPattern(folder))
            {
                var lookAndFeel = LookAndFeelHelper.GetForFolder(folder.FolderID);
                return lookAndFeel?.HideCreateOtherActions == true;
            }

            return false;
        }

        /// <summary>
        /// Generates new name for Design Pattern
        /// </summary>
        /// <param name="folderId">Id of folder where pattern will be saved</param>
        /// <returns>free name</returns>
        internal static string SuggestNewName(string folderId)
        {
            const string defaultName = "Design Pattern";
            var user = UserContextHolder.GetCurrent();
            // A null service result counts as an empty folder, so the base name is suggested.
            IEnumerable<string> patternNames = DesignPatternService.Instance.GetByFolderID(user, folderId)
                ?.Select(er => er.EntityName)
                ?? new string[0];
            return StringUtils.GetFreeIndexedName(defaultName, patternNames);
        }

        /// <summary>
        /// Checks if name is busy and renames if it is busy
        /// </summary>
        /// <param name="folderId">Id of containing folder</param>
        /// <param name="designPatternName">Name to check</param>
        /// <returns>free name</returns>
        internal static string RenameIfBusy(string folderId, string designPatternName)
        {
            var allElementsInFolderNames = Folder.GetEntitiesInFolder<DeclaredInterface>(folderId).Select(en => en.EntityName).ToArray();
            return StringUtils.RenameIfBusy(designPatternName, allElementsInFolderNames);
        }

        internal static DeclaredInterface[] GetDefaultDesignPatternsForFolder(string folderId)
        {
            return DesignerFolderDesignPattern.FetchValidInFolder(folderId)
                                        .Select(d => d.DeclaredInterface)
                                        .ToArray();
        }

        /// <summary>
        /// Get declared inputs based on pattern inputs
        /// </summary>
        /// <returns>inputs for designer</returns>
        internal static DataDescription[] GetDeclaredInputs(DeclaredInterface pattern, DataDescription[] definedInputs)
        {
            // With no pattern, the designer keeps its own inputs.
            if (pattern == null)
            {
                return definedInputs;
            }

            // A pattern with null inputs also falls back to the defined inputs.
            return pattern.InputData ?? definedInputs;
        }

        /// <summary>
        /// Get declared outputs based on pattern outputs
        /// </summary>
        /// <returns>outputs for designer</returns>
        internal static OutcomeScenarioData[] GetDeclaredOutputs(DeclaredInterface pattern, OutcomeScenarioData[] definedOutputs)
        {
            if (pattern == null)
            {
                return definedOutputs;
            }

            // With a pattern, the defined outputs are always replaced by one "Done" outcome
            // carrying the pattern outputs, or none.
            var outputData = pattern.OutputData ?? new DataDescription[0];
            return new[]
            {
                new OutcomeScenarioData(DONE_OUTCOME_NAME, outputData)
            };
        }
    }
}
