/*
 * Numeric view of the string-array editor: each line is parsed with double.Parse on read, and each
 * number is written as its ToString text.
 */
using System.Linq;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;

public class NumericArrayEditor : StringArrayEditor {
    public NumericArrayEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }

    public new double[] Text {
        get => base.Text.Select(s => double.Parse(s)).ToArray();
        set => SetValue(value.Select(s => s.ToString()).ToArray());
    }

    public bool HasExpectedValues(double[] values, int timeout = 5) {
        bool result = false;
        // result keeps the last comparison, so false means the values never matched before the
        // timeout.
        WaitUntil(() => result = Text.SequenceEqual(values), TimeSpan.FromSeconds(timeout));
        return result;
    }
}
