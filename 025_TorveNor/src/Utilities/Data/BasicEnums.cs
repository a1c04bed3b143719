#region Using Directives

using System;
using System.ComponentModel;
using System.Runtime.Serialization;


#endregion

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Describes how the index should build and store itself in the data directory
    /// </summary>
    public enum IndexLocationTypes : int
    {
        /// <summary>
        /// Indicates that the index will be created and stored in the data directory.  The file is not deleted afterwards.
        /// </summary>
        InStorage = 0,
        /// <summary>
        /// Indicates that the index lives in memory at all times and never touches disk
        /// </summary>
        InMemory = 1,
        /// <summary>
        /// OnDemand has no summary; only InStorage and InMemory state where the index lives.
        /// </summary>
        OnDemand = 2
    }

    /// <summary>
    /// Describes the all the index types that exist in an 
    /// </summary>
    public enum ObjectStorageIndexType : int
    {
        /// <summary>
        /// Sorted is 42 rather than the next integer, so code must compare by name or explicit
        /// value, never by order; NotUsed is 0 and is the default.
        /// </summary>
        Sorted = 42,//I know, really, 42?????
        NotUsed = 0,
        Deleted = 1,
        Data = 2,
    }
    public enum MergeDataType
    {
        /// <summary>
        /// Values are single bits but the enum lacks the Flags attribute, so combined values have
        /// no named member.
        /// </summary>
        PlainText = 0x01,
        Html = 0x02,
    }

    /// <summary>
    /// When storing an object into an object database, this enumeration describes how the put should be handled.
    /// </summary>
    public enum ObjectPutType : byte
    {
        /// <summary>
        /// Indicates that the PUT process should perform normal checks to ensure the integrity of the data is not compromised.  This
        /// can be very costly when the database has a large number of pre-existing objects in the database.
        /// </summary>
        Safe = 0,
        /// <summary>
        /// Indicates that the PUT process should skip any duplicate checks.  This is ideal when the object is created from scratch and is inserted
        /// because you already know that no duplicates will exist.  This is signifigantly faster than safe because it won't require searching the indexes
        /// </summary>
        NoDuplicateCheck = 1,
    }

    namespace ObjectComparison
    {
        /// <summary>
        /// Interface that allows a desriptor to override the default descriptor from the ObjectComparisonDescriptorObtainer
        /// </summary>
        public interface IObjectComparisonDescriptor
        {
            /// <summary>
            /// Replaces the descriptor the comparison would otherwise pick for this object.
            /// </summary>
            string Descriptor {get;}
        }
    }

    /// <summary>
    /// Used to point to a different target type for an object.
    /// </summary>
    public interface ICloneableData
    {
        /// <summary>
        /// Returns the copy used in place of this object.
        /// </summary>
        object CloneData();
    }

    /// <summary>
    /// Desrcibes an object that has the ability to modify a person's data object based upon a recipinets persoanl mail merge object.
    /// For example if you wanted to append a signature to the entry or change a specific field's value, you would apply this to an object.
    /// </summary>
    public interface IObjectFacade
    {
        /// <summary>
        /// Obtains the proeprties from the data object.
        /// </summary>
        /// <param name="respectCutOff">Indicates if the merge object's cut off points should be respected.</param>
        /// <returns>An array of all the data object's</returns>
        ObjectPropertyInfo[] GetProperties(bool respectCutOff);
    }


    /// <summary>
    /// Desribes an object has has some custom ways of obtaining the size of an object.  
    /// ObjectSizeCalculation will use the GetObjectSize method rather than traversing fields and properties.
    /// </summary>
    public interface IObjectSize
    {
        /// <summary>
        /// Implementers add their own size to the supplied data instead of having fields and
        /// properties traversed.
        /// </summary>
        void GetObjectSize(ObjectSizeData data);
    }


    /// <summary>
    /// Indicates that this object has the ability to get the size of other classes.
    /// </summary>
    public interface IObjectSizeProvider
    {
        /// <summary>
        /// Computes the size of another object into the shared data accumulator.
        /// </summary>
        void GetObjectSize(object value, ObjectSizeData data);
    }
    /// <summary>
    /// Indicates that this object has a collection of sub objects that may also need to be traversed
    /// </summary>
    public interface IObjectSizeSubObject
    {
        /// <summary>
        /// Each returned object may be traversed for its own size as well.
        /// </summary>
        object[] GetSubObjects();
    }
    /// <summary>
    /// Date Format preferences for date fields
    /// </summary>
    [DataContract]
    public enum DateFormat
    {
        /// <summary>
        /// The Description text is the .NET format string for each choice; the member names only
        /// mirror it.
        /// </summary>
        [Description("MM/dd/yyyy")]
        [EnumMember]
        MM_DD_YYYY,
        [Description("dd/MM/yyyy")]
        [EnumMember]
        DD_MM_YYYY,
        [Description("yyyy/MM/dd")]
        [EnumMember]
        YYYY_MM_DD
    }

    /// <summary>
    /// Specifies the required format for number, currency and percent masks
    /// </summary>
    public enum NumberFormatOptions
    {
        /// <summary>
        /// Description holds the display label; Default is shown as the portal setting.
        /// </summary>
        [Description("Portal Settings")]
        Default,
        [Description("Custom")]
        Custom,
        [Description("None")]
        None
    }

    /// <summary>
    /// Specifies the required mask format
    /// </summary>
    public enum NumberFormat
    {
        /// <summary>
        /// Members without a Description fall back to their names wherever labels are read from
        /// Description.
        /// </summary>
        General,
        Number,
        [Description("Fixed-point")]
        FixedPoint,
        Currency,
        Percent,
        Other
    }

    /// <summary>
    /// Specifies the required mask format
    /// </summary>
    public enum DateTimeFormat
    {
        /// <summary>
        /// Members are implicitly numbered, so Date, appended last, keeps the stored values of
        /// earlier members unchanged.
        /// </summary>
        [Description("Short Date and Time")]
        ShortDateTime,
        [Description("Short Date")]
        ShortDate,
        [Description("Full Date")]
        LongDate,
        [Description("Short Time")]
        ShortTime,
        [Description("Full Time")]
        LongTime,
        [Description("Long Date and Time")]
        LongDateTime,
        [Description("Full Date and Time")]
        FullDateTime,
        [Description("Year and Month")]
        YearMonth,
        [Description("Month and Day")]
        MonthDay,
        [Description("Year")]
        Year,
        [Description("Month")]
        Month,
        [Description("Day")]
        Day,
        [Description("Other")]
        Other,
        [Description("Date")]
        Date
    }

    /// <summary>
    /// Stored as a byte; values 0 to 3 are defined.
    /// </summary>
    public enum AutoReindexTypes : byte
    {
        /// <summary>
        /// Count and percent thresholds are only checked when a database loads, never while it
        /// runs.
        /// </summary>
        Off = 0, //Type#0 -> Do not automatically re-index the database in the lifetime of this program
        PackBasedOnCount = 1,//Type#1 -> Only when loading up a database will the program pack based only upon deleted count exceeding the specified #
        PackBasedOnPercent = 2,//Type#2 -> Only when loading up a database will the program pack based only upon percentages
        /// <summary>
        /// Value 3 is the bitwise OR of 1 and 2, meaning either threshold triggers a pack.
        /// </summary>
        PackBasedOnCountOrPercent = 3,//Type#3 -> When Loading up a database, the system will pack based upon percentage of a count OR just a count.
    }

    /// <summary>
    /// Allows an object to store a value on the data node that is ivisible to instances when they clone.
    /// </summary>
    /// <remarks>
    /// This will call the shouldUpdatePeerCache at the end of an EndSession.  If it ahs transitioned from
    /// return false to return true, then it wiull snyc the peer cache.
    /// </remarks>
    public interface IConditionalShareCacheValue
    {
        /// <summary>
        /// Indicates if a peer cache should be updated after
        /// an EndSession has been invoked.  After Peer is updated, the system will not keep check this again until EndSession is invoked.
        /// </summary>
        bool ShouldUpdatePeerCache();
    }


    /// <summary>
    /// Describes a serializer that allows the user to control how the object is serialized.
    /// </summary>
    /// <remarks>
    /// When implemented, and the object to serialize uses the DataDescription attribute on
    /// the class, this can control how the object is serialized.
    /// </remarks>
    public interface ICustomSerializer
    {
        /// <summary>
        /// Used when the serialized class carries the DataDescription attribute; Deserialize
        /// receives the same type that was serialized.
        /// </summary>
        byte[] Serialize(Type t, object o);
        object Deserialize(Type t, byte[] data);
    }

    /// <summary>
    /// Accesses values by using a masked long hash value to potentially improve performance.
    /// </summary>
    public interface IDataAccessorSetFast
    {
        /// <summary>
        /// The hash comes from GetUniqueFieldNameValueForFieldName; a null result there means the
        /// field has no fast path.
        /// </summary>
        bool SetValueFast(Type t, long uniqueFieldNameHash, object value);
        bool GetValueFast(Type t, long uniqueFieldNameHash, out object result);
        long? GetUniqueFieldNameValueForFieldName(Type t, string fieldName);
    }

    /// <summary>
    /// Describes a generic accessor and annotated class
    /// </summary>
    public interface IDataClassAccessorBase
    {
        /// <summary>
        /// Sets the element with the specified name in the target to the specified value.
        /// </summary>
        /// <param name="name">The name of the target of the value</param>
        /// <param name="target">The target</param>
        /// <param name="value">The value to set</param>
        /// <param name="throwExceptionOnNotFound">Throws an exception if not found.</param>
        /// <param name="useReflectionAsBackup">If the system does not know about this, should the system try reflection.</param>
        bool SetGenericValue(string name, object target, object value, bool throwExceptionOnNotFound = true, bool useReflectionAsBackup = true);

        /// <summary>
        /// Obtains the element with the specified name in the target.
        /// </summary>
        /// <param name="name">Name of the data element.</param>
        /// <param name="target">target object to access</param>
        /// <param name="value">the value result</param>
        /// <param name="throwExceptionOnNotFound">Throws an exception if not found.</param>
        /// <param name="useReflectionAsBackup">If the system does not know about this, should the system try reflection.</param>
        bool GetGenericValue(string name, object target, out object value, bool throwExceptionOnNotFound = true, bool useReflectionAsBackup = true);

        /// <summary>
        /// The target type of this dataclass accessor
        /// </summary>
        Type TargetType { get; }
    }

	/// <summary>
	/// Passed to DefinedTyepMetadata, this takes a Type an object <see cref="DecisionsType"/> and figures out what types and enums it should have access to.
	/// </summary>
	/// <remarks>
	/// This should be a singleton or static instance.
	/// </remarks>
	public interface IDynamicTypeResolver
	{
		/// <summary>
		/// One overload resolves a type to its metadata, the other resolves an enum type to its
		/// value names.
		/// </summary>
		DefinedTypeMetadata Resolve(TorveNor.Design.Flow.Mapping.DecisionsType type);
		string[] Resolve(TorveNor.Design.Flow.Mapping.DecisionsEnumType enumType);
	}
}
