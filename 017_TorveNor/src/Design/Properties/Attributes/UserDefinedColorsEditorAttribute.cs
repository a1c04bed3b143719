/*
 * Lets an array of DataPair be edited as user-defined colours. Convert maps each pair to a facade
 * holding its Name and its OutputValue as a DesignerColor. It maps facades back to pairs with the
 * colour as OutputValue. GetEditorData adds the facade type name to the base editor data, and each
 * facade reports validation issues for a missing name or colour.
 */
using NonBreaking = TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Properties.Attributes
{
	using System;
	using System.Linq;
    using System.Runtime.Serialization;
    using System.Collections.Generic;

    [RuntimeSelectablePropertyEditor]
	public class UserDefinedColorsEditorAttribute : LinkArrayEditorAttribute, IRuntimeSelectablePropertyEditor, Internal.IUseOverridenType
	{
		public override Type TypeOverride { get => typeof(UserDefinedColorsEditorFacade); }

		public bool UseOverridenType { get => true; }

		private Log log = new Log(typeof(UserDefinedColorsEditorAttribute));

		public override object Convert(Type targetType, object value)
		{
			if (value != null)
			{
				if (value.GetType().Equals(typeof(NonBreaking.DataPair[])))
				{
					// Each pair's OutputValue must be a DesignerColor for this cast to succeed;
					// element order is kept in both directions.
					return (value as NonBreaking.DataPair[])
						.Select(s => new UserDefinedColorsEditorFacade
						{
							Name = s.Name,
							Color = (NorbeTix.UI.Utilities.DesignerColor)s.OutputValue
						})
						.ToArray();
				}
				else if (value.GetType().Equals(typeof(UserDefinedColorsEditorFacade[])))
				{
					return (value as UserDefinedColorsEditorFacade[]).Select(s => new NonBreaking.DataPair
					{
						Name = s.Name,
						OutputValue = s.Color
					}).ToArray();
				}
			}
			return value;
		}

		public override System.Collections.Generic.Dictionary<string, object> GetEditorData(object target, MemberInformation member)
		{
			Dictionary<string, object> dictionary = base.GetEditorData(target, member);
			if (member != null)
			{
				if (member.MemberType != null)
				{
					dictionary["TypeName"] = typeof(UserDefinedColorsEditorFacade).FullName;
				}
			}

			return dictionary;
		}

		public Type[] GetForTypes()
		{
			return new Type[] { typeof(NonBreaking.DataPair[]) };
		}
	}

	[DataContract]
	public class UserDefinedColorsEditorFacade : IValidationSource
	{
		[DataMember]
		[PropertyClassification(1, "Name", "User Defined Color")]
		public string Name { get; set; }

		[DataMember]
		[PropertyClassification(2, "Color", "User Defined Color")]
		public NorbeTix.UI.Utilities.DesignerColor Color { get; set; }

		/// <summary>
		/// An empty or null name is a Fatal issue, while a null colour is only a Warning. A row
		/// with neither yields two issues, and a complete row yields an empty array.
		/// </summary>
		public ValidationIssue[] GetValidationIssues()
		{
			List<ValidationIssue> issues = new List<ValidationIssue>();
			if (String.IsNullOrEmpty(Name))
				issues.Add(new ValidationIssue(this, "Name must be specified", null, BreakLevel.Fatal, "Name"));
			if (Color == null)
				issues.Add(new ValidationIssue(this, "Color is not defined", null, BreakLevel.Warning, "Color"));
			return issues.ToArray();
		}
	}
}
