/*
 * Supplies the update-rule trigger editor with an integer, a link caption and an optional height.
 * The integer is either fixed in the constructor or read from a named property of the edited
 * object when the editor data is built. The caption defaults to "Update Inputs" unless the
 * two-string constructor sets it.
 */
using System.Reflection;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Attributes
{
	public class UpdateInputTriggeredAttribute : PropertyEditorDataProviderAttribute
	{
		private const string EDITOR_TYPE_NAME = "NorbeTix.UI.Forms.UpdateRuleDataTriggerEditor, Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
		private const string MVC_EDITOR_NAME = "UpdateRuleDataTriggerEditor";
		private string propertyname;
		/// <summary>
		/// Stays 0 when the parameterless or a property-name constructor is used.
		/// </summary>
		private int value;
		private string linkName = "Update Inputs";

		public UpdateInputTriggeredAttribute()
			: base(EDITOR_TYPE_NAME, MVC_EDITOR_NAME)
		{
		}

		public UpdateInputTriggeredAttribute(int value)
			: this()
		{
			this.value = value;
		}

		public UpdateInputTriggeredAttribute(string property)
			: this()
		{
			this.propertyname = property;
		}

		public UpdateInputTriggeredAttribute(string property, string linkName)
			: this(property)
		{
			this.linkName = linkName;
		}

		public override System.Collections.Generic.Dictionary<string, object> GetEditorData(object target, MemberInformation member)
		{
			System.Collections.Generic.Dictionary<string, object> dictionary = new System.Collections.Generic.Dictionary<string, object>();
			dictionary["values"] = this.GetValues(target, member);
			dictionary["linkName"] = this.linkName;
			if (this.Height != null)
			{
				dictionary["height"] = this.Height;
			}

			return dictionary;
		}

		/// <summary>
		/// Returns the fixed value when no property name is set or there is no target. Otherwise
		/// the named instance property, public or not, must exist or LoggedException is raised, and
		/// its value must unbox to int.
		/// </summary>
		protected virtual int GetValues(object target, MemberInformation member)
		{
			if (string.IsNullOrWhiteSpace(this.propertyname) || target == null)
			{
				return this.value;
			}

			MemberInfo[] members = target.GetType().FindMembers(MemberTypes.Property, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, (MemberInfo m, object c) => m.Name == (string)c && m is PropertyInfo, this.propertyname);
			if (members.IsEmpty())
			{
				throw new LoggedException(string.Format("No member '{0}' found on type '{1}'", this.propertyname, target.GetType().FullName));
			}

			return (int)((PropertyInfo)members[0]).GetValue(target, null);
		}
	}
}
