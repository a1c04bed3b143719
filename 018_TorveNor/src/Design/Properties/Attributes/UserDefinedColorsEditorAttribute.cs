/*
 * Edits a DataPair[] property as an array of UserDefinedColorsEditorFacade objects, each holding a
 * name and a DesignerColor. GetForTypes names DataPair[] as the handled type, and TypeOverride
 * with UseOverridenType point the editor at the facade type. GetEditorData reports the facade's
 * full name as TypeName, and Convert maps values between the two array forms in either direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Properties.Attributes.Internal;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Runtime.Serialization;
using System.Reflection;

namespace TorveNor.Design.Properties.Attributes
{
    [RuntimeSelectablePropertyEditor]
    public class UserDefinedColorsEditorAttribute : LinkArrayEditorAttribute, IRuntimeSelectablePropertyEditor, IUseOverridenType
    {
        public override Type TypeOverride
        {
            get
            {
                return typeof(UserDefinedColorsEditorFacade);
            }
        }

        public bool UseOverridenType { get { return true; } }

        private Log log = new Log(typeof(UserDefinedColorsEditorAttribute));
        /// <summary>
        /// The direction is chosen from the exact runtime type of value, so null, a List or an
        /// array of another element type comes back unchanged. Only Name and OutputValue cross
        /// over: a pair named "Header" becomes a facade named "Header" with the same color, and the
        /// facade turns back into such a pair. ToArray runs the mapping at once, so an OutputValue
        /// that is not a DesignerColor throws inside this call.
        /// </summary>
        public override object Convert(Type targetType, object value)
        {
            if (value != null)
            {
                if (value.GetType().Equals(typeof(DataPair[])))
                {

                    var result = (value as DataPair[])
                        .Select(s =>
                        {
                            UserDefinedColorsEditorFacade facade = new UserDefinedColorsEditorFacade();
                            facade.Name = s.Name;
                            facade.Color = (NorbeTix.UI.Utilities.DesignerColor)s.OutputValue;

                            return facade;
                        });

                    return result.ToArray();
                }
                else if (value.GetType().Equals(typeof(UserDefinedColorsEditorFacade[])))
                {
                    var result = (value as UserDefinedColorsEditorFacade[])
                        .Select(s =>
                        {
                            DataPair pair = new DataPair();
                            pair.Name = s.Name;
                            pair.OutputValue = s.Color;

                            return pair;
                        });

                    return result.ToArray();
                }
            }
            return value;
        }

        //the TypeName is not being returned back as an Assembly Qualified Name here..

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            // TypeName is replaced only when member and its MemberType are both non-null. Any
            // exception, such as writing into a null dictionary, is logged, and the base result is
            // returned without that change.
            Dictionary<string, object> ed = base.GetEditorData(target, member);

            try
            {
                if (member != null && member.MemberType != null)
                {
                    ed["TypeName"] = typeof(UserDefinedColorsEditorFacade).FullName;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }

            return ed;
        }

        /// <summary>
        /// This must stay in step with the DataPair[] branch of Convert.
        /// </summary>
        public Type[] GetForTypes()
        {
            return new[] { typeof(DataPair[]) };
        }
    }


    /// <summary>
    /// This is a serializable facade, and both of its properties are data members.
    /// </summary>
    [DataContract]
    public class UserDefinedColorsEditorFacade
    {
        [DataMember]
        [PropertyClassification(1, "Name", new string[] { "User Defined Color" })]
        public string Name { get; set; }

        [DataMember]
        [PropertyClassification(2, "Color", new string[] { "User Defined Color" })]
        public NorbeTix.UI.Utilities.DesignerColor Color { get; set; }
    }
}
