using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.CoreSteps.Word
{
	/// <summary>
	/// Options in the InsertTextAtBookmarks step that allow replacement of bookmarks or 
	/// tokens in Word documents.
	/// </summary>
	[DataContract]
	public enum WordReplaceMode
	{
		/// <summary>
		/// Bookmarks will be replaced within the Word document.
		/// </summary>
		[EnumMember]
		Bookmark,

		/// <summary>
		/// Tokens will be replaced within the Word document.
		/// </summary>
		[EnumMember]
		Token
	}
}
