// Stand-in for Aspose.Words (not served): how a floating shape is placed and how text flows around it.
namespace Aspose.Words.Drawing
{
	public enum ShapeType
	{
		Image
	}

	// What the vertical position of a floating shape is measured from.
	public enum RelativeVerticalPosition
	{
		Margin,
		Page,
		Paragraph
	}

	public enum RelativeHorizontalPosition
	{
		Margin,
		Page,
		Column
	}

	// None places the shape at its Top offset instead of aligning it.
	public enum VerticalAlignment
	{
		None,
		Top,
		Center,
		Bottom
	}

	// None places the shape at its Left offset instead of aligning it.
	public enum HorizontalAlignment
	{
		None,
		Left,
		Center,
		Right
	}

	// Inline shapes stand in the text like a character; None floats the shape with no text wrapped around it.
	public enum WrapType
	{
		None,
		Inline
	}
}
