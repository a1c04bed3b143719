/*
 * Instance step methods for decimal arithmetic, rounding, random integers, comparisons, range
 * tests, parsing and evaluation of expression text. Most are one-line wrappers over decimal, Math
 * and LINQ calls; the only shared state is the static seed counter and the per-thread Random built
 * from it. BetweenNumericRangeRule is also used by the NumberBetweenRule step classes for their
 * inclusive and exclusive range checks.
 */
using System;
using System.Linq;
using System.Threading;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    [EmbeddedElement]
    [ShapeImageAndColorProvider(null, "flow step images|math.svg")]
    [AutoRegisterMethodsOnClass(true, "Data", "Numbers")]
    [AutoRegisterMethodsAsRuleSteps(true, "Number Rules")]
    public class NumberSteps
    {
        public decimal Add(decimal value1, decimal value2)
        {
            return decimal.Add(value1, value2);
        }

        public decimal Subtract(decimal subtractValue, decimal fromValue)
        {
            // The first argument is taken from the second: Subtract(3, 10) returns 7.
            return decimal.Subtract(fromValue, subtractValue);
        }

        public decimal Multiply(decimal value, decimal byValue)
        {
            return decimal.Multiply(value, byValue);
        }

        public decimal Divide(decimal value, decimal byValue)
        {
            return decimal.Divide(value, byValue);
        }

        public decimal Average(decimal[] values)
        {
            // An empty array throws InvalidOperationException, as in Min and Max; a null array
            // throws ArgumentNullException.
            return values.Average();
        }

        public decimal Min(decimal[] values)
        {
            return values.Min();
        }

        public decimal Max(decimal[] values)
        {
            return values.Max();
        }

        public decimal Mod(decimal value1, decimal value2)
        {
            return value1 % value2;
        }

        public decimal AbsoluteValue(decimal value)
        {
            return Math.Abs(value);
        }

        public decimal Round(decimal value, int decimalPlaces, RoundUpOption roundUpOption = RoundUpOption.None)
        {
            if(roundUpOption == RoundUpOption.None)
            {
                // Math.Round on decimal rounds midpoints to even: 2.345 to two places gives 2.34
                // and 2.355 gives 2.36.
                return Math.Round(value, decimalPlaces);
            }
            else if(roundUpOption == RoundUpOption.AlwaysUp)
            {
                // Scales by 10^decimalPlaces, takes the ceiling and scales back: 2.341 with 2
                // places becomes 234.1, then 235, then 2.35; ceiling moves toward positive
                // infinity, so -2.341 gives -2.34.
                double upper = Math.Pow(10, Convert.ToDouble(decimalPlaces));
                return Math.Ceiling(value * (Convert.ToDecimal(upper)))/ (Convert.ToDecimal(upper));
                
            }
            else if(roundUpOption == RoundUpOption.AlwaysDown)
            {
                double lower = Math.Pow(10, Convert.ToDouble(decimalPlaces));
                // Truncate drops the fraction toward zero after scaling: 2.349 with 2 places
                // becomes 234.9, then 234, then 2.34, and -2.349 gives -2.34.
                return Math.Truncate(value * (Convert.ToDecimal(lower))) / (Convert.ToDecimal(lower));
            }
            return 0;
        }

        /// <summary>
        /// Each thread's Random takes the next seed through Interlocked.Increment, so generators
        /// created in the same tick still get different seeds.
        /// </summary>
        static int seed = Environment.TickCount;

        static ThreadLocal<Random> random =
            new ThreadLocal<Random>(() => new Random(Interlocked.Increment(ref seed)));

        public int GetRandomIntWithMinMax(int min, int max)
        {
            // min is inclusive and max exclusive, so (1, 6) yields 1 to 5; min greater than max
            // throws ArgumentOutOfRangeException.
            return random.Value.Next(min, max);
        }

        public int GetRandomInt(int max)
        {
            return random.Value.Next(max);
        }

        public decimal POW(decimal value, decimal exponent)
        {
            // Computed in double and cast back, so the result carries double precision, and a NaN,
            // infinite or out-of-range result makes the cast throw OverflowException; POW(2, 10)
            // gives 1024.
            return (decimal)Math.Pow((double)value, (double)exponent);
        }

        public decimal ExpandByExponent(decimal value, decimal exponent)
        {
            return (decimal) Math.Pow((double) value, (double) exponent);
        }

        #region Boolean Steps

        [AutoRegisterMethod("Equals (Number)", false)]
        [AutoRegisterMethodForMatrixRule]
        [AutoRegisterMethodAsRuleStep("Equals")]
        public bool NumbersEqual(decimal value1, decimal value2)
        {
            // decimal.Equals compares values, not scale, so 1.0 equals 1.00.
            return value1.Equals(value2);
        }

        public bool EqualsWithoutDecimal(decimal value1, decimal value2)
        {
            // Truncate cuts toward zero: 3.9 and 3.1 both become 3, and -0.5 and 0.5 both become
            // 0, so each pair counts as equal.
            decimal newValue1 = decimal.Truncate(value1);
            decimal newValue2 = decimal.Truncate(value2);

            return newValue1.Equals(newValue2);
        }

        [AutoRegisterMethod("Greater Than (Number)", false)]
        public bool GreaterThan(decimal value1, decimal value2)
        {
            return value1 > value2;
        }

        public bool GreaterThanInPercents(decimal value1, decimal value2, decimal percent)
        {
            // The threshold is a percentage of value2, not value2 plus that percentage: value2 200
            // with percent 10 gives 20, so value1 25 is greater.
            decimal threshold = value2*percent/100;

            return value1 > threshold;
        }

        [AutoRegisterMethod("Greater Than Or Equal To (Number)", false)]
        public bool GreaterThanOrEqualTo(decimal value1, decimal value2)
        {
            return value1 >= value2;
        }

        [ExcludeMethodOnAutoRegister]
        public bool NotGreaterThan(decimal value1, decimal value2)
        {
            return value1 <= value2;
        }

        [AutoRegisterMethod("Less Than (Number)", false)]
        public bool LessThan(decimal value1, decimal value2)
        {
            return value1 < value2;
        }

        public bool LessThanInPercents(decimal value1, decimal value2, decimal percent)
        {
            decimal threshold = value2*percent/100;

            return value1 < threshold;
        }

        public bool LessThanOrEqualTo(decimal value1, decimal value2)
        {
            return value1 <= value2;
        }

        [ExcludeMethodOnAutoRegister]
        public bool NotLessThan(decimal value1, decimal value2)
        {
            return value1 >= value2;
        }

        [ExcludeMethodOnAutoRegister]
        public bool NumericRangeRule(int number, int upperlimit, int lowerlimit, bool includesEquals)
        {
            if (!includesEquals)
            {
                return (number < upperlimit) && (lowerlimit < number);
            }
            else
            {
                return (number <= upperlimit) && (number >= lowerlimit);
            }
        }

        [ExcludeMethodOnAutoRegister]
        public bool BetweenNumericRangeRule(decimal number, decimal upperlimit, decimal lowerlimit, bool includesEquals)
        {
            // Exclusive branch: number 5 with limits 1 and 5 is false here but true when
            // includesEquals is true; a lower limit above the upper one makes both branches false.
            if (!includesEquals)
            {
                return (number < upperlimit) && (lowerlimit < number);
            }
            else
            {
                return (number <= upperlimit) && (number >= lowerlimit);
            }
        }

        #endregion

        public decimal Sum(decimal[]  values)
        {
            decimal sum = 0;

            foreach (decimal value in values)
            {
                sum += value;
            }

            return sum;
        }

        public decimal ParseNumber(string number)
        {
            // TryParse sets value to 0 when parsing fails, so unreadable or null text returns 0
            // rather than -1.
            decimal value = -1;
            decimal.TryParse(number, out value);

            return value;
        }

        public decimal GetNumbersFromStringStep(string number)
        {
            string filteredNumber = String.Empty;
            for (int i = 0; i < number.Length; i++)
            {
                // Only digits and the current culture's currency decimal separator are kept, so
                // under en-US "-$1,234.50" becomes 1234.50 and loses its minus sign.
                if (char.IsDigit(number[i]))
                {
                    filteredNumber += number[i].ToString();
                }
                else if ((number[i].ToString() ?? "") == System.Globalization.NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator)
                {
                    filteredNumber += number[i].ToString();
                }
            }
            if (filteredNumber.Length > 0)
            {
                // Two separators, or a separator with no digit, make Parse throw FormatException.
                return decimal.Parse(filteredNumber);
            }
            else
            {
                throw new Exception("no numbers in " + number);
            }
        }

        // Determines if a number is even or not
        public bool IsEven(int number)
        {
            // Looks only at the last character of the text, which a minus sign does not change, so
            // -4 is even and -3 is not.
            string lastDigit = number.ToString();
            return lastDigit.EndsWith("0") || lastDigit.EndsWith("2") || lastDigit.EndsWith("4") || lastDigit.EndsWith("6") || lastDigit.EndsWith("8");
        }

        [ExcludeMethodAsDefault]
        public decimal EvaluateDynamicExpression(string expression)
        {
            return Convert.ToDecimal(new TelvaVan(expression).Evaluate());
        }

        [AutoRegisterMethodAsRuleStep("Evaluate Dynamic Expression As Rule", new[] { "Common", "Evaluate" }, OldCategory = new[] { "Advanced" })]
        [AutoRegisterMethodForMatrixRule]
        [ExcludeMethodAsDefault]
        public bool EvaluateDynamicExpressionAsRule(string expression)
        {
            // The result is unboxed as bool, so a non-bool result throws InvalidCastException and
            // a null one NullReferenceException.
            return (bool)new TelvaVan(expression).Evaluate();
        }
    }
}
