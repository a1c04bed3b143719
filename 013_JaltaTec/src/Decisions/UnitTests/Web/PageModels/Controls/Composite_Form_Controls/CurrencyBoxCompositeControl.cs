/*
 * Page model for a currency input on a web form that adds checks on its currency symbol and its
 * text alignment class to the number box control.
 */
using System;
using Decisions.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls
{
    public class CurrencyBoxCompositeControl : NumberBoxCompositeControl
    {
        public CurrencyBoxCompositeControl(BasePage page, string id) :
            base(page, id)
        {
        }
        
        public bool IsCurrencySymbolMatch(string currencySymbol)
        {
            // Compares the text of a MuiTypography-root element in the control layout exactly to
            // the symbol, waiting with a limit of 10.
            return ControlLayoutElement.FindElementSafeWithWait(By.ClassName("MuiTypography-root"), 10).Text == currencySymbol;
        }

        public bool AssertNumberAlignment(TorveNor.Design.Report.TextAlignment position)
        {
            // Lowercases the enum name into the class, so a value named Right checks for
            // "dp-currency-box--right".
            return TxtBox.HasClass("dp-currency-box--" + position.ToString().ToLower());
        }
    }
}
