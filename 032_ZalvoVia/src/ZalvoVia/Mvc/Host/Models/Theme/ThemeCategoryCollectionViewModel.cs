/*
 * Represents one brush category, or a dotted subcategory, whose members are control names. A
 * member lookup becomes one of two things. It becomes a ThemeControlViewModel when brushes for
 * that control are found. It becomes a nested ThemeCategoryCollectionViewModel named
 * "Category.Name" when only subcategory brushes exist. Brushes are taken first from the category's
 * own list and then from ThemeHelper's fragment brushes, loaded on demand. The isSubcat flag
 * carries the subcategory decision from GetBrushes back to TryGetMember.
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
    public class ThemeCategoryCollectionViewModel
        : DynamicObject
    {
        private string _categoryName;
        /// <summary>
        /// When built by ThemeColorOrGradientViewModel, this list also holds brushes of dotted
        /// subcategories, which the subcategory search below relies on.
        /// </summary>
        private IEnumerable<ThemeBrush> _categoryBrushes;
        private ThemeData _themeData;
        ThemeHelper themeHelper;

        /// <summary>
        /// themeHelper is set only here, and GetBrushes dereferences it whenever the direct search
        /// misses.
        /// </summary>
        public ThemeCategoryCollectionViewModel(
            string categoryName, IEnumerable<ThemeBrush> categoryBrushes, ThemeData themeData, ThemeHelper themeHelper) : this(categoryName, categoryBrushes, themeData)
        {
            this.themeHelper = themeHelper;
        }

        public ThemeCategoryCollectionViewModel(
            string categoryName, IEnumerable<ThemeBrush> categoryBrushes, ThemeData themeData)
        {
            if (string.IsNullOrWhiteSpace(categoryName))
                throw new ArgumentNullException("categoryName");

            if (categoryBrushes == null)
                throw new ArgumentNullException("themeBrushes");

            if (themeData == null)
                throw new ArgumentNullException("themeData");

            _categoryName = categoryName;
            _categoryBrushes = categoryBrushes;
            _themeData = themeData;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            var isSubcat = false;
            var brushes = GetBrushes(binder.Name, ref isSubcat);

            // The subcategory check comes first, because GetBrushes sets isSubcat only when it
            // returned subcategory items.
            if (isSubcat)
            {
                // For category "Buttons" and member "Primary", this nests a collection named
                // "Buttons.Primary".
                var subcatName = string.Format("{0}.{1}", this._categoryName, binder.Name);
                result = new ThemeCategoryCollectionViewModel(subcatName, brushes, _themeData, themeHelper);
                return true;
            }
            else if (brushes != null && brushes.Any())
            {
                result = new ThemeControlViewModel(brushes, _categoryBrushes, _themeData, themeHelper, _categoryName, binder.Name);
                return true;
            }
            else
                return base.TryGetMember(binder, out result);
        }

        /// <summary>
        /// Search order: category brushes whose Control matches; then fragment brushes with this
        /// category and control; then category brushes in subcategory "Category.name"; then
        /// fragment brushes in that subcategory. The last two set isSubcat. Returns null when all
        /// four miss.
        /// </summary>
        private IEnumerable<ThemeBrush> GetBrushes(string name, ref bool isSubcat)
        {
            string subCategoryName;
            var brushes =
            _categoryBrushes.Where(b => string.Equals(b.Control, name));

            if (brushes.Any())
            {
                // Returned as a deferred query over _categoryBrushes rather than a copy.
                return brushes;
            }
            else
            {
                // Loads the brushes fragment only if it is not already marked as loaded.
                if (themeHelper.LoadedFragments == null || !themeHelper.LoadedFragments.Contains(FragmentType.Brushes))
                {
                    themeHelper.LoadFragemtInThemeData(FragmentType.Brushes, _themeData);
                }
                subCategoryName = string.Format("{0}.{1}", _categoryName, name);
                // Computed once and reused in the subcategory branch, to avoid enumerating
                // BrushesNotInTheme twice.
                var checkInBrushes = themeHelper.BrushesNotInTheme != null && themeHelper.BrushesNotInTheme.Any();
                if (checkInBrushes)
                {
                    var brushesTheme = themeHelper.BrushesNotInTheme.Where(b => string.Equals(b.Category, _categoryName) && string.Equals(b.Control, name));
                    if (brushesTheme.Any())
                    {
                        return brushesTheme.ToList();
                    }
                }
                // Example: category "Buttons" and name "Primary" match brushes whose Category is
                // exactly "Buttons.Primary".
                var subCatitems = _categoryBrushes.Where(b => string.Equals(b.Category, subCategoryName));

                if (subCatitems.Any())
                {
                    isSubcat = true;
                    return subCatitems.ToList();
                }
                else
                {
                    if (checkInBrushes)
                    {
                        var subcatforFragementItems = themeHelper.BrushesNotInTheme.Where(b => string.Equals(b.Category, subCategoryName));
                        if (subcatforFragementItems.Any())
                        {
                            isSubcat = true;
                            return subcatforFragementItems.ToList();
                        }
                    }
                    return null;
                }
            }
        }
    }
}
