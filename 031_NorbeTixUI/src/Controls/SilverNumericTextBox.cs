/*
 * Keeps a text box's content numeric in a chosen culture. Each text change filters out characters
 * that cannot be part of a number, parses the result, optionally clamps it to Minimum and Maximum,
 * and reformats. Text is rewritten only while the box is unfocused, using the culture's "N"
 * format. IsValueSet controls whether an unfocused box shows a number or stays empty. Value is
 * parsed from Text on each read, and GetRealValue overwrites decimalValue as a side effect of
 * every parse.
 */
using System;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace NorbeTix.UI.Controls
{
    public class SilverNumericTextBox : SilverFormTextBox
    {
        /// <summary>
        /// While this is true, UpdateDisplayedText leaves Text untouched.
        /// </summary>
        private bool isFocused;
        /// <summary>
        /// This is updated both by the Value setter and by every GetRealValue call, so it tracks
        /// the most recent parse.
        /// </summary>
        private decimal decimalValue;
        private CultureInfo culture;
        /// <summary>
        /// While this is false, an unfocused box shows empty text rather than 0.
        /// </summary>
        private bool isValueSet = false;
        /// <summary>
        /// This is the text after the last parse that succeeded. When filtered input still fails to
        /// parse, its value is restored.
        /// </summary>
        private string lastCorrectText;
        private bool useMinMax;
        /// <summary>
        /// Minimum and maximum are used only when UseMinMax is true. They are cast to decimal
        /// during clamping, and a double beyond decimal's range throws OverflowException at that
        /// cast.
        /// </summary>
        private double? minimum;
        private double? maximum;
        private decimal initialValue;
        private decimal incrementBy;

        public SilverNumericTextBox()
        {
            // This runs through the Culture setter. In a fresh box IsValueSet is false, so the
            // text is simply cleared while unfocused.
            this.Culture = Thread.CurrentThread.CurrentUICulture;
            this.TextChanged += this.OnSilverNumericTextBoxTextChanged;
            // The Loaded handler runs the normalisation once when the control loads, then
            // unsubscribes itself.
            this.Loaded += OnSilverNumericTextBoxLoaded;
        }

        public bool UseMinMax {
            get => this.useMinMax;
            set => this.useMinMax = value;
        }

        public double? Minimum {
            get => this.minimum;
            set => this.minimum = value;
        }

        public double? Maximum {
            get => this.maximum;
            set => this.maximum = value;
        }

        public CultureInfo Culture
        {
            get
            {
                return this.culture;
            }
            set
            {
                if (this.culture != value)
                {
                    this.culture = value;
                    // Re-renders the stored value using the new culture's separators.
                    this.UpdateDisplayedText(this.decimalValue);
                }
            }
        }

        public decimal InitialValue {
            get => this.initialValue;
            set => this.initialValue = value;
        }

        public decimal IncrementBy {
            get => this.incrementBy;
            set => this.incrementBy = value;
        }

        public decimal Value
        {
            get
            {
                // The getter parses the current text rather than returning decimalValue; empty or
                // unparsable text reads as 0.
                return this.GetRealValue(this.Text);
            }
            set
            {
                // Assignment marks the value as set even when it is unchanged. Assigning 0 to a
                // fresh box therefore shows "0.00" once unfocused in en-US: the IsValueSet setter
                // parses the empty text as 0, and the equality check then skips a second update.
                this.IsValueSet = true;
                if (this.decimalValue != value)
                {
                    this.decimalValue = value;
                    this.UpdateDisplayedText(value);
                }
            }
        }

        public bool IsValueSet
        {
            get
            {
                return this.isValueSet;
            }
            set
            {
                if (this.isValueSet == value)
                    return;

                this.isValueSet = value;
                // This renders the value parsed from the current text, not decimalValue.
                this.UpdateDisplayedText(this.Value);
            }
        }

        private void OnSilverNumericTextBoxLoaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= this.OnSilverNumericTextBoxLoaded;
            OnTextChanged();
        }



        protected override void OnGotFocus(RoutedEventArgs e)
        {
            // Group separators left of the caret are counted only on the transition into focus,
            // while the text is still in display format.
            int offset = 0;
            if (!this.isFocused)
            {
                // count the group separators before the cursor position
                // when we get the focus
                offset = CountCursorPositionOffset();
            }
            this.isFocused = true;
            this.UpdateDisplayedText(this.Value, offset);
            base.OnGotFocus(e);
            // SelectAll runs after the base handler, so the whole number is selected on entry.
            this.SelectAll();
        }

        /// <summary>
        /// Counts group separators to the left of the caret. For en-US "1,234,567" with the caret
        /// at 6, the separators at 1 and 5 give 2. Each character is compared as a one-character
        /// string, so a multi-character separator never matches.
        /// </summary>
        private int CountCursorPositionOffset()
        {
            int offset = 0;
            NumberFormatInfo nfi = this.Culture.NumberFormat;
            for (int i = 0; i < this.SelectionStart; i++)
            {
                string c = this.Text.Substring(i,1);
                if (string.Equals(c, nfi.NumberGroupSeparator))
                    offset++;
            }
            return offset;
        }


        protected override void OnLostFocus(RoutedEventArgs e)
        {
            this.isFocused = false;
            this.UpdateDisplayedText(this.Value);
            base.OnLostFocus(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (!this.IsReadOnly)
            {
                // Backspace just after the decimal separator moves the caret left of it instead of
                // deleting it. For example, "12.50" with the caret at 3 moves the caret to 2, and
                // the key is marked handled.
                if (e.Key == Key.Back)
                {
                    int start = this.SelectionStart;
                    if (start > 0)
                    {
                        NumberFormatInfo nfi = this.Culture.NumberFormat;
                        if (this.Text.Substring(start - 1, 1) == nfi.NumberDecimalSeparator)
                        {
                            start--;
                            this.SelectionStart = Math.Min(start, this.Text.Length);
                            e.Handled = true;
                        }
                    }
                }
                else
                {
                    decimal value;
                    if (e.Key == Key.Down)
                    {
                        // Up and Down step the parsed text by IncrementBy, which is 0 unless
                        // assigned.
                        value = GetRealValue(this.Text) - IncrementBy;
                        UpdateDisplayedText(value);
                        e.Handled = true;
                    }
                    else if (e.Key == Key.Up)
                    {
                        value = GetRealValue(this.Text) + IncrementBy;
                        UpdateDisplayedText(value);
                        e.Handled = true;
                    }
                }
            }
            // The base handler runs even for keys marked handled above.
            base.OnKeyDown(e);
        }

        private void OnSilverNumericTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            OnTextChanged();
        }

        /// <summary>
        /// Any non-empty text marks the value as set.
        /// </summary>
        private void OnTextChanged()
        {
            NumberFormatInfo nfi = this.Culture.NumberFormat;

            int selectionStart = this.SelectionStart;
            int offset = 0;
            StringBuilder builder = new StringBuilder();
            if (this.Text.Length > 0)
            {
                this.isValueSet = true;
                if (!this.IsValid(this.Text))
                {
                    // Invalid text is rebuilt one character at a time. A leading negative sign is
                    // kept, characters that parse alone (digits) are kept, only the last decimal
                    // separator survives, and group separators are dropped but counted if they lie
                    // left of the caret. In en-US, "1a2.3.4" becomes "123.4".
                    int offSet = 0;
                    if (this.Text.StartsWith(nfi.NegativeSign))
                    {
                        builder.Append(nfi.NegativeSign);
                        offSet++;
                    }
                    for (int i = offSet; i < this.Text.Length; i++)
                    {
                        string c = this.Text.Substring(i,1);
                        if (IsValid(c))
                        {
                            builder.Append(this.Text[i]);
                        }
                        else
                        {
                            if (c == nfi.NumberDecimalSeparator)
                            {
                                if (i == this.Text.LastIndexOf(nfi.NumberDecimalSeparator))
                                {
                                    builder.Append(this.Text[i]);
                                }
                                else
                                {
                                    // keep only the last decimal separator to avoid edit errors
                                    selectionStart = this.Text.LastIndexOf(nfi.NumberDecimalSeparator);
                                    this.SelectionLength = 0;
                                }
                            }
                            else if (c == nfi.NumberGroupSeparator && i < this.SelectionStart)
                                offset++;
                        }
                    }
                }
                else
                {
                    builder.Append(this.Text);
                }

                // If the filtered text still fails to parse, for example a lone "-", the value
                // from lastCorrectText is restored; a null lastCorrectText gives 0.
                if (!this.IsValid(builder.ToString()))
                {
                    this.UpdateDisplayedText(this.GetRealValue(this.lastCorrectText));
                }
                else
                {
                    decimal newValue = this.GetRealValue(builder.ToString()); 
                    // Clamping applies only when UseMinMax is true. With Minimum 0 and Maximum 10,
                    // a typed 15 becomes 10.
                    if (UseMinMax)
                    {
                        if (minimum.HasValue)
                            newValue = Math.Max((decimal)Minimum.Value, newValue);
                        if (maximum.HasValue)
                            newValue = Math.Min((decimal)Maximum.Value, newValue);
                    }

                    this.UpdateDisplayedText(newValue, offset);
                    // Records the resulting Text as the last good text whenever it differs or none
                    // is stored yet.
                    if (string.IsNullOrWhiteSpace(this.lastCorrectText) || this.Text != this.lastCorrectText)
                    {
                        this.lastCorrectText = this.Text;
                    }
                }
            }
        }

        /// <summary>
        /// An unset value clears the text. A set value is formatted with the mask. Both happen only
        /// while unfocused. The caret is restored afterwards, shifted left by the offset when that
        /// offset is positive and smaller than the caret position.
        /// </summary>
        private void UpdateDisplayedText(decimal value, int cursorPositionOffset = 0)
        {
            if (!this.IsValueSet)
            {
                if (!this.isFocused)
                    this.Text = string.Empty;
            }
            else
            {
                if (!this.isFocused)
                {
                    int tempSelectionStart = this.SelectionStart;
                    if (cursorPositionOffset > 0 && cursorPositionOffset < tempSelectionStart)
                        tempSelectionStart -= cursorPositionOffset;
                    // While unfocused, BuildMask yields "{0:N}". In en-US, 1234.5 is written as
                    // "1,234.50".
                    this.Text = String.Format(this.Culture, this.BuildMask(), value);
                    this.SelectionStart = tempSelectionStart;
                }
            }
        }

        private bool IsValid(string text)
        {
            decimal newValue;
            // The accepted styles allow leading and trailing whitespace, a leading or trailing
            // sign, group separators and a decimal point; currency symbols and exponents fail to
            // parse.
            return decimal.TryParse(text, NumberStyles.Integer | NumberStyles.AllowThousands | NumberStyles.AllowDecimalPoint | NumberStyles.AllowTrailingSign, this.Culture.NumberFormat, out newValue);
        }

        /// <summary>
        /// Besides returning the parsed number, this overwrites decimalValue. Null, empty or
        /// unparsable text yields 0.
        /// </summary>
        private decimal GetRealValue(string text)
        {
            if (string.IsNullOrEmpty(text))
                decimalValue = new decimal(0);
            else
            {
                if (!decimal.TryParse(text, NumberStyles.Integer | NumberStyles.AllowThousands | NumberStyles.AllowDecimalPoint | NumberStyles.AllowTrailingSign, this.Culture.NumberFormat, out decimalValue))
                    decimalValue = new decimal(0);
            }
            return decimalValue;
        }

        private string BuildMask()
        {
            return this.isFocused ? this.BuildEditMask() : this.BuildDisplayMask();
        }

        private string BuildEditMask()
        {
            // The edit mask has as many fixed decimals as the culture's NumberDecimalDigits and no
            // group separators. A value of 2 gives "{0:0.00}", and 0 gives "{0:0}".
            string mask =  "{0:0" + (this.Culture.NumberFormat.NumberDecimalDigits > 0 ? "." + new string('0', this.Culture.NumberFormat.NumberDecimalDigits) : "") + "}";
            return mask;
        }

        private string BuildDisplayMask()
        {
            string mask = "{0:N}";
            return mask;
        }
    }
}
