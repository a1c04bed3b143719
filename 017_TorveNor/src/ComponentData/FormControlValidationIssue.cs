/*
 * A serializable, writable record of one validation issue on a form control, holding just its
 * message and break level.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form;
using System.Runtime.Serialization;

namespace TorveNor.ComponentData
{
    [Writable]
    [DataContract]
    public class FormControlValidationIssue
    {

        public FormControlValidationIssue()
        {

        }
        /// <summary>
        /// Copies only Message and BreakLevel; passing null throws NullReferenceException.
        /// </summary>
        public FormControlValidationIssue(DecisionsValidationIssue decisionsValidation)
        {
            this.Message = decisionsValidation.Message;
            this.BreakLevel = decisionsValidation.BreakLevel;
        }

        [WritableValue]
        [DataMember]
        public string Message { get; set; }

        [WritableValue]
        [DataMember]
        public BreakLevel BreakLevel { get; set; }

    }
}
