/*
 * Defines the data contracts exchanged about repository projects, branches, revisions, files and
 * sessions. Most types are plain property bags marked for data contract serialization, and the few
 * with logic compute display text. ModuleCheckinInfo derives Description and the entity short name
 * from its own fields, and ResourceCheckinInfo derives Action from its three flags. ModuleInfoFile
 * is the base for the server-side, check-in and resource check-in file records.
 */
using System;
using System.Runtime.Serialization;

namespace Decisions.DesignerRepository
{
	/// <summary>
	/// Defines the reference of a repository resource
	/// </summary>
	[DataContract]
	public class ModuleReference
	{
		string moduleName;
		DateTime moduleUpdateDate;
		
		[DataMember]
		public string ModuleName
		{
			get{ return moduleName; }
			set{ moduleName = value; }
		}

		[DataMember]
		public DateTime ModuleUpdateDate
		{
			get{ return moduleUpdateDate; }
			set{ moduleUpdateDate = value; }
		}
	}

	/// <summary>
	/// Identifies a project, branch and revision by name and ID; all three are plain strings with
	/// no validation.
	/// </summary>
	[DataContract]
	public class RepositoryReference
	{
		string projectName;
		string branchName;
		string revisionId;

		[DataMember]
		public string ProjectName
		{
			get { return projectName; }
			set { projectName = value; }
		}

		[DataMember]
		public string BranchName
		{
			get { return branchName; }
			set { branchName = value; }
		}

		[DataMember]
		public string RevisionId
		{
			get { return revisionId; }
			set { revisionId = value; }
		}
	}

	[DataContract]
	public class ModuleInfo
	{
		[DataMember]
		public string ModuleName { get; set; }
		[DataMember]
		public string LastRevisionId { get; set; }
		/// <summary>
		/// LastRevisionDate is nullable, so a module with no recorded revision can carry null here.
		/// </summary>
		[DataMember]
		public Nullable<DateTime> LastRevisionDate { get; set; }
		[DataMember]
		public string LastRevisionBy { get; set; }
		[DataMember]
		public RepositoryState State { get; set; }
		[DataMember]
		public ModuleInfoFile[] Files { get; set; }
		[DataMember]
		public ModuleInfoItemSummary ModuleInfoItemSummary { get; set; }
	}

	[DataContract]
	public class ModuleFileSummary
	{
		[DataMember]
		public ModuleInfoFile[] Files { get; set; }
		[DataMember]
		public ModuleInfoItemSummary ModuleInfoItemSummary { get; set; }
	}

	[DataContract]
	public class ModuleInfoFile
	{
		string name;
		string typeName;
		string id;
		string modifiedOnRevisionId;
		string modifiedBy;
		DateTime? modifiedDate;
		bool hasPreview;

		[DataMember]
		public string Name 
		{ 
			get { return name; }
			set { name = value; }
		}

		[DataMember]
		public string TypeName
		{
			get { return typeName; }
			set { typeName = value; }
		}

		[DataMember]
		public string Id 
		{ 
			get { return id; }
			set { id = value; }
		}

		[DataMember]
		public string Path 
		{ 
			get; 
			set; 
		}

		[DataMember]
		public string ModifiedOnRevisionId 
		{ 
			get { return modifiedOnRevisionId; }
			set { modifiedOnRevisionId = value; }
		}

		[DataMember]
		public string ModifiedBy
		{
			get { return modifiedBy; }
			set { modifiedBy = value; }
		}

		[DataMember]
		public DateTime? ModifiedDate 
		{
			get { return modifiedDate; }
			set { modifiedDate = value; }
		}

		[DataMember]
		public string ModifiedByMachine 
		{ 
			get;
			set; 
		}

		[DataMember]
		public bool HasPreview
		{
			get { return hasPreview; }
			set { hasPreview = value; }
		}
	}

	[DataContract]
	public class ModuleInfoItemSummary
	{
		[DataMember]
		public int FlowCount { get; set; }
		[DataMember]
		public int FormCount { get; set; }
		[DataMember]
		public int RuleCount { get; set; }
		[DataMember]
		public int ReportCount { get; set; }
		[DataMember]
		public int TruthTable { get; set; }
		[DataMember]
		public int FolderCount { get; set; }
		[DataMember]
		public int PageCount { get; set; }
	}

	/// <summary>
	/// Extends the file record with the server file time, the resource type and the file path.
	/// </summary>
	public class ServerModuleInfoFile : ModuleInfoFile
	{
		DateTime? serverFileTime;
		string resourceType;
		string filePath;

		[DataMember]
		public DateTime? ServerFileTime 
		{ 
			get { return serverFileTime; }
			set { serverFileTime = value; }
		}

		[DataMember]
		public string ResourceType 
		{ 
			get { return resourceType; }
			set { resourceType = value; }
		}

		[DataMember]
		public string FilePath 
		{
			get { return filePath; }
			set { filePath = value; }
		}
	}

	[DataContract]
	public class FileCheckinInfo : ModuleInfoFile
	{
		string note;

		[DataMember]
		public string Note
		{
			get { return note; }
			set { note = value; }
		}
	}

	/// <summary>
	/// Implements the platform entity interface so a check-in can be listed as an entity, with no
	/// actions of its own.
	/// </summary>
	[DataContract]
	public class ModuleCheckinInfo : TorveNor.ServiceLayer.IPlatformEntity
	{
		[DataMember]
		public string CheckinId { get; set; }

		[DataMember]
		public string ModifiedBy { get; set; }

		[DataMember]
		public DateTime ModifiedDate { get; set; }

		[DataMember]
		public string Note { get; set; }

		[DataMember]
		public bool IsTag { get; set; }

		[DataMember]
		public RepositoryState State { get; set; }
		
		[DataMember]
		public string RevisionId { get; set; }

        [DataMember]
        public string Resources { get; set; }

		/// <summary>
		/// Description is computed, and its setter discards the value, so deserialized input never
		/// overrides it. Example: revision "42", note "fix" and user "builder" give "42 fix
		/// &lt;short date&gt; builder", with the date formatted by the current culture.
		/// </summary>
		[DataMember]
		public string Description {
			get { return String.Format("{0} {1} {2} {3}", RevisionId, Note, ModifiedDate.Date.ToShortDateString(), ModifiedBy); }
			set { }
		}

		public string GetEntityShortName()
		{
			// The short name is the revision and note only, e.g. "42 fix " with a trailing space.
			return String.Format("{0} {1} ", RevisionId, Note);
		}

		public string GetEntityDescription()
		{
            // The entity description is the Resources text as stored.
            return Resources;
		}

		public TorveNor.ServiceLayer.Actions.BaseActionType[] GetEntityActions(
			TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,
			TorveNor.ServiceLayer.Actions.EntityActionType[] types)
		{
			// Always an empty action list.
			return new TorveNor.ServiceLayer.Actions.BaseActionType[]{};
		}
	}

	[DataContract]
	public class ModuleCheckoutInfo
	{
		[DataMember]
		public string CheckoutBy { get; set; }

		/// <summary>
		/// The checkout date is carried as a string, not a DateTime.
		/// </summary>
		[DataMember]
		public string CheckoutDate { get; set; }

		[DataMember]
		public string RevisionNumber { get; set; }

		[DataMember]
		public string BranchName { get; set; }
	}

	[DataContract]
	public class SessionClientInfo
	{
		/// <summary>
		/// Client session details are public fields rather than properties; DataMember applies to
		/// both.
		/// </summary>
		[DataMember]
		public string IpAddress;
		
		[DataMember]
		public string MachineName;
		
		[DataMember]
		public string PlatformVersionNumber;
	}

	[DataContract]
	public class ResourceCheckinInfo : ModuleInfoFile
	{
		/// <summary>
		/// The flags are independent, so Action resolves any overlap by precedence.
		/// </summary>
		[DataMember]
		public Boolean IsNew;
		[DataMember]
		public Boolean IsDeleted;
		[DataMember]
		public Boolean IsUpdated;
		[DataMember]
		public string ShortTypeName;
		[DataMember]
		public string RevisionId;
		[DataMember]
		public string ModuleName;
		[DataMember]
		public string BranchName;

		[DataMember]
		public string Action
		{
			// Precedence is new, then deleted, then updated, and with no flag set the action is an
			// empty string. Example: IsDeleted and IsUpdated both true give "Deleted".
			get
			{
				if (IsNew) return "Added";
				if (IsDeleted) return "Deleted";
				if (IsUpdated) return "Updated";
				return string.Empty;
			}
			// The empty setter lets the computed value be serialized while any incoming value is
			// discarded.
			set {}
		}
	}
}
