/*
 * Configures flows that become methods on a generated service for an entity type, where that type
 * is named in the extension data of the flow's folder. GetEntityType follows the path from folder
 * to extension to type and returns null if any link is missing. SetupService uses that type to
 * fill in default service and method names. It runs both when the behavior is assigned and on each
 * validation. The subclasses use the same type to set the flow's default "Done" output or to
 * replace its input with a single "Entity" input.
 */
using System;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.EntityActions
{
    public class EntityServiceFlowBehavior : DefaultFlowBehavior
    {
        public override string Name
        {
            get { return "Entity Service Method"; }
        }

        public override bool IsUserSettable
        {
            get { return false; }
        }

        public override void OnBehaviorAssigned(Flow.Flow f)
        {
            // The generation flag is set before the entity type is checked, so it stays on even
            // when no type can be resolved and no names are filled in.
            f.GenerateService = true;
            SetupService(f);


            base.OnBehaviorAssigned(f);
        }

        private void SetupService(Flow.Flow flow)
        {
            Type entityType = GetEntityType(flow);
            // With no resolvable entity type, any existing names are left as they are and none are
            // invented.
            if (entityType == null)
            {
                return;
            }

            // add the service
            if (string.IsNullOrEmpty(flow.GeneratedServiceName))
            {
                flow.GeneratedServiceName = entityType.Name + "Service";
            }

            if (string.IsNullOrEmpty(flow.GeneratedServiceMethodName))
            {
                // The method name comes from the flow's own name with characters that are invalid
                // in a variable name removed.
                flow.GeneratedServiceMethodName = StringUtils.StripInvalidCharactersFromVariableName(flow.Name);
            }
        }

        protected Type GetEntityType(Flow.Flow flow)
        {
            // Each missing link (no folder id, no folder, no extension) ends the lookup with null;
            // callers treat null as "not an entity folder".
            if (string.IsNullOrEmpty(flow.FolderId))
            {
                return null;
            }
            Folder folder = FolderService.Instance.GetByID(new SystemUserContext(), flow.FolderId);
            if (folder == null)
            {
                return null;
            }
            EntityActionsFolderExtention extension = folder.GetExtensionData<EntityActionsFolderExtention>();
            if (extension == null)
            {
                return null;
            }

            return TypeUtilities.FindTypeByFullName(extension.TypeName, true);
        }


        public override ValidationIssue[] RunFlowValidation(Flow.Flow flow)
        {
            // Setup runs again here, so a flow whose entity type could not be resolved at
            // assignment still gets default names once it can be.
            this.SetupService(flow);
            return base.RunFlowValidation(flow);
        }

        public override bool DoNotGenerateSharedService
        {
            get { return true; }
        }
    }

    public class EntityServiceFlowBehaviorWithOutput : EntityServiceFlowBehavior
    {
        /// <summary>
        /// When the type resolves, the default is one "Done" outcome carrying a single "Result" of
        /// the entity type; otherwise the base defaults apply.
        /// </summary>
        public override OutcomeScenarioData[] GetDefaultOutputs(Flow.Flow f)
        {
            Type entityType = GetEntityType(f);

            if (entityType != null)
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData("Done", new DataDescription[] { new DataDescription(entityType, "Result") })
                };
            }


            return base.GetDefaultOutputs(f);
        }
    }

    public class EntityServiceFlowBehaviorWithOutputs : EntityServiceFlowBehavior
    {
        /// <summary>
        /// This differs from the single-output variant only by the name "Results" and the extra
        /// true argument to DataDescription.
        /// </summary>
        public override OutcomeScenarioData[] GetDefaultOutputs(Flow.Flow f)
        {
            Type entityType = GetEntityType(f);

            if (entityType != null)
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData("Done", new DataDescription[] { new DataDescription(entityType, "Results", true) })
                };
            }


            return base.GetDefaultOutputs(f);
        }
    }




    public class EntityServiceFlowBehaviorWithInputs : EntityServiceFlowBehavior
    {
        /// <summary>
        /// Any existing input declarations are replaced by one "Entity" input of the entity type;
        /// when the type cannot be resolved the inputs are left untouched.
        /// </summary>
        public override void OnBehaviorAssigned(Flow.Flow f)
        {
            Type entityType = GetEntityType(f);

            if (entityType != null)
            {
                f.Input = new FlowInputDataDescription[]
                {
                    new FlowInputDataDescription("Entity", false, false, new QuameVex(entityType))
                };
            }

            // The base call comes last, so service generation and default naming still happen
            // after the input is set.
            base.OnBehaviorAssigned(f);
        }

    }
}
