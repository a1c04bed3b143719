/*
 * Sets up a number format editor and passes it two flags, usePrecision and hideAppend, through
 * GetEditorData. The parameterless constructor leaves both flags false.
 */
using System;
using System.Collections.Generic;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Attributes
{
	public sealed class NumberFormatEditorAttribute : PropertyEditorDataProviderAttribute
	{
		#region Fields

		private bool usePrecision;
		private bool hideAppend;

		#endregion

		#region Constructors

		public NumberFormatEditorAttribute()
            : base("Silverdark.Editors.NumberFormatEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "NumberFormatEditor")
		{

		}

		/// <summary>
		/// Chains to the parameterless constructor so the editor names are set in one place.
		/// </summary>
		public NumberFormatEditorAttribute(bool usePrecision, bool hideAppend)
			: this()
		{
			this.usePrecision = usePrecision;
			this.hideAppend = hideAppend;
		}

		#endregion

		#region Methods

		/// <see cref="PropertySelectionInfo.GetEditorData()"/>
		public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
		{
            // Builds a new dictionary on each call, so a caller can change it without affecting
            // later calls. Target and member are not used.
            return new Dictionary<string, object>()
                {
                    { "usePrecision", this.usePrecision },
                    { "hideAppend", this.hideAppend }
                };
		}

		#endregion
	}
}
