/*
 * Checkbox-list editor whose constructors only forward their values, property name, height or
 * empty-list message to StringListAttribute, adding no behaviour of their own.
 */
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Properties
{
	public class CheckboxListEditorAttribute :StringListAttribute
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
		public CheckboxListEditorAttribute(string property, string noValuesMessage) : base(property, noValuesMessage) 
		{ 
		}		
	}
}
