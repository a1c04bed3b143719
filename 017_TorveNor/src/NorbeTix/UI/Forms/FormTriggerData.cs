/*
 * Holds trigger selections for form rules: each record pairs a control's name with the events
 * chosen on it. The source subclass adds display data for listing the available triggers.
 * ToFormTriggerDatas rebuilds records from flat "name : description" keys and turns each
 * description back into an enum value through its Description attribute.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Image;
using Welnotec.Components;
using TorveNor.ComponentData;
using System.Reflection;

namespace NorbeTix.UI.Forms
{
    [DataContract]
    [Writable]
    public class FormTriggerData
    {
        public const String SEPERATOR = " : ";
        public FormTriggerData() { }
        public FormTriggerData(String componentName, FormTriggerType[] formTriggerType) { this.ComponentName = componentName; this.Events = formTriggerType; }

        [ClientOption(true)]
        [DataMember]
        [WritableValue]
        public String ComponentName { get; set; }

        [ClientOption(true)]
        [DataMember]
        [WritableValue]
        public FormTriggerType[] Events { get; set; }

        internal static FormTriggerData[] ToFormTriggerDatas(String[] eventKeys)
        {
            // Null or empty input gives an empty array rather than null.
            if (eventKeys == null || !eventKeys.Any())
            {
                return new FormTriggerData[0];
            }
            // Every key must contain SEPERATOR. Example: "Btn : A" and "Btn : B" form one record
            // for "Btn" with the two events described "A" and "B". An unknown description maps to
            // the enum's default value.
            return eventKeys.GroupBy(s => { return s.Substring(0, s.IndexOf(SEPERATOR)); })
                .Select(s => new FormTriggerData(s.Key, s.Select(e => { return (FormTriggerType)GetEnumValueFromDescription<FormTriggerType>(e.Substring(e.IndexOf(SEPERATOR) + SEPERATOR.Length)); }).ToArray())).ToArray();
        }

        /// <summary>
        /// A non-enum T throws ArgumentException. Two members with the same description make
        /// SingleOrDefault throw. No match returns default(T).
        /// </summary>
        public static T GetEnumValueFromDescription<T>(String description)
        {
            Type type = typeof(T);
            if (!type.IsEnum)
            {
                throw new ArgumentException();
            }
            var enumType = (from field in type.GetFields()
                            from att in field.GetCustomAttributes(typeof(DescriptionAttribute), false)
                            where ((DescriptionAttribute)att).Description == description
                            select new { Field = field, Att = att }).SingleOrDefault();
            if (enumType != null)
            {
                return (T)enumType.Field.GetRawConstantValue();
            }
            return default(T);
        }
    }

    /// <summary>
    /// Adds an image, a description and a control type name to a trigger so it can be shown in a
    /// list of available triggers.
    /// </summary>
    [DataContract]
    public class FormTriggerSourceData : FormTriggerData
    {
        [DataMember]
        public ImageInfo DefaultImage { get; set; }
        
        [DataMember]
        public String Description { get; set; }

        [DataMember]
        public String ControlTypeName { get; set; }
    }
}
