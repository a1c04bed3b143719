using System;
using System.Text;
using System.Security;
using System.Collections.Generic;
using TorveNor.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using System.Runtime.Serialization;

namespace TorveNor
{
	/// <summary>
	/// Validation issue that has occurred during testing
	/// </summary>
	[Writable]
	[DataContract]
	public class ValidationIssue
	{
		private object source;
		/// <summary>
		/// Only WritableValue fields are written; source itself is not, so it is kept only through
		/// sourceId.
		/// </summary>
		[WritableValue]
		private string reason;
		[WritableValue]
		private string details;
		[WritableValue]
		private string referenceProperty;
		[WritableValue]
		private BreakLevel level = BreakLevel.Fatal;
		[WritableValue]
		private ushort validationCode = 0;
		[WritableValue]
		private bool _isBreakingIssue;
		//Id of source of the validation, needed when ValidateIssues are passed in the class
		[WritableValue]
		internal string sourceId;

		/// <summary>
		/// Constructor
		/// </summary>
		public ValidationIssue()
		{
		}
		/// <summary>
		/// Build a validation issue
		/// </summary>
		/// <param name="source">The object the issue is for</param>
		/// <param name="reason">The reason for the issue</param>
		public ValidationIssue(object source, string reason) : this(source, reason, null, BreakLevel.Fatal)
		{
		}
		/// <summary>
		/// Build a validation issue
		/// </summary>
		/// <param name="source">The object the issue was found on</param>
		/// <param name="reason">The reason for the issue</param>
		/// <param name="details">The details of the issue</param>
		public ValidationIssue(object source, string reason, string details) : this(source, reason, details, BreakLevel.Fatal)
		{
		}
		/// <summary>
		/// Build a validation issue
		/// </summary>
		/// <param name="reason">The reason for the issue</param>
		/// <param name="details">The details of the issue</param>
		public ValidationIssue(string reason, string details) : this(null, reason, details, BreakLevel.Fatal)
		{
		}
		/// <summary>
		/// Build a validation issue
		/// </summary>
		/// <param name="reason">The reason for the issue</param>
		public ValidationIssue(string reason) : this(null, reason, null, BreakLevel.Fatal)
		{
		}
		/// <summary>
		/// Build a validation issue
		/// </summary>
		/// <param name="source">The object thte issue was found on</param>
		/// <param name="reason">The reason for the issue</param>
		/// <param name="details">The details of the issue</param>
		/// <param name="level">The Issue Break Level</param>
		public ValidationIssue(object source, string reason, string details, BreakLevel level) : this(source, reason, details, level, null)
		{
		}
		/// <summary>
		/// Build a validation issue
		/// </summary>
		/// <param name="reason">The reason for the issue</param>
		/// <param name="details">The details of the issue</param>
		/// <param name="level">The Issue Break Level</param>
		public ValidationIssue(string reason, string details, BreakLevel level) : this(null, reason, details, level, null)
		{
		}
		/// <summary>
		/// Build a validation issue
		/// </summary>
		/// <param name="reason">The reason for the issue</param>
		/// <param name="reasonParms">The parameters listed in the reason (ie: {0} would map to reasonParms[0])</param>
		/// <param name="details">The details of the issue</param>
		public ValidationIssue(string reason, string[] reasonParms, string details) : this(null, reason, reasonParms, details)
		{
		}
		/// <summary>
		/// Build a validation issue
		/// </summary>
		/// <param name="reason">The reason for the issue</param>
		/// <param name="reasonParms">The parameters listed in the reason (ie: {0} would map to reasonParms[0])</param>
		public ValidationIssue(string reason, string[] reasonParms) : this(reason, reasonParms, null)
		{
		}
		/// <summary>
		/// Build a validation issue
		/// </summary>
		/// <param name="source">The object the issue is for</param>
		/// <param name="reason">The reason for the issue</param>
		/// <param name="reasonParms">The parameters listed in the reason (ie: {0} would map to reasonParms[0])</param>
		public ValidationIssue(object source, string reason, string[] reasonParms) : this(source,reason,reasonParms,null)
		{
		}
		/// <summary>
		/// Build a validation issue
		/// </summary>
		/// <param name="source">The object the issue is for</param>
		/// <param name="reason">The reason for the issue</param>
		/// <param name="reasonParms">The parameters listed in the reason (ie: {0} would map to reasonParms[0])</param>
		/// <param name="details">The details of the issue</param>
		public ValidationIssue(object source, string reason, string[] reasonParms, string details) : this(source,reason,reasonParms,details,BreakLevel.Fatal)
		{
		}
		/// <summary>
		/// Build a validation issue
		/// </summary>
		/// <param name="reason">The reason for the issue</param>
		/// <param name="reasonParms">The parameters listed in the reason (ie: {0} would map to reasonParms[0])</param>
		/// <param name="details">The details of the issue</param>
		/// <param name="level">The Issue Break Level</param>
		public ValidationIssue(string reason, string[] reasonParms, string details, BreakLevel level) : this(null,reason,reasonParms,details,level)
		{
		}
		/// <summary>
		/// Build a validation issue
		/// </summary>
		/// <param name="source">The object the issue is for</param>
		/// <param name="reason">The reason for the issue</param>
		/// <param name="reasonParms">The parameters listed in the reason (ie: {0} would map to reasonParms[0])</param>
		/// <param name="details">The details of the issue</param>
		/// <param name="level">The Issue Break Level</param>
		public ValidationIssue(object source, string reason, string[] reasonParms, string details, BreakLevel level) : this(source, reason, reasonParms, details, level, null) { }
		/// <summary>
		/// Build a validation issue
		/// </summary>
		/// <param name="source">The object the issue is for</param>
		/// <param name="reason">The reason for the issue</param>
		/// <param name="details">The details of the issue</param>
		/// <param name="level">The Issue Break Level</param>
		/// <param name="referenceProperty">The location where the issue occurred (ie: the name of the property or param the issue occurred on)</param>
		public ValidationIssue(object source, string reason, string details, BreakLevel level, string referenceProperty)
		{
			this.reason = reason;
			this.Source = source;
			this.details = details;
			this.level = level;
			this.referenceProperty = referenceProperty;
		}
		/// <summary>
		/// Build a validation issue
		/// </summary>
		/// <param name="source">The object the issue is for</param>
		/// <param name="reason">The reason for the issue</param>
		/// <param name="reasonParms">The parameters listed in the reason (ie: {0} would map to reasonParms[0])</param>
		/// <param name="details">The details of the issue</param>
		/// <param name="level">The Issue Break Level</param>
		/// <param name="referenceProperty">The location where the issue occurred (ie: the name of the property or param the issue occurred on)</param>
		public ValidationIssue(object source, string reason, string[] reasonParms, string details, BreakLevel level, string referenceProperty)
		{
			// The reason parameters, when given, are substituted into the reason text.
			this.reason = (reason != null && reasonParms != null && reasonParms.Length > 0) ? string.Format(reason, reasonParms) : reason;
			this.Source = source;
			this.details = details;
			this.level = level;
			this.referenceProperty = referenceProperty;
		}

		/// <summary>
		/// The object the issue was found on
		/// </summary>
		public virtual object Source
		{
			get
			{
				return source;
			}
			set
			{
				// Setting Source also resets sourceId; a null source gives the text Unknown.
				this.source = value;
				if(source is string)
					this.sourceId = source.ToString();
				else if( source is IValidationSourceInfoProvider )
					this.sourceId = ((IValidationSourceInfoProvider)source).SourceInfo;
				else if (source is AbstractFlowStep)
					this.sourceId = ((AbstractFlowStep)source).Id;
				else if(source != null)	
					this.sourceId = source.ToString();
				else
					this.sourceId = "Unknown";
			}
		}

		/// <summary>
		/// SourceInfo can be set on its own, e.g. after deserialization when no source object
		/// exists.
		/// </summary>
		[DataMember]
		public string SourceInfo
		{
			get
			{
				return sourceId;
			}
			set
			{
				sourceId = value;
			}
		}
		/// <summary>
		/// The reason the issue occurred
		/// </summary>
		[DataMember]
		public virtual string Reason
		{
			get
			{
				return reason;
			}
			set
			{
				reason = value;
			}
		}
		/// <summary>
		/// The details why the issue occurred
		/// </summary>
		[DataMember]
		public virtual string Details
		{
			get
			{
				return details;
			}
			set
			{
				details = value;
			}
		}
		/// <summary>
		/// An number representing how severe this issue is
		/// </summary>
		[DataMember]
		public virtual BreakLevel Level
		{
			get
			{
				return level;
			}
			set
			{
				level = value;
			}
		}

		/// <summary>
		/// Where the validation issue occurred - usually the name of the property
		/// </summary>
		[DataMember]
		public virtual string ReferenceProperty
		{
			get
			{
				return referenceProperty;
			}
			set
			{
				referenceProperty = value;
			}
		}
		
		/// <summary>
		/// The Issue Code - used to relate error codes to designer (for rendering links to a page)
		/// </summary>
		[DataMember]
		public virtual ushort ValidationCode
		{
			get
			{
				return validationCode;
			}
			set
			{
				validationCode = value;
			}
		}

		[DataMember]
		public bool IsBreakingIssue
		{
			get { return _isBreakingIssue; }
			set { _isBreakingIssue = value; }
		}
		/// <summary>
		/// Make a list of all the issues
		/// </summary>
		/// <param name="issues">List of issues to make a list for</param>
		/// <returns>The issues in a string</returns>
		public static string MakeIssuesList(ValidationIssue[] issues)
		{
			// Numbering starts at 1; each issue is followed by its details, if present, and a
			// blank line.
			if ( issues == null ) throw new ArgumentNullException("issues");
			
			StringBuilder issuesString = new StringBuilder();

			int issueNumber = 1;
			foreach(ValidationIssue issue in issues)
			{
				issuesString.AppendLine(issueNumber++ + " - " + issue.Reason);
				if(!string.IsNullOrEmpty(issue.Details))
					issuesString.AppendLine("Details : " + issue.Details);
				issuesString.AppendLine();
			}

			
			return issuesString.ToString();
		}

		public override int GetHashCode()
		{
			// The hash uses source, reason and reference property, a subset of what Equals
			// compares, so equal issues hash alike.
			return (source == null ? 0 : source.GetHashCode()) ^ (reason ?? string.Empty).GetHashCode() ^ (referenceProperty ?? string.Empty).GetHashCode();
		}

		public override bool Equals(object obj)
		{
			ValidationIssue issue = obj as ValidationIssue;
			if ( issue == null )
				return false;
			
			// Sources are compared with their own Equals, and issues match only if both sources
			// are null or both are set.
			if ( source != null && issue.source != null && !object.Equals(source, issue.source) )
				return false;
			
			if ( (source == null)  ^ (issue.source == null ))
				return false;
			
			if ( string.Compare(reason ?? string.Empty, issue.reason ?? string.Empty) != 0 )
				return false;
			
			if ( string.Compare(referenceProperty ?? string.Empty, issue.referenceProperty ?? string.Empty) != 0 ) return false;

			// Details are not compared here, but the level is; the Matches method does the
			// reverse.
			if ( !Object.Equals(level, issue.level) ) return false;
			
			return true;			
		}

		public ValidationIssue Clone()
		{
			// Validation code, breaking flag and a sourceId that was set directly are not copied;
			// sourceId comes from Source.
			ValidationIssue retVal = new ValidationIssue();
			retVal.Details = this.Details;
			retVal.Level = this.Level;
			retVal.Reason = this.Reason;
			retVal.ReferenceProperty = this.ReferenceProperty;
			retVal.Source = this.Source;
			return retVal;
		}

		public override string ToString()
		{
			return string.Format("{0} - {1}", this.Level, this.Reason);
		}

		/// <summary>
		/// This comparer matches issues by sourceId, reason, reference property and details,
		/// ignoring level and the source object.
		/// </summary>
		public static readonly IEqualityComparer<ValidationIssue> MATCH_COMPARER = new MatchingComparer(); 	//singleton
		private sealed class MatchingComparer : IEqualityComparer<ValidationIssue>
		{
			public bool Equals(ValidationIssue x, ValidationIssue y)
			{

				// A null x with a non-null y is unequal; a non-null x with a null y makes Matches
				// throw.
				if (x == null && y == null)
					return true;
				if (x == null || !x.Matches(y))
					return false;

				return true;
			}

			public int GetHashCode(ValidationIssue obj)
			{
				return (obj.sourceId ?? string.Empty).GetHashCode() ^
					(obj.reason ?? string.Empty).GetHashCode() ^
					(obj.details ?? string.Empty).GetHashCode() ^
					(obj.referenceProperty ?? string.Empty).GetHashCode();

			}
		}
		public bool Matches(ValidationIssue issue)
		{
			// Compares sourceId rather than the source object, so issues from separate instances
			// with the same identifier match.
			return issue.sourceId == this.sourceId && this.reason == issue.reason && referenceProperty == issue.referenceProperty && issue.Details == details;
		}

	}
}
