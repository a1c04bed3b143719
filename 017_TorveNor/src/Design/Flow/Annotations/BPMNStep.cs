/*
 * Annotation step that adds a BPMN step type to the dynamic-data base step. The
 * configuration-storage attributes mark the class and its stepType field as writable.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.Annotations
{
    [Writable]
    public class BPMNStep : BaseAnnotationStepWithDynamicData
    {
        [WritableValue]
        private BPMNSTepType stepType;

        public BPMNSTepType StepType
        {
            get { return stepType; }
            set { stepType = value; }
        }
    }
}
