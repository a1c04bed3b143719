namespace TorveNor.Design.Properties
{
	using System.Collections.Generic;
	using TorveNor.Design.Properties.Attributes;
	using TorveNor.Design.Properties.Attributes.CoreImpl;

	/// <summary>
	/// Attribute for the LongText editor.
	/// </summary>
	[RuntimeSelectablePropertyEditor]
	public class LongTextPropertyEditorAttribute : PropertyEditorDataProviderAttribute, IRuntimeSelectablePropertyEditor
	{
		/// <summary>
		/// Default editor attribute
		/// </summary>
		public LongTextPropertyEditorAttribute()
			: base("Silverdark.Editors.LongTextEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "LongTextEditor", 100)
		{
		}

		/// <summary>
		/// Constructor to set height for a horizontal (text limited) editor
		/// </summary>
		/// <param name="height"></param>
		public LongTextPropertyEditorAttribute(double height)
			: base("Silverdark.Editors.LongTextEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "LongTextEditor", height)
		{
		}

		/// <summary>
		/// Constructor to set height for a horizontal (text limited) editor
		/// </summary>
		/// <param name="height"></param>
		public LongTextPropertyEditorAttribute(int height)
			: base("Silverdark.Editors.LongTextEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "LongTextEditor", height)
		{
		}

		#region IRuntimeSelectablePropertyEditor Members

		/// <summary>
		/// Gets for specified types.
		/// </summary>
		/// <returns></returns>
		public System.Type[] GetForTypes()
		{
			// The runtime-selectable editor is offered only for string members.
			return new System.Type[] { typeof(string) };
		}

        /// <summary>
        /// Gets the editor data.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="member">The member.</param>
        /// <returns></returns>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            var data = new Dictionary<string, object>();

            // The default is false, so the key is always present even when the member has no raw
            // MemberInfo.
            data["ignoreScripts"] = false;

            // RawMember is null when MemberInformation was made with the parameterless
            // constructor, so the attribute lookup is skipped.
            if (member.RawMember != null)
            {
                // Inherited attributes count, because the inherit argument is true.
                var ignoreScriptsAttribute = member.RawMember.GetCustomAttributes(typeof(IgnoreScriptInjectionAttribute), true);
                if (ignoreScriptsAttribute != null && ignoreScriptsAttribute.Length > 0)
                {
                    data["ignoreScripts"] = true;
                }
            }

            return data;
        }
        #endregion
    }
}
