using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Image
{
    /// <summary>
    /// A stored image as the image pickers list it: its id and its name.
    /// </summary>
    [DataContract]
    public class ImageDocument
    {
        public ImageDocument()
        {
        }

        public ImageDocument(string imageId, string name)
        {
            ImageId = imageId;
            Name = name;
        }

        [DataMember]
        public string ImageId { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
