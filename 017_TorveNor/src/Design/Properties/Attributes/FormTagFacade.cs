/*
 * Data-contract object that holds a tag and a free-text note, each with its own property editor.
 * It reports a validation issue until a tag is chosen.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Properties.Attributes
{
	[DataContract]
	public class FormTagFacade : IValidationSource
    {
        [DataMember]		
		[SelectTagsEditor]
		public String Tag
        {
            set; get;
        }

        [DataMember]
		[LongTextPropertyEditor]
		public String TagNote
        {
            set; get;
        }
		#region Methods
		
		/// <see cref="object.ToString()"/>
		public override string ToString()
		{
			// Returns null when no tag is set.
			return this.Tag;
		}

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> myIssues = new List<ValidationIssue>();

            // Only the tag is checked, so an empty note never raises an issue. A missing tag gives
            // a fatal issue keyed to the Tag property.
            if (String.IsNullOrEmpty(Tag))
            {
                myIssues.Add(new ValidationIssue(this, "Select tag from list", null, BreakLevel.Fatal, "Tag"));
            }

            return myIssues.ToArray();
        }
        #endregion
    }
}
