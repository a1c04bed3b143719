/*
 * Serves as the dynamic root of a theme for views. The member ColorOrGardient leads to brush
 * categories, and Fonts leads to font models. Both share this instance's ThemeData and
 * ThemeHelper, and the fonts model also gets this instance as parent, for resolving label
 * foregrounds.
 */
using System.Dynamic;
using System;
using TorveNor.ServiceLayer.Services.Theme;
using ZalvoVia.MVC.Host.Controllers;
using ThemeHelper = ZalvoVia.MVC.Host.Controllers.ThemeHelper;

namespace ZalvoVia.Mvc.Host.Models.Theme
{
    public class ThemeViewModel
        : DynamicObject
    {
        private ThemeData _themeData;
        ThemeHelper themeHelper;
        /// <summary>
        /// These member names must match exactly, including the spelling, because FontLabelModel
        /// looks up "ColorOrGardient" by that literal.
        /// </summary>
        const string color = "ColorOrGardient";
        const string font = "Fonts";
        public ThemeViewModel(ThemeData themeData, ThemeHelper themeHelper): this(themeData)
        {
            this.themeHelper = themeHelper;
        }
        public ThemeViewModel(ThemeData themeData)
        {
            if (themeData == null)
                throw new ArgumentNullException("themeData");

            _themeData = themeData;
        }

        /// <summary>
        /// Every other name falls back to DynamicObject, which leaves the member unresolved.
        /// </summary>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            switch (binder.Name)
            {
                case color:
                    result = new ThemeColorOrGradientViewModel(_themeData, themeHelper);
                    return true;
                case font:
                    result = new FontsViewModel(_themeData, themeHelper, this);
                    return true;
            }
            return base.TryGetMember(binder, out result);
        }
    }
}
