/*
 * Builds the name-to-value dictionary of client options that a form control is rendered with.
 * LoadControlClientOptions first writes fixed identity and state entries from the model and its
 * component. It then adds every public property marked with ClientOptionAttribute under a
 * camel-cased key, then the layout position and parent id when they exist, and last the
 * container-specific entries. The call also changes the component: it copies the design-mode flag
 * onto it and, for tab containers, replaces each page header with its translated text.
 */
using NorbeTix.UI.Core;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Utilities.Themes;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Exceptions;
using TorveNor.Utilities;
using Welnotec.Designers.Forms.Containers;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Reflection;
using System.Web.Mvc;

namespace Welnotec.Components
{
    public class ControlOptionsData
    {
        public static Dictionary<string, object> LoadControlClientOptions(SilverlightComponentModel model, HtmlHelper html = null)
        {
            // model.Component must be a SilverFormComponentBase; for any other type the cast
            // yields null and the next line throws NullReferenceException.
            SilverFormComponentBase control = model.Component as SilverFormComponentBase;
            Dictionary<string, object> options = new Dictionary<string, object>();
            options["controlTypeName"] = control.GetType().Name;
            options["componentId"] = control.ComponentId;
            options["componentName"] = control.ComponentName;
            options["initiallyEnabled"] = model.InitiallyEnabled;
            options["initiallyVisible"] = model.InitiallyVisible;
            options["hostType"] = model.IsForm ? "form" : "page";
            options["keyTriggers"] = control.KeyTriggers;
            options["isInDesignMode"] = model.IsInDesignMode;
            // This is set before the attribute pass below reads the control's properties.
            control.IsInDesignMode = model.IsInDesignMode;

            // The attribute pass writes with the indexer, so a marked property whose camel-cased
            // name matches a key above replaces that entry; a property named ComponentId, for
            // example, would become componentId.
            FillClientOptionsByAttribute(options, control);

            if (html != null)
            {
                // Item1 becomes left and Item2 becomes top; with no helper or no position, no
                // coordinates are sent.
                Tuple<double, double> pos = DisplosableLayoutProperty.GetPositionFromLayoutProperties(html);
                if (pos != null)
                {
                    // The keys left, top, parentId and backgroundImageSrc are added with Add,
                    // which throws ArgumentException on an existing key, so no client-option
                    // property may camel-case to one of these names.
                    options.Add("left", pos.Item1);
                    options.Add("top", pos.Item2);
                }
            }
            if (model.ParentContainer != null)
            {
                // A parent that is not a SilverFormComponentBase adds no parentId entry.
                if (model.ParentContainer is SilverFormComponentBase) options.Add("parentId", ((SilverFormComponentBase)model.ParentContainer).ComponentId);
            }

            FillContainerClientOptions(options, control);
            
            return options;
        }

        private static void FillClientOptionsByAttribute(Dictionary<string, object> options, SilverFormComponentBase control)
        {
            // Type.GetProperties without flags returns the public properties, inherited ones
            // included.
            foreach (var property in control.GetType().GetProperties())
            {
                if(property.GetCustomAttribute(typeof(ClientOptionAttribute)) != null)
                {
                    if (property.PropertyType == typeof(LabelAttributes))
                    {
                        // Label attributes are sent as the font-style value derived from them, not
                        // as the object itself.
                        options[ToJavaScriptCamelCase(property.Name)] = (property.GetValue(control) as LabelAttributes).GetFontStyleFromLabelAttribute();                        
                    }
                    else
                    {
                        options[ToJavaScriptCamelCase(property.Name)] = property.GetValue(control);
                    }
                    
                }
            }
        }

        private static string ToJavaScriptCamelCase(string stringToConvert)
        {
            // Only the first character is lowered: TextCssClass gives textCssClass, and URL gives
            // uRL.
            return char.ToLowerInvariant(stringToConvert[0]) + stringToConvert.Substring(1);
        }

        private static void FillContainerClientOptions(Dictionary<string, object> options, SilverFormComponentBase control)
        {
             SilverContainerBase silverContainerComponent = control as SilverContainerBase;
            if (silverContainerComponent != null)
            {
                if(silverContainerComponent.BackgroundImage!=null)
                {
                    try
                    {
                        // An empty URL is left out. A failure while building the image URL is
                        // logged as a warning and the option is omitted, so option building
                        // carries on.
                        string url = silverContainerComponent.BackgroundImage.GetImage();
                        if (!String.IsNullOrEmpty(url))
                        {
                            options.Add("backgroundImageSrc", url);
                        }
                    }
                    catch (Exception ex)
                    {
                        new Log(typeof(ControlOptionsData)).Warn("Failed to generate image url: " + ex.Message);
                    }
                }
            }
            
            SilverTabContainer tabControlComponent = control as SilverTabContainer;
            if (tabControlComponent != null)
            {
                if (tabControlComponent.Pages != null)
                {
                    for(int i=0;i<tabControlComponent.Pages.Length;i++)
                    {
                        // Each header is overwritten in place with its translation, so the
                        // component keeps the translated text after this call.
                        tabControlComponent.Pages[i].Header = TranslationServiceHelper.GetMyTranslatedText(tabControlComponent.Pages[i].Header);
                    }
                }
            }
        }
        
    }
}
