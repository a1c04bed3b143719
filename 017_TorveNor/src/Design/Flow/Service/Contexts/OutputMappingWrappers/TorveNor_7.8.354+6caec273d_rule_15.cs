/*
 * Provides the "Path" property of an output mapping category for the Change Value mapping type,
 * edited as a data description path. The value lives in parent.ChangeValuePath: setting it stores
 * the string and raises ValueChanged. CreateGenerator attaches one instance to the parent.
 * Validation runs on whatever TestCurrentMapping returns for "Change Value".
 */
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.OutputImpl;
using TorveNor.Design.Properties.Internal;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.Service.Contexts.OutputMappingWrappers
{
    internal sealed class OutputChangeValueProperty : MappingPropertyGeneratorBase<OutputMappingCategory, IOutputMapping>
    {
        /// <summary>
        /// Sort key 200 and suffix "_path" give a Label of the parent label followed by "__",
        /// because the base format adds its own underscore; "Change Value" becomes
        /// OwnerMappingType.
        /// </summary>
        internal OutputChangeValueProperty(OutputMappingCategory parent) : base(parent, 200, "_path", "Path", "Change Value")
        {
        }

        public override string EditorClassName
        {
            get
            {
                return "Silverdark.Designers.Common.Mapping.Editors.DataDescriptionPathEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
            }
        }

        public override string MvcViewName
        {
            get
            {
                return "DataDescriptionPathEditor";
            }
        }

        public override IDictionary<string, object> EditorData
        {
            get
            {
                // A new dictionary is built on each read, so DisplayText always shows the current
                // path.
                return new Dictionary<string, object>
                {
                    ["DisplayText"] = Value,
                    ["type"] = "output"
                };
            }
        }

        public override object Value
        {
            get
            {
                return parent.ChangeValuePath;
            }
            set
            {
                // A value that is not a string is stored as null because of the as cast.
                parent.ChangeValuePath = value as string;
                OnValueChanged();
            }
        }

        protected override object GetMappingObject()
        {
            return parent.TestCurrentMapping<ChangeValueOutputMapping>("Change Value", false, false);
        }

        internal static void CreateGenerator(OutputMappingCategory parent)
        {
            parent.AddGenerator(new OutputChangeValueProperty(parent));
        }
    }
}
