/*
 * Lets a bool[] property be edited as an array of BooleanArrayEditorFacade objects, each wrapping
 * one flag. The attribute names the facade as its overridden type and in its editor data, and
 * lists bool[] as the type it serves. Convert maps values between the two array shapes in either
 * direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Properties.Attributes.Internal;
using System.Runtime.Serialization;

namespace TorveNor.Design.Properties
{
    public class BooleanArrayEditorAttribute : LinkArrayEditorAttribute, IRuntimeSelectablePropertyEditor, IUseOverridenType
    {
        private Log log = new Log(typeof(BooleanArrayEditorAttribute));

        public BooleanArrayEditorAttribute()
        {
        }

        public override Type TypeOverride
        {
            get
            {
                return typeof(BooleanArrayEditorFacade);
            }
        }

        public bool UseOverridenType
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The direction comes from the exact runtime type of value, not from targetType. For
        /// example, {true, false} becomes two facades, and those two facades become {true, false}
        /// again. Null and any other type come back unchanged.
        /// </summary>
        public override object Convert(Type targetType, object value)
        {
            if (value != null)
            {
                if (value.GetType().Equals(typeof(bool[])))
                {
                    return (value as bool[])
                        .Select(b =>
                        {
                            return new BooleanArrayEditorFacade()
                            {
                                BooleanValue = b
                            };
                        })
                        .ToArray();
                }
                else if (value.GetType().Equals(typeof(BooleanArrayEditorFacade[])))
                {
                    return (value as BooleanArrayEditorFacade[])
                        .Select(b => b.BooleanValue)
                        .ToArray();
                }
            }
            return value;

        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            var dict = base.GetEditorData(target, member);
            // TypeName is overwritten only when both the member and its type are known; otherwise
            // the base data is returned as is.
            if (member != null && member.MemberType != null)
            {
                dict["TypeName"] = typeof(BooleanArrayEditorFacade).FullName;
            }
            return dict;
        }

        public Type[] GetForTypes()
        {
            return new[] { typeof(bool[]) };
        }
    }

    [DataContract]
    public class BooleanArrayEditorFacade
    {
        [DataMember, PropertyClassification("Boolean Value", 0)]
        public bool BooleanValue { get; set; }

        public override string ToString()
        {
            return $@"Boolean Value : { BooleanValue.ToString() }";
        }
    }
}
