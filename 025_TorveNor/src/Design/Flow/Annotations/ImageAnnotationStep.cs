/*
 * Defines an annotation step that holds an optional image and a keep-aspect-ratio setting. Through
 * IElementLinkProvider it reports element usages, taken from the image, and it gives a fixed short
 * name and description.
 */
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Annotations
{
    [Writable]
    public class ImageAnnotationStep : BaseAnnotationStep, IElementLinkProvider
    {
        [WritableValue]
        private bool keepAspectRatio = true;
        [DataMember]
        [PropertyClassification(20, "Keep aspect ratio", new string[] { "Display" })]
        public bool KeepAspectRatio
        {
            get { return keepAspectRatio; }
            set
            {
                // Assigning the current value returns early, so no change notification is raised.
                if (keepAspectRatio == value)
                    return;
                keepAspectRatio = value;
                OnPropertyChanged(nameof(KeepAspectRatio));
            }
        }

        [WritableValue]
        private ImageInfo image = null;
        public ElementUsageData[] GetElementUsages()
        {
            // When no image is held, the null-conditional skips the call and null is returned, so
            // callers must handle a null array.
            return image?.GetElementUsages();
        }

        public string GetEntityShortName()
        {
            return "Image Annotation";
        }

        public string GetEntityDescription()
        {
            return "Just an image annotation.";
        }
    }
}
