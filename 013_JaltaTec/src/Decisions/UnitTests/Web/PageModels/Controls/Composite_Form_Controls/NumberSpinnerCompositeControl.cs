/*
 * Page object for a number spinner that adds the number of decimal places in its current value.
 */
using OpenQA.Selenium;

using JaltaTec.UnitTests.Web;

using System;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls
{
    public class NumberSpinnerCompositeControl : NumberBoxCompositeControl
    {
        public NumberSpinnerCompositeControl(BasePage page, string id) : base(page, id)
        { }

        public int DecimalCount
        {
            get
            {
                // A decimal's fourth GetBits word holds the scale in bits 16–23, which is byte 2
                // on little-endian platforms; 1.250m gives 3, since trailing zeros are kept.
                return BitConverter.GetBytes(decimal.GetBits(ValueAsDecimal)[3])[2];
            }
        }
    }
}
