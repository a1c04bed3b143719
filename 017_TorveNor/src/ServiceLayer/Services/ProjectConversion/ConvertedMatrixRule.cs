/*
 * Carries one converted matrix rule as a data contract: identifiers, description, input and
 * outcome definitions, behaviour text, optional begin and end dates and raw image bytes, plus a
 * computed Base64 form of the image.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.ProjectConversion;


namespace TorveNor.ServiceLayer.Services.ProjectConversion
{
    [DataContractAttribute]
    public class ConvertedMatrixRule
    {
        [DataMember]
        public byte[] ImageData { get; set; }
        [DataMember]
        public string RuleId { get; set; }
        [DataMember]
        public string RuleName { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public DataDefinition[] InputData { get; set; }
        [DataMember]
        public OutcomeDefinition[] OutputData { get; set; }
        [DataMember]
        public string RuleBehavior { get; set; }
        /// <summary>
        /// Both dates are nullable and nothing here checks that BeginDate falls before EndDate.
        /// </summary>
        [DataMember]
        public DateTime? BeginDate { get; set; }
        [DataMember]
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// Not a [DataMember], so it is not serialized; it is computed on each read. Null or empty
        /// ImageData gives null; bytes {1,2,3} give "AQID".
        /// </summary>
        public String Base64Image
        {
            get
            { 
                if (ImageData != null && ImageData.Length > 0)
                {
                    return Convert.ToBase64String(ImageData);
                }
                return null;
            }
        }
    }
}
