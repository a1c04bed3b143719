/*
 * Data contract describing a folder for native mobile portal clients: its ID, name, pages, parent
 * folders and whether it has children.
 */
using System;
using System.Web;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.NativeMobilePortal
{
	[DataContract]
	public class NativePortalFolder
	{
		[DataMember]
		public NativePortalFolder[] ParentFolders { get; set; }

		[DataMember]
		public String FolderId { get; set; }
		[DataMember]
		public String FolderName { get; set; }

		[DataMember]
		public NativePortalPage[] Pages { get; set; }

		/// <summary>
		/// NativePortalService fills this from the folder's HasSubFolders value.
		/// </summary>
		[DataMember]
		public bool HasSubPages { get; set; }

		

	}
}
