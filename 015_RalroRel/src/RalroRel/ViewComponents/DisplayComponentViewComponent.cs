/*
 * Renders any form or page component by wrapping it in a SilverlightComponentModel and choosing a
 * view named after it. Container child wrappers are unwrapped recursively, and a missing parent
 * model is replaced by one holding the current user context. Optional layout properties from an
 * object, such as an anonymous type, reach the view as a case-insensitive dictionary in ViewData.
 * The typed generic model is used when it has a suitable constructor, the plain model otherwise.
 * GetViewName resolves the device-specific view path, and when that comes back empty
 * UnknownItemView is shown.
 */
using NorbeTix.UI.Forms;
using RalroRel.Areas.HtmlPage.Controllers;
using RalroRel.Helpers;
using RalroRel.Models;
using RalroRel.Overrides;
using RalroRel.Utilities;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Welnotec.Components.Page;
using Welnotec.Designers.Forms;
using Welnotec.Designers.Forms.Containers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Security.Principal;
using System.Threading.Tasks;


namespace RalroRel.ViewComponents
{
	public class DisplayComponentViewComponent : ViewComponent
	{
		private readonly ContextHolder contextHolder;
		private readonly UserSpecificCache userSpecificCache;
		private readonly IWebHostEnvironment env;
		private readonly PageController pageController;
		private readonly TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext;
		private readonly IHttpContextAccessor contextAccessor;
		private readonly DeviceUtilities deviceUtilities;
		public DisplayComponentViewComponent(ContextHolder contextHolder, UserSpecificCache userSpecificCache, IWebHostEnvironment env, PageController pageController,
			IHttpContextAccessor contextAccessor, DeviceUtilities deviceUtilities)
		{
			this.contextHolder = contextHolder;
			this.userSpecificCache = userSpecificCache;
			this.env = env;
			this.pageController = pageController;
			this.userContext = contextHolder.GetCurrentUserContext();
			this.contextAccessor = contextAccessor;
			this.deviceUtilities = deviceUtilities;
		}
		public async Task<IViewComponentResult> InvokeAsync(object component, SilverlightComponentModel parentModel, object layoutProperties = null, bool dontAppendMobileViewName = false, bool isDrillView = false)
		{
			if (component == null)
				return null;
			if (component is SilverContainerChildInfo)
			{
				// The recursive call passes only the child and parentModel, so layoutProperties,
				// dontAppendMobileViewName and isDrillView go back to their defaults for the
				// child.
				return await InvokeAsync(((SilverContainerChildInfo)component).Child, parentModel);
			}

			if (parentModel == null)
			{
				parentModel = new SilverlightComponentModel(null, null) { UserContext = contextHolder.GetCurrentUserContext() };
			}

			if (layoutProperties != null)
			{
				// accessing Properties via TypeDescriptor allows us to bypass the limitation of anonymous types not having designers
				PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(layoutProperties);
				if (properties.Count > 0)
				{
					var layoutPropertyValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

					foreach (PropertyDescriptor propertyDescriptor in properties)
					{
						object propertyValue = propertyDescriptor.GetValue(layoutProperties);
						// Names are compared ignoring case, so an object with properties "a" and
						// "A" makes Add throw.
						layoutPropertyValues.Add(propertyDescriptor.Name, propertyValue);
					}
					ViewData.Add("LayoutProperties", layoutPropertyValues);
				}
			}

			SilverlightComponentModel model;

			// For a component of type T this builds TypedSilverlightComponentModel<T> and looks
			// for a constructor taking the component and a parent model.
			var modelType = typeof(TypedSilverlightComponentModel<>).MakeGenericType(component.GetType());
			model = null;
			var ct = modelType.GetConstructor(new[] { component.GetType(), typeof(SilverlightComponentModel) });
			if (ct != null)
			{
				// we have an appropriate constructor....
				model = (SilverlightComponentModel)ct.Invoke(new object[] { component, parentModel });
			}
			else
			{
				// fallback to the existing style SilverlightComponentModel for older controls.
				model = new SilverlightComponentModel(component, parentModel);
			}
			if (!string.IsNullOrEmpty(GetViewName(component)))
			{
				ViewBag.IsDrillView = isDrillView;
				string controlName = GetViewName(component);

				// A model built from a parent without a user context gets the current one here,
				// before the view reads it.
				if (model.UserContext == null)
				{
					model.UserContext = contextHolder.GetCurrentUserContext();
				}
				return View(controlName, model);
			}
			return View("UnknownItemView.cshtml", model);
		}

		/// <summary>
		/// Form components supply their own MVCViewName; any other object uses its type name plus
		/// "View", e.g. type Label gives
		/// ~/Views/Shared/Components/DisplayComponent/LabelView.cshtml. That path goes through
		/// Helpers.GetView with the device utilities, and the result decides which view is used.
		/// </summary>
		public string GetViewName(object model)
		{
			var ControlName = model is SilverFormComponentBase silverFormComponent ? silverFormComponent.MVCViewName : $"{model.GetType().Name}View";
			var ControlPath = $"~/Views/Shared/Components/DisplayComponent/{ControlName}.cshtml";
			return Helpers.Helpers.GetView(deviceUtilities, ControlPath);
		}
	}
}
