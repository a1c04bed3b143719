/*
 * Builds a property context from a flat array of named, typed values grouped into categories, and
 * defines the serializable data items it shows. The provider groups items by Category and gives
 * each group to a DefinedDataRootGenerator, and all of these are placed under one root category
 * generator with an empty label. AbstractDefinedData holds a name, a category, a list flag and a
 * DecisionsType from which the .NET Type is derived; DefinedData adds the value itself and an
 * untyped Tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Internal;

namespace TorveNor.Design.Properties
{
    public class DefinedDataContextProvider : GeneratorBasedContextProvider
    {
        /// <summary>
        /// Hides the base Data member with the typed array passed to the constructor, returning
        /// that same array reference.
        /// </summary>
        new public AbstractDefinedData[] Data { get { return data; } }
        AbstractDefinedData[] data;
        public DefinedDataContextProvider(AbstractDefinedData[] data)
        {
            this.data = data;
            List<DefinedDataRootGenerator> first1 = new List<DefinedDataRootGenerator>();
            // A null array gives no groups, and a null Category joins the empty-string group.
            // Example: categories "A", null, "A" give group "A" with two items and group "" with
            // one, in order of first appearance.
            foreach (IGrouping<string, AbstractDefinedData> group in (data ?? new AbstractDefinedData[0]).GroupBy((s) => s.Category ?? string.Empty))
            {
                first1.Add(new DefinedDataRootGenerator(group.Key, group.ToArray()));
            }
            GenericCategoryGenerator rootCategory = new GenericCategoryGenerator(string.Empty);
            foreach (DefinedDataRootGenerator generator2 in first1) rootCategory.AddGenerator(generator2);
            this.RootGenerator = rootCategory;
        }
    }

	[DataContract()]
    [KnownType(typeof(DefinedData))]
	public abstract class AbstractDefinedData
	{
        private string name;
        private string category;
        private DecisionsType type;
        private bool isList;

        public AbstractDefinedData() { }

        /// <summary>
        /// The Type is wrapped in a new QuameVex, which becomes the stored DecisionsType.
        /// </summary>
        public AbstractDefinedData(string category, String name, Type type, bool isList) : this(category, name, new QuameVex(type), isList){ }
        public AbstractDefinedData(string category, String name, DecisionsType type, bool isList)
        {
            this.name = name;
            this.category = category;
            this.type = type;
            this.isList = isList;
        }

        [DataMember()]
		public String Name { get { return name; } set { name = value; } }

        [DataMember()]
        public String Category { get { return category; } set { category = value; } }

        /// <summary>
        /// Derived and not serialized: null when no DecisionsType is set, otherwise its native
        /// type.
        /// </summary>
        public Type Type
        {
            get
            {
                return type == null ? null : this.type.GetNativeType(); 
            }
        }
        
        // This used to be a Type on the AbstractDefinedData type, but moved to a DecisionsType so Generics and such
        // can be handled seamlessly.  As a convenience, the Type getter above takes the DecisionsType and gets it's
        // "Native Type," or the actual .NET type that the DecisionsType represents.  The old convenience methods
        // call into the new stuff.
        [DataMember()]
        public DecisionsType DecisionsType
        {
            get { return this.type; }
            set { this.type = value; }
        }

        [DataMember()]
		public bool IsList { get { return isList; } set { isList = value; } }

		public abstract Object Value { get; set; }
	}

	[DataContract()]
    public class DefinedData : AbstractDefinedData
	{
	    /// <summary>
	    /// Neither Value nor Tag carries DataMember, so data-contract serialization keeps only the
	    /// four base members.
	    /// </summary>
	    private Object value;

        public DefinedData() { }

        public DefinedData( string category, String name, Type type, bool isList, Object value) : base(category, name, type, isList)
		{
			this.value = value;
		}

		public override Object Value { get { return this.value; } set { this.value = value; } }

	    public object Tag { get; set; }
	}
}
