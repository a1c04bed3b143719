/*
 * Editable object behind the manage default design patterns action. It keeps the defaults it was
 * built with and exposes a picker array that the user edits. Comparing the two by interface Id
 * yields the patterns to unset and the patterns to set. Picking more than one pattern raises only
 * a warning.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.DesignPattern
{
    public class ManageDesignPatternsObject : IValidationSource
    {
        /// <summary>
        /// Snapshot of the defaults at construction, used as the baseline for both comparisons.
        /// </summary>
        private readonly DeclaredInterface[] currentPatterns;
        private static readonly String MoreThanOneWarning = "It is not recommended to have more than one default Design Pattern on the Designer Project";

        public ManageDesignPatternsObject(DeclaredInterface[] currentPatterns)
        {
            this.currentPatterns = currentPatterns;
            DesignPatternsPicker = currentPatterns.Select(di => new DesignPatternPickerObject {DeclaredInterface = di}).ToArray();
        }

        [PropertyClassification(1, "Default Design Patterns")]
        [LinkArrayEditor(false)]
        public DesignPatternPickerObject[] DesignPatternsPicker { get; set; }

        
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // Raised at Warning level, not Fatal.
            if(DesignPatternsPicker.Length > 1)
            {
                issues.Add(new ValidationIssue(this, MoreThanOneWarning, MoreThanOneWarning, BreakLevel.Warning));
            }
            return issues.ToArray();
        }

        internal DeclaredInterface[] GetRemovedPatterns()
        {
            // Current A and B with picker B and C give A here, and C from GetAddedPatterns.
            return this.currentPatterns
                       .Where(currentPattern => DesignPatternsPicker
                           .All(patternPicker => patternPicker.DeclaredInterface.Id != currentPattern.Id))
                       .ToArray();
        }

        internal DeclaredInterface[] GetAddedPatterns()
        {
            // A picker entry counts as added only when no current default has its Id.
            return this.DesignPatternsPicker
                       .Where(patternPicker => this.currentPatterns
                           .All(currentPattern => patternPicker.DeclaredInterface.Id != currentPattern.Id))
                       .Select(dp => dp.DeclaredInterface).ToArray();
        }

    }

    [ValidationRules]
    public class DesignPatternPickerObject
    {
        [EntityPickerEditor(new[] { typeof(DeclaredInterface) }, "Add Design Pattern")]
        [PropertyClassification(new[]{"Design Pattern"}, "Design Pattern", 1)]
        [RequiredProperty("Design Pattern is Required Field")]
        public string DeclaredInterfaceId
        {
            get => DeclaredInterface?.Id;
            // An empty or null id clears the interface. Any other id is looked up in the
            // DeclaredInterface entity cache.
            set => DeclaredInterface = String.IsNullOrEmpty(value)? null : EntityCache<DeclaredInterface>.GetCache().GetById(value);
        }

        [PropertyHidden]
        public DeclaredInterface DeclaredInterface { get; set; }

        public override string ToString()
        {
            // Shows the interface name, or an empty string when none is picked.
            if (DeclaredInterface == null)
            {
                return String.Empty;
            }
            return DeclaredInterface.EntityName;
        }
    }
}
