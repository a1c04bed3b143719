using System.Collections.Generic;

namespace TorveNor.Design.Properties.Attributes
{
    public class ColorPickerEditorAttribute : PropertyEditorDataProviderAttribute
    {
		#region Members

		/// <summary>
		/// These keys are the names the editor reads from GetEditorData.
		/// </summary>
		public const string UseHexStringKey = "GetSetHexCode";
		public const string PickOnlySolidColorKey = "PickSolidColorOnly";
		public const string HideOpacitySelectorKey = "HideOpacitySelector";

		private bool useHexString;
		private bool pickOnlySolidColor;
		private bool hideOpacitySelector;

		private const string EDITOR_CLASS_NAME = "Silverdark.Editors.ColorEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
		private const string MVC_EDITOR_NAME = "ColorEditor";

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a ColorPickerEditorAttribute that will use hex strings and pick only solid colors
		/// </summary>
		public ColorPickerEditorAttribute()
			: this(true, true)
		{
		}

		/// <summary>
		/// Creates a ColorPickerEditorAttribute that will pick only solid colors and use hex strings if useHexString isn't false
		/// </summary>
		/// <param name="useHexString">True to use hex strings, False to use Color objects</param>
		public ColorPickerEditorAttribute(bool useHexString)
			: this(useHexString, true)
		{
			// Repeats what the chained constructor already assigned.
			this.useHexString = useHexString;
		}

		public ColorPickerEditorAttribute(bool useHexString, bool pickOnlySolidColor)
			: base(EDITOR_CLASS_NAME, MVC_EDITOR_NAME)
		{
			this.useHexString = useHexString;
			this.pickOnlySolidColor = pickOnlySolidColor;
		}

		/// <summary>
		/// Creates a ColorPickerEditorAttribute whose editor can hide its opacity selector; singleColor
		/// picks only solid colors.
		/// </summary>
		public ColorPickerEditorAttribute(bool hideOpacitySelector, bool singleColor, bool useHexString = true)
			: this(useHexString, singleColor)
		{
			this.hideOpacitySelector = hideOpacitySelector;
		}

		#endregion

		#region Methods

		public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
		{
			return new Dictionary<string, object>
				{
					{ UseHexStringKey, this.useHexString },
					{ PickOnlySolidColorKey, this.pickOnlySolidColor },
					{ HideOpacitySelectorKey, this.hideOpacitySelector }
				};
		}

		#endregion
	}
}
