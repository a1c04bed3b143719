/*
 * Resolves font names used as dynamic members into font models for a theme. A lookup first
 * searches the theme's own fonts. If that fails, it loads the fonts fragment through ThemeHelper
 * once and searches the helper's extra fonts. A ThemeLabel becomes a FontLabelModel, which needs
 * the parent ThemeViewModel to resolve its foreground. Any other font becomes a FontModel.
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
    public class FontsViewModel : DynamicObject
    {
        private ThemeData _themeData;
        ThemeHelper themeHelper;
        ThemeViewModel _parent;
        /// <summary>
        /// Only this constructor sets themeHelper and _parent, which the fallback lookup and
        /// FontLabelModel depend on.
        /// </summary>
        public FontsViewModel(ThemeData themeData, ThemeHelper themeHelper, ThemeViewModel parent) : this(themeData)
        {
            this.themeHelper = themeHelper;
            _parent = parent;
        }
        public FontsViewModel(ThemeData themeData)
        {
            if (themeData == null)
                throw new ArgumentNullException("themeData");

            _themeData = themeData;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            // Names are compared with ordinal, case-sensitive equality, and the first match wins.
            var font = _themeData.Fonts.FirstOrDefault(b => string.Equals(b.Name, binder.Name));

            if (font == null)
            {
                // The fragment is loaded only when LoadedFragments is null or lacks Fonts, so
                // repeated misses do not reload it.
                if (themeHelper.LoadedFragments == null || !themeHelper.LoadedFragments.Contains(FragmentType.Fonts))
                {
                    themeHelper.LoadFragemtInThemeData(FragmentType.Fonts, _themeData);
                }

                // A null FontsInTheme is treated as an empty list, so the search yields null
                // instead of throwing.
                font = (themeHelper.FontsInTheme ?? new List<ThemeFont>())
                    .FirstOrDefault(b => string.Equals(b.Name, binder.Name));
            }

            if (font != null)
            {
                if (font is ThemeLabel)
                {
                    result = new FontLabelModel(font, _parent);
                    return true;
                }
                else
                {
                    result = new FontModel(font);
                    return true;
                }
            }
            else
            {
                // An unknown font still counts as a successful lookup, so the view gets null
                // rather than a binder exception.
                result = null;
                return true;
            }
        }
    }
}
