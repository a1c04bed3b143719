/*
 * Maps a Dictionary<string, string> of tags and notes to an array of FormTagFacade rows for
 * editing, and back again. TypeOverride presents the property as FormTagFacade, Convert translates
 * in both directions, and GetEditorData adds the facade's type name to the base link-array data.
 * Each FormTagFacade pairs a tag with a note and reports a fatal validation issue when its tag is
 * empty.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties.Extensions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions.Contracts;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Linq;

namespace TorveNor.Design.Properties.Attributes
{
    public class FormTagsEditorAttribute : LinkArrayEditorAttribute, IRuntimeSelectablePropertyEditor
    {
        private Log log = new Log(typeof(FormTagsEditorAttribute));

        public FormTagsEditorAttribute() : base()
        {
        }

        public override Type TypeOverride { get { return typeof(FormTagFacade); } }

        public override object Convert(Type targetType, object value)
        {
            if (value != null)
            {
                // The type checks are exact. A dictionary becomes one facade per entry, with Key
                // as Tag and Value as TagNote, and values of any other type fall through
                // unchanged.
                if (value.GetType().Equals(typeof(Dictionary<string, string>)))
                {
                    IEnumerable<FormTagFacade> t = (value as Dictionary<string, string>).Select((s) => new FormTagFacade() { Tag = s.Key, TagNote = s.Value });
                    return t.ToArray();
                }
                if (value.GetType().Equals(typeof(FormTagFacade[])))
                {
                    Dictionary<string, string> result = new Dictionary<string, string>();
                    
                    foreach (var item in value as FormTagFacade[])
                    {
                        // A null tag is turned into "" on the caller's own facade object, because
                        // a Dictionary rejects null keys.
                        if (string.IsNullOrEmpty(item.Tag))
                        {
                            item.Tag = "";
                        }

                        // Repeated tags keep the last note: {A,x},{A,y},{null,z} gives {"A":"y",
                        // "":"z"}.
                        if (!result.ContainsKey(item.Tag))
                        {
                            result.Add(item.Tag, item.TagNote);
                        }
                        else
                        {
                            result[item.Tag] = item.TagNote;
                        }
                    }

                    return result;
                }
            }
            else
            {
                // A null value is swapped for an empty facade array only when the target type is
                // exactly FormTagFacade; in every other case null is returned.
                if(targetType == typeof(FormTagFacade))
                {
                    value = new FormTagFacade[0];
                }
            }
            return value;
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> returnValues = base.GetEditorData(target, member);
            try
            {
                // Any failure here is logged, and the base data is still returned.
                if(member != null && member.MemberType != null)
                {
                    returnValues["TypeName"] = typeof(FormTagFacade).FullName;
                }
            }
            catch(Exception exception)
            {
                log.Error(exception);
            }

            return returnValues;
        }

        public Type[] GetForTypes()
        {
            return new Type[] { typeof(Dictionary<string, string>) };
        }
    }

    [DataContract]
    public class FormTagFacade : TorveNor.Utilities.Validation.IValidationSource
    {
        [DataMember]
        [SelectTagsEditor()]
        public string Tag { get; set; }

        [DataMember]
        [LongTextPropertyEditor()]
        public string TagNote { get; set; }

        public override string ToString() 
        { return Tag; }

        /// <summary>
        /// An empty or null Tag yields one Fatal issue tied to the Tag member; otherwise the
        /// returned array is empty.
        /// </summary>
        public TorveNor.Utilities.Validation.ValidationIssue[] GetValidationIssues()
        {
            List<TorveNor.Utilities.Validation.ValidationIssue> result = new List<TorveNor.Utilities.Validation.ValidationIssue>();
            if (string.IsNullOrEmpty(this.Tag)) result.Add(new TorveNor.Utilities.Validation.ValidationIssue(this, "Select tag from list", null, TorveNor.Utilities.Validation.BreakLevel.Fatal, "Tag"));
            return result.ToArray();
        }
    }
}
