/*
 * Builds a composite toolbox source limited to the folder of the flow that is currently open in
 * the toolbox. It combines rule, flow and form steps through three nested factories. Each is given
 * an empty root folder id and instead overrides RootFolderId to read the toolbox flow's folder
 * each time it is asked. All three show the single root name "Current Folder", switch off the
 * current, parent and root folder entries, and set CanSearch to false.
 */
using System;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Service.StepFactories
{
    public class CurrentFolderStepFactory : CompositeStepFactory
    {
        /// <summary>
        /// Children are added in the order rules, flows, forms, which fixes their merge order and
        /// which one creates a step first. agentsStepsOnly and matrixStepsOnly reach only the flow
        /// child.
        /// </summary>
        public CurrentFolderStepFactory(bool agentsStepsOnly, bool matrixStepsOnly = false) : base()
        {
            AddFactory(new CurrentFolderRules());
            AddFactory(new CurrentFolderFlows(agentsStepsOnly, matrixStepsOnly));
            AddFactory(new CurrentFolderForms());
        }

        /// <summary>
        /// Evaluated on every read, so the tree follows whichever flow is loaded. It is null when
        /// no toolbox flow is set.
        /// </summary>
        static string CurrentFlowRootFolderId { get { return FlowEditService.ToolboxFlow?.FolderId; } }
        /// <summary>
        /// Builds a new single-element array on each call, so no caller can alter a shared
        /// instance.
        /// </summary>
        static string[] CurrentFlowRootFolderName { get { return new[] { "Current Folder" }; } }

        sealed class CurrentFolderRules : RuleStepFactory
        {
            internal CurrentFolderRules() : base(String.Empty) { }
            // Overriding properties with static properties
            protected override string RootFolderId { get { return CurrentFlowRootFolderId; } }
            protected override string[] RootFolderName { get { return CurrentFlowRootFolderName; } }
            protected override bool IncludeCurrentFolder { get { return false; } }
            protected override bool IncludeParentFolder { get { return false; } }
            protected override bool IncludeRootFolder { get { return false; } }
            protected override bool CanSearch => false;
        }

        sealed class CurrentFolderFlows : FlowStepFactory
        {
            /// <summary>
            /// Both flags go straight to FlowStepFactory. The empty root folder id is never
            /// consulted, because RootFolderId is overridden below.
            /// </summary>
            internal CurrentFolderFlows(bool agentStepsOnly, bool matrixStepsOnly = false) : base(String.Empty, agentStepsOnly, matrixStepsOnly) { }

            // Overriding properties with static properties
            protected override string RootFolderId { get { return CurrentFlowRootFolderId; } }
            protected override string[] RootFolderName
            {
                get { return CurrentFlowRootFolderName; }
            }
            protected override bool IncludeCurrentFolder { get { return false; } }
            protected override bool IncludeParentFolder { get { return false; } }
            protected override bool IncludeRootFolder { get { return false; } }
            protected override bool CanSearch => false;
        }

        sealed class CurrentFolderForms : FormStepFactory
        {
            internal CurrentFolderForms() : base(String.Empty) { }

            // Overriding properties with static properties
            protected override string RootFolderId { get { return CurrentFlowRootFolderId; } }
            protected override string[] RootFolderName 
            {
                get { return CurrentFlowRootFolderName;}
            }
            protected override bool IncludeCurrentFolder { get { return false; } }
            protected override bool IncludeParentFolder { get { return false; } }
            protected override bool IncludeRootFolder { get { return false; } }
            protected override bool CanSearch => false;
        }
    }
}
