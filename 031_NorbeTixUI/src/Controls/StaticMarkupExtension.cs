using System;
using System.Reflection;
using System.Windows.Markup;
using System.Xaml;

namespace NorbeTix.UI.Controls
{
    /// <summary>Static Markup Extension.  The static extension is a rough inverse of the static
    ///          resource extension, but is limited to statics, enums, and constant values.</summary>
    public class StaticMarkupExtension : MarkupExtension
    {
        #region Exceptions
        private const string MarkupExtensionStaticMember = "StaticExtension must have Member property set before ProvideValue can be called.";
        private const string MarkupExtensionBadStatic = "'{0}' StaticExtension value cannot be resolved to an enumeration, static field, or static property.";
        private const string MarkupExtensionNoContext = "Markup extension '{0}' requires '{1}' be implemented in the IServiceProvider for ProvideValue.";
        #endregion

        #region Privates
        private string member;
        private Type memberType;
        #endregion

        #region Properties
        public string Member
        {
            get { return member; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                member = value;
            }
        }

        public Type MemberType
        {
            get { return memberType; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                memberType = value;
            }
        }
        #endregion

        #region ProvideValue
        /// <summary>Provide a reference to a system static.</summary>
        /// <remarks>Resolves the XAML type name by resolving the namespace or type if that
        /// resolution is not explicitly provided. Enums, Type Members, and Constants are
        /// resolved.</remarks>
        /// <returns>The resolved reference.</returns>
        public override Object ProvideValue(IServiceProvider serviceProvider)
        {
            string member = Member;
            Type memberType = MemberType as Type;
            string unprefixedMemberName;

            if (member == null)
                throw new InvalidOperationException(MarkupExtensionStaticMember);

            if (memberType == null)
            {
                // XAML parsing cannot presently set MemberType, but executable markup might.
                int typeDotStaticName = member.IndexOf('.');
                if (typeDotStaticName == -1)
                    throw new ArgumentException(String.Format(MarkupExtensionBadStatic, member));
                string typeName = member.Substring(0, typeDotStaticName);
                if (typeName.Length == 0)
                    throw new ArgumentException(String.Format(MarkupExtensionBadStatic, member));

                if (serviceProvider == null)
                    throw new ArgumentNullException("serviceProvider");

                IXamlTypeResolver typeResolver = serviceProvider.GetService(typeof(IXamlTypeResolver)) as IXamlTypeResolver;
                if (typeResolver == null)
                    throw new ArgumentException(String.Format(MarkupExtensionNoContext, GetType().Name, typeof(IXamlTypeResolver).Name));

                memberType = typeResolver.Resolve(typeName);

                unprefixedMemberName = member.Substring(typeDotStaticName + 1);
                if (unprefixedMemberName.Length == 0)
                    throw new ArgumentException(String.Format(MarkupExtensionBadStatic, member));
            }
            else
            {
                unprefixedMemberName = member;
            }

            // Note, if executed from non-generated code, there may be no type converter or value conversion available.

            // If it is an enum, try Enum.Parse.
            if (memberType.IsEnum)
                return Enum.Parse(memberType, unprefixedMemberName, true);
            // Consider it may be a Field for a static object such as a brush.
            FieldInfo fieldInfo = memberType.GetField(unprefixedMemberName, BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
            if (fieldInfo != null)
                return fieldInfo.GetValue(null);
            // Consider it may be a PropertyInfo for a static property.
            PropertyInfo prop = memberType.GetProperty(unprefixedMemberName, BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
            if (prop != null)
                return prop.GetValue(null, null);
            throw new ArgumentException(String.Format(MarkupExtensionBadStatic, memberType.FullName + "." + unprefixedMemberName));
        }
        #endregion
    }
}
