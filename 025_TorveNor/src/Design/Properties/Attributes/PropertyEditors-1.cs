/*
 * Declares attributes that tie a property to a client editor, given as an assembly-qualified type
 * name plus a view name, and supply extra data for that editor through GetEditorData, which
 * returns a dictionary of named values. Editors that implement IRuntimeSelectablePropertyEditor
 * report the property types they serve through GetForTypes. The date/time array editor edits a
 * DateTime[] through an array of wrapper objects: TypeOverride names the wrapper type, and Convert
 * maps values between the stored array and the wrapper array in both directions. The type picker,
 * defined-type and document picker editors differ mainly in the arguments they pass to their bases
 * and the keys they add to the editor data.
 */
using System.Linq;

namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// Date-and-time editor whose only editor data says whether the property is nullable.
    /// </summary>
    [RuntimeSelectablePropertyEditor]
    public class DateTimeEditorAttribute : PropertyEditorDataProviderAttribute, IRuntimeSelectablePropertyEditor
    {
        /// <summary>
        /// Name of the portal (MVC) editor view.
        /// </summary>
        public const string EDITOR_NAME = "DateAndTimeEditor";

        /// <summary>
        /// The first base argument is the assembly-qualified editor type, and the second is the
        /// same string that EDITOR_NAME holds.
        /// </summary>
        public DateTimeEditorAttribute()
            : base(
                "Silverdark.Editors.DateAndTimeEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "DateAndTimeEditor")
        {
        }

        public override System.Collections.Generic.Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            var toReturn = new System.Collections.Generic.Dictionary<string, object>();
            // member must not be null, because its type is resolved by full name before the
            // comparison.
            var memberType =
                TorveNor.Utilities.TypeUtilities.FindTypeByFullName(member.MemberType.FullName, true);
            // IsNullable is true only when the member's type resolves to Nullable<DateTime>, so a
            // plain DateTime member gives false.
            toReturn["IsNullable"] = memberType.Equals(typeof(System.Nullable<System.DateTime>));
            return toReturn;
        }

        /// <summary>
        /// Only plain DateTime is listed, although GetEditorData also reports DateTime? members as
        /// nullable.
        /// </summary>
        public System.Type[] GetForTypes()
        {
            return new[] { typeof(System.DateTime) };
        }
    }

    /// <summary>
    /// Edits a DateTime[] by presenting it as an array of DateTimeFacadeForDateTimeArray, and
    /// Convert turns it back.
    /// </summary>
    public class DateTimeArrayEditorAttribute : LinkArrayEditorAttribute, IRuntimeSelectablePropertyEditor, Internal.IUseOverridenType
    {
        private Log log = new Log(typeof(DateTimeArrayEditorAttribute));

        public override System.Type TypeOverride
        {
            get
            {
                return typeof(DateTimeFacadeForDateTimeArray);
            }
        }

        public bool UseOverridenType
        {
            get
            {
                return true;
            }
        }

        public override object Convert(System.Type targetType, object value)
        {
            if (value != null)
            {
                // The type check is exact, so only a value whose runtime type is DateTime[] is
                // mapped; for example, an array of three dates becomes three wrapper objects
                // holding the same values in the same order.
                if (value.GetType().Equals(typeof(System.DateTime[])))
                {
                    var tempList = (from s in value as System.DateTime[] select new DateTimeFacadeForDateTimeArray { DateTime = s });
                    return tempList.ToArray();
                }

                // Reverse direction: each wrapper gives back its DateTime, keeping the order, so
                // the result is a plain DateTime[].
                if (value.GetType().Equals(typeof(DateTimeFacadeForDateTimeArray[])))
                {
                    var tempList = (from s in value as DateTimeFacadeForDateTimeArray[] select s.DateTime);
                    return tempList.ToArray();
                }
            }
            // Null and values of any other type pass through unchanged.
            return value;
        }

        public override System.Collections.Generic.Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            // Starts from the base editor data and adds TypeName, naming the wrapper type, only
            // when member and its type are known. Any exception is logged, and the data built so
            // far is still returned.
            var toReturn = base.GetEditorData(target, member);
            try
            {
                if ((member != null) && (member.MemberType != null))
                {
                    toReturn["TypeName"] = typeof(DateTimeFacadeForDateTimeArray).FullName;
                }
            }
            catch (System.Exception e)
            {
                log.Error(e);
            }
            return toReturn;
        }

        /// <summary>
        /// The new modifier hides the base method, so a caller holding a base-typed reference gets
        /// the base list instead.
        /// </summary>
        public new System.Type[] GetForTypes()
        {
            return new[] { typeof(System.DateTime[]) };
        }
    }

    /// <summary>
    /// Wraps one DateTime so that each array element can be edited as an object; DateTime is the
    /// only serialized data member.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class DateTimeFacadeForDateTimeArray
    {
        [System.Runtime.Serialization.DataMember]
        public System.DateTime DateTime { get; set; }

        /// <summary>
        /// Formats with the current culture's short date and short time patterns, joined by a
        /// space.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1}", this.DateTime.ToShortDateString(), this.DateTime.ToShortTimeString());
        }
    }

    [RuntimeSelectablePropertyEditor]
    public class DecisionsTypePickerEditorAttribute : EntityPickerEditorAttribute, IRuntimeSelectablePropertyEditor
    {
        internal const string EDITOR_TYPE_NAME =
            "Silverdark.Editors.DecisionsTypePickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";

        private const string MVC_EDITOR_TYPE_NAME = "TypePickerEditor";
        /// <summary>
        /// Sent in the editor data as isOnClient; it stays false unless the bool constructor is
        /// given true.
        /// </summary>
        private bool isOnClient;

        /// <summary>
        /// Chains to the bool constructor with false.
        /// </summary>
        public DecisionsTypePickerEditorAttribute()
            : this(false)
        {
        }

        public DecisionsTypePickerEditorAttribute(bool isOnClient = false)
            : base(
                TorveNor.ServiceLayer.Constants.ALL_PICKABLE_TYPES,
                null,
                "Pick Type",
                EDITOR_TYPE_NAME,
                MVC_EDITOR_TYPE_NAME,
                true,
                false,
                true,
                PickerActions.Default
                )
        {
            this.isOnClient = isOnClient;
        }

        /// <summary>
        /// Sets a custom portal editor name, and isOnClient keeps its default of false.
        /// </summary>
        public DecisionsTypePickerEditorAttribute(string mvcEditorTypeName)
            : base(
                TorveNor.ServiceLayer.Constants.ALL_PICKABLE_TYPES,
                null,
                "Pick Type",
                EDITOR_TYPE_NAME,
                mvcEditorTypeName,
                true,
                false,
                true,
                PickerActions.Default)
        {
        }

        protected override PickerFolders ShowFolders
        {
            get
            {
                return PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.Current | PickerFolders.All;
            }
        }

        public override System.Collections.Generic.Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            // Copies the base data into a new dictionary before adding keys, so the dictionary the
            // base returned is not changed.
            var toReturn = new System.Collections.Generic.Dictionary<string, object>(base.GetEditorData(target, member));

            // User-defined type folders are sent sorted by their value, each as a pair whose Name
            // is the key and whose OutputValue is the value.
            toReturn["userDefinedTypeFolders"] =
                TorveNor.ServiceLayer.Constants.USER_DEFINED_TYPES_PICKER_INFO.OrderBy(p => p.Value)
                    .Select(
                        p =>
                            new TorveNor.ServiceLayer.Services.ContextData.DataPair
                            {Name = p.Key, OutputValue = p.Value}).ToArray();

            // Passes the flag that was set at construction.
            toReturn["isOnClient"] = this.isOnClient;

            return toReturn;
        }

        public System.Type[] GetForTypes()
        {
            return new[] { typeof(string) };
        }

        /// <summary>
        /// The picked type is held as a string.
        /// </summary>
        public override System.Type TypeOverride
        {
            get
            {
                return typeof(string);
            }
        }
    }

    [RuntimeSelectablePropertyEditor]
    public class DefinedTypeEditorAttribute : PropertyEditorDataProviderAttribute, IRuntimeSelectablePropertyEditor
    {
        public DefinedTypeEditorAttribute()
            : base(
                "Silverdark.Editors.DefinedTypeEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "DefinedTypeEditor")
        {
        }

        /// <summary>
        /// No extra editor data is supplied, and callers receive null rather than an empty
        /// dictionary.
        /// </summary>
        public override System.Collections.Generic.Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            return null;
        }

        public System.Type[] GetForTypes()
        {
            return new System.Type[] {typeof (string)};
        }
    }

    /// <summary>
    /// Only names the editor and adds no editor data of its own.
    /// </summary>
    public class DesignerElementViewAttribute : PropertyEditorAttribute
    {
        public DesignerElementViewAttribute()
            : base(
                "Silverdark.Editors.DesignerElementViewEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "DesignerElementViewEditor")
        {
        }
    }

    public class DocumentPickerEditorAttribute : PropertyEditorDataProviderAttribute
    {
        public DocumentPickerEditorAttribute()
            : base(
                "Silverdark.Editors.DocumentPickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "DocumentPickerEditor")
        {
        }

        /// <summary>
        /// The listed document types are sent as documentTypes; called with no arguments, params
        /// gives an empty array.
        /// </summary>
        public DocumentPickerEditorAttribute(params string[] documentTypes)
            : this()
        {
            this.DocumentTypes = documentTypes;
        }

        public string[] DocumentTypes { get; set; }

        public override System.Collections.Generic.Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            var toReturn = new System.Collections.Generic.Dictionary<string, object>();

            // When DocumentTypes is null, as after the parameterless constructor, an empty array
            // is sent instead.
            toReturn["documentTypes"] = this.DocumentTypes ?? new string[] { };

            return toReturn;
        }
    }
}
