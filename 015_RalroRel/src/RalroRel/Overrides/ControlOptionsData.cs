using System.Collections.Generic;
using System.Reflection;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using RalroRel.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Welnotec.Components;
using Welnotec.Designers.Forms.Containers;
using TorveNor.Utilities;
using TorveNor.Utilities.JSONConverters;
using Microsoft.AspNetCore.Mvc.ViewFeatures;

namespace RalroRel.Overrides
{
    public class ControlOptionsData
    {
        /// <summary>
        /// Builds the JSON options a form control needs on the client. Model.Component must be a
        /// SilverFormComponentBase, or the cast yields null and the first property access throws.
        /// </summary>
        public static string LoadControlClientOptions(SilverlightComponentModel model, HtmlHelper html = null)
        {
            var component = model.Component as NorbeTix.UI.Forms.SilverFormComponentBase;

            var options = new Dictionary<string, object>();
            options["controlTypeName"] = component.GetType().Name;
            options["componentId"] = component.ComponentId;
            options["componentName"] = component.ComponentName;
            options["initiallyEnabled"] = model.InitiallyEnabled;
            options["initiallyVisible"] = model.InitiallyVisible;
            options["hostType"] = model.IsForm ? "form" : "page";
            options["keyTriggers"] = component.KeyTriggers;
            options["isInDesignMode"] = model.IsInDesignMode;
            options["isViewOnlyMode"] = model.IsViewOnlyMode;

            // Design mode is copied onto the component before the attribute scan, so properties
            // read during that scan see the current mode.
            component.IsInDesignMode = model.IsInDesignMode;

            // Attribute values are written after the fixed keys, so a [ClientOption] property with
            // a matching camel-cased name overwrites them.
            FillClientOptionsByAttribute(options, component);
            if (html != null)
            {
                var layoutProperties = html.GetPositionFromLayoutProperties();
                if (layoutProperties != null)
                {
                    // Add throws if a [ClientOption] property already produced a "left" or "top"
                    // key.
                    options.Add("left", layoutProperties.Item1);
                    options.Add("top", layoutProperties.Item2);
                }
            }
            // Add page
            if (model.ParentContainer != null && model.ParentContainer is SilverFormComponentBase &&
                model.IsPage)
                options["parentId"] = ((IFormComponent)model.ParentContainer).ComponentId;


            FillContainerClientOptions(options, component);

            // Camel-case naming also applies to nested objects. Images are serialized through
            // ImageInfoConverter.
            var serializationSettings = new JsonSerializerSettings();
            
            serializationSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();
            serializationSettings.Converters.Add(new ImageInfoConverter());
            return JsonConvert.SerializeObject(options, serializationSettings);
        }

        public static void FillClientOptionsByAttribute(Dictionary<string, object> options, SilverFormComponentBase control)
        {
            foreach (PropertyInfo pi in control.GetType().GetProperties())
            {
                // Every public property marked [ClientOption] is copied under its camel-cased
                // name, for example FontSize becomes fontSize.
                if (pi.GetCustomAttribute(typeof(ClientOptionAttribute)) != null)
                {
                    if(pi.PropertyType == typeof(LabelAttributes))
                    {
                       // A null LabelAttributes value is passed straight to
                       // GetFontStyleFromLabelAttribute.
                       options[ToJavaScriptCamelCase(pi.Name)] = (pi.GetValue(control) as LabelAttributes).GetFontStyleFromLabelAttribute();                    
                    }
                    else
                    {
                        options[ToJavaScriptCamelCase(pi.Name)] = pi.GetValue(control);
                    }
                }
            }
        }
        private static string ToJavaScriptCamelCase(string stringToConvert)
        {
            // Only the first character is lowered, so "URLPath" becomes "uRLPath". An empty name
            // throws.
            return char.ToLowerInvariant(stringToConvert[0]) + stringToConvert.Substring(1);
        }

        private static void FillContainerClientOptions(Dictionary<string, object> options, NorbeTix.UI.Forms.SilverFormComponentBase control)
        {
            var controlContainer = control as SilverContainerBase;
            if (controlContainer != null)
            {
                var img = controlContainer.BackgroundImage;
            }
            var tabContainer = control as SilverTabContainer;
            if (tabContainer != null)
            {
                var tabPages = tabContainer.Pages;
                if( tabPages != null)
                {
                    for (int i = 0; i < tabPages.Length; i++)
                    {
                        // Tab headers are translated in place on the component, so the component
                        // itself is changed, not just the options.
                        tabPages[i].Header = TranslationServiceHelper.GetMyTranslatedText(tabPages[i].Header);
                    }
                }
            }
        }       
    }
}
