/*
 * Declares an action that carries two files and their header texts to a client view for side by
 * side comparison. All four values are serialized data members set by the constructors.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.Data.DataTypes;

namespace TorveNor.ServiceLayer.Actions.Common
{
    /// <summary>
    /// Represents an action to be a generic view containing two given files for side by side comparison.
    /// </summary>
    [DataContract]
    public class ViewTwoFilesAction : BaseActionType
    {
        /// <summary>
        /// The headers default to the files' own names, so both files must be non-null here or
        /// reading the names throws before the other constructor runs.
        /// </summary>
        public ViewTwoFilesAction(string name, string description, string category, FileData leftFile, FileData rightFile)
            : this(name, description, category, leftFile, rightFile, leftFile.FileName, rightFile.FileName)
        {
        }

        public ViewTwoFilesAction(string name, string description, string category, FileData leftFile, FileData rightFile,
            string leftHeaderText, string rightHeaderText)
            : base(name, description, category)
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("ViewTwoFilesActionHandler");

            this.LeftFile = leftFile;
            this.RightFile = rightFile;
            this.LeftHeaderText = leftHeaderText;
            this.RightHeaderText = rightHeaderText;
        }

        /// <summary>
        /// LeftFile goes with LeftHeaderText and RightFile with RightHeaderText; the longer
        /// constructor lets the headers differ from the file names.
        /// </summary>
        [DataMember]
        public FileData LeftFile { get; set; }

        [DataMember]
        public FileData RightFile { get; set; }

        [DataMember]
        public String LeftHeaderText { get; set; }

        [DataMember]
        public String RightHeaderText { get; set; }
    }


}
