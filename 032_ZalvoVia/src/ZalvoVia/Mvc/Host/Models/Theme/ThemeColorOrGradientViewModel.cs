/*
 * Exposes each brush category of a theme as a dynamic member. A lookup gathers every brush whose
 * category is the member name or starts with it plus a dot. That set is wrapped in a
 * ThemeCategoryCollectionViewModel sharing the same ThemeHelper.
 */
using ZalvoVia.MVC.Host.Controllers;
using TorveNor.ServiceLayer.Services.Theme;
using System;
using System.Dynamic;
using System.Linq;
using ThemeHelper = ZalvoVia.MVC.Host.Controllers.ThemeHelper;

namespace ZalvoVia.Mvc.Host.Models.Theme
{
    public class ThemeColorOrGradientViewModel : DynamicObject
    {
        private ThemeData _themeData;
        ThemeHelper themeHelper;
        public ThemeColorOrGradientViewModel(ThemeData themeData, ThemeHelper themeHelper)
            : this(themeData)
        {
            this.themeHelper = themeHelper;
        }
        public ThemeColorOrGradientViewModel(ThemeData themeData)
        {
            if (themeData == null)
                throw new ArgumentNullException("themeData");

            _themeData = themeData;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            // The trailing dot keeps prefix matches to real subcategories: "Buttons" matches
            // "Buttons.Primary" but not "ButtonsBar".
            var subCategoryId = string.Format("{0}.", binder.Name);

            // StartsWith is called whenever equality fails, so every brush Category must be
            // non-null.
            var brushes = _themeData.Brushes.Where(b =>
                string.Equals(b.Category, binder.Name) || b.Category.StartsWith(subCategoryId));

            if (brushes.Any())
            {
                result = new ThemeCategoryCollectionViewModel(binder.Name, brushes, _themeData, themeHelper);
                return true;
            }
            else
                return base.TryGetMember(binder, out result);
        }
    }
}
