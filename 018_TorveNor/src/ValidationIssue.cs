using System;
using System.Linq;
using System.Text;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;
using TorveNor.Presentation.Design;

namespace TorveNor
{
    /// <summary>
    /// Represents a given issue that was found during validation.
    /// <para>The name reflects the notion of linting code</para>
    /// </summary>
    [Writable]   
    [DataContract]
    public class ValidationIssue
    {

        /// <summary>
        /// Passes a default constructor to this class, meant for serialization purposes
        /// </summary>
        public ValidationIssue()
        {
           
        }

        /// <summary>
        /// Provides a constructor that takes the source and the string reason as parameters, this is presented with 
        /// the knowledge that of the enum BreakLevel, this value is BreakLevel.Fatal, and that the value of Details is null.
        /// </summary>
        /// <param name="source">where the object came from</param>
        /// <param name="reason">reason string that communicates the validation issue that was found</param>
        public ValidationIssue(object source, string reason)
            : this(source, reason, (string)null, BreakLevel.Fatal)
        {
        }

        /// <summary>
        /// Provides a constructor that takes three strings as parameters, where the first would be the source, 
        /// second would be the string reason, as a communication of the validation issue that was found, 
        /// and the third would be the an explanation or detail about the reason, this is presented with 
        /// the knowledge that out of the enum BreakLevel, this value is BreakLevel.Fatal
        /// </summary>
        /// <param name="source">where the object came from</param>
        /// <param name="reason">reason string that communicates the validation issue that was found</param>
        /// <param name="details">more detail about what validation is being done and how it is being violated</param>
        public ValidationIssue(object source, string reason, string details)
            : this(source, reason, details, BreakLevel.Fatal)
        {
        }

        /// <summary>
        /// Provides a constructor that takes two strings as parameters, where the first would be the 
        /// string reason, as a communication of the validation issue that was found, 
        /// and the second would be the an explanation or detail about the reason, this is presented with 
        /// the knowledge that of the enum BreakLevel, this value is BreakLevel.Fatal
        /// </summary>
        /// <param name="reason">reason string that communicates the validation issue that was found</param>
        /// <param name="details">more detail about what validation is being done and how it is being violated</param>
        public ValidationIssue(string reason, string details)
            : this(null, reason, details, BreakLevel.Fatal)
        {
        }

        /// <summary>
        /// Provides a constructor that takes one string as parameter, with the string reason, 
        /// this is presented with the knowledge that of the enum BreakLevel, this value is BreakLevel.Fatal,
        /// and that the value of Details is null.
        /// </summary>
        /// <param name="reason">reason string that communicates the validation issue that was found</param>
        public ValidationIssue(string reason)
            : this(null, reason, null, BreakLevel.Fatal)
        {
        }

        /// <summary>
        /// Provides a detailed constructor that takes three strings as parameters, where the first would be the source 
        /// that the issue originated from, second would be the string reason, as a communication of the validation issue that was found, 
        /// the third would be the an explanation or detail about the reason, and there's an enum BreakLevel included that 
        /// will break the validation if what the rule says is comes across as true.
        /// </summary>
        /// <param name="source">where the object came from</param>
        /// <param name="reason">reason string that communicates the validation issue that was found</param>
        /// <param name="details">more detail about what validation is being done and how it is being violated</param>
        /// <param name="level">level that describes how the validation either defends the code from being
        /// executed or notifies that there are issues.</param>
        public ValidationIssue(object source, string reason, string details, BreakLevel level) :
            this(source, reason, details, level, null){

        }

        /// <summary>
        /// Provides a constructor that takes two strings as parameters, where the first would be the reason, 
        /// and the second would be the an explanation or detail about the reason, and there is an enum BreakLevel 
        /// included that will break the validation if what the rule says is comes across as true.
        /// </summary>
        /// <param name="reason">reason string that communicates the validation issue that was found</param>
        /// <param name="details">more detail about what validation is being done and how it is being violated</param>
        /// <param name="level">level that describes how the validation either defends the code from being
        /// executed or notifies that there are issues.</param>
        public ValidationIssue(string reason, string details, BreakLevel level)
            : this (null, reason, details, level, null)
        {
        }

        /// <summary>
        /// Provides a detailed constructor that takes three strings as parameters, where the first would be the string reason, 
        /// as a communication of the validation issue that was found, and the second would be the an 
        /// explanation or detail about the reason, fourth would be the a list describing where the exact 
        /// issue lives within the class structure, and there's an enum BreakLevel included that will break the validation if 
        /// what the rule says is comes across as true.
        /// 
        /// <para>The ReferenceProperty may be a single level name, such as "Name", or it may be a context specific notation, such as "People[2].FirstName"</para>
        /// </summary>
        /// <param name="reason">reason string that communicates the validation issue that was found</param>
        /// <param name="details">more detail about what validation is being done and how it is being violated</param>
        /// <param name="level">level that describes how the validation either defends the code from being
        /// executed or notifies that there are issues.</param>
        /// <param name="referenceProperty">The name of the property that the error is correlated to</param>
        public ValidationIssue(object source, string reason, string details, BreakLevel level, string referenceProperty) :
            base()
        {
            // Fields are set directly so that the virtual property setters are not called while
            // constructing.
            this.reason = reason;
            this.source = source;
            this.details = details;
            this.level = level;
            this.referenceProperty = referenceProperty;
        }

        /// <summary>
        /// Provides a constructor that takes two strings as parameters, where the first would be the string reason, 
        /// as a communication of the validation issue that was found, and the second would be the an 
        /// explanation or detail about the reason
        /// </summary>
        /// <param name="reason">reason string that communicates the validation issue that was found</param>
        /// <param name="reasonParms">For resource strings, the substitution parameters to embed in the reason string</param>
        /// <param name="details">more detail about what validation is being done and how it is being violated</param>
        public ValidationIssue(string reason, string[] reasonParms, string details)
            : this(null, reason, reasonParms, details)
        {            
        }

        /// <summary>
        /// Provides a constructor that takes two strings as parameters, where the first would be the reason, 
        /// and the second would be the an explanation or detail about the reason.
        /// </summary>
        /// <param name="reason">reason string that communicates the validation issue that was found</param>
        /// <param name="reasonParms">For resource strings, the substitution parameters to embed in the reason string</param>
        public ValidationIssue(string reason, string[] reasonParms)
            : this(reason, reasonParms, (string)null)
        {            
        }

        /// <summary>
        /// Provides a constructor that takes two strings as parameters, where the first would be the reason, 
        /// and the second would be the an explanation or detail about the reason.
        /// </summary>
        /// <param name="source">where the object came from</param>
        /// <param name="reason">reason string that communicates the validation issue that was found</param>
        /// <param name="reasonParms">For resource strings, the substitution parameters to embed in the reason string</param>
        public ValidationIssue(object source, string reason, string[] reasonParms)
            : this(source, reason, reasonParms, (string)null)
        {
        }

        /// <summary>
        /// Provides a constructor that takes two strings as parameters, where the first would be the reason, 
        /// and the second would be the an explanation or detail about the reason.
        /// </summary>
        /// <param name="source">where the object came from</param>
        /// <param name="reason">reason string that communicates the validation issue that was found</param>
        /// <param name="reasonParms">For resource strings, the substitution parameters to embed in the reason string</param>
        /// <param name="details">more detail about what validation is being done and how it is being violated</param>
        public ValidationIssue(object source, string reason, string[] reasonParms, string details)
            : this(source, reason, reasonParms, details, BreakLevel.Fatal)
        {            
        }

        /// <summary>
        /// Provides a constructor that takes two strings as parameters, where the first would be the reason, 
        /// and the second would be the an explanation or detail about the reason, and there is an enum BreakLevel 
        /// included that will break the validation if what the rule says is comes across as true.
        /// </summary>
        /// <param name="reason">reason string that communicates the validation issue that was found</param>
        /// <param name="reasonParms">For resource strings, the substitution parameters to embed in the reason string</param>
        /// <param name="details">more detail about what validation is being done and how it is being violated</param>
        /// <param name="level">level that describes how the validation either defends the code from being
        /// executed or notifies that there are issues.</param>
        public ValidationIssue(string reason, string[] reasonParms, string details, BreakLevel level)
            : this(null, reason, reasonParms, details, level)
        {            
        }

        /// <summary>
        /// Provides a constructor that takes two strings as parameters, where the first would be the reason, 
        /// and the second would be the an explanation or detail about the reason, and there is an enum BreakLevel 
        /// included that will break the validation if what the rule says is comes across as true.
        /// </summary>
        /// <param name="source">where the object came from</param>
        /// <param name="reason">reason string that communicates the validation issue that was found</param>
        /// <param name="reasonParms">For resource strings, the substitution parameters to embed in the reason string</param>
        /// <param name="details">more detail about what validation is being done and how it is being violated</param>
        /// <param name="level">level that describes how the validation either defends the code from being
        /// executed or notifies that there are issues.</param>
        public ValidationIssue(object source, string reason, string[] reasonParms, string details, BreakLevel level)
            : this(source, reason, reasonParms, details, level, null){
            
        }

       

        /// <summary>
        /// Provides a detailed constructor that takes two strings as parameters, where the first would be the string reason, 
        /// as a communication of the validation issue that was found, and the second would be the an 
        /// explanation or detail about the reason, fourth would be the a list describing where the exact 
        /// issue lives within the class structure, and there's an enum BreakLevel included that will break the validation if 
        /// what the rule says is comes across as true.
        /// </summary>
        /// <param name="source">where this rule was created</param>
        /// <param name="reason">reason string that communicates the validation issue that was found</param>
        /// <param name="reasonParms">For resource strings, the substitution parameters to embed in the reason string</param>
        /// <param name="details">more detail about what validation is being done and how it is being violated</param>
        /// <param name="level">level that describes how the validation either defends the code from being
        /// executed or notifies that there are issues.</param>
        /// <param name="referenceProperty">The name of the property that the error is correlated to</param>
        public ValidationIssue(object source, string reason, string[] reasonParms, string details, BreakLevel level, string referenceProperty)
        {
            // reasonParms, when given, are substituted into the reason string.
            this.reason = (reason != null && reasonParms != null && reasonParms.Length > 0)
                ? String.Format(reason, reasonParms)
                : reason;
            this.source = source;
            this.details = details;
            this.level = level;
            this.referenceProperty = referenceProperty;
        }

        object source;
        /// <summary>
        /// The object that the issue originated from.
        /// </summary>
        [DataMember]
        public virtual object Source { get { return source; }  set { source = value; } }
      
        /// <summary>
        /// Field-level WritableValue marks which backing fields the configuration storage writes;
        /// DataMember on the properties drives the data contract.
        /// </summary>
        [WritableValue]
        private String reason;
        /// <summary>
        /// Provides an explanation of the reason that a validation rule was flagged.
        /// </summary>
        [DataMember]
        public virtual String Reason { get { return reason; }  set { reason = value; } }


        [WritableValue]
        private String details;
        /// <summary>
        /// An more detailed duscription of the problem. The reason and the details may be the same value.
        /// </summary>
        [DataMember]
        public virtual String Details { get { return details; } set { details = value; } }

        /// <summary>
        /// Defaults to Fatal so that issues made by the parameterless constructor or
        /// deserialization still block.
        /// </summary>
        [WritableValue]
        private BreakLevel level = BreakLevel.Fatal;
        /// <summary>
        /// The level of issue, indicating whether or not the issue is non-recoverable.
        /// </summary>
        [DataMember]
        public virtual BreakLevel Level { get { return level; } set { level = value; } }

        [WritableValue]
        string referenceProperty;
        /// <summary>
        /// On nested types, this is the property name trail leading to where the issue occured.
        /// </summary>
        [DataMember]
        public virtual string ReferenceProperty { get { return referenceProperty; } set { referenceProperty = value; } }

        /// <summary>
        /// Zero unless set; no constructor takes it, and Clone, Equals and GetHashCode leave it
        /// out.
        /// </summary>
        [WritableValue]
        private ushort validationCode = 0;

        [DataMember]
        public virtual ushort ValidationCode { get { return validationCode; } set { validationCode = value; } }


        /// <summary>
        /// Numbers issues from 1, adds a Details line only when details are non-empty, and ends
        /// each entry with a blank line; a null element throws.
        /// </summary>
        public static string MakeIssuesList(ValidationIssue[] issues)
        {
            if (issues == null)
                throw new ArgumentNullException("issues");

            StringBuilder sb = new StringBuilder();
            int i = 1;
            foreach (ValidationIssue valError in issues)
            {
                sb.AppendLine(i++ + " - " + valError.Reason);
                if (!String.IsNullOrEmpty(valError.Details))
                    sb.AppendLine("Details : " + valError.Details);
                sb.AppendLine();
            }
            return sb.ToString();
        }

        /// <summary>
        /// Uses source, reason and referenceProperty, all of which Equals compares; level is
        /// compared but not hashed, which equality allows.
        /// </summary>
        public override int GetHashCode()
        {
            return (source == null ? 0 : source.GetHashCode()) ^ (reason ?? String.Empty).GetHashCode() ^ (referenceProperty ?? String.Empty).GetHashCode();
        }

        public override bool Equals(object obj)
        {
            ValidationIssue oOther = obj as ValidationIssue;
            if (oOther == null)
                return false;

            // Sources compare with their own Equals; a null source matches only a null source, as
            // the next check enforces.
            if (source != null && oOther.source != null && !Object.Equals(source, oOther.source))
                return false;

            if ((source == null) ^ (oOther.source == null))
                return false;

            // Null reason and empty reason count as equal. String.Compare is culture-sensitive, so
            // it can differ from ordinal equality.
            if (String.Compare(reason ?? string.Empty, oOther.reason ?? string.Empty) != 0)
                return false;

            if (String.Compare(referenceProperty ?? string.Empty, oOther.referenceProperty ?? string.Empty) != 0)
                return false;

            if (level != oOther.level)
                return false;

            return true;
        }

        public ValidationIssue Clone()
        {
            // Shallow copy: Source is shared, not copied, and ValidationCode is reset to zero.
            ValidationIssue result = new ValidationIssue();
            
            result.Details = this.Details;
            result.Level = this.Level;
            result.Reason = this.Reason;
            result.ReferenceProperty = this.ReferenceProperty;
            result.Source = this.Source;
            
            return result;
        }

        public override string ToString()
        {
            return string.Format("{0} - {1}", this.Level, this.Reason);
        }
    }
}
