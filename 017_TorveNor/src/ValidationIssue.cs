/*
 * Represents one validation problem as a serializable record. It holds the reason text, which is
 * translated and optionally formatted when set through a constructor, along with details, the
 * property it refers to, a level defaulting to Fatal, a code and two flags. Constructors chain
 * into the two full constructors. Assigning Source also derives sourceId, the string used for
 * grouping issues by source and by MATCH_COMPARER. There are two notions of equality: Equals and
 * GetHashCode compare the source object, reason, reference property and (in Equals only) level,
 * while Matches and MATCH_COMPARER compare sourceId, reason, reference property and details.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Utilities;
using System.Runtime.Serialization;

namespace TorveNor
{
    /// <summary>
    /// A validation issue that can occur during design of a rule or program. 
    /// Used by ValidationEngine to determine valid vs. invalid objects.
    /// </summary>
    [DataContract,Writable]
    public class ValidationIssue
    {
        /// <summary>
        /// Has no DataMember, so under the data contract only the derived SourceInfo string is
        /// serialized, not the source object.
        /// </summary>
        private Object source;
        [WritableValue]
        private string reason;
        [WritableValue]
        private string details;
        [WritableValue]
        private string referenceProperty;
        [WritableValue]
        private ushort validationCode;
        [WritableValue]
        private bool _isBreakingIssue;

        [WritableValue]
        internal string sourceId;

        [WritableValue]
        private bool isIgnored;

        

        /// <summary>
        /// The reason is translated first and the translation is used as the format string. With
        /// reasonParms ["Name"], a translated "Missing {0}" becomes "Missing Name". A placeholder
        /// index beyond the supplied parameters makes string.Format throw a FormatException out of
        /// the constructor.
        /// </summary>
        private void SetReason(string reason, String[] reasonParms)
        {
            if (ArrayUtilities.IsEmpty(reasonParms))
            {
                this.reason = TranslationServiceHelper.GetMyTranslatedText(reason, false);
                return;
            }

            this.reason = string.Format(
                TranslationServiceHelper.GetMyTranslatedText(reason, false),
                reasonParms);
        }

        /// <summary>
        /// Leaves Source unset, so sourceId stays null, unlike the "Unknown" it becomes when a
        /// constructor passes a null source.
        /// </summary>
        public ValidationIssue()
        {
        }

        /// <summary>
        /// Constructors that take no BreakLevel use Fatal.
        /// </summary>
        public ValidationIssue(Object source, string reason)
            :this(source, reason, null, BreakLevel.Fatal)
        {            
        }

        public ValidationIssue(Object source, string reason, String details)
            :this(source, reason, details, BreakLevel.Fatal)
        {            
        }

        public ValidationIssue(string reason, string details)
            : this(null, reason, details, BreakLevel.Fatal)
        {
        }

        public ValidationIssue(string reason)
            : this(null, reason, null, BreakLevel.Fatal)
        {
        }

        public ValidationIssue(Object source, string reason, string details, BreakLevel level)
            : this(source, reason, details, level, null)
        {

        }

        public ValidationIssue(string reason, string details, BreakLevel level)
            : this(null, reason, details, level, null)
        {
        }

        public ValidationIssue(string reason, string[] reasonParms, string details)
            : this(null, reason, reasonParms, details)
        { 
        }

        public ValidationIssue(string reason, string[] reasonParms)
            : this(reason, reasonParms, null)
        {
        }

        public ValidationIssue(Object source, string reason, string[] reasonParms)
            : this(source, reason, reasonParms, null)
        {
        }

        public ValidationIssue(Object source, string reason, string[] reasonParms, string details)
            : this(source, reason, reasonParms, details, BreakLevel.Fatal)
        {
        }

        public ValidationIssue(string reason, string[] reasonParms, string details, BreakLevel level)
            : this(null, reason, reasonParms, details, level)
        {
        }

        public ValidationIssue(Object source, string reason, string[] reasonParms, string details, BreakLevel level)
            : this(source, reason, reasonParms, details, level, null)
        {
        }

        /// <summary>
        /// Source is assigned through the property so that sourceId is derived. The raw reason
        /// assignment is then replaced by the translated text from SetReason.
        /// </summary>
        public ValidationIssue(Object source, string reason, string details, BreakLevel level, string referenceProperty)
        {
            this.reason = reason;
            this.Source = source; 
            this.SetReason(reason, null);
            this.details = details;
            this.level = level;
            this.referenceProperty = referenceProperty;
        }

        public ValidationIssue(Object source, string reason, string[] reasonParms, string details, BreakLevel level, string referenceProperty)
        {
            this.reason = reason;
            this.Source = source;
            this.SetReason(reason, reasonParms); 
            this.details = details;
            this.level = level;
            this.referenceProperty = referenceProperty;
        }
         
        /// <summary>
        /// The field initializer runs before every constructor body, so even the parameterless
        /// constructor yields Fatal.
        /// </summary>
        [WritableValue]
        private BreakLevel level = BreakLevel.Fatal;

        /// <summary>
        /// The checks run in order. A string source uses itself, and an AbstractFlowStep that also
        /// implements IValidationSourceInfoProvider uses SourceInfo rather than Id. Any other
        /// non-null source uses ToString, and null gives "Unknown".
        /// </summary>
        public virtual object Source
        {
            get { return source; }
            set
            {
                source = value;
                if (source is string)
                {
                    sourceId = source.ToString();
                }
                else if (source is IValidationSourceInfoProvider)
                {
                    sourceId = ((IValidationSourceInfoProvider)source).SourceInfo;
                }
                else if (source is AbstractFlowStep)
                {
                    sourceId = ((AbstractFlowStep)source).Id;
                }
                else if (source != null)
                {
                    sourceId = source.ToString();
                }
                else
                {
                    sourceId = "Unknown";
                }
            }
        }

        [DataMember]
        public string SourceInfo
        {
            get { return sourceId;}
            set { sourceId = value; }
        }

        [DataMember]
        public virtual string Reason
        {
            get { return reason; }
            set { reason = value; }
        }

        [DataMember]
        public virtual string Details
        {
            get { return details; }
            set { details = value; }
        }

        [DataMember]
        public bool IsIgnored
        {
            // True when either the level is Ignored or the flag is set, so setting false does not
            // clear an issue whose level is Ignored.
            get { return level == BreakLevel.Ignored || isIgnored; }
            set { isIgnored = value; }
        }

        [DataMember]
        public virtual BreakLevel Level
        {
            get { return level; }
            set { level = value; }
        }

        [DataMember]
        public virtual string ReferenceProperty {
            get { return this.referenceProperty; }
            set { this.referenceProperty = value; }
        }

        [DataMember]
        public virtual ushort ValidationCode
        {
            get { return this.validationCode; }
            set { this.validationCode = value; }
        }

        [DataMember]
        public bool IsBreakingIssue
        {
            get { return _isBreakingIssue; }
            set { _isBreakingIssue = value; }
        }

        /// <summary>
        /// Numbers the issues from 1. An issue with reason "a" and details "b" becomes the lines "1
        /// - a" and "Details : b", followed by a blank line.
        /// </summary>
        public static string MakeIssuesList(ValidationIssue[] issues)
        {
            if (issues == null)
            {
                throw new ArgumentNullException("issues");
            }

            StringBuilder builder = new StringBuilder();
            int i = 1;
            foreach (ValidationIssue issue in issues)
            {
                builder.AppendLine(
                    (i++) + " - " + issue.Reason);

                if (!string.IsNullOrEmpty(issue.Details))
                {
                    builder.AppendLine(
                        "Details : " + issue.Details);
                }

                builder.AppendLine();
            }

            return builder.ToString();
        }

        /// <summary>
        /// Level is left out, which stays consistent with Equals because issues that are equal
        /// there always share source, reason and reference property.
        /// </summary>
        public override int GetHashCode()
        {
            return
                (this.source == null ? 0 : this.source.GetHashCode()) ^
                 (this.reason ?? string.Empty).GetHashCode() ^
                 (this.referenceProperty ?? string.Empty).GetHashCode();
        }

        public override bool Equals(object obj)
        {
            ValidationIssue ivObj = obj as ValidationIssue;

            if (ivObj == null)
            {
                // obj isn't even a validation issue.
                return false;
            }

            // Two null sources count as equal and exactly one null counts as different; otherwise
            // Object.Equals decides.
            if ((this.source != null) && (ivObj.source != null) && !Object.Equals(this.source, ivObj.source))
            {
                return false;
            }

            if ((this.source == null ^ ivObj.source == null)) { return false; }

            // Null and empty reasons compare equal. Details, code and flags play no part in
            // equality.
            if (string.Compare((this.reason ?? string.Empty), (ivObj.reason ?? string.Empty)) != 0) {return false;}

            if ((string.Compare(this.referenceProperty ?? string.Empty, ivObj.referenceProperty ?? string.Empty)) != 0) {return false;}

            if (this.level != ivObj.level) {return false;}

            return true;
        }

        /// <summary>
        /// Copies through the properties, so Reason is not translated again and sourceId is
        /// recomputed from Source. ValidationCode, IsBreakingIssue, the ignore flag and a directly
        /// set SourceInfo are not copied.
        /// </summary>
        public ValidationIssue Clone()
        {
            return new ValidationIssue()
            {
                Details = this.Details,
                Level = this.Level,
                Reason = this.Reason,
                ReferenceProperty = this.ReferenceProperty,
                Source = this.Source
            };
        }

        public override string ToString()
        {
            return String.Format("{0} - {1}", Level, Reason);
        }
        
        /// <summary>
        /// Uses Matches for equality and hashes the same four fields, so collection operations
        /// treat issues with the same text and the same source id as duplicates.
        /// </summary>
        public static readonly IEqualityComparer<ValidationIssue> MATCH_COMPARER = new MatchingComparer();
        
        private sealed class MatchingComparer : IEqualityComparer<ValidationIssue>
        {
            public bool Equals(ValidationIssue x, ValidationIssue y)
            {
                return (x == null && y == null)
                       || (x != null && x.Matches(y));
            }

            public int GetHashCode(ValidationIssue obj)
            {
                return
                    (obj.sourceId ?? string.Empty).GetHashCode() ^
                    (obj.reason ?? string.Empty).GetHashCode() ^
                    (obj.details ?? string.Empty).GetHashCode() ^
                    (obj.referenceProperty ?? string.Empty).GetHashCode();
            }
        }
        
        /// <summary>
        /// Compares strings ordinally and uses sourceId rather than the source object. Issues from
        /// two different objects with equal ToString text therefore match here even when Equals
        /// tells them apart. Level is ignored.
        /// </summary>
        public bool Matches(ValidationIssue issue)
        {
            return issue.sourceId == this.sourceId
                && this.reason == issue.reason
                && this.referenceProperty == issue.referenceProperty
                && issue.Details == this.details;
        }
    }
}
