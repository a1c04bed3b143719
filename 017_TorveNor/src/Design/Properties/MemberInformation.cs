/*
 * Describes a reflected field, property or type as a name plus a QuameVex member type, and keeps
 * the original MemberInfo. The implicit conversion lets a MemberInfo be passed wherever a
 * MemberInformation is expected.
 */
using System;
using System.Reflection;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Properties
{

    public sealed class MemberInformation
    {
        /// <summary>
        /// Creates an empty description: the name is an empty string, and the type and RawMember
        /// are null.
        /// </summary>
        public MemberInformation()
        {
            this.MemberName = string.Empty;
            this.MemberType = null;
            this.RawMember = null;
        }

        public QuameVex MemberType
        {
            get;
            set;
        }

        public string MemberName
        {
            get;
            set;
        }

        public MemberInfo RawMember
        {
            get;
            private set;
        }

        /// <summary>
        /// Only FieldInfo, PropertyInfo and Type are accepted; for example, a MethodInfo throws
        /// InvalidOperationException. When given a Type, the member type is that type itself.
        /// </summary>
        public MemberInformation(MemberInfo info)
        {
            if (info is FieldInfo)
            {
                this.MemberType = (QuameVex)((FieldInfo)info).FieldType;
            }
            else if (info is PropertyInfo)
            {
                this.MemberType = (QuameVex)((PropertyInfo)info).PropertyType;
            }
            else if (info is Type)
            {
                this.MemberType = (QuameVex)(Type)info;
            }
            else
            {
                throw new InvalidOperationException("Unknown member type.");
            }

            this.MemberName = info.Name;
            this.RawMember = info;
        }

        public static implicit operator MemberInformation(MemberInfo info)
        {
            return new MemberInformation(info);
        }
    }
}
