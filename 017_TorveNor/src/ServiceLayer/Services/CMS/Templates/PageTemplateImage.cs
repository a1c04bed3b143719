/*
 * Describes one image slot of a page template: name, width, height and a required flag that starts
 * false. The fields are marked [WritableValue], and the properties carry [DataMember] for
 * data-contract serialization.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
namespace TorveNor.ServiceLayer.Services.CMS.Templates
{
    [DataContract]
    [Writable]
    public class PageTemplateImage
    {
        [WritableValue]
        string name;
        [WritableValue]
        int width;
        [WritableValue]
        int height;
        [WritableValue]
        bool required = false;

        [DataMember]
        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Width and Height are plain ints with no range check; both are 0 until set.
        /// </summary>
        [DataMember]
        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        [DataMember]
        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        [DataMember]
        public Boolean Required
        {
            get { return required; }
            set { required = value; }
        }
    }
}
