/*
 * Controls how Json.NET serializes form session objects for the client. Only members marked with
 * ClientOptionAttribute or DataMemberAttribute are serialized. Members can also be renamed to a
 * lower-case first letter and have their values wrapped for translation and HTML encoding. One
 * shared resolver is created lazily for design mode and one for runtime, so each keeps its own
 * contract cache.
 */
using Newtonsoft.Json.Serialization;
using Welnotec.Components;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace TorveNor.Design.Form
{
    public class FormSessionInfoContractResolver : DefaultContractResolver
    {

        private readonly bool isInDesignMode;
        private static FormSessionInfoContractResolver _designTimeInstance;
        private static FormSessionInfoContractResolver designTimeInstance => _designTimeInstance ?? (_designTimeInstance = new FormSessionInfoContractResolver(true));


        private static FormSessionInfoContractResolver _runtimeInstance;
        private static FormSessionInfoContractResolver runtimeInstance => _runtimeInstance ?? (_runtimeInstance = new FormSessionInfoContractResolver(false));

        /// <summary>
        /// The constructor is private, so instances are obtained only through GetInstance.
        /// </summary>
        private FormSessionInfoContractResolver(bool isInDesignMode) => this.isInDesignMode = isInDesignMode;

        public static FormSessionInfoContractResolver GetInstance(bool isInDesignMode) => isInDesignMode ? designTimeInstance : runtimeInstance;

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            var propertyList = base.GetSerializableMembers(objectType);
            // The list is copied first so that members can be removed while the base list is
            // enumerated.
            var returnList = new List<MemberInfo>(propertyList);
            foreach (var propertyInfo in propertyList)
            {
                var clientOptionAttribute = propertyInfo.GetCustomAttribute<ClientOptionAttribute>();
                var dataMemberAttribute = propertyInfo.GetCustomAttribute<DataMemberAttribute>();

                if (clientOptionAttribute == null && dataMemberAttribute == null)
                {
                    returnList.Remove(propertyInfo);
                }
            }
            return returnList;
        }

        protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(MemberInfo member, Newtonsoft.Json.MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);

            var clientOptionAttribute = member.GetCustomAttribute<ClientOptionAttribute>();

            // A FirstCharUpper of false lower-cases only the first character, so "MaxLength" is
            // emitted as "maxLength".
            if (clientOptionAttribute  != null && clientOptionAttribute.FirstCharUpper == false)
            {
                property.PropertyName = char.ToLowerInvariant(property.PropertyName[0]) + property.PropertyName.Substring(1);
            }

            if (Attribute.IsDefined(member, typeof(TranslateValueAttribute)))
            {
                property.ValueProvider = new TranslatedValueProvider(property.ValueProvider);
            }


            // The HTML-encoding wrapper is applied last, so on a member with both attributes it
            // sits outside the translation wrapper.
            if (Attribute.IsDefined(member, typeof(HtmlEncodeValueAttribute)))
            {
                property.ValueProvider = new HtmlEncodedValueProvider(property.ValueProvider);
            }


            return property;
        }
    }

}
