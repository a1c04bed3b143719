/*
 * Records one result of comparing flows: which step, link or annotation it concerns, the compare
 * result and an optional text. The ForStep, ForLink and ForAnnotation factories fix the entity
 * type, so callers pass only the id, the result and the info.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow
{
    [DataContract]
    public class FlowCompareData
    {
        [DataMember]
        public string FlowEntityId { get; set; }

        [DataMember]
        public FlowCompareDataEntityType EntityType { get; set; }

        [DataMember]
        public FlowCompareResult CompareResult { get; set; }


        [DataMember]
        public string Info { get; set; }

        /// <summary>
        /// Leaves every member at its default, with EntityType and CompareResult at their enums'
        /// zero values.
        /// </summary>
        public FlowCompareData() { }

        /// <summary>
        /// Info is optional and stays null when the caller omits it, in this constructor and in
        /// every factory below.
        /// </summary>
        public FlowCompareData(string flowEntityId, FlowCompareDataEntityType entityType, FlowCompareResult result, string info=null)
        {
            FlowEntityId = flowEntityId;
            EntityType = entityType;
            CompareResult = result;
            Info = info;
        }

        public static FlowCompareData ForStep(string stepId, FlowCompareResult result, string info=null)
        {
            return new FlowCompareData(stepId, FlowCompareDataEntityType.Step, result, info);
        }

        public static FlowCompareData ForLink(string linkId, FlowCompareResult result, string info = null)
        {
            return new FlowCompareData(linkId, FlowCompareDataEntityType.Link, result, info);
        }

        public static FlowCompareData ForAnnotation(string annotationId, FlowCompareResult result, string info = null)
        {
            return new FlowCompareData(annotationId, FlowCompareDataEntityType.Annotation, result, info);
        }
    }
}
