/*
 * Provides the "Compute Date" mapping option: a dropdown that picks a ComputeDateType, plus two
 * child mapping categories for a DateTime start and a TimeSpan offset. CreateGenerators registers
 * the selector and both children on the parent category. UpdateMapping later finds the children by
 * their Tag and copies their final mappings back onto the parent. The selector's value round-trips
 * through the enum's member names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Internal;

namespace TorveNor.Design.Flow.Service.Contexts.InputMappingWrappers
{
    internal sealed class InputComputeDateTypeProperty : MappingPropertyGeneratorBase<InputMappingCategory, IInputMapping>
    {
        /// <summary>
        /// The dropdown offers exactly the ComputeDateType member names, which are the strings the
        /// Value setter later parses.
        /// </summary>
        private SelectStringEditorAttribute attribute = new SelectStringEditorAttribute(Enum.GetNames(typeof(ComputeDateType)), SelectStringEditorType.DropdownList, false);

        internal InputComputeDateTypeProperty(InputMappingCategory parent) : base(parent, 200, "_computeType", "Compute Type", "Compute Date")
        {
        }

        public override string EditorClassName
        {
            get { return attribute.ClassName; }
        }

        public override string MvcViewName
        {
            get { return attribute.MvcViewName; }
        }

        public override IDictionary<string, object> EditorData
        {
            // Editor data is built as if for a string member, because the dropdown holds enum
            // names rather than enum values.
            get { return attribute.GetEditorData(target: null, member: new MemberInformation((MemberInfo)typeof(string))); }
        }

        public override object Value
        {
            get { return parent.ComputeDateType.ToString(); }
            set
            {
                // A null value becomes an empty string, so Enum.Parse throws ArgumentException on
                // it or on any unknown name; the throw happens before OnValueChanged, so the
                // parent keeps its old type.
                parent.ComputeDateType = (ComputeDateType)Enum.Parse(typeof(ComputeDateType), value as string ?? string.Empty);
                OnValueChanged();
            }
        }

        internal static void CreateGenerators(InputMappingCategory parent)
        {
            parent.AddGenerator(new InputComputeDateTypeProperty(parent));

            // Each child starts from the parent's current mapping, and sort key 201 places it
            // directly after the selector at 200.
            parent.AddGenerator(new InputMappingCategory(parent, new DataDescription(typeof(DateTime), "Start"), parent.ComputeDateStartMapping, null)
            {
                SortKey = 201,
                OwnerMappingType = "Compute Date",
                Tag = "START"
            });

            parent.AddGenerator(new InputMappingCategory(parent, new DataDescription(typeof(TimeSpan), "Offset"), parent.ComputeDateOffsetMapping, null)
            {
                SortKey = 202,
                OwnerMappingType = "Compute Date",
                Tag = "OFFSET"
            });
        }

        internal static void UpdateMapping(InputMappingCategory parent, IGenerator[] generators)
        {
            // A null array is treated as empty, and only InputMappingCategory children are
            // examined.
            var parameterGenerators = (generators ?? new IGenerator[0]).OfType<InputMappingCategory>().ToArray();

            // Only the first child tagged "START" is used; if none is found, the parent's start
            // mapping is left as it was.
            var startGen = parameterGenerators.FirstOrDefault(c => Equals(c.Tag, "START"));
            if (startGen != null)
            {
                parent.ComputeDateStartMapping = startGen.GetFinalMapping();
            }

            var offsetGen = parameterGenerators.FirstOrDefault(c => Equals(c.Tag, "OFFSET"));
            if (offsetGen != null)
            {
                parent.ComputeDateOffsetMapping = offsetGen.GetFinalMapping();
            }
        }
    }
}
