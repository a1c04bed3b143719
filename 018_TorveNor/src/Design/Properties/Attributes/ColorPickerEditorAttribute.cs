/*
 * Configures the color editor with two flags and returns them as editor data: whether the color is
 * read and written as a hex string, and whether only solid colors may be picked.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Properties.Attributes
{
    public class ColorPickerEditorAttribute : PropertyEditorDataProviderAttribute
    {
        public const string UseHexStringKey = "GetSetHexCode";
        public const string PickOnlySolidColorKey = "PickSolidColorOnly";

        bool useHexString;
        bool pickOnlySolidColor;
		const string EDITOR_CLASS_NAME = "Silverdark.Editors.ColorEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";

        /// <summary>
        /// Both flags default to true, and the one-argument constructor leaves only the solid-color
        /// flag at true.
        /// </summary>
        public ColorPickerEditorAttribute() : this(true, true) {}
        public ColorPickerEditorAttribute(bool useHexString) : this(useHexString, true) 
        {
            this.useHexString = useHexString;
        }
        public ColorPickerEditorAttribute(bool useHexString, bool pickOnlySolidColor) : base(EDITOR_CLASS_NAME)
        {
            this.useHexString = useHexString;
            this.pickOnlySolidColor = pickOnlySolidColor;
        }
        
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            // Each call builds a fresh dictionary keyed by the public constants, so the editor
            // finds the flags under fixed names.
            result[UseHexStringKey] = useHexString;
            // Sends the value held in pickOnlySolidColor.
            result[PickOnlySolidColorKey] = pickOnlySolidColor;
            return result;
        }
    }
}
