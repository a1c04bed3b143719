/*
 * Check-box list editor attribute whose every constructor passes its arguments straight to
 * StringListAttribute, so values, source property, height and the no-values message all behave as
 * the base defines them.
 */
using System.Web;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Properties
{
    public class CheckboxListEditorAttribute : StringListAttribute
    {
        public CheckboxListEditorAttribute()
        {
        }

        public CheckboxListEditorAttribute(string[] values) : base(values)
        {
        }

        public CheckboxListEditorAttribute(string property) : base(property)
        {
        }

        public CheckboxListEditorAttribute(string property, double height) : base(property, height)
        {
        }

        public CheckboxListEditorAttribute(string property, string noValuesMessage)
            : base(property, noValuesMessage)
        {
            
        }
    }
}
