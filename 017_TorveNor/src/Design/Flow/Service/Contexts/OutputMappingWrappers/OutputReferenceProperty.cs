/*
 * Provides the single editor field for the "Reference" mapping type. Its value is read from and
 * written to the parent category's ReferenceName. The editor class, view and editor data come from
 * the default editor registered for the string type. CreateGenerator adds it as a child generator
 * of the category.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping.OutputImpl;

namespace TorveNor.Design.Flow.Service.Contexts.OutputMappingWrappers
{
    internal sealed class OutputReferenceProperty : MappingPropertyGeneratorBase<OutputMappingCategory, IOutputMapping>
    {
        PropertyEditorAttribute attribute;

        internal OutputReferenceProperty(OutputMappingCategory parent) : base(parent, 200, "_reference", "Name", "Reference")
        {
            this.attribute = DefaultEditorRegistry.GetEditorForType(typeof(string));
        }

        public override string EditorClassName
        {
            get { return this.attribute.ClassName; }
        }

        public override string MvcViewName
        {
            get { return this.attribute.MvcViewName; }
        }

        /// <summary>
        /// Editor data is supplied only when the registered string editor is a
        /// PropertyEditorDataProviderAttribute. Otherwise it is null.
        /// </summary>
        public override IDictionary<String, Object> EditorData
        {
            get
            {
                if (this.attribute as PropertyEditorDataProviderAttribute == null)
                {
                    return null;
                }
                return ((PropertyEditorDataProviderAttribute)this.attribute).GetEditorData(null, new MemberInformation(typeof(string)));
            }
        }

        public override object Value
        {
            get { return this.parent.ReferenceName; }
            set
            {
                // A non-string value is stored as null because of the as-cast. The change is
                // raised after it is stored.
                this.parent.ReferenceName = value as string;
                this.OnValueChanged();
            }
        }

        protected override object GetMappingObject()
        {
            return this.parent.TestCurrentMapping<ReferenceOutputMapping>("Reference", false, false);
        }

        internal static void CreateGenerator(OutputMappingCategory parent)
        {
            parent.AddGenerator(new OutputReferenceProperty(parent));
        }
    }
}
