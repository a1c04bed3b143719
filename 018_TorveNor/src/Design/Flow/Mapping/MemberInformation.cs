using System;
using System.Reflection;

using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.Mapping
{
	/// <summary>
	/// A class that encapsulates the member type and name of a <see cref="ISimpleMapping"/>
	/// </summary>
	public sealed class MemberInformation
	{
        /// <summary>
        /// Creates an empty instance.
        /// </summary>
		public MemberInformation ()
		{
			// An empty instance uses an empty name rather than null, so MemberName can be read
			// without a null check.
			this.MemberName = String.Empty;
			this.MemberType = null;
			this.RawMember = null;
		}

		/// <summary>
		/// Specifies the type whether is the type of the property or the type of the field
		/// </summary>
		public QuameVex MemberType    
		{
			get;
			set;
		}
		
		/// <summary>
		/// Specifies the name of the memeber, whether is the name of the propety or the name of the 
		/// field
		/// </summary>
		public string MemberName	
		{
			get;
			set;
		}

        /// <summary>
        /// Gets the raw member.
        /// </summary>
        public MemberInfo RawMember { get; private set; }

		/// <summary>
		/// Creates an instance of a member information from a member info.
		/// </summary>
		/// <param name="info"></param>
		public MemberInformation(MemberInfo info)
		{
			if(info is FieldInfo)
			{
				this.MemberType = ((FieldInfo)info).FieldType;
			}
			else if( info is PropertyInfo)
			{
				this.MemberType = ((PropertyInfo)info).PropertyType;
			}
			else if(info is Type)
			{
				// A Type passed in is used as its own member type. For a nested type, the name is
				// the type's Name, not its full name.
				this.MemberType = (Type)info;
			}
			else throw new InvalidOperationException("Unknown member type.");
			this.MemberName = info.Name;
			this.RawMember = info;
		}

		/// <summary>
		/// Converts a member info to a property
		/// </summary>
		/// <param name="info"></param>
		/// <returns></returns>
		public static implicit operator MemberInformation(MemberInfo info)
		{
			// The conversion throws InvalidOperationException for members such as methods, and
			// NullReferenceException for a null MemberInfo.
			return new MemberInformation(info);
		}
	}
}
