namespace TorveNor.Design.Properties
{
    using System;
    using System.Reflection;
    using TorveNor.Design.Flow.Mapping;

    /// <summary>
    /// This should basically just be a class that wraps MemberInfo and provides additional useful information as
    /// well as conversion from a MemberInfo - we should try to use this class consistently so that we can add more to it as we figure out what's useful.
    /// </summary>
    public sealed class MemberInformation
    {
        /// <summary>
        /// Makes an empty description: the name is an empty string and the type and raw member are
        /// null.
        /// </summary>
        public MemberInformation()
        {
            this.MemberName = string.Empty;
            this.MemberType = null;
            this.RawMember = null;
        }

        /// <summary>
        /// Gets or sets the type of the member.
        /// </summary>
        /// <value>
        /// The type of the member.
        /// </value>
        public QuameVex MemberType { get; set; }

        /// <summary>
        /// Gets or sets the name of the member.
        /// </summary>
        /// <value>
        /// The name of the member.
        /// </value>
        public string MemberName { get; set; }

        /// <summary>
        /// Gets the raw member.
        /// </summary>
        /// <value>
        /// The raw member.
        /// </value>
        public MemberInfo RawMember { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MemberInformation"/> class.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <exception cref="System.InvalidOperationException">Unknown member type.</exception>
        public MemberInformation(MemberInfo info)
        {
            // Only fields, properties and types are accepted. Methods, events and constructors
            // throw.
            if (info is FieldInfo)
            {
                this.MemberType = ((FieldInfo)info).FieldType;
            }
            else if (info is PropertyInfo)
            {
                this.MemberType = ((PropertyInfo)info).PropertyType;
            }
            else if (info is Type)
            {
                // When the member is a Type, that type is its own member type.
                this.MemberType = (Type)info;
            }
            else
                throw new InvalidOperationException("Unknown member type.");
            // The name and raw member are set only after the type check, so an unknown kind of
            // member throws before any state is set.
            this.MemberName = info.Name;
            this.RawMember = info;
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="MemberInfo"/> to <see cref="MemberInformation"/>.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <returns>
        /// The result of the conversion.
        /// </returns>
        public static implicit operator MemberInformation(MemberInfo info)
        {
            // A null MemberInfo is not guarded here. None of the type checks match, so the
            // constructor throws InvalidOperationException.
            return new MemberInformation(info);
        }
    }
}
