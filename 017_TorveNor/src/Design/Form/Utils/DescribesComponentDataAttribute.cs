using System;

namespace TorveNor.Design.Form.Utils
{
	/// <summary>
	/// Names the descriptor of the data a control holds; ValueFromProperty names the property the
	/// control's value is read from.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class DescribesComponentDataAttribute : Attribute
	{
		public DescribesComponentDataAttribute(Type descriptorType)
		{
			this.DescriptorType = descriptorType;
		}

		public Type DescriptorType { get; private set; }

		public string ValueFromProperty { get; set; }
	}
}
