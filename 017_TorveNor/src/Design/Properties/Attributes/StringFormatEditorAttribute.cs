/*
 * Drop-down editor attribute that offers a fixed pair of string format choices and ignores the
 * target and member it is given.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using System;

namespace TorveNor.Design.Properties.Attributes
{
    public sealed class StringFormatEditorAttribute : DropDownEditorAttribute
    {
        #region Constants

        private const string EDITOR_CLASS_NAME = "Silverdark.Editors.StringFormatEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
        private const string MVC_EDITOR_NAME = "StringFormatEditor";

        #endregion

        #region Constructors

        public StringFormatEditorAttribute()
            : base("Silverdark.Editors.StringFormatEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "StringFormatEditor")
        {
        }
        #endregion

        #region Methods

        /// <see cref="DropDownEditorAttribute.GetDropDownOptions"/>
        public override DataPair[] GetDropDownOptions(object target, MemberInformation member)
        {
            // Pairs "None" with an empty string and "Percent" with "{0} %". Used as a composite
            // format, "{0} %" turns the value 12 into "12 %".
            return new DataPair[] { 
					new DataPair("None", ""),
					new DataPair("Percent", "{0} %")
				};
        }
        #endregion

    }
}
