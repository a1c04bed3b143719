/*
 * Keeps a registry of step converters, keyed by the step type name that each converter reports,
 * and defines DataContract descriptions of step inputs and outcomes. LoadConverters must run
 * before GetConverterFor can return anything. It creates one instance of each type that
 * TypeUtilities.FindAllPublicTypes returns for IStepConverter and files it under that instance's
 * GetTypeICanConvertFrom result. StepInput records how one input is bound: it turns a live input
 * mapping into a mapping kind and, for some kinds, into the constant text, merge string or data
 * path.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.Serialization;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service;
using TorveNor.Utilities;

namespace TorveNor.ProjectConversion
{
    public static class StepConverterTypeFactory
    {
        /// <summary>
        /// Null until LoadConverters first runs. GetConverterFor treats null as an empty registry.
        /// </summary>
        private static ConcurrentDictionary<string, IStepConverter> CONVERTER_DICTIONARY = null;

        public static IStepConverter GetConverterFor(string typeName)
        {
            // An unknown type name and a registry that was never loaded both give null, so callers
            // must handle a missing converter.
            if (CONVERTER_DICTIONARY == null || !CONVERTER_DICTIONARY.ContainsKey(typeName))
            {
                return null;
            }

            return CONVERTER_DICTIONARY[typeName];
        }

        public static void LoadConverters()
        {
            if (CONVERTER_DICTIONARY == null)
            {
                CONVERTER_DICTIONARY = new ConcurrentDictionary<string, IStepConverter>();
            }

            // The lock keeps concurrent loads from filling the same dictionary at once.
            lock (CONVERTER_DICTIONARY)
            {
                var converterTypes = TypeUtilities.FindAllPublicTypes(typeof(IStepConverter));
                foreach (var type in converterTypes)
                {
                    // Each converter type needs a public parameterless constructor for
                    // Activator.CreateInstance.
                    var converter = (IStepConverter) Activator.CreateInstance(type);
                    // Because this assigns through the indexer, a later converter with the same
                    // type name replaces an earlier one. Running LoadConverters again only
                    // refreshes the entries.
                    CONVERTER_DICTIONARY[converter.GetTypeICanConvertFrom()] = converter;
                }
            }
        }
    }
    
    [DataContract]
    public class StepInput
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public InputMappingType MappingType { get; set; }
        [DataMember]
        public string SelectValuePathName { get; set; }
        [DataMember]
        public string ConstantValue { get; set; }
        [DataMember]
        public string FullTypeName { get; set; }
        
        [DataMember]
        public bool IsList { get; set; }
        
        /// <summary>
        /// Use this to store helpful data like an WrappedRuleMode
        /// </summary>
        [DataMember]
        public string ExtraData { get; set; }
        
        /// <summary>
        /// If this has a value, it represents an array of StepInputs
        /// </summary>
        [DataMember]
        public StepInput[] ArrayParts { get; set; }
        
        /// <summary>
        /// Returns the mapping type that matches the given input mapping
        /// </summary>
        /// <param name="realMapping">The InputMapping to get the mapping type for</param>
        public static InputMappingType GetMappingTypeForMapping(IInputMapping realMapping)
        {
            // Matching uses exact runtime types, so a subclass of any listed mapping falls through
            // to None, just as null does.
            if (realMapping == null)
            {
                return InputMappingType.None;
            }
            
            if (realMapping.GetType() == typeof(ConstantInputMapping))
            {
                return InputMappingType.Constant;
            }
            if (realMapping.GetType() == typeof(SelectValueInputMapping))
            {
                return InputMappingType.SelectValue;
            }
            if (realMapping.GetType() == typeof(ArrayInputMapping))
            {
                return InputMappingType.ArrayBuilder;
            }
            if (realMapping.GetType() == typeof(MergeStringInputMapping))
            {
                return InputMappingType.MergeText;
            }

            return InputMappingType.None;
        }

        /// <summary>
        /// Sets MappingType and copies only the value that this kind needs: constant text, a data
        /// path, or a merge string. Array and None mappings copy nothing, and fields set by an
        /// earlier call are not cleared.
        /// </summary>
        internal void SetMapping(IInputMapping mapping)
        {
            this.MappingType = StepInput.GetMappingTypeForMapping(mapping);
            switch (this.MappingType)
            {
                case InputMappingType.Constant:
                    // The as cast turns a constant that is not a string into null. For example, a
                    // boxed number 5 stores null.
                    this.ConstantValue = ((ConstantInputMapping)mapping).Value as string;
                    break;
                case InputMappingType.SelectValue:
                    this.SelectValuePathName = ((SelectValueInputMapping)mapping).DataPath;
                    break;
                case InputMappingType.MergeText:
                    // Merge text shares ConstantValue with constants, so MappingType tells a
                    // reader how to interpret the field.
                    this.ConstantValue = ((MergeStringInputMapping)mapping).MergeString;
                    break;
            }
        }
        
        /// <summary>
        /// These flags each test MappingType against one kind, so at most one of them is true at a
        /// time.
        /// </summary>
        public bool IsConstant
        {
            get
            {
                return this.MappingType == InputMappingType.Constant;
            }
        }
        
        public bool IsSelectValue
        {
            get
            {
                return this.MappingType == InputMappingType.SelectValue;
            }
        }
        
        public bool IsMergeText
        {
            get
            {
                return this.MappingType == InputMappingType.MergeText;
            }
        }
        
        public bool IsArray
        {
            get
            {
                return this.MappingType == InputMappingType.ArrayBuilder;
            }
        }
    }
    
    [DataContract]
    public class StepOutcome
    {
        [DataMember]
        public string PathName { get; set; }
        [DataMember]
        public DataDefinition[] OutcomeData { get; set; }
    }
}
