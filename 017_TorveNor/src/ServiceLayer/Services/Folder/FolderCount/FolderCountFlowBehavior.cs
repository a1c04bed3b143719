/*
 * Flow behavior for folder count flows. On assignment, on save and when a context provider is
 * requested, it makes sure the flow's source carries FolderCountExtensionData. It adds Folder,
 * TriggeredByFolderChange and PriorCount inputs to whatever inputs the flow declares, plus
 * AccountId when the extension data asks for a count per user. It always offers one "Done" outcome
 * that returns FolderCount and Important.
 */
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Folder;


namespace TorveNor.ServiceLayer.Services.Folder.FolderCount
{
    public class FolderCountFlowBehavior : DefaultFlowBehavior, IContextProviderFlowBehavior
    {
        public override string Name => "Folder Count Flow";

       
        public override string GetUserMessage(Flow f)
        {
            return base.GetUserMessage(f);
        }

        public override bool IncludeInRecentResults => false;

        public override string Category => "For Reports/Pages";

        public override bool IsUserSettable => true;

        public override void OnBehaviorAssigned(Flow f)
        {
            SetupExtensionData(f);
            base.OnBehaviorAssigned(f);
        }

        /// <summary>
        /// Creates data only when a source exists and has no extension data yet, so existing
        /// extension data of any type is kept, not replaced.
        /// </summary>
        private static void SetupExtensionData(Flow f)
        {
            if (f.Source != null && f.Source.ExtensionData == null)
            {
                f.Source.ExtensionData = new FolderCountExtensionData();
            }
        }

        public override bool ShowFlowInputs => false;

        public override bool ConstrainFlowOutputs => true;
       


        /// <summary>
        /// A null input list is treated as empty, and the folder inputs are appended after the
        /// caller's own. Example: given [X] with per-user counting on, the result is [X, Folder,
        /// TriggeredByFolderChange, PriorCount, AccountId].
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            inputData = (inputData ?? new DataDescription[0])
                .Concat(new[]
                {
                    new DataDescription(typeof(Folder), "Folder"),
                    new DataDescription(typeof(bool), "TriggeredByFolderChange"),
                    new DataDescription(typeof(int), "PriorCount") 
                }).ToArray();
            // AccountId is added only when the extension data really is FolderCountExtensionData
            // and MaintainCountForEachUser is true. A flow with no source gets only the three
            // folder inputs.
            if (flow != null && flow.Source != null && flow.Source.ExtensionData is FolderCountExtensionData && (flow.Source.ExtensionData as FolderCountExtensionData).MaintainCountForEachUser)
            {
                inputData = (inputData ?? new DataDescription[0])
                    .Concat(new[]
                    {
                        new DataDescription(typeof(string), "AccountId")
                    }).ToArray();
            }

            return inputData;
        }

        public override OutcomeScenarioData[] DefaultOutputs => new[]
        {
            new
                OutcomeScenarioData("Done",
                    new[]
                    {
                        new DataDescription(typeof(int), "FolderCount"), new DataDescription(typeof(bool), "Important")
                    })
        };

        public override void OnFlowSave(Flow f)
        {
            SetupExtensionData(f);
            base.OnFlowSave(f);
        }


        public IContextProvider GetContextProvider(TorveNor.Design.Flow.Flow flow)
        {
            // Runs first so that any flow with a source has extension data when the check below
            // runs.
            SetupExtensionData(flow);
            if (flow.Source != null && flow.Source.ExtensionData != null)
            {
                // Exposes properties of both the flow and its extension data through one provider.
                BlenderContextProvider blender = new BlenderContextProvider();
                blender.AddProvider(new ReflectionContextProvider(flow));
                blender.AddProvider(new ReflectionContextProvider(flow.Source.ExtensionData));
                return blender;
            }
            // Reached only when the flow has no source, so just the flow's own properties are
            // exposed.
            return new ReflectionContextProvider(flow);
        }

        public override string CreateGalleryImage => "behavior icons|folder-count.svg";

        public override string GetDescription()
        {
            return null;
        }
    }
}
