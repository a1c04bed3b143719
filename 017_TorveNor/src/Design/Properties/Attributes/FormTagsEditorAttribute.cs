/*
 * Lets a string-to-string dictionary property be edited as an array of FormTagFacade rows, each
 * holding a tag and its note. Convert maps between the two shapes in both directions.
 * TypeOverride, UseOverridenType and GetForTypes tell the editor to present such a dictionary as
 * the facade type, and GetEditorData passes that type's full name on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Design.Properties.Attributes.Internal;
using TorveNor.Utilities;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Tagging;
using TorveNor.ServiceLayer.Utilities;
using NorbeTix.UI.Forms;

namespace TorveNor.Design.Properties.Attributes
{
    public class FormTagsEditorAttribute : LinkArrayEditorAttribute, IUseOverridenType, IRuntimeSelectablePropertyEditor
    {
        private Log log = new Log(typeof(FormTagsEditorAttribute));
        public FormTagsEditorAttribute( ) : base()
        {

        }

        public override Type TypeOverride
        {
            get
            {
                return typeof(FormTagFacade);
            }
        }

        public override object Convert(Type targetType, object value)
        {
            if (value != null )
            {
                if (value.GetType().Equals(typeof(Dictionary<string, string>)))
                {
                    // Each key becomes a Tag and its value becomes the TagNote, in the
                    // dictionary's enumeration order.
                    return (value as Dictionary<string, string>).Select(s => new FormTagFacade() {Tag = s.Key, TagNote = s.Value}).ToArray();
                }
                else if (value.GetType().Equals(typeof(FormTagFacade[])))
                {
                    Dictionary<string, string> result = new Dictionary<string, string>();
                    foreach (FormTagFacade tag in (value as FormTagFacade[]))
                    {
                        // A null Tag is rewritten to the empty string on the facade itself,
                        // because a dictionary key can't be null, so null and empty tags fold into
                        // one entry.
                        if (string.IsNullOrEmpty(tag.Tag))
                        {
                            tag.Tag = "";
                        }

                        if (!result.ContainsKey(tag.Tag))
                        {
                            result.Add(tag.Tag, tag.TagNote);
                        }
                        else
                        {
                            // When tags repeat, the last note wins: rows {a,x} then {a,y} give {a:
                            // y}.
                            result[tag.Tag] = tag.TagNote;
                        }
                    }
                    return result;
                }
            }
            else if(targetType == typeof(FormTagFacade))
            {
                // A null value for the facade target becomes an empty array so the editor gets no
                // null. Any other null or unmatched value is returned unchanged.
                value = new FormTagFacade[0];
            }
            return value;
        }

        
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> data = base.GetEditorData(target, member);
            if (member != null && member.MemberType != null)
            {
                data["TypeName"] = typeof(FormTagFacade).FullName;
            }
            return data;
        }

        public Type[] GetForTypes()
        {
            return new Type[] { typeof(Dictionary<string, string>) };
        }

        public bool UseOverridenType
        {
            get
            {
                return true;
            }
        }
    }
}
