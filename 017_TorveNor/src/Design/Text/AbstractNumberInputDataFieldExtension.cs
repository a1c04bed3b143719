/*
 * Turns a numeric merge value into text. GetMergeText looks the value up by DataPath and formats
 * it with the "N" pattern using the Culture property. Culture is rebuilt whenever FormatOptions,
 * DecimalDigits, UseNumberGroupSeparator or NumberGroupSeparator raises OnPropertyChanged:
 * UpdateNumericFormat clones the root user's culture and applies these settings to the copy. Any
 * setting left unset falls back to the root user's culture when read. Until one of those
 * properties changes, Culture stays null and formatting uses the current culture.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace TorveNor.Design.Text
{
    /// <summary>
    /// The subclasses pass Integral or Real to the constructor. Only UpdateNumericFormat's None
    /// branch reads numberType, where Integral sets zero decimal digits.
    /// </summary>
    public abstract class AbstractNumberInputDataFieldExtension : TextMergeInputDataFieldExtension
    {
        private const string DataCategoryName = "Data";

        /// <summary>
        /// Contains the type the output number will be
        /// </summary>
        [WritableValue]
        private NumberTypeEnum numberType;
                
        /// <summary>
        /// This is assigned only by UpdateNumericFormat. It is null until one of the four watched
        /// properties raises a change, and String.Format with a null provider uses the current
        /// culture.
        /// </summary>
        private CultureInfo culture;

        private NumberFormatOptions formatOptions;

        /// <summary>
        /// Null means "not set". The DecimalDigits getter then returns the root user culture's
        /// CurrencyDecimalDigits instead of a stored value.
        /// </summary>
        private int? decimalDigits;

        /// <summary>
        /// Null means "not set". The UseNumberGroupSeparator getter then returns true when the root
        /// user culture has a non-empty group separator.
        /// </summary>
        private bool? useNumberGroupSeparator;
        private string numberGroupSeparator;

        /// <summary>
        /// Constructor
        /// </summary>
        public AbstractNumberInputDataFieldExtension(NumberTypeEnum numberType)
        {
            this.numberType = numberType;
        }

        /// <summary>
        /// The culture used for the number
        /// </summary>
        [PropertyHidden]
        public CultureInfo Culture
        {
            get
            {
                return culture;
            }

            set
            {
                // This setter raises no change notification, so UpdateNumericFormat can assign
                // Culture without calling itself again.
                if (culture != value)
                {
                    culture = value;
                }
            }
        }

        /// <summary>
        /// Selects the output format
        /// </summary>
        [WritableValue]
        [PropertyClassification(0, "Format", DataCategoryName)]
        public NumberFormatOptions FormatOptions 
        {
            get
            {
                return formatOptions;
            }

            set 
            {
                // Setting the same value again neither raises a change nor rebuilds Culture.
                if (formatOptions != value)
                {
                    formatOptions = value;
                    OnPropertyChanged("FormatOptions");
                }
            }
        }

        /// <summary>
        /// The number of decimal digits to display
        /// </summary>
        [WritableValue]
        [PropertyClassification(1, "Decimal Digits", DataCategoryName)]
        [PropertyHiddenByValue("FormatOptions", NumberFormatOptions.Custom, false)]
        public int DecimalDigits
        {
            get
            {
                if (!decimalDigits.HasValue)
                {
                    var userContext = UserContextHolder.GetRootUserContext();
                    
                    // The fallback is the currency digit count, not NumberDecimalDigits.
                    return userContext.GetUserCulture().NumberFormat.CurrencyDecimalDigits;
                }
                return decimalDigits.GetValueOrDefault();
            }

            set
            {
                // This compares the nullable field with the int. While the field is null the test
                // is true, so the first assignment always stores the value and raises a change,
                // even if it equals the fallback.
                if (decimalDigits != value)
                {
                    decimalDigits = value;
                    OnPropertyChanged("DecimalDigits");
                }
            }
        }

        /// <summary>
        /// Should a number group separator be used (like 1,000)
        /// </summary>
        [WritableValue]
        [PropertyClassification(2, "Show Number Group Separator", DataCategoryName)]
        [PropertyHiddenByValue("FormatOptions", NumberFormatOptions.Custom, false)]
        public bool UseNumberGroupSeparator 
        {
            get
            {
                if (!useNumberGroupSeparator.HasValue)
                {
                    var userContext = UserContextHolder.GetRootUserContext();

                    return !string.IsNullOrEmpty(userContext.GetUserCulture().NumberFormat.NumberGroupSeparator);
                }
                return useNumberGroupSeparator.GetValueOrDefault();
            }

            set 
            {
                // Unlike the FormatOptions and DecimalDigits setters, this one has no equality
                // check, so every assignment raises a change and rebuilds Culture.
                useNumberGroupSeparator = value;
                OnPropertyChanged("UseNumberGroupSeparator");
            }
        }

        /// <summary>
        /// The character to use as the number group separator
        /// </summary>
        [WritableValue]
        [PropertyClassification(3, "Number Group Separator", DataCategoryName)]
        [PropertyHiddenByValue("UseNumberGroupSeparator", false, true)]
        [PropertyHiddenByValue("FormatOptions", NumberFormatOptions.Custom, false)]
        public string NumberGroupSeparator 
        {
            get
            {
                // Only null falls back to the user culture. An empty string that was set is
                // returned as it is.
                if (numberGroupSeparator == null)
                {
                    var userContext = UserContextHolder.GetRootUserContext();

                    return userContext.GetUserCulture().NumberFormat.NumberGroupSeparator;
                }

                return numberGroupSeparator;
            }

            set
            {

                numberGroupSeparator = value; 
                OnPropertyChanged("NumberGroupSeparator");
            }
        }
        
        public override string GetMergeText(DataPair[] data)
        {
            object outData;
            // When the lookup fails, the method returns null instead of text.
            if (Utilities.Data.MergeDataUtility.TryToGetDataByPath(this.TextMerge, data, DataPath, out outData, true))
            {
                if (Culture != null && FormatOptions == NumberFormatOptions.None)
                {
                    // This writes into the shared Culture object, so the count stays there for
                    // later calls. It replaces the zero that UpdateNumericFormat set for Integral.
                    Culture.NumberFormat.NumberDecimalDigits = FormatUtilities.GetDecimalPlacesFromValue(outData);
                }
                // For example, with NumberDecimalDigits 2, separator "," and group sizes of three,
                // 1234.5 becomes "1,234.50".
                return String.Format(Culture, "{0:N}", outData);
            }
            return null;
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            // Only these four names rebuild Culture. Other property changes leave it as it is.
            if (propertyName == "FormatOptions"
                || propertyName == "DecimalDigits" 
                || propertyName == "UseNumberGroupSeparator"
                || propertyName == "NumberGroupSeparator")
            {
                UpdateNumericFormat();
            }
        }

        private void UpdateNumericFormat()
        {
            // The clone keeps the changes below off the root user's own culture object.
            CultureInfo tempCulture = (CultureInfo)UserContextHolder.GetRootUserContext().GetUserCulture().Clone();

            if (FormatOptions == NumberFormatOptions.None)
            {
                if (numberType == NumberTypeEnum.Integral)
                {
                    tempCulture.NumberFormat.NumberDecimalDigits = 0;
                }

                Culture = tempCulture;
            }
            else
            {
                // The property getters are read here, not the fields, so unset values take the
                // user culture fallbacks.
                tempCulture.NumberFormat.NumberDecimalDigits = DecimalDigits;
                // An empty separator turns grouping off. For example, with two digits, 1234567
                // formats as "1234567.00".
                tempCulture.NumberFormat.NumberGroupSeparator = UseNumberGroupSeparator ? NumberGroupSeparator : string.Empty;
                
                Culture = tempCulture;
            }
        }
    }

    /// <summary>
    /// Text merge field for displaying an integral number/integer.
    /// </summary>
    public class IntegralNumberInputDataFieldExtension : AbstractNumberInputDataFieldExtension
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public IntegralNumberInputDataFieldExtension() : base(NumberTypeEnum.Integral)
        {
        }
    }

    /// <summary>
    /// Text merge field for displaying a real number/decimal.
    /// </summary>
    public class RealNumberInputDataFieldExtension : AbstractNumberInputDataFieldExtension
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public RealNumberInputDataFieldExtension() : base(NumberTypeEnum.Real)
        {
        }
    }
}
