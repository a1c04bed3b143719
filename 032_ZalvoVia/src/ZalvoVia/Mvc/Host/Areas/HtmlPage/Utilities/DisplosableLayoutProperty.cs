/*
 * Provides HtmlHelper extensions that manage layout properties for one request. LayoutProperty
 * places a dictionary in HttpContext.Items under a fixed key and returns a scope whose Dispose
 * puts back the earlier value, so nested using blocks stack. The Get and Render methods read
 * either that scoped dictionary alone or merged over ViewData["LayoutProperties"], and rendering
 * goes through html.RenderLayoutProperties. GetPositionFromLayoutProperties reads canvas left and
 * top values from the merged set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoVia;


namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities
{
    public static class DisplosableLayoutProperty
    {
        public const string DisposableLayoutPropertyKey = "__layout_properties__";

        /// <summary>
        /// The returned scope must be disposed, usually with using. Example: with outer scope A and
        /// inner scope B, the key holds B inside the inner block, A again after the inner block
        /// ends, and is removed after the outer one.
        /// </summary>
        public static IDisposable LayoutProperty(this HtmlHelper html, Dictionary<string, object> layoutProperties)
        {
            return new LayoutPropertyPrefixScope(html.ViewContext.HttpContext.Items, layoutProperties);
        }

        public static Dictionary<string, object> GetDisplosableLayoutProperties(this HtmlHelper html)
        {
            // Returns null when no scope is active or the entry is not a Dictionary<string,
            // object>.
            Dictionary<string, object> layoutProperties = html.ViewContext.HttpContext.Items[DisposableLayoutPropertyKey] as Dictionary<string, object>;
            return layoutProperties;
        }

        public static string RenderDisplosableLayoutProperties(this HtmlHelper html)
        {
            return html.RenderLayoutProperties(html.GetDisplosableLayoutProperties());
        }

        public static Dictionary<string, object> GetMergedLayoutProperties(this HtmlHelper html)
        {
            // A missing or differently typed ViewData entry becomes an empty dictionary.
            Dictionary<string, object> currentLayoutProperty = html.ViewContext.ViewData["LayoutProperties"] as Dictionary<string, object> ?? new Dictionary<string, object>();
            Dictionary<string, object> disposeLayoutProperties = html.GetDisplosableLayoutProperties();
            // Example: ViewData {x:1, y:2} with scope {y:3} gives {x:1, y:3}. ToDictionary builds
            // a new dictionary, so neither source is changed; without a scope, the ViewData
            // dictionary itself is returned.
            if (disposeLayoutProperties != null)
            {
                // When ViewData and the scope share a key, the scoped value is used.
                currentLayoutProperty = currentLayoutProperty.Where(k => !disposeLayoutProperties.ContainsKey(k.Key)).Concat(disposeLayoutProperties).ToDictionary(k => k.Key, v => v.Value);
            }
            return currentLayoutProperty;
        }

        public static string RenderMergedLayoutProperties(this HtmlHelper html)
        {
            return html.RenderLayoutProperties(html.GetMergedLayoutProperties());
        }

        /// <summary>
        /// This method will return a position based on the left and top provided from layout
        /// </summary>
        /// <returns>Tuple if left and top is provided from the view. Null if not provided.</returns>
        public static Tuple<double, double> GetPositionFromLayoutProperties(this HtmlHelper html)
        {
            double? left = null, top = null;
            var layoutProperties = html.GetMergedLayoutProperties();
            if (layoutProperties != null)
            {
                foreach (var layoutProperty in layoutProperties)
                {
                    if (layoutProperty.Value != null)
                    {
                        if (layoutProperty.Key == "canvas_child_info_top")
                        {
                            top = Convert.ToDouble(layoutProperty.Value);
                        }

                        if (layoutProperty.Key == "canvas_child_info_left")
                        {
                            left = Convert.ToDouble(layoutProperty.Value);
                        }
                    }
                }
            }
            // Both values are required. Example: left 10 with no top gives null.
            return (left.HasValue && top.HasValue) ? new Tuple<double, double>(left.Value, top.Value) : null;
        }

        private class LayoutPropertyPrefixScope : IDisposable
        {
            private IDictionary _items;
            Dictionary<string, object> oldLayoutProperty;

            public LayoutPropertyPrefixScope(IDictionary items, Dictionary<string, object> layoutProperties)
            {
                _items = items;
                // Records what the key held before, which is null when it was empty or held
                // another type.
                oldLayoutProperty = items[DisposableLayoutPropertyKey] as Dictionary<string, object>;

                items[DisposableLayoutPropertyKey] = layoutProperties;
            }

            public void Dispose()
            {
                // The earlier dictionary is put back; otherwise the key is removed, even if it
                // held a value of some other type before.
                if (oldLayoutProperty != null)
                {
                    _items[DisposableLayoutPropertyKey] = oldLayoutProperty;
                }
                else
                {
                    _items.Remove(DisposableLayoutPropertyKey);
                }
            }
        }
    }
}
