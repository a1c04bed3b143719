using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace RalroRel.Utilities
{
    /// <summary>
    /// Extension helpers that let a view push layout properties into the request's
    /// HttpContext.Items for the length of a using block, and read them back merged with ViewData.
    /// </summary>
    public static class DisplosableLayoutProperty
    {
        public const string DisposableLayoutPropertyKey = "__layout_properties__";
        
        /// <summary>
        /// The returned scope must be disposed, because disposing it is what restores the outer
        /// value. Nested using blocks therefore stack: the innermost dictionary wins until its
        /// scope ends.
        /// </summary>
        public static IDisposable LayoutProperty(this IHtmlHelper html,
            Dictionary<string, object> layoutProperties)
        {
            return new LayoutPropertyPrefixScope(html.ViewContext.HttpContext.Items, layoutProperties);
        }

        private class LayoutPropertyPrefixScope : IDisposable
        {
            private IDictionary<object, object> _items;
            private Dictionary<string, object> oldLayoutProperty;

            public LayoutPropertyPrefixScope(IDictionary<object, object> items, Dictionary<string, object> layoutProperties)
            {
                _items = items;

                // TryGetValue leaves oldValue null when the key is absent. A stored value that is
                // not a Dictionary<string, object> is also treated as absent, and on dispose the
                // key is removed rather than restored.
                items.TryGetValue(DisposableLayoutPropertyKey, out var oldValue);
                oldLayoutProperty = oldValue as Dictionary<string, object>;
                items[DisposableLayoutPropertyKey] = layoutProperties;
            }

            public void Dispose()
            {
                // A null saved value means no outer scope existed, so the key is removed to leave
                // Items as it was before this scope began.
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

        public static Dictionary<string, object> GetDisplosableLayoutProperties(this IHtmlHelper html)
        {
            // Returns null when no scope is open or the stored value is of another type.
            return html.ViewContext.HttpContext.Items[DisposableLayoutPropertyKey] as Dictionary<string, object>;
        }

        public static string RenderDisplosableLayoutProperties(this IHtmlHelper html)
        {
            return html.RenderLayoutProperties(html.GetDisplosableLayoutProperties());
        }

        public static Dictionary<string, object> GetMergedLayoutProperties(this IHtmlHelper html)
        {
            Dictionary<string, object> layoutProperties = 
                (html.ViewContext.ViewData["LayoutProperties"] as Dictionary<string, object>) 
                ?? new Dictionary<string, object>();

            var displosableLayoutProperties = html.GetDisplosableLayoutProperties();
            if (displosableLayoutProperties != null)
            {
                // When both sources hold the same key, the scoped property overrides the
                // ViewData entry with the same key.
                layoutProperties = layoutProperties
                    .Concat(displosableLayoutProperties)
                    .GroupBy(k => k.Key)
                    .ToDictionary(g => g.Key, g => g.Last().Value);
            }

            return layoutProperties;
        }

        public static string RenderMergedLayoutProperties(this IHtmlHelper html)
        {
            return html.RenderLayoutProperties(html.GetMergedLayoutProperties());
        }
        
        public static Tuple<double, double> GetPositionFromLayoutProperties(this IHtmlHelper html)
        {
            double? top = null;
            double? left = null;
            var li = html.GetMergedLayoutProperties();

            if (li != null)
            {
                foreach (var v in li)
                    if (v.Value != null)
                        if (v.Key == "canvas_child_info_top")
                            top = Convert.ToDouble(v.Value);
                        else if (v.Key == "canvas_child_info_left")
                            left = Convert.ToDouble(v.Value);
            }

            if (!left.HasValue || !top.HasValue)
                return null;
            return new Tuple<double, double>(left.Value, top.Value);
        }
    }
}
