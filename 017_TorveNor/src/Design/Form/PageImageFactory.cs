using System;
using System.Collections.Generic;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Image;

namespace TorveNor.Design.Form
{
	public sealed class PageImageFactory : BaseImageFactory
	{
		private ElementType elementType = ElementType.PageElement;

		/// <summary>
		/// Defaults to page elements, so the full set of four entries is offered unless a print
		/// template type is passed.
		/// </summary>
		public PageImageFactory(ElementType elementType = ElementType.PageElement)
			: base("SHARED IMAGES FOLDER")
		{
			this.elementType = elementType;
		}

		protected override FormToolboxInformation[] CreateImageLinks(string imageId, string[] nodes, string currentFolderId)
		{
			// Every entry carries the image id under "sharedImageId", so the placed control knows
			// which shared image to show.
			List<DataPair> dataPairs = new List<DataPair>();
			dataPairs.Add(new DataPair("sharedImageId", imageId));
			// Null nodes give an empty namespace; ["A","B"] gives "A.B", the toolbox path the
			// entries are grouped under.
			string namespaceAsString = string.Join(".", nodes ?? new string[0]);

			//These are the actions for which we are creating image toolbox. Take care when adding other actions because most of them are extremely situationally  
			//specific and code won't know how to configure them. So feel free to add just those which you can be sure that can be configured without previous knowledge and decission points.
			//Or add only default action and not add this method at all
			string openImageButton = "Welnotec.Components.Page.ActionButtons.RunReportButton, welnotec.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
			// These are assembly-qualified type names; renaming the type or assembly stops the
			// lookups below from matching.
			string runFlowButton = "Welnotec.Components.Page.ActionButtons.RunFlowButton, welnotec.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
			string openUrl = "Welnotec.Components.Page.OpenURL, welnotec.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
			string defaultSdForm = "Welnotec.Components.Page.ImagePart, welnotec.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";

			// Fetched before the branch because the plain image entry is offered for both element
			// types.
			var defaultInfo = FormToolboxImageInfo.GetFormControlImageInfo(defaultSdForm);

			// Print page templates only get the plain image, since the button entries are left out
			// of that list.
			if (elementType == ElementType.PrintPageTemplateElement)
			{
				return new FormToolboxInformation[]
				{
					new FormToolboxInformation("As Image", namespaceAsString, defaultSdForm, string.Empty, defaultInfo.Item1, defaultInfo.Item2) { ConfigurationData = dataPairs.ToArray() },
				};
			}

			// Icon info for the button types is looked up only when those entries are built.
			var openImageButtonInfo = FormToolboxImageInfo.GetFormControlImageInfo(openImageButton);
			var runFlowInfo = FormToolboxImageInfo.GetFormControlImageInfo(runFlowButton);
			var openUrlInfo = FormToolboxImageInfo.GetFormControlImageInfo(openUrl);

			return new FormToolboxInformation[]
			{
				new FormToolboxInformation("As Run Report", namespaceAsString, openImageButton, string.Empty, openImageButtonInfo.Item1, openImageButtonInfo.Item2) { ConfigurationData = dataPairs.ToArray() },
				new FormToolboxInformation("As Run Flow", namespaceAsString, runFlowButton, string.Empty, runFlowInfo.Item1, runFlowInfo.Item2) { ConfigurationData = dataPairs.ToArray() },
				new FormToolboxInformation("As Open URL Image Button", namespaceAsString, openUrl, string.Empty, openUrlInfo.Item1, openUrlInfo.Item2) { ConfigurationData = dataPairs.ToArray() },
				new FormToolboxInformation("As Image", namespaceAsString, defaultSdForm, string.Empty, defaultInfo.Item1, defaultInfo.Item2) { ConfigurationData = dataPairs.ToArray() },
			};
		}
	}
}
