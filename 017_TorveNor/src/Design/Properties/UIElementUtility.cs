/*
 * Plain data holders with automatic properties and no behaviour: property definitions, a named
 * outcome with its output definitions, the description of a method step, and a help record.
 * Nothing here fills or checks them, so any array or string may be null.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using System;
using System.Security.Policy;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Properties
{
    public class PropertyDefinition
    {
        public string PropertyType { get; set; }
        public string PropertyName { get; set; }
        public bool IsArray { get; set; }
    }

    public class Outcome
    {
        public string Name { get; set; }
        public PropertyDefinition[] Outputs { get; set; }
    }
    
    public class MethodStepInfo
    {
        public PropertyDefinition[] PropertiesInfo { get; set; }
        /// <summary>
        /// Holds a single outcome, while PropertiesInfo holds an array of definitions.
        /// </summary>
        public Outcome Outcome { get; set; }
        public bool IsRuleStep { get; set; }
        public bool IsFlowStep { get; set; }
        public string ClassName { get; set; }
        public string MethodName { get; set; }
    }

    public class HelpInfo
    {
        public string CustomLongDescription { get; set; }
        public string CustomShortDescription { get; set; }
        public string ID { get; set; }
        public string LinkURL { get; set; }
        public string LinkName { get; set; }
        /// <summary>
        /// Nullable, so a record can lack a creation or modification time.
        /// </summary>
        public DateTime? DateCreated { get; set; }
        public string Description { get; set; }
        public string Key { get; set; }
        public DateTime? DateModified { get; set; }
    }
}
