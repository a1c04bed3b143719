/*
 * A designer part titled "View Flow" whose only setting is a CSS class. The class is chosen from
 * the CssClassList dropdown, and every assignment raises a property-changed notification.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using SilverUtil = NorbeTix.UI.Utilities;
using TorveNor.Design.Properties.Attributes;
using NorbeTix.UI.Controls;

namespace Welnotec.Designers.Common {
	public class ViewFlowButtonPart : SilverPart {
		public ViewFlowButtonPart() {
			Title = "View Flow";
		}
		private string cssClass;

		[WritableValue]
		[PropertyClassification( -5, "Css Class", new string[] { "View" })]
		[SelectStringEditor( "CssClassList", SelectStringEditorType.DropdownList, true)]
		public string CssClass{
			get { return cssClass; }
			set {
				cssClass = value;
				OnPropertyChanged( "CssClass");
			}
		}
	}
}
