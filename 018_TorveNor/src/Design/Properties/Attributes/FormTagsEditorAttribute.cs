/*
 * Lets a Dictionary<string,string> property be edited as an array of FormTagFacade rows. Convert
 * maps the stored dictionary to facades for the editor, and maps the facades back when saving.
 * GetEditorData sends the facade's type name to the editor. Each FormTagFacade reports a fatal
 * validation issue when no tag has been chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Utilities.Logging;

namespace TorveNor.Design.Properties.Attributes
{
    public class FormTagsEditorAttribute : LinkArrayEditorAttribute, IRuntimeSelectablePropertyEditor
    {
        /// <summary>
        /// Used only to record exceptions raised while building editor data.
        /// </summary>
        Log log = new Log(typeof(FormTagsEditorAttribute));

        public FormTagsEditorAttribute()
            : base()
        {
        }

        public override Type TypeOverride
        {
            get { return typeof(FormTagFacade); }
        }


        /// <summary>
        /// The checks match exact runtime types, so a subclass of either type, or any other value,
        /// comes back unchanged.
        /// </summary>
        public override object Convert(Type targetType, object value)
        {
            if (value != null)
            {
                 if (value.GetType().Equals(typeof(Dictionary<string, string>)))
                {
                    // Produces one facade per dictionary entry, with the key as Tag and the value
                    // as TagNote.
                    var result = (value as Dictionary<string, string>)
                        .Select(s =>
                            {
                                return new FormTagFacade()
                                {
                                    Tag = s.Key,
                                    TagNote = s.Value
                                };
                            });

                    return result.ToArray();
                }
                
                 if (value.GetType().Equals(typeof(FormTagFacade[])))
                {
                    Dictionary<string, string> d = new Dictionary<string, string>();
                    foreach( FormTagFacade facade in value as FormTagFacade[])
                    {
                        // Dictionary keys cannot be null, so a null tag becomes the empty string;
                        // this also changes the facade inside the input array.
                        if (string.IsNullOrEmpty(facade.Tag))
                        {
                            facade.Tag = ""; 
                        }

                        // A repeated tag keeps the later note. For example, [{a,"1"},{a,"2"}]
                        // gives {a:"2"}.
                        if (!d.ContainsKey(facade.Tag))
                        {
                            d.Add(facade.Tag, facade.TagNote);
                        }
                        else
                        {
                            d[facade.Tag] = facade.TagNote;
                        }
                    }

                    return d;
                }
            }
            else
            {
                // A null value becomes an empty facade array only when the facade type is
                // requested; for any other target type it stays null.
                if (targetType == typeof(FormTagFacade))
                {
                    value = new FormTagFacade[0];
                }
            }

            return value;
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            // Keeps the base class's entries and adds TypeName to that same dictionary. Any
            // exception is logged, and the base data is still returned.
            var data = base.GetEditorData(target, member);
            try
            {
                if (member != null && member.MemberType != null)
                {
                    //FormTagFacade results are not assigned to a property based on the facade type.
                    //Therefore this ensures the correct type is passed to the editor
                    data["TypeName"] = typeof(FormTagFacade).FullName;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }

            return data;
        }

        #region IDesignerPropertyAttribute Members

        /// <summary>
        /// Offers this editor for Dictionary&lt;string,string&gt; properties.
        /// </summary>
        public Type[] GetForTypes()
        {
            return new Type[] { typeof(Dictionary<string, string>) };
        }

        #endregion
    }

    /// <summary>
    /// Serializable row holding one tag and its note. Tag is chosen from a dropdown and TagNote is
    /// edited as long text.
    /// </summary>
    [DataContract]
    public class FormTagFacade : IValidationSource
    {
        [DataMember]
        [SelectTagsEditor(SelectStringEditorType.DropdownList)]
        public string Tag { get; set; }
        [DataMember]
        [LongTextPropertyEditor]
        public string TagNote { get; set; }

        public override string ToString()
        {
            return Tag;
        }


        /// <summary>
        /// Returns an empty array when Tag is set. Otherwise it returns one Fatal issue tied to the
        /// "Tag" member.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> list = new List<ValidationIssue>();
            if (string.IsNullOrEmpty(Tag))
                list.Add(new ValidationIssue(this,"Select tag from list",null, BreakLevel.Fatal, "Tag"));

            return list.ToArray();
        }
    }
}
