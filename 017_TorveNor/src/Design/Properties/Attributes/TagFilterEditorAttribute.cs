/*
 * Supplies the check-list editor with its list of choices and an optional height. The choices are
 * either a fixed string array given to the constructor, or the string array read from a named
 * property of the edited object when the editor data is built.
 */
using System.Reflection;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Attributes
{
	public class TagFilterEditorAttribute : PropertyEditorDataProviderAttribute
	{
		private string[] values;
		private string propertyname;
		public TagFilterEditorAttribute()
			: base("Silverdark.Editors.CheckListEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "TagFilterEditor")
		{
		}

		public TagFilterEditorAttribute(string[] values)
			: this()
		{
			this.values = values;
		}

		public TagFilterEditorAttribute(string property)
			: this()
		{
			this.propertyname = property;
		}

		public override System.Collections.Generic.Dictionary<string, object> GetEditorData(object target, MemberInformation member)
		{
			System.Collections.Generic.Dictionary<string, object> dictionary = new System.Collections.Generic.Dictionary<string, object>();
			dictionary["values"] = this.GetValues(target, member);
			if (this.Height != null)
			{
				dictionary["height"] = this.Height;
			}

			return dictionary;
		}

		/// <summary>
		/// With no property name or no target, the fixed array is returned, which is null when the
		/// property-name constructor was used. Otherwise the named instance property must exist,
		/// public or not and matched case-sensitively, and must hold a string[]; if it is missing,
		/// LoggedException is raised.
		/// </summary>
		protected virtual string[] GetValues(object target, MemberInformation member)
		{
			if (string.IsNullOrWhiteSpace(this.propertyname) || target == null)
			{
				return this.values;
			}

			MemberInfo[] members = target.GetType().FindMembers(MemberTypes.Property, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, (MemberInfo m, object c) => m.Name == (string)c && m is PropertyInfo, this.propertyname);
			if (members.IsEmpty())
			{
				throw new LoggedException(string.Format("No member '{0}' found on type '{1}'", this.propertyname, target.GetType().FullName));
			}

			return (string[])((PropertyInfo)members[0]).GetValue(target, null);
		}
	}
}
