/*
 * Date-time field provider that fills Value from incoming form data, falls back to a design-time
 * default only for static input, and reports a runtime issue when a required value is missing.
 * Parsing goes through the inherited GetValue, and its DateTime.MinValue result for unreadable
 * input is treated the same as having no value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.DateTimeControl
{
    [Writable]
    [ClientOptionProvider]
    public abstract class BaseDateTimeFieldLookAndFeelProvider : BaseDateAndTimeLookAndFeelProvider<DateTime?>
    {
        /// <summary>
        /// Set when the instance is created, so a static default that is never assigned holds the
        /// creation time.
        /// </summary>
        private DateTime? defaultValue = DateTime.Now;

        public BaseDateTimeFieldLookAndFeelProvider()
        {
        }

        public BaseDateTimeFieldLookAndFeelProvider(string owningComponentId)
        {
            this.OwningComponentId = owningComponentId;
        }

        #region Properties

        [ClientOption]
        [PropertyHiddenByValue(nameof(StaticInput), true)]
        [WritableValue]
        [PropertyClassification(6, "Date", new[] { "Look And Feel" })]
        public override DateTime? DefaultValue
        {
            get
            {
                // Non-static fields ignore the stored default and return the current time on every
                // read.
                return this.StaticInput ? this.defaultValue : DateTime.Now;
            }

            set
            {
                this.defaultValue = value;
                this.OnPropertyChanged(nameof(this.DefaultValue));
            }
        }
        #endregion

        #region Methods
        #region Validation

        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            var issues = new List<ValidationIssue>(base.GetRuntimeValidationIssues());

            // MinValue is what GetValue returns for an unparsable or null entry, so it counts as
            // empty here. The issue is raised only when RequiredOnOutputs has entries.
            if(!this.Value.HasValue || this.Value.Equals(DateTime.MinValue))
            {
                if(!ArrayUtilities.IsEmpty(this.RequiredOnOutputs))
                {
                    var errorTokens = new string[0];
                    issues.Add(new ValidationIssue(this, this.GetRuntimeErrorMessage(out errorTokens), errorTokens));
                }
            }

            return issues.ToArray();
        }
        #endregion

        #region Data

        public override void ConsumeData(IDictionary<string, object> data)
        {
            // data must not be null when DataName is set. If the key is absent and input is not
            // static, Value is left as it was.
            if (!string.IsNullOrEmpty(this.DataName) && data.ContainsKey(this.DataName))
            {
                this.Value = this.GetValue(new TorveNor.Utilities.Data.FormDataDictionary(data));
            }
            else if (this.StaticInput)
            {
                this.Value = this.DefaultValue;
            }
        }

        [PropertyHidden]
        public override DataPair[] ClientData
        {
            get
            {
                return new[]
                {
                    new DataPair(this.DataName, this.Value),
                };
            }

            set
            {
                // The pairs are turned into a dictionary and read through GetValue, so a pair list
                // without DataName sets Value to null.
                this.Value = this.GetValue(new FormDataDictionary(TorveNor.Utilities.Data.Extenders.ToDictionary(value)));
            }
        }
        #endregion
        #endregion
    }
}
