/*
 * Designer part holding one persisted CSS class picked through a string list named CssClassList;
 * its setter stores any value and raises the change even when the value is unchanged.
 */
using NorbeTix.UI.Controls;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Page;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using System;

namespace Welnotec.Designers.Common
{
	public class ViewFlowButtonPart : SilverPart
	{

		String cssClass;
		[WritableValue, PropertyClassification(-5, "Css Class", "View"), SelectStringEditor("CssClassList")]
		public String CssClass
		{
			get { return this.cssClass; }
			set
			{
				this.cssClass = value;
				this.OnPropertyChanged("CssClass");
			}
		}



	}
}
