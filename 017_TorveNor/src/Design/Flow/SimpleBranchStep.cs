/*
 * Branch step for simple flows that splits into a configurable number of paths named "Path 1" to
 * "Path N". The design-time outcome list and the runtime result list are both built from
 * outcomeCount with the same naming. Changing the count reshapes the surrounding simple-flow
 * structure before property-change notices are raised.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Utilities;
using NorbeTix.UI.Utilities;

namespace TorveNor.Design.Flow
{
    [Writable]
    public class SimpleBranchStep : BaseSimpleBranchMergeStep, IAsyncStep, IContextProviderStep, IStepWithDefaultShapeSettings
    {
        public SimpleBranchStep()
        {
        }

        /// <summary>
        /// Stored count of paths. It starts at two, and the setter keeps it at two or more.
        /// </summary>
        [WritableValue]
        private int outcomeCount = 2;
        
        public int NumberOfBranches
        {
            get { return outcomeCount; }
            set
            {
                // Values below 2 are rejected before anything is stored, so outcomeCount is
                // unchanged on failure.
                if (value < 2)
                {
                    throw new BusinessRuleException("Must have at least 2 paths in branch step");
                }

                outcomeCount = value;
                // The structure is rebuilt only for SimpleFlow behavior, and only after the new
                // count has been stored.
                if (Flow.GetFlowBehavior() is SimpleFlow)
                {
                    SimpleFlow.EnsureStructure(Flow, FlowStep);
                }

                // OutcomeScenarios is announced as well because it is derived from the count.
                OnPropertyChanged("NumberOfBranches");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> scenarios = new List<OutcomeScenarioData>();

                // For example, a count of 3 yields Path 1, Path 2 and Path 3.
                for (int i = 1; i <= outcomeCount; i++)
                {
                    scenarios.Add(new OutcomeScenarioData("Path " + i));
                }

                return scenarios.ToArray();
            }
        }

        public IContextProvider GetContextProvider(FlowStep fs)
        {
            return new ReflectionContextProvider(this);
        }

        /// <summary>
        /// The step completes at once and reports every path name as a result rather than choosing
        /// one.
        /// </summary>
        public void Start(StepStartData data)
        {
            List<string> results = new List<string>();
            for (int i = 1; i <= outcomeCount; i++)
            {
                results.Add("Path " + i);
            }

            FlowEngine.CurrentEngine.Done(data.FlowTrackingID, data.StepTrackingID, results.Select(s => new ResultData(s)).ToArray());
        }

        /// <summary>
        /// New branch steps get a matching background and border color, a 1-pixel border and the
        /// stored branch image.
        /// </summary>
        public FlowStepShapeSettings DefaultShapeSettings
        {
            get
            {
                return new FlowStepShapeSettings()
                {
                    ShapeSettings = new FlowStepCustomShapeSettings()
                    {
                        OverrideBackgroundColor = true,
                        BackgroundColor = (DesignerColor)"#467dd6",
                        OverrideBorderColor = true,
                        BorderColor = (DesignerColor)"#467dd6",
                        OverrideBorderWidth = true,
                        BorderWidth = 1,
                    },
                    HasImage = true,
                    Image = new ImageInfo()
                    {
                        ImageId = "flow step images|branch_white.svg",
                        ImageType = ImageInfoType.StoredImage
                    }
                };
            }
        }
    }
}
