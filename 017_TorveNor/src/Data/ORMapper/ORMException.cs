/*
 * Defines the ORM's exception family: an abstract ORMException over FrameworkException, and one
 * serializable subclass per failure. Each subclass passes its own fixed error code to the base, so
 * callers can tell failures apart by code as well as by type. The twelve subclasses use codes
 * 50001 to 50012, each code belonging to one class. Some classes add settable properties such as
 * EntityID or EntityTypeName, which no constructor fills, so they hold a value only if it is set
 * after construction.
 */
using System;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Data.ORMapper
{
	/// <summary>
	/// Abstract with protected constructors, so only subclasses are thrown; the serialization
	/// constructor lets subclasses be rebuilt from serialized data.
	/// </summary>
	[Serializable]
	public abstract class ORMException : FrameworkException
	{
		#region constructors

		protected ORMException() : base() { }

		protected ORMException(int errorCode) : base(errorCode) { }

		protected ORMException(int errorCode, string message) : base(errorCode, message) { }

		protected ORMException(SerializationInfo info, StreamingContext context) : base(info, context) { }

		#endregion
	}

	#region ormException types
	[Serializable]
	public class InvalidORMTypeException : ORMException
	{

		#region Public Constructors

		/// <summary>
		/// Without a message, only the error code 50001 tells this failure apart.
		/// </summary>
		public InvalidORMTypeException() : base(50001)
		{
		}

		public InvalidORMTypeException(string message) : base(50001, message)
		{
		}

		#endregion
	}

	[Serializable]
	public class MissingORMEntityAttributeException : ORMException
	{

		#region Public Constructors

		public MissingORMEntityAttributeException() : base(50002)
		{ }

		public MissingORMEntityAttributeException(string message) : base(50002, message)
		{ }

		#endregion
	}

	[Serializable]
	public class NotORMTypeException : ORMException
	{

		#region Public Constructors

		public NotORMTypeException() : base(50003)
		{ }

		public NotORMTypeException(string message) : base(50003, message)
		{ }

		#endregion
	}

	/// <summary>
	/// GetPrimaryKeyPropertyInfo throws this when no member of a type carries the primary key
	/// attribute.
	/// </summary>
	[Serializable]
	public class MissingPrimaryKeyException : ORMException
	{

		#region Public Constructors

		public MissingPrimaryKeyException() : base(50004)
		{
		}

		public MissingPrimaryKeyException(string message) : base(50004, message)
		{
		}

		#endregion
	}

    [Serializable]
    public class InvalidFieldTypeException : ORMException
    {

        #region Public Constructors

        /// <summary>
        /// ORMFieldAttribute.GetConverter throws this when the driver has no converter for a
        /// member's data type; the message names the field and its type.
        /// </summary>
        public InvalidFieldTypeException() : base(50005)
        {
        }

        public InvalidFieldTypeException(string message) : base(50005, message)
        {
        }

        #endregion
    }

	[Serializable]
	public class InvalidRelatedEntityException : ORMException
	{
		#region Public Constructors
		public InvalidRelatedEntityException() : base(50006)
		{
		}

		public InvalidRelatedEntityException(string message) : base(50006, message)
		{
		}

		#endregion
	}

	[Serializable]
	public class EntityNotFoundException : ORMException
	{

		#region Public Constructors

		public EntityNotFoundException() : base(50007)
		{ }

		public EntityNotFoundException(string message) : base(50007, message)
		{ }

		#endregion

		#region Public Properties

		/// <summary>
		/// EntityTypeName and EntityID stay null unless set after construction.
		/// </summary>
		public string EntityTypeName { get; set; }

		public string EntityID { get; set; }

		#endregion
	}

	[Serializable]
	public class EntityTypeNotFoundException : ORMException
	{
#region Public Constructors

		public EntityTypeNotFoundException() : base(50009)
		{ }

		public EntityTypeNotFoundException(string message) : base(50009, message)
		{ }

		#endregion

		#region Public Properties

		public string EntityTypeName { get; set; }


		#endregion
	}

	[Serializable]
	public class EntityAlreadyExistsException : ORMException
	{
		#region Public Constructors

		/// <summary>
		/// Codes follow the class, not the order in this file: this class uses 50008, while the
		/// class above it uses 50009.
		/// </summary>
		public EntityAlreadyExistsException() : base(50008)
		{ }

		public EntityAlreadyExistsException(string message) : base(50008, message)
		{ }

		#endregion

		#region Public Properties

		/// <summary>
		/// ID of the entity
		/// </summary>
		public string EntityID { get; set; }

		#endregion
	}

	[Serializable]
	public class MissingExtensionForTypeAttributeException : ORMException
	{
		#region Public Constructors

		public MissingExtensionForTypeAttributeException() : base(50010)
		{ }

		public MissingExtensionForTypeAttributeException(string message) : base(50010, message)
		{ }
		#endregion
	}
	
	[Serializable]
	public class IdentifierIsTooLong : ORMException
	{
		#region Public Constructors
		/// <summary>
		/// ORMFieldAttribute and ORMFieldIndexAttribute throw this when a name is longer than the
		/// driver's identifier limit.
		/// </summary>
		public IdentifierIsTooLong() : base(50011)
		{ }

		public IdentifierIsTooLong(string message) : base(50011, message)
		{ }

		/// <summary>
		/// This public constructor rebuilds an instance from serialized data through the base
		/// deserialization constructor.
		/// </summary>
		public IdentifierIsTooLong(SerializationInfo info, StreamingContext context) : base(info, context) { }

		#endregion
	}
	[Serializable]
	public class IdentifierIsReservedWord : ORMException
	{
		#region Public Constructors
		/// <summary>
		/// ORMFieldAttribute throws this when a field name matches one of the driver's reserved
		/// keywords, compared ignoring case.
		/// </summary>
		public IdentifierIsReservedWord() : base(50012)
		{ }

		public IdentifierIsReservedWord(string message) : base(50012, message)
		{ }

		public IdentifierIsReservedWord(SerializationInfo info, StreamingContext context) : base(info, context) { }

		#endregion
	}
	#endregion
}
