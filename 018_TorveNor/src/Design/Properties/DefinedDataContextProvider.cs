/*
 * Builds a generator tree over a fixed set of named, typed values, grouped by category. The
 * constructor groups the supplied AbstractDefinedData items by Category and builds one
 * DefinedDataRootGenerator per group. It then places every group generator under an unnamed
 * GenericCategoryGenerator, which becomes RootGenerator. DefinedData is the concrete item, storing
 * its Value in a field alongside a Tag.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Properties.Internal;
using System.Linq;

namespace TorveNor.Design.Properties
{
    public class DefinedDataContextProvider : GeneratorBasedContextProvider
    {
        private AbstractDefinedData[] data;
        public DefinedDataContextProvider(AbstractDefinedData[] data)
        {
            // The array passed in is kept as-is for Data, null included. The grouping below
            // substitutes an empty array, so a null input yields a root with no children.
            this.data = data;            

            List<DefinedDataRootGenerator> generators = new List<DefinedDataRootGenerator>();
            // A null Category is grouped together with an empty-string category. For example,
            // categories A, null, A, "" give two groups: A with two items and "" with two. GroupBy
            // orders groups by each key's first appearance.
            foreach(var kvp in (data??new AbstractDefinedData[0]).GroupBy(s => s.Category ?? string.Empty))
            {
                generators.Add(new DefinedDataRootGenerator(kvp.Key, kvp.ToArray()));
            }
             
            GenericCategoryGenerator g = new GenericCategoryGenerator(string.Empty);
            foreach (var subGenerator in generators)
                g.AddGenerator(subGenerator);

            this.RootGenerator = g;
            
        }

        public AbstractDefinedData[] Data
	    {
		    get { return data;}
	    }


    }

    /// <summary>
    /// Name, Category, Type and IsList are plain settable fields filled by the constructor.
    /// Subclasses decide how Value is stored.
    /// </summary>
    public abstract class AbstractDefinedData
    {
        private string name;
        private string category;
        private Type type;
        private bool isList;
        public AbstractDefinedData(string category, string name, Type type, bool isList)
        {
            this.name = name;
            this.category = category;
            this.type = type;
            this.isList = isList;
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Category
        {
            get { return category; }
            set { category = value; }
        }

        public Type Type
        {
            get { return type; }
            set { type = value; }
        }

        public bool IsList
        {
            get { return isList; }
            set { isList = value; }
        }

        public abstract object Value { get; set; }
    }

    /// <summary>
    /// Value is stored without any check that it matches Type or IsList.
    /// </summary>
    public class DefinedData : AbstractDefinedData
    {
        private object value;
        public DefinedData(string category, string name, Type type, bool isList, object value)
            : base(category, name, type, isList)
        {
            this.value = value;
        }

        public override object Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        public object Tag { get; set; }
    }
}
