/*
 * Declares an attribute type holding a private designer color and image info, with a parameterless
 * constructor and one taking color and image strings.
 */
using System;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.Image;

namespace TorveNor.Design.Flow.StepImplementations
{
    public class ShapeImageAndColorProviderAttribute : Attribute
    {
        private DesignerColor color;
        private ImageInfo image;
        public ShapeImageAndColorProviderAttribute() 
        {
        }
        public ShapeImageAndColorProviderAttribute(string color, string image)
        { 
        }
    }

}
