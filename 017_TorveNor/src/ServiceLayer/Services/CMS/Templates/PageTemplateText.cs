/*
 * Describes one text slot of a page template: name, an optional editor width, plain or HTML type
 * and a required flag. The fields are marked [WritableValue], and the properties carry
 * [DataMember] for data-contract serialization.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
namespace TorveNor.ServiceLayer.Services.CMS.Templates
{
    [Writable]
    [DataContract]
    public class PageTemplateText
    {
        [WritableValue]
        String name;
        /// <summary>
        /// Nullable, so null means no width was given, which is distinct from 0.
        /// </summary>
        [WritableValue]
        int? editorWidth;
        /// <summary>
        /// Defaults to SimpleText, the first value of PageTemplateType.
        /// </summary>
        [WritableValue]
        PageTemplateType type;
        [WritableValue]
        bool required = false;

        [DataMember]
        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        [DataMember]
        public int? EditorWidth
        {
            get { return editorWidth; }
            set { editorWidth = value; }
        }

        [DataMember]
        public PageTemplateType Type
        {
            get { return type; }
            set { type = value; }
        }

        [DataMember]
        public Boolean Required
        {
            get { return required; }
            set { required = value; }
        }
    }
}
