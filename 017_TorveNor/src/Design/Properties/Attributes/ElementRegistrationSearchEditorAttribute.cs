/*
 * Marks a property so it is edited with a picker editor, and builds the search filter and settings
 * that editor receives. Every constructor chains down to the parameterless one, which names the
 * editor type. Overloads taking Type arrays turn them into full type names. Overloads taking names
 * build Filter by intersecting an element-type filter with input and, optionally, output data-type
 * filters. GetEditorData then packs the element types, a combined filter and RootFolderId into a
 * keyed dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Attributes
{
    [AttributeUsage( AttributeTargets.Property, AllowMultiple = false, Inherited = true )]
    public class ElementRegistrationSearchEditorAttribute : PropertyEditorDataProviderAttribute
    {
        public const string ELEMENT_TYPES_KEY = "ElementTypes";
        public const string SYSTEM_FOLDER_KEY = "RootFolder";
        public const string ROOT_FOLDER_ID_KEY = "RootFolderId";
        public const string SHOW_SHARED_FOLDER = "ShowShared";
        public const string SHOW_ALL_FOLDER = "ShowAll";
        public const string FILTER_KEY = "Filter";

        public string RootFolderId { get; private set; }
        public ElementType[] ElementTypes { get; private set; }
        public BaseElementRegistrationFilter Filter { get; private set; }

        /// <summary>
        /// The assembly-qualified editor name is passed to the base from here only, so every
        /// overload ends up with the same editor.
        /// </summary>
        public ElementRegistrationSearchEditorAttribute() : base( "Silverdark.Editors.Pickers.ElementRegistrationPickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null" )
        {
        }

        public ElementRegistrationSearchEditorAttribute(params ElementType[] elementTypes)
            : this()
        {
            this.ElementTypes = elementTypes;
        }

        public ElementRegistrationSearchEditorAttribute(string[] inputTypes, params ElementType[] elementTypes)
            : this(elementTypes)
        {
            this.SetupFilterWithElementAndInputTypes(elementTypes, inputTypes);
        }

        /// <summary>
        /// A null array is read as empty, and each Type becomes its FullName, e.g. typeof(int)
        /// gives "System.Int32".
        /// </summary>
        public ElementRegistrationSearchEditorAttribute(Type[] inputTypes, params ElementType[] elementTypes)
            : this((inputTypes ?? new Type[0]).Select(t => t.FullName).ToArray(), elementTypes)
        {
        }

        public ElementRegistrationSearchEditorAttribute(string[] inputTypes, string[] outputTypes, params ElementType[] elementTypes)
            : this(elementTypes)
        {
            this.SetupFilterWithElementInputAndOutputTypes(elementTypes, inputTypes, outputTypes);
        }

        public ElementRegistrationSearchEditorAttribute(Type[] inputTypes, Type[] outputTypes, params ElementType[] elementTypes)
            : this((inputTypes ?? new Type[0]).Select(t => t.FullName).ToArray(),
                   (outputTypes ?? new Type[0]).Select(t => t.FullName).ToArray(), 
                   elementTypes)
        {
        }

        protected void SetupFilterWithElementInputAndOutputTypes( ElementType[] elementTypes, String[] inputTypes, String[] outputTypes )
        {
            // All three filters go into one intersection, and the output filter is built with
            // OutcomesMatch.All.
            Filter = new IntersectFilter(
                new ElementTypeFilter( elementTypes ),
                new InputDataTypeFilter(GetDataDescriptions(inputTypes)),
                new OutputDataTypeFilter( OutcomesMatch.All, GetDataDescriptions( outputTypes ) ) );
        }

        protected void SetupFilterWithElementAndInputTypes(ElementType[] elementTypes, String[] inputTypes)
        {
            Filter = new IntersectFilter(
                new ElementTypeFilter(elementTypes),
                new InputDataTypeFilter(GetDataDescriptions(inputTypes)));
        }

        private DataDescription[] GetDataDescriptions(string[] typesNames)
        {
            var descriptions = new List<DataDescription>();
            foreach (string typeName in typesNames)
            {
                // A trailing "[]" marks a list: "Customer[]" has length 10, Remove(8) leaves
                // "Customer" and IsList is true.
                var isList = typeName.EndsWith( "[]" );
                var type = isList ? typeName.Remove( typeName.Length - 2 ) : typeName;
                // The name is resolved for the current user context, so an unknown name throws
                // from the attribute constructor that called this.
                var decisionsType = DataStructureService.Instance.GetDecisionsTypeByFullName( UserContextHolder.GetCurrent(), type );
                if ( decisionsType == null )
                    throw new Exception( String.Format( "Decisions type '{0}' does not exist", type ) );
                descriptions.Add( new DataDescription { Type = decisionsType, IsList = isList } );
            }
            return descriptions.ToArray();
        }

        public override Dictionary<string, object> GetEditorData( object target, MemberInformation member )
        {
            var dict = new Dictionary<string, object>();

            dict[ ELEMENT_TYPES_KEY ] = this.ElementTypes;

            // With no element types, Filter is passed through as stored, which is null when only
            // element types were given.
            if ( ArrayUtilities.IsEmpty( ElementTypes ) )
            {
                dict[ FILTER_KEY ] = this.Filter;
            }
            else
            {
                // The element types go in through the Attributes property rather than the
                // constructor argument. When Filter exists, it is wrapped together with this
                // filter in a further intersection.
                var elementTypeFilter = new ElementTypeFilter(new ElementType[0]) { Attributes = ElementTypes };

                if (Filter == null)
                    dict[FILTER_KEY] = elementTypeFilter;
                else
                    dict[FILTER_KEY] = new IntersectFilter() { FilterList = new[] { elementTypeFilter, Filter } };
            }

            dict[ ROOT_FOLDER_ID_KEY ] = this.RootFolderId;

            return dict;
        }
    }
}
