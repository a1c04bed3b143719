/*
 * Represents one control within a category, whose dynamic members are brush property names. A
 * lookup first looks for a property brush among the control's brushes. If none is found, it tries
 * a nested control of the same name among the category brushes or fragment brushes. Finally it
 * tries a fragment brush with this category, control and property. A brush with a non-blank Color
 * becomes a ThemeColorBrushViewModel; otherwise it becomes a ThemeGradientBrushViewModel. Fragment
 * lookups load the brushes fragment through ThemeHelper only when it is not yet marked as loaded.
 */
using ZalvoVia.MVC.Host.Controllers;
using TorveNor.ServiceLayer.Services.Theme;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using ThemeHelper = ZalvoVia.MVC.Host.Controllers.ThemeHelper;

namespace ZalvoVia.Mvc.Host.Models.Theme
{
    public class ThemeControlViewModel : DynamicObject
    {
        private IEnumerable<ThemeBrush> _controlBrushes;
        private ThemeData _themeData;
        ThemeHelper themeHelper;
        /// <summary>
        /// category and control are the keys used to match fragment brushes; nested controls keep
        /// the same category.
        /// </summary>
        string category;
        string control;
        /// <summary>
        /// The full brush list of the enclosing category, searched when a member names a nested
        /// control.
        /// </summary>
        IEnumerable<ThemeBrush> _categoryBrushes;
        /// <summary>
        /// Only this constructor sets themeHelper, category, control and _categoryBrushes, which
        /// the fallback paths all dereference.
        /// </summary>
        public ThemeControlViewModel(
            IEnumerable<ThemeBrush> controlBrushes,
            IEnumerable<ThemeBrush> categoryBrush,
            ThemeData themeData,
            ThemeHelper themeHelper, string category, string control) : this(controlBrushes, themeData)
        {
            this.themeHelper = themeHelper;
            this.category = category;
            this.control = control;
            this._categoryBrushes = categoryBrush;
        }
        public ThemeControlViewModel(
            IEnumerable<ThemeBrush> controlBrushes, ThemeData themeData)
        {
            if (controlBrushes == null)
                throw new ArgumentNullException("themeBrushes");

            if (themeData == null)
                throw new ArgumentNullException("themeData");

            _controlBrushes = controlBrushes;
            _themeData = themeData;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            // Property names are compared ordinally, and the first brush with that Property wins.
            var brush = _controlBrushes.FirstOrDefault(
                b => string.Equals(b.Property, binder.Name));

            if (brush != null)
            {
                // A blank Color marks a gradient brush, whose Gradient name is resolved by the
                // gradient view model.
                if (!string.IsNullOrWhiteSpace(brush.Color))
                    result = new ThemeColorBrushViewModel(brush, _themeData, themeHelper);
                else
                    result = new ThemeGradientBrushViewModel(brush, _themeData);

                return true;
            }
            else
            {
                var subCatBrushes = GetSubCatBrushes(binder.Name);
                // GetSubCatBrushes never returns null, so Any() is safe here.
                if (subCatBrushes.Any())
                {
                    // The member name becomes the nested control, so its own fragment lookups
                    // match brushes with Control equal to that name.
                    result = new ThemeControlViewModel(subCatBrushes, _categoryBrushes, _themeData, themeHelper, category, binder.Name);
                    return true;
                }
                else
                {
                    var brushNotinTheme = GetBrushFromLoader(binder.Name);
                    if (brushNotinTheme != null)
                    {
                        if (!string.IsNullOrWhiteSpace(brushNotinTheme.Color))
                            result = new ThemeColorBrushViewModel(brushNotinTheme, _themeData, themeHelper);
                        else
                            result = new ThemeGradientBrushViewModel(brushNotinTheme, _themeData);

                        return true;
                    }
                    else
                        return base.TryGetMember(binder, out result);
                }
            }
        }

        /// <summary>
        /// Returns category brushes whose Control equals name. If there are none, it returns
        /// fragment brushes of this category with that control. The result may be empty but is
        /// never null.
        /// </summary>
        private IEnumerable<ThemeBrush> GetSubCatBrushes(string name)
        {
            var brushes = _categoryBrushes.Where(
                b => string.Equals(b.Control, name));

            if (!brushes.Any())
            {
                if (themeHelper.LoadedFragments == null || !themeHelper.LoadedFragments.Contains(FragmentType.Brushes))
                {
                    themeHelper.LoadFragemtInThemeData(FragmentType.Brushes, _themeData);
                }

                var checkInBrushes = themeHelper.BrushesNotInTheme != null && themeHelper.BrushesNotInTheme.Any();
                if (checkInBrushes)
                {
                    var brushesTheme = themeHelper.BrushesNotInTheme.Where(b => string.Equals(b.Category, category) && string.Equals(b.Control, name));
                    // Returned as a deferred query over BrushesNotInTheme; the caller's Any() and
                    // later enumerations each run it again.
                    return brushesTheme;
                }
            }

            return brushes;
        }

        /// <summary>
        /// Returns the first fragment brush matching category, control and property name, or null
        /// when none matches or no fragment brushes exist.
        /// </summary>
        private ThemeBrush GetBrushFromLoader(string name)
        {
            if (themeHelper.LoadedFragments == null || !themeHelper.LoadedFragments.Contains(FragmentType.Brushes))
            {
                themeHelper.LoadFragemtInThemeData(FragmentType.Brushes, _themeData);
            }
            var checkInBrushes = themeHelper.BrushesNotInTheme != null && themeHelper.BrushesNotInTheme.Any();
            if (checkInBrushes)
            {
                var brushesTheme = themeHelper.BrushesNotInTheme.FirstOrDefault(b => string.Equals(b.Category, category) && string.Equals(b.Control, control) && string.Equals(b.Property, name));
                if (brushesTheme != null)
                {
                    return brushesTheme;
                }
            }
            return null;
        }
    }
}
