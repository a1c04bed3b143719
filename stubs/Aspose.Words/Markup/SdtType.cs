// Stand-in for Aspose.Words (not served): the kinds of content control.
namespace Aspose.Words.Markup
{
	public enum SdtType
	{
		RichText,
		PlainText,
		Checkbox,
		Date,
		DropDownList,
		ComboBox,
		Picture
	}
}
