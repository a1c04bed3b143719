/*
 * Creates rules, flows and text merges inside an entity-actions folder, and gives each one the
 * behavior type that fixes its role. Each public create method follows the same path: check
 * folderId and name, create the element blank or from a template in ConfigurationStorageService,
 * fetch its ElementRegistration, and build the stored object. It then adjusts the behavior, inputs
 * and end steps, serializes the object and saves it back on the same registration. Entity inputs
 * come from the type name in the folder's extension data, which is read through FolderService with
 * a SystemUserContext. Some methods also tag the new flow or clear ConfigurationExtensionCache,
 * and every method returns the new element id.
 */
using System;
using System.Linq;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Services;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Tagging;
using TorveNor.Utilities.Data;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;

namespace TorveNor.Design.EntityActions
{
    /// <summary>
    /// The attribute registers this class under the name EntityActionsFolderService for
    /// IEntityActionsFolderService. The base class is closed over the entity-actions folder
    /// extension type and behavior type that this service works with.
    /// </summary>
    [AutoRegisterService("EntityActionsFolderService", typeof(IEntityActionsFolderService))]
    public class EntityActionsFolderService : BaseExtensibleFolderService<EntityActionsFolderExtention, EntityActionsFolderBehavior>, IEntityActionsFolderService
    {
        /// <summary>
        /// Runs the base initialization first. It then registers an EntityActionsFactory for
        /// IPlatformEntity with the shared EntityActionFactoriesHolder, so action factories can be
        /// looked up for that type.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            EntityActionFactoriesHolder.GetInstance().RegisterObjectForType(typeof(IPlatformEntity), new EntityActionsFactory());
        }

        /// <summary>
        /// Uses the registery to get the IEntityActionsFolderService.
        /// </summary>
        public static IEntityActionsFolderService Instance
        {
            get
            {
                // On first access with no service registered, a new instance is created and stored
                // in ServicesHolder. Later accesses return whatever ServicesHolder holds, which
                // may be an instance that was registered elsewhere.
                if (ServicesHolder.ContainsService(typeof(IEntityActionsFolderService)) == false)
                {
                    ServicesHolder.RegisterService(typeof(IEntityActionsFolderService), new EntityActionsFolderService());
                }
                return ServicesHolder.GetService<IEntityActionsFolderService>();
            }
        }

        /// <summary>
        /// Simple rules are made logical rules; only DataReturnRule also sets an output type and
        /// list flag below.
        /// </summary>
        public string CreateEntityValidationSimpleRule(AbstractUserContext userContext, string folderId, string name, string templateId)
        {
            return CreateEntityValidationRule(userContext, folderId, name, templateId, typeof(EntityValidationSimpleRuleFlowBehavior), RuleType.LogicalRule, null, false);
        }

        /// <summary>
        /// Builds a DataReturnRule whose output type is ValidationIssue with islist true, so the
        /// rule returns a list of issues instead of a logical result.
        /// </summary>
        public string CreateEntityValidationAdvanceRule(AbstractUserContext userContext, string folderId, string name, string templateId)
        {
            return CreateEntityValidationRule(userContext, folderId, name, templateId, typeof(EntityValidationAdvancedRuleFlowBehavior), RuleType.DataReturnRule, new Design.Flow.Mapping.QuameVex(typeof(ValidationIssue)),  true);
        }

        /// <summary>
        /// Shared by both validation-rule creators. The steps are: validate the arguments, create
        /// the rule, load or make the Rule object, set its type, inputs and behavior, save, clear
        /// the cache and return the id. outputType and islist are used only when ruleType is
        /// DataReturnRule; for LogicalRule they are ignored.
        /// </summary>
        static string CreateEntityValidationRule(AbstractUserContext userContext, string folderId, string name, string templateId, Type ruleBehaviorType, RuleType ruleType, Design.Flow.Mapping.DecisionsType outputType, bool islist)
        {
            if (String.IsNullOrEmpty(folderId))
                throw new System.ArgumentException("folderId cannot be null nor empty", "folderId");

            if (String.IsNullOrEmpty(name))
                throw new System.ArgumentException("name cannot be null nor empty", "name");

            string id;
            // check for template id
            if (!String.IsNullOrEmpty(templateId))
            {
                // With a template id, the new rule starts from the template's stored content.
                // Without one, a blank rule is created in folderId.
                id = ConfigurationStorageService.Instance.CreateRuleFromTemplate(userContext, folderId, name, templateId);
            }
            else
                id = ConfigurationStorageService.Instance.CreateRule(userContext, folderId, name);
                

            var elementRegistration = ConfigurationStorageService.GetInternal(userContext, id);
            // A missing registration right after creation is treated as a failed create, and a
            // LoggedException is thrown before any further changes.
            if (elementRegistration == null)
                throw new LoggedException(string.Format("rule '{0}' was not created", id));

            // When the registration already holds configuration data, such as content copied from
            // a template, that Rule is deserialized and changed. Otherwise a fresh Rule is built.
            Design.Flow.Rule value = elementRegistration.HasConfiguratonData ? elementRegistration.CreateObject<Design.Flow.Rule>() : new Design.Flow.Rule();
            value.RuleType = ruleType;
            if (ruleType == RuleType.DataReturnRule)
            {
                value.OverrideOutputType = outputType;
                value.IsList = islist;
            }

            // Resolves the CLR type whose full name is stored as TypeName in the folder's
            // EntityActionsFolderExtention data. The folder is read with a SystemUserContext, not
            // the caller's context.
            Type type = TorveNor.Utilities.TypeUtilities.FindTypeByFullName(FolderService.Instance.GetByID(new SystemUserContext(), folderId).GetExtensionData<EntityActionsFolderExtention>().TypeName);
            // Replaces the whole Input array with a single "Entity" input typed from the folder's
            // entity type, so any inputs that came from a template are dropped.
            value.Input = new Design.Flow.FlowInputDataDescription[]
                                    {

                        new Design.Flow.FlowInputDataDescription("Entity", false,false, SelveNo.GetDecisionsTypeByName(type))

                                    };

            value.SetRuleBehaviorType(ruleBehaviorType);

            // The changed Rule is serialized and written onto the same registration that was
            // created above. The cache is then cleared so that later reads do not serve stale
            // extension data.
            var data =  TorveNor.Design.ConfigurationStorage.ObjectGraphSerializer.Serialize(value);
            ConfigurationStorageService.Instance.SaveWithConfigurationData(userContext,elementRegistration, data);

            ConfigurationExtensionCache.ClearCache();
            return id;
        }

        /// <summary>
        /// Builds a validation flow with two outcomes. The template's first end step is renamed
        /// "Valid", and a new "Invalid" end step is added that carries an array of ValidationIssue
        /// named ValidationIssues. The flow is then saved and tagged "Validation".
        /// </summary>
        public string CreateValidationEntityActionFlow(AbstractUserContext userContext, string folderId, string name, string templateId)
        {
            if (String.IsNullOrEmpty(folderId))
                throw new System.ArgumentException("folderId cannot be null nor empty", "folderId");

            if (String.IsNullOrEmpty(name))
                throw new System.ArgumentException("name cannot be null nor empty", "name");


            string id;
            // check for template id
            if (!String.IsNullOrEmpty(templateId))
            {
                id = ConfigurationStorageService.Instance.CreateFlowFromTemplate(userContext, folderId, name, templateId);
            }
            else
                id = ConfigurationStorageService.Instance.CreateFlow(userContext, folderId, name);

            var elementRegistration = ConfigurationStorageService.GetInternal(userContext, id);
            if (elementRegistration == null)
                throw new LoggedException(string.Format("flow '{0}' was not created", id));

            // Loads the flow and adds EntityId and Entity inputs if no string input is present
            // yet, before the behavior type is set.
            Design.Flow.Flow flow = SetDefaultInputsForFlow(folderId, elementRegistration);
            flow.SetFlowBehaviorType(typeof(EntityValidationActionFlowBehavior));

            // This is a deferred LINQ query, so it is run again at each use below: in the Any
            // check, and when the position of the Invalid step is computed.
            var endSteps = flow.Steps.Where(f => f.Step is Design.Flow.StepImplementations.EndStep);
            //Ensure "Valid" end step is renamed to Valid
            if (endSteps.Any())
            {
                // Only the first end step is renamed; both its outcome name and its step name
                // become "Valid". Any other end steps from a template keep their names.
                var endStepStep = flow.Steps.Where(f => f.Step is Design.Flow.StepImplementations.EndStep).FirstOrDefault();
                if (endStepStep != null)
                {
                    Design.Flow.StepImplementations.EndStep endStep = endStepStep.Step as Design.Flow.StepImplementations.EndStep;
                    if (endStep != null)
                    {
                        endStep.OutcomeName = "Valid";
                        endStepStep.Name = "Valid";
                    }
                }
            }

            // The Invalid outcome declares one output, ValidationIssues, as an array of
            // ValidationIssue.
            Design.Flow.StepImplementations.EndStep outcome = new Design.Flow.StepImplementations.EndStep("Invalid")
            {
                InputDataDefinitions = new Design.Flow.EndStepDataDescription[] {
                                    new Design.Flow.EndStepDataDescription() {  Type = new Design.Flow.Mapping.QuameVex(typeof(ValidationIssue)), Name="ValidationIssues", IsArray=true  }}
            };
            // The object initializer runs before AddStep, so endSteps still finds only the
            // existing end step. For example, a Valid step at (300, 100) puts Invalid at (350,
            // 150). With no end step at all, Invalid is placed at (200, 250).
            flow.AddStep(new Design.Flow.FlowStep(outcome)
            {
                Name = "Invalid",
                X = (endSteps != null && endSteps.FirstOrDefault() != null) ? endSteps.FirstOrDefault().X + 50 : 200,
                Y = (endSteps != null && endSteps.FirstOrDefault() != null) ? endSteps.FirstOrDefault().Y + 50 : 250,
            });

            var data = TorveNor.Design.ConfigurationStorage.ObjectGraphSerializer.Serialize(flow);
            ConfigurationStorageService.Instance.SaveWithConfigurationData(userContext, elementRegistration, data);
            // Tagging takes place after the save, using the id returned by the create call.
            TagFlow(userContext, id, "Validation");
            return id;
        }
        
        /// <summary>
        /// Tags the element under the full type name of ElementRegistration with the category
        /// "Flow", so callers can tell the flow kinds apart by tag.
        /// </summary>
        void TagFlow(AbstractUserContext userContext, string flowId, string tagToUse)
        {
            TaggingService.Instance.AddTag(userContext, flowId, typeof(TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration).ToString(), "Flow", tagToUse);
        }

        /// <summary>
        /// Deserializes the flow from the registration and adds the default entity inputs. It is
        /// shared by the validation flow and by CreateFlow.
        /// </summary>
        private static Design.Flow.Flow SetDefaultInputsForFlow(string folderId, ElementRegistration elementRegistration)
        {
            var flow =  elementRegistration.CreateObject<Design.Flow.Flow>();
            // The type name is read from the folder's EntityActionsFolderExtention data with a
            // SystemUserContext, in the same way as for rules.
            Type type = TorveNor.Utilities.TypeUtilities.FindTypeByFullName(FolderService.Instance.GetByID(new SystemUserContext(), folderId).GetExtensionData<EntityActionsFolderExtention>().TypeName);
            // Inputs are added only when no existing input has a QuameVex type whose FullName is
            // System.String. If a template flow already has any string input, under any name,
            // neither EntityId nor Entity is added. Otherwise both are appended after the existing
            // inputs.
            if (!flow.Input.Any(x => (x.Type is Design.Flow.Mapping.QuameVex) && (((Design.Flow.Mapping.QuameVex)x.Type).FullName == typeof(string).FullName)))
            {
                flow.Input = flow.Input.Concat(new[]
                                    {
                                        new Design.Flow.FlowInputDataDescription ("EntityId", false, false,new Design.Flow.Mapping.QuameVex(typeof(string))),
                                        new Design.Flow.FlowInputDataDescription("Entity", false,false, SelveNo.GetDecisionsTypeByName(type)),
                                    }).ToArray();
            }

            return flow;
        }

        /// <summary>
        /// The before-save, after-save, before-delete and after-delete creators differ only in the
        /// behavior type passed to CreateFlow and in the tag they add afterwards.
        /// </summary>
        public string CreateEntityBeforeSaveFlow(AbstractUserContext userContext, string folderId, string name, string templateId)
        {
            string id = CreateFlow(userContext, folderId, name, templateId, typeof(EntityBeforeSaveFlowBehavior));
            TagFlow(userContext, id, "Before Save");
            return id;
        }

        public string CreateEntityAfterSaveFlow(AbstractUserContext userContext, string folderId, string name, string templateId)
        {
            string id = CreateFlow(userContext, folderId, name, templateId, typeof(EntityAfterSaveFlowBehavior));
            TagFlow(userContext, id, "After Save");
            return id;
        }

        public string CreateEntityBeforeDeleteFlow(AbstractUserContext userContext, string folderId, string name, string templateId)
        {
            string id = CreateFlow(userContext, folderId, name, templateId, typeof(EntityBeforeDeleteFlowBehavior));
            TagFlow(userContext, id, "Before Delete");
            return id;
        }

        public string CreateEntityAfterDeleteFlow(AbstractUserContext userContext, string folderId, string name, string templateId)
        {
            string id = CreateFlow(userContext, folderId, name, templateId, typeof(EntityAfterDeleteFlowBehavior));
            TagFlow(userContext, id, "After Delete");
            return id;
        }

        /// <summary>
        /// The common path for the four save and delete flows: validate, create blank or from
        /// template, add default inputs, set the behavior type, then save. Unlike the rule path, it
        /// does not clear ConfigurationExtensionCache.
        /// </summary>
        string CreateFlow(AbstractUserContext userContext, string folderId, string name, string templateId, Type flowBehaviorType)
        {
            if (String.IsNullOrEmpty(folderId))
                throw new System.ArgumentException("folderId cannot be null nor empty", "folderId");

            if (String.IsNullOrEmpty(name))
                throw new System.ArgumentException("name cannot be null nor empty", "name");


            string id;
            // check for template id
            if (!String.IsNullOrEmpty(templateId))
            {
                id = ConfigurationStorageService.Instance.CreateFlowFromTemplate(userContext, folderId, name, templateId);
            }
            else
                id = ConfigurationStorageService.Instance.CreateFlow(userContext, folderId, name);

            var elementRegistration = ConfigurationStorageService.GetInternal(userContext, id);
            if (elementRegistration == null)
                throw new LoggedException(string.Format("flow '{0}' was not created", id));

            Design.Flow.Flow flow = SetDefaultInputsForFlow(folderId, elementRegistration);
                        
            flow.SetFlowBehaviorType(flowBehaviorType);

            var data = TorveNor.Design.ConfigurationStorage.ObjectGraphSerializer.Serialize(flow);
            ConfigurationStorageService.Instance.SaveWithConfigurationData(userContext, elementRegistration, data);

            return id;
        }

        /// <summary>
        /// Sets EntityActionFlowBehavior on the flow exactly as it is stored. Unlike the validation
        /// and save/delete flows, no default entity inputs are added and no tag is applied.
        /// </summary>
        public string CreateEntityActionFlow(AbstractUserContext userContext, string folderId, string name, string templateId)
        {
            if (String.IsNullOrEmpty(folderId))
                throw new System.ArgumentException("folderId cannot be null nor empty", "folderId");

            if (String.IsNullOrEmpty(name))
                throw new System.ArgumentException("name cannot be null nor empty", "name");


            string id;
            // check for template id
            if (!String.IsNullOrEmpty(templateId))
            {
                id = ConfigurationStorageService.Instance.CreateFlowFromTemplate(userContext, folderId, name, templateId);
            }
            else
                id = ConfigurationStorageService.Instance.CreateFlow(userContext, folderId, name);

            var elementRegistration = ConfigurationStorageService.GetInternal(userContext, id);
            if (elementRegistration == null)
                throw new LoggedException(string.Format("flow '{0}' was not created", id));

            Design.Flow.Flow flow = elementRegistration.CreateObject<Design.Flow.Flow>();
            flow.SetFlowBehaviorType(typeof(EntityActionFlowBehavior));

            var data = TorveNor.Design.ConfigurationStorage.ObjectGraphSerializer.Serialize(flow);
            ConfigurationStorageService.Instance.SaveWithConfigurationData(userContext, elementRegistration, data);
            return id;
        }

        public string CreateFolderStateTransitionFlow(AbstractUserContext userContext, string folderId, string name, string templateId, bool forFlow)
        {
            if (String.IsNullOrEmpty(folderId))
                throw new System.ArgumentException("folderId cannot be null nor empty", "folderId");

            if (String.IsNullOrEmpty(name))
                throw new System.ArgumentException("name cannot be null nor empty", "name");


            string id;
            // check for template id
            if (!String.IsNullOrEmpty(templateId))
            {
                id = ConfigurationStorageService.Instance.CreateFlowFromTemplate(userContext, folderId, name, templateId);
            }
            else
                id = ConfigurationStorageService.Instance.CreateFlow(userContext, folderId, name);

            var elementRegistration = ConfigurationStorageService.GetInternal(userContext, id);
            if (elementRegistration == null)
                throw new LoggedException(string.Format("flow '{0}' was not created", id));

            Design.Flow.Flow flow = elementRegistration.CreateObject<Design.Flow.Flow>();
            // forFlow picks the behavior: FlowExecutionExtensionTransitionFlowBehavior when true,
            // FolderBehaviorTransitionFlowBehavior when false. Nothing else about the flow
            // changes.
            if (forFlow)
            {
                flow.SetFlowBehaviorType(typeof(FlowExecutionExtensionTransitionFlowBehavior));
            } 
            else
            {
                flow.SetFlowBehaviorType(typeof(FolderBehaviorTransitionFlowBehavior));
            }

            var data = TorveNor.Design.ConfigurationStorage.ObjectGraphSerializer.Serialize(flow);
            ConfigurationStorageService.Instance.SaveWithConfigurationData(userContext, elementRegistration, data);
            return id;
        }

        /// <summary>
        /// Creates a flow with EntityGroupActionFlowBehavior. Its inputs and steps are left as the
        /// create call produced them.
        /// </summary>
        public string CreateEntityGroupActionFlow(AbstractUserContext userContext, string folderId, string name, string templateId)
        {
            if (String.IsNullOrEmpty(folderId))
                throw new System.ArgumentException("folderId cannot be null nor empty", "folderId");

            if (String.IsNullOrEmpty(name))
                throw new System.ArgumentException("name cannot be null nor empty", "name");


            string id;
            // check for template id
            if (!String.IsNullOrEmpty(templateId))
            {
                id = ConfigurationStorageService.Instance.CreateFlowFromTemplate(userContext, folderId, name, templateId);
            }
            else
                id = ConfigurationStorageService.Instance.CreateFlow(userContext, folderId, name);

            var elementRegistration = ConfigurationStorageService.GetInternal(userContext, id);
            if (elementRegistration == null)
                throw new LoggedException(string.Format("flow '{0}' was not created", id));

            Design.Flow.Flow flow = elementRegistration.CreateObject<Design.Flow.Flow>();
            flow.SetFlowBehaviorType(typeof(EntityGroupActionFlowBehavior));

            var data = TorveNor.Design.ConfigurationStorage.ObjectGraphSerializer.Serialize(flow);
            ConfigurationStorageService.Instance.SaveWithConfigurationData(userContext, elementRegistration, data);

            return id;
        }

        /// <summary>
        /// Builds a flow that produces a description for the chosen field. It records forField on
        /// the registration, adds an Entity input, and turns the first end step into a "Done"
        /// outcome that returns a nullable string named Description.
        /// </summary>
        public string CreateGenerateDescriptionFlow(AbstractUserContext userContext, string folderId, string name, string templateId, GenerateDescriptionField forField)
        {
            if (String.IsNullOrEmpty(folderId))
                throw new System.ArgumentException("folderId cannot be null nor empty", "folderId");

            if (String.IsNullOrEmpty(name))
                throw new System.ArgumentException("name cannot be null nor empty", "name");


            string id;
            // check for template id
            if (!String.IsNullOrEmpty(templateId))
            {
                id = ConfigurationStorageService.Instance.CreateFlowFromTemplate(userContext, folderId, name, templateId);
            }
            else
                id = ConfigurationStorageService.Instance.CreateFlow(userContext, folderId, name);

            var elementRegistration = ConfigurationStorageService.GetInternal(userContext, id);
            if (elementRegistration == null)
                throw new LoggedException(string.Format("flow '{0}' was not created", id));

            Design.Flow.Flow flow = elementRegistration.CreateObject<Design.Flow.Flow>();
            flow.SetFlowBehaviorType(typeof(GenerateDescriptionFlowBehavior));

            // ForField is set on the registration's ExtensionData before the registration is
            // passed to SaveWithConfigurationData below.
            elementRegistration.ExtensionData = new DescriptionGeneratorExtensionData() { ForField = forField };

            // This method reads the folder's ExtensionData as IExtensionTypeFolderBehavior, not as
            // EntityActionsFolderExtention. A folder whose extension does not implement that
            // interface makes the method throw, although the flow has already been created by
            // then.
            var dataFolder = FolderService.Instance.GetByID(new SystemUserContext(), folderId)
                .ExtensionData as IExtensionTypeFolderBehavior;
            if (dataFolder == null )
            {
                throw new LoggedException("Entity Configuration Data Folder not extended or configured correctly.");
            }

            Type type = TorveNor.Utilities.TypeUtilities.FindTypeByFullName(dataFolder.TypeName);
            // The check is the same string-input test as in SetDefaultInputsForFlow, but only the
            // Entity input is appended here, without EntityId.
            if (!flow.Input.Any(x => (x.Type is Design.Flow.Mapping.QuameVex) && (((TorveNor.Design.Flow.Mapping.QuameVex)x.Type).FullName == typeof(string).FullName)))
            {
                flow.Input = flow.Input.Concat(new[]
                                    {
                                        new Design.Flow.FlowInputDataDescription("Entity", false,false, SelveNo.GetDecisionsTypeByName(type)),
                                    }).ToArray();
            }

            //Ensure "Done" end step is renamed to correct output
            if (flow.Steps.Where(f => f.Step is Design.Flow.StepImplementations.EndStep).Any())
            {
                // Only the first end step is changed. Its outcome name becomes "Done" and its
                // outputs are replaced with a single nullable string named Description. The step's
                // own name is left unchanged.
                var endStepStep = flow.Steps.Where(f => f.Step is Design.Flow.StepImplementations.EndStep).FirstOrDefault();
                if (endStepStep != null)
                {
                    Design.Flow.StepImplementations.EndStep endStep = endStepStep.Step as Design.Flow.StepImplementations.EndStep;
                    if (endStep != null)
                    {
                        endStep.OutcomeName = "Done";
                        endStep.InputDataDefinitions = new Design.Flow.EndStepDataDescription[]
                                                                {
                            new Design.Flow.EndStepDataDescription()
                                        {
                                            Name = "Description", Type = new Design.Flow.Mapping.QuameVex(typeof(string)),  CanBeNull = true
                                        },
                                                                };
                    }
                }
            }


            var data = TorveNor.Design.ConfigurationStorage.ObjectGraphSerializer.Serialize(flow);
            ConfigurationStorageService.Instance.SaveWithConfigurationData(userContext, elementRegistration, data);
            // The cache is cleared after the save, as it is for rules and text merges.
            ConfigurationExtensionCache.ClearCache();
            return id;
        }

        /// <summary>
        /// Uses the same method as the description flow, but for a text merge. The element is
        /// created as a text merge, GenerateDescriptionTextMergeBehavior is set, forField is
        /// recorded, and an Entity input is added when no string input exists.
        /// </summary>
        public string CreateGenerateDescriptionTextMerge(AbstractUserContext userContext, string folderId, string name, string templateId, GenerateDescriptionField forField)
        {
            if (String.IsNullOrEmpty(folderId))
                throw new System.ArgumentException("folderId cannot be null nor empty", "folderId");

            if (String.IsNullOrEmpty(name))
                throw new System.ArgumentException("name cannot be null nor empty", "name");


            string id;
            // check for template id
            if (!String.IsNullOrEmpty(templateId))
            {
                id = ConfigurationStorageService.Instance.CreateTextMergeFromTemplate(userContext, folderId, name, templateId);
            }
            else
                id = ConfigurationStorageService.Instance.CreateTextMerge(userContext, folderId, name);

            var elementRegistration = ConfigurationStorageService.GetInternal(userContext, id);
            if (elementRegistration == null)
                throw new LoggedException(string.Format("TextMerge '{0}' was not created", id));
            // ClassName is set to the TextMerge type before CreateObject is called, so that call
            // runs with the TextMerge class name already on the registration.
            elementRegistration.ClassName = typeof(Design.Text.TextMerge).FullName;

            Design.Text.TextMerge textMerge = elementRegistration.CreateObject<Design.Text.TextMerge>();
            textMerge.SetBehaviorType(typeof(GenerateDescriptionTextMergeBehavior));

            // As with the description flow, ForField is set on the registration before it is
            // saved.
            elementRegistration.ExtensionData = new DescriptionGeneratorExtensionData() { ForField = forField };

            var dataFolder = FolderService.Instance.GetByID(new SystemUserContext(), folderId)
                .ExtensionData as IExtensionTypeFolderBehavior;
            if (dataFolder == null)
            {
                throw new LoggedException("Entity Configuration Data Folder not extended or configured correctly.");
            }

            Type type = TorveNor.Utilities.TypeUtilities.FindTypeByFullName(dataFolder.TypeName);
            // Uses the same string-input test as the flows: only when no QuameVex-typed
            // System.String input exists is the Entity input appended to the text merge.
            if (!textMerge.Input.Any(x => (x.Type is Design.Flow.Mapping.QuameVex) && (((TorveNor.Design.Flow.Mapping.QuameVex)x.Type).FullName == typeof(string).FullName)))
            {
                textMerge.Input = textMerge.Input.Concat(new[]
                                    {
                                        new Design.Flow.FlowInputDataDescription("Entity", false,false, SelveNo.GetDecisionsTypeByName(type)),
                                    }).ToArray();
            }

            var data = TorveNor.Design.ConfigurationStorage.ObjectGraphSerializer.Serialize(textMerge);
            ConfigurationStorageService.Instance.SaveWithConfigurationData(userContext, elementRegistration, data);
            
            ConfigurationExtensionCache.ClearCache();
            return id;
        }
    }
}
