using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.CMS.Content;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.CMS.Snippet
{
	/// <summary>
	/// A Snippet Data contains user-entered information required to present to the user 
	/// at runtime.  For example, the message to be displayed or the URL of an image.
	/// </summary>
	[Exportable]
	[DataContract]
	[ORMEntity("snippet_data", OldName = "entity_snippet_data")]
	[RestrictEntityFolder("System-CMS-Snippets")]
	public class SnippetData : AbstractFolderEntity, IValidationSource, INotifyPropertyChanged
	{
		[ORMPrimaryKeyField]
		private string snippetId;

		/// <summary>
		/// Reads and writes the key field; SnippetId below exposes the same field read-only.
		/// </summary>
		[DataMember, PropertyHidden]
		public string SnippetId1
		{
			get { return snippetId; }
			set { snippetId = value; }
		}


		[ORMField]
		private string _data;

		[ORMField]
        private byte[] content;

		#region Entity Actions
		/// <summary>
		/// Gets the actions of the Snippet Data object
		/// </summary>
		/// <param name="userContext">the current user context</param>
		/// <param name="types">A required filter paramater which</param>
		/// <returns><see cref="BaseActionType" /></returns>
		public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

			actions.Add(
			    new EditObjectAction(
			             typeof(SnippetData),
			             "Edit Snippet",
			             "Edits a Snippet",
			             category: null,
			             title: "Edit Snippet",
			             value: this,
			             setValue: UpdateSnippet));

			actions.Add(
				new GetStringAction(
					name: "Edit Snippet Content",
					description: "Opens an html editor to edit the content of the snippet",
					category: null,
					serviceParamMethod: ContentService.Instance.SetSnippetContent,
					title: "Edit Snippet",
					label: "Content",
					currentAnswer: System.Text.Encoding.UTF8.GetString(content ?? new byte[0]),
					textType: GetTextType.HTMLText)
				{ AllowGroupActions = false });

			// The file name is the entity name followed by ". htm", keeping the space, so a
			// snippet named "Footer" downloads as "Footer. htm".
			FileInfoData fileInfoData = new FileInfoData
			{
				FileName      = EntityName + ". htm",
				FileExtension = "htm"
			};

			actions.Add(
				new DownloadFileAction(
					"Download Snippet File",
			        "Downloads the snippet file",
			        GetSnippetData,
			        fileInfoData)
				{ AllowGroupActions = false });

            return actions.ToArray();
        } 
        #endregion


		[DataMember, PropertyHidden, ExcludeInDescription]
		public string SnippetId { get { return snippetId; } }

        [PropertyClassification(0, "Name", new string[] { "Snippet Data" })]
        public override string EntityName
        {
            get
            {
                return base.EntityName;
            }

            set
            {
                base.EntityName = value;
                // Raises the event so editors bound to the name update; the description setter
                // raises none.
                OnPropertyChanged("EntityName");
            }
        }

        [PropertyHidden]
        public override string EntityDescription
        {
            get
            {
                return base.EntityDescription;
            }

            set
            {
                base.EntityDescription = value;
            }
        }

		[DataMember, PropertyHidden, ExcludeInDescription]
		public string Data
	    {
			get { return _data; }
			set { _data         = value; }
	    }

		[DataMember, PropertyClassification(1, "Content", new[] { "Snippet Data" }), ExcludeInDescription, FileContentPickerEditor]
		public byte[] Content
		{
			get { return content; }
			// Stores the array as given and raises the change event.
			set
			{
                content = value;
                OnPropertyChanged("Content");
			}
		}


		/// <summary>
		///  Returns the value of a snippet.
		/// </summary>
		/// <param name="name">the name of the snippet</param>
		/// <returns>the snippet's value, or an empty string if the snippet doesn't exist</returns>
		public string Value(string name) 
		{
			// Null or empty names return an empty string without a lookup.
			if (string.IsNullOrEmpty(name)) return string.Empty;

            // Looks up by name under the current thread's user context, not under this instance,
            // so the result does not depend on this snippet's own fields.
            SnippetData sn = ContentService.Instance.GetSnippetByName(UserContextHolder.GetCurrent(), name);
            if (sn != null)
				return sn.Data;

			return string.Empty;
		}

		/// <summary>
		/// Updates the snippet
		/// </summary>
		/// <param name="userContext">current user context</param>
		/// <param name="obj">the snippet object to updae</param>
		private void UpdateSnippet(AbstractUserContext userContext, object obj)
		{
			// The direct cast throws on an object of another type; only a null argument leads to
			// an early return.
			SnippetData snippetData = (SnippetData) obj;

			if (snippetData == null) return;
			
			ContentService.Instance.UpdateSnippet(userContext, snippetData);
		}

        /// <summary>
        /// Delegate that downloads a snippet, and returns it.
        /// </summary>
        /// <param name="userContext">the current user context</param>
        /// <param name="entityId">the entity id for the snippet</param>
        /// <returns>the requested file</returns>
        private FileData GetSnippetData(AbstractUserContext userContext, string entityId)
		{
			// Returns this instance's name and content; the user context and entity id arguments
			// are not read.
			return new FileData(EntityName + ". htm", Content);
		}

        
		/// <summary>
		/// Takes a list of validation exceptions, goes through them, and gets the validation issues from them
		/// </summary>
		/// <returns>
		/// This returns an array of all the validation issues, by grabbing them from each exception <see cref="ValidationIssue" />
		/// </returns>
		public ValidationIssue[] GetValidationIssues()
		{

			List<ValidationIssue> vitems = new List<ValidationIssue>();

			// Both checks run, so a snippet with no name and no content reports two fatal issues.
			if (string.IsNullOrEmpty(this.EntityName))
				vitems.Add(new ValidationIssue(this, "Name field is compulsory", "Name field is compulsory", BreakLevel.Fatal, "EntityName"));

			// Empty content still passes; only a null array is reported.
			if (content == null)
				vitems.Add(new ValidationIssue(this, "Content field is compulsory", "Content field is compulsory", BreakLevel.Fatal, "Content"));

			return vitems.ToArray();
		}

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copies the handler first so a subscriber removed between the check and the call
            // cannot cause a null call.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
	}
}
