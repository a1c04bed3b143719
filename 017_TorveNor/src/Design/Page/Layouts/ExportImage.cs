using System.Runtime.Serialization;
using TorveNor.Design.Page.HTML;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Page.Layouts
{
    /// <summary>
    /// An image and the size in pixels it is shown at. Its bytes are read from the image info
    /// (stored image, document or url) when asked for.
    /// </summary>
    [DataContract]
    public class ExportImage : ExportElement
    {
        [DataMember]
        public ImageInfo Image { get; set; }

        [DataMember]
        public int PixelWidth { get; set; }

        [DataMember]
        public int PixelHeight { get; set; }

        public byte[] GetData()
        {
            return this.Image == null ? null : ImageInfoHelper.GetByteDataFromImageInfo(this.Image);
        }

        public override IHtmlRenderer HtmlRenderer
        {
            get { return HtmlImageRenderer.Instance; }
        }
    }
}
