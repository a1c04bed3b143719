/*
 * Builds a property-editor tree for a DynamicObject whose data type is a DecisionsDefinedType. The
 * root generator groups one DynamicObjectPropertyGenerator per described property under category
 * generators. Every property generator reads and writes through the root's GetValue and SetValue,
 * which look up name/value pairs in the target's Data array. Each property generator picks its
 * editor attribute once, in its constructor, and that choice also decides whether the property
 * counts as a list. Nested objects and list items are edited through child context providers that
 * are created on demand and cached; when a child edit completes, its target is written back into
 * the pair and the cache entry is dropped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services;
using TorveNor.Utilities.Data;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Internal
{
    /// <summary>
    /// A category generator for dynamically generated context providers. The <see cref="Label"/> is ignored.
    /// </summary>
    internal sealed class DynamicObjectRootCategoryGenerator : GenericCategoryGenerator
    {
        /// <summary>
        /// Set only by the public constructor. When present, Target reads the provider's current
        /// target rather than the one captured at construction, so later reads follow whatever
        /// object the provider holds at that moment.
        /// </summary>
        private DynamicObjectContextProvider provider;
        private DynamicObject target;

        /// <summary>
        /// Maps a child provider's ContextID to the property it edits;
        /// OnChildProviderAfterEditComplete writes back only for senders found here.
        /// </summary>
        private Dictionary<string, DataDescription> nativeProviders;

        /// <summary>
        /// Passes an empty label and the provider's target to the private constructor, which
        /// validates and builds the tree. The provider is stored only afterwards, so while the
        /// property generators are being built, Target resolves to the captured target field.
        /// </summary>
        public DynamicObjectRootCategoryGenerator( DynamicObjectContextProvider provider )
            :this(string.Empty, provider.Target)
        {
            this.provider = provider;
        }
        
        private DynamicObjectRootCategoryGenerator( string label, DynamicObject target )
            : base( label )
        {
            // The property list is read from this data type, so a null target or any other kind of
            // type fails here before any state is set.
            if ( target == null || !( target.GetDataType(true) is DecisionsDefinedType ) )
                throw new InvalidOperationException( "Dynamic object context provider must have a valid target." );

            this.target = target;

            this.nativeProviders = new Dictionary<string, DataDescription>();

            // Caches category generators by their joined path so that properties sharing the same
            // categories land in one generator; it is needed only while building.
            var genericCategories = new Dictionary<string, GenericCategoryGenerator>();
            // Created before the empty-property check, so this category exists even when the type
            // describes no properties.
            var uncategorizedGenerator = EnsureGenericCategory( new string[] { "[Dynamic Data]" }, -1, null );

            var properties = SelveNo.GetProperties( target.GetDataType( true ) );
            if ( properties == null || properties.Length == 0 )
                return;

            // SortKey counts across all categories in case-insensitive name order. For example,
            // properties named 'b', 'A' and 'c' get A=0, b=1 and c=2.
            int index = 0;
            // Skips descriptions that lack a name or a type, since pairs are looked up by name and
            // the editor is picked from the type.
            foreach ( var property in properties.Where( d => d != null && !string.IsNullOrEmpty( d.Name ) && d.Type != null )
                .OrderBy( p => p.Name, StringComparer.OrdinalIgnoreCase ) )
            {
                // Establish target for generator.
                GenericCategoryGenerator generator;
                if ( property.Categories == null || property.Categories.Length == 0 )
                    generator = uncategorizedGenerator;
                else
                {
                    // Categories ['A','B'] give the key 'A/B'. The key is used only for this
                    // cache; EnsureGenericCategory receives the array itself.
                    var key = string.Join( "/", property.Categories );
                    if ( genericCategories.ContainsKey( key ) )
                        generator = genericCategories[key];
                    else
                    {
                        generator = EnsureGenericCategory( property.Categories, 0, null );
                        genericCategories[key] = generator;
                    }
                }

                // DisplayName falls back to Name only when it is null; an empty DisplayName is
                // kept as is.
                var label = property.DisplayName ?? property.Name;
                generator.AddGenerator( new DynamicObjectPropertyGenerator( this, property, label ) { SortKey = index++ } );
            }
        }

        /// <summary>
        /// Copies a committed reflection-provider edit back into the target's pair for the mapped
        /// property. Cancelled edits, senders not in nativeProviders and a missing target leave the
        /// data unchanged.
        /// </summary>
        private void OnChildProviderAfterEditComplete( IContextProvider sender, ContextProviderEditCompleteEventArgs args )
        {
            if ( sender != null && sender is ReflectionContextProvider && nativeProviders.ContainsKey( sender.ContextID )
                && args.Result == EditCompleteResult.Commit && Target != null )
            {
                var propInfo = nativeProviders[sender.ContextID];
                var value = ( (ReflectionContextProvider)sender ).Target;

                SetValue( propInfo.Name, value );
            }
        }

        #region Properties

        internal DynamicObject Target
        {
            get
            {
                return provider == null ? this.target : provider.Target;
            }
        }

        private static Log log = new Log( "Utilities" );

        #endregion // Properties

        #region Property Generator Utility

        /// <summary>
        /// Does a linear search of the target's Data pairs by exact, case-sensitive name. A missing
        /// Data array is treated as empty, and an absent pair returns null, exactly like a stored
        /// null. It throws only when there is no target.
        /// </summary>
        internal object GetValue( string propertyName )
        {
            var target = Target;
            if ( target == null )
                throw new InvalidOperationException( "No target object found." );

            var pair = ( target.Data ?? new ContextData.DataPair[0] ).FirstOrDefault( p => p.Name == propertyName );
            if ( pair == null )
                return null;

            var ret = pair.OutputValue;
            return ret;
        }

        /// <summary>
        /// With force set and no value of type T stored, creates a fresh instance from the
        /// description and stores it, so the caller gets an object to edit. A stored value of some
        /// other type also reads as null here and is therefore replaced.
        /// </summary>
        internal T GetValue<T>( string propertyName, bool force, DataDescription data ) where T : class
        {
            var ret = GetValue( propertyName ) as T;
            if ( ret == null && force && data != null )
            {
                ret = DataUtilities.CreateInstance( data.Type, data.IsList ) as T;
                SetValue( propertyName, ret );
            }

            return ret;
        }

        /// <summary>
        /// Updates the first pair with this name in place, or appends a new pair. Arrays cannot
        /// grow, so appending rebuilds Data as a new array one element longer.
        /// </summary>
        internal void SetValue( string propertyName, object value )
        {
            var target = Target;
            if ( target == null )
                throw new InvalidOperationException( "No target object found." );

            var pair = ( target.Data ?? new ContextData.DataPair[0] ).FirstOrDefault( p => p.Name == propertyName );
            if ( pair == null )
            {
                pair = new ContextData.DataPair { Name = propertyName };
                // A null Data array is treated as empty, so the first write creates a one-element
                // array.
                target.Data = ( target.Data ?? new ContextData.DataPair[0] ).Concat( new ContextData.DataPair[] { pair } ).ToArray();
            }

            // Assigned after appending; this works because the appended element is the same pair
            // object that the local variable refers to.
            pair.OutputValue = value;
        }

        #endregion // Property Generator Utility

        /// <summary>
        /// Pushes incoming pairs through the matching property generators' Value setters rather
        /// than writing Data directly. This way QuameVex values get the editor's conversion and
        /// ValueChanged fires for each one. Pairs with no matching generator are ignored.
        /// </summary>
        public void UpdateValues( ContextData.DataPair[] data )
        {
            if ( target == null )
                return;

            foreach ( var pair in data )
            {
                // Searches all descendant generators for each pair; only the first one whose
                // description has the same name is updated.
                var pg = Extenders.Descendants<DynamicObjectPropertyGenerator>( this ).FirstOrDefault( g => g.Data.Name == pair.Name );
                if ( pg == null )
                    continue;

                pg.Value = pair.OutputValue;
            }
        }
    }


    /// <summary>
    /// Represents a property that is part of an object generated dynamically from flow data.
    /// </summary>
    internal sealed class DynamicObjectPropertyGenerator : IPropertyGenerator, IGenerator, INotifyPropertyChanged, IPropertyGeneratorWithHeight
    {
        private DynamicObjectRootCategoryGenerator rootGenerator;
        private DataDescription data;

        /// <summary>
        /// Chosen once in the constructor; it drives IsList, the editor names, the conversions and
        /// the validation below.
        /// </summary>
        private PropertyEditorAttribute propertyEditorAttribute;

        /// <summary>
        /// Cached context for editing the whole value. CreateValueContext returns it until its edit
        /// completes, and the completion handler clears it.
        /// </summary>
        private IContextProvider childValueContext = null;
        /// <summary>
        /// Cached contexts for list items, keyed by item index; an entry is removed when its edit
        /// completes.
        /// </summary>
        private Dictionary<int, IContextProvider> childListContexts = new Dictionary<int, IContextProvider>();
        /// <summary>
        /// True when the type is abstract, has a complex editor and had no stored value at
        /// construction. Value then returns fixed text until a non-null value is set.
        /// </summary>
        private bool isAbstractNull = false;

        /// <summary>
        /// Chooses the editor attribute in a fixed order: an explicit attribute from the
        /// description, then the registry for QuameVex types, then an array editor for
        /// DecisionsDefinedType lists, then a dropdown for DecisionsEnumType, then a complex editor
        /// for any other DecisionsDefinedType. Any other type throws. The list branch is tested
        /// before the enum and complex branches.
        /// </summary>
        public DynamicObjectPropertyGenerator( DynamicObjectRootCategoryGenerator rootGenerator, DataDescription data, string label )
        {
            if ( rootGenerator == null )
                throw new ArgumentNullException( "rootGenerator" );

            if ( data == null )
                throw new ArgumentNullException( "data" );

            this.rootGenerator = rootGenerator;
            this.data = data;

            this.DisplayLabel = this.Label = label;
            if( data.EditorAttribute != null )
            {
                this.propertyEditorAttribute = data.EditorAttribute;
            }
            else if ( data.Type is QuameVex )
            {
                // For lists, the registry is asked for the array of the native type, for example
                // int[] rather than int.
                var type = ( (QuameVex)data.Type ).ToNativeType();
                if ( data.IsList )
                    type = type.MakeArrayType();

                this.propertyEditorAttribute = DefaultEditorRegistry.GetEditorForType( type );
                // An abstract type cannot be instantiated. So when nothing is stored yet, the
                // property is shown read-only instead of offering a complex editor. The read goes
                // through the root's captured target.
                if ( this.propertyEditorAttribute is ComplexTypeEditorAttribute && type.IsAbstract )
                {
                    var val = this.rootGenerator.GetValue( this.data.Name );                  
                    if ( val == null )
                    {
                        this.propertyEditorAttribute = new ReadonlyEditorAttribute();
                        this.isAbstractNull = true;
                    }
                }
            }
            else if ( data.Type is DecisionsDefinedType && data.IsList )
            {
                this.propertyEditorAttribute = new ArrayTypeEditorAttribute();
            }
            else if ( data.Type is DecisionsEnumType )
            {
                // Enum values are sorted case-insensitively for the dropdown; a null result gives
                // an empty list.
                var values = SelveNo.GetEnumValues( (DecisionsEnumType)data.Type ) ?? new string[0];
                Array.Sort( values, StringComparer.OrdinalIgnoreCase );

                this.propertyEditorAttribute = new SelectStringEditorAttribute( values, SelectStringEditorType.DropdownList, false );
            }
            else if ( data.Type is DecisionsDefinedType )
            {
                this.propertyEditorAttribute = new ComplexTypeEditorAttribute();
            }
            else
                throw new InvalidOperationException( string.Format( "Unknown property type: '{0}' (type: {1}).", data.Name, data.Type ) );
        }

        internal DataDescription Data
        {
            get { return data; }
        }

        #region IPropertyGenerator

        #region Object Generation

        public string DisplayLabel { get; private set; }
        public ContextPropertyNodeLabelPosition DisplayLabelPosition
        {
            get { return ContextPropertyNodeLabelPosition.Unspecified; }
        }

        internal PropertyEditorAttribute PropertyEditorAttribute
        {
            get { return this.propertyEditorAttribute; }
        }

        /// <summary>
        /// For DecisionsDefinedType lists, copies whatever enumerable is stored into a fresh array
        /// of the native element type. A null or non-enumerable value reads as an empty array.
        /// Edits to the returned array reach the stored data only when written back through the
        /// setter.
        /// </summary>
        public object Value
        {
            get
            {
                // Shows placeholder text instead of null for an abstract property that has no
                // value.
                if ( this.isAbstractNull ) return "no editable properties";
                var val = rootGenerator.GetValue( data.Name );

                // IsList follows the editor attribute, so a list described without an
                // ArrayTypeEditorAttribute takes the other branch.
                if ( this.IsList && data.Type is DecisionsDefinedType )
                {
                    var vals = new List<object>();
                    var items = val as IEnumerable;

                    if ( items != null )
                    {
                        foreach ( var item in items )
                        {
                            vals.Add( item );
                        }
                    }

                    var elementType = DataUtilities.GetNativeType( data.Type );
                    // Three stored items give a three-element array; the copy is skipped when
                    // there are none.
                    var ret = Array.CreateInstance( elementType, vals.Count );
                    if ( ret.Length > 0 )
                        vals.ToArray().CopyTo( ret, 0 );

                    return ret;
                }
                else
                {
                    if ( data.Type is DecisionsDefinedType && !( val is DynamicObject ) )
                    {
                        // An enum value stored as a plain string is wrapped in a DynamicObject
                        // with a single 'Value' pair, instead of being passed to
                        // SelveNo.ConvertType.
                        if ( data.Type is DecisionsEnumType && val is string )
                        {
                          val = new DynamicObject
                            {
                                Type = (DecisionsDefinedType)data.Type,
                                Data = new ContextData.DataPair[] { new ContextData.DataPair { Name = "Value", OutputValue = val } }
                            };
                        }
                        else
                            val = SelveNo.ConvertType( val, (DecisionsDefinedType)data.Type );
                    }
                    else if ( data.Type is QuameVex && this.propertyEditorAttribute != null )
                    {
                        // QuameVex values pass through the editor's Convert with its TypeOverride
                        // before they are returned.
                        val = this.propertyEditorAttribute.Convert( this.propertyEditorAttribute.TypeOverride, val );
                    }

                    return val;
                }
            }
            set
            {
                // Converts QuameVex input to the native type, or to its array type for lists,
                // before storing; other types are stored unchanged. A non-null value clears the
                // abstract-null flag, but the read-only editor chosen at construction stays in
                // place.
                if ( data.Type is QuameVex && this.propertyEditorAttribute != null )
                {
                    var type = ( (QuameVex)data.Type ).ToNativeType();
                    if ( type != null && data.IsList )
                        type = type.MakeArrayType();
                    value = this.propertyEditorAttribute.Convert( type, value );
                }

                rootGenerator.SetValue( data.Name, value );
                if ( value != null )
                    this.isAbstractNull = false;

                this.OnPropertyGeneratorValueChanged();
            }
        }
        /// <summary>
        /// Applies the same conversion as the getter's non-list branch, without the enum string
        /// wrapping.
        /// </summary>
        private object ConvertForGet( object value )
        {
            if ( data.Type is DecisionsDefinedType && !( value is DynamicObject ) )
                value = SelveNo.ConvertType( value, (DecisionsDefinedType)data.Type );
            else if ( data.Type is QuameVex && this.propertyEditorAttribute != null )
                value = this.propertyEditorAttribute.Convert( this.propertyEditorAttribute.TypeOverride, value );

            return value;
        }

        public string EditorClassName
        {
            get
            {
                // Empty string rather than null when no editor attribute is set.
                if ( this.propertyEditorAttribute == null )
                    return string.Empty;

                return this.propertyEditorAttribute.ClassName;
            }
        }

        public string MvcViewName
        {
            get
            {
                if (this.propertyEditorAttribute == null)
                    return string.Empty;

                return this.propertyEditorAttribute.MvcViewName;
            }
        }

        public System.Collections.Generic.IDictionary<string, object> EditorData
        {
            get
            {
                // For QuameVex properties with a data-provider editor, the provider receives
                // member information that names this property. In every other case it is asked
                // without member information, and an empty dictionary is returned if that call
                // throws.
                var dataProvider = this.propertyEditorAttribute as PropertyEditorDataProviderAttribute;
                if ( dataProvider == null || !(data.Type is QuameVex) )
                {
                    try
                    {
                        return dataProvider.GetEditorData( rootGenerator.Target, null );
                    }
                    catch ( Exception )
                    {
                        return new Dictionary<string, object>();
                    }
                }
                else
                {
                     var memberInfo = new MemberInformation()
                        {
                            MemberName = data.Name,
                            MemberType = data.Type as QuameVex
                        };

                    // Lists are described with the array of the native type, for example string[]
                    // for a list of strings.
                    if ( data.IsList && memberInfo.MemberType != null )
                        memberInfo.MemberType = new QuameVex( ( (QuameVex)data.Type ).ToNativeType().MakeArrayType() );

                    return dataProvider.GetEditorData( rootGenerator.Target, memberInfo );
                }
            }
        }

        public bool IsVisible
        {
            get { return true; }
        }

        #endregion // Object Generation

        #region List Generation

        /// <summary>
        /// A property counts as a list only through its editor attribute. An abstract property made
        /// read-only, or a list whose registry editor is something else, is not treated as a list.
        /// </summary>
        public bool IsList
        {
            get { return this.propertyEditorAttribute is ArrayTypeEditorAttribute; }
        }

        /// <summary>
        /// Reads from the list returned by CheckListProperty, which for DecisionsDefinedType lists
        /// is a fresh copy.
        /// </summary>
        public object GetListValue( int index )
        {
            var lst = this.CheckListProperty();
            return lst[index];
        }

        /// <summary>
        /// Writes into the list and then assigns it back through Value, which stores it and raises
        /// ValueChanged. Without that assignment, a copied array would be changed and then
        /// discarded.
        /// </summary>
        public void SetListValue( int index, object value )
        {
            var lst = this.CheckListProperty();
            lst[index] = value;

            this.Value = lst;
        }

        public int AddListValue( string itemType )
        {
            var lst = this.CheckListProperty();
            return this.InsertListValue( lst.Count, itemType );
        }

        /// <summary>
        /// The new item is created from the property's description as a single instance. Arrays
        /// cannot grow, so they are copied and passed to ArrayUtilities.InsertItem, and its result
        /// is stored. Other lists are inserted into in place and reassigned.
        /// </summary>
        public int InsertListValue( int index, string itemType )
        {
            var lst = this.CheckListProperty();

            var elementType = ArrayUtilities.GetListElementType( lst.GetType() );
            
            var item = DataUtilities.CreateInstance( this.data.Type, false );

            if ( lst.GetType().IsArray )
            {
                var arrLst = Array.CreateInstance( lst.GetType().GetElementType(), lst.Count );
                lst.CopyTo( arrLst, 0 );

                var res = ArrayUtilities.InsertItem( arrLst, index, item );
                this.Value = res;
                return index;
            }
            else
            {
                lst.Insert( index, item );

                this.Value = lst;

                return index;
            }
        }

        /// <summary>
        /// Arrays are rebuilt one element shorter: items before index are copied as they are, and
        /// later ones shift down. Removing index 1 from [a,b,c] copies a to 0 and then c to 1,
        /// giving [a,c].
        /// </summary>
        public void RemoveListValue( int index )
        {
            var lst = this.CheckListProperty();
            var elementType = ArrayUtilities.GetListElementType( lst.GetType() );

            if ( lst.GetType().IsArray )
            {
                var newLst = Array.CreateInstance( elementType, lst.Count - 1 );
                for ( int i = 0; i < index; i++ )
                    newLst.SetValue( lst[i], i );
                for ( int i = index; i < newLst.Length; i++ )
                    newLst.SetValue( lst[i + 1], i );

                this.Value = newLst;
            }
            else
            {
                lst.RemoveAt( index );
                this.Value = lst;
            }
        }

        /// <summary>
        /// Swaps the item with the previous one and returns the new index, or returns -1 at the top
        /// without changing anything. For example, index 2 swaps with 1 and returns 1.
        /// </summary>
        public int MoveListItemUp( int index )
        {
            var lst = this.CheckListProperty();

            if ( index <= 0 )
                return -1;

            var oldVal = lst[index];
            lst[index] = lst[index - 1];
            lst[index - 1] = oldVal;

            this.Value = lst;

            return index - 1;
        }

        /// <summary>
        /// Returns -1 for the last item. In a three-item list, index 0 swaps with 1 and returns 1.
        /// </summary>
        public int MoveListItemDown( int index )
        {
            var lst = this.CheckListProperty();

            if ( index >= lst.Count - 1 )
                return -1;

            var oldVal = lst[index];
            lst[index] = lst[index + 1];
            lst[index + 1] = oldVal;

            this.Value = lst;

            return index + 1;
        }

        /// <summary>
        /// Returns the cached context for the index if one exists. Otherwise it wraps the item,
        /// using a DynamicObjectContextProvider for DynamicObject items and a
        /// ReflectionContextProvider for others, subscribes to its edit completion and caches it. A
        /// null item throws.
        /// </summary>
        public IContextProvider CreateListItemContext( IContextProvider parent, int index )
        {
            if ( this.childListContexts.ContainsKey( index ) )
                return this.childListContexts[index];

            var val = this.GetListValue( index );
            if ( val == null )
                throw new InvalidOperationException( "Cannot create context with null value." );

            if ( val is DynamicObject )
            {
                var ret = new DynamicObjectContextProvider( (DynamicObject)val );
                ret.AfterEditComplete += new ContextProviderEditCompleteEventHandler( this.OnChildProviderEditCompleted );

                this.childListContexts[index] = ret;
                return ret;
            }
            else
            {
                var ret = new ReflectionContextProvider( val );
                ret.AfterEditComplete += new ContextProviderEditCompleteEventHandler( this.OnChildProviderEditCompleted );
                
                this.childListContexts[index] = ret;
                return ret;
            }
        }

        /// <summary>
        /// Does nothing when no context is cached for the index. The write-back happens in
        /// OnChildProviderEditCompleted when the provider raises AfterEditComplete.
        /// </summary>
        public void CompleteListItemContext( int index, EditCompleteType completeType )
        {
            if ( this.childListContexts.ContainsKey( index ) )
                this.childListContexts[index].EditComplete( completeType );
        }

        /// <summary>
        /// Guarantees a list. It throws for non-list properties, and when the stored value is not
        /// an IList it first stores a new list instance and reads it back through Value. Because
        /// Value returns a copy for DecisionsDefinedType lists, callers must assign the result back
        /// to keep their changes.
        /// </summary>
        private IList CheckListProperty()
        {
            if ( !this.IsList )
                throw new InvalidOperationException( "Current property is not a list." );

            var lst = this.Value as IList;
            if ( lst == null )
            {
                this.Value = DataUtilities.CreateInstance( data.Type, true );
                lst = this.Value as IList;
            }

            if ( lst == null )
                throw new InvalidOperationException( "Property is not a list." );

            return lst;
        }

        public void CompleteAllSubContexts( EditCompleteType completeType )
        {
            this.CompleteValueContext( completeType );
            // Keys are copied first because completing a context can remove it from the dictionary
            // during the loop, which would break enumeration over the live key collection.
            foreach ( var key in this.childListContexts.Keys.ToArray() )
            {                
                this.CompleteListItemContext( key, completeType );
            }
        }

        /// <summary>
        /// Forwards Submit to the open value context and to every cached item context; nothing is
        /// written back here.
        /// </summary>
        public void Submit()
        {
            if ( this.childValueContext != null )
                this.childValueContext.Submit();

            foreach (var ctx in this.childListContexts.Values)
            {
                if (ctx != null)
                    ctx.Submit();
            }
        }

        #endregion // List Generation

        #region Category Generation

        public ICategoryGenerator Parent { get; set; }

        public int SortKey { get; internal set; }

        public string Label { get; private set; }

        #endregion // Category Generation

        #endregion // IPropertyGenerator
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public event PropertyGeneratorEventHandler ValueChanged;

        private void OnPropertyChanged( string propertyName )
        {
            if ( this.PropertyChanged != null )
                this.PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
        }

        private void OnPropertyGeneratorValueChanged()
        {
            if ( this.ValueChanged != null )
                this.ValueChanged( this, new PropertyGeneratorEventArgs( this ) );
        }

        /// <summary>
        /// Reuses the open context if there is one. Otherwise it makes sure a value exists,
        /// creating and storing an instance from the description if needed, then wraps the value
        /// the same way as list items. It subscribes so that the edited object is written back when
        /// the edit completes.
        /// </summary>
        public IContextProvider CreateValueContext( IContextProvider parent )
        {
            if ( this.childValueContext != null )
                return this.childValueContext;

            var val = rootGenerator.GetValue( data.Name );
            if ( val == null )
                rootGenerator.SetValue( data.Name, val = DataUtilities.CreateInstance( data.Type, data.IsList ) );

            if ( val == null )
                throw new InvalidOperationException( "Cannot create context with null value." );

            if ( val is DynamicObject )
                this.childValueContext = new DynamicObjectContextProvider( (DynamicObject)val );
            else
                this.childValueContext = new ReflectionContextProvider( val );

            this.childValueContext.AfterEditComplete += new ContextProviderEditCompleteEventHandler( this.OnChildProviderEditCompleted );

            return this.childValueContext;
        }

        /// <summary>
        /// Unsubscribes first so that each provider writes back at most once; a new delegate for
        /// the same method and target removes the earlier subscription. The value context's target
        /// is stored and announced, and the cache is cleared. For list items, the index is found by
        /// reference, the item is stored through SetListValue and the entry is removed.
        /// </summary>
        private void OnChildProviderEditCompleted( IContextProvider sender, ContextProviderEditCompleteEventArgs args )
        {
            if ( sender == null )
                return;

            sender.AfterEditComplete -= new ContextProviderEditCompleteEventHandler( this.OnChildProviderEditCompleted );
            if ( sender == this.childValueContext )
            {
                rootGenerator.SetValue( data.Name, GetValueFromContext( childValueContext ) );
                this.OnPropertyGeneratorValueChanged();

                this.childValueContext = null;
            }
            else if ( this.childListContexts.ContainsValue( sender ) )
            {
                // FirstOrDefault returns a default pair with a null Value when nothing matches, so
                // comparing Value to sender confirms a real match.
                var kvp = this.childListContexts.FirstOrDefault( kvp1 => kvp1.Value == sender );
                if ( kvp.Value == sender )
                {
                    this.SetListValue( kvp.Key, GetValueFromContext( kvp.Value ) );
                    this.childListContexts.Remove( kvp.Key );
                }
            }
        }

        /// <summary>
        /// Recognises only the two provider kinds created in this class; any other kind throws.
        /// </summary>
        private object GetValueFromContext( IContextProvider provider )
        {
            if ( provider is ReflectionContextProvider )
                return ( (ReflectionContextProvider)provider ).Target;

            if ( provider is DynamicObjectContextProvider )
                return ( (DynamicObjectContextProvider)provider ).Target;

            throw new InvalidOperationException( "Unknown context provider type." );
        }

        /// <summary>
        /// Does nothing when no value context is open.
        /// </summary>
        public void CompleteValueContext( EditCompleteType completeType )
        {
            if ( this.childValueContext == null )
                return;

            this.childValueContext.EditComplete( completeType );
        }

        /// <summary>
        /// A null value is reported as fatal only when the description forbids null. Otherwise the
        /// rules run on Value, which may be converted or copied, while the editor checks the raw
        /// stored value. Both sets are then filtered, and issues that reference any other property
        /// name are dropped.
        /// </summary>
        public ValidationIssue[] ValidationIssues
        {
            get
            {
                var val = rootGenerator.GetValue( data.Name ); 

                if ( val == null && !data.CanBeNull )
                {
                    return new ValidationIssue[]
                        {
                            new ValidationIssue( this, string.Format("Property {0} can't be null.", DisplayLabel), string.Empty, BreakLevel.Fatal, data.Name )
                        };
                }
                else if ( val != null )
                {
                    var allIssues = new List<ValidationIssue>();

                    var objectIssues = ValidationEngine.RunRulesOnObject( this.Value );
                    allIssues.AddRange(objectIssues ?? new ValidationIssue[0]);
                    
                    if( this.PropertyEditorAttribute != null )
                        allIssues.AddRange( this.PropertyEditorAttribute.GetValidationIssues( val, data ) ?? new ValidationIssue[0] );

                    return allIssues.Where( vi => vi != null && vi.ReferenceProperty == data.Name ).ToArray();
                }

                return new ValidationIssue[0];
            }
        }

        #region IPropertyGeneratorWithHeight Members

        public double? Height
        {
            // Null when no editor attribute is set; otherwise it is the editor's own height.
            get { return this.PropertyEditorAttribute == null ? (double?)null : this.PropertyEditorAttribute.Height; }
        }

        #endregion
    }
}
