/*
 * Sets up a rich text editor with a height and a label visibility flag, both passed through
 * GetEditorData. It reports itself as applying only to string values.
 */
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Properties.Attributes
{
	public class RichTextViewEditorAttribute : PropertyEditorDataProviderAttribute, IRuntimeSelectablePropertyEditor
	{
		#region Fields

		/// <summary>
		/// With the parameterless constructor, height stays 0 and showLabel stays true. Both reach
		/// the editor under the capitalised keys "Height" and "ShowLabel".
		/// </summary>
		private int height;
		private bool showLabel = true;

		#endregion

		#region Constructors

		public RichTextViewEditorAttribute()
            : base("Silverdark.Editors.RichTextViewEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "RichTextInputEditor")
		{

		}

		public RichTextViewEditorAttribute(int height, bool showLabel)
            : this()
		{
			this.height = height;
			this.showLabel = showLabel;
		}

		#endregion

		#region Methods

		/// <see cref="PropertySelectionInfo.GetEditorData()"/>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
		{
			return new Dictionary<string, object>()
				{
					{ "Height", this.height },
					{ "ShowLabel", this.showLabel }
				};
		}

        /// <summary>
        /// Declares string as the only value type this editor applies to.
        /// </summary>
        public Type[] GetForTypes()
        {
            return new Type[] { typeof(string) };
        }

		#endregion
	}
}
