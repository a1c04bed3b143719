/*
 * A SilverPart page part that stores a writable document id and, as an IValidationSource, reports
 * a fatal issue when that id is left empty.
 */
using System;
using NorbeTix.UI.Controls;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace Welnotec.Components.Page
{
    public class DocumentViewerSilverPart : SilverPart, IValidationSource
    {
        private string documentId;
        [WritableValue]
        [PropertyClassification(11, "Document Id", "Common Properties")]
        public string DocumentId {
            get { return this.documentId; }
            set {
                this.documentId = value;
                this.OnPropertyChanged("DocumentId");
            }
        }
        /// <summary>
        /// Inherited issues are gathered first and kept. A null or empty id then adds exactly one
        /// Fatal issue bound to the DocumentId property. An id made only of spaces still passes.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues() {
            var toReturn = new System.Collections.Generic.List<ValidationIssue>();
            toReturn.AddRange(base.GetValidationIssues());
            if (String.IsNullOrEmpty(this.DocumentId)) {
                toReturn.Add(new ValidationIssue(this,"Document Id must be supplied",null,BreakLevel.Fatal,"DocumentId"));
            }
            return toReturn.ToArray();
        }
    }
}
