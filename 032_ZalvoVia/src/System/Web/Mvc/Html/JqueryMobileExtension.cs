using System;
using System.Collections.Generic;
using System.Web.Mvc;
using System.Linq.Expressions;

namespace System.Web.Mvc.Html
{
	/// <summary>
	/// MVC helper that renders a bool property as a two-option select for a mobile flip switch.
	/// </summary>
	public static class JqueryMobileExtension
	{
		/// <summary>
		/// Creates default traditional toggle switch in JQuery Mobile using select/option
		/// </summary>
		/// <remarks>
		/// Consumer is responsible for creating javascript and css file reference to jquery mobile as well as including correct
		/// logic to parse index page and apply *data-role="fieldcontain"* and *type="flipswitch"* for mobile skin
		/// </remarks>
		public static MvcHtmlString FlipSwitchFor<TModel, TProperty>(
		this HtmlHelper<TModel> htmlHelper,
		Expression<Func<TModel, TProperty>> expression,
		object htmlAttributes,
		string trueText = "ON",
		string falseText = "OFF")
		{
			ModelMetadata metadata = ModelMetadata.FromLambdaExpression<TModel, TProperty>(expression, htmlHelper.ViewData);
			// A null model value shows as the false option. A non-bool model makes the cast throw.
			var value = (bool)(metadata.Model ?? false);
			
			// The false option comes first; the option values must stay "False" and "True" so
			// model binding parses them back to bool.
			List<SelectListItem> options = new List<SelectListItem>
			{ 
				new SelectListItem() { Text = falseText, Value = "False", Selected = !value},
				new SelectListItem() { Text = trueText, Value = "True", Selected = value }
			};
		   
			return htmlHelper.DropDownListFor(expression, options, htmlAttributes);
		}
	}
}
