/*
 * Validates a form component's output value for one outcome scenario.
 * FormComponentsValidationFactory maps a component's exact runtime type to a provider, and its
 * RunValidation looks that provider up and delegates to it. The provider base class reads by
 * reflection which outcome names the component is required on. Only when the requested outcome is
 * among them does it call the overridable GetValidationIssues. Subclasses replace that check: the
 * checkbox provider reports nothing, and the masked text box provider checks presence, length and
 * a pattern chosen by the box's TextType.
 */
using NorbeTix.UI.Forms;
using TorveNor;
using TorveNor.ServiceLayer.Services.ContextData;
using Welnotec.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace ZalvoVia.Mvc.Host.Helpers {
    public class FormComponentsValidationFactory {
        /// <summary>
        /// Keyed by exact runtime type and filled once by the constructor, so a subclass of a
        /// registered component type finds no entry.
        /// </summary>
        private Dictionary<Type, BaseComponentValidationProvider> validationsDictonary;

        public FormComponentsValidationFactory() {
            validationsDictonary = new Dictionary<Type, BaseComponentValidationProvider>();
            InitializeFactory();
        }

        /// <summary>
        /// Public and uses Dictionary.Add, so calling it a second time on the same instance throws
        /// ArgumentException for the duplicate keys.
        /// </summary>
        public void InitializeFactory() {
            validationsDictonary.Add(typeof(SilverCheckBox), new CheckBoxValidationProvider());
            validationsDictonary.Add(typeof(SilverAdvancedMaskedTextBox), new AdvancedMaskedTextBoxValidationProvider());
        }

        public bool IsComponentRegistered(Type componenetType) {
            return validationsDictonary.ContainsKey(componenetType);
        }

        /// <summary>
        /// Returns the provider's issues, or an empty array when the type isn't registered; a null
        /// component throws NullReferenceException at GetType.
        /// </summary>
        public ValidationIssue[] RunValidation(SilverFormComponentBase component, DataPair value, string outcomeSenarioName) {
            var compType = component.GetType();
            if (IsComponentRegistered(compType)) {
                var validationProvider = validationsDictonary[compType];
                return validationProvider.RunValidation(component, value, outcomeSenarioName);
            }
            return new ValidationIssue[] { };
        }
        
    }

    public abstract class BaseComponentValidationProvider {
        private static bool IsControlDataContentBase(object control) {
            return CheckGenricType(control, typeof(DataContentBase<,>));            
        }

        /// <summary>
        /// Walks from the object's type up through each BaseType until it reaches null, returning
        /// true as soon as a generic type's definition equals typeToCheck; e.g. a class deriving
        /// from DataContentBase&lt;string, int&gt; matches DataContentBase&lt;,&gt;.
        /// </summary>
        private static bool CheckGenricType(object obj, Type typeToCheck) {
            var objType = obj.GetType();
            while (objType != null) {
                if (objType.IsGenericType && objType.GetGenericTypeDefinition() == typeToCheck) {
                    return true;
                }
                objType = objType.BaseType;
            }
            return false;
        }

        /// <summary>
        /// Reads a public property by name; a missing property gives default(T), which is null for
        /// string[] and false for bool, while a property of another type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        private static T GetPropertyValue<T>(Object obj, String propertyName) {
            PropertyInfo prop = obj.GetType().GetProperty(propertyName);
            return prop == null ? default(T) : (T)prop.GetValue(obj, null);
        }

        /// <summary>
        /// Gathers the outcome names the component is required on and runs GetValidationIssues only
        /// when outcomeSenarioName is one of them; e.g. RequiredOnOutputs {"Submit"} with outcome
        /// "Reject" returns no issues without looking at the value.
        /// </summary>
        public ValidationIssue[] RunValidation(SilverFormComponentBase component, DataPair value, string outcomeSenarioName) {

            List<String> requiredOnOutputs = new List<string>();

            String[] compRequiredOnOutputs = GetPropertyValue<String[]>(component, "RequiredOnOutputs");
            
            if (compRequiredOnOutputs != null)
                requiredOnOutputs.AddRange(compRequiredOnOutputs);


            // When additional output properties are used and required state comes from input data,
            // the optional outputs are treated as required as well.
            var useAdditionalOutputProperties = GetPropertyValue<bool>(component, "UseAdditionalOutputProperties");
            var getRequiredFromInputData = GetPropertyValue<bool>(component, "GetRequiredFromInputData");
            // Optional outputs are merged in only for components deriving from DataContentBase<,>
            // that also have both flags set; for any other component the two property reads have
            // no effect.
            if (IsControlDataContentBase(component) && (useAdditionalOutputProperties && getRequiredFromInputData)) {
                String[] compOptionalOnOutputs = GetPropertyValue<String[]>(component, "OptionalOnOutputs");
                // A null array on either side is replaced by an empty one, so the result holds the
                // required names followed by the optional names.
                compRequiredOnOutputs = (compRequiredOnOutputs ?? new string[] { }).Concat(compOptionalOnOutputs ?? new string[] { }).ToArray() ?? new string[] { };
            }

            if (compRequiredOnOutputs != null)
                requiredOnOutputs.AddRange(compRequiredOnOutputs);

            // List Contains compares strings ordinally and case-sensitively, so "submit" doesn't
            // match "Submit".
            if (requiredOnOutputs.Contains(outcomeSenarioName))
                return GetValidationIssues(component, value, outcomeSenarioName);

            return new ValidationIssue[] { };
        }

        /// <summary>
        /// Default check: only a null OutputValue counts as missing, so an empty string passes
        /// here, unlike in the masked text box provider.
        /// </summary>
        public virtual ValidationIssue[] GetValidationIssues(SilverFormComponentBase component, DataPair value, string outcomeSenarioName) {
            return value.OutputValue == null ? new ValidationIssue[]{new ValidationIssue(component, string.Format(TranslationHelper.GetTranslation("'{0}' must be specified"), value.Name))
                }
                : new ValidationIssue[]{ };
        }
    }

    public class CheckBoxValidationProvider : BaseComponentValidationProvider {
        /// <summary>
        /// Replaces the presence check with nothing, so a registered checkbox yields no issues even
        /// when it is required on the outcome.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues(SilverFormComponentBase component,DataPair value, string outcomeSenarioName)
        { 
            return new ValidationIssue[] { };
        }
       
    }

    public class AdvancedMaskedTextBoxValidationProvider : BaseComponentValidationProvider {
        public override ValidationIssue[] GetValidationIssues(SilverFormComponentBase component, DataPair value, string outcomeSenarioName)
        {
            var txtCompontent = component as SilverAdvancedMaskedTextBox;
            // The cast fails for any other component type and a plain Exception is thrown, so this
            // provider fits only SilverAdvancedMaskedTextBox.
            if (txtCompontent == null)
                throw new Exception("Invalid control");

            List<ValidationIssue> issues = new List<ValidationIssue>();

            string name = value.Name;
            // A non-string OutputValue becomes null through as and is then reported as missing.
            string textBoxValue = value.OutputValue as string;

            if (string.IsNullOrEmpty(textBoxValue)) {
                issues.Add(new ValidationIssue()
                {
                    Reason = string.Format(TranslationHelper.GetTranslation("'{0}' must be specified"), name ?? ""),
                    Source = txtCompontent
                });
            }
            else {

                // Custom masks skip the MaximumNumber check, and both of their issues are Fatal
                // and tied to a named property.
                if (txtCompontent.TextType == TextType.Custom) {
                    if (string.IsNullOrEmpty(txtCompontent.CustomRegex)) {
                        issues.Add(new ValidationIssue(txtCompontent, TranslationHelper.GetTranslation("Please Provide the valid custom mask"), null, BreakLevel.Fatal, "CustomRegex"));
                    }
                    else if (!IsValueValidForMaskedText(txtCompontent.TextType, textBoxValue, txtCompontent.CustomRegex)) {
                        issues.Add(new ValidationIssue(txtCompontent, TranslationHelper.GetTranslation(string.Format("Please enter valid text")), null, BreakLevel.Fatal, "Text"));
                    }
                }
                else {

                    // The length check and the pattern check are independent, so one value can
                    // yield two issues; e.g. MaximumNumber 5 with type Number and "12a456" gives
                    // both.
                    if (textBoxValue.Length > txtCompontent.MaximumNumber) {
                        issues.Add(new ValidationIssue(txtCompontent, TranslationHelper.GetTranslation("Text length cannot be greater then Maximum length")));
                    }


                    if (!IsValueValidForMaskedText(txtCompontent.TextType, textBoxValue)) {
                        issues.Add(new ValidationIssue()
                        {
                            Reason = string.Format(TranslationHelper.GetTranslation("Please enter valid {0}"), txtCompontent.TextType.ToString()),
                            Source = txtCompontent
                        });
                    }
                }
            }
            return issues.ToArray();
        }

        /// <summary>
        /// TextType.Any accepts any value, and an unknown type throws.
        /// </summary>
        private bool IsValueValidForMaskedText(TextType textType, string valueToTest, string customRegex = null) {
            string Matcher = string.Empty;
            switch (textType) {
                case TextType.Any:
                    return true;
                case TextType.Number:
                    // Digits only; the empty string would also match, but empty values are
                    // reported before this point.
                    Matcher = @"^\d*[0-9]?$";
                    break;
                case TextType.Decimal:
                    // One or more digits, optionally followed by a dot or comma and more digits:
                    // "12", "12.50" and "1,5" match, while "12." and ".5" don't.
                    Matcher = @"^\d*[0-9](|\.\d*[0-9]|,\d*[0-9])?$";
                    break;
                case TextType.Currency:
                    // Optional leading dollar sign and, if there are decimals, exactly two:
                    // "$12.50" and "12" match, "12.5" doesn't.
                    Matcher = @"^\$?\d+(\.(\d{2}))?$";
                    break;
                case TextType.EmailAddress:
                    Matcher = @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";
                    break;
                case TextType.SSN:
                    // E.g. "123-45-6789" matches, while the same digits without dashes don't.
                    Matcher = @"^\d{3}-\d{2}-\d{4}$";
                    break;
                case TextType.Custom:
                    if (string.IsNullOrEmpty(customRegex))
                        return false;
                    Matcher = customRegex;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("textType");
            }

            // A new Regex is built on each call; a malformed CustomRegex makes the constructor
            // throw ArgumentException, which propagates out of GetValidationIssues.
            var r = new Regex(Matcher, RegexOptions.None);

            return r.IsMatch(valueToTest);

        }
    }
}
