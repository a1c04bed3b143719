using System;
using System.Runtime.Serialization;

namespace TorveNor.ProjectConversion
{
    /// <summary>
    /// A form from the source project with its image, form data, inputs, outcomes and tags.
    /// </summary>
    [DataContract]
    public class ConvertedForm
    {
        /// <summary>
        /// The id of the form.
        /// </summary>
        [DataMember]
        public string FormId { get; set; }
        /// <summary>
        /// The name of the form.
        /// </summary>
        [DataMember]
        public string FormName { get; set; }
        /// <summary>
        /// A description of the form.
        /// </summary>
        [DataMember]
        public string FormDescription { get; set; }
        /// <summary>
        /// The image of the form.
        /// </summary>
        [DataMember]
        public byte[] FormImage { get; set; }

        /// <summary>
        /// Null when the image is missing or empty.
        /// </summary>
        public string Base64Image
        {
            get
            {
                if (FormImage != null && FormImage.Length > 0)
                {
                    return Convert.ToBase64String(FormImage);
                }
                return null;
            }
        }

        /// <summary>
        /// The Form Data
        /// </summary>
        [DataMember]
        public byte[] FormData { get; set; }

        [DataMember]
        public DataDefinition[] InputData { get; set; }

        [DataMember]
        public OutcomeDefinition[] OutputData { get; set; }

        [DataMember]
        public string FormBehavior { get; set; }

        /// <summary>
        /// The tags.
        /// </summary>
        [DataMember]
        public string[] Tags { get; set; }
    }
}
