/*
 * Supplies the steps offered after a selected step in a simple flow, and creates whichever step is
 * chosen. The browse and search members return empty arrays. FindStepsByAnchorData builds the list
 * from configurable flows the user may use whose anchor data all match the selected step's
 * readable data. It adds "Branch Process" only if a backward search meets no branch step before a
 * merge step, and it always adds "Run Rule". Each entry carries a step id that CreateStep parses
 * back into a branch step, a rule step or a styled linked-flow step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Utilities;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow
{
    // ReSharper disable once InconsistentNaming
    public class SimpleFlowStepFactory : IFlowEntityFactory
    {
        /// <summary>
        /// Static, so it is shared by all instances; it is used to fetch configurable flow
        /// registrations.
        /// </summary>
        static ORM<ElementRegistration> orm = new ORM<ElementRegistration>();

    /// <summary>
    /// This member and the other browse and search members return empty arrays, so entries come
    /// only from FindStepsByAnchorData.
    /// </summary>
    public string[] GetRootCategories(string flowId, string folderId)
    {
        return new string[0];
    }

    public string[] GetSubCategories(string[] nodes, string flowId, string folderId)
    {
        return new string[0];
    }

    public FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
    {
        return new FlowStepToolboxInformation[0];
    }

    public FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, string searchString, int maxRecords)
    {
        return new FlowStepToolboxInformation[0];
    }

    public FlowStepToolboxInformation[] GetStepsInformationForDataDescription(DataDescription dataDescription, string flowId, string folderId)
    {
        return new FlowStepToolboxInformation[0];
    }

    public FlowStepToolboxInformation[] SearchStepsInformationForDataDescription(DataDescription dataDescription, string flowId, string folderId, string searchString)
    {
        return new FlowStepToolboxInformation[0];
    }

    public FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId)
    {
        return new FlowStepToolboxInformation[0];
    }

    public FlowStepToolboxInformation[] FindStepsByAnchorData(string flowSessionId, string stepId)
    {
        // A missing flow session or step id yields an empty list rather than an error.
        Flow flow = BaseEditService<Flow, FlowStep>.GetFlowFromSession(flowSessionId);
        if (flow == null)
        {
            return new FlowStepToolboxInformation[0];
        }

        FlowStep currentStep = flow.GetStepById(stepId);
        if (currentStep == null)
        {
            return new FlowStepToolboxInformation[0];
        }

        // These are the read-type data descriptions available at the selected step; linked flows
        // that have anchor data are matched against them.
        DataDescription[] dataDescriptionsForStep = FlowUtilities.GetDataDescriptionsForStep(currentStep, DataDescriptionType.Read, true);

        // Get linked flow steps
        ElementRegistration[] allConfigurableFlows = orm.Fetch(new WhereCondition[] { new FieldWhereCondition("behavior_type", QueryMatchType.Equals, typeof(ConfigurableFlowBehavior).FullName) });

        List<FlowStepToolboxInformation> retInfoList = new List<FlowStepToolboxInformation>();

        // Candidates are all registrations whose behavior type is ConfigurableFlowBehavior, and
        // each one is loaded and filtered in turn.
        foreach (ElementRegistration er in allConfigurableFlows)
        {
            // A registration whose flow cannot be loaded is skipped.
            Flow createSimpleFlowFromRegistrationQuietly = FlowEngine.GetFlow(er.ComponentRegistrationId);

            if (createSimpleFlowFromRegistrationQuietly == null)
            {
                continue;
            }

            // check permission
            if (UserContextHolder.GetRootUserContext() != null)
            {
                // When a root user context exists, a flow is kept only if the account's effective
                // permission on the flow's folder includes CanUse. Without a root context, no
                // permission check is made.
                var folderPermission = FolderService.GetAccountEffectivePermissionInternal(UserContextHolder.GetRootUserContext(), er.EntityFolderID, UserContextHolder.GetRootUserContext().GetAccount().AccountID);
                if ((folderPermission & FolderPermission.CanUse) != FolderPermission.CanUse)
                {
                    continue;
                }
            }

            // The shared-data editor supplies the anchor data, category, color and image for the
            // toolbox entry.
            ConfigurableFlowSharedDataEditor facade = new ConfigurableFlowSharedDataEditor(createSimpleFlowFromRegistrationQuietly);

            // A flow without anchor data fits after any step and is listed under its category and
            // subcategory. Missing values fall back to General and an empty subcategory.
            if (ArrayUtilities.IsEmpty(facade.AnchorData))
            {
                retInfoList.Add(new FlowStepToolboxInformation(createSimpleFlowFromRegistrationQuietly.Name, new[] { facade.Category ?? "General", facade.SubCategory ?? string.Empty }, "configurableStep|" + createSimpleFlowFromRegistrationQuietly.Id)
                {
                    Color = facade.StepColor ?? new DesignerColor() { ColorName = "#467dd6" },
                    Image = facade.StepImage ?? new ImageInfo() { ImageId = "flow step images|general_white.svg", ImageType = ImageInfoType.StoredImage }
                });
            }
            else
            {
                // A flow with anchor data is listed only if every anchor item has a readable
                // description with the same type name and the same list-ness; a single miss
                // excludes it. This branch uses only the category, not the subcategory.
                bool addToStepList = true;
                
                foreach (var dd in facade.AnchorData)
                {
                    // For example, a non-array anchor of some type needs a non-list description
                    // with the same type name.
                    if (dataDescriptionsForStep.FirstOrDefault(d => d.Type.GetTypeName() == dd.DataType.GetTypeName()
                                                                    && d.IsList == dd.IsArray) == null)
                    {
                        addToStepList = false;
                        break;
                    }
                }

                if (addToStepList)
                {
                    retInfoList.Add(new FlowStepToolboxInformation(createSimpleFlowFromRegistrationQuietly.Name, new[] { facade.Category ?? "General" }, "configurableStep|" + createSimpleFlowFromRegistrationQuietly.Id)
                    {
                        Color = facade.StepColor ?? new DesignerColor() { ColorName = "#467dd6" },
                        Image = facade.StepImage ?? new ImageInfo() { ImageId = "flow step images|general_white.svg", ImageType = ImageInfoType.StoredImage }
                    });
                }
            }
        }

        // Add branch and merge
        bool canBranch = true;

        // This is a breadth-first walk backwards along inbound connections from the selected step.
        // The steps list holds the ids already dequeued.
        Queue<FlowStep> queue = new Queue<FlowStep>();
        List<string> steps = new List<string>();
        // Branching steps can be added if there are no other "Decision" steps between it and the current step
        queue.Enqueue(currentStep);
        while (queue.Count != 0)
        {
            FlowStep atStep = queue.Dequeue();

            steps.Add(atStep.Id);

            // If we encounter a merge step, stop following the path upwards
            if (atStep.WrappedStep is SimpleMergeStep)
            {
                // The break leaves the whole loop, so other queued paths are not examined and
                // canBranch stays true.
                break;
            }

            // The selected step itself is checked first, so no branch is offered directly after a
            // branch step. The break here ends the whole walk.
            if (atStep.WrappedStep is SimpleBranchStep)
            {
                canBranch = false;
                break;
            }

            StepConnection[] inboundConnections = flow.GetInboundConnectionsFromStep(atStep);

            if (ArrayUtilities.IsNotEmpty(inboundConnections))
            {
                foreach (StepConnection sc in inboundConnections)
                {
                    // Predecessors that were already processed are skipped, so cycles in the flow
                    // cannot keep the walk running forever.
                    if (steps.Contains(sc.FromStep.Id))
                    {
                        continue;
                    }

                    queue.Enqueue(sc.FromStep);
                }
            }
        }

        if (canBranch)
        {
            retInfoList.Add(new FlowStepToolboxInformation("Branch Process", new[] { "Flow Control" }, "configurableStep-branch")
            {
                Color = new DesignerColor() { ColorName = "#467dd6" },
                Image = new ImageInfo() { ImageId = "flow step images|branch_white.svg", ImageType = ImageInfoType.StoredImage }
            });
        }

        // Run Rule is offered after any step that is found.
        retInfoList.Add(new FlowStepToolboxInformation("Run Rule", new[] { "Flow Control" }, "configurableStep-rule")
        {
            Color = new DesignerColor() { ColorName = "#467dd6" },
            Image = new ImageInfo() { ImageId = "flow step images|rule_white.svg", ImageType = ImageInfoType.StoredImage }
        });

        return retInfoList.ToArray();
    }

    public FlowStepToolboxInformation[] SearchStepsByAnchorData(string flowSessionId, string stepId, string searchString)
    {
        return new FlowStepToolboxInformation[0];
    }

    /// <summary>
    /// Maps the ids built in FindStepsByAnchorData back to new step objects.
    /// </summary>
    public IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
    {
        if (stepId == "configurableStep-branch")
        {
            return new SimpleBranchStep();
        }

        if (stepId == "configurableStep-rule")
        {
            return new SimpleRuleStep();
        }

        // An id in any other form yields null. A well-formed id whose flow cannot be loaded throws
        // instead.
        if (!stepId.StartsWith("configurableStep|"))
        {
            return null;
        }

        // For example, "configurableStep|abc" gives the flow id "abc".
        string flowId = stepId.Replace("configurableStep|", "");
        Flow linkedFlow = FlowEngine.GetFlow(flowId);

        if (linkedFlow == null)
        {
            throw new LoggedException("Flow not found");
        }

        ConfigurableFlowSharedDataEditor facade = new ConfigurableFlowSharedDataEditor(linkedFlow);

        var simpleFlowLinked = new SimpleFlowLinkedFlowStep(flowId);

        // The defaults read here go through AlsoOrCreate with these changes and are set back as
        // this step's shape settings. This applies the linked flow's color, border color and
        // image, with fixed fallbacks when they are unset.
        simpleFlowLinked.SetDefaultShapeSettings(
            simpleFlowLinked.DefaultShapeSettings.AlsoOrCreate(ss =>
            {
                ss.ShapeSettings = ss.ShapeSettings.AlsoOrCreate(
                    s =>
                    {
                        s.OverrideBackgroundColor = true;
                        s.BackgroundColor = facade.StepColor ?? (DesignerColor)"#467dd6";
                        s.OverrideBorderColor = true;
                        s.BorderColor = facade.StepBorderColor ?? (DesignerColor)"#467dd6";
                        s.OverrideBorderWidth = true;
                        s.BorderWidth = 1;
                    });
                ss.Image = facade.StepImage ?? new ImageInfo() { ImageId = "flow step images|general_white.svg", ImageType = ImageInfoType.StoredImage };
            }));
        return simpleFlowLinked;
    }
}
}
