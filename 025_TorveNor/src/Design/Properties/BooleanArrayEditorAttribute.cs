/*
 * Lets bool[] members be edited with the link-array editor by turning each bool into a
 * BooleanArrayEditorFacade and back again. Convert maps in both directions, while TypeOverride and
 * the TypeName entry point the editor at the facade type. GetForTypes names bool[] as the type
 * this editor is picked for at run time.
 */
using System;
using TorveNor.Design.Properties.Attributes.Internal;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TorveNor;
using Log = TorveNor.Utilities.LogData.Logger.Log;

namespace TorveNor.Design.Properties
{
	public class BooleanArrayEditorAttribute : LinkArrayEditorAttribute, IRuntimeSelectablePropertyEditor, IUseOverridenType
	{
		private Log log = new Log(typeof(BooleanArrayEditorAttribute));

		public override Type TypeOverride
		{
			get
			{
				return typeof(BooleanArrayEditorFacade);
			}
		}

		public bool UseOverridenType => true;

		public override object Convert(Type targetType, object value)
		{

			if (value != null)
			{

				// The runtime type must match exactly. For example, { true, false } becomes two
				// facades with BooleanValue true and false, and a facade array maps back the same
				// way. Null and any other value are returned unchanged.
				if (value.GetType().Equals(typeof(bool[])))
				{
					var conversion = (value as bool[]).Select(b => new BooleanArrayEditorFacade() { BooleanValue = b });
					return conversion.ToArray();
				}
				else if (value.GetType().Equals(typeof(BooleanArrayEditorFacade[])))
				{
					var conversion = (value as BooleanArrayEditorFacade[]).Select(b => b.BooleanValue);
					return conversion.ToArray();
				}
			}

			return value;
		}
		public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
		{
			Dictionary<string, object> data = base.GetEditorData(target, member);
			// A failure while setting TypeName is logged, and the base data is still returned.
			try
			{
				if (member != null && member.MemberType != null)
				{
					data["TypeName"] = typeof(BooleanArrayEditorFacade).FullName;
				}
			}
			catch (Exception ex)
			{
				log.Error(ex);
			}
			return data;
		}
		public Type[] GetForTypes()
		{
			return new Type[] { typeof(bool[]) };
		}
	}

	[DataContract()]
	public class BooleanArrayEditorFacade
	{
		[DataMember()] [PropertyClassification("Boolean Value", 0)]
		public bool BooleanValue { get; set; }

		public override string ToString()
		{
			return String.Format("Boolean Value : {0}", BooleanValue.ToString());
		}
	}
}
