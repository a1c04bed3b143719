/*
 * Lets TimeSpan[] properties be edited as an array of TimeSpanArrayEditorFacade objects. Convert
 * wraps each TimeSpan in a facade on the way to the editor and unwraps it on the way back, keeping
 * order and length. GetEditorData adds the facade's type name to the base editor data.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.Properties.Attributes.Internal;


namespace TorveNor.Design.Properties.Attributes
{
	public class TimeSpanArrayEditorAttribute : LinkArrayEditorAttribute, IRuntimeSelectablePropertyEditor, IUseOverridenType
	{
		public override Type TypeOverride { get => typeof(TimeSpanArrayEditorFacade); }

		public bool UseOverridenType { get => true; }

		private Log log = new Log(typeof(TimeSpanArrayEditorAttribute));

		public override object Convert(Type targetType, object value)
		{
			if (value != null)
			{
				// Types are compared exactly, so only these two array types are converted;
				// anything else, such as a List of TimeSpan, is returned as given.
				if (value.GetType().Equals(typeof(TimeSpan[])))
				{
					return (value as TimeSpan[])
						.Select(t => new TimeSpanArrayEditorFacade { TimeSpanValue = t })
						.ToArray();
				}
				else if (value.GetType().Equals(typeof(TimeSpanArrayEditorFacade[])))
				{
					return (value as TimeSpanArrayEditorFacade[]).Select(t => t.TimeSpanValue).ToArray();
				}
			}
			return value;
		}

		public override System.Collections.Generic.Dictionary<string, object> GetEditorData(object target, MemberInformation member)
		{
			System.Collections.Generic.Dictionary<string, object> dictionary = base.GetEditorData(target, member);
			if (member != null)
			{
				if (member.MemberType != null)
				{
					dictionary["TypeName"] = typeof(TimeSpanArrayEditorFacade).FullName;
				}
			}

			return dictionary;
		}

		public Type[] GetForTypes()
		{
			return new Type[] { typeof(TimeSpan[]) };
		}
	}

	[DataContract]
	public class TimeSpanArrayEditorFacade
	{
		[DataMember]
		[PropertyClassification("TimeSpan Value", 0)]
		public TimeSpan TimeSpanValue { get; set; }

		public override string ToString()
		{
			return $"TimeSpan Value : {TimeSpanValue.ToString()}";
		}
	}
}
