using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Internal;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties
{
	/// <summary>
	/// Builds one category generator per distinct Category under an unnamed root, so a property
	/// tree groups the items by category.
	/// </summary>
	public class DefinedDataContextProvider : GeneratorBasedContextProvider
	{
		private AbstractDefinedData[] data;

		public DefinedDataContextProvider(AbstractDefinedData[] data)
		{
			this.data = data;

			var generators = new List<DefinedDataRootGenerator>();
		    // A null array gives an empty tree. A null Category is grouped with empty-string
		    // categories, so both land in one group.
		    foreach (var categoryGroup in (data ?? new AbstractDefinedData[0]).GroupBy(s => s.Category ?? string.Empty))
		    {
		        generators.Add(new DefinedDataRootGenerator(categoryGroup.Key, categoryGroup.ToArray()));
		    }

			var rootGenerator = new GenericCategoryGenerator(string.Empty);
			foreach (var g in generators)
			    rootGenerator.AddGenerator(g);

			this.RootGenerator = rootGenerator;
		}

		public AbstractDefinedData[] Data {
		    get { return data; }
		}
	}

	/// <summary>
	/// KnownType lets DataContract deserialization produce DefinedData where the declared type is
	/// the abstract base.
	/// </summary>
	[DataContract]
	[KnownType(typeof(DefinedData))]
	public abstract class AbstractDefinedData
	{
		#region Constructors

		/// <summary>
		/// Default constructor needed for de/serialization
		/// </summary>
		public AbstractDefinedData()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AbstractDefinedData"/> class.
		/// </summary>
		public AbstractDefinedData(string category, string name, Type type, bool isList)
			: this(
			category, name, new Design.Flow.Mapping.QuameVex(type),
			isList
			)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AbstractDefinedData"/> class.
		/// </summary>
		public AbstractDefinedData(string category, string name, DecisionsType type, bool isList)
		{
			this.name = name;
			this.category = category;
			this.type = type;
			this.isList = isList;
		}

		#endregion

		private string name;

		[DataMember]
		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		private string category;

		[DataMember]
		public string Category
		{
			get { return this.category; }
			set { this.category = value; }
		}

		/// <summary>
		/// Type is not a DataMember; it is derived from DecisionsType after deserialization, and is
		/// null when no type is set.
		/// </summary>
		public Type Type
		{
			get
			{
				if (this.type == null)
					return null;
				else
				    return type.GetNativeType();
			}
		}

		private DecisionsType type;

		[DataMember]
		public DecisionsType DecisionsType
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}

		private bool isList;

		[DataMember]
		public bool IsList
		{
			get { return this.isList; }
			set { this.isList = value; }
		}

		/// <summary>
		/// Value carries no DataMember here or in DefinedData, so it is not part of the data
		/// contract and is not sent over the wire.
		/// </summary>
		public abstract object Value { get; set; }

		/// <summary>
		/// Used by the properties engine to determine what PropertyEditorAttribute to use when editing this item.
		/// </summary>
		public PropertyEditorAttribute CustomEditorAttribute { get; set; }
	}

	[DataContract]
	public class DefinedData : AbstractDefinedData
	{
		#region Constructors

		/// <summary>
		/// Needed for de/serialization
		/// </summary>
		public DefinedData()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DefinedData"/> class.
		/// </summary>
		public DefinedData(string category, string name, Type type, bool isList, object value)
			: base(category, name, type, isList)
		{
			this.value = value;
		}

		#endregion

		private object value;


		public override object Value
		{
			get { return this.value; }
			set { this.value = value; }
		}

		/// <summary>
		///     Can store an extra arbitrary object.
		/// </summary>
		public object Tag { get; set; }

	}
}
