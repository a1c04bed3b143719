// Stand-in for Aspose.Words (not served): a block content control, of the kind its properties name.
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;
using W14 = DocumentFormat.OpenXml.Office2010.Word;

namespace Aspose.Words.Markup
{
	/// <summary>
	/// Wraps a block-level content control. Kinds other than the six it checks, such as groups,
	/// come back as RichText, where Aspose.Words reports their own SdtType.
	/// </summary>
	public class StructuredDocumentTag : Node
	{
		private readonly W.SdtBlock element;

		internal StructuredDocumentTag(W.SdtBlock element)
		{
			this.element = element;
		}

		public override NodeType NodeType
		{
			get { return NodeType.StructuredDocumentTag; }
		}

		internal override OpenXmlElement Element
		{
			get { return element; }
		}

		public SdtType SdtType
		{
			get
			{
				W.SdtProperties properties = element.SdtProperties;
				if (properties == null)
					return SdtType.RichText;
				if (properties.GetFirstChild<W14.SdtContentCheckBox>() != null)
					return SdtType.Checkbox;
				if (properties.GetFirstChild<W.SdtContentText>() != null)
					return SdtType.PlainText;
				if (properties.GetFirstChild<W.SdtContentDate>() != null)
					return SdtType.Date;
				if (properties.GetFirstChild<W.SdtContentDropDownList>() != null)
					return SdtType.DropDownList;
				if (properties.GetFirstChild<W.SdtContentComboBox>() != null)
					return SdtType.ComboBox;
				if (properties.GetFirstChild<W.SdtContentPicture>() != null)
					return SdtType.Picture;
				return SdtType.RichText;
			}
		}

		public override Node Clone(bool isCloneChildren)
		{
			return new StructuredDocumentTag((W.SdtBlock)element.CloneNode(isCloneChildren));
		}
	}
}
