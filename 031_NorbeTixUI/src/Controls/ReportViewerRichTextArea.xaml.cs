/*
 * Once the control has loaded, takes the report item's HTML from DataContext as a string, cuts it
 * down to its first three closed paragraphs and loads it into ItemRichText. It then picks a blurb
 * or output style according to IsBlurb.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls.RichText;
using NorbeTix.UI.Themes;
using TorveNor;
using TorveNor.Utilities;

namespace NorbeTix.UI.Controls
{
    public partial class ReportViewerRichTextArea : UserControl
    {
        public ReportViewerRichTextArea()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ReportViewerRichTextArea_Loaded);
        }
		public bool IsBlurb { get; set; }
		public bool ShowFirstLine { get; set; }

		void ReportViewerRichTextArea_Loaded(object sender, RoutedEventArgs e)
		{
			//Limit to the first three paragraphs
			if (this.DataContext != null && !string.IsNullOrEmpty(this.DataContext as string))
			{
				string html = this.DataContext as string;
				if (html != null)
				{
					// Splitting on <p> drops that tag, so it is put back on each chunk that is
					// kept. Chunks without </p>, such as text before the first paragraph, are
					// skipped. For "x<p>a</p><p>b</p>" the result is "<p>a</p><p>b</p>" with no
					// ellipsis, since only two paragraphs close.
					string[] paragraphChunks = html.Split(new string[]{"<p>"}, StringSplitOptions.RemoveEmptyEntries);
					string firstParagraphsHtml = string.Empty;
					int counter = 0;
					for(int i = 0; i < paragraphChunks.Length; i++)
					{
						if (paragraphChunks[i].Contains("</p>"))
						{
							counter++;
							firstParagraphsHtml = firstParagraphsHtml + "<p>" + paragraphChunks[i];
							if (counter == 3)
							{ //Add the elipsis             
								// The ellipsis goes just before the last </span>, and only when
								// that tag appears after the first character.
								int lastElementIndex = firstParagraphsHtml.LastIndexOf("</span>");
								if (lastElementIndex > 0)
									firstParagraphsHtml = firstParagraphsHtml.Insert(lastElementIndex, "...");
								break;
							}
						}
					}
					
					firstParagraphsHtml = StringUtils.CleanupHtml(firstParagraphsHtml);

					RichAreaUtils.LoadBlockCollectionFromXml(ItemRichText, firstParagraphsHtml);
				}

				
			}

			// The style is applied even when there was no text to load.
			if (this.IsBlurb)
			{
				ThemeManager.SetStyleKey(ItemRichText, "ReportViewerBlurbItemRichText");
			}
			else
			{
				ThemeManager.SetStyleKey(ItemRichText, "ReportViewerOutputItemRichText");
			}
		}
    }
   
}
